/*
 * Pairs a managed string with a native UTF-16 copy that is made on demand for native calls, and
 * frees that copy on Dispose.
 */
using System;
namespace Bravenia.Utility
{
    internal partial class ManagedString : System.IDisposable
    {
        public unsafe ManagedString(string str)
		{
			// A null string stays null, and GetUnManagedString then returns null without
			// allocating.
			m_str	= str;
			m_pTStr = null;
		}
        /// <summary>
        /// The string as a native UTF-16 buffer, created on the first call and kept until Dispose.
        /// </summary>
        public unsafe ushort* GetUnManagedString()
        {
            if (m_pTStr == null && m_str != null)
            {
                // StringToHGlobalUni adds a terminating zero. Later calls return this same
                // pointer, so callers must not free it themselves.
                m_pTStr = (ushort*)System.Runtime.InteropServices.Marshal.StringToHGlobalUni(m_str);
            }
            return m_pTStr;
        }
        private unsafe void FreeUnManagedString()
        {
            if (m_pTStr != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_pTStr);
                // Nulling the pointer keeps a second Dispose harmless and lets a later
                // GetUnManagedString allocate a fresh copy.
                m_pTStr = null;
            }
        }
        #region Dispose
        private void LocalDispose()
        {
            this.FreeUnManagedString();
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

        #region private member
        private string m_str;
        private unsafe ushort* m_pTStr;
        #endregion
    }
}
