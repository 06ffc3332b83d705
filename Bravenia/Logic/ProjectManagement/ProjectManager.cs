/*
 * Keeps one in-memory project model for the manager's whole lifetime, and every load and save goes
 * through that model. Each read method creates a format-specific reader, gives it the dispatcher
 * stored by SetDispatcher, and lets it fill m_projectData and the caller's list of files that need
 * conversion. The reader's result is cast to PROJECT_ERROR. Some reads keep their reader in
 * m_Reader afterwards, so SetReadState can pass a cancel flag to it and GetVECData or
 * GetOnlinePlaylist can collect more results; those two calls then drop the reader. SetDispatcher
 * and AttachProgressObj only take effect if they are called before a read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Xml;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// プロジェクトファイル読込・書込みおよび、プロジェクトデータ(メモリー上)を管理する。
    /// </summary>
    public class ProjectManager : IProjectManager, IDisposable
    {
        #region メンバ変数
        /// <summary>
        /// Created once in the constructor and never replaced. Loads write into it and
        /// CreateAnotherProject resets it, so GetProjectData always returns this same object.
        /// </summary>
        BraveniaProjectData m_projectData;           // プロジェクトデータ格納
        /// <summary>
        /// Only IfVecFile writes this field. When that method fails to load a file, it returns
        /// false and leaves this flag unchanged.
        /// </summary>
        bool m_ifVecFile;                           // ctdだったらtrue それ以外false
        private const string CLICKTODVDPROJECT = "ClickToDvdProject";
        private const string CLICKTODVDHDVPROJECT = "ClickToDvdHdvProject";
        private const string OPERATIONLIST = "operationList";
        #endregion //メンバ変数

        #region 定数
        private const string XML_NAMESPACE_URI = @"http://xmlns.sony.net/pelvovan/vcm";            // XML名前空間
        private const string XML_NAMESPACE_PREFIX = @"bravenia";                                 // XML名前空間プレフィックス
        #endregion //定数

        /// <summary>
        /// Stays null until SetDispatcher succeeds. Each read copies the current value into its new
        /// reader, so a later SetDispatcher call does not reach a reader that is already running.
        /// </summary>
        private Dispatcher m_uiDispatcher = null;    // UIスレッドハンドルを保持

        /// <summary>
        /// Only ReadCtdeProject passes this to its reader; the other reads run without progress
        /// callbacks.
        /// </summary>
        IReadProjectCallBack m_ProgressObj = null;
        /// <summary>
        /// プロジェクトファイル読込処理クラス。
        /// </summary>
        ProjectFileReader m_Reader = null;                     // 読込クラスのメンバ変数
        /// <summary>
        /// Set by ReadCtdProjectVEC to the playlist the caller passed in; the reader receives the
        /// same reference.
        /// </summary>
        private PlaylistData m_PlayList;                            // VEC_SourceList Add
        /// <summary>
        /// Holds the list most recently returned by GetVECData.
        /// </summary>
        ArrayList m_mediaList = null;                               // VEC_SourceList Add

        /// <summary>
        /// プロジェクトデータのインスタンス生成を行う。
        /// </summary>
        public ProjectManager()
        {
            // Initialisation runs right after construction, so the model accessors can be used
            // before any project is loaded.
            m_projectData = new BraveniaProjectData();
            m_projectData.InitializeBraveniaProjectData();

            m_ifVecFile = false;
        }

        /// <summary>
        /// プロジェクトデータのリソース処理を行う。
        /// </summary>
        private void ReleaseProjectData()
        {
            // Disposes the model only if its type implements IDisposable. The field still holds
            // the reference afterwards.
            if (null != m_projectData)
            {
                IDisposable disposable = m_projectData as IDisposable;
                if (null != disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Onimushaプロジェクトを読み込む。
        /// </summary>
        public virtual PROJECT_ERROR ReadOnimushaProject(String filePath, ref ArrayList needConvertedFileList) {
            // A null path returns CANT_FIND_FILES before any reader is created. Any other path
            // goes to the reader as it is.
            if (filePath == null)
            {
                return PROJECT_ERROR.CANT_FIND_FILES;
            }

            // This reader gets the dispatcher but no progress object. m_Reader is cleared right
            // after the read, so afterwards SetReadState and GetOnlinePlaylist have no reader to
            // act on.
            m_Reader = new OnimushaProjectFileReader();
            if (m_Reader == null)
            {
                return PROJECT_ERROR.PROJECT_ERROR_UNKNOWN;
            }
            m_Reader.SetDispatcher(m_uiDispatcher);
            PROJECT_ERROR projectError = (PROJECT_ERROR)m_Reader.ReadProjectFile(m_projectData, filePath, ref needConvertedFileList);
            m_Reader = null ;
            return projectError;
        }

        /// <summary>
        /// ProjectFilePathに指定された、プロジェクトを読み込む。
        /// ctdeプロジェクトを読み込む。
        /// </summary>
        public virtual PROJECT_ERROR ReadCtdeProject(String filePath, ref ArrayList needConvertedFileList)
        {
            if (filePath == null)
            {
                return PROJECT_ERROR.CANT_FIND_FILES;
            }

            PROJECT_ERROR projectError = PROJECT_ERROR.PROJECT_ERROR_UNKNOWN;
            // Unlike the other reads, this one attaches m_ProgressObj and leaves m_Reader set when
            // it returns, so a later SetReadState or GetOnlinePlaylist still reaches this reader.
            m_Reader = new BraveniaProjectFileReader();
            if (m_Reader != null)
            {
                m_Reader.SetDispatcher(m_uiDispatcher);
                m_Reader.AttachProgressObj(m_ProgressObj);
                projectError = (PROJECT_ERROR)m_Reader.ReadProjectFile(m_projectData, filePath, ref needConvertedFileList);
            }
            return projectError;
        }

        /// <summary>
        /// ProjectFilePathに指定された、プロジェクトを読み込む。
        /// </summary>
        public virtual PROJECT_ERROR ReadCtdProject(String filePath, ref ArrayList needConvertedFileList)
        {
            if (filePath == null)
            {
                return PROJECT_ERROR.CANT_FIND_FILES;
            }

            PROJECT_ERROR projectError = PROJECT_ERROR.SUCCESS;
            // Reads without progress callbacks or a playlist, and releases the reader as soon as
            // the read returns.
            m_Reader = new CTDvdProjectFileReader();
            if (m_Reader == null)
            {
                return PROJECT_ERROR.PROJECT_ERROR_UNKNOWN;
            }

            m_Reader.SetDispatcher(m_uiDispatcher);
            projectError = (PROJECT_ERROR)m_Reader.ReadProjectFile(m_projectData, filePath, ref needConvertedFileList);
            m_Reader = null;
            return projectError;
        }

        /// <summary>
        /// ProjectFilePathに指定された、VEC Projectを読み込む。
        /// </summary>
        public virtual PROJECT_ERROR ReadCtdProjectVEC(String filePath, PlaylistData playlist, ref ArrayList needConvertedFileList)
        {
            if (null == filePath)
            {
                return PROJECT_ERROR.CANT_FIND_FILES;
            }

            PROJECT_ERROR projectError = PROJECT_ERROR.SUCCESS;
            m_Reader = new CTDvdProjectFileReaderVEC();
            if (null == m_Reader)
            {
                return PROJECT_ERROR.PROJECT_ERROR_UNKNOWN;
            }

            // The playlist is kept in m_PlayList and also passed to the reader. m_Reader stays set
            // after the read so that GetVECData can collect the reader's data.
            m_PlayList = playlist;
            m_Reader.SetDispatcher(m_uiDispatcher);
            projectError = (PROJECT_ERROR)m_Reader.ReadProjectFile(m_projectData, 
                                          filePath, 
                                          ref needConvertedFileList, 
                                          m_PlayList);

            return projectError;
        }

        /// <summary>
        /// Get VEC Data.
        /// </summary>
        public virtual ArrayList GetVECData()
        {
            // Must be called after ReadCtdProjectVEC, which leaves m_Reader set; if no reader is
            // held, this line throws NullReferenceException. The reader is dropped afterwards, so
            // a second call throws as well.
            m_mediaList = m_Reader.GetVECData();
            m_Reader = null;
            return m_mediaList;
        }

        /// <summary>
        /// 新規プロジェクトを作成する。
        /// </summary>
        public virtual void CreateAnotherProject() {
            // Resets the existing model object instead of creating a new one, so anyone holding
            // GetProjectData's result sees the cleared data.
            m_projectData.ClearProjectDataAndSetDefault();
        }

        /// <summary>
        /// プロジェクトの保存を行う。
        /// </summary>
        public virtual PROJECT_ERROR SaveProject(string filePath) {
            // A null path returns CANT_FIND_FILES before any writer is created.
            if (filePath == null)
            {
                return PROJECT_ERROR.CANT_FIND_FILES;
            }

            // The using block disposes the writer when it exits, both after the return value is
            // computed and when an exception escapes.
            using (BraveniaProjectFileWriter writer = new BraveniaProjectFileWriter())
            {
                return (PROJECT_ERROR)writer.SaveBraveniaProjectFile(m_projectData, filePath);
            }
        }

        /// <summary>
        /// メモリー上のデータを取得する。
        /// </summary>
        public virtual BraveniaProjectData GetProjectData() {
            return m_projectData;
        }

        /// <summary>
        /// メモリ上のコンテンツのモデルを参照する。
        /// </summary>
        public virtual ContentsModel GetContentsModel() {
            return m_projectData.GetContentsModel();
        }

        /// <summary>
        /// メモリ上のディスクモデルを参照する。
        /// </summary>
        public virtual DiscModel GetDiscModel() {
            return m_projectData.GetDiscModel();
        }

        /// <summary>
        /// プロジェクトファイルをロードするまたはコンテンツの追加削除をしているかの識別。
        /// </summary>
        /// <returns>プロジェクトファイルをロードしていた場合は、True それ以外False</returns>
        public virtual bool IsHavingProjectData() {
            return m_projectData.IfContainsData();
        }

        /// <summary>
        /// 変換したファイルを差し替える
        /// </summary>
        /// <returns>Trueは成功</returns>
        public virtual bool ManageConvertedFile(Hashtable fileTable)
        {
            ArrayList deleteList = null;
            ContentsModel dataModel = null;
            Collection<MediaFileProperty> prop = null;
            MediaFileProperty oldProperty = null;
            VideoInfo videoInfo = new VideoInfo();

            using (videoInfo)
            {
                deleteList = new ArrayList();

                dataModel = m_projectData.GetContentsModel();
                prop = new Collection<MediaFileProperty>();
                // Fills prop with the resource tray entries that are matched against fileTable
                // below.
                dataModel.GetResourceTrayData(prop);

                for (int i = 0; i < prop.Count; i++)
                {
                    oldProperty = prop[i];
                    // fileTable maps a pre-conversion path to its converted path. Each tray entry
                    // is compared with every key using case-sensitive ordinal equality, so paths
                    // that differ only in case do not match. Every key must be a string, or the
                    // foreach cast throws InvalidCastException.
                    ICollection keys = fileTable.Keys;
                    foreach (string fileString in keys)
                    {
                        if (fileString == oldProperty.PreConvertedPath)
                        {
                            string convertedPath = (string)fileTable[fileString];
                            // Example: if a key equal to the entry's PreConvertedPath maps to null
                            // or "", the entry goes onto deleteList. If it maps to "b.mp4",
                            // FileFullPath becomes "b.mp4" and the entry's properties are reloaded
                            // from that file.
                            if (string.IsNullOrEmpty(convertedPath))
                            {
                                // 変換後のファイルがないので以後の処理しない。
                                deleteList.Add(oldProperty);
                            }
                            else
                            {
                                oldProperty.FileFullPath = convertedPath;
                                MediaFileManager.GetInstance().GetMediaFileProperty(convertedPath, oldProperty, false);
                            }
                            // An entry can match at most one key, so the key scan stops at the
                            // first hit. Entries that match no key are left unchanged.
                            break;
                        }
                    }
                }
                // 変換後のファイルがないファイルを削除する
                dataModel.DeleteMediaSource(deleteList);

                // Always returns true; a failure inside the loop can only show up as an exception.
                return true;
            }
        }

        /// <summary>
        /// ファイルパスからプロジェクトかCTDかを識別するメソッド
        /// </summary>
        /// <returns>Trueはctdプロジェクトファイルを意味する</returns>
        public virtual bool IfVecFile(string filePath)
        {
            string message = null;
            Exception err = null;
            XmlNode node;

            XmlDocument xmlDoc = null;
            xmlDoc = new XmlDocument();
            // With XmlResolver set to null, the document loads without fetching any external DTD
            // or entity.
            xmlDoc.XmlResolver = null;
            node = null;

            // A null path sets the flag to false and returns false before any load is attempted.
            if (filePath == null)
            {
                m_ifVecFile = false;
                return false;
            }

            try
            {
                xmlDoc.Load(filePath);
            }
            catch (Exception e)
            {
                // Any load failure returns false, including a missing file or malformed XML.
                // m_ifVecFile keeps whatever value it had before.
                err = e;
                message = err.Message;
                return false;
            }

            // 選択したファイルがVECなら
            node = xmlDoc.SelectSingleNode(CLICKTODVDPROJECT);
            // SelectSingleNode with a bare name on the document matches only the root element. The
            // file therefore counts only when its root element is named by one of the two
            // constants; a nested element with that name does not count.
            if (node != null)
            {
                m_ifVecFile = true;
            }
            else
            {
                // アルバムベースHDモードの判定
                node = xmlDoc.SelectSingleNode(CLICKTODVDHDVPROJECT);
                if (node != null)
                {
                    m_ifVecFile = true;
                }
                else
                {
                    m_ifVecFile = false;
                }
            }
            // Example: a file whose root element has the HDV constant's name sets the flag and
            // returns true. A file with any other root element returns false.
            return m_ifVecFile;
        }


        /// <summary>
        /// Dispatcher
        /// </summary>
        public virtual bool SetDispatcher(Dispatcher uiDispatcher)
        {
            // A null dispatcher is rejected with false, and the dispatcher stored earlier is kept.
            if (uiDispatcher != null)
            {
                m_uiDispatcher = uiDispatcher;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Stores the callback as given, including null. Only ReadCtdeProject hands it to its
        /// reader.
        /// </summary>
        public virtual void AttachProgressObj(IReadProjectCallBack progressObj)
        {
            m_ProgressObj = progressObj;
        }
        /// <summary>
        /// Passes the cancel flag to the reader currently held. This only has an effect while a
        /// read is running, or after one of the reads that leave m_Reader set; otherwise nothing
        /// happens.
        /// </summary>
        public virtual void SetReadState(bool isCancel)
        {
            if (m_Reader != null)
            {
                m_Reader.SetReadState(isCancel);
            }
        }

        /// <summary>
        /// Get Imushaモードのプロジェクトファイルで取得したオンラインアルバム
        /// </summary>
        public virtual void GetOnlinePlaylist(ArrayList onlinePlaylistList)
        {
            // Only acts while a reader is still held, which is after ReadCtdeProject or
            // ReadCtdProjectVEC. It fills the caller's list and then drops the reader, so
            // GetVECData cannot be called after it.
            if (m_Reader != null)
            {
                m_Reader.GetOnlinePlaylist(onlinePlaylistList);
                m_Reader = null;
            }
        }

        /// <summary>
        /// リソース処理を行う。
        /// 子クラスでは実装して親のDisposeを呼び出して下さい。
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { 
            // Only the managed path (disposing true) releases the model; with disposing false,
            // nothing happens.
            if (disposing) 
            {
                ReleaseProjectData();
            } 
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed release has already run.
            GC.SuppressFinalize(this);
        }
    }
}
