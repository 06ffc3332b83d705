// Stand-in for the drive-arrival detector, which on Windows watches the operating system's device
// notifications for discs put in or taken out of a drive. Here a drive is a one-letter folder of
// the host folder's "Drives" (HostFolder), as for the authoring server stand-in, and a disc is in
// it while its media.txt exists: the detector watches those files and tells the attached callback
// of each disc inserted and ejected.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Bravenia.Logic.DiscExportor;

/// <summary>
/// The native detector: a GCHandle of the watcher of the drive folders, and the callback attached.
/// </summary>
internal unsafe struct CDeviceDetector
{
    public IntPtr m_pWatcher;
    public DeviceDetectCallbackImpl* m_pCallback;
}

/// <summary>
/// The native callback the detector calls: a GCHandle of the managed callback.
/// </summary>
internal struct DeviceDetectCallbackImpl
{
    public IntPtr m_pCallback;

    public static unsafe DeviceDetectCallbackImpl* Create(IDeviceDetectCallbackRef callback)
    {
        DeviceDetectCallbackImpl* pCallback = (DeviceDetectCallbackImpl*)Marshal.AllocHGlobal(sizeof(DeviceDetectCallbackImpl));
        pCallback->m_pCallback = (IntPtr)GCHandle.Alloc(callback);
        return pCallback;
    }

    public static unsafe void Delete(DeviceDetectCallbackImpl* pCallback)
    {
        ((GCHandle)pCallback->m_pCallback).Free();
        Marshal.FreeHGlobal((IntPtr)pCallback);
    }

    public static unsafe IDeviceDetectCallbackRef GetCallback(DeviceDetectCallbackImpl* pCallback)
    {
        return (IDeviceDetectCallbackRef)((GCHandle)pCallback->m_pCallback).Target;
    }
}

internal static unsafe class DeviceDetectorNative
{
    private const string MEDIA_FILE = "media.txt";

    public static CDeviceDetector* Create()
    {
        string drives = HostFolder.Get("Drives");
        Directory.CreateDirectory(drives);
        CDeviceDetector* pDetector = (CDeviceDetector*)Marshal.AllocHGlobal(sizeof(CDeviceDetector));
        pDetector->m_pCallback = null;
        IntPtr detector = (IntPtr)pDetector;
        // A disc is put in when media.txt is created and taken out when it is deleted.
        FileSystemWatcher watcher = new FileSystemWatcher(drives, MEDIA_FILE);
        watcher.IncludeSubdirectories = true;
        watcher.Created += (sender, e) => Notify(detector, DriveOf(e.FullPath), true);
        watcher.Deleted += (sender, e) => Notify(detector, DriveOf(e.FullPath), false);
        pDetector->m_pWatcher = (IntPtr)GCHandle.Alloc(watcher);
        return pDetector;
    }

    public static void Delete(CDeviceDetector* pDetector)
    {
        GCHandle watcher = (GCHandle)pDetector->m_pWatcher;
        ((FileSystemWatcher)watcher.Target).Dispose();
        watcher.Free();
        Marshal.FreeHGlobal((IntPtr)pDetector);
    }

    private static FileSystemWatcher GetWatcher(CDeviceDetector* pDetector)
    {
        return (FileSystemWatcher)((GCHandle)pDetector->m_pWatcher).Target;
    }

    public static void Start(CDeviceDetector* pDetector)
    {
        GetWatcher(pDetector).EnableRaisingEvents = true;
    }

    public static void Stop(CDeviceDetector* pDetector)
    {
        GetWatcher(pDetector).EnableRaisingEvents = false;
    }

    public static void Attach(CDeviceDetector* pDetector, DeviceDetectCallbackImpl* pCallback)
    {
        pDetector->m_pCallback = pCallback;
    }

    public static void Detach(CDeviceDetector* pDetector)
    {
        pDetector->m_pCallback = null;
    }

    private static void Notify(IntPtr detector, sbyte drive, bool inserted)
    {
        DeviceDetectCallbackImpl* pCallback = ((CDeviceDetector*)detector)->m_pCallback;
        if (pCallback == null)
            return;
        if (inserted)
            DeviceDetectCallbackImpl.GetCallback(pCallback).DiskInsert(drive);
        else
            DeviceDetectCallbackImpl.GetCallback(pCallback).DiskEject(drive);
    }

    private static sbyte DriveOf(string mediaFile)
    {
        return (sbyte)Char.ToUpperInvariant(Path.GetFileName(Path.GetDirectoryName(mediaFile))[0]);
    }
}
