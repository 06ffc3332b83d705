// Stand-in for the disc authoring server behind the ASProxy client. It works from its inputs:
// - the menu-theme catalogue (categories, templates and transitions of each disc type) comes from
//   MenuCatalogue.xml beside this file; template pictures are in the host folder's "MenuData";
// - the drives are the one-letter folders of the host folder's "Drives" (HostFolder). A drive's
//   drive.txt says "BD" for a drive that writes BD; its media.txt holds the media in it, as the
//   MediaType and the capacity in bytes; what is written to the media is kept in its "disc" folder,
//   with disc.xml describing the disc;
// - estimates read the authoring XML in the temp folder (estimate-temp.xml) and size the files it
//   lists; authoring reads burning-temp.xml, copies the files it lists to the selected drive's
//   disc, writes disc.xml, and reports progress and the end through the callback;
// - the hardware transcoders are the capability bits in the host folder's "Transcoder/caps.txt".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace ASProxy
{
    public class AuthoringServerProxy : IAuthoringServerProxy, IDiscImageProxy, ITemplateProxy, ISlideShowProxy,
        IBurningProxy, IEstimateProxy, IDriveProxy, IInfoOnDiscProxy, IUpdateProxy, IHardwareTranscoderProxy, IDisposable
    {
        /// <summary>
        /// Bytes written a second, for the authoring time estimate.
        /// </summary>
        private const ulong AUTHORING_BYTES_PER_SECOND = 10 * 1024 * 1024;
        private const ulong SECTOR_SIZE = 2048;

        private readonly LangType m_language;
        private readonly XmlDocument m_catalogue = new XmlDocument();
        private bool m_created;
        private string m_workFolder = Path.GetTempPath();
        private sbyte m_drive;
        private bool m_trayOpen;
        private VideoSystemValue m_videoSystem;
        private volatile bool m_cancelled;
        private volatile uint m_progress;
        private IBurningCallbackRef m_burningCallback;
        private Thread m_authoringThread;

        public AuthoringServerProxy(LangType language)
        {
            m_language = language;
            using (Stream stream = typeof(AuthoringServerProxy).Assembly.GetManifestResourceStream("ASProxy.MenuCatalogue.xml"))
            {
                m_catalogue.Load(stream);
            }
        }

        public void Dispose()
        {
            m_created = false;
        }

        #region server
        public AuthoringServerResult CreateAuthoringServer2(LangType language)
        {
            m_created = true;
            return AuthoringServerResult.OK;
        }

        public ITemplateProxy GetTemplateInterface() { return this; }
        public IDiscImageProxy GetDiscImageProxyInterface() { return this; }
        public IDriveProxy GetDriveProxyInterface() { return this; }
        public IHardwareTranscoderProxy GetHardwareTranscoderInterface() { return this; }
        public ISlideShowProxy GetSlideShowInterface() { return this; }
        public IBurningProxy GetBurningProxyInterface() { return this; }
        public IEstimateProxy GetEstimateProxyInterface() { return this; }
        public IInfoOnDiscProxy GetInfoOnDiscInterface() { return this; }
        public IUpdateProxy GetUpdateInterface() { return this; }

        public AuthoringServerResult SetWorkFolder(string workFolder)
        {
            if (String.IsNullOrEmpty(workFolder))
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            m_workFolder = workFolder;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetUsableThemes(ref uint usableThemes)
        {
            usableThemes = 0;
            foreach (XmlElement discType in m_catalogue.DocumentElement.SelectNodes("discType[category/template]"))
                usableThemes |= 1u << Int32.Parse(discType.GetAttribute("id"));
            return AuthoringServerResult.OK;
        }
        #endregion

        #region catalogue
        private XmlNodeList Categories(uint discType)
        {
            return m_catalogue.DocumentElement.SelectNodes("discType[@id='" + discType + "']/category");
        }

        private XmlElement FindCategory(LGuid categoryID, uint discType)
        {
            return Categories(discType).Cast<XmlElement>().FirstOrDefault(category => new Guid(category.GetAttribute("id")) == categoryID.Value);
        }

        public AuthoringServerResult GetNumberOfCategories(ref uint number, uint discType)
        {
            number = (uint)Categories(discType).Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetCategoryInfo(uint index, ASProxyCategoryInfo info, uint discType)
        {
            XmlNodeList categories = Categories(discType);
            if (index >= categories.Count)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            XmlElement category = (XmlElement)categories[(int)index];
            info.m_categoryID = new LGuid(new Guid(category.GetAttribute("id")));
            info.m_name = category.GetAttribute("name");
            info.m_wide = category.GetAttribute("wide") == "true";
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetNumberOfTemplate(LGuid categoryID, ref uint number, uint discType)
        {
            XmlElement category = FindCategory(categoryID, discType);
            if (category == null)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            number = (uint)category.SelectNodes("template").Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetTemplateInfo(LGuid categoryID, uint index, ASProxyTemplateInfo info, uint discType)
        {
            XmlElement category = FindCategory(categoryID, discType);
            if (category == null || index >= category.SelectNodes("template").Count)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            XmlElement template = (XmlElement)category.SelectNodes("template")[(int)index];
            info.m_templateID = new LGuid(new Guid(template.GetAttribute("id")));
            info.m_name = template.GetAttribute("name");
            info.m_thumbnailPath = Path.Combine(HostFolder.Get("MenuData"), template.GetAttribute("thumbnail"));
            info.m_audioFile = Path.Combine(HostFolder.Get("MenuData"), template.GetAttribute("audio"));
            info.m_canChange = template.GetAttribute("canChange") == "true";
            info.m_wideMenu = template.GetAttribute("wide") == "true";
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetNumOfTransition(ref uint number)
        {
            number = (uint)m_catalogue.DocumentElement.SelectNodes("transition").Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetTransitionInfo(uint index, ASProxyTransitionInfo info)
        {
            XmlNodeList transitions = m_catalogue.DocumentElement.SelectNodes("transition");
            if (index >= transitions.Count)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            XmlElement transition = (XmlElement)transitions[(int)index];
            info.m_name = transition.GetAttribute("name");
            info.m_pluginID = new LGuid(new Guid(transition.GetAttribute("plugin")));
            info.m_transitionID = new LGuid(new Guid(transition.GetAttribute("id")));
            info.m_transitionFilePath = Path.Combine(HostFolder.Get("MenuData"), transition.GetAttribute("file"));
            return AuthoringServerResult.OK;
        }
        #endregion

        #region drives
        private static string DriveFolder(sbyte drive)
        {
            return Path.Combine(HostFolder.Get("Drives"), ((char)drive).ToString());
        }

        private static List<sbyte> Drives()
        {
            string root = HostFolder.Get("Drives");
            if (!Directory.Exists(root))
                return new List<sbyte>();
            return Directory.GetDirectories(root).Select(Path.GetFileName).Where(name => name.Length == 1)
                            .Select(name => (sbyte)Char.ToUpperInvariant(name[0])).OrderBy(drive => drive).ToList();
        }

        private string DiscFolder()
        {
            return Path.Combine(DriveFolder(m_drive), "disc");
        }

        /// <summary>
        /// The media in the selected drive: its type and capacity; false without a drive or media.
        /// </summary>
        private bool ReadMedia(out MediaType mediaType, out ulong capacity)
        {
            mediaType = MediaType.NONE;
            capacity = 0;
            string mediaFile = Path.Combine(DriveFolder(m_drive), "media.txt");
            if (m_drive == 0 || m_trayOpen || !File.Exists(mediaFile))
                return false;
            string[] fields = File.ReadAllText(mediaFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            mediaType = (MediaType)Enum.Parse(typeof(MediaType), fields[0]);
            capacity = UInt64.Parse(fields[1]);
            return true;
        }

        private IEnumerable<FileInfo> DiscFiles()
        {
            DirectoryInfo disc = new DirectoryInfo(DiscFolder());
            return disc.Exists ? disc.GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0];
        }

        public AuthoringServerResult GetNumberOfDrives(ref uint number)
        {
            number = (uint)Drives().Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetDriverList(ArrayList driverInfoList)
        {
            foreach (sbyte drive in Drives())
                driverInfoList.Add(drive);
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// The drives that write BD.
        /// </summary>
        public AuthoringServerResult GetDBDriverList(ArrayList driverInfoList)
        {
            foreach (sbyte drive in Drives())
            {
                string driveFile = Path.Combine(DriveFolder(drive), "drive.txt");
                if (File.Exists(driveFile) && File.ReadAllText(driveFile).Trim() == "BD")
                    driverInfoList.Add(drive);
            }
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult SelectDrive(uint index)
        {
            List<sbyte> drives = Drives();
            if (index >= drives.Count)
                return AuthoringServerResult.ERROR_NO_DRIVE;
            return SelectDrive(drives[(int)index]);
        }

        public AuthoringServerResult SelectDrive(sbyte driver)
        {
            if (!Drives().Contains(driver))
                return AuthoringServerResult.ERROR_NO_DRIVE;
            m_drive = driver;
            m_trayOpen = false;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetCurrentDrive(ref sbyte drive)
        {
            if (m_drive == 0)
                return AuthoringServerResult.ERROR_NO_DRIVE;
            drive = m_drive;
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// Opens the tray: no media is seen until the media information is read again.
        /// </summary>
        public AuthoringServerResult Eject()
        {
            if (m_drive == 0)
                return AuthoringServerResult.ERROR_NO_DRIVE;
            m_trayOpen = true;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetMediaType(ref MediaType mediaType)
        {
            ulong capacity;
            return ReadMedia(out mediaType, out capacity) ? AuthoringServerResult.OK : AuthoringServerResult.ERROR_NO_MEDIA;
        }

        public AuthoringServerResult GetMediaMaxCapacity(ref UInt64 maxCapacity)
        {
            MediaType mediaType;
            return ReadMedia(out mediaType, out maxCapacity) ? AuthoringServerResult.OK : AuthoringServerResult.ERROR_NO_MEDIA;
        }

        /// <summary>
        /// The space the disc's files take, in whole sectors.
        /// </summary>
        public AuthoringServerResult GetMediaUsedSpace(ref UInt64 usedSpace)
        {
            MediaType mediaType;
            ulong capacity;
            if (!ReadMedia(out mediaType, out capacity))
                return AuthoringServerResult.ERROR_NO_MEDIA;
            usedSpace = DiscFiles().Aggregate(0UL, (sum, file) => sum + ((ulong)file.Length + SECTOR_SIZE - 1) / SECTOR_SIZE * SECTOR_SIZE);
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetMediaUsedSpaceByFileSize(ref UInt64 usedSpace)
        {
            MediaType mediaType;
            ulong capacity;
            if (!ReadMedia(out mediaType, out capacity))
                return AuthoringServerResult.ERROR_NO_MEDIA;
            usedSpace = DiscFiles().Aggregate(0UL, (sum, file) => sum + (ulong)file.Length);
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// Blank or appendable media; capability is the free space in bytes.
        /// </summary>
        public AuthoringServerResult GetMediaStatus(ref MediaStatus mediaStatus, ref uint capability)
        {
            MediaType mediaType;
            ulong capacity;
            ulong used = 0;
            if (!ReadMedia(out mediaType, out capacity))
            {
                mediaStatus = MediaStatus.NO_MEDIA;
                return AuthoringServerResult.OK;
            }
            GetMediaUsedSpace(ref used);
            mediaStatus = DiscFiles().Any() ? MediaStatus.APPENDABLE : MediaStatus.BLANK;
            capability = (uint)Math.Min(UInt32.MaxValue, capacity - Math.Min(used, capacity));
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// Reads the drive again, which closes an opened tray.
        /// </summary>
        public AuthoringServerResult UpdateMediaInformation(uint timeout)
        {
            if (m_drive == 0)
                return AuthoringServerResult.ERROR_NO_DRIVE;
            m_trayOpen = false;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult UpdateMediaInformationAsync(IMediaInfoCallbackRef callback)
        {
            ThreadPool.QueueUserWorkItem(state => callback.NotifyMediaInfoUpdated(UpdateMediaInformation(0)));
            return AuthoringServerResult.OK;
        }
        #endregion

        #region disc information
        private XmlElement ReadDisc()
        {
            string discFile = Path.Combine(DiscFolder(), "disc.xml");
            MediaType mediaType;
            ulong capacity;
            if (!ReadMedia(out mediaType, out capacity) || !File.Exists(discFile))
                return null;
            XmlDocument disc = new XmlDocument();
            disc.Load(discFile);
            return disc.DocumentElement;
        }

        private AuthoringServerResult CountOnDisc(string xpath, ref uint number)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            number = (uint)disc.SelectNodes(xpath).Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetDiscTitle(ref string discTitle)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            discTitle = disc.GetAttribute("title");
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetNumberOfPlayList(ref uint number) { return CountOnDisc("playList", ref number); }
        public AuthoringServerResult GetNumberOfMovieChapter(ref uint number) { return CountOnDisc("playList/content[@type='Movie']/chapter", ref number); }
        public AuthoringServerResult GetNumberOfStillContent(ref uint number) { return CountOnDisc("playList/content[@type='Still']", ref number); }
        public AuthoringServerResult GetNumberOfMovieContent(ref uint number) { return CountOnDisc("playList/content[@type='Movie']", ref number); }
        public AuthoringServerResult GetNumberOfOnlinePlayList(ref uint number) { return CountOnDisc("onlinePlayList", ref number); }

        public AuthoringServerResult GetPlayListInfo(uint index, ref ASProxyPlayListInfo playListInfo)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            XmlNodeList playLists = disc.SelectNodes("playList");
            if (index >= playLists.Count)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            playListInfo = new ASProxyPlayListInfo();
            playListInfo.name = ((XmlElement)playLists[(int)index]).GetAttribute("name");
            playListInfo.contentCount = (uint)playLists[(int)index].SelectNodes("content").Count;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetOnlinePlayListInfo(uint index, ref ASProxyOnlinePlayListInfo playListInfo)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            XmlNodeList playLists = disc.SelectNodes("onlinePlayList");
            if (index >= playLists.Count)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            playListInfo = new ASProxyOnlinePlayListInfo();
            playListInfo.name = ((XmlElement)playLists[(int)index]).GetAttribute("name");
            playListInfo.albumID = ((XmlElement)playLists[(int)index]).GetAttribute("albumId");
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// True when the media is blank or holds a BD-J disc.
        /// </summary>
        public AuthoringServerResult BDJavaCanAdd(ref bool add)
        {
            MediaType mediaType;
            ulong capacity;
            if (!ReadMedia(out mediaType, out capacity))
                return AuthoringServerResult.ERROR_NO_MEDIA;
            XmlElement disc = ReadDisc();
            add = (disc == null && !DiscFiles().Any()) || (disc != null && disc.HasAttribute("bdjVersion"));
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetInfoOnDiscVideoSystem(ref VideoSystemValue value)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            value = (VideoSystemValue)Enum.Parse(typeof(VideoSystemValue), disc.GetAttribute("videoSystem"));
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetInfoOnDiscLanguage(ref LangType value)
        {
            XmlElement disc = ReadDisc();
            if (disc == null)
                return AuthoringServerResult.ERROR_NO_MEDIA;
            value = (LangType)Enum.Parse(typeof(LangType), disc.GetAttribute("language"));
            return AuthoringServerResult.OK;
        }
        #endregion

        #region BD-J application
        public AuthoringServerResult GetBDJApplicationVersion(ref string version)
        {
            version = m_catalogue.DocumentElement.GetAttribute("bdjApplicationVersion");
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult GetCurrentBDJApplicationVersion(ref string version)
        {
            XmlElement disc = ReadDisc();
            if (disc == null || !disc.HasAttribute("bdjVersion"))
                return AuthoringServerResult.ERROR_NOT_SUPPORTED;
            version = disc.GetAttribute("bdjVersion");
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// True when the disc's BD-J application is older than the server's.
        /// </summary>
        public AuthoringServerResult IsUpdatable(ref bool updatable)
        {
            string current = null, latest = null;
            AuthoringServerResult result = GetCurrentBDJApplicationVersion(ref current);
            if (result != AuthoringServerResult.OK)
                return result;
            GetBDJApplicationVersion(ref latest);
            updatable = new Version(current) < new Version(latest);
            return AuthoringServerResult.OK;
        }
        #endregion

        #region hardware transcoder
        public AuthoringServerResult GetTranscodeCapability(ref uint caps)
        {
            string capsFile = Path.Combine(HostFolder.Get("Transcoder"), "caps.txt");
            caps = File.Exists(capsFile) ? UInt32.Parse(File.ReadAllText(capsFile).Trim()) : 0;
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// The fastest transcoder is the highest capability bit; the hardware is bound for the
        /// seconds the estimated authoring takes.
        /// </summary>
        public AuthoringServerResult GetFastestTranscodeOptions(ref uint caps, ref uint hardwareBindingSec)
        {
            uint available = 0;
            GetTranscodeCapability(ref available);
            caps = 0;
            for (uint bit = 0x80000000; bit != 0; bit >>= 1)
            {
                if ((available & bit) != 0)
                {
                    caps = bit;
                    break;
                }
            }
            hardwareBindingSec = 0;
            if (caps != 0)
                EstimateAuthoringTime(ref hardwareBindingSec, caps);
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult CanUseTargetTranscoders(uint caps)
        {
            uint available = 0;
            GetTranscodeCapability(ref available);
            return ((available & caps) == caps) ? AuthoringServerResult.OK : AuthoringServerResult.ERROR_NOT_SUPPORTED;
        }
        #endregion

        #region estimate
        /// <summary>
        /// The files an authoring XML lists (Source@filePath of BD-J, Source@FilePath of DVD and
        /// HDMV, slideshow Audio@source) with their types.
        /// </summary>
        private static List<KeyValuePair<string, string>> ListedFiles(string xmlPath)
        {
            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            if (!File.Exists(xmlPath))
                return files;
            XmlDocument authoring = new XmlDocument();
            authoring.Load(xmlPath);
            foreach (XmlElement source in authoring.SelectNodes("//Source"))
            {
                string path = source.HasAttribute("filePath") ? source.GetAttribute("filePath") : source.GetAttribute("FilePath");
                XmlElement owner = (XmlElement)source.ParentNode;
                string type = owner.GetAttribute("type");
                if (type.Length == 0)
                    type = owner.Name == "StillContent" ? "Still" : "Movie";
                files.Add(new KeyValuePair<string, string>(path, type));
            }
            foreach (XmlElement audio in authoring.SelectNodes("//Audio[@source]"))
                files.Add(new KeyValuePair<string, string>(audio.GetAttribute("source"), "Audio"));
            return files;
        }

        private static ulong SizeOf(IEnumerable<KeyValuePair<string, string>> files)
        {
            return files.Where(file => File.Exists(file.Key)).Aggregate(0UL, (sum, file) => sum + (ulong)new FileInfo(file.Key).Length);
        }

        /// <summary>
        /// The size of the files estimate-temp.xml lists. writableIfAdjustBitrate is true when
        /// they do not fit the media but everything but the movies does, so a lower bit rate
        /// makes them fit.
        /// </summary>
        public AuthoringServerResult EstimateImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate)
        {
            MediaType mediaType;
            ulong capacity;
            if (!ReadMedia(out mediaType, out capacity))
                return AuthoringServerResult.ERROR_NO_MEDIA;
            List<KeyValuePair<string, string>> files = ListedFiles(Path.Combine(Path.GetTempPath(), "estimate-temp.xml"));
            estimatedSpace = SizeOf(files);
            writableIfAdjustBitrate = estimatedSpace > capacity && SizeOf(files.Where(file => file.Value != "Movie")) < capacity;
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// The size of a disc image of the files in the work folder; writableIfAdjustBitrate is
        /// true when it does not fit the folder's free space.
        /// </summary>
        public AuthoringServerResult EstimateVirtualImageSize(ref UInt64 estimatedSpace, ref bool writableIfAdjustBitrate)
        {
            estimatedSpace = SizeOf(ListedFiles(Path.Combine(Path.GetTempPath(), "estimate-temp.xml")));
            writableIfAdjustBitrate = estimatedSpace > (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(m_workFolder))).AvailableFreeSpace;
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// Seconds to write the listed files; a hardware transcoder halves the time.
        /// </summary>
        public AuthoringServerResult EstimateAuthoringTime(ref uint estimatedTime, uint transcoderCaps)
        {
            ulong size = SizeOf(ListedFiles(Path.Combine(Path.GetTempPath(), "estimate-temp.xml")));
            ulong seconds = (size + AUTHORING_BYTES_PER_SECOND - 1) / AUTHORING_BYTES_PER_SECOND;
            estimatedTime = (uint)(transcoderCaps != 0 ? (seconds + 1) / 2 : seconds);
            return AuthoringServerResult.OK;
        }
        #endregion

        #region authoring
        public AuthoringServerResult Initialize(uint discType, bool ifNtsc, ref string logFilePath, IInitializeCallbackRef callback)
        {
            if (!m_created)
                return AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER;
            m_videoSystem = ifNtsc ? VideoSystemValue.NTSC : VideoSystemValue.PAL;
            logFilePath = Path.Combine(m_workFolder, "authoring.log");
            File.WriteAllText(logFilePath, String.Empty);
            if (callback != null)
                callback.NotifyInitialized(AuthoringServerResult.OK);
            return AuthoringServerResult.OK;
        }

        /// <summary>
        /// Writes the files burning-temp.xml lists to the selected drive's disc on a thread of its
        /// own, and describes the disc in disc.xml.
        /// </summary>
        public AuthoringServerResult StartAuthoring(IBurningCallbackRef callback, uint transcoderCaps)
        {
            string xmlPath = Path.Combine(Path.GetTempPath(), "burning-temp.xml");
            MediaType mediaType;
            ulong capacity = 0;
            AuthoringServerResult result = AuthoringServerResult.OK;
            if (!m_created)
                result = AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER;
            else if (!ReadMedia(out mediaType, out capacity))
                result = AuthoringServerResult.ERROR_NO_MEDIA;
            else if (!File.Exists(xmlPath))
                result = AuthoringServerResult.ERROR_FILE_NOT_FOUND;
            // A record that cannot start ends at once, through the callback too.
            if (result != AuthoringServerResult.OK)
            {
                callback.NotifyFinish(result);
                return result;
            }
            m_burningCallback = callback;
            m_cancelled = false;
            m_progress = 0;
            XmlDocument authoring = new XmlDocument();
            authoring.Load(xmlPath);
            m_authoringThread = new Thread(() => Author(xmlPath, authoring, capacity));
            m_authoringThread.IsBackground = true;
            m_authoringThread.Start();
            return AuthoringServerResult.OK;
        }

        private void Author(string xmlPath, XmlDocument authoring, ulong capacity)
        {
            AuthoringServerResult result = AuthoringServerResult.OK;
            List<KeyValuePair<string, string>> files = ListedFiles(xmlPath);
            if (SizeOf(files) > capacity)
            {
                result = AuthoringServerResult.ERROR_NOT_ENOUGH_SPACE;
            }
            else
            {
                Directory.CreateDirectory(DiscFolder());
                for (int i = 0; i < files.Count && result == AuthoringServerResult.OK; i++)
                {
                    if (m_cancelled)
                        result = AuthoringServerResult.ERROR_CANCELLED;
                    else if (!File.Exists(files[i].Key))
                        result = AuthoringServerResult.ERROR_FILE_NOT_FOUND;
                    else
                        File.Copy(files[i].Key, Path.Combine(DiscFolder(), Path.GetFileName(files[i].Key)), true);
                    m_progress = (uint)((i + 1) * 100 / files.Count);
                    m_burningCallback.NotifyProgress(m_progress);
                }
                if (result == AuthoringServerResult.OK)
                    WriteDisc(authoring);
            }
            m_burningCallback.NotifyFinish(result);
        }

        /// <summary>
        /// disc.xml: the title, video system, language and, for BD-J, the application version;
        /// each playlist with its contents and the online albums.
        /// </summary>
        private void WriteDisc(XmlDocument authoring)
        {
            XmlDocument disc = new XmlDocument();
            XmlElement root = disc.CreateElement("disc");
            disc.AppendChild(root);
            XmlElement information = (XmlElement)authoring.SelectSingleNode("//DiscInformation");
            string title = information == null ? String.Empty : (information.HasAttribute("title") ? information.GetAttribute("title") : information.GetAttribute("Title"));
            root.SetAttribute("title", title);
            root.SetAttribute("videoSystem", m_videoSystem.ToString());
            root.SetAttribute("language", m_language.ToString());
            if (authoring.DocumentElement.Name == "BDJAuthoringDefinition")
                root.SetAttribute("bdjVersion", m_catalogue.DocumentElement.GetAttribute("bdjApplicationVersion"));

            Dictionary<string, XmlElement> contents = new Dictionary<string, XmlElement>();
            foreach (XmlElement contentDef in authoring.SelectNodes("//ContentDef"))
                contents[contentDef.GetAttribute("contentId")] = contentDef;
            foreach (XmlElement playList in authoring.SelectNodes("//PlayList"))
            {
                XmlElement playListElement = disc.CreateElement("playList");
                playListElement.SetAttribute("name", playList.GetAttribute("title"));
                root.AppendChild(playListElement);
                foreach (XmlElement content in playList.SelectNodes("Content"))
                {
                    XmlElement contentDef;
                    contents.TryGetValue(content.GetAttribute("contentId"), out contentDef);
                    AddContent(playListElement, contentDef == null ? "Movie" : contentDef.GetAttribute("type"), contentDef);
                }
            }
            foreach (XmlElement list in authoring.SelectNodes("//VideoContentList|//StillContentList"))
            {
                XmlElement playListElement = disc.CreateElement("playList");
                playListElement.SetAttribute("name", list.GetAttribute("Title"));
                root.AppendChild(playListElement);
                foreach (XmlElement content in list.SelectNodes("VideoContent|StillContent"))
                    AddContent(playListElement, content.Name == "StillContent" ? "Still" : "Movie", content);
            }
            foreach (XmlElement online in authoring.SelectNodes("//OnlinePlayList"))
            {
                XmlElement onlineElement = disc.CreateElement("onlinePlayList");
                onlineElement.SetAttribute("name", online.GetAttribute("title"));
                onlineElement.SetAttribute("albumId", online.GetAttribute("id"));
                root.AppendChild(onlineElement);
            }
            disc.Save(Path.Combine(DiscFolder(), "disc.xml"));
        }

        private static void AddContent(XmlElement playListElement, string type, XmlElement content)
        {
            XmlElement contentElement = playListElement.OwnerDocument.CreateElement("content");
            contentElement.SetAttribute("type", type);
            playListElement.AppendChild(contentElement);
            if (content == null)
                return;
            foreach (XmlNode chapter in content.SelectNodes("ChapterList/Chapter"))
                contentElement.AppendChild(playListElement.OwnerDocument.CreateElement("chapter"));
        }

        public AuthoringServerResult CancelAuthoring()
        {
            m_cancelled = true;
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult BreakAuthoring()
        {
            return CancelAuthoring();
        }

        /// <summary>
        /// Tells the callback the progress again.
        /// </summary>
        public AuthoringServerResult UpdateProgress()
        {
            if (m_burningCallback == null)
                return AuthoringServerResult.ERROR_INVALID_PARAMETER;
            m_burningCallback.NotifyProgress(m_progress);
            return AuthoringServerResult.OK;
        }

        public AuthoringServerResult ContinueAuthoring()
        {
            return m_burningCallback == null ? AuthoringServerResult.ERROR_INVALID_PARAMETER : AuthoringServerResult.OK;
        }

        public AuthoringServerResult CheckAuthoringServerStatus()
        {
            return m_created ? AuthoringServerResult.OK : AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER;
        }

        /// <summary>
        /// Cancels a record and waits for its thread to end before the callback is let go.
        /// </summary>
        public AuthoringServerResult Destroy()
        {
            m_cancelled = true;
            if (m_authoringThread != null && m_authoringThread != Thread.CurrentThread)
                m_authoringThread.Join();
            m_burningCallback = null;
            return AuthoringServerResult.OK;
        }
        #endregion
    }
}
