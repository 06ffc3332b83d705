// Stand-in for the client library of the disc authoring server: the interfaces, data carriers and
// result codes that the disc editor and the disc exporter use. AuthoringServerProxy.cs holds the
// stand-in server behind them.
using System;
using System.Collections;

namespace ASProxy
{
    public enum AuthoringServerResult
    {
        OK = 0,
        ERROR_INIT_AUTHORING_SERVER = 1,
        ERROR_INVALID_PARAMETER = 2,
        ERROR_NO_DRIVE = 3,
        ERROR_NO_MEDIA = 4,
        ERROR_FILE_NOT_FOUND = 5,
        ERROR_NOT_ENOUGH_SPACE = 6,
        ERROR_NOT_SUPPORTED = 7,
        ERROR_CANCELLED = 8
    }

    public enum LangType
    {
        English = 0,
        Japanese = 1
    }

    public enum MediaType
    {
        NONE = 0,
        DVD_R = 1,
        DVD_RW = 2,
        BD_R = 3,
        BD_RE = 4
    }

    public enum MediaStatus
    {
        NO_MEDIA = 0,
        BLANK = 1,
        APPENDABLE = 2
    }

    public enum VideoSystemValue
    {
        NTSC = 0,
        PAL = 1
    }

    /// <summary>
    /// A GUID in its four parts.
    /// </summary>
    public class LGuid
    {
        private Guid m_guid;

        public LGuid()
        {
        }

        internal LGuid(Guid guid)
        {
            m_guid = guid;
        }

        public uint GetData1() { return BitConverter.ToUInt32(m_guid.ToByteArray(), 0); }
        public ushort GetData2() { return BitConverter.ToUInt16(m_guid.ToByteArray(), 4); }
        public ushort GetData3() { return BitConverter.ToUInt16(m_guid.ToByteArray(), 6); }
        public byte[] GetData4()
        {
            byte[] data4 = new byte[8];
            Array.Copy(m_guid.ToByteArray(), 8, data4, 0, 8);
            return data4;
        }

        /// <summary>
        /// Makes this the same GUID as source.
        /// </summary>
        public void Assign(LGuid source)
        {
            m_guid = source.m_guid;
        }

        internal Guid Value
        {
            get { return m_guid; }
        }
    }

    public class ASProxyCategoryInfo
    {
        internal LGuid m_categoryID = new LGuid();
        internal string m_name;
        internal bool m_wide;

        public LGuid GetCategoryID() { return m_categoryID; }
        public string GetName() { return m_name; }
        /// <summary>
        /// True for a category of 16:9 menus.
        /// </summary>
        public bool IsWide() { return m_wide; }
    }

    public class ASProxyTemplateInfo
    {
        internal LGuid m_templateID = new LGuid();
        internal string m_name;
        internal string m_thumbnailPath;
        internal string m_audioFile;
        internal bool m_canChange;
        internal bool m_wideMenu;

        public LGuid GetTemplateID() { return m_templateID; }
        public string GetName() { return m_name; }
        public string GetThumbnailPath() { return m_thumbnailPath; }
        public string GetAudioFile() { return m_audioFile; }
        public bool GetCanChange() { return m_canChange; }
        public bool GetWideMenu() { return m_wideMenu; }
    }

    public class ASProxyTransitionInfo
    {
        internal string m_name;
        internal LGuid m_pluginID = new LGuid();
        internal LGuid m_transitionID = new LGuid();
        internal string m_transitionFilePath;

        public string GetName() { return m_name; }
        public LGuid GetPluginID() { return m_pluginID; }
        public LGuid GetTransitionID() { return m_transitionID; }
        public string GetTransitionFilePath() { return m_transitionFilePath; }
    }

    /// <summary>
    /// One playlist of a written disc.
    /// </summary>
    public class ASProxyPlayListInfo
    {
        public string name;
        public uint contentCount;
    }

    /// <summary>
    /// One online album of a written disc.
    /// </summary>
    public class ASProxyOnlinePlayListInfo
    {
        public string name;
        public string albumID;
    }

    /// <summary>
    /// Told of the progress and the end of the authoring.
    /// </summary>
    public interface IBurningCallbackRef
    {
        void NotifyProgress(uint percent);
        void NotifyFinish(AuthoringServerResult result);
    }

    public interface IInitializeCallbackRef
    {
        void NotifyInitialized(AuthoringServerResult result);
    }

    public interface IMediaInfoCallbackRef
    {
        void NotifyMediaInfoUpdated(AuthoringServerResult result);
    }

    public interface IAuthoringServerProxy
    {
        AuthoringServerResult CreateAuthoringServer2(LangType language);
        ITemplateProxy GetTemplateInterface();
        IDiscImageProxy GetDiscImageProxyInterface();
        IDriveProxy GetDriveProxyInterface();
        IHardwareTranscoderProxy GetHardwareTranscoderInterface();
        AuthoringServerResult SetWorkFolder(string workFolder);
        /// <summary>
        /// The disc types that have menu templates, as bits: 1 DVD, 2 HDMV, 4 BD-J.
        /// </summary>
        AuthoringServerResult GetUsableThemes(ref uint usableThemes);
    }

    public interface IDiscImageProxy
    {
        ISlideShowProxy GetSlideShowInterface();
        IBurningProxy GetBurningProxyInterface();
        IEstimateProxy GetEstimateProxyInterface();
        IInfoOnDiscProxy GetInfoOnDiscInterface();
        IUpdateProxy GetUpdateInterface();
    }

    /// <summary>
    /// The menu-theme catalogue, by disc type: 0 DVD, 1 HDMV, 2 BD-J.
    /// </summary>
    public interface ITemplateProxy
    {
        AuthoringServerResult GetNumberOfCategories(ref uint number, uint discType);
        AuthoringServerResult GetCategoryInfo(uint index, ASProxyCategoryInfo info, uint discType);
        AuthoringServerResult GetNumberOfTemplate(LGuid categoryID, ref uint number, uint discType);
        AuthoringServerResult GetTemplateInfo(LGuid categoryID, uint index, ASProxyTemplateInfo info, uint discType);
    }

    public interface ISlideShowProxy
    {
        AuthoringServerResult GetNumOfTransition(ref uint number);
        AuthoringServerResult GetTransitionInfo(uint index, ASProxyTransitionInfo info);
    }

    public interface IBurningProxy
    {
        /// <summary>
        /// discType is the exporter's discType; ifNtsc chooses the video system of the disc.
        /// </summary>
        AuthoringServerResult Initialize(uint discType, bool ifNtsc, ref string logFilePath, IInitializeCallbackRef callback);
        AuthoringServerResult StartAuthoring(IBurningCallbackRef callback, uint transcoderCaps);
        AuthoringServerResult CancelAuthoring();
        AuthoringServerResult BreakAuthoring();
        AuthoringServerResult UpdateProgress();
        AuthoringServerResult ContinueAuthoring();
        AuthoringServerResult CheckAuthoringServerStatus();
        AuthoringServerResult Destroy();
    }

    public interface IEstimateProxy
    {
        AuthoringServerResult EstimateImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate);
        AuthoringServerResult EstimateVirtualImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate);
        AuthoringServerResult EstimateAuthoringTime(ref uint estimatedTime, uint transcoderCaps);
    }

    public interface IDriveProxy
    {
        AuthoringServerResult GetNumberOfDrives(ref uint number);
        AuthoringServerResult GetDriverList(ArrayList driverInfoList);
        AuthoringServerResult GetDBDriverList(ArrayList driverInfoList);
        AuthoringServerResult SelectDrive(uint index);
        AuthoringServerResult SelectDrive(sbyte driver);
        AuthoringServerResult GetCurrentDrive(ref sbyte drive);
        AuthoringServerResult Eject();
        AuthoringServerResult GetMediaType(ref MediaType mediaType);
        AuthoringServerResult GetMediaMaxCapacity(ref UInt64 maxCapacity);
        AuthoringServerResult GetMediaUsedSpace(ref UInt64 usedSpace);
        AuthoringServerResult GetMediaUsedSpaceByFileSize(ref UInt64 usedSpace);
        AuthoringServerResult GetMediaStatus(ref MediaStatus mediaStatus, ref uint capability);
        AuthoringServerResult UpdateMediaInformation(uint timeout);
        AuthoringServerResult UpdateMediaInformationAsync(IMediaInfoCallbackRef callback);
    }

    public interface IInfoOnDiscProxy
    {
        AuthoringServerResult GetDiscTitle(ref string discTitle);
        AuthoringServerResult GetNumberOfPlayList(ref uint number);
        AuthoringServerResult GetPlayListInfo(uint index, ref ASProxyPlayListInfo playListInfo);
        AuthoringServerResult GetNumberOfMovieChapter(ref uint number);
        AuthoringServerResult GetNumberOfStillContent(ref uint number);
        AuthoringServerResult GetNumberOfMovieContent(ref uint number);
        AuthoringServerResult GetNumberOfOnlinePlayList(ref uint number);
        AuthoringServerResult GetOnlinePlayListInfo(uint index, ref ASProxyOnlinePlayListInfo playListInfo);
        AuthoringServerResult BDJavaCanAdd(ref bool add);
        AuthoringServerResult GetInfoOnDiscVideoSystem(ref VideoSystemValue value);
        AuthoringServerResult GetInfoOnDiscLanguage(ref LangType value);
    }

    public interface IUpdateProxy
    {
        AuthoringServerResult GetBDJApplicationVersion(ref string version);
        AuthoringServerResult GetCurrentBDJApplicationVersion(ref string version);
        AuthoringServerResult IsUpdatable(ref bool updatable);
    }

    public interface IHardwareTranscoderProxy
    {
        AuthoringServerResult GetTranscodeCapability(ref uint caps);
        AuthoringServerResult GetFastestTranscodeOptions(ref uint caps, ref uint hardwareBindingSec);
        AuthoringServerResult CanUseTargetTranscoders(uint caps);
    }
}
