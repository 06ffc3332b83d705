/*
 * Process-wide holder of a current disc type, a current state and three change flags, all reached
 * through GetStateManagerInstance. Disc type and state are stored as System.Enum, so any enum
 * value fits and callers must cast back to their own type. The change flags cascade downward.
 * Setting project change to true also marks preview and project data as changed, and setting
 * preview change to true marks project data. Setting any flag to false clears only that flag.
 */
using System;
using Bravenia.Utility;
using System.Runtime.InteropServices;
namespace Bravenia.Utility.StateManagerLogic
{
    public class StateManager : IDisposable
    {
        #region private member
        /// <summary>
        /// Created on the first GetStateManagerInstance call and cleared by LocalDispose.
        /// </summary>
        private static StateManager m_pStateManager = null;
        private System.Enum m_discEnum;
        private System.Enum m_stateEnum;

        /// <summary>
        /// All three flags start false in the constructor. Their accessors marshal bool as one
        /// byte.
        /// </summary>
        private bool  m_projectChange;

        private bool  m_previewChange;
        
        private bool  m_projectDataChange;
        #endregion
        public static StateManager GetStateManagerInstance()
        {
            if (m_pStateManager == null)
            {
                m_pStateManager = new StateManager();
            }
            return m_pStateManager;
        }
        public void SetDiscType(System.Enum discEnum)
        {
           this.m_discEnum = discEnum;
        }
        public void SetCurState(System.Enum stateEnum)
        {
            this.m_stateEnum = stateEnum;
        }
        public System.Enum GetDiscType()
        {
            return m_discEnum;
        }
        public System.Enum GetCurState()
        {
            return m_stateEnum;
        }
        /// <summary>
        /// Example: SetProjectChange(true) followed by SetPreviewChange(false) leaves project true,
        /// preview false and data true.
        /// </summary>
        public void SetProjectChange([MarshalAs(UnmanagedType.U1)]bool flag)
        {

            this.m_projectChange = flag;
            if (this.m_projectChange)
            {
                this.m_previewChange = true;
                this.m_projectDataChange = true;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetProjectChange()
        {
            return m_projectChange;
        }
        public void SetPreviewChange([MarshalAs(UnmanagedType.U1)]bool flag)
        {
            this.m_previewChange = flag;
            if (this.m_previewChange)
            {
                this.m_projectDataChange = true;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GePreviewChange()
        {
            return m_previewChange;
        }
        /// <summary>
        /// No cascade here: project data is the lowest flag, and setting it leaves the other two as
        /// they are.
        /// </summary>
        public void SetProjectDataChange([MarshalAs(UnmanagedType.U1)]bool flag)
        {
            this.m_projectDataChange = flag;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetProjectDataChange()
        {
            return m_projectDataChange;
        }
        #region Constructor
        private StateManager()
        {
            this.m_projectChange = false;
            this.m_previewChange = false;
            this.m_projectDataChange = false;
        }
        #endregion
        private void LocalDispose()
        {
            // The field is nulled before Dispose is called on the instance, so the nested Dispose
            // finds null and stops instead of recursing. Afterward GetStateManagerInstance builds
            // a new instance with all flags false.
            if (StateManager.m_pStateManager != null)
            {
                IDisposable disposable = StateManager.m_pStateManager;
                StateManager.m_pStateManager = null;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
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
    }
}
