/*
 * Declares the volume notification data and the volume controller contract that MixerVolumeControl
 * implements. Boolean members marshal as one byte. raise_OnVolumeChangedEvent, marked SpecialName,
 * is the public way to fire OnVolumeChangedEvent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Bravenia.Utility.Volume;
namespace Bravenia.Utility.Volume
{
    #region interface
    public interface IVolumeEventArgs
    {
        int MinVolume
        {
            get;
        }
        int MaxVolume
        {
            get;
        }
        int Volume
        {
            get;
        }
        bool IsMuting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        ChangedType Type
        {
            get;
        }
    }
    public interface IMixerVolumeController
    {
        int MinVolume
        {
            get;
        }
        int MaxVolume
        {
            get;
        }
        int Volume
        {
            get;
            set;
        }
        /// <summary>
        /// In MixerVolumeControl, the setter skips the device call when the value equals the cached
        /// flag.
        /// </summary>
        bool IsMuting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }
        event VolumeEventHandler OnVolumeChangedEvent;
        [SpecialName]
        void raise_OnVolumeChangedEvent(object Sender, IVolumeEventArgs Args);
    }
    #endregion
}
