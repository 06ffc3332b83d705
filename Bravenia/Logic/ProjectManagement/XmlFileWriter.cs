/*
 * Keeps a record of converted media files, writes scene and file-list XML for other tools, and
 * widens access rights on newly created record files. Every method works on the one XmlDocument in
 * m_writerDocument: it loads a file or parses a root string into it, edits that tree, then saves
 * it through an indented XmlTextWriter. Each call therefore replaces whatever an earlier call left
 * in the document, and two calls must not run on the same instance at once. In the record file,
 * each File element under the root carries Source, Path and Date attributes; IsExsitFilePath and
 * GetMidFileFormXml read these, SetMidFileFormXml adds or updates them, and RemoveRecord deletes
 * them. Nothing in this class reads the estimate, preview and burning flags or the disc and
 * contents models, and the base WriteXMLFile returns null.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Xml;
using System.Security.Principal;


namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// XML文件处理类
    /// </summary>
    public class XmlFileWriter : IDisposable
    {
        /// <summary>
        /// XML文档对象
        /// </summary>
        protected XmlDocument m_writerDocument;
        
        /// <summary>
        /// DVD数据信息对象
        /// </summary>
        protected Bravenia.Model.DiscModel m_discModel;

        /// <summary>
        /// 目录等信息对象
        /// </summary>
        protected Bravenia.Model.ContentsModel m_contentsModel;

        /// <summary>
        /// 视频文件列表
        /// </summary>
        protected ArrayList m_videoList;

        /// <summary>
        /// 是否正在计算预计容量
        /// </summary>
        protected bool m_isEstimate;
        
        /// <summary>
        ///  是否正在做预览
        /// </summary>
        protected bool m_isPreview;

        /// <summary>
        /// 是正在刻录
        /// </summary>
        protected bool m_isBurning;

        /// <summary>
        /// BDJ XML最基本的字符串
        /// </summary>
        protected const string BDJ_XML = "<BDJAuthoringDefinition></BDJAuthoringDefinition>";

        /// <summary>
        /// XML节点名称
        /// </summary>
        protected const string XML_NAME = "xml";

        /// <summary>
        /// XML节点文字信息
        /// </summary>
        protected const string XML_TEXT = "version=\"1.0\" encoding=\"shift_jis\"";

        /// <summary>
        /// XML节点文字信息
        /// </summary>
        protected const string XML_UTF = "version=\"1.0\" encoding=\"UTF-8\"";
        /// <summary>
        /// DVDXML最基本的字符串
        /// </summary>
        protected const string DVD_XML = "<AuthoringDefinition></AuthoringDefinition >";
        
        /// <summary>
        /// DVDXML最基本的字符串
        /// </summary>
        protected const string MV_XML = "<BDMVAuthoringDefinition></BDMVAuthoringDefinition>";
        
        /// <summary>
        /// 文件列表XML最基本的字符串
        /// </summary>
        protected const string CONVERT_FILE_LIST = @"<ConvertedFileList></ConvertedFileList>";
        /// <summary>
        /// 动作类型视频列表XML最基本的字符串
        /// </summary>
        protected const string FILE_ROOT = @"<vcmxml></vcmxml>";

        /// <summary>
        /// 文件列表XML最基本的字符串
        /// </summary>
        protected const string FILE_HEAD = @"<vcmxml xmlns=""http://xmlns.vendor.example/vcm"" " +
            @"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
            @"xsi:schemaLocation=""http://xmlns.vendor.example/vcm VcmXmlIF.xsd""></vcmxml>";

        /// <summary>
        /// 动作类型循环播放的Vce文件名称
        /// </summary>
        protected const string VCE_NAME = @"\TempVCE.vce";

        /// <summary>
        /// 顾虑名空间的URI
        /// </summary>
        protected const string NAMESPACE_URI = @"http://xmlns.vendor.example/vcm";
        /// <summary>
        /// 顾虑名空间的前置名
        /// </summary>
        protected const string NAMESPACE_PREFIX = @"bravenia";

        /// <summary>
        /// 转换文件XML中的节点名称
        /// </summary>
        protected const string SOURCE = @"Source";
        /// <summary>
        /// 转换文件XML中的节点名称
        /// </summary>
        protected const string SOURCEDATE = @"Date";
        /// <summary>
        /// 转换文件XML中的节点名称
        /// </summary>
        protected const string MIDFILE = @"Path";
        /// <summary>
        /// 转换文件XML中的节点名称
        /// </summary>
        protected const string FILE = @"File";

        /// <summary>
        /// 名称空间管理器
        /// </summary>
        protected XmlNamespaceManager m_nsmgr;

        /// <summary>
        /// 构造函数
        /// </summary>
        public XmlFileWriter()
        {
            // Every field is cleared, then the single XmlDocument that all later calls load into
            // is created; m_isPreview and m_isBurning keep their default of false.
            m_writerDocument = null;
            m_discModel = null;
            m_contentsModel = null;
            m_videoList = null;
            m_isEstimate = false;
            m_writerDocument = new XmlDocument();
        }

        /// <summary>
        /// A Thread dispose function.
        /// </summary>
        private void Free_Memory()
        {
            // Each held object is disposed only when it implements IDisposable; an object that
            // does not is simply left for the garbage collector.
            if (m_writerDocument != null)
            {
                IDisposable document = m_writerDocument as IDisposable;
                if (document != null)
                {
                    document.Dispose();
                }
            }
            if (m_discModel != null)
            {
                IDisposable disc = m_discModel as IDisposable;
                if (disc != null)
                {
                    disc.Dispose();
                }
            }
            if (m_contentsModel != null)
            {
                IDisposable contents = m_contentsModel as IDisposable;
                if (contents != null)
                {
                    contents.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 设置视频文件列表
        /// </summary>
        /// <param name="videoList"></param>
        public void SetVideoList(ArrayList videoList)
        {
            // The list is kept by reference, so later changes the caller makes to it are visible
            // here.
            this.m_videoList = videoList;
        }

        /// <summary>
        /// 写XML文件
        /// </summary>
        /// <param name="projectData"></param>
        /// <returns></returns>
        virtual public string WriteXMLFile(Bravenia.Model.BraveniaProjectData projectData)
        {
            //临时解决warning，因为基类增加了此参数
            projectData = null; 
            // The virtual base discards its argument and returns null, so a caller holding a plain
            // XmlFileWriter gets no file path back.
            return null;
        }

        /// <summary>
        /// 设置是否正在计算预计容量
        /// </summary>
        /// <param name="flag"></param>
        public void SetEstimattingFlag(bool flag)
        {
            // The estimate, preview and burning setters only store the value; no method of this
            // class reads these flags.
            this.m_isEstimate = flag;
        }
        
        /// <summary>
        /// 设置是否正在预览
        /// </summary>
        /// <param name="flag"></param>
        public void SetPreviewFlag(bool flag)
        {
            this.m_isPreview = flag;
        }

        /// <summary>
        /// 设置正在刻录状态
        /// </summary>
        /// <param name="flag"></param>
        public void SetBurningFlag(bool flag)
        {
            this.m_isBurning = flag;
        }

        /// <summary>
        /// 判断文件是否存在
        /// True when the record at path has an entry for the source file.
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool IsExsitFilePath(string sourceFile, string path)
        {
            // A null path, a missing file or malformed XML all give false instead of an exception.
            if (path == null)
            {
                return false;
            }
            try
            {
                // Loading replaces the shared document, so anything built earlier in it is lost.
                m_writerDocument.Load(path);
            }
            catch (Exception)
            {
                return false; 
            }
            XmlElement root;
            root = null;
            root = m_writerDocument.DocumentElement;
            if (null == root)
            {
                return false;
            }
            XmlNode node = null;
            // The comparison is exact and case-sensitive on Source only, so an entry with the same
            // source but another Date still counts as a match.
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                node = root.ChildNodes[i];
                // Children are read by direct Attributes lookup, so a child without Source is not
                // tolerated here as it is elsewhere.
                if (node.Attributes[SOURCE].Value == sourceFile)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取相应原视频路径的对应媒体文件
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool GetMidFileFormXml(ArrayList fileList, string path)
        {
            // Entries are appended to the caller's list without clearing it first; when false is
            // returned, nothing has been added.
            if (fileList == null || path == null)
            {
                return false;
            }
            try
            {
                m_writerDocument.Load(path);
            }
            catch (Exception)
            {
                return false;                
            }
            XmlElement root = m_writerDocument.DocumentElement;
            if (null == root)
            {
                return false;
            }
            XmlAttribute attribute  = null;
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                MidFileInfo fileInfo = new MidFileInfo();
                // Children with any other name, including comment and whitespace nodes, are
                // skipped by name before their attributes are read.
                if( FILE != root.ChildNodes[i].Name) continue;
                attribute = root.ChildNodes[i].Attributes[SOURCE];
                // A missing attribute leaves that field at its MidFileInfo default, so a File that
                // has only Source is still added.
                if (null != attribute)
                {
                    fileInfo.sourceFile = attribute.Value;
                    attribute = null;
                }
                attribute = root.ChildNodes[i].Attributes[MIDFILE];
                if (null != attribute)
                {
                    fileInfo.midFile = attribute.Value;
                    attribute = null;
                }
                attribute = root.ChildNodes[i].Attributes[SOURCEDATE];
                if (null != attribute)
                {
                    fileInfo.SourceDate = attribute.Value;
                    attribute = null;
                }
                fileList.Add(fileInfo);
            }
            // True also when there are no File children; a freshly created list gives an empty
            // result and true.
            return true;
        }

        /// <summary>
        /// 保存开始时间到xml
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool SetMidFileFormXml(MidFileInfo fileInfo, string path)
        {
            // Adds or updates one record, keyed by the pair of Source and Date, and rewrites the
            // whole file.
            if (null == fileInfo || path == null)
            {
                return false;
            }
            FileInfo pathFile = new FileInfo(path);
            XmlElement root = null;
            XmlAttribute sourceFile = null;
            XmlAttribute dateTime = null;
            // When the record file does not exist, its directory is created, an empty
            // ConvertedFileList root with Version="1.0" is saved, and its access rights are
            // widened; an exception at any of these steps returns false.
            if (!pathFile.Exists)
            {
                XmlTextWriter tw = null;
                try
                {
                    if (!pathFile.Directory.Exists)
                    {
                        Directory.CreateDirectory(pathFile.Directory.FullName);
                    }
                    // CreateRoot parses the root markup into the shared document, discarding its
                    // previous contents.
                    root = CreateRoot(CONVERT_FILE_LIST);
                    SetNodeAttribute(root, "Version", "1.0");
                    tw = new XmlTextWriter(path, null);
                    tw.Formatting = Formatting.Indented;
                    m_writerDocument.Save(tw);
                    tw.Close();
                    // An exception from the rights change, such as a WMI failure, lands in the
                    // catch below and returns false even though the file was already saved.
                    SetFileAccessRights(path);
                }
                catch (Exception)
                {
                    if (tw != null)
                    {
                        tw.Close();
                    }
                    return false;
                }
            }
            try
            {
                // The file is loaded again even when it was just created, so both paths continue
                // from what is on disk.
                m_writerDocument.Load(path);
            }
            catch (Exception)
            {
                return false;   
            }
            root = m_writerDocument.DocumentElement;
            if (null == root)
            {
                return false;
            }
            XmlNode nnode;
            nnode = null;
            sourceFile = null;
            dateTime = null;
            bool needCreatElement;
            needCreatElement = false;
            // Example: with an existing File Source="a.mpg" Date="D1" Path="x", a call with a.mpg,
            // D1 and y sets Path to "y" and stops; the same call with date D2 matches nothing and
            // appends a second File element.
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                nnode = root.ChildNodes[i];
                sourceFile = nnode.Attributes[SOURCE];
                dateTime = nnode.Attributes[SOURCEDATE];
                // Children that lack either Source or Date never match and are passed over.
                if ( null != sourceFile && null != dateTime){
                    if ((sourceFile.Value == fileInfo.sourceFile) && (dateTime.Value == fileInfo.SourceDate))
                    {
                        // needCreatElement becomes true once an existing entry has been updated,
                        // which means no new element is added below.
                        needCreatElement = true;
                        nnode.Attributes[MIDFILE].Value = fileInfo.midFile;
                        break;
                    }
                    sourceFile = null;
                    dateTime = null;
                }
            }
            if (!needCreatElement)
            {
                // A new entry is written with its attributes in the order Source, Path, Date.
                XmlElement fileElement = m_writerDocument.CreateElement(FILE);
                SetNodeAttribute(fileElement, SOURCE, fileInfo.sourceFile);
                SetNodeAttribute(fileElement, MIDFILE, fileInfo.midFile);
                SetNodeAttribute(fileElement, SOURCEDATE, fileInfo.SourceDate);
                root.AppendChild(fileElement);
            }
            XmlTextWriter w;
            try
            {
                // With a null encoding the writer uses UTF-8, and opening it truncates the file; a
                // failure to open is traced and returns false.
                w = new XmlTextWriter(path, null);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }
            w.Formatting = Formatting.Indented;
            try
            {
            	m_writerDocument.Save(w);
            	w.Close();
            }
            catch (Exception)
            {
                w.Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 从Xml中删除新媒体文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool RemoveRecord(string MidFile, string path)
        {
            // Removes every child whose Path equals MidFile, not only the first, then rewrites the
            // file.
            if (MidFile == null || path == null)
            {
                return false;
            }
            try
            {
                m_writerDocument.Load(path);
            }
            catch (Exception)
            {
                return false; 
            }
            XmlNode root;
            root = m_writerDocument.DocumentElement;
            XmlAttribute mid = null;
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                mid = root.ChildNodes[i].Attributes[MIDFILE];
                if ( null != mid)
                {
                    if (mid.Value == MidFile)
                    {
                        root.RemoveChild(root.ChildNodes[i]);
                        // Removing a child shifts the later children one place left, so the index
                        // steps back to revisit the same slot. Example: for [A(x), B(x)], removing
                        // A at 0 moves B to 0, and without the step back B would be skipped.
                        i--;
                    }
                    mid = null;
                }
            }
            // The file is rewritten even when nothing matched; this writer is created outside the
            // try, so a failure to open it reaches the caller.
            XmlTextWriter w = new XmlTextWriter(path, null);
            w.Formatting = Formatting.Indented;
            try
            {
            	m_writerDocument.Save(w);
            	w.Close();
            }
            catch (Exception)
            {
                w.Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 创建XML的头部信息
        /// </summary>
        /// <param name="rootName"></param>
        /// <returns></returns>
        public XmlElement CreateRoot(string rootName)
        {
            // The argument is full markup, not a bare element name, and it replaces the whole
            // shared document; CONVERT_FILE_LIST, for example, yields an empty ConvertedFileList
            // root. Malformed markup throws XmlException.
            XmlElement output = null;
            m_writerDocument.LoadXml(rootName);
            output = m_writerDocument.DocumentElement;
            return output;
        }

        /// <summary>
        /// How the medium is written, as a project file names it: "Format", "Add" or "BlankOnly".
        /// </summary>
        protected static string GetMediaFormat(Bravenia.Model.DISC_STATE discState)
        {
            // Any state other than DS_FORMAT and DS_APPEND maps to "BlankOnly".
            if (discState == Bravenia.Model.DISC_STATE.DS_FORMAT)
            {
                return "Format";
            }
            if (discState == Bravenia.Model.DISC_STATE.DS_APPEND)
            {
                return "Add";
            }
            return "BlankOnly";
        }

        /// <summary>
        /// 设置XML节点
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="attributeName"></param>
        /// <param name="value"></param>
        public void SetNodeAttribute(XmlElement elem, string attributeName, string value)
        {
            // The attribute is created without a namespace and is owned by the shared document, so
            // elem must belong to that same document; SetAttributeNode replaces an attribute of
            // the same name, so calling this again overwrites the value rather than adding a
            // duplicate.
            XmlAttribute attribute = null;
            attribute = m_writerDocument.CreateAttribute(attributeName);
            if (null == attribute)
            {
                return;
            }
            attribute.Value = value;
            elem.SetAttributeNode(attribute);
        }

        /// <summary>
        /// 创建视频XML文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>        
        public bool WriteFileList(string filePath)
        {
            // Replaces the shared document with an empty vcmxml root that has Version="1.1" and an
            // empty type attribute, then saves it.
            XmlTextWriter tw = null;
            if (filePath == null)
            {
                return false;
            }
            m_writerDocument.LoadXml(FILE_ROOT);
            SetNodeAttribute(m_writerDocument.DocumentElement, @"Version", "1.1");
            SetNodeAttribute(m_writerDocument.DocumentElement, @"type", "");
            // The writer is opened outside the try, so an exception while creating the file
            // reaches the caller rather than returning false.
            tw = new XmlTextWriter(filePath, null);
            tw.Formatting = Formatting.Indented;
            try
            {
            	m_writerDocument.Save(tw);
            	tw.Close();
            }
            catch (Exception)
            {
                tw.Close();
                return false;
            }

			return true;
        }

        /// <summary>
        /// 为给定路径，添加所有用户账户的完全控制访问权限
        /// </summary>
        /// <param name="path">给定的完整路径</param>
        public void SetFileAccessRights(string path)
        {
            // Reads the current access rules once, adds to them for each account, and writes them
            // all back in one SetAccessControl call at the end.
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl(AccessControlSections.Access);

			//获得操作系统用户列表
        	SelectQuery query = new SelectQuery("SELECT * FROM Win32_UserAccount"); 
			// The WMI query runs when Get is called; a failure there throws to the caller, and
			// SetMidFileFormXml turns that into false.
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query); 
			ManagementObjectCollection queryCollection = searcher.Get(); 
			foreach(ManagementObject m in queryCollection) 
			{ 
				// Only the trimmed Name value is used, with no domain part, as the identity in the
				// rule.
				string userAccount = m["Name"].ToString().Trim();

				FileSystemAccessRule rule = new FileSystemAccessRule
					(userAccount,
					FileSystemRights.FullControl,
					AccessControlType.Allow);

				// Each account receives an Allow FullControl rule, and any matching Deny
				// FullControl rule is removed from the same set.
				if (dirSecurity != null)
				{
					dirSecurity.AddAccessRule(rule);
					dirSecurity.RemoveAccessRule(new FileSystemAccessRule
							(userAccount,
							FileSystemRights.FullControl,
							AccessControlType.Deny));
				}
				else
				{
					// When no existing rules were read, a new empty set is started, and the next
					// accounts go through the branch above.
					dirSecurity = new DirectorySecurity();
					dirSecurity.AddAccessRule(rule);
				}
			}

			//set in place    
            dirInfo.SetAccessControl(dirSecurity);
        }

        /// <summary>
        /// 创建xml文件
        /// </summary>
        /// <param name="mediaFileProperty"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool WriteMediaFileInfo(Bravenia.Model.MediaFileProperty mediaFileProperty, ref string filePath)
        {
            // Builds a vcmxml document with the namespace and schema location, one sceneList of
            // type movie in frame units, one item holding the source path, and a scene for each
            // chapter; filePath is passed by ref but never changed.
            XmlElement elem;
            Bravenia.Model.Chapter chap = null;
            XmlElement header = null;
            int i;
            XmlTextWriter tw = null;
            if (mediaFileProperty == null || filePath == null)
            {
                return false;
            }
            m_writerDocument.LoadXml(FILE_HEAD);
            // Creating the elements in NAMESPACE_URI puts them in the root's default namespace, so
            // they are saved without a prefix or a repeated xmlns.
            header = m_writerDocument.CreateElement("sceneList", NAMESPACE_URI);
            XmlElement item = m_writerDocument.CreateElement("item", NAMESPACE_URI);
            m_writerDocument.DocumentElement.AppendChild(header);
            SetNodeAttribute(header, "type", "movie");
            SetNodeAttribute(header, "unit", "frame");
            header.AppendChild(item);
            SetNodeAttribute(item, "sourcePath", mediaFileProperty.FileFullPath);
            Collection<Bravenia.Model.Chapter> chapterList;
            chapterList = mediaFileProperty.ChapterList;
            if (chapterList != null)
            {
                // Example: a chapter with StartPosition 0, EndPosition 299 and CutState true is
                // written as scene inPoint="0" outPoint="299" state="1".
                for (i = 0; i < chapterList.Count; i++)
                {
                    chap = chapterList[i];
                    // Null chapters are skipped, and a null ChapterList leaves the item with no
                    // scenes.
                    if (chap != null)
                    {
                        elem = m_writerDocument.CreateElement("scene", NAMESPACE_URI);
                        item.AppendChild(elem);
                        SetNodeAttribute(elem, "inPoint", Convert.ToString(chap.StartPosition));
                        SetNodeAttribute(elem, "outPoint", Convert.ToString(chap.EndPosition));
                        if (chap.CutState)
                        {
                            SetNodeAttribute(elem, "state", "1");
                        }
                        else
                        {
                            SetNodeAttribute(elem, "state", "0");
                        }
                    }
                }
            }
            // As in the other writers, opening the file sits outside the try, so only errors
            // during Save return false.
            tw = new XmlTextWriter(filePath, null);
            tw.Formatting = Formatting.Indented;
            try
            {
            	m_writerDocument.Save(tw);
            	tw.Close();
            }
            catch (Exception)
            {
                tw.Close();
                return false;
            }

            return true;
        }

        #region IDisposable Members

        /// <summary>
        /// 析构
        /// </summary>
        /// <param name="disposing"></param>
        virtual protected void Dispose(bool disposing)
        {
            // Managed fields are freed only when disposing is true; this class declares no
            // finalizer, so the false path does nothing here.
            if (disposing)
            {
                this.Free_Memory();
            }
            // Release unmanaged resources. If disposing is false, only the following code is executed. 
        }
        
        /// <summary>
        /// 析构
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged and managed resources for this instance.
            Dispose(true);

            // We have handled the finalization of this resource and parent class resources,
            // therefore the garbage collector does not need to give attention here.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
