// Stand-in for the audio mixer device, which on Windows the native proxy opens through the
// mixer API. The one mixer of the machine is kept here in memory: its volume (0 to 65535, the
// range of a mixer volume control) and its mute. Every open proxy is told of a change, as the
// mixer tells every open handle, and passes it on to the control that opened it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bravenia.Utility.Volume
{
    internal struct CMixerVolumeControlProxy
    {
        private const int MIN_VOLUME = 0;
        private const int MAX_VOLUME = 0xFFFF;

        private static int s_volume = MAX_VOLUME;
        private static bool s_mute;
        private static readonly List<IntPtr> s_openHandles = new List<IntPtr>();

        private IntPtr m_pControl;

        public bool Open(MixerVolumeControl control)
        {
            m_pControl = (IntPtr)GCHandle.Alloc(control);
            s_openHandles.Add(m_pControl);
            return true;
        }

        public void Close()
        {
            s_openHandles.Remove(m_pControl);
            ((GCHandle)m_pControl).Free();
            m_pControl = IntPtr.Zero;
        }

        public int GetMinVolume() { return MIN_VOLUME; }
        public int GetMaxVolume() { return MAX_VOLUME; }
        public int GetVolume() { return s_volume; }
        public bool GetMute() { return s_mute; }

        public void SetVolume(int volume)
        {
            s_volume = Math.Max(MIN_VOLUME, Math.Min(MAX_VOLUME, volume));
            NotifyChange(ChangedType.ctVolume);
        }

        public void SetMute(bool mute)
        {
            s_mute = mute;
            NotifyChange(ChangedType.ctMuting);
        }

        private static void NotifyChange(ChangedType type)
        {
            foreach (IntPtr handle in s_openHandles.ToArray())
                ((MixerVolumeControl)((GCHandle)handle).Target).OnMixerControlChange(type);
        }
    }
}
