/*
 * Holds the folder-tree half of the file selector: the CFileTree host, the TreeItem it reports and
 * the argument type of its SelectionChanged event. CFileOpenManager sets CFileTree.SelectedItem
 * from native tree callbacks, and each set raises SelectionChanged with a new argument object. The
 * host mirrors CFileList: a native helper builds the child window, and position changes are passed
 * to the attached IWindowTreeUpdate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Lanletec.FileSelect
{
    // 選択変更時のイベント処理
    public delegate void TreeSelectionChangedEventHandler(object sender, SelectionChangedEventArgsTree e);

    /// <summary>
    /// Pairs a path with an icon handle from the native tree; both are fixed at construction, and
    /// Dispose releases nothing.
    /// </summary>
    public class TreeItem : IDisposable
    {
        private string m_StrFilename;
        private IntPtr m_SelectedIcon;
        public TreeItem(String SelectedItem, IntPtr SelectedIcon)
        {
            m_StrFilename = SelectedItem;
            m_SelectedIcon = SelectedIcon;
        }

        private void Destroy()
        {
        }

        private void Cleanup()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                Destroy();
            }
            else
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string SelectedItem
        {
            get
            {
                return m_StrFilename;
            }
        }

        public IntPtr SelectedIcon
        {
            get
            {
                return m_SelectedIcon;
            }
        }
    }

    /// <summary>
    /// Wraps one TreeItem; a new instance is made for every tree selection, so handlers may keep
    /// it.
    /// </summary>
    public class SelectionChangedEventArgsTree : EventArgs, IDisposable
    {
        private TreeItem m_SelectedItem;
        public SelectionChangedEventArgsTree(TreeItem SelectedItem)
        {
            m_SelectedItem = SelectedItem;
        }

        private void Destroy()
        {
        }

        private void Cleanup()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                Destroy();
            }
            else
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public TreeItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
        }
    }

    /// <summary>
    /// WPF host of the native folder tree; m_hWnd is null before BuildWindowCore succeeds and after
    /// the window is destroyed.
    /// </summary>
    public class CFileTree : System.Windows.Interop.HwndHost
    {
        unsafe CCreateWindow* m_TreeWindowCreate;
        unsafe HWND__* m_hWnd;
                IWindowTreeUpdate m_pWindowUpdate;
        TreeItem m_SelectedItem;
        TreeSelectionChangedEventHandler m_handler;

        public unsafe CFileTree()
        {
            m_TreeWindowCreate = Module1.InitCreateWindow((CCreateWindow*)Module1.@new((uint)sizeof(CCreateWindow)));
        }

        private void Destroy()
        {
            Cleanup();
        }

        private unsafe void Cleanup()
        {
            if (m_hWnd != null)
            {
                Module1.DestroyWindow(m_hWnd);
                m_hWnd = null;
            }
            if (m_TreeWindowCreate != null)
            {
                Module1.DeleteCreateWindow(m_TreeWindowCreate, 1u);
                m_TreeWindowCreate = null;
            }
        }

        /// <summary>
        /// Every set raises SelectionChanged, even when the same item or null is set again.
        /// </summary>
        public TreeItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                SelectionChangedEventArgsTree args = null;
                
                m_SelectedItem = value;

                args = new SelectionChangedEventArgsTree(m_SelectedItem);
                raise_SelectionChanged(this, args);
            }
        }

        public event TreeSelectionChangedEventHandler SelectionChanged
        {
            add
            {
                m_handler = (TreeSelectionChangedEventHandler)System.Delegate.Combine(m_handler, value);
            }
            remove
            {
                m_handler = (TreeSelectionChangedEventHandler)System.Delegate.Remove(m_handler, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void raise_SelectionChanged(Object sender, SelectionChangedEventArgsTree e)
        {
            if(null != m_handler)
            {
                m_handler(sender, e);
            }
        }

        /// <summary>
        /// LoadFileOpenManager reads this, so the tree must be built before loading; before that it
        /// returns null.
        /// </summary>
        public unsafe HWND__* GetFileTreeHwnd()
        {
            return this.m_hWnd;
        }

        protected override unsafe HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HandleRef result = new HandleRef(this, new IntPtr(0));

            IntPtr handle;
            HWND__* newHwnd;

            HWND__* hparent;
            handle = hwndParent.Handle;
            hparent = (HWND__*)handle.ToPointer();

            // Unlike CFileList, the helper is flagged with SetCreateWindowIsTree before the window
            // is made.
            Module1.SetCreateWindowIsTree(m_TreeWindowCreate, true);

            // A nonzero result is failure: the zero handle is returned and m_hWnd stays null.
            int resDW = Module1.CreateChildWindow(m_TreeWindowCreate, hparent);
            if(resDW != 0)
            {
                return result;
            }

                newHwnd = Module1.GetCreateWindowHandle(m_TreeWindowCreate);

                IntPtr hr = new IntPtr(newHwnd);
                
                result = new HandleRef(this, hr);

                m_hWnd = newHwnd;

            return result;

        }

        protected override unsafe void DestroyWindowCore(HandleRef hwnd)
        {
            IntPtr handle;
            HWND__* hwn;

            handle = hwnd.Handle;
            hwn = (HWND__*)handle.ToPointer();

            // Only a window that Cleanup has not destroyed yet; the handle is nulled so that
            // Cleanup does not destroy it again.
            if (hwn == m_hWnd)
            {
                Module1.DestroyWindow(hwn);
                m_hWnd = null;
            }
        }

        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            Fire_WindowChange(ref rcBoundingBox);
            base.OnWindowPositionChanged(rcBoundingBox);
        }

        /// <summary>
        /// On message 7, focus goes to the window GetWindow with 5 returns for the tree's handle,
        /// one step where CFileList takes two.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            unsafe
            {
                switch((msg))
                {
                    case 7:
                        Module1.SetFocus(Module1.GetWindow(m_hWnd, 5));
                        break;
                }
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

#region NAME 追加

        /// <summary>
        /// A null handler is ignored, and a new one replaces the old.
        /// </summary>
        public void AttachWindowHandler(IWindowTreeUpdate pWindow)
        {
            if(pWindow != null)
            {
                m_pWindowUpdate = pWindow;
            }
        }

private void Fire_WindowChange(ref Rect rcBound)
        {
            if (m_pWindowUpdate != null)
            {
                m_pWindowUpdate.OnWindowTreePositionChanged(ref rcBound);
            }
        }
#endregion
        /// <summary>
        /// Same order as CFileList: its own window and helper first, then the base, which runs even
        /// if Cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    Cleanup();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
