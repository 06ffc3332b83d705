using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetConvertPath(CConvertItem* self, ushort* strPath)
    {
        bool result;
        if (strPath != null)
        {
            // The old string is freed before the assignment so it is not leaked; a null path
            // leaves the stored value untouched and returns false.
            FreeComBstr((ATL.CComBSTR*)((nint)self + 4));
            AssignComBstr((ATL.CComBSTR*)((nint)self + 4), strPath);
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }

    internal static unsafe ushort* GetConvertPath(CConvertItem* self)
    {
        ushort* result = (ushort*)*(int*)((nint)self + 4);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetConvertSource(CConvertItem* self, ushort* strPath)
    {
        bool result;
        if (strPath != null)
        {
            // The source string lives at the start of the item, the output path four bytes later.
            FreeComBstr((ATL.CComBSTR*)self);
            AssignComBstr((ATL.CComBSTR*)self, strPath);
            result = true;
        }
        else
        {
            result = false;
        }

        return result;
    }

    internal static unsafe ushort* GetConvertSource(CConvertItem* self)
    {
        ushort* result = (ushort*)*(int*)self;
        return result;
    }

    internal static unsafe uint HandleTranscoderEvent(DrpTranscoder* self, uint eventCode, void* pInstance)
    {
        uint result = 8u;
        return result;
    }

    internal static unsafe uint GetMovieMiscValue(CMovieConvertor* self)
    {
        uint result = (uint)(*(int*)((nint)self + 1464));
        return result;
    }

    internal static unsafe void ReleaseDividerFiles(CFileDivider* self)
    {
        if (*(int*)((nint)self + 136) != 0)
        {
            delete((void*)*(int*)((nint)self + 136));
            *(int*)((nint)self + 136) = 0;
        }

        if (*(int*)((nint)self + 140) != 0)
        {
            delete((void*)*(int*)((nint)self + 140));
            *(int*)((nint)self + 140) = 0;
        }
    }

    internal static unsafe void SetDividerNotify(CFileDivider* self, IMSNotify* pNotify)
    {
        *(int*)((nint)self + 132) = (int)pNotify;
    }

    internal static unsafe void SetMidFilePath(CFileDivider* self, ATL.PackedWord* MidFilePath)
    {
        AssignString((ATL.PackedWord*)((nint)self + 156), MidFilePath);
    }

    internal static unsafe void SetMovieXmlFilePath(CFileDivider* self, ATL.PackedWord* MovieXMLFilePath)
    {
        AssignString((ATL.PackedWord*)((nint)self + 160), MovieXMLFilePath);
    }

    internal static unsafe void SetStillXmlFilePath(CFileDivider* self, ATL.PackedWord* StillXMLFilePath)
    {
        AssignString((ATL.PackedWord*)((nint)self + 164), StillXMLFilePath);
    }

    internal static unsafe uint DividerThreadProc(void* pParam)
    {
        uint result;
        CFileDivider* divider = (CFileDivider*)pParam;
        ExecuteDivide(divider);
        result = 0u;
        return result;
    }

    internal static unsafe uint SetDividerInputList(CFileDivider* self, std.StringVector* vFileList)
    {
        int hr = 0;
        uint result;
        // A null list and an empty list return different codes; an empty list still clears the old
        // contents first.
        if (vFileList == null)
        {
            hr = 805306370;
            result = (uint)hr;
        }
        else
        {
            ClearListItems((std.StringVector*)((nint)self + 12));
            uint count = GetListCount(vFileList);
            if (0u == count)
            {
                hr = 805306369;
                result = (uint)hr;
            }
            else
            {
                for (uint index = 0u; index < count; index++)
                {
                    PushBackListItem((std.StringVector*)((nint)self + 12), GetListItem(vFileList, index));
                }

                // The second list is emptied only after a successful load, so stale results from a
                // previous run are dropped.
                ClearListItems((std.StringVector*)((nint)self + 84));
                result = (uint)hr;
            }
        }

        return result;
    }

    internal static unsafe void SetMidFileNotify(CMidFileManager* self, IMSNotify* pNotify)
    {
        *(int*)((nint)self + 64) = (int)pNotify;
    }

    internal static unsafe void SetMidFileInputList(CMidFileManager* self, std.StringVector* pInputList)
    {
        *(int*)((nint)self + 48) = (int)pInputList;
    }

    internal static unsafe uint SetMidFileFileList(CMidFileManager* self, std.StringVector* vFileList)
    {
        int hr = 0;
        uint result;
        if (vFileList == null)
        {
            hr = 805306370;
            result = (uint)hr;
        }
        else
        {
            // Old entries are cleared before the copy, so on the empty-list code the manager is
            // left with no files.
            ClearListItems((std.StringVector*)((nint)self + 12));
            uint count = GetListCount(vFileList);
            if (0u == count)
            {
                hr = 805306369;
                result = (uint)hr;
            }
            else
            {
                for (uint index = 0u; index < count; index++)
                {
                    PushBackListItem((std.StringVector*)((nint)self + 12), GetListItem(vFileList, index));
                }

                result = (uint)hr;
            }
        }

        return result;
    }

    internal static unsafe uint SetMidFileInputs(CMidFileManager* self, std.StringVector* pInputList)
    {
        int hr = 0;
        uint result;
        if (pInputList == null)
        {
            hr = 805306370;
            result = (uint)hr;
        }
        else
        {
            ClearListItems((std.StringVector*)((nint)self + 12));
            uint count = GetListCount(pInputList);
            if (0u == count)
            {
                hr = 805306369;
                result = (uint)hr;
            }
            else
            {
                for (uint index = 0u; index < count; index++)
                {
                    PushBackListItem((std.StringVector*)((nint)self + 12), GetListItemAt(pInputList, index));
                }

                result = (uint)hr;
            }
        }

        return result;
    }

    internal static unsafe void InitNotifyArg(tagMSNotifyArg* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
        *(int*)((nint)self + 24) = 0;
        EmptyString((ATL.SimpleString*)((nint)self + 28));
    }

    internal static unsafe void SetMovieFinishEvent(CMovieConvertor* self, void* hEvent)
    {
        *(int*)((nint)self + 96) = (int)hEvent;
    }

    internal static unsafe void SetPictureDuration(CMovieConvertor* self, int pictureDuration)
    {
        *(int*)((nint)self + 1512) = pictureDuration;
    }

    internal static unsafe long GetElapsedTicks(CMovieConvertor* self)
    {
        long result = *(long*)((nint)self + 1472);
        return result;
    }

    internal static unsafe uint InitMovieConvertor(CMovieConvertor* self)
    {
        int hr = 0;
        *(int*)((nint)self + 60) = -1;
        *(int*)((nint)self + 52) = -1;
        *(sbyte*)((nint)self + 56) = 0;
        *(sbyte*)((nint)self + 1528) = 0;
        ResetMovieProgress(self);
        *(long*)((nint)self + 1504) = Environment.TickCount;
        return (uint)hr;
    }

    internal static unsafe long GetRunningTime(CMovieConvertor* self)
    {
        long now = Environment.TickCount;
        // Milliseconds since InitMovieConvertor; depends on the start stamp written there.
        long result = now - *(long*)((nint)self + 1504);
        return result;
    }

    internal static unsafe uint MovieConvertThreadProc(void* pParam)
    {
        CMovieConvertor* convertor = (CMovieConvertor*)pParam;
        RunMovieConversion(convertor);
        CheckMovieCompletion(convertor);
        uint result = 1u;
        return result;
    }

    internal static unsafe uint RunMovieConversion(CMovieConvertor* self)
    {
        int hr = 0;
        GetSystemTimeAsFileTime((_FILETIME*)((nint)self + 1516));
        uint count = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68));
        uint item = 0u;
        for (uint index = 0u; index < count; index++, item++)
        {
            // A set flag is cleared and the index stepped back one, so the same slot is converted
            // again; the loop still runs exactly count times, so one retry consumes one pass and
            // the last item may then go unconverted.
            if (1 == *(byte*)((nint)self + 1528))
            {
                *(sbyte*)((nint)self + 1528) = 0;
                item--;
                ConvertMovieItem(self, (int)item);
            }
            else
            {
                ConvertMovieItem(self, (int)item);
            }
        }

        return (uint)hr;
    }

    internal static unsafe void CheckMovieCompletion(CMovieConvertor* self)
    {
        // All work is done when the finished count equals items plus extra picture duration minus
        // skipped items, e.g. 5 items, 2 extra, 1 skipped gives 6.
        if (*(int*)((nint)self + 1444) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)) + *(int*)((nint)self + 1512) - *(int*)((nint)self + 1524))
        {
            *(sbyte*)((nint)self + 56) = 1;
            *(int*)((nint)self + 1424) = 4;
            *(int*)((nint)self + 1436) = 100;
            NotifyMovieStatus(self);
            // The short pause gives the completion notice time to be handled before the finish
            // event wakes the waiter.
            Sleep(100u);
            SetEvent((void*)*(int*)((nint)self + 96));
        }
        else
        {
            // Every item having been skipped sets the flag at offset 8, which the picture thread
            // also tests before finishing.
            if (*(int*)((nint)self + 1524) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
            {
                *(sbyte*)((nint)self + 8) = 1;
            }

            // Finished plus skipped covering all items still releases the waiter, but without the
            // final 100 percent notification.
            if (*(int*)((nint)self + 1444) + *(int*)((nint)self + 1524) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
            {
                SetEvent((void*)*(int*)((nint)self + 96));
            }
        }
    }

    internal static unsafe uint GetCurrentConvertItem(CMovieConvertor* self)
    {
        int hr = 0;
        uint result;
        CConvertItem* item = null;
        // An index at or past the item count returns an error code without touching the timers.
        if ((uint)(*(int*)((nint)self + 1464)) < GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
        {
            item = *GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 1464)));
        }
        else
        {
            hr = 805306372;
            result = (uint)hr;
            return result;
        }

        *(long*)((nint)self + 1472) = *(long*)((nint)self + 1472) + *(long*)((nint)self + 1496);
        *(long*)((nint)self + 1496) = 0L;
        result = (uint)hr;
        return result;
    }

    internal static unsafe void OnMovieEvent(CMovieConvertor* self, uint eventCode, void* pInstance)
    {
        // This callback receives a pointer four bytes into the convertor, so the owning object
        // starts four bytes lower and every field below is read from that base.
        nint owner = (nint)self - 4;
        if ((eventCode & 1u) != 0u || (eventCode & 2u) != 0u || (eventCode & 4u) != 0u || (eventCode & 32u) != 0u)
        {
            // Bit 2 marks a failed item: status is reported, the output is made writable
            // (attribute 128 is normal), deleted so no partial file remains, then status 4 is
            // sent.
            if ((eventCode & 2u) != 0u)
            {
                *(int*)(owner + 1424) = 2;
                *(int*)(owner + 1428) = 9;
                *(int*)(owner + 1432) = 100;
                NotifyMovieStatus((CMovieConvertor*)owner);
                // Clearing read-only first lets DeleteFile succeed on an output that carries that
                // attribute.
                SetFileAttributesW(GetConvertPath(*GetConvertItemAt((std.ConvertItemVector*)(owner + 68), (uint)(*(int*)(owner + 1464)))), 128u);
                DeleteFile(GetConvertPath(*GetConvertItemAt((std.ConvertItemVector*)(owner + 68), (uint)(*(int*)(owner + 1464)))));
                *(int*)(owner + 1424) = 4;
                NotifyMovieStatus((CMovieConvertor*)owner);
            }
            else
            {
                *(int*)(owner + 1424) = 0;
                // Its return code is ignored; an out-of-range index only skips the elapsed-time
                // fold.
                GetCurrentConvertItem((CMovieConvertor*)owner);
                *(int*)(owner + 1432) = 100;
                *(int*)(owner + 1440) = (int)GetConvertItemCount((std.ConvertItemVector*)(owner + 68)) + *(int*)(owner + 1512);
                *(int*)(owner + 1444) = *(int*)(owner + 1464) + 1;
                BeginMovieItem((CMovieConvertor*)owner);
                NotifyMovieStatus((CMovieConvertor*)owner);
            }

            // The event at offset 92 is signalled on both paths so a thread waiting on this item
            // is released either way.
            SetEvent((void*)*(int*)(owner + 92));
        }
    }

    internal static unsafe uint ResetMovieCache(CMovieConvertor* self)
    {
        int hr = 0;
        EmptyString((ATL.SimpleString*)((nint)self + 1452));
        SetString((ATL.SimpleString*)((nint)self + 1452), GetConvertSource(*GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 1464)))));
        return (uint)hr;
    }

    internal static unsafe void OnMovieError(CMovieConvertor* self, uint errorCode, void* pInstance)
    {
        // The error callback also receives a pointer four bytes into the convertor; owner is the
        // real object start.
        nint owner = (nint)self - 4;
        // The waiter is released first, before status and counters change.
        SetEvent((void*)*(int*)(owner + 92));
        *(int*)(owner + 1432) = 100;
        *(int*)(owner + 52) = (int)errorCode;
        *(int*)(owner + 1424) = 2;
        *(int*)(owner + 1428) = (int)errorCode;
        NotifyMovieStatus((CMovieConvertor*)owner);
        // The last entry of the shared input list is removed because this item failed; that list
        // is the one stored at offset 48.
        PopBackList((std.StringVector*)*(int*)(owner + 48));
        *(int*)(owner + 1444) = *(int*)(owner + 1444) - 1;
        if (*(int*)(owner + 1444) == (int)GetConvertItemCount((std.ConvertItemVector*)(owner + 68)) + *(int*)(owner + 1512) - *(int*)(owner + 1524))
        {
            *(int*)(owner + 1424) = 4;
            *(int*)(owner + 1432) = 100;
            *(int*)(owner + 1436) = 100;
            NotifyMovieStatus((CMovieConvertor*)owner);
        }

        *(sbyte*)(owner + 56) = 1;
    }

    internal static unsafe void OnMoviePosition(CMovieConvertor* self, uint pos, void* pInstance)
    {
        // Position callbacks arrive through the same interior pointer, four bytes past the
        // convertor start.
        nint owner = (nint)self - 4;
        *(int*)(owner + 1432) = (int)pos;
        *(int*)(owner + 1424) = 1;
        UpdateMoviePosition((CMovieConvertor*)owner);
        *(int*)(owner + 1444) = *(int*)(owner + 1464);
        // Offset 1532 remembers the last index started, so the per-item start runs once per item
        // even though positions arrive many times.
        if (*(int*)(owner + 1532) != *(int*)(owner + 1464))
        {
            BeginMovieItem((CMovieConvertor*)owner);
            *(int*)(owner + 1532) = *(int*)(owner + 1464);
        }

        UpdateMovieProgress((CMovieConvertor*)owner);
        *(int*)(owner + 1440) = (int)GetConvertItemCount((std.ConvertItemVector*)(owner + 68)) + *(int*)(owner + 1512);
        *(int*)(owner + 1444) = *(int*)(owner + 1464) + 1;
        NotifyMovieStatus((CMovieConvertor*)owner);
    }

    internal static unsafe void StopTranscoder(CMovieConvertor* self)
    {
        *(sbyte*)((nint)self + 1460) = 1;
        StopTranscodeConverter((TranscodeConverter*)((nint)self + 104));
        // The one-second sleep lets the transcoder thread see the stop flag and wind down before
        // the caller goes on.
        Sleep(1000u);
    }

    internal static unsafe uint InitPictureConvertor(CPictureConvertor* self)
    {
        int hr = 0;
        InitNotifyArg((tagMSNotifyArg*)((nint)self + 204));
        *(int*)((nint)self + 248) = 0;
        *(int*)((nint)self + 252) = 0;
        *(int*)((nint)self + 256) = 0;
        *(sbyte*)((nint)self + 268) = 0;
        return (uint)hr;
    }

    internal static unsafe void SetPictureMovieNumber(CPictureConvertor* self, int movieNum)
    {
        *(int*)((nint)self + 260) = movieNum;
    }

    internal static unsafe uint PictureConvertThreadProc(void* pParam)
    {
        CPictureConvertor* convertor = (CPictureConvertor*)pParam;
        RunPictureConversion(convertor);
        uint result;
        // The same completion rule as for movies: finished equals items plus movie count minus
        // skipped.
        if (*(int*)((nint)convertor + 224) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)convertor + 68)) + *(int*)((nint)convertor + 260) - *(int*)((nint)convertor + 264))
        {
            FinishPictureConversion(convertor, convertor);
            Sleep(100u);
            result = 1u;
        }
        else if (*(int*)((nint)convertor + 264) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)convertor + 68)) && *(byte*)((nint)convertor + 8) != 0)
        {
            FinishPictureConversion(convertor, convertor);
            result = 1u;
        }
        else if (GetConvertItemCount((std.ConvertItemVector*)((nint)convertor + 68)) == 0u && *(byte*)((nint)convertor + 8) != 0)
        {
            FinishPictureConversion(convertor, convertor);
            result = 1u;
        }
        else
        {
            result = 1u;
        }

        return result;
    }

    internal static unsafe void FinishPictureConversion(CPictureConvertor* self, CPictureConvertor* pPictureConvertor)
    {
        *(sbyte*)((nint)pPictureConvertor + 245) = 1;
        *(int*)((nint)pPictureConvertor + 204) = 4;
        *(int*)((nint)pPictureConvertor + 216) = 100;
        NotifyPictureStatus(pPictureConvertor);
    }

    internal static unsafe uint RunPictureConversion(CPictureConvertor* self)
    {
        int hr = 0;
        try
        {
            uint count = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68));
            uint item = 0u;
            for (uint index = 0u; index < count; index++, item++)
            {
                if (1 == *(byte*)((nint)self + 268))
                {
                    *(sbyte*)((nint)self + 268) = 0;
                    // A set flag retries the previous slot in place of the next; the loop still
                    // makes exactly count passes, so each retry drops one later item.
                    item--;
                    ConvertPictureItem(self, (int)item);
                }
                else
                {
                    ConvertPictureItem(self, (int)item);
                }
            }
        }
        catch (Exception)
        {
        }

        return (uint)hr;
    }

    internal static unsafe uint ResetPictureCache(CPictureConvertor* self)
    {
        int hr = 0;
        try
        {
            EmptyString((ATL.SimpleString*)((nint)self + 232));
            SetString((ATL.SimpleString*)((nint)self + 232), GetConvertSource(*GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 248)))));
        }
        catch (Exception)
        {
        }

        return (uint)hr;
    }

    internal static unsafe uint GetPictureProgressPercent(CPictureConvertor* self)
    {
        long now = Environment.TickCount;
        *(long*)((nint)self + 96) = *(long*)((nint)self + 96) + (now - *(long*)((nint)self + 120));
        *(long*)((nint)self + 104) = *(long*)((nint)self + 96) + *(long*)((nint)self + 112);
        int hr = 0;
        float ratio = 0f;
        // Because the budget is never negative the ratio is at most 1, e.g. 300 done and 600
        // estimated gives 33 percent.
        if (*(long*)((nint)self + 104) >= *(long*)((nint)self + 96))
        {
            ratio = (float)((double)(float)(*(long*)((nint)self + 96)) / (double)(float)(*(long*)((nint)self + 104)));
        }
        else
        {
            ratio = 1f;
        }

        *(uint*)((nint)self + 216) = (uint)(100d * ratio);
        return (uint)hr;
    }

    internal static unsafe void BeginPictureTimer(CPictureConvertor* self, long convertedDuration)
    {
        *(long*)((nint)self + 96) = convertedDuration;
        // Without movies, earlier converted time is discarded so pictures alone drive the
        // percentage.
        if (*(int*)((nint)self + 260) == 0)
        {
            *(long*)((nint)self + 96) = 0L;
        }

        *(long*)((nint)self + 120) = Environment.TickCount;
        *(ulong*)((nint)self + 112) = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)) * 50u;
    }

    internal static unsafe void PausePictureConversion(CPictureConvertor* self)
    {
        *(sbyte*)((nint)self + 244) = 1;
        // Resetting the event makes the worker block on its next wait until it is set again.
        ResetEvent((void*)*(int*)((nint)self + 240));
        Sleep(10u);
    }

    internal static unsafe void StopPictureThread(CPictureConvertThread* self)
    {
        *(sbyte*)((nint)self + 72) = 1;
        // The second gives the thread time to notice the stop flag.
        Sleep(1000u);
    }

    internal static unsafe uint SetPictureNotifier(CPictureConvertThread* self, IDrpTransNotifier2* pNotify)
    {
        *(int*)((nint)self + 60) = (int)pNotify;
        uint result = 0u;
        return result;
    }

    internal static unsafe CRegisterTool* InitRegisterTool(CRegisterTool* self)
    {
        return self;
    }

    internal static unsafe void ReleaseRegisterTool(CRegisterTool* self)
    {
    }

    internal static unsafe uint TranscodeThreadProc(void* pParam)
    {
        RunTranscodeConverter((TranscodeConverter*)pParam);
        uint result = 0u;
        return result;
    }

    internal static unsafe TranscodeProperty* InitTranscodeProperty(TranscodeProperty* self)
    {
        // Both 64-byte halves are zeroed so every pointer field starts null before a format call
        // fills it.
        memset((void*)self, 0, 64u);
        *(int*)self = 0;
        memset((void*)((nint)self + 64), 0, 64u);
        *(int*)((nint)self + 64) = 0;
        *(long*)((nint)self + 72) = 0L;
        return self;
    }

    internal static unsafe void ReleaseTranscodeProperty(TranscodeProperty* self)
    {
    }

    internal static unsafe TRANSCODE_PROP* GetTranscodePropAsRaw(TranscodeProperty* self)
    {
        TRANSCODE_PROP* result = (TRANSCODE_PROP*)self;
        return result;
    }

    internal static unsafe TRANSCODE_PROP* GetTranscodeVideoPropPointer(TranscodeProperty* self)
    {
        TRANSCODE_PROP* result = (TRANSCODE_PROP*)((nint)self + 64);
        return result;
    }

    internal static unsafe uint SetTranscodeInputFormat(TranscodeProperty* self, FILE_INPUT_FORMAT* inPut)
    {
        CopyTranscodePath((TranscodeBuffer*)((nint)self + 240), GetString((ATL.SimpleString*)inPut));
        *(int*)((nint)self + 4) = (int)((nint)self + 240);
        uint result = 0u;
        return result;
    }

    internal static unsafe uint SetTranscodeOutputFormat(TranscodeProperty* self, FILE_OUTPUT_FORMAT* outPut)
    {
        CopyTranscodePath((TranscodeBuffer*)((nint)self + 760), GetString((ATL.SimpleString*)outPut));
        *(int*)((nint)self + 68) = (int)((nint)self + 760);
        CONTENTS_TYPE contentsType = default(CONTENTS_TYPE);
        VIDEO_CODEC videoCodec = default(VIDEO_CODEC);
        AUDIO_CODEC audioCodec = default(AUDIO_CODEC);
        // Any format other than 2 uses the alternate MPEG-2 and Layer II codecs; format 2 picks
        // standard ones only when the byte at offset 8 is set.
        if (*(int*)((nint)outPut + 4) != 2)
        {
            contentsType = CONTENTS_TYPE.CONTENTS_TYPE_MPEG2PS;
            videoCodec = VIDEO_CODEC.VIDEO_CODEC_MPEG2_ALT;
            audioCodec = AUDIO_CODEC.AUDIO_CODEC_MPEG1L2_ALT;
        }
        else
        {
            contentsType = CONTENTS_TYPE.CONTENTS_TYPE_MPEG2PS;
            if (*(byte*)((nint)outPut + 8) != 0)
            {
                videoCodec = VIDEO_CODEC.VIDEO_CODEC_MPEG2;
                audioCodec = AUDIO_CODEC.AUDIO_CODEC_MPEG1L2;
            }
            else
            {
                videoCodec = VIDEO_CODEC.VIDEO_CODEC_MPEG2_ALT;
                audioCodec = AUDIO_CODEC.AUDIO_CODEC_MPEG1L2_ALT;
            }
        }

        *(int*)((nint)self + 64) = 0;
        *(int*)((nint)self + 92) = (int)contentsType;
        ConfigureVideoCodec(self, videoCodec, outPut);
        ConfigureAudioCodec(self, audioCodec, outPut);
        uint result = 0u;
        return result;
    }

    internal static unsafe uint ConfigureVideoCodec(TranscodeProperty* self, VIDEO_CODEC eVideoCodece, FILE_OUTPUT_FORMAT* outPut)
    {
        switch (eVideoCodece)
        {
            case VIDEO_CODEC.VIDEO_CODEC_MPEG2:
                *(int*)((nint)self + 104) = (int)((nint)self + 128);
                ConfigureMpeg2VideoProp(self, outPut);
                break;
            case VIDEO_CODEC.VIDEO_CODEC_MPEG2_ALT:
                *(int*)((nint)self + 104) = (int)((nint)self + 128);
                *(sbyte*)((nint)self + 165) = 0;
                ConfigureMpeg2VideoProp(self, outPut);
                break;
        }

        *(int*)((nint)self + 96) = (int)eVideoCodece;
        uint result = 0u;
        return result;
    }

    internal static unsafe uint ConfigureAudioCodec(TranscodeProperty* self, AUDIO_CODEC eAudioCodec, FILE_OUTPUT_FORMAT* outPut)
    {
        switch (eAudioCodec)
        {
            case AUDIO_CODEC.AUDIO_CODEC_MPEG1L2:
                *(int*)((nint)self + 108) = (int)((nint)self + 184);
                ConfigureMpeg1AudioProp(self, outPut);
                break;
            case AUDIO_CODEC.AUDIO_CODEC_MPEG1L2_ALT:
                *(int*)((nint)self + 108) = (int)((nint)self + 184);
                ConfigureMpeg1AudioProp(self, outPut);
                break;
        }

        *(int*)((nint)self + 100) = (int)eAudioCodec;
        uint result = 0u;
        return result;
    }

    internal static unsafe uint ConfigureMpeg2VideoProp(TranscodeProperty* self, FILE_OUTPUT_FORMAT* outPut)
    {
        VIDEO_MPEG2V_PROP* prop = (VIDEO_MPEG2V_PROP*)((nint)self + 128);
        *(int*)((nint)prop + 16) = *(int*)((nint)outPut + 12);
        if (*(int*)((nint)outPut + 16) == 0)
        {
            *(int*)((nint)prop + 28) = 2;
        }
        else
        {
            *(int*)((nint)prop + 28) = 3;
        }

        *(int*)((nint)prop + 8) = *(int*)((nint)outPut + 28);
        *(int*)((nint)prop + 12) = *(int*)((nint)outPut + 32);
        *(int*)((nint)prop + 4) = *(int*)((nint)outPut + 24);
        *(int*)prop = *(int*)((nint)outPut + 20);
        *(int*)((nint)prop + 20) = 1;
        *(int*)((nint)prop + 32) = 1;
        uint result = 0u;
        return result;
    }

    internal static unsafe uint ConfigureMpeg1AudioProp(TranscodeProperty* self, FILE_OUTPUT_FORMAT* outPut)
    {
        AUDIO_MPEG1L2_PROP* prop = (AUDIO_MPEG1L2_PROP*)((nint)self + 184);
        *(int*)((nint)prop + 48) = 1;
        *(int*)((nint)prop + 12) = 256000;
        *(int*)((nint)prop + 4) = 48000;
        *(int*)((nint)prop + 16) = 16;
        *(int*)((nint)prop + 8) = 2;
        *(int*)((nint)prop + 20) = 0;
        *(int*)((nint)prop + 24) = 2;
        *(double*)((nint)prop + 32) = 1d;
        *(double*)((nint)prop + 40) = 1d;
        uint result = 0u;
        return result;
    }
}
