/*
 * Hosts the native file list inside WPF and turns native selection callbacks into managed events.
 * CFileOpenManager owns a CFileList, a CFileTree and a native object. Once both hosts have built
 * their child windows, LoadFileOpenManager hands those handles to the native object, which then
 * calls back through IFileOpenManagerUpdate. Each callback copies the native string and sets a
 * property on CFileList or CFileTree, whose setter raises the matching event. Position changes
 * flow the other way: each host reports its new bounds to the manager, which resizes the native
 * windows, and failures go through RaiseError, which ends in a thrown FacadeException.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;

namespace Lanletec.FileSelect
{
    // 選択変更時のイベント処理
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    /// <summary>
    /// Carries one selected path plus a list for batched selections. CFileList reuses a single
    /// instance for SelectionChanged and DoubleClickStackChanged, so a handler that keeps it sees
    /// it change on the next event; DoubleClickChanged gets a fresh one each time.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs, IDisposable
    {
        private string m_StrFilename;
        private IList<String> m_Value;
        public SelectionChangedEventArgs(String SelectedItem)
        {
            m_StrFilename = SelectedItem;
        
            // Starts empty rather than null, so CFileList can Add to it and Clear it without a
            // check until Dispose drops it.
            m_Value = new List<String>();
        }

        private void Destroy()
        {
            Cleanup();
        }

        /// <summary>
        /// List&lt;String&gt; is not IDisposable, so the cast yields null and only the reference is
        /// dropped; after this SelectedItems returns null.
        /// </summary>
        private void Cleanup()
        {
            IDisposable disposableValue = m_Value as IDisposable;
            if (disposableValue != null)
            {
                disposableValue.Dispose();
            }
            m_Value = null;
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
            set
            {
                m_StrFilename = value;
            }
        }

        public IList<String> SelectedItems
        {
            get
            {
                return m_Value;
            }
        }
    }

    // 選択変更時のイベント処理
    public delegate void DoubleClickEventHandler(object sender, SelectionChangedEventArgs e);
    // 選択変更時のイベント処理
    public delegate void DoubleClickStackEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Wraps the native list window as a WPF element. The native CCreateWindow helper is allocated
    /// in the constructor and makes the child window in BuildWindowCore; m_hWnd stays null until
    /// that succeeds and again after the window is destroyed.
    /// </summary>
    public class CFileList : System.Windows.Interop.HwndHost
    {
        private unsafe CCreateWindow* m_ListWindowCreate;
        private unsafe HWND__* m_hWnd;
        /// <summary>
        /// Newest item set through SelectedItem; "_Begin" does not reset it, so after a batch it
        /// holds the last real item.
        /// </summary>
        private string m_SelectedItem;
        private string m_SelectedStackItem;
        private SelectionChangedEventHandler m_handler;
        private string m_DoubleClickItem;
        private DoubleClickEventHandler m_hDoubleClick;
        private DoubleClickStackEventHandler m_hDoubleClickStack;
        private IWindowListUpdate m_pWindowUpdate;
        /// <summary>
        /// One argument object shared by batch selection and stack double-clicks; its SelectedItems
        /// list is the one the SelectedItems property exposes.
        /// </summary>
        private SelectionChangedEventArgs m_Args;

        /// <summary>
        /// The shared argument object starts with an empty batch; the native helper makes the
        /// child window when WPF builds the host.
        /// </summary>
        public unsafe CFileList()
        {
            m_Args = new SelectionChangedEventArgs(null);
            // The helper lives in native memory from here until Cleanup passes it to
            // DeleteCreateWindow.
            m_ListWindowCreate = Module1.InitCreateWindow((CCreateWindow*)Module1.@new((uint)sizeof(CCreateWindow)));
        }

        private void Destroy()
        {
            Cleanup();
        }

        /// <summary>
        /// Destroys the child window first, then the helper that made it; each pointer is nulled so
        /// a second call does nothing.
        /// </summary>
        private unsafe void Cleanup()
        {
            if (m_hWnd != null)
            {
                Module1.DestroyWindow(m_hWnd);
                m_hWnd = null;
            }
            if (m_ListWindowCreate != null)
            {
                Module1.DeleteCreateWindow(m_ListWindowCreate, 1u);
                m_ListWindowCreate = null;
            }
        }

        /// <summary>
        /// The native side drives this as a small protocol: "_Begin" and "_End" are markers and are
        /// never stored, any other value is recorded and appended. A null value compares unequal to
        /// both markers, so it is stored and added like an item.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                if (0 == String.Compare(value, "_Begin"))
                {
                    m_Args.SelectedItems.Clear();
                }
                else if (0 == String.Compare(value, "_End"))
                {
                    // "_End" raises SelectionChanged once for the whole batch, with every item
                    // added since "_Begin". For example, "_Begin", "a", "b", "_End" raises one
                    // event whose SelectedItems holds "a" and "b", and SelectedItem the newest.
                    m_Args.SelectedItem = m_SelectedItem;
                    raise_SelectionChanged(this, m_Args);
                }
                else
                {
                    // An item set outside a batch is still appended, so the list grows until the
                    // next "_Begin" clears it.
                    m_SelectedItem = value;
                    m_Args.SelectedItems.Add(value);
                }
            }
        }

        /// <summary>
        /// Setting this raises DoubleClickStackChanged with the shared argument object, overwriting
        /// its SelectedItem but leaving the batch list as it was.
        /// </summary>
        public string DoubleClickStackItem
        {
            get
            {
                return m_SelectedStackItem;
            }
            set
            {
                m_SelectedStackItem = value;
                m_Args.SelectedItem = value;
                raise_DoubleClickStackChanged(this, m_Args);
            }
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so its contents change with the next batch.
        /// </summary>
        public IList<String> SelectedItems
        {
            get
            {
                return m_Args.SelectedItems;
            }
        }

        /// <summary>
        /// Handlers are combined by hand into m_handler, and raise_SelectionChanged invokes them in
        /// the order they were added.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                m_handler = (SelectionChangedEventHandler)System.Delegate.Combine(m_handler, value);
            }
            remove
            {
                m_handler = (SelectionChangedEventHandler)System.Delegate.Remove(m_handler, value);
            }
        }

        /// <summary>
        /// With no subscribers nothing happens. A handler that throws stops the rest of the list,
        /// and the exception reaches whichever setter raised the event.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void raise_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if(null != m_handler)
            {
                m_handler(sender, e);
            }
        }

        public string DoubleClickItem
        {
            get
            {
                return m_DoubleClickItem;
            }
            set
            {
                SelectionChangedEventArgs args = null;

                m_DoubleClickItem = value;

                // A fresh argument object per double-click, so a handler may keep it; its
                // SelectedItems list is empty.
                args = new SelectionChangedEventArgs(m_DoubleClickItem);
                raise_DoubleClickChanged(this, args);
            }
        }

        public event DoubleClickEventHandler DoubleClickChanged
        {
            add
            {
                m_hDoubleClick = (DoubleClickEventHandler)System.Delegate.Combine(m_hDoubleClick, value);
            }
            remove
            {
                m_hDoubleClick = (DoubleClickEventHandler)System.Delegate.Remove(m_hDoubleClick, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void raise_DoubleClickChanged(Object sender, SelectionChangedEventArgs e)
        {
            if(null != m_hDoubleClick)
            {
                m_hDoubleClick(sender, e);
            }
        }

        public event DoubleClickStackEventHandler DoubleClickStackChanged
        {
            add
            {
                m_hDoubleClickStack = (DoubleClickStackEventHandler)System.Delegate.Combine(m_hDoubleClickStack, value);
            }
            remove
            {
                m_hDoubleClickStack = (DoubleClickStackEventHandler)System.Delegate.Remove(m_hDoubleClickStack, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void raise_DoubleClickStackChanged(Object sender, SelectionChangedEventArgs e)
        {
            if(null != m_hDoubleClickStack)
            {
                m_hDoubleClickStack(sender, e);
            }
        }

        /// <summary>
        /// Null until BuildWindowCore has succeeded and again after the window is destroyed;
        /// LoadFileOpenManager reads it, so the host must be built first.
        /// </summary>
        public unsafe HWND__* GetFileListHwnd()
        {
            return m_hWnd;
        }

        /// <summary>
        /// A null argument is ignored and keeps any earlier handler; there is one handler at a
        /// time, and a later call replaces it.
        /// </summary>
        public void AttachWindowHandler(IWindowListUpdate pWindow)
        {
            if(pWindow != null)
            {
                m_pWindowUpdate = pWindow;
            }
        }

        /// <summary>
        /// Asks the native helper to make a child of WPF's parent window. A nonzero result from
        /// CreateChildWindow counts as failure and returns a zero handle, leaving m_hWnd null. On
        /// success the handle is both returned to WPF and kept for GetFileListHwnd.
        /// </summary>
        protected override unsafe HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HandleRef result = new HandleRef(this, new IntPtr(0));

            HWND__* hparent = (HWND__*)hwndParent.Handle.ToPointer();

            if (Module1.CreateChildWindow(m_ListWindowCreate, hparent) != 0)
            {
                return result;
            }

            HWND__* newHwnd = Module1.GetCreateWindowHandle(m_ListWindowCreate);
            result = new HandleRef(this, new IntPtr(newHwnd));
            m_hWnd = newHwnd;

            return result;
        }

        protected override unsafe void DestroyWindowCore(HandleRef hwnd)
        {
            HWND__* hwn = (HWND__*)hwnd.Handle.ToPointer();
            // Only a window that Cleanup has not destroyed yet; the handle is nulled so that
            // Cleanup does not destroy it again.
            if (hwn == m_hWnd)
            {
                Module1.DestroyWindow(hwn);
                m_hWnd = null;
            }
        }

        /// <summary>
        /// Reports the new bounds to the attached handler before the base class places the host
        /// window; with CFileOpenManager attached, the native list is resized to them.
        /// </summary>
        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            Fire_WindowChange(ref rcBoundingBox);
            base.OnWindowPositionChanged(rcBoundingBox);
        }

        /// <summary>
        /// On message 7, focus is passed to the window reached by calling GetWindow with 5 twice
        /// from the list's handle, where the tree host calls it once. The message then goes on to
        /// the base handler with handled unchanged.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            unsafe
            {
                switch (msg)
                {
                    case 7:
                        Module1.SetFocus(Module1.GetWindow(Module1.GetWindow(m_hWnd, 5), 5));
                        break;
                }
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        private void Fire_WindowChange(ref Rect rcBound)
        {
            if (m_pWindowUpdate != null)
            {
                m_pWindowUpdate.OnWindowListPositionChanged(ref rcBound);
            }
        }

        /// <summary>
        /// Destroys the child window and frees the helper before the base HwndHost disposes; the
        /// finally makes the base run even if Cleanup throws. Because Cleanup has nulled m_hWnd, a
        /// later DestroyWindowCore for the same handle does nothing.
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

    public sealed partial class CFileOpenManager
        : ICFileOpenManager
        , IFileOpenManagerUpdate
        , IWindowTreeUpdate
        , IWindowListUpdate
        , IDisposable
    {
        /// <summary>
        /// Both hosts are created and disposed by this manager; FileTree and FileList hand out
        /// these same instances for placing in the WPF tree.
        /// </summary>
        unsafe CFileTree m_FileTree;

        unsafe CFileList m_FileList;
        /// <summary>
        /// Native object that drives the shell controls. It is null after Cleanup; SelectAll and
        /// the resize callbacks check for that, while the other commands pass it on as it is.
        /// </summary>
        unsafe CFileSelectOpetion* m_pFileSelectOpetion;
        /// <summary>
        /// Copies of the host handles taken at load time; windows the hosts build later are not
        /// seen here.
        /// </summary>
        unsafe HWND__* m_TreeHwnd;
        unsafe HWND__* m_ListHwnd;

        /// <summary>
        /// Creates the two hosts and the native object behind them, and hands this manager to the
        /// native side as the receiver of its selection callbacks.
        /// </summary>
        public unsafe CFileOpenManager()
        {
            m_FileTree = new CFileTree();
            m_FileList = new CFileList();
            // From here the hosts report their bounds to this manager, which passes them to the
            // native object through the two position callbacks.
            m_FileTree.AttachWindowHandler(this);
            m_FileList.AttachWindowHandler(this);

            m_pFileSelectOpetion = Module1.CreateFileSelectOpetion();
            Module1.SetFileOpenUpdateHandler(m_pFileSelectOpetion, this);
        }

        private void Destroy()
        {
            Cleanup();
        }

        /// <summary>
        /// Releases the shell controls first, then the hosts whose windows they live in.
        /// </summary>
        private unsafe void Cleanup()
        {
            if (m_pFileSelectOpetion != null)
            {
                // Unload comes before release, and the pointer is nulled so a second Cleanup skips
                // it.
                Module1.UnloadFileSelect(m_pFileSelectOpetion);
                Module1.ReleaseFileSelect(m_pFileSelectOpetion);
                m_pFileSelectOpetion = null;
            }
            if (m_FileList != null)
            {
                m_FileList.Dispose();
                m_FileList = null;
            }
            if (m_FileTree != null)
            {
                m_FileTree.Dispose();
                m_FileTree = null;
            }
        }

        /// <summary>
        /// Reports a failure of the native side through the shared error handler, which throws a
        /// FacadeException for it. The codes follow ErrorId: 0x80044100 search, +1 file filter,
        /// +2 change directory, +3 load.
        /// </summary>
        private void RaiseError(uint errorId)
        {
            // The code is written into the one global argument object, so the thrown exception's
            // Param is that same shared object.
            GlobalObjects.g_MusicParam.ErrorId = errorId;
            GlobalObjects.g_MusicHandler.raise_OnErrorHandler(this, GlobalObjects.g_MusicParam);
        }

        /// <summary>
        /// Starts the shell's file list and folder tree in the windows of the two hosts, which must
        /// already be shown, on the given folder and file filter.
        /// </summary>
        public unsafe void LoadFileOpenManager(string initDirectory, string initFilterString)
        {
            // Read here and not in the constructor, because the handles are null until each host's
            // BuildWindowCore has run.
            m_ListHwnd = m_FileList.GetFileListHwnd();
            m_TreeHwnd = m_FileTree.GetFileTreeHwnd();

            int hr;
            // fixed pins both strings only for the native call; a null string pins as a null
            // pointer.
            fixed (char* directory = initDirectory, filter = initFilterString)
            {
                hr = Module1.LoadFileSelect(m_pFileSelectOpetion, m_ListHwnd, m_TreeHwnd, directory, filter);
            }
            // A negative result counts as failure and raises 0x80044103, which the handler turns
            // into a load error.
            if (hr < 0)
            {
                RaiseError(0x80044103u);
            }
        }

        /// <summary>
        /// Takes an item ID list pointer from the caller; a negative result raises the
        /// change-directory code 0x80044102.
        /// </summary>
        public unsafe void ChangeDirectory(IntPtr pidl)
        {
            if (Module1.ChangeFileSelectDirectory(m_pFileSelectOpetion, (_ITEMIDLIST*)pidl.ToPointer()) < 0)
            {
                RaiseError(0x80044102u);
            }
        }

        /// <summary>
        /// Same as the overload above, but by path; the string is pinned only for the call.
        /// </summary>
        public unsafe void ChangeDirectory(string path)
        {
            int hr;
            fixed (char* directory = path)
            {
                hr = Module1.ChangeFileSelectDirectory(m_pFileSelectOpetion, directory);
            }
            if (hr < 0)
            {
                RaiseError(0x80044102u);
            }
        }

        /// <summary>
        /// Shows only the files whose extensions the patterns name, such as "*.mp3;*.wav".
        /// </summary>
        public unsafe void ChangeFileFilter(string filterString)
        {
            // A null filter raises the file-filter code, and because raise_OnErrorHandler throws,
            // SetFileFilter is never reached with null.
            if (filterString == null)
            {
                RaiseError(0x80044101u);
            }
            fixed (char* filter = filterString)
            {
                Module1.SetFileFilter(m_pFileSelectOpetion, filter);
            }
        }

        /// <summary>
        /// Selects in the tree the folder the list shows, and reports it as the tree's selection.
        /// </summary>
        public unsafe void SelectFolder()
        {
            // Failure reports the change-directory code, the same one ChangeDirectory uses.
            if (Module1.SelectCurrentFolder(m_pFileSelectOpetion) < 0)
            {
                RaiseError(0x80044102u);
            }
        }

        /// <summary>
        /// Paints the tree's background in the given System.Windows.Media.Color.
        /// </summary>
        public unsafe void SetTreeBackground(ValueType color)
        {
            // The cast throws InvalidCastException for anything but a Color. Channels are packed
            // with red in the low byte and alpha dropped, so R=0x10, G=0x20, B=0x30 gives
            // 0x00302010.
            System.Windows.Media.Color background = (System.Windows.Media.Color)color;
            Module1.SetTreeBackColor(m_pFileSelectOpetion, (uint)(background.R | background.G << 8 | background.B << 16));
        }

        public unsafe CFileTree FileTree
        {
            get
            {
                return m_FileTree;
            }
        }

        public unsafe CFileList FileList
        {
            get
            {
                return m_FileList;
            }
        }

        public void SearchFile()
        {
        }

        public unsafe void SelectAll()
        {
            if(m_pFileSelectOpetion != null)
            {
                Module1.SelectAllItems(m_pFileSelectOpetion);
            }
        }

        /// <summary>
        /// Called by the native side for each list event. The native buffer is copied into a
        /// managed string, and setting SelectedItem applies the "_Begin"/"_End" batch rules. After
        /// Cleanup m_FileList is null and the callback is dropped.
        /// </summary>
        public unsafe void OnChangeSelectedItemList(std.StdString* strSelectedItem)
        {
            if (m_FileList != null)
            {
                char* result;
                result = Module1.GetStringBuffer(strSelectedItem);
                m_FileList.SelectedItem = new string(result);
            }
        }

        /// <summary>
        /// Copies the double-clicked path; each call raises DoubleClickChanged with a fresh
        /// argument object.
        /// </summary>
        public unsafe void OnDoubleClickItemList(std.StdString* strSelectedItem)
        {
            if (m_FileList != null)
            {
                char* result;
                result = Module1.GetStringBuffer(strSelectedItem);
                m_FileList.DoubleClickItem = new string(result);
            }
        }

        /// <summary>
        /// Copies the stack item, and the setter raises DoubleClickStackChanged with the shared
        /// argument object.
        /// </summary>
        public unsafe void OnDoubleClickStackItem(std.StdString* strStackItem)
        {
            if (m_FileList != null)
            {
                char* result;
                result = Module1.GetStringBuffer(strStackItem);
                m_FileList.DoubleClickStackItem = new string(result);
            }
        }

        /// <summary>
        /// Builds a TreeItem from the copied path and the native icon handle and sets it on the
        /// tree, which raises the tree's SelectionChanged.
        /// </summary>
        public unsafe void OnChangeSelectedItemTree(std.StdString* strSelectedItem, HICON__* hIcon)
        {
            TreeItem item;
            if (m_FileList != null)
            {
                String filename;

                char* result;
                result = Module1.GetStringBuffer(strSelectedItem);
                filename = new string(result);

                item = new TreeItem(filename, new IntPtr(hIcon));
                
                m_FileTree.SelectedItem = item;
            }
        }

        /// <summary>
        /// Forwards the host's new bounds; after Cleanup has nulled the native object the call is
        /// dropped.
        /// </summary>
        public unsafe void OnWindowListPositionChanged(ref Rect rcList)
        {
            if (m_pFileSelectOpetion != null)
            {
                Module1.ResizeListWindows(m_pFileSelectOpetion, ref rcList);
            }
        }

        /// <summary>
        /// Same as the list callback, but it resizes the native tree.
        /// </summary>
        public unsafe void OnWindowTreePositionChanged(ref Rect rcTree)
        {
            if (m_pFileSelectOpetion != null)
            {
                Module1.ResizeTreeWindow(m_pFileSelectOpetion, ref rcTree);
            }
        }
        // error 
        void OnErrorRaise(Object sender, IErrorEventArgs Param)
        {
        }

        protected void Dispose(bool disposing)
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
    }
}
