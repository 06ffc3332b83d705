/*
 * Carries one dialog request to VistaFileDialgEx: the owner window, filter, title and first folder
 * as inputs, plus fields for the output. The constructor starts with an empty file name and both
 * flags false.
 */
using System;
using System.Runtime.InteropServices;

namespace VistaFileOpenDialog
{
    public class FileDialogOption:IDisposable
    {
        /// <summary>
        /// Passed as the owner window of both the open dialog and the save dialog.
        /// </summary>
        public IntPtr  m_hWnd;//父窗口句柄
        /// <summary>
        /// Name and pattern strings separated by NUL characters; null means no file types are set.
        /// </summary>
        public string  m_strFilter;//过滤字符串
        public string  Title;//标题
        public string  m_strInitDir;//初始目录

        //输出
        public string  m_FileName;
        public bool m_bMutiSelect;
        public bool m_bReadOnly;

        public FileDialogOption()
        {
            m_FileName = "";
            m_bMutiSelect = false;
            m_bReadOnly = false;
        }

        private void CleanUpManagedResource()
        {
        }

        private void CleanUpNativeResource()
        {
        }

        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
				
                CleanUpManagedResource();
            }
            else
            {
                CleanUpNativeResource();
            }
            
        } 

        //编写一个public的Dispose函数用来干掉所有被本类使用的资源,最简化代码的方法就是调用Dispose(true)。调用之后的对象就废掉不可再用。
        //Dispose()还要增加System.GC.SuppressFinalize(this)把本类自己从垃圾收集队列里干掉，防止二次free
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
