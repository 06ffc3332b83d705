using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;
using Bravenia.Utility;

namespace Bravenia.Model
{
    /// <summary>
    /// The contents of a project: the resource tray and the playlists of each kind, held in the
    /// collections a user interface binds to, so they are changed on the interface's thread.
    /// Files and playlists share one sequence of IDs.
    /// </summary>
    public class ContentsModel : IContentsModel
    {
        #region const
        private const int THUMBNAIL_WIDTH = 160;
        private const int THUMBNAIL_HEIGHT = 90;
        private const string DEFAULT_PLAYLIST_NAME = "Playlist";

        /// <summary>
        /// Results of RenamePlaylist.
        /// </summary>
        public const int RENAME_SUCCESS = 0;
        public const int RENAME_EMPTY_NAME = 1;
        public const int RENAME_SAME_NAME = 2;
        public const int RENAME_NOT_FOUND = 3;
        #endregion

        #region member
        private ObservableCollection<MediaFileProperty> m_trayData;
        /// <summary>
        /// The playlists of each kind: Video, Picture, Media and OnlineFolder, which also holds
        /// the albums of the online services.
        /// </summary>
        private Dictionary<FileType, ObservableCollection<PlaylistData>> m_playlists;
        private Dictionary<FileType, string> m_defaultPlaylistNames;
        private int m_curID;
        private DiscType m_discType;
        private DisplayModel m_displayModel;
        private DiscChangeOpeType m_discChangeOpeType;
        private object m_projectFlag;
        private bool m_mTrayEventClustering;
        private volatile bool m_cancelAdding;
        private int m_stillCount;
        private int m_movieCount;
        private int m_sourceTrayChapter;
        private int m_playlistChapter;
        private ArrayList m_playlistIcons;
        private ArrayList m_specialIcons;
        private BitmapSource m_videoIcon;
        private List<ProgressInfo> m_progressObjs;
        private List<MediaFileAddInfo> m_fileAddInfos;
        /// <summary>
        /// The analyzers of the VMS projects added; each keeps the movie it rendered until
        /// KillTemStorage.
        /// </summary>
        private List<VMPFileAnalyzer> m_vmsAnalyzers;
        #endregion

        public ContentsModel()
        {
            m_trayData = new ObservableCollection<MediaFileProperty>();
            m_playlists = new Dictionary<FileType, ObservableCollection<PlaylistData>>();
            foreach (FileType kind in new FileType[] { FileType.Video, FileType.Picture, FileType.Media, FileType.OnlineFolder })
            {
                m_playlists.Add(kind, new ObservableCollection<PlaylistData>());
            }
            m_defaultPlaylistNames = new Dictionary<FileType, string>();
            m_playlistIcons = new ArrayList();
            m_specialIcons = new ArrayList();
            m_progressObjs = new List<ProgressInfo>();
            m_fileAddInfos = new List<MediaFileAddInfo>();
            m_vmsAnalyzers = new List<VMPFileAnalyzer>();
        }

        #region private method
        /// <summary>
        /// The collection a playlist of the kind lives in, or null for a kind without playlists.
        /// </summary>
        private ObservableCollection<PlaylistData> GetCollection(FileType type)
        {
            if (type == FileType.MediaPicasa || type == FileType.MediaMSN)
            {
                type = FileType.OnlineFolder;
            }
            ObservableCollection<PlaylistData> collection;
            m_playlists.TryGetValue(type, out collection);
            return collection;
        }

        private List<PlaylistData> AllPlaylists()
        {
            List<PlaylistData> playlists = new List<PlaylistData>();
            foreach (ObservableCollection<PlaylistData> collection in m_playlists.Values)
            {
                playlists.AddRange(collection);
            }
            return playlists;
        }

        private int NextID()
        {
            return ++m_curID;
        }

        /// <summary>
        /// The tray file an item names: the object itself, its ID or its path.
        /// </summary>
        private MediaFileProperty FindTrayItem(object item)
        {
            if (item is MediaFileProperty)
            {
                return m_trayData.Contains((MediaFileProperty)item) ? (MediaFileProperty)item : null;
            }
            if (item is int)
            {
                foreach (MediaFileProperty prop in m_trayData)
                {
                    if (prop.ID == (int)item)
                    {
                        return prop;
                    }
                }
                return null;
            }
            return FindTrayFile(item as string);
        }

        /// <summary>
        /// The tray file at the path, or converted from the path; null if there is none.
        /// </summary>
        private MediaFileProperty FindTrayFile(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            foreach (MediaFileProperty prop in m_trayData)
            {
                if (prop.FileFullPath == path || prop.PreConvertedPath == path)
                {
                    return prop;
                }
            }
            return null;
        }

        /// <summary>
        /// A project's file gets the name, kind, frame rate and length that the media-file manager
        /// reads; its ID, metadata and a kind or length the project gave stay. Its chapters are
        /// then held in frames and in milliseconds, a chapter without an ID gets one, and a video
        /// with chapters gets its cut length.
        /// </summary>
        private void ReadProjectFileInfo(MediaFileProperty prop)
        {
            if (String.IsNullOrEmpty(prop.FileFullPath))
            {
                return;
            }
            MediaFileProperty read = new MediaFileProperty();
            MediaFileManager.GetInstance().GetMediaFileProperty(prop.FileFullPath, read, false);
            prop.FileName = read.FileName;
            if (prop.Type == FileType.None)
            {
                prop.Type = read.Type;
            }
            prop.Framerate = read.Framerate;
            prop.FramerateBase = read.FramerateBase;
            if (prop.OriDuration == 0)
            {
                prop.OriDuration = read.OriDuration;
            }
            if (prop.Duration == 0)
            {
                prop.Duration = read.Duration;
            }
            foreach (Chapter chapter in prop.ChapterList)
            {
                if (chapter.ID == 0)
                {
                    chapter.ID = NextID();
                }
                if (prop.Framerate <= 0)
                {
                    continue;
                }
                if (chapter.StartPosition == 0 && chapter.EndPosition == 0)
                {
                    float rate = (float)prop.Framerate / prop.FramerateBase;
                    chapter.StartPosition = Bravenia.Logic.ProjectManagement.DivisionFormatConverter.ConvertMsecToFrame(chapter.StartSec, rate);
                    chapter.EndPosition = Bravenia.Logic.ProjectManagement.DivisionFormatConverter.ConvertMsecToFrame(chapter.EndSec, rate);
                }
                else if (chapter.StartSec == 0 && chapter.EndSec == 0)
                {
                    chapter.StartSec = (long)(chapter.StartPosition * 1000.0 * prop.FramerateBase / prop.Framerate);
                    chapter.EndSec = (long)(chapter.EndPosition * 1000.0 * prop.FramerateBase / prop.Framerate);
                }
            }
            if (prop.Framerate > 0 && prop.ChapterList.Count > 0)
            {
                UpdateVideoCutInfo(prop);
            }
        }

        private PlaylistData FindPlaylist(int playlistId)
        {
            foreach (PlaylistData playlist in AllPlaylists())
            {
                if (playlist.PlaylistID == playlistId)
                {
                    return playlist;
                }
            }
            return null;
        }

        /// <summary>
        /// The playlist of the collection with the name, other than except; null if there is none.
        /// </summary>
        private static PlaylistData FindPlaylistByName(ObservableCollection<PlaylistData> collection, string name, PlaylistData except)
        {
            foreach (PlaylistData playlist in collection)
            {
                if (playlist != except && playlist.Name == name)
                {
                    return playlist;
                }
            }
            return null;
        }

        /// <summary>
        /// A file's PlayListIcons hold the icon of each playlist it is in.
        /// </summary>
        private void RefreshIcons(MediaFileProperty prop)
        {
            prop.PlayListIcons.Clear();
            foreach (ObservableCollection<PlaylistData> collection in m_playlists.Values)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].ContentsData.Contains(prop))
                    {
                        prop.PlayListIcons.Add(m_playlistIcons.Count > 0 ? m_playlistIcons[i % m_playlistIcons.Count] : null);
                    }
                }
            }
        }

        private void RefreshAllIcons()
        {
            foreach (MediaFileProperty prop in m_trayData)
            {
                RefreshIcons(prop);
            }
        }

        private void ReportProgress(int current, int total)
        {
            foreach (ProgressInfo progress in m_progressObjs)
            {
                progress.Current = current;
                progress.Total = total;
            }
        }

        private void AddToTray(MediaFileProperty prop)
        {
            m_trayData.Add(prop);
            foreach (MediaFileAddInfo info in m_fileAddInfos)
            {
                info.AddedFiles.Add(prop);
            }
        }

        /// <summary>
        /// A name not yet used by a playlist of the kind: the name asked for, or the default name,
        /// numbered when needed.
        /// </summary>
        private string MakePlaylistName(ObservableCollection<PlaylistData> collection, FileType type, string name)
        {
            string baseName = name;
            if (String.IsNullOrEmpty(baseName))
            {
                if (!m_defaultPlaylistNames.TryGetValue(type, out baseName))
                {
                    baseName = DEFAULT_PLAYLIST_NAME;
                }
                name = baseName + " 1";
            }
            for (int number = 2; FindPlaylistByName(collection, name, null) != null; number++)
            {
                name = baseName + " " + number;
            }
            return name;
        }

        private static DateTime GetTakenTime(MediaFileProperty prop)
        {
            DateTime takenTime;
            return DateTime.TryParse(prop.TakenTime, out takenTime) ? takenTime : DateTime.MinValue;
        }

        /// <summary>
        /// Compares places in a list of files by taken time or by name (ignoring case), and then
        /// by place, so that a sort keeps the order of files that are alike.
        /// </summary>
        private class FileOrderComparer : IComparer<int>
        {
            private IList<MediaFileProperty> m_files;
            private DateTime[] m_takenTimes;

            public FileOrderComparer(IList<MediaFileProperty> files, bool byTakenTime)
            {
                m_files = files;
                if (byTakenTime)
                {
                    m_takenTimes = new DateTime[files.Count];
                    for (int i = 0; i < files.Count; i++)
                    {
                        m_takenTimes[i] = GetTakenTime(files[i]);
                    }
                }
            }

            public int Compare(int x, int y)
            {
                int result = (m_takenTimes != null)
                    ? m_takenTimes[x].CompareTo(m_takenTimes[y])
                    : StringComparer.OrdinalIgnoreCase.Compare(m_files[x].FileName, m_files[y].FileName);
                return (result != 0) ? result : x.CompareTo(y);
            }
        }

        /// <summary>
        /// The files in the order of their taken time, or of their names.
        /// </summary>
        private static List<MediaFileProperty> SortFiles(IList<MediaFileProperty> files, bool byTakenTime)
        {
            int[] places = new int[files.Count];
            for (int i = 0; i < places.Length; i++)
            {
                places[i] = i;
            }
            Array.Sort(places, new FileOrderComparer(files, byTakenTime));
            List<MediaFileProperty> sorted = new List<MediaFileProperty>(places.Length);
            foreach (int place in places)
            {
                sorted.Add(files[place]);
            }
            return sorted;
        }

        /// <summary>
        /// Reorders the collection in place to the given order, moving the same objects.
        /// </summary>
        private static void Reorder<T>(ObservableCollection<T> collection, IList<T> order)
        {
            for (int i = 0; i < order.Count; i++)
            {
                int index = collection.IndexOf(order[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }

        /// <summary>
        /// The picture of a video at a frame, as the media library gives it, width by height (0
        /// for the default); the video icon when the library gives none.
        /// </summary>
        private BitmapSource LoadVideoFrame(string fileName, long frame, int width, int height)
        {
            width = width > 0 ? width : THUMBNAIL_WIDTH;
            height = height > 0 ? height : THUMBNAIL_HEIGHT;
            byte[] pixels = MediaLibrary.GetVideoFrame(fileName, frame, width, height);
            if (pixels == null)
            {
                return m_videoIcon;
            }
            BitmapSource picture = BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, pixels, width * 4);
            picture.Freeze();
            return picture;
        }

        private BitmapSource LoadThumbnail(string fileName, int degree, int width)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(fileName);
                image.DecodePixelWidth = width > 0 ? width : THUMBNAIL_WIDTH;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.Rotation = (Rotation)((((degree % 360) + 360) % 360) / 90);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region public static method
        /// <summary>
        /// Groups files into events: the files taken on one day, in the order of their taken time.
        /// Files without a taken time form one group of their own.
        /// </summary>
        public static List<List<MediaFileProperty>> GroupByEvent(IEnumerable<MediaFileProperty> files)
        {
            List<List<MediaFileProperty>> events = new List<List<MediaFileProperty>>();
            List<MediaFileProperty> group = null;
            foreach (MediaFileProperty prop in SortFiles(new List<MediaFileProperty>(files), true))
            {
                if (group == null || GetTakenTime(group[0]).Date != GetTakenTime(prop).Date)
                {
                    group = new List<MediaFileProperty>();
                    events.Add(group);
                }
                group.Add(prop);
            }
            return events;
        }
        #endregion

        #region resource tray
        /// <summary>
        /// Adds files to the tray and, with a playlist, to the playlist. A file is a path, which
        /// gives a new tray file unless the tray has that path, or a MediaFileProperty: one of a
        /// project keeps its ID, others get a new one. Files from the importer are the photo
        /// library's. Returns the tray files, in the order given.
        /// </summary>
        public virtual ArrayList AddMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromImporter, bool isFromProject, ref SourceAddError error)
        {
            error = SourceAddError.Success;
            m_cancelAdding = false;
            ArrayList added = new ArrayList();
            // A project without tray files gives no list.
            if (fileList == null)
            {
                return added;
            }
            // A project's files keep their IDs and their chapters', so the counter goes past all
            // of them before any chapter without an ID takes the next one.
            if (isFromProject)
            {
                foreach (object item in fileList)
                {
                    MediaFileProperty project = item as MediaFileProperty;
                    if (project == null)
                    {
                        continue;
                    }
                    m_curID = Math.Max(m_curID, project.ID);
                    foreach (Chapter chapter in project.ChapterList)
                    {
                        m_curID = Math.Max(m_curID, chapter.ID);
                    }
                }
            }
            for (int i = 0; i < fileList.Count && !m_cancelAdding; i++)
            {
                MediaFileProperty prop = fileList[i] as MediaFileProperty;
                if (prop == null)
                {
                    string path = fileList[i] as string;
                    if (String.IsNullOrEmpty(path))
                    {
                        continue;
                    }
                    prop = FindTrayFile(path);
                    if (prop == null)
                    {
                        prop = new MediaFileProperty();
                        MediaFileManager.GetInstance().GetMediaFileProperty(path, prop, true);
                        prop.ID = NextID();
                        prop.IsPMB = isFromImporter;
                        AddToTray(prop);
                    }
                }
                else if (!m_trayData.Contains(prop))
                {
                    if (isFromProject)
                    {
                        ReadProjectFileInfo(prop);
                    }
                    else
                    {
                        prop.ID = NextID();
                    }
                    AddToTray(prop);
                }
                added.Add(prop);
                ReportProgress(i + 1, fileList.Count);
            }
            if (playlist != null)
            {
                AddMediaFile(added, playlist, false);
            }
            return added;
        }

        public virtual SourceAddError AddConvertedMediaSource(ArrayList fileList, PlaylistData playlist)
        {
            SourceAddError error = SourceAddError.Success;
            AddMediaSource(fileList, playlist, false, false, ref error);
            return error;
        }

        /// <summary>
        /// Files dropped on a playlist, or on the tray when the target is not a playlist.
        /// </summary>
        public virtual ArrayList DragDropAdd(ArrayList fileList, object playlist, ref SourceAddError error)
        {
            return AddMediaSource(fileList, playlist as PlaylistData, false, false, ref error);
        }

        public virtual ArrayList AddMTreeMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromProject, ref SourceAddError error)
        {
            return AddMediaSource(fileList, playlist, false, isFromProject, ref error);
        }

        /// <summary>
        /// Adds the movie, stills and videos of a VMS project (VMPFileAnalyzer) with their
        /// orientation.
        /// </summary>
        public virtual void AddVMSMediaSoure(string strPath, PlaylistData playlist, ref SourceAddError error)
        {
            VMPFileAnalyzer analyzer = new VMPFileAnalyzer();
            Dictionary<string, VMPContentInfo> contents = new Dictionary<string, VMPContentInfo>();
            if (!analyzer.VMPFileParser(strPath, contents))
            {
                analyzer.Dispose();
                return;
            }
            m_vmsAnalyzers.Add(analyzer);
            ArrayList added = AddMediaSource(new ArrayList(contents.Keys), playlist, false, false, ref error);
            foreach (MediaFileProperty prop in added)
            {
                prop.Direction = contents[prop.FileFullPath].m_Orientation;
            }
        }

        /// <summary>
        /// Adds the albums of an online service as playlists of that type.
        /// </summary>
        public virtual bool AddOnlineContents(ArrayList contents, ref SourceAddError error, FileType type)
        {
            error = SourceAddError.Success;
            foreach (PlaylistData album in contents)
            {
                album.Type = type;
                album.PlaylistID = NextID();
                GetCollection(type).Add(album);
            }
            return true;
        }

        public virtual bool AddOnlineContentsOneByOne(PlaylistData playlist, OnlineFileProperty prop)
        {
            if (playlist == null || prop == null)
            {
                return false;
            }
            prop.ID = NextID();
            playlist.ContentsData.Add(prop);
            return true;
        }

        /// <summary>
        /// Removes the files from the tray and from every playlist; returns how many were removed.
        /// </summary>
        public virtual int DeleteMediaSource(ArrayList fileList)
        {
            int count = 0;
            foreach (object item in fileList)
            {
                MediaFileProperty prop = FindTrayItem(item);
                if (prop == null)
                {
                    continue;
                }
                foreach (PlaylistData playlist in AllPlaylists())
                {
                    while (playlist.ContentsData.Remove(prop))
                    {
                    }
                }
                m_trayData.Remove(prop);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Adds files whose path the tray already has as tray files of their own; returns how
        /// many were added.
        /// </summary>
        public virtual int AddSamepathFiles(ArrayList files)
        {
            int count = 0;
            foreach (string path in files)
            {
                if (FindTrayFile(path) != null)
                {
                    MediaFileProperty prop = new MediaFileProperty();
                    MediaFileManager.GetInstance().GetMediaFileProperty(path, prop, true);
                    prop.ID = NextID();
                    AddToTray(prop);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Removes every tray file with one of the paths; returns how many were removed.
        /// </summary>
        public virtual int DeleteSamepathFiles(ArrayList files)
        {
            ArrayList samePath = new ArrayList();
            foreach (MediaFileProperty prop in m_trayData)
            {
                if (files.Contains(prop.FileFullPath))
                {
                    samePath.Add(prop);
                }
            }
            return DeleteMediaSource(samePath);
        }

        public virtual ObservableCollection<MediaFileProperty> GetTrayBindingData()
        {
            return m_trayData;
        }

        public void GetResourceTrayData(Collection<MediaFileProperty> trayData)
        {
            foreach (MediaFileProperty prop in m_trayData)
            {
                trayData.Add(prop);
            }
        }

        /// <summary>
        /// The tray file at the path, or converted from the path; for a file the tray does not
        /// hold, its properties as the media-file manager reads them. Null for a path that is
        /// neither in the tray nor an existing file.
        /// </summary>
        public MediaFileProperty GetFileProp(string path)
        {
            MediaFileProperty prop = FindTrayFile(path);
            if (prop == null && File.Exists(path))
            {
                prop = new MediaFileProperty();
                MediaFileManager.GetInstance().GetMediaFileProperty(path, prop, true);
            }
            return prop;
        }

        /// <summary>
        /// The last ID given to a file or a playlist.
        /// </summary>
        public int GetCurID()
        {
            return m_curID;
        }

        public virtual bool ResourceTraySort(TraySortType type, SortDirection dir)
        {
            List<MediaFileProperty> sorted = SortFiles(m_trayData, type == TraySortType.TakenTime);
            if (dir == SortDirection.Descending)
            {
                sorted.Reverse();
            }
            Reorder(m_trayData, sorted);
            return true;
        }

        /// <summary>
        /// Takes each video's taken time from its file again.
        /// </summary>
        public virtual bool UpdateVideoTakenTime(ArrayList videoList)
        {
            foreach (MediaFileProperty prop in videoList)
            {
                if (File.Exists(prop.FileFullPath))
                {
                    prop.TakenTime = File.GetLastWriteTime(prop.FileFullPath).ToString();
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the playlists created in add mode; returns how many were removed.
        /// </summary>
        public virtual int CancelAddModel()
        {
            int count = 0;
            foreach (PlaylistData playlist in AllPlaylists())
            {
                if (playlist.IsAddModel)
                {
                    DeletePlaylist(playlist);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Stops the adding of files that is under way after the file being added.
        /// </summary>
        public virtual bool CancelAddingFileOperation(CancleOperation operation)
        {
            m_cancelAdding = true;
            return true;
        }
        #endregion

        #region playlists
        /// <summary>
        /// A new playlist at the end of its kind's list. An empty name gives the kind's default
        /// name, and a name in use is numbered. Null for a kind that has no playlists.
        /// </summary>
        public virtual PlaylistData CreatePlaylist(FileType type, string playlistName, bool isAddModel)
        {
            ObservableCollection<PlaylistData> collection = GetCollection(type);
            if (collection == null)
            {
                return null;
            }
            PlaylistData playlist = new PlaylistData();
            playlist.Type = type;
            playlist.Name = MakePlaylistName(collection, type, playlistName);
            playlist.IsAddModel = isAddModel;
            playlist.PlaylistID = NextID();
            collection.Add(playlist);
            return playlist;
        }

        /// <summary>
        /// A playlist of the disc type's kind: BD-J discs hold movies and pictures together, the
        /// others movies. Without a label it takes the default name.
        /// </summary>
        public virtual PlaylistData CreateMTreePlaylist(bool label)
        {
            FileType type = (m_discType == DiscType.BDJ) ? FileType.Media : FileType.Video;
            return CreatePlaylist(type, label ? DEFAULT_PLAYLIST_NAME : null, false);
        }

        public virtual PlaylistData CreateSpecPlaylist(FileType type, string playlistName, int existsChapterNumber, int existsContentsNumber)
        {
            return CreatePlaylist(type, playlistName, false);
        }

        public virtual bool DeletePlaylist(PlaylistData playlist)
        {
            ObservableCollection<PlaylistData> collection = (playlist == null) ? null : GetCollection(playlist.Type);
            if (collection == null || !collection.Remove(playlist))
            {
                return false;
            }
            RefreshAllIcons();
            return true;
        }

        /// <summary>
        /// RENAME_SUCCESS; RENAME_EMPTY_NAME for an empty name; RENAME_SAME_NAME when another
        /// playlist of the kind has the name; RENAME_NOT_FOUND for a playlist not in the model.
        /// </summary>
        public virtual int RenamePlaylist(PlaylistData orgPlaylist, string curPlaylistName)
        {
            ObservableCollection<PlaylistData> collection = (orgPlaylist == null) ? null : GetCollection(orgPlaylist.Type);
            if (collection == null || !collection.Contains(orgPlaylist))
            {
                return RENAME_NOT_FOUND;
            }
            if (String.IsNullOrEmpty(curPlaylistName))
            {
                return RENAME_EMPTY_NAME;
            }
            if (FindPlaylistByName(collection, curPlaylistName, orgPlaylist) != null)
            {
                return RENAME_SAME_NAME;
            }
            orgPlaylist.Name = curPlaylistName;
            return RENAME_SUCCESS;
        }

        public virtual bool RenamePlaylistByID(int playlistId, string newPlaylistName, ref FileType type)
        {
            PlaylistData playlist = FindPlaylist(playlistId);
            if (playlist == null || RenamePlaylist(playlist, newPlaylistName) != RENAME_SUCCESS)
            {
                return false;
            }
            type = playlist.Type;
            return true;
        }

        /// <summary>
        /// Moves the playlist at index from to index to in its kind's list.
        /// </summary>
        public virtual bool SortPlaylist(FileType type, int from, int to)
        {
            ObservableCollection<PlaylistData> collection = GetCollection(type);
            if (collection == null || from < 0 || to < 0 || from >= collection.Count || to >= collection.Count)
            {
                return false;
            }
            collection.Move(from, to);
            RefreshAllIcons();
            return true;
        }

        public virtual ObservableCollection<PlaylistData> GetUIBindingData(FileType type)
        {
            return GetCollection(type);
        }

        /// <summary>
        /// Adds every playlist to the collection; returns how many there are.
        /// </summary>
        public virtual int GetPlaylistData(Collection<PlaylistData> playlistData)
        {
            int count = 0;
            foreach (PlaylistData playlist in AllPlaylists())
            {
                playlistData.Add(playlist);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Puts back the playlists of a snapshot: each kind in the snapshot gets the snapshot's
        /// playlists, in its order.
        /// </summary>
        public virtual void SetPlaylistData(Collection<PlaylistData> playlistData)
        {
            List<ObservableCollection<PlaylistData>> collections = new List<ObservableCollection<PlaylistData>>();
            foreach (PlaylistData playlist in playlistData)
            {
                ObservableCollection<PlaylistData> collection = GetCollection(playlist.Type);
                if (!collections.Contains(collection))
                {
                    collections.Add(collection);
                    collection.Clear();
                }
            }
            foreach (PlaylistData playlist in playlistData)
            {
                GetCollection(playlist.Type).Add(playlist);
            }
            RefreshAllIcons();
        }

        public virtual int GetPlaylistCount(FileType type)
        {
            ObservableCollection<PlaylistData> collection = GetCollection(type);
            return (collection == null) ? 0 : collection.Count;
        }

        public virtual bool SetDefaultPlaylistName(string name, FileType type)
        {
            m_defaultPlaylistNames[type] = name;
            return true;
        }

        /// <summary>
        /// The kind of the file or playlist with the ID.
        /// </summary>
        public virtual bool GetItemTypeById(int machingId, ref FileType type)
        {
            MediaFileProperty prop = FindTrayItem(machingId);
            if (prop != null)
            {
                type = prop.Type;
                return true;
            }
            PlaylistData playlist = FindPlaylist(machingId);
            if (playlist != null)
            {
                type = playlist.Type;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The file of the playlist that has the chapter with the ID, and the chapter.
        /// </summary>
        public virtual MediaFileProperty GetChapterByID(int playlistId, int chapterId, ref Chapter chapter)
        {
            PlaylistData playlist = FindPlaylist(playlistId);
            if (playlist == null)
            {
                return null;
            }
            foreach (MediaFileProperty prop in playlist.ContentsData)
            {
                foreach (Chapter item in prop.ChapterList)
                {
                    if (item.ID == chapterId)
                    {
                        chapter = item;
                        return prop;
                    }
                }
            }
            return null;
        }
        #endregion

        #region playlist contents
        /// <summary>
        /// Adds tray files to the playlist, named by object, ID or path. Without isCopyModel a
        /// file the playlist has is not added again.
        /// </summary>
        public virtual SourceAddError AddMediaFile(ArrayList mediaFileList, PlaylistData playlist, bool isCopyModel)
        {
            if (playlist == null)
            {
                return SourceAddError.Success;
            }
            foreach (object item in mediaFileList)
            {
                MediaFileProperty prop = FindTrayItem(item) ?? item as MediaFileProperty;
                if (prop != null && (isCopyModel || !playlist.ContentsData.Contains(prop)))
                {
                    playlist.ContentsData.Add(prop);
                    RefreshIcons(prop);
                }
            }
            return SourceAddError.Success;
        }

        public virtual bool DeleteMediaFile(ArrayList fileList, PlaylistData playlist)
        {
            bool removed = false;
            foreach (MediaFileProperty prop in fileList)
            {
                removed |= playlist.ContentsData.Remove(prop);
                RefreshIcons(prop);
            }
            return removed;
        }

        /// <summary>
        /// Moves the file at index from to index to.
        /// </summary>
        public virtual bool SortMediaFile(PlaylistData playlist, int from, int to)
        {
            int count = playlist.ContentsData.Count;
            if (from < 0 || to < 0 || from >= count || to >= count)
            {
                return false;
            }
            playlist.ContentsData.Move(from, to);
            return true;
        }

        /// <summary>
        /// Moves the files from one playlist to the other; returns how many were moved.
        /// </summary>
        public virtual int CutPasteContents(Collection<MediaFileProperty> fileList, PlaylistData from, PlaylistData to)
        {
            int count = 0;
            foreach (MediaFileProperty prop in fileList)
            {
                if (from.ContentsData.Remove(prop))
                {
                    to.ContentsData.Add(prop);
                    RefreshIcons(prop);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sorts the playlist's files in place, by taken time or by name (SORT_TYPE_NONE keeps
        /// the order), and records the sort in SType and the one before in PreSortType.
        /// </summary>
        public virtual bool PlaylistContentsAutoSort(PlaylistData playlist, SortType type)
        {
            if (type == SortType.SORT_TYPE_TAKEN_TIME)
            {
                Reorder(playlist.ContentsData, SortFiles(playlist.ContentsData, true));
            }
            else if (type == SortType.SORT_TYPE_FILE_NAME)
            {
                Reorder(playlist.ContentsData, SortFiles(playlist.ContentsData, false));
            }
            playlist.PreSortType = playlist.SType;
            playlist.SType = type;
            return true;
        }

        /// <summary>
        /// Turns each picture by the degrees given (a multiple of 90, negative to the left), so a
        /// turn by -degrees undoes a turn by degrees.
        /// </summary>
        public virtual bool PictureRotate(ArrayList picList, int rotateDirection)
        {
            foreach (MediaFileProperty prop in picList)
            {
                prop.Direction = (((prop.Direction + rotateDirection) % 360) + 360) % 360;
            }
            return true;
        }

        /// <summary>
        /// Splits a playlist into one playlist of the kind for each event (GroupByEvent), added at
        /// the end of the kind's list, and removes it; the playlist itself is left as it was, so
        /// putting it back undoes this.
        /// </summary>
        public virtual EvcOpeError EventClustering(PlaylistData playlist, FileType type)
        {
            List<List<MediaFileProperty>> events = GroupByEvent(playlist.ContentsData);
            if (events.Count < 2)
            {
                return EvcOpeError.Success;
            }
            FileType kind = (type == FileType.ALL) ? playlist.Type : type;
            foreach (List<MediaFileProperty> files in events)
            {
                DateTime day = GetTakenTime(files[0]).Date;
                string name = (day == DateTime.MinValue) ? playlist.Name : day.ToShortDateString();
                PlaylistData eventPlaylist = CreatePlaylist(kind, name, false);
                AddMediaFile(new ArrayList(files), eventPlaylist, true);
            }
            DeletePlaylist(playlist);
            return EvcOpeError.Success;
        }

        /// <summary>
        /// Derives a video's cuts from its chapters: the chapters whose CutState is set are the
        /// cuts that go on the disc. CutCount is their number and Duration their length, and the
        /// video is shown as its chapters; NoCut when no chapter is chosen.
        /// </summary>
        public virtual CutOpeError UpdateVideoCutInfo(MediaFileProperty prop)
        {
            if (prop.ChapterList.Count == 0)
            {
                prop.CutCount = 1;
                prop.Duration = prop.OriDuration;
                return CutOpeError.Success;
            }
            int kept = 0;
            long duration = 0;
            foreach (Chapter chapter in prop.ChapterList)
            {
                if (!chapter.CutState)
                {
                    continue;
                }
                kept++;
                if (chapter.EndSec > chapter.StartSec)
                {
                    duration += chapter.EndSec - chapter.StartSec;
                }
                else if (prop.Framerate > 0)
                {
                    duration += (long)((chapter.EndPosition - chapter.StartPosition) * 1000.0 * prop.FramerateBase / prop.Framerate);
                }
            }
            prop.CutCount = kept;
            prop.Duration = duration;
            prop.State = FileState.VIDEO_CHAPTER;
            return (kept == 0) ? CutOpeError.NoCut : CutOpeError.Success;
        }

        /// <summary>
        /// Sets how many pictures and movies a playlist may hold (0 for no limit); returns the
        /// playlists that hold more.
        /// </summary>
        public virtual ArrayList SetStillMovieCount(int stillCount, int movieCount)
        {
            m_stillCount = stillCount;
            m_movieCount = movieCount;
            ArrayList over = new ArrayList();
            foreach (PlaylistData playlist in AllPlaylists())
            {
                int stills = 0;
                int movies = 0;
                foreach (MediaFileProperty prop in playlist.ContentsData)
                {
                    if (prop.Type == FileType.Picture)
                    {
                        stills++;
                    }
                    else if (prop.Type == FileType.Video)
                    {
                        movies++;
                    }
                }
                if ((m_stillCount > 0 && stills > m_stillCount) || (m_movieCount > 0 && movies > m_movieCount))
                {
                    over.Add(playlist);
                }
            }
            return over;
        }

        /// <summary>
        /// Sets how many chapters a tray file and a file of a playlist may have (0 for no limit);
        /// returns the files that have more.
        /// </summary>
        public virtual ArrayList SetChapterNumber(int sourceTrayChapter, int playlistChapter)
        {
            m_sourceTrayChapter = sourceTrayChapter;
            m_playlistChapter = playlistChapter;
            ArrayList over = new ArrayList();
            foreach (MediaFileProperty prop in m_trayData)
            {
                bool inPlaylist = prop.PlayListIcons.Count > 0;
                int limit = inPlaylist ? m_playlistChapter : m_sourceTrayChapter;
                if (limit > 0 && prop.ChapterList.Count > limit)
                {
                    over.Add(prop);
                }
            }
            return over;
        }

        public virtual void ClearChapterNum()
        {
            m_sourceTrayChapter = 0;
            m_playlistChapter = 0;
        }
        #endregion

        #region thumbnails and icons
        /// <summary>
        /// The thumbnails of the playlist's files from startIndex to endIndex: a picture's, turned
        /// as it is, or a video's picture at its thumbnail frame.
        /// </summary>
        public virtual ArrayList GetImageThumbnail(PlaylistData playlist, int startIndex, int endIndex)
        {
            ArrayList thumbnails = new ArrayList();
            for (int i = Math.Max(0, startIndex); i <= endIndex && i < playlist.ContentsData.Count; i++)
            {
                MediaFileProperty prop = playlist.ContentsData[i];
                thumbnails.Add(prop.Type == FileType.Video ? LoadVideoFrame(prop.FileFullPath, prop.ThumbnailFrame, 0, 0) : LoadThumbnail(prop.FileFullPath, prop.Direction, THUMBNAIL_WIDTH));
            }
            return thumbnails;
        }

        /// <summary>
        /// One thumbnail, width pixels wide (0 for the default); a video gives its picture at the
        /// frame, width by height.
        /// </summary>
        public virtual BitmapSource GetImageThumbnailNoThread(string fileName, int degree, int width, int height, int frame, bool isVideo)
        {
            if (isVideo || MediaFileManager.GetInstance().IsVideo(fileName))
            {
                return LoadVideoFrame(fileName, frame, width, height);
            }
            return LoadThumbnail(fileName, degree, width);
        }

        /// <summary>
        /// A chapter is shown by its video's picture at the chapter's thumbnail frame.
        /// </summary>
        public virtual ArrayList GetChapterThumbnail(MediaFileProperty prop, Chapter chapter)
        {
            ArrayList thumbnails = new ArrayList();
            thumbnails.Add(LoadVideoFrame(prop.FileFullPath, chapter.ThumbnailFrameNum, 0, 0));
            return thumbnails;
        }

        /// <summary>
        /// The icons of the playlists, one for each place in a kind's list.
        /// </summary>
        public virtual int SetPlaylistIcons(ArrayList icons)
        {
            m_playlistIcons = icons;
            RefreshAllIcons();
            return icons.Count;
        }

        public virtual int SetSpecialIcons(ArrayList icons)
        {
            m_specialIcons = icons;
            return icons.Count;
        }

        public virtual int SetVideoIcon(BitmapSource icon)
        {
            m_videoIcon = icon;
            return 0;
        }
        #endregion

        #region settings
        public virtual bool SetDiscType(DiscType type)
        {
            m_discType = type;
            return true;
        }

        public virtual bool SetDisplayModel(DisplayModel model)
        {
            m_displayModel = model;
            return true;
        }

        public virtual bool SetDiscChangeOpeType(DiscChangeOpeType opeType)
        {
            m_discChangeOpeType = opeType;
            return true;
        }

        public virtual bool ProjectFlagSettingChanged(object flag)
        {
            m_projectFlag = flag;
            return true;
        }

        public virtual void SetMTrayEventClusteringFlag(bool bFlag)
        {
            m_mTrayEventClustering = bFlag;
        }

        public virtual void AttachProgressObj(ProgressInfo obj)
        {
            m_progressObjs.Add(obj);
        }

        public virtual void DetachProgressObj(ProgressInfo obj)
        {
            m_progressObjs.Remove(obj);
        }

        public virtual int SetFileAddInfoIf(MediaFileAddInfo info)
        {
            m_fileAddInfos.Add(info);
            return m_fileAddInfos.Count;
        }

        public virtual int DelFileAddInfoIf(MediaFileAddInfo info)
        {
            m_fileAddInfos.Remove(info);
            return m_fileAddInfos.Count;
        }

        /// <summary>
        /// Stops any adding and lets go of the receivers.
        /// </summary>
        public virtual bool SystemShutdown()
        {
            m_cancelAdding = true;
            m_progressObjs.Clear();
            m_fileAddInfos.Clear();
            return true;
        }

        /// <summary>
        /// Deletes the temporary movies of the VMS projects added.
        /// </summary>
        public virtual bool KillTemStorage()
        {
            foreach (VMPFileAnalyzer analyzer in m_vmsAnalyzers)
            {
                analyzer.DeleteTempFile();
                analyzer.Dispose();
            }
            m_vmsAnalyzers.Clear();
            return true;
        }

        /// <summary>
        /// Empties the tray and the playlists, keeping the collections the interface binds to.
        /// </summary>
        public void Clear()
        {
            KillTemStorage();
            m_trayData.Clear();
            foreach (ObservableCollection<PlaylistData> collection in m_playlists.Values)
            {
                collection.Clear();
            }
            m_curID = 0;
        }

        /// <summary>
        /// True when the tray or a playlist holds anything.
        /// </summary>
        public bool IfContainsData()
        {
            return m_trayData.Count > 0 || AllPlaylists().Count > 0;
        }
        #endregion
    }
}
