/*
 * Provides the native-style memory layer and workflow of a media conversion job, where every
 * object is a raw block addressed by byte offsets and pointers are kept as 32-bit ints. A file
 * divider copies an input list, then on its own thread ExecuteDivide sorts the inputs by extension
 * into a movie convertor and a picture convertor and runs each item through the transcoder with
 * fixed MPEG-2 output settings. Progress flows through notify args embedded at fixed offsets and
 * reaches a managed wrapper through a GCHandle. Movie callbacks arrive through a three-entry
 * function table placed four bytes into the convertor. StopDivider sets flags that are polled
 * between items and passed to the transcoder, and StartDivider joins any previous thread before
 * reusing the convertors.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// A convert item is an eight-byte block holding two BSTR slots, the source at offset 0 and the
    /// output path at offset 4, as PushBackConvertItem allocates it with New(8); this setter writes
    /// the second slot.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TrySetConvertPath(CConvertItem* self, ushort* strPath)
    {
        bool result;
        if (strPath != null)
        {
            // The old string is freed before the assignment so it is not leaked; a null path
            // leaves the stored value untouched and returns false.
            FreeComBstr((ATL.CComBSTR*)((nint)self + 4));
            // AssignComBstr makes its own BSTR copy, so the caller keeps ownership of strPath and
            // may free it right after the call.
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
        // Returns the item's own BSTR, or null if no path was ever set; the pointer becomes
        // invalid once FreeComBstr or DestroyConvertItems releases the item.
        return (ushort*)*(int*)((nint)self + 4);
    }

    /// <summary>
    /// Same contract as TrySetConvertPath, but for the first slot of the item.
    /// </summary>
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
        // Reads the first slot; like GetConvertPath, the returned pointer stays owned by the item.
        return (ushort*)*(int*)self;
    }

    /// <summary>
    /// Returns the constant 8 whatever the event code or instance pointer is.
    /// </summary>
    internal static unsafe uint HandleTranscoderEvent(DrpTranscoder* self, uint eventCode, void* pInstance)
    {
        return 8u;
    }

    internal static unsafe uint GetMovieMiscValue(CMovieConvertor* self)
    {
        // Offset 1464 holds the index of the item now being converted, written by ConvertMovieItem
        // and read by every movie callback.
        return (uint)(*(int*)((nint)self + 1464));
    }

    /// <summary>
    /// Frees the movie convertor block at 136 and the picture convertor block at 140 and zeroes
    /// both slots, so a second call does nothing and the next StartDivider allocates fresh blocks.
    /// Only the blocks are freed; DeleteFileDivider destroys their item vectors first.
    /// </summary>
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

    /// <summary>
    /// Only the pointer is stored; ExecuteDivide copies it into offset 64 of both convertors at the
    /// start of every run, so changing it mid-run affects only the next run.
    /// </summary>
    internal static unsafe void SetDividerNotify(CFileDivider* self, IMSNotify* pNotify)
    {
        *(int*)((nint)self + 132) = (int)pNotify;
    }

    /// <summary>
    /// ExecuteDivide uses this string as the output folder for every converted file.
    /// </summary>
    internal static unsafe void SetMidFilePath(CFileDivider* self, ATL.CString* MidFilePath)
    {
        AssignString((ATL.CString*)((nint)self + 156), MidFilePath);
    }

    /// <summary>
    /// When non-empty, RecordConverted writes one XML entry to this path for each movie output that
    /// exists.
    /// </summary>
    internal static unsafe void SetMovieXmlFilePath(CFileDivider* self, ATL.CString* MovieXMLFilePath)
    {
        AssignString((ATL.CString*)((nint)self + 160), MovieXMLFilePath);
    }

    /// <summary>
    /// The still-picture counterpart of the movie XML path, used only after the picture pass.
    /// </summary>
    internal static unsafe void SetStillXmlFilePath(CFileDivider* self, ATL.CString* StillXMLFilePath)
    {
        AssignString((ATL.CString*)((nint)self + 164), StillXMLFilePath);
    }

    /// <summary>
    /// Runs the whole divide, movie pass then picture pass, synchronously on the thread
    /// StartDivider creates, and returns 0 whatever happened.
    /// </summary>
    internal static unsafe uint DividerThreadProc(void* pParam)
    {
        uint result;
        CFileDivider* divider = (CFileDivider*)pParam;
        ExecuteDivide(divider);
        result = 0u;
        return result;
    }

    /// <summary>
    /// Each entry is copied into the divider's own list at offset 12 by PushBackListItem, so the
    /// caller may free vFileList once this returns.
    /// </summary>
    internal static unsafe uint SetDividerInputList(CFileDivider* self, std.StringVector* vFileList)
    {
        int hr = 0;
        uint result;
        // A null list and an empty list return different codes; an empty list still clears the old
        // contents first.
        if (vFileList == null)
        {
            // The null-list code differs from the empty-list code below, letting a caller tell the
            // two cases apart.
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
                // Entries keep the caller's order, which is the order ExecuteDivide later walks
                // them.
                for (uint index = 0u; index < count; index++)
                {
                    PushBackListItem((std.StringVector*)((nint)self + 12), GetListItem(vFileList, index));
                }

                // The second list is emptied only after a successful load, so stale results from a
                // previous run are dropped.
                ClearListItems((std.StringVector*)((nint)self + 84));
                // hr is still 0 here, so success returns zero.
                result = (uint)hr;
            }
        }

        return result;
    }

    /// <summary>
    /// Stores the pointer only; no reference is taken and nothing is freed later.
    /// </summary>
    internal static unsafe void SetMidFileNotify(CMidFileManager* self, IMSNotify* pNotify)
    {
        *(int*)((nint)self + 64) = (int)pNotify;
    }

    /// <summary>
    /// Unlike the setters below, this keeps the caller's list itself rather than a copy, so the
    /// list must outlive its use.
    /// </summary>
    internal static unsafe void SetMidFileInputList(CMidFileManager* self, std.StringVector* pInputList)
    {
        *(int*)((nint)self + 48) = (int)pInputList;
    }

    /// <summary>
    /// Copies into the same list at offset 12 that SetMidFileInputs fills, so whichever of the two
    /// is called last decides the contents.
    /// </summary>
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

    /// <summary>
    /// Behaves exactly like SetMidFileFileList, including the null and empty codes and clearing
    /// before the copy.
    /// </summary>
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
                    PushBackListItem((std.StringVector*)((nint)self + 12), GetListItem(pInputList, index));
                }

                result = (uint)hr;
            }
        }

        return result;
    }

    /// <summary>
    /// The arg is 28 bytes of ints followed by a string at 28: status, error code, item percent,
    /// overall percent, total count, finished count and remaining seconds, in that order, as the
    /// movie and picture code write them.
    /// </summary>
    internal static unsafe void InitNotifyArg(tagMSNotifyArg* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        *(int*)((nint)self + 16) = 0;
        *(int*)((nint)self + 20) = 0;
        *(int*)((nint)self + 24) = 0;
        // EmptyString frees any held text rather than only zeroing the pointer, so re-initialising
        // an arg already in use releases its old source name.
        EmptyString((ATL.CString*)((nint)self + 28));
    }

    /// <summary>
    /// CheckMovieCompletion signals this handle once the movie side is complete.
    /// </summary>
    internal static unsafe void SetMovieFinishEvent(CMovieConvertor* self, void* hEvent)
    {
        *(int*)((nint)self + 96) = (int)hEvent;
    }

    /// <summary>
    /// The value is added to the movie item count in the totals and completion checks;
    /// ExecuteDivide passes the number of still items here.
    /// </summary>
    internal static unsafe void SetPictureDuration(CMovieConvertor* self, int pictureDuration)
    {
        *(int*)((nint)self + 1512) = pictureDuration;
    }

    /// <summary>
    /// Offset 1472 accumulates the milliseconds of finished items, folded in by
    /// GetCurrentConvertItem; ExecuteDivide hands it to BeginPictureTimer so the picture percentage
    /// starts from the movie time.
    /// </summary>
    internal static unsafe long GetElapsedTicks(CMovieConvertor* self)
    {
        return *(long*)((nint)self + 1472);
    }

    /// <summary>
    /// Clears the error slot at 52, the done flag at 56 and the retry flag at 1528, resets every
    /// progress counter, and stamps the run start that GetRunningTime measures from; always returns
    /// 0.
    /// </summary>
    internal static unsafe uint InitMovieConvertor(CMovieConvertor* self)
    {
        int hr = 0;
        *(int*)((nint)self + 60) = -1;
        *(int*)((nint)self + 52) = -1;
        *(sbyte*)((nint)self + 56) = 0;
        *(sbyte*)((nint)self + 1528) = 0;
        // Must run before the start stamp is taken and before any item starts, because it sets
        // 1532 to -1, the marker OnMoviePosition needs to start the first item's timer.
        ResetMovieProgress(self);
        *(long*)((nint)self + 1504) = Environment.TickCount;
        return (uint)hr;
    }

    internal static unsafe long GetRunningTime(CMovieConvertor* self)
    {
        // Environment.TickCount is in milliseconds, so the difference is milliseconds as well.
        long now = Environment.TickCount;
        // Milliseconds since InitMovieConvertor; depends on the start stamp written there.
        return now - *(long*)((nint)self + 1504);
    }

    /// <summary>
    /// Called directly on the divider thread by ExecuteDivide, so the completion check sees the
    /// counters only after every item's transcode has returned.
    /// </summary>
    internal static unsafe uint MovieConvertThreadProc(void* pParam)
    {
        CMovieConvertor* convertor = (CMovieConvertor*)pParam;
        RunMovieConversion(convertor);
        CheckMovieCompletion(convertor);
        return 1u;
    }

    internal static unsafe uint RunMovieConversion(CMovieConvertor* self)
    {
        int hr = 0;
        // The wall-clock start of the run is stored at 1516 as a FILETIME.
        GetSystemTimeAsFileTime((_FILETIME*)((nint)self + 1516));
        // The count is read once, so items added to the vector while the loop runs are not
        // converted.
        uint count = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68));
        uint item = 0u;
        // item and index advance together; they differ only while the retry branch below steps
        // them back.
        for (uint index = 0u; index < count; index++, item++)
        {
            // A stop ends the run: no further item starts.
            if (0 != *(byte*)((nint)self + 1460))
            {
                break;
            }

            // A set flag is cleared and the item stepped back one, so the previous slot is
            // converted again in a pass of its own; the pass is not counted, so every later item
            // still gets its pass.
            if (1 == *(byte*)((nint)self + 1528))
            {
                *(sbyte*)((nint)self + 1528) = 0;
                item--;
                index--;
                // From item 0 the step back wraps to the largest uint, which casts to -1, so
                // ConvertMovieItem's bounds check turns that retry into a no-op.
                ConvertMovieItem(self, (int)item);
            }
            else
            {
                ConvertMovieItem(self, (int)item);
            }
        }

        return (uint)hr;
    }

    /// <summary>
    /// Compares the finished count at 1444 with the expected total and signals the finish event at
    /// 96 on either of two conditions.
    /// </summary>
    internal static unsafe void CheckMovieCompletion(CMovieConvertor* self)
    {
        // All work is done when the finished count equals items plus extra picture duration minus
        // skipped items, e.g. 5 items, 2 extra, 1 skipped gives 6.
        if (*(int*)((nint)self + 1444) == (int)GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)) + *(int*)((nint)self + 1512) - *(int*)((nint)self + 1524))
        {
            *(sbyte*)((nint)self + 56) = 1;
            *(int*)((nint)self + 1424) = 4;
            *(int*)((nint)self + 1436) = 100;
            // Status 4 with 100 overall percent is the completion notice the wrapper receives.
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

    /// <summary>
    /// On success folds the current item's elapsed milliseconds at 1496 into the running total at
    /// 1472 and zeroes 1496, so the same time is never added twice; returns 0 then.
    /// </summary>
    internal static unsafe uint GetCurrentConvertItem(CMovieConvertor* self)
    {
        int hr = 0;
        uint result;
        CConvertItem* item = null;
        // An index at or past the item count returns an error code without touching the timers.
        if ((uint)(*(int*)((nint)self + 1464)) < GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
        {
            // The range check above keeps this read inside the vector.
            item = *GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 1464)));
        }
        else
        {
            // A distinct error code for an index past the last item.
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
        // Only bits 1, 2, 4 and 32 are acted on; an event with none of them set changes nothing
        // and does not signal the item event.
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
                // The failure is reported before the output is deleted, so the wrapper still sees
                // status 2 with error 9 and 100 percent.
                NotifyMovieStatus((CMovieConvertor*)owner);
                DeleteMovieOutput((CMovieConvertor*)owner);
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
                // Restarts the item timer after the fold above, so the next position updates
                // measure from this point.
                BeginMovieItem((CMovieConvertor*)owner);
                // Finished is index plus one and total is movies plus the extra count, e.g. index
                // 2 with 5 movies and 3 pictures reports 3 of 8.
                NotifyMovieStatus((CMovieConvertor*)owner);
            }

            // The event at offset 92 is signalled on both paths so a thread waiting on this item
            // is released either way.
            SetEvent((void*)*(int*)(owner + 92));
        }
    }

    /// <summary>
    /// Copies the current item's source path into the notify arg's string at 1452, so every later
    /// notice names the file being converted; needs 1464 to be in range, which ConvertMovieItem
    /// ensures first.
    /// </summary>
    internal static unsafe uint ResetMovieCache(CMovieConvertor* self)
    {
        int hr = 0;
        EmptyString((ATL.CString*)((nint)self + 1452));
        SetString((ATL.CString*)((nint)self + 1452), GetConvertSource(*GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 1464)))));
        return (uint)hr;
    }

    /// <summary>
    /// Records the error in both the error slot at 52 and the arg at 1428, marks status 2, removes
    /// the failed output, lowers the finished count and sets the done flag at 56.
    /// </summary>
    internal static unsafe void OnMovieError(CMovieConvertor* self, uint errorCode, void* pInstance)
    {
        // The error callback also receives a pointer four bytes into the convertor; owner is the
        // real object start.
        nint owner = (nint)self - 4;
        *(int*)(owner + 1432) = 100;
        *(int*)(owner + 52) = (int)errorCode;
        *(int*)(owner + 1424) = 2;
        *(int*)(owner + 1428) = (int)errorCode;
        NotifyMovieStatus((CMovieConvertor*)owner);
        // A failed or stopped item leaves no partial output, so it is not recorded as converted.
        DeleteMovieOutput((CMovieConvertor*)owner);
        // The last entry of the shared input list is removed because this item failed; that list
        // is the one stored at offset 48.
        PopBackList((std.StringVector*)*(int*)(owner + 48));
        *(int*)(owner + 1444) = *(int*)(owner + 1444) - 1;
        // After the decrement the completion rule is checked again; when it holds, a final status
        // 4 with both percentages at 100 is sent.
        if (*(int*)(owner + 1444) == (int)GetConvertItemCount((std.ConvertItemVector*)(owner + 68)) + *(int*)(owner + 1512) - *(int*)(owner + 1524))
        {
            *(int*)(owner + 1424) = 4;
            *(int*)(owner + 1432) = 100;
            *(int*)(owner + 1436) = 100;
            NotifyMovieStatus((CMovieConvertor*)owner);
        }

        *(sbyte*)(owner + 56) = 1;
        // The waiter is released last, once status and counters have changed.
        SetEvent((void*)*(int*)(owner + 92));
    }

    /// <summary>
    /// Works on the item at the current index 1464, so it must be called while that index still
    /// names the failed item.
    /// </summary>
    internal static unsafe void DeleteMovieOutput(CMovieConvertor* self)
    {
        ushort* path = GetConvertPath(*GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 1464))));
        // Clearing read-only first lets DeleteFile succeed on an output that carries that
        // attribute.
        SetFileAttributesW(path, 128u);
        // A missing file only makes DeleteFile return zero, which is ignored here.
        DeleteFile(path);
    }

    /// <summary>
    /// pos is the item's percentage; it is stored at 1432, where UpdateMovieProgress reads it.
    /// </summary>
    internal static unsafe void OnMoviePosition(CMovieConvertor* self, uint pos, void* pInstance)
    {
        // Position callbacks arrive through the same interior pointer, four bytes past the
        // convertor start.
        nint owner = (nint)self - 4;
        *(int*)(owner + 1432) = (int)pos;
        *(int*)(owner + 1424) = 1;
        // Measures the current item's elapsed milliseconds from the stamp BeginMovieItem wrote.
        UpdateMoviePosition((CMovieConvertor*)owner);
        *(int*)(owner + 1444) = *(int*)(owner + 1464);
        // Offset 1532 remembers the last index started, so the per-item start runs once per item
        // even though positions arrive many times.
        if (*(int*)(owner + 1532) != *(int*)(owner + 1464))
        {
            BeginMovieItem((CMovieConvertor*)owner);
            *(int*)(owner + 1532) = *(int*)(owner + 1464);
        }

        // Runs after the item timer is handled, so the overall percent and remaining time use the
        // newest position.
        UpdateMovieProgress((CMovieConvertor*)owner);
        *(int*)(owner + 1440) = (int)GetConvertItemCount((std.ConvertItemVector*)(owner + 68)) + *(int*)(owner + 1512);
        *(int*)(owner + 1444) = *(int*)(owner + 1464) + 1;
        // Unlike OnMovieEvent, this path does not signal the item event; only event and error
        // callbacks release a waiter.
        NotifyMovieStatus((CMovieConvertor*)owner);
    }

    /// <summary>
    /// Sets the movie stop flag, which RunMovieConversion polls before each item, and the
    /// converter's own flag, which the running transcode reads.
    /// </summary>
    internal static unsafe void StopTranscoder(CMovieConvertor* self)
    {
        *(sbyte*)((nint)self + 1460) = 1;
        StopTranscodeConverter((TranscodeConverter*)((nint)self + 104));
        // The one-second sleep lets the transcoder thread see the stop flag and wind down before
        // the caller goes on.
        Sleep(1000u);
    }

    /// <summary>
    /// Resets the notify arg at 204, the current index at 248, the fields at 252 and 256 and the
    /// retry flag at 268; returns 0.
    /// </summary>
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

    /// <summary>
    /// The movie count enters the picture completion rule and decides in BeginPictureTimer whether
    /// earlier movie time is kept.
    /// </summary>
    internal static unsafe void SetPictureMovieNumber(CPictureConvertor* self, int movieNum)
    {
        *(int*)((nint)self + 260) = movieNum;
    }

    /// <summary>
    /// Every branch returns 1; only the first pauses after finishing. With 3 movies and 2 pictures,
    /// none skipped, the finished count starts at 3 (set by ExecuteDivide) and reaches 5 after both
    /// pictures succeed, meeting 2 + 3 - 0.
    /// </summary>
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

    /// <summary>
    /// Sets the finished byte at 245, status 4 and overall 100 percent, then notifies; every field
    /// written is on pPictureConvertor.
    /// </summary>
    internal static unsafe void FinishPictureConversion(CPictureConvertor* self, CPictureConvertor* pPictureConvertor)
    {
        *(sbyte*)((nint)pPictureConvertor + 245) = 1;
        *(int*)((nint)pPictureConvertor + 204) = 4;
        *(int*)((nint)pPictureConvertor + 216) = 100;
        NotifyPictureStatus(pPictureConvertor);
    }

    /// <summary>
    /// Mirrors RunMovieConversion: the stop flag at 246 is polled before each picture and the retry
    /// flag at 268 re-runs the previous slot.
    /// </summary>
    internal static unsafe uint RunPictureConversion(CPictureConvertor* self)
    {
        int hr = 0;
        try
        {
            uint count = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68));
            uint item = 0u;
            for (uint index = 0u; index < count; index++, item++)
            {
                // A stop ends the run: no further picture starts.
                if (0 != *(byte*)((nint)self + 246))
                {
                    break;
                }

                if (1 == *(byte*)((nint)self + 268))
                {
                    *(sbyte*)((nint)self + 268) = 0;
                    // A set flag retries the previous slot in a pass that is not counted, so
                    // every later item still gets its pass.
                    item--;
                    index--;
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

        // An exception thrown by a picture ends the remaining pictures and is swallowed, so the
        // method returns 0 either way.
        return (uint)hr;
    }

    /// <summary>
    /// The picture counterpart of ResetMovieCache: the current index is at 248 and the name is
    /// written into the arg's string at 232.
    /// </summary>
    internal static unsafe uint ResetPictureCache(CPictureConvertor* self)
    {
        int hr = 0;
        try
        {
            EmptyString((ATL.CString*)((nint)self + 232));
            SetString((ATL.CString*)((nint)self + 232), GetConvertSource(*GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)(*(int*)((nint)self + 248)))));
        }
        catch (Exception)
        {
        }

        return (uint)hr;
    }

    /// <summary>
    /// Adds the time since the stamp at 120 to the converted total at 96, sets the estimate at 104
    /// to that total plus the budget at 112, and writes the ratio as a percentage into the arg's
    /// overall field at 216; always returns 0.
    /// </summary>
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

    /// <summary>
    /// convertedDuration is the movie time handed over by ExecuteDivide; the budget is 50
    /// milliseconds per picture, e.g. 4 pictures give 200.
    /// </summary>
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

    /// <summary>
    /// Sets the pause flag at 244 and resets the event at 240, then sleeps 10 milliseconds.
    /// </summary>
    internal static unsafe void PausePictureConversion(CPictureConvertor* self)
    {
        *(sbyte*)((nint)self + 244) = 1;
        // Resetting the event makes the worker block on its next wait until it is set again.
        ResetEvent((void*)*(int*)((nint)self + 240));
        Sleep(10u);
    }

    /// <summary>
    /// Sets the stop flag at 72 and sleeps; it does not wait for the thread to exit.
    /// </summary>
    internal static unsafe void StopPictureThread(CPictureConvertThread* self)
    {
        *(sbyte*)((nint)self + 72) = 1;
        // The second gives the thread time to notice the stop flag.
        Sleep(1000u);
    }

    /// <summary>
    /// Stores the notifier pointer at 60 and always returns 0.
    /// </summary>
    internal static unsafe uint SetPictureNotifier(CPictureConvertThread* self, IDrpTransNotifier2* pNotify)
    {
        *(int*)((nint)self + 60) = (int)pNotify;
        return 0u;
    }

    /// <summary>
    /// Does no setup and hands back the same pointer.
    /// </summary>
    internal static unsafe CRegisterTool* InitRegisterTool(CRegisterTool* self)
    {
        return self;
    }

    /// <summary>
    /// Has nothing to release.
    /// </summary>
    internal static unsafe void ReleaseRegisterTool(CRegisterTool* self)
    {
    }

    /// <summary>
    /// Runs the converter synchronously on the calling thread and returns 0 whatever the transcode
    /// did.
    /// </summary>
    internal static unsafe uint TranscodeThreadProc(void* pParam)
    {
        RunTranscodeConverter((TranscodeConverter*)pParam);
        return 0u;
    }

    /// <summary>
    /// The block holds two property structs, the raw one at 0 and the video one at 64, which
    /// RunTranscodeConverter passes as separate arguments, with path buffers and codec blocks
    /// further in.
    /// </summary>
    internal static unsafe TranscodeProperty* InitTranscodeProperty(TranscodeProperty* self)
    {
        // Both 64-byte halves are zeroed so every pointer field starts null before a format call
        // fills it.
        memset(self, 0, 64u);
        *(int*)self = 0;
        memset((void*)((nint)self + 64), 0, 64u);
        *(int*)((nint)self + 64) = 0;
        *(long*)((nint)self + 72) = 0L;
        return self;
    }

    internal static unsafe void ReleaseTranscodeProperty(TranscodeProperty* self)
    {
    }

    /// <summary>
    /// The raw property is the block's start, so this is only a cast.
    /// </summary>
    internal static unsafe TRANSCODE_PROP* GetTranscodePropAsRaw(TranscodeProperty* self)
    {
        return (TRANSCODE_PROP*)self;
    }

    /// <summary>
    /// The video property begins 64 bytes in; its fields at 68, 92, 96, 100, 104 and 108 are filled
    /// by the output format setters.
    /// </summary>
    internal static unsafe TRANSCODE_PROP* GetTranscodeVideoPropPointer(TranscodeProperty* self)
    {
        return (TRANSCODE_PROP*)((nint)self + 64);
    }

    /// <summary>
    /// Copies the input path into the block's own buffer at 240 and points field 4 at it, so the
    /// property does not depend on the input format after this returns.
    /// </summary>
    internal static unsafe uint SetTranscodeInputFormat(TranscodeProperty* self, FILE_INPUT_FORMAT* input)
    {
        CopyTranscodePath((TranscodeBuffer*)((nint)self + 240), GetString((ATL.CString*)input));
        *(int*)((nint)self + 4) = (int)((nint)self + 240);
        return 0u;
    }

    /// <summary>
    /// Copies the output path into the buffer at 760 and points field 68 at it, then chooses the
    /// container and codecs and fills their blocks; always returns 0.
    /// </summary>
    internal static unsafe uint SetTranscodeOutputFormat(TranscodeProperty* self, FILE_OUTPUT_FORMAT* output)
    {
        CopyTranscodePath((TranscodeBuffer*)((nint)self + 760), GetString((ATL.CString*)output));
        *(int*)((nint)self + 68) = (int)((nint)self + 760);
        CONTENTS_TYPE contentsType = default(CONTENTS_TYPE);
        VIDEO_CODEC videoCodec = default(VIDEO_CODEC);
        AUDIO_CODEC audioCodec = default(AUDIO_CODEC);
        // Any format other than 2 uses the alternate MPEG-2 and Layer II codecs; format 2 picks
        // standard ones only when the byte at offset 8 is set.
        if (*(int*)((nint)output + 4) != 2)
        {
            contentsType = CONTENTS_TYPE.CONTENTS_TYPE_MPEG2PS;
            videoCodec = VIDEO_CODEC.VIDEO_CODEC_MPEG2_ALT;
            audioCodec = AUDIO_CODEC.AUDIO_CODEC_MPEG1L2_ALT;
        }
        else
        {
            contentsType = CONTENTS_TYPE.CONTENTS_TYPE_MPEG2PS;
            // NewTranscodeProperty sets the format to 2 and this byte to 1, so its items always
            // get VIDEO_CODEC_MPEG2 and AUDIO_CODEC_MPEG1L2.
            if (*(byte*)((nint)output + 8) != 0)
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
        // Video is configured before audio; each writes a separate pointer and codec field, so the
        // order does not change the result.
        ConfigureVideoCodec(self, videoCodec, output);
        ConfigureAudioCodec(self, audioCodec, output);
        return 0u;
    }

    /// <summary>
    /// Both known codecs point field 104 at the MPEG-2 block at 128; the alternate one also clears
    /// the byte at 165 first. Any other codec leaves the pointer unset but is still recorded at 96.
    /// </summary>
    internal static unsafe uint ConfigureVideoCodec(TranscodeProperty* self, VIDEO_CODEC eVideoCodec, FILE_OUTPUT_FORMAT* output)
    {
        switch (eVideoCodec)
        {
            case VIDEO_CODEC.VIDEO_CODEC_MPEG2:
                *(int*)((nint)self + 104) = (int)((nint)self + 128);
                ConfigureMpeg2VideoProp(self, output);
                break;
            case VIDEO_CODEC.VIDEO_CODEC_MPEG2_ALT:
                *(int*)((nint)self + 104) = (int)((nint)self + 128);
                *(sbyte*)((nint)self + 165) = 0;
                ConfigureMpeg2VideoProp(self, output);
                break;
        }

        *(int*)((nint)self + 96) = (int)eVideoCodec;
        return 0u;
    }

    /// <summary>
    /// Both known codecs point field 108 at the audio block at 184 and fill it the same way; the
    /// codec value itself is recorded at 100.
    /// </summary>
    internal static unsafe uint ConfigureAudioCodec(TranscodeProperty* self, AUDIO_CODEC eAudioCodec, FILE_OUTPUT_FORMAT* output)
    {
        switch (eAudioCodec)
        {
            case AUDIO_CODEC.AUDIO_CODEC_MPEG1L2:
                *(int*)((nint)self + 108) = (int)((nint)self + 184);
                ConfigureMpeg1AudioProp(self, output);
                break;
            case AUDIO_CODEC.AUDIO_CODEC_MPEG1L2_ALT:
                *(int*)((nint)self + 108) = (int)((nint)self + 184);
                ConfigureMpeg1AudioProp(self, output);
                break;
        }

        *(int*)((nint)self + 100) = (int)eAudioCodec;
        return 0u;
    }

    /// <summary>
    /// Copies the output format's fields into the MPEG-2 block: 12 to 16, 20 to 0, 24 to 4, 28 to 8
    /// and 32 to 12, chooses 2 or 3 for field 28 from field 16, and fixes fields 20 and 32 at 1.
    /// </summary>
    internal static unsafe uint ConfigureMpeg2VideoProp(TranscodeProperty* self, FILE_OUTPUT_FORMAT* output)
    {
        VIDEO_MPEG2V_PROP* prop = (VIDEO_MPEG2V_PROP*)((nint)self + 128);
        *(int*)((nint)prop + 16) = *(int*)((nint)output + 12);
        // NewTranscodeProperty never writes field 16 of the output, and New zero-fills it, so its
        // items take the value 2.
        if (*(int*)((nint)output + 16) == 0)
        {
            *(int*)((nint)prop + 28) = 2;
        }
        else
        {
            *(int*)((nint)prop + 28) = 3;
        }

        *(int*)((nint)prop + 8) = *(int*)((nint)output + 28);
        *(int*)((nint)prop + 12) = *(int*)((nint)output + 32);
        *(int*)((nint)prop + 4) = *(int*)((nint)output + 24);
        *(int*)prop = *(int*)((nint)output + 20);
        *(int*)((nint)prop + 20) = 1;
        *(int*)((nint)prop + 32) = 1;
        return 0u;
    }

    /// <summary>
    /// Every audio field is a constant and nothing is read from output, so all items share one
    /// audio setting.
    /// </summary>
    internal static unsafe uint ConfigureMpeg1AudioProp(TranscodeProperty* self, FILE_OUTPUT_FORMAT* output)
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
        return 0u;
    }

    /// <summary>
    /// The event calls take raw handles that the structs keep as ints at fixed offsets.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static unsafe extern int SetEvent(void* hEvent);

    [DllImport("kernel32.dll")]
    internal static unsafe extern int ResetEvent(void* hEvent);

    [DllImport("kernel32.dll")]
    internal static unsafe extern void GetSystemTimeAsFileTime(_FILETIME* lpSystemTimeAsFileTime);

    [DllImport("kernel32.dll")]
    internal static unsafe extern int SetFileAttributesW(ushort* lpFileName, uint dwFileAttributes);

    /// <summary>
    /// Bound to the wide-character entry point, matching the UTF-16 paths held in the items.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "DeleteFileW")]
    internal static unsafe extern int DeleteFile(ushort* lpFileName);

    [DllImport("kernel32.dll")]
    internal static extern void Sleep(uint dwMilliseconds);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static unsafe extern void* memset(void* dest, int c, uint count);

    /// <summary>
    /// Frees a block from New; every New block must be released here rather than with another
    /// allocator.
    /// </summary>
    internal static unsafe void delete(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    /// <summary>
    /// Zero-filling means a fresh struct starts with null pointers, empty strings and zero counts,
    /// e.g. a vector with count and capacity 0, which GrowVector relies on.
    /// </summary>
    internal static unsafe void* New(int size)
    {
        void* p = (void*)Marshal.AllocHGlobal(size);
        memset(p, 0, (uint)size);
        return p;
    }

    /// <summary>
    /// Zeroing the slot after freeing makes a repeat call a no-op, which DestroyConvertItems and
    /// the setters depend on.
    /// </summary>
    internal static unsafe void FreeComBstr(ATL.CComBSTR* self)
    {
        if (*(int*)self != 0)
        {
            Marshal.FreeBSTR((IntPtr)(*(int*)self));
            *(int*)self = 0;
        }
    }

    /// <summary>
    /// Any BSTR already in the slot is not freed here, so callers free first, as the TrySet methods
    /// do; src must end in a zero character.
    /// </summary>
    internal static unsafe void AssignComBstr(ATL.CComBSTR* self, ushort* src)
    {
        *(int*)self = (int)Marshal.StringToBSTR(new string((char*)src));
    }

    /// <summary>
    /// Shared by every unset string and never freed, so text returned by GetString must never be
    /// freed by its caller.
    /// </summary>
    private static readonly IntPtr s_emptyString = Marshal.StringToHGlobalUni(string.Empty);

    /// <summary>
    /// Returns the held buffer, or the shared empty buffer when none is set, so callers always get
    /// a readable, zero-terminated string.
    /// </summary>
    internal static unsafe ushort* GetString(ATL.CString* self)
    {
        return (ushort*)((*(int*)self != 0) ? (IntPtr)(*(int*)self) : s_emptyString);
    }

    /// <summary>
    /// Frees the held buffer and leaves the slot zero, which every later read treats as empty.
    /// </summary>
    internal static unsafe void EmptyString(ATL.CString* self)
    {
        if (*(int*)self != 0)
        {
            Marshal.FreeHGlobal((IntPtr)(*(int*)self));
            *(int*)self = 0;
        }
    }

    internal static unsafe void SetString(ATL.CString* self, ushort* src)
    {
        // The managed copy is made before the old buffer is freed, so src may point into the very
        // buffer being replaced.
        string value = new string((char*)src);
        EmptyString(self);
        *(int*)self = (int)Marshal.StringToHGlobalUni(value);
    }

    /// <summary>
    /// Deep copy: the destination gets a new buffer of its own.
    /// </summary>
    internal static unsafe void AssignString(ATL.CString* self, ATL.CString* src)
    {
        SetString(self, GetString(src));
    }

    /// <summary>
    /// The destination is zeroed without freeing, so this is meant for uninitialised memory, as
    /// when a containing struct is copied into fresh space.
    /// </summary>
    internal static unsafe void CopyString(ATL.CString* destination, ATL.CString* source)
    {
        *(int*)destination = 0;
        SetString(destination, GetString(source));
    }

    /// <summary>
    /// Same effect as EmptyString.
    /// </summary>
    internal static unsafe void DestroyString(ATL.CString* target)
    {
        EmptyString(target);
    }

    /// <summary>
    /// Copies only the four-byte value; both sides then hold the same pointer.
    /// </summary>
    internal static unsafe void CopyNativeAssignable(std.NativeAssignable* destination, std.NativeAssignable* source)
    {
        *(int*)destination = *(int*)source;
    }

    /// <summary>
    /// Moves the value and clears the source, so only the destination owns it afterwards.
    /// </summary>
    internal static unsafe void MoveNativeRelocatable(std.NativeRelocatable* destination, std.NativeRelocatable* source)
    {
        *(int*)destination = *(int*)source;
        *(int*)source = 0;
    }

    /// <summary>
    /// Keeps at most 259 characters plus a terminator, which fits the 520-byte buffer; e.g. a
    /// 300-character path keeps its first 259.
    /// </summary>
    internal static unsafe void CopyTranscodePath(TranscodeBuffer* self, ushort* path)
    {
        int length = Math.Min(new string((char*)path).Length, 259);
        Buffer.MemoryCopy(path, self, 520, length * 2);
        *(ushort*)((nint)self + length * 2) = 0;
    }

    /// <summary>
    /// The 52-byte format holds its path string at 0 and 48 bytes of plain fields from 4; the plain
    /// part is copied bytewise and the string deep-copied.
    /// </summary>
    internal static unsafe void CopyOutputFormat(FILE_OUTPUT_FORMAT* destination, FILE_OUTPUT_FORMAT* source)
    {
        Buffer.MemoryCopy((void*)((nint)source + 4), (void*)((nint)destination + 4), 48, 48);
        CopyString((ATL.CString*)destination, (ATL.CString*)source);
    }

    /// <summary>
    /// Frees the path first, since the memset would otherwise lose the only pointer to it.
    /// </summary>
    internal static unsafe void ResetOutputFormat(FILE_OUTPUT_FORMAT* target)
    {
        EmptyString((ATL.CString*)target);
        memset(target, 0, 52u);
    }

    /// <summary>
    /// The input format is 16 bytes: the path at 0 and 12 bytes of plain fields.
    /// </summary>
    internal static unsafe void CopyInputFormat(FILE_INPUT_FORMAT* destination, FILE_INPUT_FORMAT* source)
    {
        Buffer.MemoryCopy((void*)((nint)source + 4), (void*)((nint)destination + 4), 12, 12);
        CopyString((ATL.CString*)destination, (ATL.CString*)source);
    }

    /// <summary>
    /// Same order as ResetOutputFormat: free the string, then zero the block.
    /// </summary>
    internal static unsafe void ResetInputFormat(FILE_INPUT_FORMAT* target)
    {
        EmptyString((ATL.CString*)target);
        memset(target, 0, 16u);
    }

    /// <summary>
    /// Copies the 28 bytes of ints, deep-copies the source name at 28 and copies the byte at 32, so
    /// the two args never share a string buffer.
    /// </summary>
    internal static unsafe void CopyNotifyArg(tagMSNotifyArg* destination, tagMSNotifyArg* source)
    {
        Buffer.MemoryCopy(source, destination, 28, 28);
        CopyString((ATL.CString*)((nint)destination + 28), (ATL.CString*)((nint)source + 28));
        *(byte*)((nint)destination + 32) = *(byte*)((nint)source + 32);
    }

    /// <summary>
    /// Only the string needs freeing; the rest of the arg is plain ints.
    /// </summary>
    internal static unsafe void DestroyNotifyArg(tagMSNotifyArg* target)
    {
        EmptyString((ATL.CString*)((nint)target + 28));
    }

    /// <summary>
    /// Frees every string but keeps the array and its capacity, so refilling does not reallocate
    /// until it outgrows them.
    /// </summary>
    internal static unsafe void ClearListItems(std.StringVector* self)
    {
        for (uint index = 0u; index < GetListCount(self); index++)
        {
            Marshal.FreeHGlobal((IntPtr)GetListItem(self, index));
        }

        *(int*)((nint)self + 4) = 0;
    }

    /// <summary>
    /// Both vector kinds use one 12-byte layout: array pointer at 0, count at 4, capacity at 8,
    /// each entry a four-byte pointer.
    /// </summary>
    internal static unsafe uint GetListCount(std.StringVector* self)
    {
        return (uint)(*(int*)((nint)self + 4));
    }

    /// <summary>
    /// The index is not checked here; callers loop below GetListCount.
    /// </summary>
    internal static unsafe ushort* GetListItem(std.StringVector* self, uint index)
    {
        return (ushort*)((int*)(*(int*)self))[index];
    }

    /// <summary>
    /// Grows through the convert-item routine, which works because both vectors share one layout;
    /// the stored entry is a new copy of item.
    /// </summary>
    internal static unsafe void PushBackListItem(std.StringVector* self, ushort* item)
    {
        GrowVector((std.ConvertItemVector*)self);
        ((int*)(*(int*)self))[*(int*)((nint)self + 4)] = (int)Marshal.StringToHGlobalUni(new string((char*)item));
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
    }

    /// <summary>
    /// The count is lowered first, so the free below hits the old last entry; an empty list is left
    /// as it is.
    /// </summary>
    internal static unsafe void PopBackList(std.StringVector* self)
    {
        if (GetListCount(self) > 0u)
        {
            *(int*)((nint)self + 4) = *(int*)((nint)self + 4) - 1;
            Marshal.FreeHGlobal((IntPtr)GetListItem(self, GetListCount(self)));
        }
    }

    /// <summary>
    /// Frees the strings, then the array, then zeroes all 12 bytes, so the vector can be filled
    /// again from scratch.
    /// </summary>
    internal static unsafe void DestroyVector(std.StringVector* self)
    {
        ClearListItems(self);
        if (*(int*)self != 0)
        {
            Marshal.FreeHGlobal((IntPtr)(*(int*)self));
        }

        memset(self, 0, 12u);
    }

    /// <summary>
    /// Grows only when full, doubling from a minimum of 4, e.g. capacity 0 becomes 4, then 8, then
    /// 16; each slot is four bytes.
    /// </summary>
    private static unsafe void GrowVector(std.ConvertItemVector* self)
    {
        int count = *(int*)((nint)self + 4);
        int capacity = *(int*)((nint)self + 8);
        if (count == capacity)
        {
            capacity = Math.Max(4, capacity * 2);
            *(int*)self = (int)((*(int*)self == 0) ? Marshal.AllocHGlobal(capacity * 4) : Marshal.ReAllocHGlobal((IntPtr)(*(int*)self), (IntPtr)(capacity * 4)));
            *(int*)((nint)self + 8) = capacity;
        }
    }

    internal static unsafe uint GetConvertItemCount(std.ConvertItemVector* self)
    {
        return (uint)(*(int*)((nint)self + 4));
    }

    /// <summary>
    /// Returns the address of the slot, so the caller dereferences it to reach the item.
    /// </summary>
    internal static unsafe CConvertItem** GetConvertItemAt(std.ConvertItemVector* self, uint index)
    {
        return (CConvertItem**)((int*)(*(int*)self) + index);
    }

    internal static unsafe void PushBackConvertItem(std.ConvertItemVector* self, ushort* source, ushort* path)
    {
        // New zero-fills the block, so a null source or path leaves its slot zero, as the setters
        // leave it untouched and their false result is ignored here.
        CConvertItem* item = (CConvertItem*)New(8);
        TrySetConvertSource(item, source);
        TrySetConvertPath(item, path);
        GrowVector(self);
        ((int*)(*(int*)self))[*(int*)((nint)self + 4)] = (int)item;
        *(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 1;
    }

    /// <summary>
    /// Frees both strings and the block of every item, then the array, and zeroes the header, so
    /// ExecuteDivide can reuse the vector on each run.
    /// </summary>
    internal static unsafe void DestroyConvertItems(std.ConvertItemVector* self)
    {
        for (uint index = 0u; index < GetConvertItemCount(self); index++)
        {
            CConvertItem* item = *GetConvertItemAt(self, index);
            FreeComBstr((ATL.CComBSTR*)item);
            FreeComBstr((ATL.CComBSTR*)((nint)item + 4));
            delete(item);
        }

        if (*(int*)self != 0)
        {
            Marshal.FreeHGlobal((IntPtr)(*(int*)self));
        }

        memset(self, 0, 12u);
    }

    /// <summary>
    /// The four-byte block holds a GCHandle that keeps the managed wrapper alive; NotifyStatus
    /// reads an IMSNotify the same way, its first four bytes being a GCHandle to the wrapper.
    /// </summary>
    internal static unsafe MidFileManageCallback* NewMidFileCallback(Bravenia.Logic.Convertor.MidFileManagerWrapper wrapper)
    {
        MidFileManageCallback* self = (MidFileManageCallback*)New(4);
        *(int*)self = (int)(IntPtr)GCHandle.Alloc(wrapper);
        return self;
    }

    /// <summary>
    /// The handle is always released; bit 0 of flags also frees the block itself.
    /// </summary>
    internal static unsafe void DeleteMidFileCallback(MidFileManageCallback* self, uint flags)
    {
        ((GCHandle)(IntPtr)(*(int*)self)).Free();
        *(int*)self = 0;
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
    }

    /// <summary>
    /// A null notifier makes this a no-op; otherwise the wrapper's handler runs synchronously on
    /// the calling thread, which during a run is the divider thread.
    /// </summary>
    internal static unsafe void NotifyStatus(IMSNotify* pNotify, tagMSNotifyArg* arg)
    {
        if (pNotify != null)
        {
            ((Bravenia.Logic.Convertor.MidFileManagerWrapper)((GCHandle)(IntPtr)(*(int*)pNotify)).Target).OnNotifyStatus(arg);
        }
    }

    internal static unsafe void NotifyMovieStatus(CMovieConvertor* self)
    {
        // The arg passed is the one at 1424, so the wrapper sees the status, counts and source
        // name the movie code has just written.
        NotifyStatus((IMSNotify*)(*(int*)((nint)self + 64)), (tagMSNotifyArg*)((nint)self + 1424));
    }

    internal static unsafe void NotifyPictureStatus(CPictureConvertor* self)
    {
        // Same as NotifyMovieStatus, using the picture arg at 204.
        NotifyStatus((IMSNotify*)(*(int*)((nint)self + 64)), (tagMSNotifyArg*)((nint)self + 204));
    }

    /// <summary>
    /// Built once on first use and shared by every movie convertor; it is never freed.
    /// </summary>
    private static unsafe void** s_movieNotifierTable;

    internal static unsafe CFileDivider* NewFileDivider()
    {
        // The 168 zeroed bytes hold the input list at 12, the result list at 84, the notifier at
        // 132, the movie and picture convertors at 136 and 140, the thread handle at 144 and three
        // strings at 156, 160 and 164.
        return (CFileDivider*)New(168);
    }

    internal static unsafe void DeleteFileDivider(CFileDivider* self, uint flags)
    {
        // Stop then join, so the thread has left the convertors before their items and blocks are
        // freed below.
        StopDivider(self);
        WaitDivider(self);
        if (*(int*)((nint)self + 136) != 0)
        {
            DestroyConvertItems((std.ConvertItemVector*)(*(int*)((nint)self + 136) + 68));
        }

        if (*(int*)((nint)self + 140) != 0)
        {
            DestroyConvertItems((std.ConvertItemVector*)(*(int*)((nint)self + 140) + 68));
        }

        // Runs after the item vectors are destroyed, because it frees the convertor blocks that
        // contain them.
        ReleaseDividerFiles(self);
        DestroyVector((std.StringVector*)((nint)self + 12));
        DestroyVector((std.StringVector*)((nint)self + 84));
        EmptyString((ATL.CString*)((nint)self + 156));
        EmptyString((ATL.CString*)((nint)self + 160));
        EmptyString((ATL.CString*)((nint)self + 164));
        // Bit 0 of flags also frees the divider block itself.
        if ((flags & 1u) != 0u)
        {
            delete(self);
        }
    }

    internal static unsafe void StartDivider(CFileDivider* self)
    {
        // The previous run's thread ends first, so that it sees its stop and no longer uses the
        // items that this run destroys.
        WaitDivider(self);
        // The convertors are made, and their stop flags cleared, before the thread starts, so a
        // Stop right after the Start finds them and an earlier Stop does not end this run.
        if (*(int*)((nint)self + 136) == 0)
        {
            *(int*)((nint)self + 136) = (int)New(1536);
        }

        // The movie block is 1536 bytes and the picture block 272, each zeroed by New.
        if (*(int*)((nint)self + 140) == 0)
        {
            *(int*)((nint)self + 140) = (int)New(272);
        }

        *(sbyte*)(*(int*)((nint)self + 136) + 1460) = 0;
        *(sbyte*)(*(int*)((nint)self + 136) + 104 + 12) = 0;
        *(sbyte*)(*(int*)((nint)self + 140) + 246) = 0;

        // The thread is kept at 144, as a GCHandle, for WaitDivider.
        System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(RunDividerThread));
        *(int*)((nint)self + 144) = (int)(IntPtr)GCHandle.Alloc(thread);
        thread.Start((IntPtr)self);
    }

    /// <summary>
    /// The boxed IntPtr from StartDivider carries the divider pointer.
    /// </summary>
    internal static unsafe void RunDividerThread(object pParam)
    {
        DividerThreadProc(((IntPtr)pParam).ToPointer());
    }

    /// <summary>
    /// Joins the thread and frees its handle; called from the divider thread itself, as from a
    /// notification handler, it skips the join, which would never return.
    /// </summary>
    internal static unsafe void WaitDivider(CFileDivider* self)
    {
        if (*(int*)((nint)self + 144) != 0)
        {
            GCHandle handle = (GCHandle)(IntPtr)(*(int*)((nint)self + 144));
            System.Threading.Thread thread = (System.Threading.Thread)handle.Target;
            if (thread != System.Threading.Thread.CurrentThread)
            {
                thread.Join();
            }

            handle.Free();
            *(int*)((nint)self + 144) = 0;
        }
    }

    /// <summary>
    /// Only sets flags and does not wait; the running item ends when the transcoder sees its flag,
    /// and RunMovieConversion and RunPictureConversion stop at their next check.
    /// </summary>
    internal static unsafe void StopDivider(CFileDivider* self)
    {
        if (*(int*)((nint)self + 136) != 0)
        {
            // 1460 ends the movies after the transcode under way, which the converter at 104
            // ends.
            *(sbyte*)(*(int*)((nint)self + 136) + 1460) = 1;
            StopTranscodeConverter((TranscodeConverter*)(*(int*)((nint)self + 136) + 104));
        }

        if (*(int*)((nint)self + 140) != 0)
        {
            *(sbyte*)(*(int*)((nint)self + 140) + 246) = 1;
        }
    }

    private static bool IsMovie(string path)
    {
        // Matching is case-insensitive, e.g. CLIP.DVR-MS counts as a movie.
        string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
        return extension == ".dvr-ms";
    }

    private static bool IsStill(string path)
    {
        // Only this one extension is treated as a still.
        return System.IO.Path.GetExtension(path).ToLowerInvariant() == ".gif";
    }

    /// <summary>
    /// Converts the divider's inputs, writing each output as the source's base name in the folder
    /// at 156, e.g. clip.dvr-ms becomes clip.mpg and photo.gif becomes photo.jpg there.
    /// </summary>
    internal static unsafe void ExecuteDivide(CFileDivider* self)
    {
        std.StringVector* inputs = (std.StringVector*)((nint)self + 12);
        string folder = new string((char*)GetString((ATL.CString*)((nint)self + 156)));
        CMovieConvertor* movie = (CMovieConvertor*)(*(int*)((nint)self + 136));
        CPictureConvertor* picture = (CPictureConvertor*)(*(int*)((nint)self + 140));
        // Items from the previous run are destroyed at the start of this run, on the divider
        // thread.
        DestroyConvertItems((std.ConvertItemVector*)((nint)movie + 68));
        DestroyConvertItems((std.ConvertItemVector*)((nint)picture + 68));
        *(int*)((nint)movie + 64) = *(int*)((nint)self + 132);
        *(int*)((nint)picture + 64) = *(int*)((nint)self + 132);
        *(int*)((nint)movie + 48) = (int)inputs;

        for (uint index = 0u; index < GetListCount(inputs); index++)
        {
            string source = new string((char*)GetListItem(inputs, index));
            string name = System.IO.Path.Combine(folder, System.IO.Path.GetFileNameWithoutExtension(source));
            fixed (char* pSource = source, pMovie = name + ".mpg", pStill = name + ".jpg")
            {
                // Inputs with any other extension are skipped and appear in neither vector.
                if (IsMovie(source))
                {
                    PushBackConvertItem((std.ConvertItemVector*)((nint)movie + 68), (ushort*)pSource, (ushort*)pMovie);
                }
                else if (IsStill(source))
                {
                    PushBackConvertItem((std.ConvertItemVector*)((nint)picture + 68), (ushort*)pSource, (ushort*)pStill);
                }
            }
        }

        uint movies = GetConvertItemCount((std.ConvertItemVector*)((nint)movie + 68));
        uint pictures = GetConvertItemCount((std.ConvertItemVector*)((nint)picture + 68));

        // Each side counts the files of both in its completion rule, so "finished" is sent once:
        // by the movies when there are no pictures, else by the pictures, whose count goes on
        // from the movies'.
        InitMovieConvertor(movie);
        // Runs after InitMovieConvertor, so status, error code, total and source name are cleared
        // as well as the counters.
        InitNotifyArg((tagMSNotifyArg*)((nint)movie + 1424));
        SetPictureDuration(movie, (int)pictures);
        MovieConvertThreadProc(movie);
        // Recording happens after the movie pass has fully returned, so only outputs still on disk
        // are listed.
        RecordConverted(self, (std.ConvertItemVector*)((nint)movie + 68), (ATL.CString*)((nint)self + 160));

        // With no pictures the run ends here, after the movie pass has sent its own completion
        // notice.
        if (pictures == 0u)
        {
            return;
        }

        InitPictureConvertor(picture);
        SetPictureMovieNumber(picture, (int)movies);
        // The movie pass's accumulated time becomes the picture pass's starting converted time.
        BeginPictureTimer(picture, GetElapsedTicks(movie));
        *(int*)((nint)picture + 220) = (int)(movies + pictures);
        *(int*)((nint)picture + 224) = *(int*)((nint)movie + 1444);
        // Called directly, like the movie pass, so the picture pass runs on the same thread once
        // the movies are done.
        PictureConvertThreadProc(picture);
        RecordConverted(self, (std.ConvertItemVector*)((nint)picture + 68), (ATL.CString*)((nint)self + 164));
    }

    /// <summary>
    /// Every converted file that exists is appended to the divider's result list at 84 and, when
    /// the record path is non-empty, written as one XML entry with its source path and the source's
    /// last-write time as text.
    /// </summary>
    private static unsafe void RecordConverted(CFileDivider* self, std.ConvertItemVector* items, ATL.CString* record)
    {
        string recordPath = new string((char*)GetString(record));
        for (uint index = 0u; index < GetConvertItemCount(items); index++)
        {
            CConvertItem* item = *GetConvertItemAt(items, index);
            string converted = new string((char*)GetConvertPath(item));
            // A failed or stopped item has left no file.
            if (!System.IO.File.Exists(converted))
            {
                continue;
            }

            PushBackListItem((std.StringVector*)((nint)self + 84), GetConvertPath(item));
            if (recordPath.Length > 0)
            {
                Bravenia.Logic.ProjectManagement.MidFileInfo info = new Bravenia.Logic.ProjectManagement.MidFileInfo();
                info.sourceFile = new string((char*)GetConvertSource(item));
                info.midFile = converted;
                info.SourceDate = System.IO.File.GetLastWriteTime(info.sourceFile).ToString();
                using (Bravenia.Logic.ProjectManagement.XmlFileWriter writer = new Bravenia.Logic.ProjectManagement.XmlFileWriter())
                {
                    writer.SetMidFileFormXml(info, recordPath);
                }
            }
        }
    }

    /// <summary>
    /// The table holds the event, error and position callbacks, in that order, in a 12-byte block.
    /// </summary>
    private static unsafe IDrpTransNotifier2* GetMovieNotifier(CMovieConvertor* self)
    {
        if (s_movieNotifierTable == null)
        {
            s_movieNotifierTable = (void**)New(12);
            s_movieNotifierTable[0] = (delegate*<CMovieConvertor*, uint, void*, void>)&OnMovieEvent;
            s_movieNotifierTable[1] = (delegate*<CMovieConvertor*, uint, void*, void>)&OnMovieError;
            s_movieNotifierTable[2] = (delegate*<CMovieConvertor*, uint, void*, void>)&OnMoviePosition;
        }

        // The callbacks are given the notifier four bytes into the convertor, as they expect.
        *(int*)((nint)self + 4) = (int)s_movieNotifierTable;
        // The returned pointer is the convertor plus 4, the slot whose first four bytes point at
        // the table, which is why each callback subtracts 4.
        return (IDrpTransNotifier2*)((nint)self + 4);
    }

    /// <summary>
    /// Zeroes the item percent, overall percent, finished count, remaining time, current index,
    /// skipped count and both timers; 1532 is set to -1 so the first position for index 0 starts an
    /// item timer.
    /// </summary>
    internal static unsafe void ResetMovieProgress(CMovieConvertor* self)
    {
        *(int*)((nint)self + 1432) = 0;
        *(int*)((nint)self + 1436) = 0;
        *(int*)((nint)self + 1444) = 0;
        *(int*)((nint)self + 1448) = 0;
        *(int*)((nint)self + 1464) = 0;
        *(int*)((nint)self + 1524) = 0;
        *(int*)((nint)self + 1532) = -1;
        *(long*)((nint)self + 1472) = 0L;
        *(long*)((nint)self + 1496) = 0L;
    }

    /// <summary>
    /// Marks the current item's start tick and clears its elapsed time.
    /// </summary>
    internal static unsafe void BeginMovieItem(CMovieConvertor* self)
    {
        *(long*)((nint)self + 1480) = Environment.TickCount;
        *(long*)((nint)self + 1496) = 0L;
    }

    /// <summary>
    /// Overwrites rather than adds, so 1496 always holds the time since the item began.
    /// </summary>
    internal static unsafe void UpdateMoviePosition(CMovieConvertor* self)
    {
        *(long*)((nint)self + 1496) = Environment.TickCount - *(long*)((nint)self + 1480);
    }

    /// <summary>
    /// Progress is counted in hundredths of an item: e.g. 4 items with index 1 at 50 percent give
    /// done 150 and an overall 37 percent; after 30000 ms, 30000 times 250 over 150 over 1000 gives
    /// 50 seconds left.
    /// </summary>
    internal static unsafe void UpdateMovieProgress(CMovieConvertor* self)
    {
        uint count = GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68));
        // No items means nothing to divide by, so the fields are left as they are.
        if (count == 0u)
        {
            return;
        }

        long done = (long)(*(int*)((nint)self + 1464)) * 100 + *(int*)((nint)self + 1432);
        *(int*)((nint)self + 1436) = (int)(done / count);
        long elapsed = GetRunningTime(self);
        *(int*)((nint)self + 1448) = (done == 0) ? 0 : (int)(elapsed * ((long)count * 100 - done) / done / 1000);
    }

    /// <summary>
    /// An index outside the vector is ignored; this is how a retry stepped back to -1 from item 0
    /// does nothing.
    /// </summary>
    internal static unsafe void ConvertMovieItem(CMovieConvertor* self, int index)
    {
        if (index < 0 || (uint)index >= GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
        {
            return;
        }

        CConvertItem* item = *GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)index);
        *(int*)((nint)self + 1464) = index;
        // The current index is stored first, because ResetMovieCache reads it.
        ResetMovieCache(self);

        // The transcoder's notices reach OnMovieEvent, OnMoviePosition and OnMovieError.
        TranscodeProperty* property = NewTranscodeProperty(item);
        TranscodeConverter* converter = (TranscodeConverter*)((nint)self + 104);
        *(int*)((nint)converter + 4) = (int)property;
        *(int*)((nint)converter + 8) = (int)GetMovieNotifier(self);
        RunTranscodeConverter(converter);
        // The property's paths live in its own buffers, so freeing the single block releases
        // everything NewTranscodeProperty built.
        delete(property);
    }

    /// <summary>
    /// Builds a 1280-byte property for one item from temporary input and output formats, which are
    /// freed before returning.
    /// </summary>
    private static unsafe TranscodeProperty* NewTranscodeProperty(CConvertItem* item)
    {
        TranscodeProperty* property = InitTranscodeProperty((TranscodeProperty*)New(1280));
        FILE_INPUT_FORMAT* input = (FILE_INPUT_FORMAT*)New(16);
        FILE_OUTPUT_FORMAT* output = (FILE_OUTPUT_FORMAT*)New(52);
        SetString((ATL.CString*)input, GetConvertSource(item));
        SetString((ATL.CString*)output, GetConvertPath(item));
        // The output settings of DVD video, for a movie and for a still's frame alike: MPEG-2 at
        // 8 Mbps, 720 x 480, 30000/1001 frames a second.
        *(int*)((nint)output + 4) = 2;
        *(byte*)((nint)output + 8) = 1;
        *(int*)((nint)output + 12) = 8000000;
        *(int*)((nint)output + 20) = 720;
        *(int*)((nint)output + 24) = 480;
        *(int*)((nint)output + 28) = 30000;
        *(int*)((nint)output + 32) = 1001;
        SetTranscodeInputFormat(property, input);
        SetTranscodeOutputFormat(property, output);
        // The property keeps copies of the paths.
        ResetInputFormat(input);
        // Resetting before deleting frees the path strings the formats hold, which delete alone
        // would not.
        ResetOutputFormat(output);
        delete(input);
        delete(output);
        return property;
    }

    /// <summary>
    /// The converter holds the property at 4, the notifier at 8 and a stop byte at 12; the byte is
    /// passed by address, so a later StopTranscodeConverter is seen while the transcode runs.
    /// </summary>
    internal static unsafe void RunTranscodeConverter(TranscodeConverter* self)
    {
        TranscodeProperty* property = (TranscodeProperty*)(*(int*)((nint)self + 4));
        DrpTranscoder.Transcode(GetTranscodePropAsRaw(property), GetTranscodeVideoPropPointer(property),
            (IDrpTransNotifier2*)(*(int*)((nint)self + 8)), (byte*)((nint)self + 12));
    }

    /// <summary>
    /// Only raises the flag; the running transcode decides when to stop.
    /// </summary>
    internal static unsafe void StopTranscodeConverter(TranscodeConverter* self)
    {
        *(sbyte*)((nint)self + 12) = 1;
    }

    /// <summary>
    /// Converts one still without a notifier and decides success from the transcoder's return code.
    /// </summary>
    internal static unsafe void ConvertPictureItem(CPictureConvertor* self, int index)
    {
        if (index < 0 || (uint)index >= GetConvertItemCount((std.ConvertItemVector*)((nint)self + 68)))
        {
            return;
        }

        CConvertItem* item = *GetConvertItemAt((std.ConvertItemVector*)((nint)self + 68), (uint)index);
        *(int*)((nint)self + 248) = index;
        ResetPictureCache(self);

        TranscodeProperty* property = NewTranscodeProperty(item);
        // The picture's stop flag at 246 is the one StopDivider sets.
        uint error = DrpTranscoder.Transcode(GetTranscodePropAsRaw(property), GetTranscodeVideoPropPointer(property), null, (byte*)((nint)self + 246));
        delete(property);

        if (error != 0u)
        {
            // A failed or stopped picture leaves no partial output.
            DeleteFile(GetConvertPath(item));
            *(int*)((nint)self + 204) = 2;
            *(int*)((nint)self + 208) = (int)error;
            *(int*)((nint)self + 264) = *(int*)((nint)self + 264) + 1;
        }
        else
        {
            *(int*)((nint)self + 204) = 1;
            *(int*)((nint)self + 212) = 100;
            *(int*)((nint)self + 224) = *(int*)((nint)self + 224) + 1;
        }

        // Recomputes the overall percentage before notifying, so each notice carries the latest
        // value.
        GetPictureProgressPercent(self);
        NotifyPictureStatus(self);
    }
}
