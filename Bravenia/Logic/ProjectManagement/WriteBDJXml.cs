/*
 * Turns a project's disc and contents models into an XML description of a Blu-ray disc and saves
 * it to a temporary file, returning that file's path or null. WriteXMLFile(projectData) reloads
 * the shared template document, stores the disc and contents models in fields, then calls one
 * builder per section: disc information, menu, content tray, playlists and online playlists. Each
 * builder creates elements on the same m_writerDocument and returns null when it has nothing to
 * write, so that section is left out. IDs link the sections: ContentDef elements in the tray carry
 * the contentId values that the Content, BackgroundMovie and Audio elements elsewhere name.
 * m_discState, m_isEstimate and the template's change flag decide which optional parts are
 * written.
 */
namespace Bravenia.Logic.ProjectManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;

    using System.Xml;

    using Bravenia.Logic;
    using Bravenia.Model;
    using Bravenia.Utility;
    using Chapter = Bravenia.Model.Chapter;

    public partial class WriteBDJXml : Bravenia.Logic.ProjectManagement.XmlFileWriter
    {

        // Methods
        public WriteBDJXml()
        {
            // A new writer starts with the content ID counter at zero and the background flag
            // cleared; in the shown code only MakeBackgroundMovieListNode sets the flag to true.
            m_contentID = 0;
            m_isBackground = false;
        }

        /// <summary>
        /// Resets only m_contentID; m_isBackground keeps its value. Dispose calls this before the
        /// base class cleans up.
        /// </summary>
        private void Init()
        {
            m_contentID = 0;
        }

        /// <summary>
        /// make new xml according to input project data
        /// </summary>
        /// <returns></returns>
        public string WriteXMLFile()
        {
            string newXmlPath = null;
            XmlElement root = null;
            string tempPath = null;
            XmlElement xEle = null;
            XmlTextWriter xw = null;
            string strerror = null;
            Exception err;

            // Reloading the template into the shared document throws away everything an earlier
            // call built, so each call starts from the same skeleton.
            m_writerDocument.InnerXml = BDJ_XML;

            root = m_writerDocument.DocumentElement;
            // A template without a document element gives null, and no file is written.
            if (root == null)
            {
                return null;
            }

            xEle = null;
            SetNodeAttribute(root, "version", "1.0");
            
            // GetTempPath ends with a directory separator, so the file name can be appended
            // directly. This method always uses the preview file name, so it overwrites the file
            // that the preview mode of the other overload writes.
            tempPath = Path.GetTempPath();
            tempPath = tempPath + "discpreview-temp.xml";
            // The skeleton holds only a DiscInformation element with mediaFormat "Add" and no
            // title or other disc data.
            xEle = m_writerDocument.CreateElement("DiscInformation");
            if(xEle == null)
                return null;
            SetNodeAttribute(xEle, "mediaFormat", "Add");
            root.AppendChild(xEle);
            xEle = null;
                        
            // With a null encoding XmlTextWriter writes UTF-8. The declaration is written by hand
            // from XML_NAME and XML_UTF before the document is saved into the writer.
            xw = new XmlTextWriter(tempPath, null);
            xw.WriteProcessingInstruction(Bravenia.Logic.ProjectManagement.XmlFileWriter.XML_NAME, Bravenia.Logic.ProjectManagement.XmlFileWriter.XML_UTF);
            xw.Formatting = System.Xml.Formatting.Indented;
            // If saving throws, the writer is closed and null is returned. The exception message
            // is kept only in a local variable, so callers get the same null for a bad template
            // and for a failed write.
            try
            {
                m_writerDocument.Save(xw);
                xw.Close();
            }
            catch (Exception err1)
            {
                err = err1;

                strerror = err.Message;
                xw.Close();
                
                return null;
            }
            
            // On success the caller gets the full path of the temporary file, which it must read
            // before the next call overwrites it.
            newXmlPath = tempPath;

            return newXmlPath;
        }

        /// <summary>
        /// 将输入工程进行xml序列化
        /// </summary>
        /// <param name="projectData">输入的工程数据</param>
        /// <returns>写出的XML文件路径，失败时为null</returns>
        public override string WriteXMLFile(BraveniaProjectData projectData)
        {
            XmlElement root = null;
            XmlElement node = null;
            string tempPath = null;
            XmlTextWriter xw = null;
            Collection<PlaylistData> myplaylistData;
            Collection<PlaylistData> myOnlinePlaylistData;
            Collection<MediaFileProperty> myTrayData = null;

            myOnlinePlaylistData = null;
            myTrayData = null;

            myplaylistData = null;
            string strerror = null;
            Exception err;

            // A null project returns null before the shared document is touched, so its previous
            // contents stay as they were.
            if (projectData == null)
            {
                return null;
            }

            // As in the parameterless overload, this discards any earlier document so sections
            // from a previous project never leak into this one.
            m_writerDocument.InnerXml = BDJ_XML;

            root = m_writerDocument.DocumentElement;
            if (root == null)
            {
                return null;
            }

            node = null;
            SetNodeAttribute(root, "version", "1.0");
            string xmlPath = System.IO.Path.GetTempPath();
            // The flags are checked in a fixed priority: estimate before preview, preview before
            // burning. For example, with both m_isEstimate and m_isPreview set, the file is
            // estimate-temp.xml.
            if (m_isEstimate)
            {
                xmlPath = xmlPath + "estimate-temp.xml";
            }
            else if (m_isPreview)
            {
                xmlPath = xmlPath + "discpreview-temp.xml";
            }
            else if (m_isBurning)
            {
                xmlPath = xmlPath + "burning-temp.xml";
            }
            // These fields must be set before any builder runs. MakeContentTrayNode,
            // MakeMenuInformationNode and MakeSlideShowInformationNode read m_discModel and
            // m_contentsModel instead of taking them as parameters.
            m_discModel = projectData.GetDiscModel();
            m_contentsModel = projectData.GetContentsModel();
            myTrayData = new Collection<MediaFileProperty>();
            myplaylistData = new Collection<PlaylistData>();
            myOnlinePlaylistData = new Collection<PlaylistData>();
            // The contents model fills the new tray and playlist collections. The online playlists
            // come back as a collection of their own, which replaces the empty one created above.
            m_contentsModel.GetResourceTrayData(myTrayData);
            m_contentsModel.GetPlaylistData(myplaylistData);

            myOnlinePlaylistData = m_contentsModel.GetUIBindingData(FileType.OnlineList);

            #region 创建Table Of Content
            // Sections are appended in a fixed order: DiscInformation, MenuInformation,
            // ContentTray, PlayListData, OnlinePlayListData. A builder that returns null leaves
            // its section out; for example, an empty tray gives a document without ContentTray.
            node = MakeDiscInformationNode(m_discModel);

            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }

            node = MakeMenuInformationNode(m_discModel);

            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }
            #endregion

            #region Content Tray
            node = MakeContentTrayNode(myTrayData);
            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }

            #endregion

            #region Play Lists

            node = MakePlayListDataNode(myplaylistData);
            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }

            node = MakeOnlinePlayListDataNode(myOnlinePlaylistData);
            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }
            #endregion

            // The output is written as in the parameterless overload: UTF-8, a hand-written
            // declaration, then the document with indentation.
            xw = new XmlTextWriter(xmlPath, null);
            xw.WriteProcessingInstruction(Bravenia.Logic.ProjectManagement.XmlFileWriter.XML_NAME, Bravenia.Logic.ProjectManagement.XmlFileWriter.XML_UTF);
            xw.Formatting = System.Xml.Formatting.Indented;

            // A failed save closes the writer and returns null instead of the path, so callers
            // must check for null.
            try
            {
                m_writerDocument.Save(xw);
                xw.Close();
            }
            catch (Exception err1)
            {
                err = err1;

                strerror = err.Message;
                xw.Close();

                return null;
            }
            tempPath = xmlPath;
            return tempPath;
        }

        /// <summary>
        /// 创建贴纸信息Node
        /// </summary>
        /// <param name="trayData">贴纸数据</param>
        /// <returns>返回创建的贴纸node</returns>
        public virtual XmlElement MakeContentTrayNode(Collection<MediaFileProperty> trayData)
        {
            XmlElement root = null;
            XmlElement node = null;
            int i;

            // A null or empty tray returns null, so the whole ContentTray is left out, including
            // the opening-movie and slide-show audio ContentDefs built below.
            if (trayData == null)
            {
                return null;
            }

            if (trayData.Count == 0)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("ContentTray");
            if (root == null)
            {
                return null;
            }
            node = null;

            #region 创建occ贴纸
            // This reads from m_discModel, not from a parameter, so WriteXMLFile(projectData) must
            // have set it first.
            SlideShowInfo slideshowInfo = m_discModel.GetSlideShow();

            OpenningMovieInfo moveInfo = m_discModel.GetOpenningMovie();
            ArrayList openingmovieList = null;

            //movie文件夹中的视频信息
            if (m_discState != DISC_STATE.OPENOPT && m_discModel.GetDiscTemplate().GetCanChangeFlag() && moveInfo != null)
            {
                // Opening movies are numbered from 0 by their index. MakeBackgroundMovieListNode
                // numbers its BackgroundMovie nodes the same way under the same conditions (state
                // not OPENOPT, template changeable), so contentId 0 names the first movie in both
                // places.
                openingmovieList = moveInfo.GetOpenningMovieAndProperty();
                for (int k = 0; k < openingmovieList.Count; k++)
                {
                    node = MakeMovieContentDefNode((MediaFileProperty)openingmovieList[k], (uint)k);
                    if (node != null)
                    {
                        root.AppendChild(node);
                        node = null;
                    }
                }
            }

            //文件夹、媒体库中的其它贴纸
            for (i = 0; i < trayData.Count; i++)
            {
                // A tray file that appears in no playlist (no playlist icons) gets no ContentDef.
                if (trayData[i].PlayListIcons.Count == 0)
                    continue;

                // A video shown as its chapters has a ContentDef per cut run, as the exporter
                // writes it, with the IDs that its playlists' Content name.
                if (trayData[i].State == FileState.Normal && trayData[i].ChapterList.Count > 0)
                {
                    // A fresh list is used for each file, so runs from one video never carry over
                    // into the next. The foreach casts each element to ExporterVideoData.
                    ArrayList runs = new ArrayList();
                    new ProjectConverter().AddDataToVideoList(runs, trayData[i], string.Empty, string.Empty);
                    foreach (ExporterVideoData run in runs)
                    {
                        node = MakeContentDefNode(run);
                        if (node != null)
                        {
                            root.AppendChild(node);
                        }
                    }
                    node = null;
                    continue;
                }

                // Files without chapters, and files not in the Normal state, get a single
                // ContentDef whose contentId is the file's own ID, which matches what
                // MakeContentNode writes in playlists.
                node = MakeContentDefNode(trayData[i]);
                if (node != null)
                {
                    root.AppendChild(node);
                    node = null;
                }
            }
            #endregion

            #region 创建背景音频贴纸
            // The flag is set when any tray file is a video. The loop reads the whole tray, so
            // videos skipped above for having no playlist icons still count.
            bool hasAudio = false;
            for (int j = 0; j < trayData.Count; j++)
            {
                if (trayData[j].Type == FileType.Video)
                {
                    hasAudio = true;
                    break;
                }
            }

            // Slide-show audio ContentDefs are written only when the state is not OPENOPT, a slide
            // show exists, and the tray holds a video or there is at least one online playlist.
            // These are the same three conditions under which MakeMenuInformationNode writes
            // SlideShowInformation.
            if (m_discState != DISC_STATE.OPENOPT)
            {
                //创建sound效果贴纸
                Collection<PlaylistData> myUIbindingData = new Collection<PlaylistData>();
                myUIbindingData = m_contentsModel.GetUIBindingData(FileType.OnlineList);

                if (slideshowInfo != null)
                {
                    if (hasAudio || myUIbindingData.Count > 0)
                    {
                        ArrayList slidAudioList = slideshowInfo.GetAudioFileAndProperty();
                        var contentId = AUDIO_START_ID; //媒体库(audio贴纸)contentId 从11开始
                        for (int k = 0; k < slidAudioList.Count; k++)
                        {
                            // IDs come from the position in the list, so an entry that yields no
                            // node still uses up its number. For example, entries [a, null, c]
                            // give ContentDefs with IDs 11 and 13.
                            node = MakeAudioContentDefNode((MediaFileProperty)slidAudioList[k], (uint)contentId + (uint)k);
                            if (node != null)
                            {
                                root.AppendChild(node);
                                node = null;
                            }
                        }
                    }
                }
            }
            #endregion

            return root;
        }

        /// <summary>
        /// 创建播放列表
        /// </summary>
        /// <param name="playlistData">播放列表数据</param>
        /// <returns>返回创建的播放列表node</returns>
        public virtual XmlElement MakePlayListDataNode(Collection<PlaylistData> playlistData)
        {
            int i = 0;
            XmlElement root = null;
            XmlElement node = null;
            ObservableCollection<MediaFileProperty> mediafilesList = null;

            // A null or empty collection returns null, and WriteXMLFile leaves out the
            // PlayListData section.
            if (playlistData == null)
            {
                return null;
            }

            if (playlistData.Count == 0)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("PlayListData");
            if (root == null)
            {
                return null;
            }
            node = null;
            mediafilesList = null;
            // Only entries of type List that contain at least one file become PlayList elements;
            // other types are skipped. If none qualify, an empty PlayListData element is still
            // returned and appended.
            for (i = 0; i < playlistData.Count; i++)
            {                
                if (playlistData[i].Type == FileType.List)
                {
                    mediafilesList = playlistData[i].ContentsData;

                    if (mediafilesList.Count == 0)
                    {
                        continue;
                    }

                    node = MakePlayListNode(playlistData[i]);
                    if (node != null)
                    {
                        root.AppendChild(node);
                        node = null;
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// 背景为用户自行设置
        /// </summary>
        /// <param name="IsBackground"></param>
        public virtual void MakeIsBackground(bool IsBackground)
        {
            // Stores the flag given by the caller. MakeBackgroundMovieListNode passes true each
            // time it appends a BackgroundMovie.
            m_isBackground = IsBackground;
        }


        /// <summary>
        /// 创建视频列表
        /// </summary>
        /// <param name="onlinePlaylistData">视频列表数据</param>
        /// <returns>返回创建的视频列表node</returns>
        public XmlElement MakeOnlinePlayListDataNode(Collection<PlaylistData> onlinePlaylistData)
        {
            int i = 0;
            XmlElement root = null;
            XmlElement node = null;

            if (onlinePlaylistData == null)
            {
                return null;
            }

            if (onlinePlaylistData.Count == 0)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("OnlinePlayListData");
            if (root == null)
            {
                return null;
            }
            node = null;
            // Entries whose IsAddModel is true are skipped. If every entry is skipped, an empty
            // OnlinePlayListData element is still returned, unlike the null returned for an empty
            // input.
            for (i = 0; i < onlinePlaylistData.Count; i++)
            {
                if (onlinePlaylistData[i].IsAddModel != true)
                {
                    node = MakeOnlinePlayListNode(onlinePlaylistData[i]);
                    if (node != null)
                    {
                        root.AppendChild(node);
                        node = null;
                    }
                }
            }

            return root;
        }

        /// <summary>
        /// 创建菜单信息的node
        /// </summary>
        /// <param name="discModel"></param>
        /// <returns></returns>
        public XmlElement MakeMenuInformationNode(DiscModel discModel)
        {
            XmlElement root = null;
            XmlElement node = null;
            int i;
            OpenningMovieInfo openningMovieInfo = null;
            SlideShowInfo slideShow = null;
            Collection<MediaFileProperty> mediaList = null;
            DiscTemplate myDiscTemplate = null;

            if (discModel == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("MenuInformation");
            if (root == null)
            {
                return null;
            }
            node = null;

            //theme ID
            myDiscTemplate = discModel.GetDiscTemplate();
            if (myDiscTemplate != null)
            {
                // The template ID is wrapped in braces; for example, an ID of ab12 is written as
                // "{ab12}". Without a template the themeId attribute is left out.
                SetNodeAttribute(root, "themeId", "{" + myDiscTemplate.GetTemplateID() + "}");
            }

            //开机动画
            openningMovieInfo = discModel.GetOpenningMovie();
            //幻灯片music
            slideShow = discModel.GetSlideShow();

            if (openningMovieInfo != null)  // has openning movies
            {
                // The template's change flag decides whether BackgroundMovieList asks for
                // automatic creation or lists the user's movies.
                node = MakeBackgroundMovieListNode(openningMovieInfo, discModel.GetDiscTemplate().GetCanChangeFlag());
                if (node != null)
                {
                    root.AppendChild(node);
                    node = null;
                }
            }

            if (slideShow != null)
            {
                //是否有视频
                bool hasVideoFlag = false;

                // Video detection re-reads the tray from m_contentsModel, so it sees every tray
                // file, including those skipped from the ContentTray for having no playlist icons.
                mediaList = new Collection<MediaFileProperty>();
                m_contentsModel.GetResourceTrayData(mediaList);
                for (i = 0; i < mediaList.Count; i++)
                {
                    if (mediaList[i].Type == FileType.Video)
                    {
                        hasVideoFlag = true;
                        break;
                    }
                }

                Collection<PlaylistData> myUIbindingData = new Collection<PlaylistData>();
                myUIbindingData = m_contentsModel.GetUIBindingData(FileType.OnlineList);

                // This gate matches the one in MakeContentTrayNode, so SlideShowInformation is
                // written only when the audio ContentDefs it refers to are also written.
                if (hasVideoFlag || myUIbindingData.Count != 0) 
                {
                    if (m_discState != DISC_STATE.OPENOPT)
                    {
                        node = MakeSlideShowInformationNode(slideShow);
                        if (node != null)
                        {
                            root.AppendChild(node);
                            node = null;
                        }
                    }
                }    
            }

            return root;
        }

        /// <summary>
        /// 创建开机动画node
        /// </summary>
        /// <param name="openningMovie">开机动画数据</param>
        /// <param name="ifCanChange">是否可以改变：可以改变一定选择资源库</param>
        /// <returns>返回创建的开机动画node</returns>
        public XmlElement MakeBackgroundMovieListNode(OpenningMovieInfo openningMovie, bool ifCanChange)
        {
            XmlElement root = null;
            XmlElement node = null;

            ArrayList movieArr = null;
            int i;

            if (openningMovie == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("BackgroundMovieList");
            if (root == null)
            {
                return null;
            }
            node = null;

            // There are three outcomes. OPENOPT gives "No" with no children. A template that
            // cannot change gives "Yes" with no children. A changeable template gives "No" with
            // one BackgroundMovie per opening movie.
            if (m_discState == DISC_STATE.OPENOPT)
            {
                SetNodeAttribute(root, "useAutoCreation", "No");
            }
            else
            {
                if (!ifCanChange)//(not canChange)
                {
                    SetNodeAttribute(root, "useAutoCreation", "Yes");
                }
                else
                {
                    SetNodeAttribute(root, "useAutoCreation", "No");

                    movieArr = openningMovie.GetOpenningMovie();
                    if (movieArr != null)
                    {
                        for (i = 0; i < movieArr.Count; i++)
                        {
                            // Each movie's contentId is its index i, which matches the ContentDefs
                            // that MakeContentTrayNode numbers by k under the same conditions.
                            node = MakeBackgroundMovieNode(i);      // movie
                            if (node != null)
                            {
                                root.AppendChild(node);
                                node = null;

                                // Each appended movie marks the background as set by the user; the
                                // flag is not cleared here when no movie is appended.
                                MakeIsBackground(true);
                            }
                        }
                    }
                }
            }

            return root;
        }

        #region 幻灯片信息

        public XmlElement MakeSlideShowInformationNode(SlideShowInfo slideShow)
        {
            XmlElement root = null;
            XmlElement node = null;
            int i;
            ArrayList musicList = null;
            uint contentId;
            MusicInfo musicInfo = null;
            Collection<MediaFileProperty> _mediaList = null;

            root = m_writerDocument.CreateElement("SlideShowInformation");
            if (root == null)
            {
                return null;
            }
            node = null;

            // The picture span is multiplied by 1000, so a span of 5 is written as "5000".
            // useDefaultBgm is always "Yes"; useShuffle follows the slide show's shuffle state.
            SetNodeAttribute(root, "playTime", Convert.ToString(slideShow.GetShowPictureSpan() * 1000));
            SetNodeAttribute(root, "useDefaultBgm", "Yes");
            if (slideShow.GetShufState())
                SetNodeAttribute(root, "useShuffle", "Yes");
            else
                SetNodeAttribute(root, "useShuffle", "No");
            // The music comes from GetAudioFile, a different list from the GetAudioFileAndProperty
            // list that MakeContentTrayNode numbers.
            musicList = slideShow.GetAudioFile();

            _mediaList = new Collection<MediaFileProperty>();

            m_contentsModel.GetResourceTrayData(_mediaList);

            if (musicList != null)
            {
                // The counter starts at AUDIO_START_ID and moves on only when a node is appended,
                // so null entries leave no gap. For example, [a, null, c] gives IDs 11 and 12,
                // whereas the tray numbering by position gives 11 and 13.
                contentId = AUDIO_START_ID;
                for (i = 0; i < musicList.Count; i++)
                {
                    musicInfo = (MusicInfo)musicList[i];
                    if (musicInfo == null)
                    {
                        continue;
                    }

                    node = MakeAudioNode(contentId, musicInfo.MusicTitle);  // audio
                    if (node != null)
                    {
                        root.AppendChild(node);
                        contentId++;
                        node = null;
                    }
                }
            }

            return root;
        }

        #endregion

        #region 开机动画

        public XmlElement MakeBackgroundMovieNode(int ID)
        {
            XmlElement root = null;
            root = m_writerDocument.CreateElement("BackgroundMovie");
            if (root == null)
            {
                return null;
            }

            // contentId is the movie's index in the opening movie list, and the in point is always
            // frame 0.
            SetNodeAttribute(root, "contentId", Convert.ToString(ID));
            SetNodeAttribute(root, "inPointFrame", "0");//  root is equal to the BackgroundMovie
            return root;
        }

        /// <summary>
        /// 创建视频hint 片段的node
        /// </summary>
        /// <param name="mediaFileProperty">视频hint数据</param>
        /// <param name="ContentID">对应于模版中的视频片段标识符</param>
        /// <returns>返回创建的视频hint node</returns>
public XmlElement MakeMovieContentDefNode(MediaFileProperty mediaFileProperty, uint ContentID)
        {
            XmlElement root = null;
            XmlElement node = null;

            if (mediaFileProperty == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("ContentDef");
            if (root == null)
            {
                return null;
            }
            node = null;

            // The result differs from MakeAudioContentDefNode only in its type attribute. The
            // caller supplies the contentId; the in point and the source path come from the file.
            SetNodeAttribute(root, "type", "Movie");
            SetNodeAttribute(root, "usageType", "Background");
            SetNodeAttribute(root, "contentId", Convert.ToString(ContentID));
            SetNodeAttribute(root, "inPointFrame", Convert.ToString(mediaFileProperty.InPointFrame));

            node = MakeSourceNode(mediaFileProperty.FileFullPath);  // source
            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }

            // The estimate node is added only when m_isEstimate is set, which is also the case
            // that names the output estimate-temp.xml.
            if (m_isEstimate)
            {
                node = MakeEstimationInfoNode(mediaFileProperty);       // EstimationInformation
                if (node != null)
                {
                    root.AppendChild(node);
                    node = null;
                }
            }

            return root;
        }
        #endregion

        #region 创建音频hint 片段的node

        /// <summary>
        /// 创建音频hint 片段的node
        /// </summary>
        /// <param name="mediaFileProperty">音频hint数据</param>
        /// <param name="ContentID">对应于模版中的音频片段标识符</param>
        /// <returns>返回创建的音频hint node</returns>
public XmlElement MakeAudioContentDefNode(MediaFileProperty mediaFileProperty, uint ContentID)
        {
            XmlElement root = null;
            XmlElement node = null;

            if (mediaFileProperty == null)
            {
                return null;
            }
            root = m_writerDocument.CreateElement("ContentDef");
            if (root == null)
            {
                return null;
            }
            node = null;

            // This builds the same ContentDef shape as MakeMovieContentDefNode, but with type
            // "Audio"; callers give IDs starting at AUDIO_START_ID.
            SetNodeAttribute(root, "type", "Audio");
            SetNodeAttribute(root, "usageType", "Background");
            SetNodeAttribute(root, "contentId", Convert.ToString(ContentID));
            SetNodeAttribute(root, "inPointFrame", Convert.ToString(mediaFileProperty.InPointFrame));

            node = MakeSourceNode(mediaFileProperty.FileFullPath);
            if (node != null)
            {
                root.AppendChild(node);
                node = null;
            }

            if (m_isEstimate)
            {
                node = MakeEstimationInfoNode(mediaFileProperty);       // EstimationInformation
                if (node != null)
                {
                    root.AppendChild(node);
                    node = null;
                }
            }

            return root;
        }
        #endregion

        #region 创建快照位置节点

        public XmlElement MakeGPSNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement root = null;
            string snaplong = null;
            string snaplat = null;

            if (mediaFileProperty == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("GPS");
            if (root == null)
            {
                return null;
            }
            // Replacing commas with dots keeps a dot as the decimal separator when the current
            // culture would write a comma; for example, "139,75" becomes "139.75".
            snaplong = mediaFileProperty.Longitude.ToString().Replace(",", ".");
            snaplat = mediaFileProperty.Latitude.ToString().Replace(",", ".");

            SetNodeAttribute(root, "longitude", snaplong);        // GPS
            SetNodeAttribute(root, "latitude", snaplat);

            return root;
        }

        #endregion

        #region 创建章节列表
        public XmlElement MakeChapterListNode(Collection<Chapter> chapterList, int inPointFrame)
        {
            XmlElement root = null;
            XmlElement node = null;
            int i;

            // A null chapter list returns null. An empty list gives an empty ChapterList, although
            // both shown callers pass only lists with at least one chapter.
            if (chapterList == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("ChapterList");
            if (root == null)
            {
                return null;
            }
            node = null;

            // Every chapter gets the same in point, so all of them are written relative to where
            // the content starts.
            for (i = 0; i < chapterList.Count; i++)
            {
                node = MakeChapterNode(chapterList[i], inPointFrame);       // chapter
                if (node != null)
                {
                    root.AppendChild(node);
                    node = null;
                }
            }

            return root;
        }

        #endregion

        #region 创建估算时间信息的node

        public XmlElement MakeEstimationInfoNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement root = null;

            // Callers append this node only when m_isEstimate is set.
            root = m_writerDocument.CreateElement("EstimateInformation");
            if (root == null)
            {
                return null;
            }

            // The duration is OriDuration, taken as it stands; the bitrate below is the fixed
            // value "12" for every file.
            SetNodeAttribute(root, "durationMilliSec", Convert.ToString(mediaFileProperty.OriDuration));      //video转换后的挑选出来的hint的时间信息，以元数据传进来
            // set default 
            SetNodeAttribute(root, "bitrate", "12");
            return root;
        }

        #endregion

        #region 创建章节的node

        public XmlElement MakeChapterNode(Chapter chapter, int inPointFrame)
        {
            XmlElement root = null;

            if (chapter == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("Chapter");
            if (root == null)
            {
                return null;
            }

            // The start is made relative to the content's in point; for example, StartPosition 300
            // with in point 100 is written as "200".
            SetNodeAttribute(root, "startFrame", Convert.ToString(chapter.StartPosition - inPointFrame));//媒体库内的播放也是相对自身的开始帧，从0开始
            string chapterid = chapter.ID.ToString();
            // matchingId is the chapter's own ID, written as text.
            SetNodeAttribute(root, "matchingId", Convert.ToString(chapterid));

            long temNum = 0;
            // A thumbnail at or after the chapter start is written as an offset from that start
            // (thumbnail 450, start 300 gives "150"). One before the start is written as its
            // absolute frame number.
            if (chapter.ThumbnailFrameNum >= chapter.StartPosition)
            {
                temNum = chapter.ThumbnailFrameNum - chapter.StartPosition;
                long screenshot_positionWidth = temNum;

                SetNodeAttribute(root, "thumbnailFrame", Convert.ToString(screenshot_positionWidth.ToString()));
            }
            else
            {
                long screenshot_position = chapter.ThumbnailFrameNum;

                SetNodeAttribute(root, "thumbnailFrame", Convert.ToString(screenshot_position.ToString()));
            }

            return root;
        }

        #endregion

        #region 创建播放列表节点

        public XmlElement MakePlayListNode(PlaylistData playlistData)
        {
            XmlElement root = null;
            int i;
            int j;

            ObservableCollection<MediaFileProperty> mediafilesList = null;
            XmlElement node = null;
            XmlElement childNodeContent = null;
            bool firstCutContent = false;


            Chapter chapter;
            MediaFileProperty mediaFile = null;
            if (playlistData == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("PlayList");
            if (root == null)
            {
                return null;
            }
            node = null;

            mediafilesList = playlistData.ContentsData;
            // matchingId and title come from the playlist's own ID and name.
            SetNodeAttribute(root, "matchingId", playlistData.PlaylistID.ToString());
            SetNodeAttribute(root, "title", playlistData.Name);
            mediaFile = null;
            for (i = 0; i < mediafilesList.Count; i++)
            {
                mediaFile = mediafilesList[i];

                // Files in the Normal state are written by file or by chapter below; files in any
                // other state become a single Content with the file's ID.
                if (mediaFile.State == FileState.Normal)
                {
                    childNodeContent = null;
                    chapter = null;
                    firstCutContent = false;
                    if (mediaFile.ChapterList.Count == 0)          // 整个视频软文件 
                    {
                        node = MakeContentNode(mediafilesList[i]);
                        if (node != null)
                        {
                            root.AppendChild(node);
                            node = null;
                        }
                    }
                    else        // 视频被切分了               
                    {
                        // Only cut chapters are written, grouped into runs of consecutive cut
                        // chapters. The first cut chapter of a run adds a Content with that
                        // chapter's ID; later ones in the run try to extend it. For example,
                        // chapters [cut A, cut B, uncut C, cut D] give Content elements for A and
                        // D.
                        for (j = 0; j < mediaFile.ChapterList.Count; j++)
                        {
                            chapter = mediafilesList[i].ChapterList[j];

                            if (!chapter.CutState)		// 不是剪切之后的图片保存状态
                            {
                                firstCutContent = false;	// if after cut, there are filters which has not been cut and append to the tail, should new a content element in playlist rather than set outpointframe of last content element
                                continue;
                            }

                            childNodeContent = m_writerDocument.CreateElement("Content");
                            if (childNodeContent == null)
                            {
                                return null;
                            }

                            // 如果此content为该playlist所执行的第一次剪切后的结果，存uuid，其余存outpoint值
                            if (firstCutContent)  // 如果不是第一个剪切之后的content 放入playlist是将前一个content的outpointframe值，以便与主menu视频相吻合
                                //  若为第一个剪切之后的content放入playlist的时候则存储chapter的ID，因此需要设置主菜单中的outpointframe值
                            {
                                // The last Content is extended to the chapter's EndPosition only
                                // if it already has an outPointFrame attribute. Otherwise this
                                // chapter adds nothing, and the element created above is dropped.
                                if (root.LastChild.Attributes["outPointFrame"] != null)
                                {
                                    root.LastChild.Attributes["outPointFrame"].Value = Convert.ToString(chapter.EndPosition);
                                }
                            }
                            else
                            {
                                // The first cut chapter of a run is named by its chapter ID, which
                                // must match a ContentDef contentId in the tray.
                                SetNodeAttribute(childNodeContent, "contentId", Convert.ToString(chapter.ID));

                                root.AppendChild(childNodeContent);
                                childNodeContent = null;
                            }
                            firstCutContent = true;
                        }
                    }
                }
                else
                {
                    // Files not in the Normal state are listed by their file ID, even if they have
                    // chapters.
                    node = MakeContentNode(mediafilesList[i]);
                    if (node != null)
                    {
                        root.AppendChild(node);
                        node = null;
                    }
                }
            }
            return root;
        }

        #endregion

        #region 创建视频列表节点

        public XmlElement MakeOnlinePlayListNode(PlaylistData onlinePlaylistData)
        {
            XmlElement root = null;

            if (onlinePlaylistData == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("OnlinePlayList");
            if (root == null)
            {
                return null;
            }

            // serviceId, id (the album ID), matchingId (the playlist ID) and title come straight
            // from the online playlist entry.
            SetNodeAttribute(root, "serviceId", Convert.ToString(onlinePlaylistData.ServiceID));
            SetNodeAttribute(root, "id", onlinePlaylistData.AlbumID);
            SetNodeAttribute(root, "matchingId", onlinePlaylistData.PlaylistID.ToString());
            SetNodeAttribute(root, "title", onlinePlaylistData.Name);

            return root;
        }

        #endregion

        #region 创建资源节点: ContentNode

        public XmlElement MakeContentNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement root = null;
            if (mediaFileProperty == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("Content");
            if (root == null)
            {
                return null;
            }

            // contentId is the file's ID, the same value MakeContentDefNode(MediaFileProperty)
            // writes for the file in the tray.
            SetNodeAttribute(root, "contentId", Convert.ToString(mediaFileProperty.ID));

            return root;
        }

        #endregion

        #region 创建音频节点

        public XmlElement MakeAudioNode(uint contentID, string title)
        {
            XmlElement root = null;

            root = m_writerDocument.CreateElement("Audio");
            if (root == null)
            {
                return null;
            }

            // The in point is always frame 0, and the title attribute is left out when the title
            // is null.
            SetNodeAttribute(root, "contentId", Convert.ToString(contentID));
            SetNodeAttribute(root, "inPointFrame", "0");
            if (title != null)
            {
                SetNodeAttribute(root, "title", title);
            }

            return root;
        }

        #endregion

        #region 创建Source的节点

        public XmlElement MakeSourceNode(string filePath)
        {
            XmlElement root = null;
            // The element name comes from the SOURCE constant; the path is written as given.
            root = m_writerDocument.CreateElement(SOURCE);
            if (root == null)
            {
                return null;
            }

            SetNodeAttribute(root, "filePath", filePath);

            return root;
        }

        #endregion

        #region 创建光盘信息的node

        /// <summary>
        /// DiscInformation: the disc title, how the medium is written and whether the bit rate is
        /// fitted to the disc.
        /// </summary>
        public XmlElement MakeDiscInformationNode(DiscModel discModel)
        {
            XmlElement root = null;

            if (discModel == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("DiscInformation");
            if (root == null)
            {
                return null;
            }

            SetNodeAttribute(root, "title", discModel.GetDiscTitle());
            // mediaFormat is derived from the disc state through GetMediaFormat, whereas the
            // parameterless WriteXMLFile writes the fixed value "Add".
            SetNodeAttribute(root, "mediaFormat", GetMediaFormat(discModel.GetDiscState()));
            SetNodeAttribute(root, "adjustBitrate", discModel.GetAdjustBitrate().ToString());

            return root;
        }

        #endregion

        #region 创建资源贴纸的node

        /// <summary>
        /// The ContentDef of a tray file: its kind and contentId (the file's ID, which the
        /// playlists' Content refer to), the source, the GPS position, the chapters of a video
        /// and, when estimating, the length.
        /// </summary>
        public XmlElement MakeContentDefNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement root = null;
            XmlElement node = null;

            if (mediaFileProperty == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("ContentDef");
            if (root == null)
            {
                return null;
            }

            // Any file that is not a video is written as "Still", whatever its actual type.
            bool isMovie = (mediaFileProperty.Type == FileType.Video);
            SetNodeAttribute(root, "type", isMovie ? "Movie" : "Still");
            SetNodeAttribute(root, "contentId", Convert.ToString(mediaFileProperty.ID));
            SetNodeAttribute(root, "inPointFrame", Convert.ToString(mediaFileProperty.InPointFrame));

            node = MakeSourceNode(mediaFileProperty.FileFullPath);
            if (node != null)
            {
                root.AppendChild(node);
            }

            // Positions of 200 and above mark a file without GPS data.
            if (mediaFileProperty.Latitude < 200 && mediaFileProperty.Longitude < 200)
            {
                node = MakeGPSNode(mediaFileProperty);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            if (isMovie && mediaFileProperty.ChapterList.Count > 0)
            {
                // Chapters are written only for videos and made relative to the file's in point;
                // for example, in point 100 and chapter start 250 give startFrame "150".
                node = MakeChapterListNode(mediaFileProperty.ChapterList, (int)mediaFileProperty.InPointFrame);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            // The estimate node is added only in estimate mode.
            if (m_isEstimate)
            {
                node = MakeEstimationInfoNode(mediaFileProperty);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            return root;
        }

        /// <summary>
        /// The ContentDef of a video of the exporter's list: as for a tray file, with the cut's
        /// in and out points, the converted file when there is one, and the exporter's GPS and
        /// estimate nodes.
        /// </summary>
        public XmlElement MakeContentDefNode(ExporterVideoData videoData)
        {
            XmlElement root = null;
            XmlElement node = null;

            if (videoData == null)
            {
                return null;
            }

            root = m_writerDocument.CreateElement("ContentDef");
            if (root == null)
            {
                return null;
            }

            // Only video data gets type "Movie"; everything else is "Still".
            SetNodeAttribute(root, "type", (videoData.type == FileType.Video) ? "Movie" : "Still");
            SetNodeAttribute(root, "contentId", Convert.ToString(videoData.contentID));
            SetNodeAttribute(root, "inPointFrame", Convert.ToString(videoData.inPoint));
            // outPointFrame is written only when isChanged is set; otherwise the content has only
            // an in point.
            if (videoData.isChanged)
            {
                SetNodeAttribute(root, "outPointFrame", Convert.ToString(videoData.outPoint));
            }

            // A converted file is preferred over the source file. An empty or null converted path
            // falls back to the source.
            node = MakeSourceNode(string.IsNullOrEmpty(videoData.convertedFilePath) ? videoData.sourceFilePath : videoData.convertedFilePath);
            if (node != null)
            {
                root.AppendChild(node);
            }

            // INVALIDNUM in either coordinate means there is no position, and no GPS node is
            // written.
            if (videoData.Longitude != ExporterVideoData.INVALIDNUM && videoData.Latitude != ExporterVideoData.INVALIDNUM)
            {
                node = MakeGPSNode(videoData);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            // Unlike the MediaFileProperty overload, chapters are written here whatever the type,
            // relative to this run's in point.
            if (videoData.chapterCollection.Count > 0)
            {
                node = MakeChapterListNode(videoData.chapterCollection, (int)videoData.inPoint);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            if (m_isEstimate)
            {
                // The overload for ExporterVideoData shown here returns null, so nothing is
                // appended unless a derived class overrides it.
                node = MakeEstimationInfoNode(videoData);
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }

            return root;
        }

        /// <summary>
        /// The GPS node of a video of the exporter's list, as for its file.
        /// </summary>
        public virtual XmlElement MakeGPSNode(ExporterVideoData videoData)
        {
            // Only the two coordinates are copied into a new MediaFileProperty, so the same
            // formatting and comma replacement apply as for a tray file.
            MediaFileProperty position = new MediaFileProperty();
            position.Longitude = videoData.Longitude;
            position.Latitude = videoData.Latitude;
            return MakeGPSNode(position);
        }

        /// <summary>
        /// The EstimateInformation node of a video of the exporter's list; the exporter writes it.
        /// </summary>
        public virtual XmlElement MakeEstimationInfoNode(ExporterVideoData videoData)
        {
            // Returning null means the caller appends no estimate node for exporter runs.
            return null;
        }

        #endregion

        // protected:
        protected override void Dispose(bool disposing)
        {
            // When called from Dispose, the counter is reset first. The base class is disposed in
            // a finally block, so its cleanup still runs if Init throws.
            if (disposing)
            {
                try
                {
                    Init();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only the base class is asked to clean up.
                base.Dispose(false);
            }
        }

        // Variables
        protected uint m_contentID;	// 存放content资源的ID号注意每个类型文件的开始ID都不同视频从1开始，图片从101开始，audio从11开始
        /// <summary>
        /// Set to true through MakeIsBackground when a user-chosen opening movie is written.
        /// </summary>
        protected bool m_isBackground;

        /// <summary>
        /// This first audio ID is shared by the tray's audio ContentDefs and the slide show's Audio
        /// nodes, so both lists start from the same number.
        /// </summary>
        public const int AUDIO_START_ID = 11;

        /// <summary>
        /// OPENOPT turns off the opening-movie and slide-show audio ContentDefs and the
        /// SlideShowInformation, and forces useAutoCreation to "No".
        /// </summary>
        public DISC_STATE m_discState;
    }
}
