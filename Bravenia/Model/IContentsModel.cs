/*
 * Declares what a contents model offers its callers: adding and removing media files in the
 * resource tray, creating, renaming, sorting and deleting playlists of each FileType, editing a
 * playlist's contents, making thumbnails and icons, and taking project-wide settings. Files travel
 * as MediaFileProperty objects, mostly inside untyped ArrayLists, and playlists travel as
 * PlaylistData, whose ContentsData a user interface binds to. Several add methods report a
 * SourceAddError through a ref parameter next to their return value. That error is Success or
 * PlaylistOverMaxNum.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Bravenia.Model
{
    /// <summary>
    /// The contents side of a project, as the contents editor and its undo operators use it: the
    /// resource tray and the playlists of each kind.
    /// </summary>
    public interface IContentsModel
    {
        #region resource tray
        /// <summary>
        /// The ref error lets the call hand back its ArrayList and still report a SourceAddError,
        /// such as PlaylistOverMaxNum.
        /// </summary>
        ArrayList AddMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromImporter, bool isFromProject, ref SourceAddError error);
        SourceAddError AddConvertedMediaSource(ArrayList fileList, PlaylistData playlist);
        /// <summary>
        /// Unlike the other add methods, the target playlist is typed object rather than
        /// PlaylistData.
        /// </summary>
        ArrayList DragDropAdd(ArrayList fileList, object playlist, ref SourceAddError error);
        ArrayList AddMTreeMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromProject, ref SourceAddError error);
        void AddVMSMediaSoure(string strPath, PlaylistData playlist, ref SourceAddError error);
        bool AddOnlineContents(ArrayList contents, ref SourceAddError error, FileType type);
        bool AddOnlineContentsOneByOne(PlaylistData playlist, OnlineFileProperty prop);
        int DeleteMediaSource(ArrayList fileList);
        int AddSamepathFiles(ArrayList files);
        int DeleteSamepathFiles(ArrayList files);
        /// <summary>
        /// The result is an ObservableCollection, so a view bound to it sees items added or removed
        /// without being told again.
        /// </summary>
        ObservableCollection<MediaFileProperty> GetTrayBindingData();
        bool ResourceTraySort(TraySortType type, SortDirection dir);
        bool UpdateVideoTakenTime(ArrayList videoList);
        int CancelAddModel();
        bool CancelAddingFileOperation(CancleOperation operation);
        #endregion

        #region playlists
        PlaylistData CreatePlaylist(FileType type, string playlistName, bool isAddModel);
        PlaylistData CreateMTreePlaylist(bool label);
        PlaylistData CreateSpecPlaylist(FileType type, string playlistName, int existsChapterNumber, int existsContentsNumber);
        bool DeletePlaylist(PlaylistData playlist);
        int RenamePlaylist(PlaylistData orgPlaylist, string curPlaylistName);
        /// <summary>
        /// type is passed by ref, so the call can hand a FileType back to the caller along with the
        /// bool result.
        /// </summary>
        bool RenamePlaylistByID(int playlistId, string newPlaylistName, ref FileType type);
        bool SortPlaylist(FileType type, int from, int to);
        ObservableCollection<PlaylistData> GetUIBindingData(FileType type);
        int GetPlaylistData(Collection<PlaylistData> playlistData);
        void SetPlaylistData(Collection<PlaylistData> playlistData);
        int GetPlaylistCount(FileType type);
        bool SetDefaultPlaylistName(string name, FileType type);
        bool GetItemTypeById(int machingId, ref FileType type);
        MediaFileProperty GetChapterByID(int playlistId, int chapterId, ref Chapter chapter);
        #endregion

        #region playlist contents
        SourceAddError AddMediaFile(ArrayList mediaFileList, PlaylistData playlist, bool isCopyModel);
        bool DeleteMediaFile(ArrayList fileList, PlaylistData playlist);
        bool SortMediaFile(PlaylistData playlist, int from, int to);
        int CutPasteContents(Collection<MediaFileProperty> fileList, PlaylistData from, PlaylistData to);
        bool PlaylistContentsAutoSort(PlaylistData playlist, SortType type);
        bool PictureRotate(ArrayList picList, int rotateDirection);
        /// <summary>
        /// The result is one of the two EvcOpeError values, Success or PlaylistOverMaxNum.
        /// </summary>
        EvcOpeError EventClustering(PlaylistData playlist, FileType type);
        /// <summary>
        /// The result is Success or NoCut; a video left with NoCut has no chosen chapter and so
        /// gives no content on a disc.
        /// </summary>
        CutOpeError UpdateVideoCutInfo(MediaFileProperty prop);
        ArrayList SetStillMovieCount(int stillCount, int movieCount);
        ArrayList SetChapterNumber(int sourceTrayChapter, int playlistChapter);
        void ClearChapterNum();
        #endregion

        #region thumbnails and icons
        ArrayList GetImageThumbnail(PlaylistData playlist, int startIndex, int endIndex);
        /// <summary>
        /// Unlike GetImageThumbnail, which takes a playlist and an index range and returns a list,
        /// this returns one BitmapSource for one file, sized by width and height and turned by
        /// degree.
        /// </summary>
        BitmapSource GetImageThumbnailNoThread(string fileName, int degree, int width, int height, int frame, bool isVideo);
        ArrayList GetChapterThumbnail(MediaFileProperty prop, Chapter chapter);
        int SetPlaylistIcons(ArrayList icons);
        int SetSpecialIcons(ArrayList icons);
        int SetVideoIcon(BitmapSource icon);
        #endregion

        #region settings
        bool SetDiscType(DiscType type);
        bool SetDisplayModel(DisplayModel model);
        bool SetDiscChangeOpeType(DiscChangeOpeType opeType);
        bool ProjectFlagSettingChanged(object flag);
        void SetMTrayEventClusteringFlag(bool bFlag);
        /// <summary>
        /// Paired with DetachProgressObj, which takes the same ProgressInfo back off.
        /// </summary>
        void AttachProgressObj(ProgressInfo obj);
        void DetachProgressObj(ProgressInfo obj);
        /// <summary>
        /// Paired with DelFileAddInfoIf: while info is set, its AddedFiles gathers the
        /// MediaFileProperty of each file added to the resource tray.
        /// </summary>
        int SetFileAddInfoIf(MediaFileAddInfo info);
        int DelFileAddInfoIf(MediaFileAddInfo info);
        bool SystemShutdown();
        bool KillTemStorage();
        #endregion
    }
}
