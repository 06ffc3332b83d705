/*
 * Owns an IFileSaveDialog COM pointer that starts null. Dispose(true) releases it and sets the
 * field back to null, so a second Dispose does nothing, while Dispose(false) releases nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

//多一个类比较适合，不然目前VistaDialog类比较乱
namespace VistaFileOpenDialog
{
    //Vista Save Dialog
    unsafe public partial class VistaSaveDialog:IDisposable
    {
        /// <summary>
        /// Released only in CleanUpManagedResource, which checks for null first.
        /// </summary>
        IFileSaveDialog * m_pfd;
        string[] m_arrStrFileExtName;

        public VistaSaveDialog()
        {
            m_pfd = null;
        }

        private void CleanUpManagedResource()
        {
            if (m_pfd != null)
            {
                IFileSaveDialog.Release(m_pfd);
                m_pfd = null;
            }
        }

        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
				
                CleanUpManagedResource();//在DISPOSE时调用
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
