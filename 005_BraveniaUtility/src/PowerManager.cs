using System;
namespace Bravenia.Utility
{
    /// <summary>
    /// Singleton that owns the native power subject and a list of proxy nodes.
    /// </summary>
    public class PowerManager : System.IDisposable
    {
        #region private member
        private static PowerManager m_pThis;
        /// <summary>
        /// Static because the native subject belongs to the process, so disposing any instance
        /// frees it for all.
        /// </summary>
        private static unsafe IPowerSubject* m_pPower;
        private unsafe PowerProxyNode* m_pProxyList;
        #endregion

        #region Constructor
        private unsafe PowerManager()
		{
            // Resets the static instance field; GetPowermanager assigns it only after this
            // constructor returns.
            m_pThis = null;
            m_pProxyList = null;
			m_pPower = NativeModule.CreatePowerProcess();
		}
        #endregion
        #region Dispose
        private unsafe void LocalDispose()
        {
            if (m_pPower != null)
            {
                NativeModule.delete(m_pPower);
                m_pPower = null;
            }
        }
        #endregion
        #region public static method
        /// <summary>
        /// Not thread-safe: concurrent first calls can create two native power subjects.
        /// </summary>
        public static PowerManager GetPowermanager()
		{
			if( null == m_pThis )
				m_pThis = new PowerManager();

			return m_pThis;
		}
        #endregion
        #region base Dispose
        protected new virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
        }
        public new void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
