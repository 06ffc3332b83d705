/*
 * Hands out one shared mixer volume controller through a process-wide facade. CreateInstance
 * builds the facade on its first call and returns that facade afterward. DestroyInstance disposes
 * it and clears the slot, so the next call builds a fresh one. Each facade owns one
 * MixerVolumeControl, which every CreateMixerVolumeController call returns and which is disposed
 * with the facade.
 */
using System;
namespace Bravenia.Utility.Volume
{
    public partial class VolumeFacade:IVolumeFacade, System.IDisposable
    {
        #region member
        /// <summary>
        /// Static slot used by CreateInstance; the public constructor can still create facades
        /// outside it.
        /// </summary>
        private static IVolumeFacade m_pInstance = null;
        private readonly MixerVolumeControl m_VolumeControl;
        #endregion

        #region Constructor
        public VolumeFacade()
        {
            m_VolumeControl = new MixerVolumeControl();
        }
        #endregion

        #region Dispose
        private void LocalDispose()
        {
            this.LocalFinalize();
        }
        private void LocalFinalize()
        {
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // finally runs even after the return, so the controller is disposed whether or not
                // LocalDispose throws.
                try
                {
                    this.LocalDispose();
                    return;
                }
                finally
                {
                    this.m_VolumeControl.Dispose();
                }
            }
            this.LocalFinalize();
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
        #region public method
        /// <summary>
        /// Returns the same object each time, not a new controller. After disposal that object
        /// reopens the mixer on its next property access.
        /// </summary>
        public virtual IMixerVolumeController CreateMixerVolumeController()
        {
            return m_VolumeControl;
        }
        #endregion
        #region static method
        public static IVolumeFacade CreateInstance()
        {
            if (m_pInstance == null)
            {
                m_pInstance = new VolumeFacade();
            }
            return m_pInstance;
        }
        public static void DestroyInstance()
        {
            if (m_pInstance != null)
            {
                // Disposal happens before the slot is cleared. The slot is cleared even when it
                // was already empty.
                if (m_pInstance is System.IDisposable)
                {
                    System.IDisposable disposable = m_pInstance as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            m_pInstance = null;
        }
        #endregion
    }
}
