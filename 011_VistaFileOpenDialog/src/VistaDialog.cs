using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace VistaFileOpenDialog
{
    unsafe public partial class VistaDialog:IDisposable
    {
        private IFileOpenDialog* m_pfd;
        private std.w * initDir;
        private std.w * dlgtitle;

        private UInt16* g_fileFilters;
        /// <summary>
        /// Holds the whole option mask passed to SetOptions, not only the multi-select bit.
        /// </summary>
        private UInt32 m_dwAllowMultSel;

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
            bool _bValue = true;
            return _bValue;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetOptions(FILEOPENDIALOGOPTIONS dwOpt)
        {
            // Only stores the options; nothing is sent to the dialog here and true is always
            // returned.
            m_dwAllowMultSel = (UInt32)dwOpt;
            bool _bValue = true;
            return _bValue;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetFileType(string strOpenTypes)
        {
            // The native dialog needs the list ended by two NULs, and a string already ending that
            // way is left alone.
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
            bool _bValue;
            // StringToHGlobalAuto writes UTF-16 on Windows, matching the UInt16 pointer it is
            // stored in.
            IntPtr old = System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(strOpenTypes);//写入内存
            g_fileFilters = (UInt16*)old.ToPointer();

            _bValue = true;

            return _bValue;
        }

        public System.Collections.ArrayList GetFileName()
        {
			
            // Returns the live list rather than a copy, and null before any file is selected.
            System.Collections.ArrayList _ArrayList = this.arrFileName;
			
            return _ArrayList;
        }
        public UInt32 GetFileNum()
        {
            UInt32 retNum;

            // A missing list counts as zero files, so callers need not check for null.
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
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool t)
        {
            if (t)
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
