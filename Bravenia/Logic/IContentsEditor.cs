/*
 * Declares the contents-editing contract: adding, deleting, moving and sorting media files,
 * creating, renaming and sorting playlists, rotating pictures, event clustering, and thumbnail and
 * chapter queries. An IContentsModel is handed in through SetContentsModel, and an IUndoRedo
 * history through SetIUndoRedo. Several operations report their outcome as result enums such as
 * SourceAddError, EvcOpeError and CutOpeError. Methods that need their return value for a list
 * pass the error status back through a ref parameter instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Bravenia.Model;
using Bravenia.Utility;
using Chapter = Bravenia.Model.Chapter;

namespace Bravenia.Logic
{
    public interface IContentsEditor
    {
        /// <summary>
        /// ArrayList arguments are untyped, so the compiler fixes no element type for any method
        /// here. Callers and the implementer have to agree on it.
        /// </summary>
        SourceAddError AddMediaFile(ArrayList mediaFileList, PlaylistData playListName, bool isCopyModel);
        bool DeleteMediaFile(ArrayList fileList, PlaylistData playlist);
        bool SortMediaFile(PlaylistData playlist, int from, int to);
        PlaylistData CreatePlaylist(FileType type, string playlistName, bool isAddModel);
        PlaylistData CreateMTreePlaylist();
        /// <summary>
        /// Because the return value carries an ArrayList, the SourceAddError comes back through
        /// ref. As with any ref parameter, the caller's variable must be assigned before the call.
        /// </summary>
        ArrayList AddMTreeMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromProject, ref SourceAddError error);
        bool DeletePlaylist(PlaylistData playListName);
        int RenamePlaylist(PlaylistData orgPlaylist, string curPlaylistName);
        bool SortPlaylist(FileType type, int from, int to);
        /// <summary>
        /// PictureRotate, PlaylistContentsAutoSort and EventClustering match by name the
        /// IContentsModel calls that RotateOperator, SortOperator and EventClusteringOperator
        /// replay for Do and Undo.
        /// </summary>
        bool PictureRotate(ArrayList picList, int rotateDirection);
        bool PictureRotate(ArrayList picList, int rotateDirection, PlaylistData playListData);
        ArrayList AddMediaSource(ArrayList fileList, PlaylistData playlist, bool isFromImporter, bool isFromProject, ref SourceAddError error);
        SourceAddError AddConvertedMediaSource(ArrayList fileList, PlaylistData playlist);
        ArrayList DragDropAdd(ArrayList fileList, Object playlist, ref SourceAddError error);
        int DeleteMediaSource(ArrayList fileList);
        bool SetContentsModel(IContentsModel dataModel);
        ObservableCollection<PlaylistData> GetUIBindingData(FileType type);
        bool SetDiscType(DiscType type);
        int GetPlaylistData(Collection<PlaylistData> playlistData);
        bool SetDefaultPlaylistName(string name, FileType type);
        ObservableCollection<MediaFileProperty> GetTrayBindingData();
        int CutPasteContents(ArrayList fileList, PlaylistData from, PlaylistData to);
        bool ResourceTraySort(TraySortType type, SortDirection dir);
        bool PlaylistContentsAutoSort(PlaylistData playlist, SortType type);
        /// <summary>
        /// UndoRedo implements this interface, and its commands are tagged PictureRotate, AutoSort
        /// or Evc.
        /// </summary>
        void SetIUndoRedo(IUndoRedo undoredo);
        bool UpdateVideoTakenTime(ArrayList videoList);
        int SetPlaylistIcons(ArrayList icons);
        int SetVideoIcon(BitmapSource icon);
        bool SetDisplayModel(DisplayModel model);
        EvcOpeError EventClustering(PlaylistData playlist, FileType type);
        int CancelAddModel();
        CutOpeError UpdateVideoCutInfo(MediaFileProperty prop);
        int SetFileAddInfoIf(MediaFileAddInfo info);
        int DelFileAddInfoIf(MediaFileAddInfo info);
        bool SetDiscChangeOpeType(DiscChangeOpeType opeType);
        int SetSpecialIcons(ArrayList icons);
        int DeleteSamepathFiles(ArrayList files);
        int AddSamepathFiles(ArrayList files);
        ArrayList GetImageThumbnail(PlaylistData playlist, int startIndex, int endIndex);
        ArrayList SetStillMovieCount(int stillCount, int movieCount);
        ArrayList SetChapterNumber(int sourceTrayChapter, int playlistChapter);
        void AttachProgressObj(ProgressInfo obj);
        void DetachProgressObj(ProgressInfo obj);
        PlaylistData CreateSpecPlaylist(FileType type, string playlistName, int existsChapterNumber, int existsContentsNumber);
        bool CancelAddingFileOperation(CancleOperation operation);
        bool SetAutoSortType(SortType type);
        bool SystemShutdown();
        bool KillTemStorage();
        /// <summary>
        /// Chapter here is the alias for Bravenia.Model.Chapter from the using directives. The ref
        /// argument lets the method assign the caller's chapter alongside the returned
        /// MediaFileProperty.
        /// </summary>
        MediaFileProperty GetChapterByID(int playlistId, int chapterId, ref Chapter chapter);
        ArrayList GetChapterThumbnail(MediaFileProperty prop, Chapter chapter);
        int GetPlaylistCount(FileType type);
        bool AddOnlineContents(ArrayList contents, ref SourceAddError error, FileType type);
        bool AddOnlineContentsOneByOne(PlaylistData playlist, OnlineFileProperty prop);
        /// <summary>
        /// Like GetItemTypeById, this hands back a FileType through ref next to its bool result.
        /// </summary>
        bool RenamePlaylistByID(int playlistId, string newPlaylistName, ref FileType type);
        bool GetItemTypeById(int matchingId, ref FileType type);
        bool ProjectFlagSettingChanged(Object flag);
        ObservableCollection<PlaylistData> CreatePlaylistByLabelFromPMB(FileType type, ArrayList filePath, bool isAddModel, ref SourceAddError error);
        ArrayList AddMediaSourceFromPMB(FileType type, ArrayList filePath, bool isFromImporter, bool isFromProject, ref SourceAddError error);
        Dictionary<string, ArrayList> GetresultMap();
        BitmapSource GetImageThumbnailNoThread(string fileName, int degree);
        ArrayList GetConvertFileList();
        ObservableCollection<PlaylistData> SplitPlayList(PlaylistData playlist, CreatePlaylistType playlistType, FileType fileType, ArrayList filePath, ref SourceAddError error);
        bool IsPMBLabelInfo(ArrayList filePath);
        void SetPlaylistNumRule(FileType type, int iMaxNum);
        void SetNoLableStringResource(string str);
        void AddVMSMediaSoure(string strPath, PlaylistData playlist, ref SourceAddError error);
        void SetMTrayEventClusteringFlag(bool bFlag);
        /// <summary>
        /// Each playlist key is paired with its own file list, so several playlists can be given
        /// files in a single call.
        /// </summary>
        ArrayList AddMediaSource2MutiPlaylist(Dictionary<PlaylistData, ArrayList> dict, bool isFromImport, bool isFromProject);
        ArrayList EventClusteringBDMV(PlaylistData playlist);
        void ClearChapterNum();
    }

}
