using System.Runtime.InteropServices;

// The native classes of the conversion module, in their 32-bit layouts; the functions of each are
// in Module1, taking the object first. The offsets Module1 reads fix the sizes.

namespace ATL
{
    /// <summary>
    /// A BSTR: the pointer to its characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CComBSTR
    {
    }
}

namespace std
{
    /// <summary>
    /// A vector of wide strings: the pointer to the array of string pointers, the count and the
    /// capacity.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct StringVector
    {
    }

    /// <summary>
    /// A vector of CConvertItem pointers, laid out as StringVector.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct ConvertItemVector
    {
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct _FILETIME
{
    public uint dwLowDateTime;
    public uint dwHighDateTime;
}

/// <summary>
/// One file to convert: the source (+0) and the converted file (+4), as BSTRs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CConvertItem
{
}

/// <summary>
/// Splits the input files into movies and pictures and converts them: +12 the inputs, +84 the
/// converted files, +132 the IMSNotify, +136 the movie and +140 the picture convertor, +156 the
/// folder of the converted files, +160 and +164 the records of converted movies and stills.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 168)]
internal unsafe struct CFileDivider
{
    public void Start()
    {
        fixed (CFileDivider* self = &this)
        {
            Module1.StartDivider(self);
        }
    }

    public void Stop()
    {
        fixed (CFileDivider* self = &this)
        {
            Module1.StopDivider(self);
        }
    }
}

/// <summary>
/// Converts movies through the transcoder: +4 its IDrpTransNotifier2, +64 the IMSNotify, +68 the
/// items, +104 the TranscodeConverter, +1424 the tagMSNotifyArg and the timers after it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1536)]
internal struct CMovieConvertor
{
}

/// <summary>
/// Converts pictures: +4 its IDrpTransNotifier2, +64 the IMSNotify, +68 the items, +96 the timers,
/// +204 the tagMSNotifyArg.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 272)]
internal struct CPictureConvertor
{
}

[StructLayout(LayoutKind.Sequential, Size = 76)]
internal struct CPictureConvertThread
{
}

[StructLayout(LayoutKind.Sequential, Size = 68)]
internal struct CMidFileManager
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CRegisterTool
{
}

/// <summary>
/// The receiver of the conversion's notifications: a GCHandle of the MidFileManagerWrapper.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IMSNotify
{
}

/// <summary>
/// The native IMSNotify of MidFileManagerWrapper.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct MidFileManageCallback
{
}

/// <summary>
/// Runs one transcode: +0 the DrpTranscoder, +4 the TranscodeProperty, +8 the notifier, +12 the
/// stop flag.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct TranscodeConverter
{
}

/// <summary>
/// The input (+0) and output (+64) TRANSCODE_PROP, the codec properties (+128 video, +184 audio)
/// and the path buffers (+240 input, +760 output).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1280)]
internal struct TranscodeProperty
{
}

/// <summary>
/// A path of at most 260 wide characters.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 520)]
internal struct TranscodeBuffer
{
}
