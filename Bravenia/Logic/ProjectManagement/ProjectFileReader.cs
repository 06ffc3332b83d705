/*
 * Base for project file readers. ReadProjectFile loads the XML, registers the namespace prefix
 * used in XPath queries and asks the subclass to accept the format. It then has the subclass parse
 * the disc part and then the contents part, and finally copies the gathered file list to the
 * caller unless reading was cancelled. Subclasses share the loaded document, the namespace
 * manager, the file list, the cancel flag set by SetReadState, and an auto-reset event that a
 * worker thread waits on while the UI dispatcher applies each model change. SetDispatcher must be
 * called before the overload without a playlist, since that overload posts to the UI thread.
 */
using System;
using Bravenia.Model;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Threading;
using System.Windows.Threading;
using Bravenia.Logic.ProjectManagement;

namespace Bravenia.Logic.ProjectManagement
{
    public abstract class ProjectFileReader : IDisposable
    {
        protected delegate void UpdateClearProjectData(BraveniaProjectData projectData);

        protected const string XML_NAMESPACE_URI = "http://xmlns.vendor.example/product/vcm";

        protected const string XML_NAMESPACE_PREFIX = "bravenia";

        /// <summary>
        /// A root path with the prefix, resolvable only through m_nsmgr once ReadProjectFile has
        /// registered the prefix.
        /// </summary>
        protected const string XML_NODE_ROOT = "/" + XML_NAMESPACE_PREFIX + ":vcmxml";

        protected XmlNamespaceManager m_nsmgr = null;

        protected XmlDocument m_xmlDocument = null;

        protected System.Collections.ArrayList m_damagedFileList;

        /// <summary>
        /// Entries gathered while parsing, e.g. the tagFileInfo records of missing cut-list videos;
        /// ReadProjectFile copies them out after a complete, uncancelled read.
        /// </summary>
        protected System.Collections.ArrayList m_fileList = null;

        /// <summary>
        /// DISCタイプ
        /// </summary>
        protected DISC_FORMAT m_discType;

        /// <summary>
        /// プロジェクトファイルパス
        /// </summary>
        protected string m_projectFilePath = string.Empty;

        /// <summary>
        /// Result codes of ReadProjectFile: SUCCESS 0; CANT_OPEN_FILES 3 when loading throws;
        /// CANT_FIND_FILES 4 for a null argument or a missing file;
        /// DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN 5, which does not stop parsing;
        /// PROJECT_ERROR_UNKNOWN 7 for a format that is not accepted.
        /// </summary>
        protected const int CANT_OPEN_FILES = 3;
        protected const int CANT_FIND_FILES = 4;

        protected const int DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN = 5;

        protected const int SUCCESS = 0;

        protected const int PROJECT_ERROR_UNKNOWN = 7;

        protected System.Windows.Threading.Dispatcher m_uiDispatcher = null;
        /// <summary>
        /// Each Set releases one WaitOne and the event then resets itself, so every posted step
        /// must call Set exactly once or the waiting thread stays blocked.
        /// </summary>
        protected EventWaitHandle addTrayContentEvent;

        protected IReadProjectCallBack m_ProgressObj = null;

        /// <summary>
        /// Read by subclasses between steps; ReadProjectFile also skips copying the file list when
        /// it is set.
        /// </summary>
        protected bool m_IsCancel = false;

        public ProjectFileReader()
        {
            m_xmlDocument = new XmlDocument();
            m_xmlDocument.XmlResolver = null;
            m_fileList = new ArrayList();
            m_damagedFileList = new ArrayList();
            // Starts unsignalled, so the first WaitOne blocks until a UI-side step calls Set.
            this.addTrayContentEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        }

        /// <summary>
        /// Closeting
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // managed resource
                if (m_xmlDocument != null)
                {
                    IDisposable xmlDocumentDisposable = m_xmlDocument as IDisposable;
                    if (xmlDocumentDisposable != null)
                        xmlDocumentDisposable.Dispose();
                }

                if (m_fileList != null)
                {
                    IDisposable fileListDisposable = m_fileList as IDisposable;
                    if (fileListDisposable != null)
                        fileListDisposable.Dispose();
                }

                if (m_damagedFileList != null)
                {
                    IDisposable damagedFileListDisposable = m_damagedFileList as IDisposable;
                    if (damagedFileListDisposable != null)
                        damagedFileListDisposable.Dispose();
                }

                // Once the event is closed, a later read that waits on it or sets it throws
                // ObjectDisposedException.
                this.addTrayContentEvent.Close();
            }
        }
        
        /// <summary>
        /// Read the project file
        /// </summary>
        public virtual int ReadProjectFile(BraveniaProjectData projectData, string filePath, ref System.Collections.ArrayList needConvertedFileList, PlaylistData playlist)
        {
            // A null argument is reported as CANT_FIND_FILES, the same code as a file that is not
            // on disk.
            if (projectData == null || filePath == null || playlist == null)
                return CANT_FIND_FILES;

            FileInfo fi = new System.IO.FileInfo(filePath);
            if (!fi.Exists)
                return CANT_FIND_FILES;

            string strException = null;
            try
            {
                m_xmlDocument.Load(filePath);
                // The path is kept only after a successful load, so a failed load leaves the
                // previous path.
                m_projectFilePath = filePath;
            }
            catch (System.Exception ex)
            {
                System.Exception e = ex;
                strException = e.Message;
                return CANT_OPEN_FILES;
            }

            // A new manager per read, bound to the loaded document's name table, so the bravenia
            // prefix resolves in this document's XPath queries.
            m_nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);

            m_nsmgr.AddNamespace(XML_NAMESPACE_PREFIX, XML_NAMESPACE_URI);

            if (!this.JudgeProjectType())
            {
                return PROJECT_ERROR_UNKNOWN;
            }

            int flag = SUCCESS;

            // E.g. a PAL project opened with NTSC set: the disc part returns 5, flag keeps 5, the
            // contents are still parsed, and 5 is returned instead of 0 unless the contents part
            // fails.
            int error = this.ParseDiscModelPart(
                projectData.GetDiscModel());
            if (error != SUCCESS)
            {
                if (error == DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN)
                    flag = error;
                else
                    return error;
            }

            error = this.ParseContentsModelPart(
                projectData.GetContentsModel(), playlist);


            // A contents failure returns at once, so nothing is copied to the caller's list.
            if (error != SUCCESS)
            {
                return error;
            }

            IDisposable nsmgrDisposable = m_nsmgr as IDisposable;
            if (nsmgrDisposable != null)
                nsmgrDisposable.Dispose();
            // After cancellation the caller's list gets none of the gathered entries; the return
            // code is unchanged.
            if (!this.m_IsCancel)
                for (int i = 0; i < m_fileList.Count; i++)
                {
                    needConvertedFileList.Add(m_fileList[i]);
                }
            return flag;
        }

        /// <summary>
        /// Read the project file
        /// </summary>
        public virtual int ReadProjectFile(BraveniaProjectData projectData, string filePath, ref System.Collections.ArrayList needConvertedFileList)
        {
            if (projectData == null || filePath == null)
                return CANT_FIND_FILES;

            FileInfo fi = new System.IO.FileInfo(filePath);
            if (!fi.Exists)
                return CANT_FIND_FILES;

            string strException = null;

            try
            {
                m_xmlDocument.Load(filePath);
                m_projectFilePath = filePath;
            }
            catch (System.Exception ex)
            {
                System.Exception e = ex;
                strException = e.Message;
                return CANT_OPEN_FILES;
            }

            m_nsmgr = new XmlNamespaceManager(m_xmlDocument.NameTable);

            m_nsmgr.AddNamespace(XML_NAMESPACE_PREFIX, XML_NAMESPACE_URI);

            if (!this.JudgeProjectType())
            {
                return PROJECT_ERROR_UNKNOWN;
            }
            // Clearing the current project is posted to the UI thread, and this thread waits for
            // it before parsing. If this ran on the UI thread itself, the wait would block the
            // thread that the queued call needs, so this overload must run on a worker thread.
            m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateClearProjectData(this.ClearProjectData), projectData);
            this.addTrayContentEvent.WaitOne();

            int flag = SUCCESS;

            int error = this.ParseDiscModelPart(
                projectData.GetDiscModel());
            if (error != SUCCESS)
            {
                if (error == DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN)
                    flag = error;
                else
                    return error;
            }

            error = this.ParseContentsModelPart(
                projectData.GetContentsModel());


            if (error != SUCCESS)
            {
                return error;
            }

            IDisposable nsmgrDisposable = m_nsmgr as IDisposable;
            if (nsmgrDisposable != null)
                nsmgrDisposable.Dispose();
            if (!this.m_IsCancel)
                for (int i = 0; i < m_fileList.Count; i++)
                {
                    needConvertedFileList.Add(m_fileList[i]);
                }
            return flag;
        }

        /// <summary>
        /// Set Dispatcher
        /// </summary>
        public bool SetDispatcher(System.Windows.Threading.Dispatcher uiDispatcher)
        {
            // A null dispatcher is refused and the previous one is kept.
            if (uiDispatcher != null)
            {
                m_uiDispatcher = uiDispatcher;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Attach MigrationProgress object
        /// </summary>
        /// <param name="progressObj">progress object</param>
        public virtual void AttachProgressObj(IReadProjectCallBack progressObj)
        {
            m_ProgressObj = progressObj;
        }

        /// <summary>
        /// loding thread
        /// </summary>
        /// <param name="isCancel"></param>
        public virtual void SetReadState(bool isCancel)
        {
            m_IsCancel = isCancel;
        }
        /// <summary>
        /// Does nothing here; the list passed in stays unchanged unless a subclass overrides this.
        /// </summary>
        public virtual void GetOnlinePlaylist(System.Collections.ArrayList onlinePlaylistList)
        {
        }
        /// <summary>
        /// The videos of a cut list, each Cut's Video source once. A video that no longer exists
        /// goes to the file list as CONTENT_NOT_EXIST instead.
        /// </summary>
        protected ArrayList ReadCutListVideos(string cutListPath)
        {
            ArrayList mediaList = new ArrayList();
            // SelectNodes is called without m_nsmgr, so the cut-list paths match only elements
            // that are in no namespace.
            foreach (XmlNode cutNode in m_xmlDocument.SelectNodes(cutListPath))
            {
                // A cut with no Video child gives a null node, which GetAttributeValue turns into
                // string.Empty, so that cut is skipped like one with no source.
                string source = GetAttributeValue(cutNode.SelectSingleNode("Video"), "source");
                // Duplicates are found by string equality on the path, so only the first cut
                // naming a file adds it. E.g. cuts a, b, a, with b missing from disk, give [a],
                // and b is recorded once in m_fileList.
                if (source == string.Empty || mediaList.Contains(source))
                {
                    continue;
                }
                if (!System.IO.File.Exists(source))
                {
                    tagFileInfo info = new tagFileInfo();
                    info.filePath = source;
                    info.fileType = enumFileType.CONTENT_NOT_EXIST;
                    m_fileList.Add(info);
                    continue;
                }
                mediaList.Add(source);
            }
            return mediaList;
        }

        /// <summary>
        /// Get the value of specified property
        /// </summary>
        protected string GetAttributeValue(XmlNode xmlNode, string attrName)
        {
            try
            {
                // A null node or attribute collection throws inside the try and gives
                // string.Empty, so a missing attribute and one set to empty text look the same to
                // callers.
                if (xmlNode.Attributes[attrName] != null)
                {
                    return xmlNode.Attributes[attrName].Value;
                }
            }
            // It doesn't do any processing when there is not a designated attribute
            catch (System.Exception) { }

            return string.Empty;
        }

        /// <summary>
        /// The disc format of a disc definition node's type: "DVDVideo", "HDMV" or "BD-J".
        /// </summary>
        protected DISC_FORMAT GetDiscType(XmlNode discNode)
        {
            // Matching is exact and case-sensitive; a null node, a missing type or any other text
            // gives DISC_UNKNOWN.
            string discType = GetAttributeValue(discNode, "type");
            if (discType == "DVDVideo")
            {
                return DISC_FORMAT.DISC_STANDARD_DVD;
            }
            if (discType == "HDMV")
            {
                return DISC_FORMAT.DISC_STANDARD_HDDVD;
            }
            if (discType == "BD-J")
            {
                return DISC_FORMAT.DISC_STANDARD_BD;
            }
            return DISC_FORMAT.DISC_UNKNOWN;
        }

        /// <summary>
        /// The contents model's disc type of a disc format. AVCHD discs are written as HDMV; an
        /// unknown format is taken as DVD.
        /// </summary>
        protected DiscType GetDiscType(DISC_FORMAT discFormat)
        {
            // Any format not listed here falls to DVD.
            switch (discFormat)
            {
                case DISC_FORMAT.HDMVDVD:
                case DISC_FORMAT.AVCHD:
                    return DiscType.HDMV;
                case DISC_FORMAT.BD:
                    return DiscType.BDJ;
                default:
                    return DiscType.DVD;
            }
        }

        /// <summary>
        /// The date and time as text in the United States' format, e.g. "5/1/2008 10:20:30 AM".
        /// </summary>
        protected string GetUSCultureDateTime(DateTime dateTime)
        {
            // The culture is fixed, so the text does not follow the machine's regional settings.
            return dateTime.ToString(new System.Globalization.CultureInfo("en-US"));
        }

        public abstract System.Collections.ArrayList GetVECData();

        protected abstract int ParseDiscModelPart(DiscModel discModel);

        protected abstract int ParseContentsModelPart(ContentsModel contentsModel, PlaylistData playlist);

        protected abstract int ParseContentsModelPart(ContentsModel contentsModel);

        /// <summary>
        /// The result is marshalled as a one-byte boolean when called across an interop boundary.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        protected abstract bool JudgeProjectType();

        /// <summary>
        /// Must end with Set on the UI thread, because ReadProjectFile waits for it; an override
        /// that skips Set leaves the reading thread blocked.
        /// </summary>
        protected virtual void ClearProjectData(BraveniaProjectData projectData)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                projectData.ClearCurrentProjectData();
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateClearProjectData(this.ClearProjectData), projectData);
            }
        }
    }

}
