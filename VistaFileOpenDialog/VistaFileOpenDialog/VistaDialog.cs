/*
 * Drives the shell's COM open-file dialog in a fixed order. Init creates the dialog object;
 * SetOptions and SetFileType only store an option mask and a filter buffer. ShowDialog applies
 * them, shows the dialog and copies the chosen file-system paths into a list that GetFileName and
 * GetFileNum read. The filter, title and first-folder buffers and the COM pointer stay in fields
 * until a later call replaces them or Dispose frees them. Without a successful Init, ShowDialog
 * returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace VistaFileOpenDialog
{
    unsafe public partial class VistaDialog:IDisposable
    {
        /// <summary>
        /// Null until Init succeeds; CleanUpNativeResource releases it and sets it back to null.
        /// </summary>
        private IFileOpenDialog* m_pfd;
        /// <summary>
        /// Kept in fields so these buffers outlive the calls that use them; FreeStrings frees them
        /// at the next ShowDialog or on dispose.
        /// </summary>
        private UInt16* initDir;
        private UInt16* dlgtitle;

        /// <summary>
        /// Filter text as NUL-separated name and pattern strings closed by an empty string; the
        /// specs from GetFileTypes point into this buffer.
        /// </summary>
        private UInt16* g_fileFilters;
        /// <summary>
        /// Holds the whole mask given to SetOptions, not only the multi-select bit.
        /// </summary>
        private UInt32 m_dwAllowMultSel;

        /// <summary>
        /// Null before any show and after a cancelled or failed one.
        /// </summary>
        private System.Collections.ArrayList arrFileName;

        public VistaDialog()
        {
            
            m_pfd = null;

            g_fileFilters = null;
            arrFileName = null;
            m_dwAllowMultSel = 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Init()
        {
            bool succeeded = true;
            // Once the object exists, later calls return true without creating another; a negative
            // HRESULT gives false.
            if (m_pfd == null)
            {
                Guid clsid = IFileOpenDialog.CLSID;
                Guid iid = IFileOpenDialog.IID;
                IFileOpenDialog* pfd = null;
                succeeded = ShellMethods.CoCreateInstance(ref clsid, IntPtr.Zero, ShellMethods.CLSCTX_INPROC_SERVER, ref iid, (void**)&pfd) >= 0;
                m_pfd = pfd;
            }
            return succeeded;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetOptions(FILEOPENDIALOGOPTIONS dwOpt)
        {
            // Replaces any earlier mask; the mask reaches the dialog only in ShowDialog.
            m_dwAllowMultSel = (UInt32)dwOpt;
            return true;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFileType(string strOpenTypes)
        {
            // Makes the scan in GetFileTypes meet an empty string, so Text\0*.txt becomes
            // Text\0*.txt\0\0. A null argument throws here, so callers check for null first.
            if (!strOpenTypes.EndsWith("\0\0"))
            {
                strOpenTypes = string.Format("{0}{1}", strOpenTypes, "\0\0");
            }

            
			//加载过滤器
            if (g_fileFilters != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)this.g_fileFilters);
                g_fileFilters = null;
            }
            // Written as UTF-16, matching the UInt16 pointer it is stored in.
            IntPtr old = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(strOpenTypes);//写入内存
            g_fileFilters = (UInt16*)old.ToPointer();

            return true;
        }

        /// <summary>
        /// The file types of the filter set by SetFileType: one for each name and pattern pair,
        /// pointing into the filter buffer.
        /// </summary>
        internal COMDLG_FILTERSPEC[] GetFileTypes()
        {
            System.Collections.Generic.List<COMDLG_FILTERSPEC> fileTypes = new System.Collections.Generic.List<COMDLG_FILTERSPEC>();
            // Each step takes a name and skips its length plus one for the NUL, then takes the
            // pattern the same way, so Text\0*.txt\0All\0*.*\0\0 gives two specs. A name followed
            // by an empty pattern stops the scan and is not added; a null buffer gives an empty
            // array.
            UInt16* ptr = g_fileFilters;
            while (ptr != null && *ptr != 0)
            {
                COMDLG_FILTERSPEC spec;
                spec.pszName = ptr;
                ptr += new string((char*)ptr).Length + 1;
                spec.pszSpec = ptr;
                if (*ptr == 0)
                {
                    break;
                }
                ptr += new string((char*)ptr).Length + 1;
                fileTypes.Add(spec);
            }
            return fileTypes.ToArray();
        }

        /// <summary>
        /// Shows the dialog over hWnd with the options and file types set, the title and the first
        /// folder, and keeps the chosen paths for GetFileName. False if nothing was chosen.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ShowDialog(IntPtr hWnd, string strTitle, string strInitDir)
        {
            // Cleared first so that a failed or cancelled show leaves GetFileNum at zero.
            arrFileName = null;
            if (m_pfd == null)
            {
                return false;
            }
            UInt32 dwFlags = 0;
            // The stored mask is OR-ed into the dialog's current options, so the dialog's own
            // defaults stay set.
            IFileOpenDialog.GetOptions(m_pfd, &dwFlags);
            IFileOpenDialog.SetOptions(m_pfd, dwFlags | m_dwAllowMultSel);
            COMDLG_FILTERSPEC[] fileTypes = GetFileTypes();
            if (fileTypes.Length > 0)
            {
                // fixed pins the managed array while the native call reads it.
                fixed (COMDLG_FILTERSPEC* pFileTypes = fileTypes)
                {
                    IFileOpenDialog.SetFileTypes(m_pfd, (UInt32)fileTypes.Length, pFileTypes);
                }
            }
            // Buffers from a previous show are freed before new ones are allocated.
            FreeStrings();
            if (strTitle != null)
            {
                dlgtitle = (UInt16*)Marshal.StringToHGlobalUni(strTitle);
                IFileOpenDialog.SetTitle(m_pfd, dlgtitle);
            }
            if (strInitDir != null)
            {
                initDir = (UInt16*)Marshal.StringToHGlobalUni(strInitDir);
                Guid iidItem = IShellItem.IID;
                IShellItem* pFolder = null;
                // If the folder path cannot be parsed into a shell item, the dialog keeps its own
                // starting folder.
                if (ShellMethods.SHCreateItemFromParsingName(initDir, IntPtr.Zero, ref iidItem, (void**)&pFolder) >= 0)
                {
                    IFileOpenDialog.SetFolder(m_pfd, pFolder);
                    IShellItem.Release(pFolder);
                }
            }
            // A cancelled dialog answers with a failure code.
            IShellItemArray* pResults = null;
            if (IFileOpenDialog.Show(m_pfd, hWnd) < 0 || IFileOpenDialog.GetResults(m_pfd, &pResults) < 0)
            {
                return false;
            }
            UInt32 count = 0;
            IShellItemArray.GetCount(pResults, &count);
            arrFileName = new System.Collections.ArrayList();
            // Items that cannot be fetched or have no file-system path are skipped, so the list
            // can hold fewer paths than count.
            for (UInt32 i = 0; i < count; i++)
            {
                IShellItem* pItem = null;
                UInt16* pszPath = null;
                if (IShellItemArray.GetItemAt(pResults, i, &pItem) < 0)
                {
                    continue;
                }
                if (IShellItem.GetDisplayName(pItem, IShellItem.SIGDN_FILESYSPATH, &pszPath) >= 0)
                {
                    arrFileName.Add(new string((char*)pszPath));
                    // GetDisplayName returns a COM-allocated string; it is copied into a managed
                    // string and then freed with FreeCoTaskMem.
                    Marshal.FreeCoTaskMem((IntPtr)pszPath);
                }
                IShellItem.Release(pItem);
            }
            IShellItemArray.Release(pResults);
            return true;
        }

        private void FreeStrings()
        {
            if (dlgtitle != null)
            {
                Marshal.FreeHGlobal((IntPtr)dlgtitle);
                dlgtitle = null;
            }
            if (initDir != null)
            {
                Marshal.FreeHGlobal((IntPtr)initDir);
                initDir = null;
            }
        }

        private void CleanUpManagedResource()
        {
            arrFileName = null;
            CleanUpNativeResource();
        }

        private void CleanUpNativeResource()
        {
            FreeStrings();
            if (g_fileFilters != null)
            {
                Marshal.FreeHGlobal((IntPtr)g_fileFilters);
                g_fileFilters = null;
            }
            if (m_pfd != null)
            {
                IFileOpenDialog.Release(m_pfd);
                m_pfd = null;
            }
        }

        public System.Collections.ArrayList GetFileName()
        {
			
            // Returns the same list object the dialog keeps; it is null until a show succeeds.
            return this.arrFileName;
        }
        public UInt32 GetFileNum()
        {
            UInt32 retNum;

            if (arrFileName == null)
            {
                retNum = 0;
            }
            else
            {
                retNum = (UInt32)arrFileName.Count;
            }
			
            return retNum;
        }
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
				
                CleanUpManagedResource();//在DISPOSE时调用
            }
            else
            {
                CleanUpNativeResource();//在被GC回收时调用
            }
			
        } 
		

        //编写一个public的Dispose()函数用来干掉所有被本类使用的资源,最简化代码的方法就是调用Dispose(true)。调用之后的对象就废掉不可再用。
        //Dispose()还要增加System.GC.SuppressFinalize(this)把本类自己从垃圾收集队列里干掉，防止二次free
        public void Dispose()
        {
			
            Dispose(true);
            System.GC.SuppressFinalize(this);
			
        }
    }
}
