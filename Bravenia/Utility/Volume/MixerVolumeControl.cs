/*
 * Exposes the system mixer's volume and mute through IMixerVolumeController, backed by a native
 * proxy that is opened on first use. Every property calls Initialization, which creates and opens
 * the proxy once and caches the range, level and mute flag. A failed open leaves the proxy null,
 * so the next access tries again. The Volume and IsMuting getters re-read the device, and their
 * setters write through to it. The proxy reports changes through OnMixerControlChange, which
 * refreshes the cache and raises OnVolumeChangedEvent to the handlers stored in
 * m_VolumeEventHandler.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Bravenia.Utility.Volume;
using System.Collections.Generic;
namespace Bravenia.Utility.Volume
{
    internal partial class MixerVolumeControl:IMixerVolumeController, System.IDisposable
    {
        #region member
        /// <summary>
        /// Null until Initialization succeeds, and null again after Dispose; every device read or
        /// write goes through it.
        /// </summary>
        private unsafe CMixerVolumeControlProxy* m_pProxy;
        private int m_MinVolume;
        private int m_MaxVolume;
        private int m_Volume;
        private bool m_IsMuting;
        private VolumeEventHandler m_VolumeEventHandler;
        #endregion
        #region Constructor
        public MixerVolumeControl()
		{
			// MinVolume and MaxVolume return -1 and 0 while the mixer cannot be opened.
			m_MinVolume = -1;
			m_MaxVolume = 0;
		}
        #endregion
    
        #region dispose
        /// <summary>
        /// Opens the mixer on first use and reads its range; false if it cannot be opened.
        /// </summary>
        private unsafe bool Initialization()
        {
            // Already open, so the cached range is not read again.
            if (m_pProxy != null)
            {
                return true;
            }
            CMixerVolumeControlProxy* pProxy = NativeModule.New<CMixerVolumeControlProxy>();
            // Open is given this object. On failure the proxy is deleted and m_pProxy stays null,
            // so a later access retries.
            if (!pProxy->Open(this))
            {
                NativeModule.delete(pProxy);
                return false;
            }
            m_pProxy = pProxy;
            // The range is read once per open. OnMixerControlChange refreshes level and mute but
            // not these two.
            m_MinVolume = m_pProxy->GetMinVolume();
            m_MaxVolume = m_pProxy->GetMaxVolume();
            m_Volume = m_pProxy->GetVolume();
            m_IsMuting = m_pProxy->GetMute();
            return true;
        }
        private unsafe void LocalFinalize()
        {
            if (m_pProxy != null)
            {
                // Nulling the pointer makes a later property access reopen the mixer through
                // Initialization.
                m_pProxy->Close();
                NativeModule.delete(m_pProxy);
                m_pProxy = null;
            }
        }
        private void LocalDispose()
        {
            this.LocalFinalize();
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
        #region get/set property
        public virtual int MinVolume
        {
            get
            {
                // Initialization is called for its side effect and its result is ignored, so a
                // failed open returns -1.
                this.Initialization();
                return m_MinVolume;
            }
            set
            {
                // Changes only the cached value; the device range is not written, and a reopen
                // after Dispose reads it from the device again.
                if(!this.Initialization()) return;
           
                m_MinVolume = value;
            }
        }
        public virtual int MaxVolume
        {
            get
            {
                this.Initialization();
                return m_MaxVolume;
            }
            set
            {
                if (!this.Initialization()) return;
            
                m_MaxVolume = value;
            }
        }
        public virtual unsafe int Volume
        {
            get
            {
                // When the mixer cannot be opened, the last cached level is returned (0 before any
                // open).
                if (!this.Initialization())
                {
                    return m_Volume;
                }
                m_Volume = m_pProxy->GetVolume();
                return m_Volume;
            }
            set
            {
                if (!this.Initialization()) return;
                // No range check: the value is passed to the device as given.
                m_Volume = value;
                m_pProxy->SetVolume(value);
            }
        }
       
        public virtual unsafe bool IsMuting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (!this.Initialization())
                {
                    return m_IsMuting;
                }
                // A live read, so a mute state changed elsewhere is seen here.
                m_IsMuting = m_pProxy->GetMute();

                return m_IsMuting;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                 if( !this.Initialization() ) return;
                 // A value equal to the cached flag sends nothing to the device.
                 if (m_IsMuting == value)
                 {
                     return;
                 }
                 m_IsMuting = value;
                 m_pProxy->SetMute(value);
            }
        }
        #endregion
        #region event
        /// <summary>
        /// The public accessors forward to the private m_EventHandler event, whose synchronized
        /// accessors update the shared delegate field.
        /// </summary>
        public virtual event VolumeEventHandler OnVolumeChangedEvent
        {
            add
            {
                m_EventHandler += value;
            }
            remove
            {
                m_EventHandler -= value;
            }
        }
       
        /// <summary>
        /// Sender is ignored; subscribers always receive this object as sender.
        /// </summary>
        [SpecialName]
        public virtual void raise_OnVolumeChangedEvent(object Sender, IVolumeEventArgs Args)
        {
            this.raise_m_EventHandler(this, Args);
        }
        private event VolumeEventHandler m_EventHandler
        {
            // Synchronized locks this instance, so concurrent add and remove calls cannot lose a
            // handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_VolumeEventHandler = (VolumeEventHandler)System.Delegate.Combine(m_VolumeEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_VolumeEventHandler = (VolumeEventHandler)System.Delegate.Remove(m_VolumeEventHandler, value);
            }
        }
        /// <summary>
        /// Called by the mixer when its volume or mute changes: refreshes the cache and raises
        /// OnVolumeChangedEvent.
        /// </summary>
        internal unsafe void OnMixerControlChange(ChangedType type)
        {
            // Reads the proxy directly, so it relies on Initialization having opened it.
            VolumeEventArgs args = new VolumeEventArgs();
            m_Volume = m_pProxy->GetVolume();
            m_IsMuting = m_pProxy->GetMute();
            // The range comes from the cache filled at open time.
            args.MinVolume = m_MinVolume;
            args.MaxVolume = m_MaxVolume;
            args.Volume = m_Volume;
            args.IsMuting = m_IsMuting;
            args.Type = type;
            this.raise_OnVolumeChangedEvent(this, args);
        }
        [SpecialName]
        protected void raise_m_EventHandler(object sender, IVolumeEventArgs args)
        {
            // The local copy means that a handler removed on another thread after the null check
            // cannot leave a null delegate to call.
            VolumeEventHandler volumeEventHandler = m_VolumeEventHandler;
            if (volumeEventHandler != null)
            {
                volumeEventHandler(sender, args);
            }
        }
        #endregion
    }
}
