// Stand-in for the transcoding engine that the conversion module drives: its property blocks,
// codec enums and notifier, and a transcoder that turns the input file into the output file it is
// asked for (here by copying it) and reports the position, the end or an error through the
// notifier, stopping when the stop flag is set. Its layouts are the engine's 32-bit ones.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal enum CONTENTS_TYPE
{
    CONTENTS_TYPE_MPEG2PS = 1
}

internal enum VIDEO_CODEC
{
    VIDEO_CODEC_MPEG2 = 1,
    VIDEO_CODEC_MPEG2_ALT = 2
}

internal enum AUDIO_CODEC
{
    AUDIO_CODEC_MPEG1L2 = 1,
    AUDIO_CODEC_MPEG1L2_ALT = 2
}

/// <summary>
/// One side of a transcode: +0 the kind, +4 the path, +28 the contents type, +32 and +36 the
/// codecs, +40 and +44 their properties.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct TRANSCODE_PROP
{
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct VIDEO_MPEG2V_PROP
{
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct AUDIO_MPEG1L2_PROP
{
}

/// <summary>
/// The receiver of a transcode's notices: a pointer to its table of OnEvent, OnError and
/// OnPosition, each taking the notifier, a value and an instance.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal unsafe struct IDrpTransNotifier2
{
    public const uint EVENT_END = 1;
    public const uint ERROR_FILE = 1;
    public const uint ERROR_STOPPED = 2;

    public static void OnEvent(IDrpTransNotifier2* p, uint eventCode)
    {
        ((delegate*<IDrpTransNotifier2*, uint, void*, void>)(*(void***)p)[0])(p, eventCode, null);
    }

    public static void OnError(IDrpTransNotifier2* p, uint errorCode)
    {
        ((delegate*<IDrpTransNotifier2*, uint, void*, void>)(*(void***)p)[1])(p, errorCode, null);
    }

    public static void OnPosition(IDrpTransNotifier2* p, uint position)
    {
        ((delegate*<IDrpTransNotifier2*, uint, void*, void>)(*(void***)p)[2])(p, position, null);
    }
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal unsafe struct DrpTranscoder
{
    private const int BLOCK_SIZE = 64 * 1024;

    /// <summary>
    /// Writes the output file from the input file, telling the notifier the position in percent
    /// after each block and then the end, or the error. Returns 0 or the error.
    /// </summary>
    public static uint Transcode(TRANSCODE_PROP* input, TRANSCODE_PROP* output, IDrpTransNotifier2* notifier, byte* stop)
    {
        string inputPath = new string((char*)*(int*)((nint)input + 4));
        string outputPath = new string((char*)*(int*)((nint)output + 4));
        uint error = 0;
        try
        {
            using (FileStream source = File.OpenRead(inputPath))
            using (FileStream target = File.Create(outputPath))
            {
                byte[] block = new byte[BLOCK_SIZE];
                int read;
                while (error == 0 && (read = source.Read(block, 0, block.Length)) > 0)
                {
                    if (*stop != 0)
                    {
                        error = IDrpTransNotifier2.ERROR_STOPPED;
                        break;
                    }
                    target.Write(block, 0, read);
                    if (notifier != null)
                        IDrpTransNotifier2.OnPosition(notifier, (uint)(source.Position * 100 / Math.Max(1, source.Length)));
                }
            }
        }
        catch (IOException)
        {
            error = IDrpTransNotifier2.ERROR_FILE;
        }
        catch (UnauthorizedAccessException)
        {
            error = IDrpTransNotifier2.ERROR_FILE;
        }
        if (notifier != null)
        {
            if (error == 0)
                IDrpTransNotifier2.OnEvent(notifier, IDrpTransNotifier2.EVENT_END);
            else
                IDrpTransNotifier2.OnError(notifier, error);
        }
        return error;
    }
}
