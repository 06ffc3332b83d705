/*
 * Wraps one managed string and copies it into a native UTF-16 buffer with
 * Marshal.StringToHGlobalUni, so a wrapper whose pointer is never requested never allocates. The
 * wrapper owns that buffer: Dispose(true) frees it, and Dispose(false) frees nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace VistaFileOpenDialog
{
    public unsafe partial class ManagedString : IDisposable
    {
        private string m_str;
        private UInt16* m_pTStr;

        public ManagedString(string str)
        {
            m_str = str;
            m_pTStr = null;
        }

        /// <summary>
        /// The string as a native UTF-16 buffer, created on the first call and kept until Dispose.
        /// </summary>
        public UInt16* GetUnManagedString()
        {
            // A null source string yields a null pointer and no allocation; a second call reuses
            // the existing buffer.
            if (m_pTStr == null && m_str != null)
            {
                m_pTStr = (UInt16*)Marshal.StringToHGlobalUni(m_str);
            }
            return m_pTStr;
        }

        private void FreeUnManagedString()
        {
            if (m_pTStr != null)
            {
                Marshal.FreeHGlobal((IntPtr)m_pTStr);
                // Nulling the field means a repeated Dispose frees nothing a second time.
                m_pTStr = null;
            }
        }

        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
				
                FreeUnManagedString();
            }
        }

        //编写一个public的Dispose()函数用来干掉所有被本类使用的资源,最简化代码的方法就是调用Dispose(true)。调用之后的对象就废掉，不可再用。
        //Dispose()还要增加System.GC.SuppressFinalize(this)把本类自己从垃圾收集队列里干掉，防止二次free。为什么要这样可以参见：Dispose模式
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    };
}
