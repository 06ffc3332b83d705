/*
 * Carries one volume notification: the mixer's range, current level, mute flag and what changed.
 * MixerVolumeControl.OnMixerControlChange fills all five properties through the setters and passes
 * the object on as IVolumeEventArgs, so receivers see only the getters. The dispose methods hold
 * no resources.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Bravenia.Utility.Volume
{
    internal class VolumeEventArgs:IVolumeEventArgs, System.IDisposable
    {
        #region member
        private int m_MinVolume;
        private int m_MaxVolume;
        private int m_Volume;
        private bool m_IsMuting;
        /// <summary>
        /// Defaults to ctNone (0) until set.
        /// </summary>
        private ChangedType m_Type;
        #endregion
        #region Constructor
        public VolumeEventArgs()
		{
		}
        #endregion
        #region Dispose
        private void LocalDispose()
        {
        }
        private void LocalFinalize()
        {
        }
        /// <summary>
        /// Both branches call empty methods, so disposing only suppresses finalization.
        /// </summary>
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

        #region get/set property
        /// <summary>
        /// The setters are not part of IVolumeEventArgs; only code that holds the class type can
        /// write these values.
        /// </summary>
        public virtual int MinVolume
        {
            get
            {
                return m_MinVolume;
            }
            set
            {
                m_MinVolume = value;
            }
        }
        public virtual int MaxVolume
        {
            get
            {
                return m_MaxVolume;
            }
            set
            {
                m_MaxVolume = value;
            }
        }
        public virtual int Volume
        {
            get
            {
                return m_Volume;
            }
            set
            {
                m_Volume = value;
            }
        }
        public virtual bool IsMuting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_IsMuting;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_IsMuting = value;
            }
        }
        public virtual ChangedType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        #endregion
    }
}
