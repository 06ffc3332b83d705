/*
 * Implements IContentsEditor by passing most requests to the IContentsModel set by
 * SetContentsModel. Along the way it marks the project changed through StateManager and keeps undo
 * history in the IUndoRedo set by SetIUndoRedo; both must be set before other methods run. Most
 * edits clear the whole undo history, while picture rotation, playlist auto-sort and event
 * clustering register a DirectCmd so they can be undone. Label support works in steps:
 * IsPMBLabelInfo queries the PMBWrapper and fills m_resultMap and m_pathlabelmap, which
 * CreatePlaylistByLabelFromPMB and AddMediaSourceFromPMB then read, and SplitPlayList regroups one
 * playlist's files by label or by folder. Multi-list adds go to one worker thread that waits on a
 * shared event, adds each list through the user interface's dispatcher and leaves the added files
 * for GetConvertFileList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Imaging;
using Bravenia.Model;
using Bravenia.Utility.StateManagerLogic;
using PMBProxy;

namespace Bravenia.Logic
{
    /// <summary>
    /// the concrete class of the ContentsEditor
    /// </summary>
    public partial class ContentsEditor : IContentsEditor
    {
        /// <summary>
        /// The model every call is passed on to. It stays null until SetContentsModel runs, and
        /// most methods dereference it without a check.
        /// </summary>
        private IContentsModel m_dataModel; // Contents Data
        /// <summary>
        /// Undo history, null until SetIUndoRedo. Edits that cannot be undone clear all of it;
        /// undoable ones clear only the redo side and then add a DirectCmd.
        /// </summary>
        private IUndoRedo m_undoRedo;       // Undo Redo
        /// <summary>
        /// The sort order in force before the next PlaylistContentsAutoSort. It is saved into that
        /// sort's SortOperator as the order undo returns to; SetAutoSortType sets it directly.
        /// </summary>
        private SortType m_preSortType;
        /// <summary>
        /// The last value given to SetMTrayEventClusteringFlag, which also hands it on to the
        /// model.
        /// </summary>
        private Boolean m_bSingleEventCluster = false;

        private const string Begin = "Begin";
        private const string End = "End";

        // for creating the Playlist from PMB label info start
        private static long m_threadCount = 0;
        /// <summary>
        /// Lists the current worker has finished adding; the worker sets it back to zero when it
        /// starts.
        /// </summary>
        private static long m_SubThreadCount = 0;
        /// <summary>
        /// Source of label data: IsPMBLabelInfo and CreatePlaylistByFilePath ask it for the labels
        /// of a set of paths.
        /// </summary>
        private PMBWrapper m_PMBWrapper = new PMBWrapper();
        /// <summary>
        /// Path to its list of label names, filled by the wrapper during IsPMBLabelInfo. A null
        /// list means the path has no label, and AddMediaSourceFromPMB then sends it to a NoLabel
        /// playlist.
        /// </summary>
        private Dictionary<string, ArrayList> m_pathlabelmap = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Label names found by IsPMBLabelInfo, held as keys; CreatePlaylistByLabelFromPMB names
        /// its new playlists after them. Each query replaces the dictionary rather than refilling
        /// it.
        /// </summary>
        private Dictionary<string, ArrayList> m_resultMap = new Dictionary<string, ArrayList>();
        /// <summary>
        /// Files added by the last add. It is set directly when AddMediaSourceFromPMB finds no
        /// playlist of the kind, and otherwise by the worker when it ends.
        /// </summary>
        private ArrayList m_convertFileList = new ArrayList();

        /// <summary>
        /// Manual-reset event the starter sets to release the worker. The worker resets it right
        /// after waking, so the next worker waits again.
        /// </summary>
        private static System.Threading.EventWaitHandle m_ewh = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Name to playlist for the playlists CreatePlaylistByFilePath makes in the current call;
        /// cleared at the start of each call.
        /// </summary>
        private Dictionary<string, PlaylistData> m_playlistNamePlaylistDataMap = new Dictionary<string, PlaylistData>();
        /// <summary>
        /// The NoLabel playlist AddMediaSourceFromPMB picked to receive unlabelled items.
        /// DeletePlaylist drops it, so the next add searches again.
        /// </summary>
        private PlaylistData m_noLabelPlaylist = null;
        /// <summary>
        /// How many lists the last start queued for the worker.
        /// </summary>
        private int m_subThreadNum = 0;
        /// <summary>
        /// Set by CancelAddingFileOperation and cleared just before each worker starts. It is
        /// volatile because the worker and the dispatcher's thread both read it.
        /// </summary>
        private volatile Boolean m_bCancelAdding = false;

        /// <summary>
        /// File to the name of the first existing playlist that holds it and is a NoLabel or label
        /// playlist. CreatePlaylistByLabelFromPMB builds it, and AddMediaSourceFromPMB reads it to
        /// decide where an already placed file goes again.
        /// </summary>
        private Dictionary<MediaFileProperty, string> m_MediaPropPLMap = new Dictionary<MediaFileProperty, string>();
        /// <summary>
        /// Path to property for the playlist SplitPlayList is splitting. CreatePlaylistByFilePath
        /// uses it to turn the paths it groups back into properties.
        /// </summary>
        private Dictionary<string, MediaFileProperty> m_FilepathMediaPropMap = new Dictionary<string, MediaFileProperty>();
        /// <summary>
        /// New playlist to the properties SplitPlayList adds to it once CreatePlaylistByFilePath
        /// has created all the playlists.
        /// </summary>
        private Dictionary<PlaylistData, ArrayList> m_PLMediaPropListMap = new Dictionary<PlaylistData, ArrayList>();
        // for creating the Playlist from PMB label info end

        /// <summary>
        /// The dispatcher of the thread that creates the editor, the user interface's, on which
        /// the worker adds to the model that the interface binds to.
        /// </summary>
        private System.Windows.Threading.Dispatcher m_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Largest number of playlists allowed for each kind, read through GetPlaylistNumRule and
        /// changed by SetPlaylistNumRule.
        /// </summary>
        private int m_BDJPlaylistMaxNum = 52;
        private int m_VideoPlaylistMaxNum = 15;
        private int m_PicPlaylistMaxNum = 5;

        /// <summary>
        /// Name given to playlists that take unlabelled files, and also the text searched for
        /// inside playlist names to recognise such playlists. A name the model has made unique
        /// therefore still matches. SetNoLableStringResource replaces it.
        /// </summary>
        private string m_strNoLabel = "NoLabel";

        /// <summary>
        /// The C runtime's wcsstr returns a pointer to the first occurrence of the second wide
        /// string in the first, or null. Here it only tests whether a playlist name contains
        /// m_strNoLabel. Both strings are copied to unmanaged memory with StringToHGlobalUni, and
        /// each copy must be freed with FreeHGlobal.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe ushort* wcsstr(ushort* str, ushort* strSearch);

        /// <summary>
        /// Replaces the map its initializer already made with a new empty one. SetContentsModel and
        /// SetIUndoRedo must still be called before the editor is used.
        /// </summary>
        public ContentsEditor()
        {
           m_MediaPropPLMap = new Dictionary<MediaFileProperty, string>();
        }

        /// <summary>
        /// Like the other non-undoable edits here, it marks the project changed, clears the whole
        /// undo history and resets and empties objList before the model acts, so no earlier rotate
        /// or sort can be undone over the changed contents.
        /// </summary>
        public virtual SourceAddError AddMediaFile(ArrayList mediaFileList, PlaylistData playListName, Boolean isCopyModel)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.AddMediaFile(mediaFileList, playListName, isCopyModel);
        }

        /// <summary>
        /// Same history clearing as AddMediaFile; the model's result is returned unchanged.
        /// </summary>
        public virtual Boolean DeleteMediaFile(ArrayList fileList, PlaylistData playlistName)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.DeleteMediaFile(fileList, playlistName);
               
              
        }

        /// <summary>
        /// from and to go to the model unchanged as the positions within the playlist.
        /// </summary>
        public virtual Boolean SortMediaFile(PlaylistData playlist, int from, int to)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.SortMediaFile(playlist, from, to);
        }



        /// <summary>
        /// Playlist creation clears undo history, so it cannot be undone. Callers such as
        /// CreatePlaylistByFilePath treat the returned PlaylistData as possibly null.
        /// </summary>
        public virtual PlaylistData CreatePlaylist(FileType type, string playlistName, Boolean isAddModel)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.CreatePlaylist(type, playlistName, isAddModel);


        }
 
        /// <summary>
        /// Whichever playlist is deleted, the cached NoLabel choice is dropped, and disposed if it
        /// is IDisposable. AddMediaSourceFromPMB therefore never reuses a reference to a deleted
        /// playlist and searches again on its next run.
        /// </summary>
        public virtual Boolean DeletePlaylist(PlaylistData playList)
        {
            if (null != m_noLabelPlaylist)
            {
                IDisposable obj = m_noLabelPlaylist as IDisposable;
                if (obj != null) { obj.Dispose(); }
                m_noLabelPlaylist = null;
            }

            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.DeletePlaylist(playList);
               
               
        }

        /// <summary>
        /// The model's int result is returned as it is.
        /// </summary>
        public virtual int RenamePlaylist(PlaylistData orgPlaylist, string curPlaylistName)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.RenamePlaylist(orgPlaylist, curPlaylistName);
        }

        public virtual Boolean SortPlaylist(FileType type, int from, int to)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.SortPlaylist(type, from, to);
          
        }

        /// <summary>
        /// Rotates first, then records an undoable step. The operator keeps the pictures, the
        /// degree and its negation, so a rotation by 90 is undone by a rotation by -90.
        /// </summary>
        public virtual Boolean PictureRotate(ArrayList picList, int rotateDirection)
        {
           
            StateManager.GetStateManagerInstance().SetProjectChange(true);

            Boolean res = m_dataModel.PictureRotate(picList,rotateDirection);
            // for undo redo change started.
            RotateOperator rotateOperator = new RotateOperator();
            rotateOperator.PicList = picList;
            rotateOperator.Degree = rotateDirection;
            rotateOperator.SetContentsModel(m_dataModel);
            rotateOperator.PreDegree = -rotateDirection;
            // Kept in objList so that the next edit that clears the history resets it through
            // UpdateState.
            objList.Add(rotateOperator);

            DirectCmd directCmd = new DirectCmd();
            directCmd.SetOperator(rotateOperator);
            directCmd.CmdType = UndoRedoType.PictureRotate;
            // A new action makes anything undone before it impossible to redo, so only redo is
            // cleared and the earlier undo steps stay.
            m_undoRedo.ClearRedoCmd() ;
            m_undoRedo.AddIUndoRedoCmd(directCmd);
            return res;
            // for undo redo change finished.
        }

        /// <summary>
        /// Same as the other overload, except that the operator also keeps the playlist the
        /// pictures belong to.
        /// </summary>
        public virtual Boolean PictureRotate(ArrayList picList, int rotateDirection,PlaylistData playListData)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            Boolean res = m_dataModel.PictureRotate(picList, rotateDirection);
            // for undo redo change started.
            RotateOperator rotateOperator = new RotateOperator();
            rotateOperator.PicList = picList;
            rotateOperator.Degree = rotateDirection;
            rotateOperator.Playlist = playListData;
            rotateOperator.SetContentsModel(m_dataModel);
            rotateOperator.PreDegree = -rotateDirection;
            objList.Add(rotateOperator);

            DirectCmd directCmd = new DirectCmd();
            directCmd.SetOperator(rotateOperator);
            directCmd.CmdType = UndoRedoType.PictureRotate;
            m_undoRedo.ClearRedoCmd();
            m_undoRedo.AddIUndoRedoCmd(directCmd);
            
            return res;
            // for undo redo change finished.
        }
        #region Drag&Drop add data process
        /// <summary>
        /// Synchronous add into one playlist after the history is cleared. The model fills error,
        /// and AddMediaSourceFromPMB keeps the ArrayList the model returns as m_convertFileList.
        /// </summary>
        public virtual ArrayList AddMediaSource(ArrayList fileList, PlaylistData playlist,Boolean isFromImporter,Boolean isFromProject, ref SourceAddError error)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.AddMediaSource(fileList, playlist, isFromImporter, isFromProject, ref error);
        }
        /// <summary>
        /// Marks the project changed but leaves undo history as it is.
        /// </summary>
        public virtual SourceAddError AddConvertedMediaSource(ArrayList fileList, PlaylistData playlist)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            return m_dataModel.AddConvertedMediaSource(fileList, playlist);
        }
        /// <summary>
        /// playlist is passed as an object and left to the model to interpret; the history is
        /// cleared first.
        /// </summary>
        public virtual ArrayList DragDropAdd(ArrayList fileList, object playlist, ref SourceAddError error)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.DragDropAdd(fileList, playlist, ref error);
        }
        #endregion
        public virtual int DeleteMediaSource(ArrayList fileList)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();
            return m_dataModel.DeleteMediaSource(fileList);
        }
      
        // UI

        public virtual Boolean SetContentsModel(IContentsModel dataModel)
        {
            m_dataModel = dataModel;
            return true;
        }


        //  Data

        public virtual ObservableCollection<PlaylistData> GetUIBindingData(FileType type)
        {
            return m_dataModel.GetUIBindingData(type);
        }

        public virtual Boolean SetDiscType(DiscType type)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            return m_dataModel.SetDiscType(type);
                 
                 
        }

        public virtual int GetPlaylistData(Collection<PlaylistData> playlistData)
        {
            return m_dataModel.GetPlaylistData(playlistData);
        }
        
        public virtual Boolean SetDefaultPlaylistName(String name, FileType type)
        {
            // do not carried out define name check to improve the systemic performance
            return m_dataModel.SetDefaultPlaylistName(name, type);
          
        }

        public virtual ObservableCollection<MediaFileProperty> GetTrayBindingData()
        {
            return m_dataModel.GetTrayBindingData();
        }

        /// <summary>
        /// Copies fileList into a typed collection for the model. An item that is not a
        /// MediaFileProperty throws InvalidCastException at this point, after the history has
        /// already been cleared.
        /// </summary>
        public virtual int CutPasteContents(ArrayList fileList, PlaylistData from, PlaylistData to)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();
            UpdateState();
            objList.Clear();

            Collection<MediaFileProperty> propList = new Collection<MediaFileProperty>();
            foreach (MediaFileProperty item in fileList)
            {
                propList.Add(item);
            }
            return m_dataModel.CutPasteContents(propList, from, to);
        }

        public virtual Boolean ResourceTraySort(TraySortType type, SortDirection dir)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            m_undoRedo.ClearUndoRedoCmd();

            return m_dataModel.ResourceTraySort(type, dir);
        }

        /// <summary>
        /// Registers the undo step before sorting. The operator gets the new order and
        /// m_preSortType, the order in force so far; then m_preSortType becomes the new order.
        /// Example: after a sort by name, a sort by date records name as the order undo returns to.
        /// </summary>
        public virtual Boolean PlaylistContentsAutoSort(PlaylistData playlist, SortType type)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            SortOperator sortOper = new SortOperator();
            sortOper.SType = type;
            sortOper.PreSortType = m_preSortType;
            sortOper.Playlist = playlist;
            sortOper.SetContentsModel(m_dataModel);
            objList.Add(sortOper);
           
            m_preSortType = type;

            DirectCmd directCmd = new DirectCmd();
            directCmd.CmdType=UndoRedoType.AutoSort;
            directCmd.SetOperator(sortOper);
            m_undoRedo.ClearRedoCmd();
            m_undoRedo.AddIUndoRedoCmd(directCmd);
            // The model sorts only after the command is on the history.
            return m_dataModel.PlaylistContentsAutoSort(playlist, type);
          
        }

        #region Undo Redo
         public virtual void SetIUndoRedo(IUndoRedo undoredo)
        {
            m_undoRedo = undoredo;
        }
     
        #endregion Undo Redo

        /// <summary>
        /// Taken-time updates are not undoable, so the history is cleared before the model changes
        /// them.
        /// </summary>
        public virtual Boolean UpdateVideoTakenTime(ArrayList videoList)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);

            // for undo redo.
            m_undoRedo.ClearUndoRedoCmd();
            return m_dataModel.UpdateVideoTakenTime(videoList);

        }

        public virtual int SetPlaylistIcons(ArrayList icons)
        {
            return m_dataModel.SetPlaylistIcons(icons);
        }

        public virtual int SetVideoIcon(BitmapSource icon)
        {
            return m_dataModel.SetVideoIcon(icon);
        }

        public virtual Boolean SetDisplayModel(DisplayModel model)
        {
            return m_dataModel.SetDisplayModel(model);
        }

        public virtual int CancelAddModel()
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            return m_dataModel.CancelAddModel();
        }

        public virtual int SetFileAddInfoIf(MediaFileAddInfo info)
        {
            return m_dataModel.SetFileAddInfoIf(info);
        }

        public virtual int DelFileAddInfoIf(MediaFileAddInfo info)
        {
            return m_dataModel.DelFileAddInfoIf(info);
        }

        public virtual Boolean SetDiscChangeOpeType(DiscChangeOpeType opeType)
        {
            return m_dataModel.SetDiscChangeOpeType(opeType);
        }

        public virtual int SetSpecialIcons(ArrayList icons)
        {
            return m_dataModel.SetSpecialIcons(icons);
         
        }
        public virtual int DeleteSamepathFiles(ArrayList files)
        {
            return m_dataModel.DeleteSamepathFiles(files);
        }
        
        public virtual int AddSamepathFiles(ArrayList files)
        {
            return m_dataModel.AddSamepathFiles(files);
        }
        
        public virtual ArrayList GetImageThumbnail(PlaylistData playlist, int startIndex, int endIndex)
        {
            return m_dataModel.GetImageThumbnail(playlist, startIndex, endIndex);
        }

        public virtual ArrayList SetStillMovieCount(int stillCount, int movieCount)
        {
            return m_dataModel.SetStillMovieCount(stillCount, movieCount);
        }

        public virtual ArrayList SetChapterNumber(int sourceTrayChapter, int playlistChapter)
        {
            return m_dataModel.SetChapterNumber(sourceTrayChapter, playlistChapter);
        }
        
        public virtual void  AttachProgressObj(ProgressInfo  obj)
        {
            m_dataModel.AttachProgressObj(obj);
        }

        public virtual void DetachProgressObj(ProgressInfo obj)
        {
            m_dataModel.DetachProgressObj(obj);
        }

        public virtual PlaylistData CreateSpecPlaylist(FileType type, String playlistName, int existsChapterNumber, int existsContentsNumber)
        {
            return m_dataModel.CreateSpecPlaylist(type, playlistName, existsChapterNumber, existsContentsNumber);
        }
        
        /// <summary>
        /// Cancelling covers both the worker's remaining lists and the model's own work; the
        /// model's result is returned.
        /// </summary>
        public virtual Boolean CancelAddingFileOperation(CancleOperation operation)
        {
            // The add worker adds no further list once this is set.
            m_bCancelAdding = true;
            return m_dataModel.CancelAddingFileOperation(operation);
        }

        /// <summary>
        /// Only records the order that the next auto-sort saves for undo; no sort runs here.
        /// </summary>
        public virtual Boolean SetAutoSortType(SortType type)
        {
            m_preSortType = type;

            return true;
        }
        public virtual Boolean SystemShutdown()
        {
            return m_dataModel.SystemShutdown();
        }


        public virtual Boolean KillTemStorage()
        {
            return m_dataModel.KillTemStorage();
        }

        //for undo redo --s
        private void UpdateState()
        {
            // Calls Reset on every operator registered since the last clear, disposing the
            // enumerator in finally as foreach would. Every caller empties objList right after.
            IEnumerator<UndoRedoState> enumerator = null;
            try
            {
                enumerator = objList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    UndoRedoState cur = enumerator.Current;
                    cur.Reset();
                }

            }
            finally
            {
                IDisposable obj = enumerator;
                if (obj != null) obj.Dispose();
            }
        }
        /// <summary>
        /// Operators of the rotate and auto-sort steps in the current undo history; they are reset
        /// and removed whenever the history is cleared.
        /// </summary>
        private Collection<UndoRedoState> objList = new Collection<UndoRedoState>();
        //for undo redo --e
        public virtual MediaFileProperty GetChapterByID(int playlistId, int chapterId, ref Chapter chapter)
        {
            return m_dataModel.GetChapterByID(playlistId, chapterId, ref chapter);
        }

        public virtual ArrayList GetChapterThumbnail(MediaFileProperty prop, Chapter chapter)
        {
            return m_dataModel.GetChapterThumbnail(prop, chapter);
        }

        public virtual int GetPlaylistCount(FileType type)
        {
            return m_dataModel.GetPlaylistCount(type);
        }

        public virtual Boolean AddOnlineContents(ArrayList contents, ref SourceAddError error, FileType type)
        {
            return m_dataModel.AddOnlineContents(contents, ref error, type);
        }

        public virtual Boolean AddOnlineContentsOneByOne(PlaylistData playlist, OnlineFileProperty prop)
        {
            return m_dataModel.AddOnlineContentsOneByOne(playlist, prop);
        }

        public virtual Boolean RenamePlaylistByID(int playlistId, string newPlaylistName, ref FileType type)
        {
            // The project counts as changed only when the model reports that the rename succeeded.
            Boolean nRet = m_dataModel.RenamePlaylistByID(playlistId, newPlaylistName, ref type);
            if (nRet)
            {
                StateManager.GetStateManagerInstance().SetProjectChange(true);
            }

            return nRet;
        }

        public virtual Boolean GetItemTypeById(int matchingId, ref FileType type)
        {
           return  m_dataModel.GetItemTypeById(matchingId, ref type);
        }

        public virtual Boolean ProjectFlagSettingChanged(object flag)
        {
            return m_dataModel.ProjectFlagSettingChanged(flag);
        }        
        #region MTree support
       
        public virtual PlaylistData CreateMTreePlaylist()
        {
            const bool label = false;  //MTree label is false 
            return m_dataModel.CreateMTreePlaylist(label);
        }


        public virtual ArrayList AddMTreeMediaSource(ArrayList fileList, PlaylistData playlist, Boolean isFromProject, ref SourceAddError error)
        {
            return m_dataModel.AddMTreeMediaSource(fileList, playlist, isFromProject ,ref error);
        }

        #endregion Mtree

        #region Create PlayList From PMBLib

        /// <summary>
        /// Needs IsPMBLabelInfo to have found labels first; with m_resultMap empty it returns null.
        /// It maps each given file to the first NoLabel or label playlist already holding it. It
        /// then creates one playlist for each label name that no existing playlist has, and stops
        /// with PlaylistOverMaxNum once the kind's limit is passed. Any exception is written to the
        /// console and returns null.
        /// </summary>
        public virtual ObservableCollection<PlaylistData> CreatePlaylistByLabelFromPMB(FileType type, ArrayList filePath, Boolean isAddModel, ref SourceAddError error)
        {
            ObservableCollection<PlaylistData> plist = null;
            PlaylistData playListData = null;
            ArrayList ctList = null;
            try
            {
                // Stays Success unless the limit check below fails.
                error = SourceAddError.Success;

                if (null != m_PMBWrapper && 0 < m_resultMap.Count)
                {
                    plist = new ObservableCollection<PlaylistData>() ;

                    // The timings are only written to the console and do not affect the result.
                    int CreateBeginTime = System.Environment.TickCount;
                    // Create playlist and get filter contents data
                    int nCount2 = System.Environment.TickCount;
                    System.Console.WriteLine("Get Label Time :" + (nCount2 - CreateBeginTime));
                    CreateBeginTime = System.Environment.TickCount;
                    //create playlist
                    ObservableCollection<PlaylistData> tmplist = m_dataModel.GetUIBindingData(type);
                    int curListNum = 0;
                    if (null != tmplist)
                    {
                        curListNum = tmplist.Count;
                    }

                    ctList = new ArrayList();
                    // Rebuilt on every call, so AddMediaSourceFromPMB sees only this call's
                    // mapping.
                    m_MediaPropPLMap.Clear();
                    // This local shadows the undo field objList; it only gathers the
                    // MediaFileProperty items of filePath.
                    Collection<MediaFileProperty> objList = new Collection<MediaFileProperty>();
                    for (int j = 0; j < filePath.Count; j++)
                    {
                        // Items whose type name ends with String are paths, not properties, and
                        // are left out of the mapping.
                        if (filePath[j].GetType().ToString().EndsWith("String")) continue;
                        MediaFileProperty propDri = (MediaFileProperty)filePath[j];
                        objList.Add(propDri);
                    }
                    int num = GetPlaylistNumRule(type);
                    foreach (MediaFileProperty mediafileprop in objList )
                    {
                        foreach (PlaylistData playlistData in tmplist)
                        {
                            // Both strings are copied for every pair of file and playlist, and the
                            // two unmanaged buffers are freed at the end of the unsafe block.
                            IntPtr nativeIntPtr = Marshal.StringToHGlobalUni(m_strNoLabel);
                            unsafe
                            {
                                ushort* NoLabelPtr = (ushort*)nativeIntPtr.ToPointer();
                                nativeIntPtr = Marshal.StringToHGlobalUni(playlistData.Name);
                                ushort* PLNamePtr = (ushort*)nativeIntPtr.ToPointer();
                                // Only playlists whose name contains m_strNoLabel, or equals a
                                // label name exactly, are candidates for the mapping.
                                if ((wcsstr(PLNamePtr, NoLabelPtr) != null)|| m_resultMap.ContainsKey(playlistData.Name))
                                {
                                    // A file in several such playlists stays mapped to the
                                    // first of them.
                                    if (playlistData.ContentsData.Contains(mediafileprop) && !m_MediaPropPLMap.ContainsKey(mediafileprop))
                                    {
                                        m_MediaPropPLMap.Add(mediafileprop, playlistData.Name);
                                    }
                                }
                                IntPtr PointerIntPtr = new IntPtr(NoLabelPtr);
                                Marshal.FreeHGlobal(PointerIntPtr);
                                IntPtr intPtr = new IntPtr(PLNamePtr);
                                Marshal.FreeHGlobal(intPtr);
                            }
                        }
                    }
                    // Starts from every label name found by the query.
                    Dictionary<string, ArrayList>.KeyCollection.Enumerator enume = m_resultMap.Keys.GetEnumerator();
                    while (enume.MoveNext())
                    {
                        string plName = enume.Current;
                        ctList.Add(plName);
                    }
                  
                    // Label names that already name a playlist of this kind are removed, so no
                    // label gets a second playlist.
                    foreach (PlaylistData playlistData in tmplist)
                    {
                        if (m_resultMap.ContainsKey(playlistData.Name))
                        {
                            ctList.Remove(playlistData.Name);
                        }
                    }


                    playListData = new PlaylistData();
                    // The caller's isAddModel is overridden; playlists made here are always
                    // created with false.
                    isAddModel = false ;
                    for (int curIndex = 0; curIndex < ctList.Count; curIndex++)
                    {
                        playListData = m_dataModel.CreatePlaylist(type, (string)ctList[curIndex], isAddModel);
                        curListNum++;

                        // The check runs after each creation, counting existing playlists plus
                        // those created here. Example: with 50 existing, a limit of 52 and three
                        // new labels, the count goes to 51 and 52, and then 53 ends the loop with
                        // PlaylistOverMaxNum, returning the two playlists added so far.
                        if (curListNum > num)
                        {
                            error = SourceAddError.PlaylistOverMaxNum;
                            return plist;
                        }

                        if (null != playListData)
                        {
                            plist.Add(playListData);
                        }
                    } 

                    int CreateEndTime = System.Environment.TickCount;
                    System.Console.WriteLine("Create PL Time :" + (CreateEndTime - CreateBeginTime));

                    return plist;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return null;
            }
            // Reached when there is no wrapper or no label was found.
            return null;

        }

        /// <summary>
        /// Sorts the given items into one list for each existing playlist, using m_pathlabelmap and
        /// m_MediaPropPLMap. Items without a label go into one list for a NoLabel playlist, and all
        /// the lists are handed to the worker thread. Only the synchronous path returns the added
        /// files; when the worker starts, the result is null and the files are read later with
        /// GetConvertFileList.
        /// </summary>
        public virtual ArrayList AddMediaSourceFromPMB(FileType type, ArrayList filePath, Boolean isFromImporter, Boolean isFromProject, ref SourceAddError error)
        {
            int nCount = System.Environment.TickCount;

            ArrayList fileList = new ArrayList();
            ArrayList playListArr = new ArrayList();
            ObservableCollection<PlaylistData> plList = m_dataModel.GetUIBindingData(type);
            int threadCount = 0;
            // With no playlist of this kind, everything goes synchronously into a new NoLabel
            // playlist through AddMediaSource, which also clears the undo history.
            if (0 == plList.Count)
            {
                PlaylistData playlist = CreatePlaylist(type, m_strNoLabel, false);
                m_convertFileList = AddMediaSource(filePath, playlist, isFromImporter,isFromProject, ref error);
                return m_convertFileList;
            }
            else
            {
                int ilistNum = 0;
                if (plList != null)
                {
                    ilistNum = plList.Count;
                }
                int num = GetPlaylistNumRule(type);

                // Create playlist and get filter contents data
                ArrayList contentsArr = new ArrayList();
                fileList = new ArrayList();
                // Each existing playlist gets its own fileList, which is queued below only if
                // something was put into it.
                foreach (PlaylistData playListData in plList)
                {
                    fileList = new ArrayList();
                    for (int j = 0; j < filePath.Count; j++)
                    {
                        // A string is a path. It goes to the playlists named after one of its
                        // labels, or, when it has no label, into contentsArr.
                        if (filePath[j].GetType().ToString().EndsWith("String"))
                        {
                            // The path must be a key of m_pathlabelmap, as IsPMBLabelInfo leaves
                            // it when given the same paths; the indexer throws for an unknown
                            // path.
                            if (null != m_pathlabelmap[(string)filePath[j]])     // label
                            {
                                ArrayList labelList = m_pathlabelmap[(string)filePath[j]];
                                if (labelList.Contains(playListData.Name))
                                {
                                    if (0 == (playListData.ContentsData.Count))       // no files in the picture
                                    {
                                        fileList.Add(filePath[j]);
                                    }
                                    else
                                    {
                                        Boolean isSearchFile = true;
                                        // A path already in the playlist is added again only when
                                        // the mapping is empty, or maps the file to a name that
                                        // does not contain this playlist's name. A path not found
                                        // in the playlist is always added.
                                        foreach (MediaFileProperty fileProp in playListData.ContentsData)
                                        {
                                            if (fileProp.FileFullPath.Equals(filePath[j]))
                                            {
                                             
                                                isSearchFile = false;
                                                // Contains here is a substring test on the mapped
                                                // name, so a mapping to "Trip 2" counts as
                                                // containing "Trip".
                                                if ((0 == m_MediaPropPLMap.Count) ||
                                                       (m_MediaPropPLMap.ContainsKey(fileProp) && !(m_MediaPropPLMap[fileProp].Contains(playListData.Name))))
                                                {
                                                    fileList.Add(filePath[j]);
                                                    break;
                                                }

                                            }
                                        }
                                        if (isSearchFile)
                                        {
                                            fileList.Add(filePath[j]);
                                        }
                                    }
                                }
                            }
                            else     // no label  just save the path
                            {
                                // contentsArr holds each unlabelled path only once, however many
                                // playlists the outer loop visits.
                                if (contentsArr.Contains(filePath[j]))
                                {
                                    continue;
                                }
                                contentsArr.Add(filePath[j]);
                            }
                        }
                        else
                        {
                            // A MediaFileProperty. Without any mapping it goes to contentsArr when
                            // this playlist is a NoLabel one; with a mapping it follows the
                            // playlist name it is mapped to.
                            IntPtr nativeIntPtr = Marshal.StringToHGlobalUni(m_strNoLabel);
                            unsafe
                            {
                                ushort* NoLabelPtr = (ushort*)nativeIntPtr.ToPointer();
                                nativeIntPtr = Marshal.StringToHGlobalUni(playListData.Name);
                                ushort* PLNamePtr = (ushort*)nativeIntPtr.ToPointer();
                                if (0 == m_MediaPropPLMap.Count)
                                {
                                    if ((wcsstr(PLNamePtr, NoLabelPtr) != null))
                                    {
                                        if (contentsArr.Contains(filePath[j]))
                                        {
                                            
                                        }
                                        else
                                        {
                                            contentsArr.Add(filePath[j]);
                                        }
                                        // Freed here because continue skips the frees at the end
                                        // of the block.
                                        Marshal.FreeHGlobal(new IntPtr(PLNamePtr));
                                        Marshal.FreeHGlobal(new IntPtr(NoLabelPtr));
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A file missing from a non-empty map is put in no list here.
                                    MediaFileProperty fileProp = (MediaFileProperty)filePath[j] ;
                                    if (m_MediaPropPLMap.ContainsKey(fileProp) && m_MediaPropPLMap[fileProp].Contains(playListData.Name))
                                    {
                                        if ((wcsstr(PLNamePtr, NoLabelPtr) != null))
                                        {
                                            // A mapped name such as "NoLabel 2" also contains
                                            // "NoLabel", so the item may come here twice.
                                            if (!contentsArr.Contains(filePath[j]))
                                            {
                                                contentsArr.Add(filePath[j]);
                                            }
                                        }
                                        else
                                        {
                                            // A labelled playlist whose name appears in the mapped
                                            // name receives the file directly.
                                            fileList.Add(filePath[j]);
                                        }
                                    }
                                }
                                IntPtr intPtr = new IntPtr(PLNamePtr);
                                Marshal.FreeHGlobal(intPtr);
                                IntPtr PointerIntPtr = new IntPtr(NoLabelPtr);
                                Marshal.FreeHGlobal(PointerIntPtr);
                            }
                        }
                    }

                    // Each non-empty list becomes one AddMediaSourceThreadParma. The current error
                    // is copied in, and AddMediaSourceOnUI writes the model's error back.
                    if (fileList.Count > 0)
                    {
                        AddMediaSourceThreadParma pMediaFileList = new AddMediaSourceThreadParma();
                        pMediaFileList.ParmaList = fileList ;
                        pMediaFileList.ParmaPlayList = playListData;
                        pMediaFileList.ParmaError = error;
                        pMediaFileList.IsFromImport = isFromImporter;
                        pMediaFileList.IsFromProject = isFromProject;
                        playListArr.Add(pMediaFileList);
                        threadCount++;
                    }
                }

                // Unlabelled items need a NoLabel playlist that still has room.
                if (contentsArr.Count > 0)
                {
                    Boolean isOverflow = false;
                    // save contents data
                    for (int i = 0; i < plList.Count; i++)
                    {
                        // fillCount counts a video by its CutCount and any other file as one.
                        // Example: a video NoLabel playlist holding videos with 40 and 50 cuts
                        // gives 90, which is under 98, so it is chosen.
                        int fillCount = 0;
                        IntPtr nativeIntPtr = Marshal.StringToHGlobalUni(m_strNoLabel);
                        unsafe{
                            ushort* NoLabelPtr = (ushort*)nativeIntPtr.ToPointer();
                            nativeIntPtr = Marshal.StringToHGlobalUni(plList[i].Name);
                            ushort* PLNamePtr = (ushort*)nativeIntPtr.ToPointer();

                            if (wcsstr(PLNamePtr, NoLabelPtr) != null)
                            {
                                foreach (MediaFileProperty o in plList[i].ContentsData)
                                {
                                    if( FileType.Video == o.Type)
                                        fillCount += o.CutCount;
                                    else
                                        fillCount=fillCount+1;
                                }

                                // The room limits are 300 for Media, 98 for Video and 99 for
                                // Picture; for other kinds no existing playlist is chosen.
                                if (type == FileType.Media)
                                {
                                    if (fillCount < 300)
                                    {
                                        // The loop goes on, so when several NoLabel playlists have
                                        // room the last one wins; isOverflow records that one was
                                        // found.
                                        m_noLabelPlaylist = plList[i];
                                        isOverflow = true;
                                    }
                                }
                                else if (type == FileType.Video)
                                {
                                    if (fillCount < 98)
                                    {
                                        m_noLabelPlaylist = plList[i];
                                        isOverflow = true;
                                    }
                                }
                                else if (type == FileType.Picture)
                                {
                                    if (fillCount < 99)
                                    {
                                        m_noLabelPlaylist = plList[i];
                                        isOverflow = true;
                                    }
                                }
                            }

                            IntPtr PointerIntPtr = new IntPtr(NoLabelPtr);
                            Marshal.FreeHGlobal(PointerIntPtr);
                            IntPtr intPtr = new IntPtr(PLNamePtr);
                            Marshal.FreeHGlobal(intPtr);
                        }
                        // After the last playlist, if none had room, any earlier cached choice is
                        // cleared.
                        if (i == plList.Count - 1 && !isOverflow)
                        {
                            m_noLabelPlaylist = null;
                        }
                    }
                    Boolean isCreateError = false ;
                    // Without a playlist that has room, a new NoLabel playlist is created and
                    // counted against the limit. Example: 5 picture playlists with a limit of 5
                    // make ilistNum 6, so the error is set and the unlabelled items are not
                    // queued. Lists for labelled playlists still go to the worker.
                    if (null == m_noLabelPlaylist)
                    {
                        m_noLabelPlaylist = CreatePlaylist(type, m_strNoLabel, false);
                        ilistNum++;
                        if (ilistNum > num)
                        {
                            error = SourceAddError.PlaylistOverMaxNum;
                            isCreateError = true;
                        }
                    }

                    if (null != m_noLabelPlaylist && false == isCreateError)
                    {
                        AddMediaSourceThreadParma pMediaFileList = new AddMediaSourceThreadParma();
                        pMediaFileList.ParmaList = contentsArr ;
                        pMediaFileList.ParmaPlayList = m_noLabelPlaylist;
                        pMediaFileList.ParmaError = error;
                        pMediaFileList.IsFromProject = isFromProject;
                        pMediaFileList.IsFromImport = isFromImporter;
                        playListArr.Add(pMediaFileList);
                        threadCount++;
                    }

                }
                // With nothing to add, it returns null and starts no worker.
                if (0 == playListArr.Count)
                {
                    return null;
                }
                else
                {
                    // Clears the cancel flag and starts the worker with all lists. It then polls
                    // every 500 ms until the worker has counted itself in m_threadCount before
                    // setting m_ewh. If the caller runs on the dispatcher's thread, each list the
                    // worker adds waits until this method has returned.
                    m_bCancelAdding = false;
                    Thread thread = new Thread(AddMediaSourceThread);
                    thread.Start(playListArr);
                    m_subThreadNum = threadCount;
                    while (System.Threading.Interlocked.Read(ref m_threadCount) < 1)
                    {
                        Thread.Sleep(500);
                    }
                    m_ewh.Set();
                    int nCount4 = System.Environment.TickCount;
                    System.Console.WriteLine("Start AddSource Thread Time :" + (nCount4 - nCount));
                    return null;
                }

            }

        }

        /// <summary>
        /// Synchronous thumbnail for one file; the model's other arguments are fixed here.
        /// </summary>
        public virtual BitmapSource GetImageThumbnailNoThread(string fileName, int degree)
        {
            return m_dataModel.GetImageThumbnailNoThread(fileName, degree, 0,0,1,false);
              
        }

        /// <summary>
        /// The worker replaces this list only when it ends, so reading it while a worker runs gives
        /// the previous add's files.
        /// </summary>
        public virtual ArrayList GetConvertFileList()
        {
            return m_convertFileList;
           
        }
        #region Import PMBInfo Method

        /// <summary>
        /// Puts a playlist's files of fileType (all its files for Media) into new playlists grouped
        /// by label or by folder. It maps each path to its property, lets CreatePlaylistByFilePath
        /// create the playlists and fill m_PLMediaPropListMap, and then adds each list through the
        /// model. A null playlist, a null or empty filePath, or any exception, which is written to
        /// the console, gives null.
        /// </summary>
        public virtual ObservableCollection<PlaylistData> SplitPlayList(PlaylistData playlist, CreatePlaylistType playlistType, FileType fileType, ArrayList filePath,ref SourceAddError error)
        {
            try
            {
                if (null == playlist || null == filePath || filePath.Count == 0) return null;
                m_FilepathMediaPropMap.Clear();
                foreach (MediaFileProperty mediaFileProp in playlist.ContentsData)
                {
                    if ((FileType.Media == fileType) || (mediaFileProp.Type == fileType))
                    {
                        // When paths repeat, the first property is kept.
                        if (!m_FilepathMediaPropMap.ContainsKey(mediaFileProp.FileFullPath))
                        {
                            m_FilepathMediaPropMap.Add(mediaFileProp.FileFullPath, mediaFileProp);
                        }
                    }
                }
                ObservableCollection<PlaylistData> plist = CreatePlaylistByFilePath(playlistType, fileType, filePath, false, ref error);
                // Runs even when creation stopped at the limit, so the playlists created before
                // that still receive their files.
                Dictionary<PlaylistData, ArrayList>.KeyCollection.Enumerator enume = m_PLMediaPropListMap.Keys.GetEnumerator();
                while (enume.MoveNext())
                {
                    PlaylistData pl = enume.Current;
                    ArrayList filePathList = m_PLMediaPropListMap[pl];
                    if (null != filePathList)
                    {
                        // The model adds each list directly, not AddMediaFile, so adding the files
                        // does not clear the history again.
                        m_dataModel.AddMediaFile(filePathList, pl, false);
                    }
                }
                return plist;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return null;
            }

        }
        #endregion

        /// <summary>
        /// Queries the wrapper for the labels of the given paths. m_resultMap is replaced with the
        /// label names found and m_pathlabelmap is refilled with each path's labels. It returns
        /// true when at least one label is found; a null or empty filePath leaves both maps cleared
        /// and returns false.
        /// </summary>
        public virtual Boolean IsPMBLabelInfo(ArrayList filePath)
        {
            if (null != m_resultMap)
            {
                m_resultMap.Clear();              //20091103 清空AddFile的时候查询到的Label信息
            }
            if (null != m_pathlabelmap)
            {
                m_pathlabelmap.Clear();
            }
            Boolean rst = false;
            if (null != m_PMBWrapper && null != filePath && filePath.Count > 0)
            {
                m_resultMap = m_PMBWrapper.GetAllContentLabelNames(filePath, m_pathlabelmap);
                if (0 < m_resultMap.Count)
                {
                    rst = true;
                }
            }
            return rst;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; the next IsPMBLabelInfo call replaces it.
        /// </summary>
        public virtual Dictionary<string, ArrayList> GetresultMap()
        {
              return m_resultMap;
        }

        public virtual void SetNoLableStringResource(string str)
        {
            m_strNoLabel = str;
        }

        #endregion

        public virtual void AddVMSMediaSoure(String strPath, PlaylistData playlist, ref SourceAddError error)
        {
           m_dataModel.AddVMSMediaSoure(  strPath,playlist, ref error);
        }

        public virtual void SetMTrayEventClusteringFlag(Boolean bFlag)
        {
            // Kept here and handed on to the model in the same call.
            m_bSingleEventCluster = bFlag;
            m_dataModel.SetMTrayEventClusteringFlag(bFlag);
        }

        /// <summary>
        /// Queues one list for each playlist in dict with ParmaError None and starts the worker
        /// with the same handshake as AddMediaSourceFromPMB. A single worker adds the lists one
        /// after another. It always returns null, also for a null or empty dict; the added files
        /// are read later with GetConvertFileList.
        /// </summary>
        public virtual ArrayList AddMediaSource2MutiPlaylist(Dictionary<PlaylistData, ArrayList> dict, 
            Boolean isFromImport, Boolean isFromProject)
        {
            if (null == dict || 0 == dict.Count) return null;
            ArrayList playListArr = new ArrayList();
            AddMediaSourceThreadParma addmediaSourceParma = null;
            // Create a thread for adding media source for a single playlist
            int threadCount = 0;
            foreach (PlaylistData pl in dict.Keys)
            {
                addmediaSourceParma = new AddMediaSourceThreadParma();
                addmediaSourceParma.ParmaList = dict[pl];
                addmediaSourceParma.ParmaPlayList = pl;
                addmediaSourceParma.IsFromImport = isFromImport;
                addmediaSourceParma.IsFromProject = isFromProject;
                addmediaSourceParma.ParmaError = SourceAddError.None;

                playListArr.Add(addmediaSourceParma);
                threadCount++;
            }

            m_subThreadNum = threadCount;
            m_bCancelAdding = false;
            Thread thread = new Thread(AddMediaSourceThread);
            thread.Start(playListArr);
            while (System.Threading.Interlocked.Read(ref m_threadCount) < 1)
            {
                Thread.Sleep(500);
            }
            m_ewh.Set();
            return null;
        }

        public virtual void ClearChapterNum()
        {
            m_dataModel.ClearChapterNum();
        }

        #region Event clustering
        /// <summary>
        /// Splits the playlist into one playlist for each event, undoably. Refused with
        /// PlaylistOverMaxNum when the new playlists would pass the kind's limit.
        /// </summary>
        public virtual EvcOpeError EventClustering(PlaylistData playlist, FileType type)
        {
            // ALL means the playlist's own kind is used for the limit check; the model still
            // receives type as it was given.
            FileType kind = (FileType.ALL == type) ? playlist.Type : type;
            int eventCount = ContentsModel.GroupByEvent(playlist.ContentsData).Count;
            // The split replaces one playlist with one per event. Example: with a Video limit of
            // 15, 10 video playlists and 7 events give 10 - 1 + 7 = 16, which is refused; 6 events
            // give 15, which is allowed.
            if (eventCount > 1 && m_dataModel.GetPlaylistCount(kind) - 1 + eventCount > GetPlaylistNumRule(kind))
            {
                return EvcOpeError.PlaylistOverMaxNum;
            }
            // One event or none changes no playlist, and so is no undo step.
            if (eventCount < 2)
            {
                return m_dataModel.EventClustering(playlist, type);
            }
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            // The playlists are saved before the model changes them, so that undo puts them back.
            EventClusteringOperator evcOperator = new EventClusteringOperator();
            evcOperator.Type = type;
            evcOperator.Data = playlist;
            evcOperator.SetContentsModel(m_dataModel, playlist);

            DirectCmd directCmd = new DirectCmd();
            directCmd.SetOperator(evcOperator);
            directCmd.CmdType = UndoRedoType.Evc;
            // Redo is cleared and the step added before the model splits the playlist.
            m_undoRedo.ClearRedoCmd();
            m_undoRedo.AddIUndoRedoCmd(directCmd);
            return m_dataModel.EventClustering(playlist, type);
        }

        /// <summary>
        /// The playlist's files grouped by event, one ArrayList for each event, without changing
        /// any playlist.
        /// </summary>
        public virtual ArrayList EventClusteringBDMV(PlaylistData playlist)
        {
            // Each group is copied into a new ArrayList, so changing the result leaves the
            // playlist untouched.
            ArrayList events = new ArrayList();
            foreach (List<MediaFileProperty> files in ContentsModel.GroupByEvent(playlist.ContentsData))
            {
                events.Add(new ArrayList(files));
            }
            return events;
        }
        #endregion

        public virtual CutOpeError UpdateVideoCutInfo(MediaFileProperty prop)
        {
            StateManager.GetStateManagerInstance().SetProjectChange(true);
            return m_dataModel.UpdateVideoCutInfo(prop);
        }

        /// <summary>
        /// Sets how many playlists of a kind there may be: Media for BD-J, Video and Picture.
        /// </summary>
        public virtual void SetPlaylistNumRule(FileType type, int iMaxNum)
        {
            // Other kinds are ignored and keep no limit.
            if (FileType.Media == type)
            {
                m_BDJPlaylistMaxNum = iMaxNum;
            }
            else if (FileType.Video == type)
            {
                m_VideoPlaylistMaxNum = iMaxNum;
            }
            else if (FileType.Picture == type)
            {
                m_PicPlaylistMaxNum = iMaxNum;
            }
        }

        /// <summary>
        /// Returns int.MaxValue for any kind other than Media, Video and Picture, so such playlists
        /// are never refused. The defaults are 52, 15 and 5.
        /// </summary>
        private int GetPlaylistNumRule(FileType type)
        {
            int maxNum = int.MaxValue;
            if (FileType.Media == type)
            {
                maxNum = m_BDJPlaylistMaxNum;
            }
            else if (FileType.Video == type)
            {
                maxNum = m_VideoPlaylistMaxNum;
            }
            else if (FileType.Picture == type)
            {
                maxNum = m_PicPlaylistMaxNum;
            }
            return maxNum;
        }

        /// <summary>
        /// The worker that AddMediaSourceFromPMB and AddMediaSource2MutiPlaylist start with an
        /// ArrayList of AddMediaSourceThreadParma. It counts itself in m_threadCount, waits until
        /// the starter sets m_ewh, then adds each list to its playlist on the user interface's
        /// thread, counting the lists done in m_SubThreadCount, until CancelAddingFileOperation
        /// cancels the add. The files added are kept for GetConvertFileList.
        /// </summary>
        private void AddMediaSourceThread(object arg)
        {
            // Each item must be an AddMediaSourceThreadParma; the cast throws otherwise.
            ArrayList parmaList = (ArrayList)arg;
            ArrayList converted = new ArrayList();
            // Resets the progress count, then counts itself so the starter stops polling, and
            // waits for the starter's Set.
            Interlocked.Exchange(ref m_SubThreadCount, 0);
            Interlocked.Increment(ref m_threadCount);
            m_ewh.WaitOne();
            // A manual-reset event stays signalled until it is reset, so the worker resets it
            // itself to make the next worker wait.
            m_ewh.Reset();
            try
            {
                foreach (AddMediaSourceThreadParma parma in parmaList)
                {
                    // Checked before each list; lists already added stay in their playlists.
                    if (m_bCancelAdding)
                    {
                        break;
                    }
                    // Invoke blocks this thread until the list has been added on the dispatcher's
                    // thread, so the lists go in one at a time in queue order.
                    m_dispatcher.Invoke(new AddMediaSourceOnUIThread(AddMediaSourceOnUI), parma, converted);
                    Interlocked.Increment(ref m_SubThreadCount);
                }
            }
            finally
            {
                // Runs on cancel and on exceptions too, so the files added so far are published
                // and the thread count drops back.
                m_convertFileList = converted;
                Interlocked.Decrement(ref m_threadCount);
            }
        }

        /// <summary>
        /// Signature used to pass AddMediaSourceOnUI to the dispatcher.
        /// </summary>
        private delegate void AddMediaSourceOnUIThread(AddMediaSourceThreadParma parma, ArrayList converted);

        private void AddMediaSourceOnUI(AddMediaSourceThreadParma parma, ArrayList converted)
        {
            // A cancel that ran while this list waited for the UI thread stops it too.
            if (m_bCancelAdding)
            {
                return;
            }
            // The model's error for this list is written back into the parma, and the files it
            // returns join the shared converted list. The model is called directly, so neither the
            // undo history nor the project state changes here.
            SourceAddError error = parma.ParmaError;
            converted.AddRange(m_dataModel.AddMediaSource(parma.ParmaList, parma.ParmaPlayList, parma.IsFromImport, parma.IsFromProject, ref error));
            parma.ParmaError = error;
        }

        /// <summary>
        /// Creates the playlists SplitPlayList needs and records in m_PLMediaPropListMap which
        /// properties go into each one. ByLabel makes one playlist per label the wrapper returns,
        /// plus a NoLabel playlist for paths whose label list is null; ByFolder makes one per
        /// distinct parent folder name. createdNum counts only playlists this call creates, and
        /// passing maxNum stops with PlaylistOverMaxNum, returning those added so far. A path
        /// missing from m_FilepathMediaPropMap throws KeyNotFoundException.
        /// </summary>
        private ObservableCollection<PlaylistData> CreatePlaylistByFilePath(CreatePlaylistType playlistType, FileType type, ArrayList filePath, Boolean isAddModel, ref SourceAddError error)
        {
            error = SourceAddError.Success;
            int createdNum = 0;
            int maxNum = GetPlaylistNumRule(type);
            ObservableCollection<PlaylistData> plist = new ObservableCollection<PlaylistData>();
            ArrayList pathList = (ArrayList)filePath.Clone();
            m_PLMediaPropListMap.Clear();
            m_playlistNamePlaylistDataMap.Clear();

            if (CreatePlaylistType.ByLabel == playlistType)
            {
                if (null != m_PMBWrapper)
                {
                    Dictionary<string, ArrayList> pathLabelMap = new Dictionary<string, ArrayList>();
                    // labelPathMap maps each label name to its paths, and pathLabelMap maps each
                    // path to its labels.
                    Dictionary<string, ArrayList> labelPathMap = m_PMBWrapper.GetAllContentLabelNames(filePath, pathLabelMap);
                    foreach (string labelName in labelPathMap.Keys)
                    {
                        PlaylistData playlist = CreatePlaylist(type, labelName, isAddModel);
                        // Counted even when the model returns null, so a failed creation still
                        // uses up the limit.
                        createdNum++;
                        if (createdNum > maxNum)
                        {
                            error = SourceAddError.PlaylistOverMaxNum;
                            return plist;
                        }
                        if (null == playlist)
                        {
                            continue;
                        }
                        // Keyed by labelName, not by the name the model assigned, which it makes
                        // unique ("Trip 2").
                        m_playlistNamePlaylistDataMap.Add(labelName, playlist);
                        plist.Add(playlist);
                        ArrayList propList = new ArrayList();
                        ArrayList labelFiles = labelPathMap[labelName];
                        if (null != labelFiles)
                        {
                            for (int i = 0; i < labelFiles.Count; i++)
                            {
                                propList.Add(m_FilepathMediaPropMap[(string)labelFiles[i]]);
                            }
                            m_PLMediaPropListMap.Add(playlist, propList);
                        }
                    }

                    // files without any label
                    ArrayList noLabelFiles = new ArrayList();
                    // Paths the wrapper left out of pathLabelMap go into no list.
                    for (int i = 0; i < filePath.Count; i++)
                    {
                        string path = (string)filePath[i];
                        if (pathLabelMap.ContainsKey(path))
                        {
                            ArrayList labels = pathLabelMap[path];
                            if (null == labels)
                            {
                                noLabelFiles.Add(path);
                            }
                        }
                    }
                    if (noLabelFiles.Count > 0)
                    {
                        PlaylistData noLabelPlaylist = CreatePlaylist(type, m_strNoLabel, isAddModel);
                        createdNum++;
                        if (createdNum > maxNum)
                        {
                            error = SourceAddError.PlaylistOverMaxNum;
                            return plist;
                        }
                        if (null != noLabelPlaylist)
                        {
                            plist.Add(noLabelPlaylist);
                            ArrayList propList = new ArrayList();
                            for (int i = 0; i < noLabelFiles.Count; i++)
                            {
                                propList.Add(m_FilepathMediaPropMap[(string)noLabelFiles[i]]);
                            }
                            m_PLMediaPropListMap.Add(noLabelPlaylist, propList);
                        }
                    }
                }
            }
            else if (CreatePlaylistType.ByFolder == playlistType)
            {
                for (int i = 0; i < pathList.Count; i++)
                {
                    string path = (string)pathList[i];
                    string folderName = (string)path.Clone();
                    // Takes the name of the file's parent folder. Example: C:\Photos\Trip\a.jpg
                    // becomes C:\Photos\Trip and then Trip, while C:\a.jpg gives C:. A path with
                    // no backslash makes Substring throw.
                    folderName = folderName.Substring(0, folderName.LastIndexOf("\\"));
                    folderName = folderName.Substring(folderName.LastIndexOf("\\") + 1);
                    // Folders with the same name in different places share one playlist.
                    if (m_playlistNamePlaylistDataMap.ContainsKey(folderName))
                    {
                        PlaylistData playlist = m_playlistNamePlaylistDataMap[folderName];
                        if (m_PLMediaPropListMap.ContainsKey(playlist))
                        {
                            ArrayList propList = m_PLMediaPropListMap[playlist];
                            propList.Add(m_FilepathMediaPropMap[path]);
                        }
                        else
                        {
                            ArrayList propList = new ArrayList();
                            propList.Add(m_FilepathMediaPropMap[path]);
                            m_PLMediaPropListMap.Add(playlist, propList);
                        }
                    }
                    else
                    {
                        PlaylistData playlist = CreatePlaylist(type, folderName, isAddModel);
                        createdNum++;
                        if (createdNum > maxNum)
                        {
                            error = SourceAddError.PlaylistOverMaxNum;
                            return plist;
                        }
                        if (null == playlist)
                        {
                            continue;
                        }
                        // Keyed by folderName, the name it is looked up by above.
                        m_playlistNamePlaylistDataMap.Add(folderName, playlist);
                        ArrayList propList = new ArrayList();
                        propList.Add(m_FilepathMediaPropMap[path]);
                        m_PLMediaPropListMap.Add(playlist, propList);
                        plist.Add(playlist);
                    }
                }
            }
            return plist;
        }
    }

    /// <summary>
    /// One list of files for AddMediaSourceThread to add to a playlist, and the result.
    /// </summary>
    public class AddMediaSourceThreadParma
    {
        /// <summary>
        /// The files to add, passed to the model's AddMediaSource as its fileList.
        /// </summary>
        public ArrayList ParmaList;
        /// <summary>
        /// The playlist the files go into.
        /// </summary>
        public PlaylistData ParmaPlayList;
        /// <summary>
        /// Copied in by the starter and overwritten by AddMediaSourceOnUI with the model's result
        /// for this list.
        /// </summary>
        public SourceAddError ParmaError;
        public Boolean IsFromImport;
        public Boolean IsFromProject;
    }
}
