/*
 * Declares the contract for a disc export component that binds to an authoring server proxy and a
 * project converter, watches drives, queries and ejects media, estimates size and time, and
 * records, along with the callback interfaces and enums it uses. Most queries return an
 * AuthoringServerResult and hand values back through ref parameters. A few setup and watcher calls
 * return a bool instead, and the disk space check returns DiscExportResult. One uint transcoder
 * capability value flows between the capability queries, the estimates, CheckDiskSpace,
 * StartRecord and the StartAuthoring callback.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Bravenia.Model;
using Bravenia.Logic.ProjectManagement;
using Bravenia.Utility;
using ASProxy;

namespace Bravenia.Logic.DiscExportor
{
	public interface IDiscExport
	{
        /// <summary>
        /// MarshalAs U1 makes these bool returns a single byte across interop, rather than the
        /// four-byte Win32 BOOL used by default.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetAuthoringServerInterface(IAuthoringServerProxy pAuthoringServerProxy);
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetProjectConverterInterface(IProjectConverter projectConverter);
        [return: MarshalAs(UnmanagedType.U1)]
        bool CreateAuthoringServer2(LangType language);
        [return: MarshalAs(UnmanagedType.U1)]
        bool CreateDetector();
        /// <summary>
        /// Returns nothing, so a failure to tear down the detector is not reported to the caller.
        /// </summary>
        void DestroyDetector();
        [return: MarshalAs(UnmanagedType.U1)]
        bool AttachDeviceDetectCallback(IDeviceDetectCallbackRef callback);
        [return: MarshalAs(UnmanagedType.U1)]
        bool DetachDeviceDetectCallback(IDeviceDetectCallbackRef callback);
        [return: MarshalAs(UnmanagedType.U1)]
        bool StopDiscWatcher();
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartDiscWatcher();
        /// <summary>
        /// Takes the same transcoderCaps value that GetTranscodeCapability,
        /// GetFastestTranscodeOptions and CanUseTargetTranscoders deal in.
        /// </summary>
        AuthoringServerResult StartRecord(IFileConvertCallbackRef fileConvertCallback, IBurningCallbackRef burningCallback, uint transcoderCaps);
        [return: MarshalAs(UnmanagedType.U1)]
        bool DeleteTempFile();
        AuthoringServerResult CheckAuthoringServerStatus();
        /// <summary>
        /// Drives are identified by an sbyte here, the same type taken by SelectDrive(sbyte) and by
        /// the DiskInsert and DiskEject callbacks.
        /// </summary>
        AuthoringServerResult GetCurrentDrive(ref sbyte drive);
        AuthoringServerResult Destroy();
        /// <summary>
        /// The log path is passed by ref together with a separate length value.
        /// </summary>
        AuthoringServerResult Initialize(DiscType discType, ref string logFilePath, uint logFilePathLen, IInitializeCallbackRef pInitializeCallback);
        AuthoringServerResult CancelAuthoring();
        AuthoringServerResult BreakAuthoring();
        AuthoringServerResult UpdateProgress();
        AuthoringServerResult ContinueAuthoring();
        AuthoringServerResult EstimateImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate);
        AuthoringServerResult EstimateAuthoringTime(ref uint estimatedTime, uint transcoderCaps);
        AuthoringServerResult EstimateVirtualImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate);
        /// <summary>
        /// Takes the ref outputs of EstimateImageSize and EstimateAuthoringTime together with
        /// transcoderCaps, filling all three values in one call.
        /// </summary>
        AuthoringServerResult EstimateImageSizeAndTime(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate, ref uint estimatedTime, uint transcoderCaps);
        AuthoringServerResult GetNumberOfDrives(ref uint number);
        /// <summary>
        /// The caller passes in the ArrayList, so results arrive in that list rather than as a
        /// return value.
        /// </summary>
        AuthoringServerResult GetDriverList(ArrayList driverInfoList);
        AuthoringServerResult SelectDrive(uint index);
        /// <summary>
        /// With a constant argument such as SelectDrive(0), C# prefers this sbyte overload over the
        /// uint index one, because sbyte is the better conversion target. Cast to uint to select by
        /// index.
        /// </summary>
        AuthoringServerResult SelectDrive(sbyte driver);
        AuthoringServerResult Eject();
        AuthoringServerResult GetMediaType(ref MediaType mediaType);
        AuthoringServerResult GetMediaMaxCapacity(ref UInt64 maxCapacity);
        AuthoringServerResult GetMediaUsedSpace(ref UInt64 usedSpace);
        AuthoringServerResult GetMediaUsedSpaceByFileSize(ref UInt64 usedSpace);
        AuthoringServerResult GetMediaStatus(ref MediaStatus mediaStatus, ref uint capability);
        AuthoringServerResult UpdateMediaInformation(uint timeout);
        AuthoringServerResult UpdateMediaInformationAsync(IMediaInfoCallbackRef callback);
        AuthoringServerResult GetDiscTitle(ref string discTitle);
        AuthoringServerResult GetNumberOfPlayList(ref uint pNumber);
        AuthoringServerResult GetPlayListInfo(uint index, ref ASProxyPlayListInfo playListInfo);
        AuthoringServerResult GetNumberOfMovieChapter(ref uint pNumber);
        AuthoringServerResult GetNumberOfStillContent(ref uint pNumber);
        AuthoringServerResult GetNumberOfMovieContent(ref uint pNumber);
        AuthoringServerResult GetNumberOfOnlinePlayList(ref uint number);
        AuthoringServerResult GetOnlinePlayListInfo(uint index, ref ASProxyOnlinePlayListInfo pASOnlinePlayLIstInfo);
        AuthoringServerResult BDJavaCanAdd(ref bool add);
        AuthoringServerResult GetInfoOnDiscVideoSystem(ref VideoSystemValue value);
        AuthoringServerResult GetInfoOnDiscLanguage(ref LangType value);
        DiscExportResult CheckDiskSpace(uint transcoderCaps);
        /// <summary>
        /// Pairs with GetErrorDriveInfo, which takes an int index and the info object, after
        /// CheckDiskSpace.
        /// </summary>
        int GetErrorDriveCount();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetErrorDriveInfo(int nIndex, DiskSpaceCheckErrorInfo pinfo);
        uint GetLastError();
        AuthoringServerResult GetBDJApplicationVersion(ref string version);
        AuthoringServerResult GetCurrentBDJApplicationVersion(ref string version);
        AuthoringServerResult IsUpdatable(ref bool updatable);
        AuthoringServerResult GetTranscodeCapability(ref uint caps);
        AuthoringServerResult GetFastestTranscodeOptions(ref uint caps, ref uint hardwareBindingSec);
        AuthoringServerResult CanUseTargetTranscoders(uint caps);
        AuthoringServerResult GetDBDriverList(ArrayList driverInfoList);
    };
    /// <summary>
    /// Receives drive insert and eject events once registered through AttachDeviceDetectCallback.
    /// </summary>
    public interface IDeviceDetectCallbackRef
    {
        void DiskInsert(sbyte driver);
        void DiskEject(sbyte driver);
    };

    public enum DiscExportResult
    {
        /// <summary>
        /// Success is 0, so default(DiscExportResult) equals ResultSucess.
        /// </summary>
        ResultSucess = 0,
        ResultErrorAuthoringServer = 1,
        ResultErrorGetDiscFreeSpace = 2,
        ResultErrorNotEnoughHddSpace = 3,
        ResultErrorUnknown = 4

    }
    /// <summary>
    /// This enum is distinct from the DiscType taken by Initialize, because C# type names are
    /// case-sensitive.
    /// </summary>
    public enum discType
    {
        discTypeDvdVideo = 0,
        discTypeDvdVideoJustOne = 1,
        discTypeHDMV = 2,
        discTypeBDJ = 3,
    };

    public enum stopProgram
    {
        stopCurrent = 0,
        stopCurrentRecover = 1,
        stopProgram = 2,
    };

    public enum fileConvertErrorCode
    {
        fileConvertErrorSuccess = 0,
        fileConvertErrorFileNotFound = 1,
        fileConvertErrorUnknown = 2
    };
    /// <summary>
    /// Passed to StartRecord. NotifyStopProgram receives one of the stopProgram values.
    /// </summary>
    public interface IFileConvertCallbackRef
    {
        void NotifyStopProgram(stopProgram method);
    }

    public interface IDiscExportCallbackRef
    {
        /// <summary>
        /// Receives the uint transcoder capability value that the export methods use.
        /// </summary>
        void StartAuthoring(uint transcoderCaps);
    }
}
