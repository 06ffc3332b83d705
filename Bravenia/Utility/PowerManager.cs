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
        // The two keep-awake holds; the execution state sent is both together.
        private uint m_esScreen;
        private uint m_esSystem;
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
        #region public method
        /// <summary>
        /// Adds the observer to the list that the power subject notifies.
        /// </summary>
        public unsafe void Attcach(IPowerObserverCLI observer)
        {
            PowerProxyNode* pNode = NativeModule.CreatePowerProxyNode(observer);
            pNode->m_pNext = m_pProxyList;
            m_pProxyList = pNode;
            m_pPower->m_pProxyList = m_pProxyList;
        }
        /// <summary>
        /// Removes the observer's node from the list; an observer not attached is ignored.
        /// </summary>
        public unsafe void Detach(IPowerObserverCLI observer)
        {
            PowerProxyNode* pPrev = null;
            for (PowerProxyNode* pNode = m_pProxyList; pNode != null; pPrev = pNode, pNode = pNode->m_pNext)
            {
                if (NativeModule.GetObserver(pNode) == observer)
                {
                    if (pPrev == null)
                        m_pProxyList = pNode->m_pNext;
                    else
                        pPrev->m_pNext = pNode->m_pNext;
                    NativeModule.delete(pNode);
                    break;
                }
            }
            m_pPower->m_pProxyList = m_pProxyList;
        }
        /// <summary>
        /// Keeps the display on until AllowScreen.
        /// </summary>
        public void PreventScreen()
        {
            m_esScreen = SystemPower.ES_DISPLAY_REQUIRED;
            SystemPower.SetThreadExecutionState(SystemPower.ES_CONTINUOUS | m_esScreen | m_esSystem);
        }
        public void AllowScreen()
        {
            m_esScreen = 0;
            SystemPower.SetThreadExecutionState(SystemPower.ES_CONTINUOUS | m_esScreen | m_esSystem);
        }
        /// <summary>
        /// False keeps the system from sleeping on its idle timer; true allows it again. The
        /// display hold of PreventScreen stays as it is.
        /// </summary>
        public void AllowTimerPower(bool allow)
        {
            m_esSystem = allow ? 0 : SystemPower.ES_SYSTEM_REQUIRED;
            SystemPower.SetThreadExecutionState(SystemPower.ES_CONTINUOUS | m_esScreen | m_esSystem);
        }
        #endregion
        #region base Dispose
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
