/*
 * Wraps a native helper object that the constructor creates and both dispose paths free. Start
 * hands the application name and the isWindows7 flag to the helper and returns its result.
 */
using System;

namespace Bravenia.Utility
{
    public partial class VOFSProxy:IDisposable
    {
        #region private member
        private unsafe CVOFSHelper* m_pVOFS;
        #endregion

        #region Constructor
        public unsafe VOFSProxy()
        {
            m_pVOFS = NativeModule.New<CVOFSHelper>();
        }
        #endregion

        #region public method
        public unsafe bool Start(string appName, bool isWindows7)
        {
            // The helper is dereferenced without a check, so Start must be called before Dispose.
            return m_pVOFS->Start(appName, isWindows7);
        }
        #endregion
 
        #region Dispose
        private unsafe void LocalDispose()
        {
            // Both dispose paths free the helper the same way. Nulling the pointer makes a second
            // call a no-op.
            this.LocalFinalize();
        }
        private unsafe void LocalFinalize()
        {
            if (m_pVOFS != null)
            {
                NativeModule.delete(m_pVOFS);
                m_pVOFS = null;
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
            this.LocalFinalize();
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
