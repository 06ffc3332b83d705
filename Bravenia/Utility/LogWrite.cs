/*
 * Holds one process-wide native log writer behind a lazily created singleton. The private
 * constructor creates the writer and stores it in a static pointer. FreeInstance and Dispose both
 * release that pointer and null it, so whichever runs second finds null and does nothing.
 */
using System;
namespace Bravenia.Utility
{
    public class LogWrite : System.IDisposable
     {
        private unsafe LogWrite()
		{
			m_pLogWriter = NativeModule.CreateLogWriterProcess();
		}
        #region Instance
		public static LogWrite GetLogWrite() 
		{
			if ( null == m_pLog )
				m_pLog = new LogWrite();

			return m_pLog;
		}
        public unsafe static void FreeInstance()
		{
			if ( m_pLogWriter != null )
			{
				NativeModule.delete( m_pLogWriter );
				m_pLogWriter = null;
			}	  
		}
		#endregion
		#region private member
		private static LogWrite m_pLog;
		/// <summary>
		/// Static, so FreeInstance and every instance's Dispose work on this same pointer.
		/// </summary>
		private static unsafe ILogWriterProcess* m_pLogWriter;
        #endregion
        #region Dispose
        private unsafe void LocalDispose()
        {
            if (m_pLogWriter != null)
            {
                NativeModule.delete(m_pLogWriter);
                m_pLogWriter = null;
            }	
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
