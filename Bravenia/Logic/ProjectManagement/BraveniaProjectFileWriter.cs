/*
 * Builds a project file as an XML document in one namespace, saves it to a path, and turns save
 * failures into integer result codes. The constructor loads the root element.
 * SaveBraveniaProjectFile then appends five parts to it: the per-file contents, the content tray
 * with each file's scenes, the playlists, the online albums and the disc definition. Each part is
 * built by a private method that creates its elements through the one shared XmlDocument. Playlist
 * items point at tray items by the file ID, which the tray writes into each item's guid. Parts are
 * appended to the document held since construction, so each save call adds to whatever earlier
 * calls left there.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    public class BraveniaProjectFileWriter : IDisposable
    {
        /// <summary>
        /// Created once in the constructor with the root from XML_HEADER; every part method creates
        /// its elements from it and appends them under that root.
        /// </summary>
        private XmlDocument m_xmlDocument;

        //Xml要素に使うネームスペースを表す
        private const string USE_NAMESPACE = @"http://xmlns.vendor.example/vcm";
        //XMLヘッダ
        private const string XML_HEADER = @"<?xml version='1.0' encoding='utf-8'?><vcmxml xmlns=""http://xmlns.vendor.example/vcm"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:schemaLocation=""http://xmlns.vendor.example/vcm VcmXmlIF.xsd""></vcmxml>";
        /// <summary>
        /// Playlist items write this, then the file ID, then a closing quote and bracket. For ID 12
        /// the reference therefore ends in guid="application:clicktoDvd:12"], which is the guid the
        /// tray item of that file gets from GUID_PREFIX.
        /// </summary>
        private const string ITEM_PREFIX = @"vcmxml:///vcmxml/sceneList[@type=""contentTray""]/item[@guid=""application:clicktoDvd:";
        /// <summary>
        /// Prefix of each tray item's guid; it has to stay equal to the guid text inside
        /// ITEM_PREFIX, or playlist references no longer match tray items.
        /// </summary>
        private const string GUID_PREFIX = @"application:clicktoDvd:";

        /// <summary>
        /// Result codes of SaveBraveniaProjectFile: 1 when the write is denied or the directory is
        /// missing.
        /// </summary>
        private const int CANT_ACCESS_AND_WRITE_FOLDER = 1;
        /// <summary>
        /// Returned when the save fails with one of the two disk-full HResults.
        /// </summary>
        private const int NOT_ENOUGH_SPACE_FOR_PROJECT_FILE = 2;
        private const int SUCCESS = 0;

        /// <summary>
        /// Returned for a null project and for any other IOException while saving.
        /// </summary>
        private const int ERROR_UNKNOWN = 7;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BraveniaProjectFileWriter()
        {
            //ドキュメントの初期化
            m_xmlDocument = new XmlDocument();
            // Parsing XML_HEADER gives the root vcmxml element with the default namespace that
            // USE_NAMESPACE repeats. Part elements are created in that same namespace so they
            // serialize without an xmlns="" reset.
            m_xmlDocument.InnerXml = XML_HEADER;
        }

        /// <summary>
        /// プロジェクトファイルの保存。
        /// The parts are written in the order the reader needs: the files' metadata before the
        /// content tray that uses it, then the playlists, the online albums and the disc. Returns
        /// SUCCESS, CANT_ACCESS_AND_WRITE_FOLDER, NOT_ENOUGH_SPACE_FOR_PROJECT_FILE or
        /// ERROR_UNKNOWN.
        /// </summary>
        public int SaveBraveniaProjectFile(BraveniaProjectData projectData, string filePath)
        {
            // A null project writes nothing and leaves the document as it was.
            if (projectData == null)
            {
                return ERROR_UNKNOWN;
            }
            XmlElement rootElement = m_xmlDocument.DocumentElement;
            // The contents model feeds four of the five parts; the disc model feeds only the
            // application part.
            ContentsModel contentsModel = projectData.GetContentsModel();

            // None of the building is inside the try, so an exception while creating parts reaches
            // the caller instead of becoming a code.
            CreateContentsInfoPart(contentsModel, rootElement);
            CreateContentTrayPart(contentsModel, rootElement);
            CreatePlayListPart(contentsModel, rootElement);
            CreateOnlinePlayListPart(contentsModel, rootElement);
            CreateApplicationPart(projectData.GetDiscModel(), rootElement);

            try
            {
                // Only this write is guarded; exceptions other than the three caught types
                // propagate.
                m_xmlDocument.Save(filePath);
            }
            catch (UnauthorizedAccessException)
            {
                // Raised when the process may not write to the path, for example a read-only file.
                return CANT_ACCESS_AND_WRITE_FOLDER;
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // DirectoryNotFoundException derives from IOException, so this catch has to stay
                // before the IOException one to keep a missing folder mapped to code 1.
                return CANT_ACCESS_AND_WRITE_FOLDER;
            }
            catch (System.IO.IOException e)
            {
                // ERROR_HANDLE_DISK_FULL and ERROR_DISK_FULL
                if (e.HResult == unchecked((int)0x80070027) || e.HResult == unchecked((int)0x80070070))
                {
                    // Only the two HResults above map to code 2; any other IOException, such as a
                    // sharing violation, falls to ERROR_UNKNOWN.
                    return NOT_ENOUGH_SPACE_FOR_PROJECT_FILE;
                }
                return ERROR_UNKNOWN;
            }
            return SUCCESS;
        }

        /// <summary>
        /// The path a tray file is known by in the project: the one it was converted from, if any.
        /// </summary>
        private static string GetSourcePath(MediaFileProperty mediaFileProperty)
        {
            // Example: a file converted from A, with its converted copy at B, yields A; with
            // PreConvertedPath null or empty it yields B. The contents part and the tray item both
            // call this, so a file's two sourcePath values agree.
            return string.IsNullOrEmpty(mediaFileProperty.PreConvertedPath) ? mediaFileProperty.FileFullPath : mediaFileProperty.PreConvertedPath;
        }

        /// <summary>
        /// コンテンツ情報部分の作成
        /// One content for each tray file: its taken time, import group, a picture's orientation
        /// and the GPS position.
        /// </summary>
        private void CreateContentsInfoPart(ContentsModel contentsModel, XmlElement rootElement)
        {
            // The model fills a fresh collection. CreateContentTrayPart fetches its own in the
            // same way, so both parts walk the same tray files as long as the model doesn't change
            // between the calls.
            Collection<MediaFileProperty> trayData = new Collection<MediaFileProperty>();
            contentsModel.GetResourceTrayData(trayData);

            XmlElement contentsElement = m_xmlDocument.CreateElement("contents", USE_NAMESPACE);
            rootElement.AppendChild(contentsElement);
            foreach (MediaFileProperty mediaFileProperty in trayData)
            {
                XmlElement contentElement = m_xmlDocument.CreateElement("content", USE_NAMESPACE);
                contentsElement.AppendChild(contentElement);
                contentElement.SetAttribute("sourcePath", GetSourcePath(mediaFileProperty));

                DateTime takenTime;
                // TakenTime is a string parsed in the current culture; when parsing fails, the
                // content simply has no originalDateTime.
                if (DateTime.TryParse(mediaFileProperty.TakenTime, out takenTime))
                {
                    XmlElement newElement = m_xmlDocument.CreateElement("originalDateTime", USE_NAMESPACE);
                    // ISO 8601, which the reader reads back in any culture.
                    newElement.SetAttribute("dateTime", takenTime.ToString("s"));
                    contentElement.AppendChild(newElement);
                }
                // A file without a group GUID gets no import element.
                if (!string.IsNullOrEmpty(mediaFileProperty.GroupGuid))
                {
                    XmlElement newElement = m_xmlDocument.CreateElement("import", USE_NAMESPACE);
                    newElement.SetAttribute("groupGuid", mediaFileProperty.GroupGuid);
                    contentElement.AppendChild(newElement);
                }
                // Every type other than Video gets an orientation, pictures included; a video gets
                // none.
                if (mediaFileProperty.Type != FileType.Video)
                {
                    XmlElement newElement = m_xmlDocument.CreateElement("image", USE_NAMESPACE);
                    newElement.SetAttribute("orientation", mediaFileProperty.Direction.ToString());
                    contentElement.AppendChild(newElement);
                }
                // Positions of 200 and above mark a file without GPS data.
                if (mediaFileProperty.Latitude < 200 && mediaFileProperty.Longitude < 200)
                {
                    // Example: latitude 35.5 and longitude 139.5 write a gps element, while either
                    // value at 200 drops it. Negative values pass the test, so southern and
                    // western positions are kept.
                    XmlElement newElement = m_xmlDocument.CreateElement("gps", USE_NAMESPACE);
                    newElement.SetAttribute("mapDatum", mediaFileProperty.MapDatum);
                    newElement.SetAttribute("latitude", mediaFileProperty.Latitude.ToString());
                    newElement.SetAttribute("longitude", mediaFileProperty.Longitude.ToString());
                    contentElement.AppendChild(newElement);
                }
            }
        }

        /// <summary>
        /// コンテンツトレイ部分の作成
        /// One item for each tray file, named by its ID, with a scene for each chapter in frames,
        /// or in milliseconds when the chapters are held so, as a project read with its scenes in
        /// milliseconds leaves them.
        /// </summary>
        private void CreateContentTrayPart(ContentsModel contentsModel, XmlElement rootElement)
        {
            // Two passes over the tray: the first picks one unit for the whole tray, the second
            // writes every scene in it.
            Collection<MediaFileProperty> trayData = new Collection<MediaFileProperty>();
            contentsModel.GetResourceTrayData(trayData);

            bool hasFrames = false;
            bool hasMsec = false;
            foreach (MediaFileProperty mediaFileProperty in trayData)
            {
                foreach (Chapter chapter in mediaFileProperty.ChapterList)
                {
                    // A chapter with any frame position counts as frames. Only a chapter with both
                    // positions zero and a nonzero EndSec counts as milliseconds, and a chapter
                    // with all three zero counts for neither.
                    if (chapter.StartPosition != 0 || chapter.EndPosition != 0)
                    {
                        hasFrames = true;
                    }
                    else if (chapter.EndSec != 0)
                    {
                        hasMsec = true;
                    }
                }
            }
            // Milliseconds win only when no chapter has frames. Example: chapters with frames 0 to
            // 300 and with EndSec 5000 but frames 0 give frame, and the second scene is then
            // written as 0 to 0. Without the first chapter the unit is msec. A tray with no
            // chapters gives frame.
            bool inMsec = hasMsec && !hasFrames;

            XmlElement trayElement = m_xmlDocument.CreateElement("sceneList", USE_NAMESPACE);
            rootElement.AppendChild(trayElement);
            trayElement.SetAttribute("type", "contentTray");
            trayElement.SetAttribute("unit", inMsec ? "msec" : "frame");
            foreach (MediaFileProperty mediaFileProperty in trayData)
            {
                XmlElement itemElement = m_xmlDocument.CreateElement("item", USE_NAMESPACE);
                trayElement.AppendChild(itemElement);
                // The ID becomes the guid that playlist items reference through ITEM_PREFIX.
                itemElement.SetAttribute("guid", GUID_PREFIX + mediaFileProperty.ID.ToString());
                itemElement.SetAttribute("sourcePath", GetSourcePath(mediaFileProperty));
                foreach (Chapter chapter in mediaFileProperty.ChapterList)
                {
                    XmlElement sceneElement = m_xmlDocument.CreateElement("scene", USE_NAMESPACE);
                    itemElement.AppendChild(sceneElement);
                    sceneElement.SetAttribute("title", chapter.Name);
                    // CutState true writes 1, false writes 0.
                    sceneElement.SetAttribute("state", chapter.CutState ? "1" : "0");
                    // The same inMsec choice picks the field for both points, so the values always
                    // match the tray's unit attribute.
                    sceneElement.SetAttribute("inPoint", (inMsec ? chapter.StartSec : chapter.StartPosition).ToString());
                    sceneElement.SetAttribute("outPoint", (inMsec ? chapter.EndSec : chapter.EndPosition).ToString());
                    sceneElement.SetAttribute("ThumbnailFrame", chapter.ThumbnailFrameNum.ToString());
                    sceneElement.SetAttribute("matchingId", chapter.ID.ToString());
                }
            }
        }

        /// <summary>
        /// ディスク情報部分の作成
        /// applicationDefinition/disc/discInformation (type and title) holds the menu information,
        /// which holds a BD-J disc's opening movie and the slideshow.
        /// </summary>
        private void CreateApplicationPart(DiscModel discModel, XmlElement rootElement)
        {
            XmlElement applicationElement = m_xmlDocument.CreateElement("applicationDefinition", USE_NAMESPACE);
            rootElement.AppendChild(applicationElement);
            applicationElement.SetAttribute("type", "clicktoDiscEditorProjectFile");
            XmlElement discElement = m_xmlDocument.CreateElement("disc", USE_NAMESPACE);
            applicationElement.AppendChild(discElement);

            // The format decides the type text and whether a background movie is written; in the
            // helpers it also decides the music and transition attributes.
            DISC_FORMAT disc_type = discModel.GetDiscFormat().GetDiscFormat();
            XmlElement discInformationElement = m_xmlDocument.CreateElement("discInformation", USE_NAMESPACE);
            discElement.AppendChild(discInformationElement);
            // DVD, HDMVDVD and BD map to DVDVideo, HDMV and BD-J; any other format leaves
            // discInformation without a type.
            if (disc_type == DISC_FORMAT.DVD)
            {
                discInformationElement.SetAttribute("type", "DVDVideo");
            }
            else if (disc_type == DISC_FORMAT.HDMVDVD)
            {
                discInformationElement.SetAttribute("type", "HDMV");
            }
            else if (disc_type == DISC_FORMAT.BD)
            {
                discInformationElement.SetAttribute("type", "BD-J");
            }
            discInformationElement.SetAttribute("title", discModel.GetDiscTitle());

            XmlElement menuInformationElement = m_xmlDocument.CreateElement("menuInformation", USE_NAMESPACE);
            discInformationElement.AppendChild(menuInformationElement);
            // The template attributes go straight onto menuInformation rather than onto a child
            // element.
            CreateDiscTemplatePart(disc_type, discModel.GetDiscTemplate(), discModel.GetTemplateDetailSetting(), menuInformationElement);

            // Only BD-J gets backGroundMovieInformation, and it comes before slideShowInformation
            // inside menuInformation.
            if (disc_type == DISC_FORMAT.BD)
            {
                OpenningMovieInfo openningMovieInfo = discModel.GetOpenningMovie();
                XmlElement movieInformationElement = m_xmlDocument.CreateElement("backGroundMovieInformation", USE_NAMESPACE);
                menuInformationElement.AppendChild(movieInformationElement);
                // The Boolean text is lowercased here to true or false.
                movieInformationElement.SetAttribute("useAutoCreation", openningMovieInfo.GetAutoCreationFlag().ToString().ToLower());
                XmlElement movieElement = m_xmlDocument.CreateElement("backGroundMovie", USE_NAMESPACE);
                movieInformationElement.AppendChild(movieElement);
                XmlElement movieContentsElement = m_xmlDocument.CreateElement("contents", USE_NAMESPACE);
                movieElement.AppendChild(movieContentsElement);
                CreateOpenningMoviePart(openningMovieInfo, movieContentsElement);
            }

            // Slide show information is written for every format.
            XmlElement slideShowElement = m_xmlDocument.CreateElement("slideShowInformation", USE_NAMESPACE);
            menuInformationElement.AppendChild(slideShowElement);
            CreateSlideShowPart(disc_type, discModel.GetSlideShow(), slideShowElement);
        }

        /// <summary>
        /// プレイリスト部分の作成
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="contentsElement"></param>
        private void CreatePlayListPart(ContentsModel contentsModel, XmlElement contentsElement)
        {
            XmlElement newElement = null;
            int i = 0;

            PlaylistData playlistData = null;
            Collection<PlaylistData> originalData = null;
            originalData = new Collection<PlaylistData>();
            // The model fills the collection. The parameter named contentsElement is the document
            // root, so each sceneList sits beside the content tray.
            contentsModel.GetPlaylistData(originalData);
            MediaFileProperty mediaFileProperty = null;
            for (i = 0; i < originalData.Count; i++)
            {
                newElement = m_xmlDocument.CreateElement("sceneList", USE_NAMESPACE);
                contentsElement.AppendChild(newElement);
                playlistData = originalData[i];

                //Name属性
                newElement.SetAttribute("name", playlistData.Name);

                //属性追加
                FileType playlistType = playlistData.Type;
                // Video, picture and mixed lists all count in frames; any other type moves on to
                // the next playlist before any item is written.
                switch (playlistType)
                {
                    case FileType.VIDEO:
                        newElement.SetAttribute("unit", "frame");
                        newElement.SetAttribute("type", "movie");
                        break;
                    case FileType.PICTURE:
                        newElement.SetAttribute("unit", "frame");
                        newElement.SetAttribute("type", "image");
                        break;
                    case FileType.MovieAndImage:
                        newElement.SetAttribute("unit", "frame");
                        newElement.SetAttribute("type", "movieAndImage");
                        break;
                    default:
                        continue;
                }

                //ビデオまたは写真リストの追加
                Collection<MediaFileProperty> videoCollection = playlistData.ContentsData;

                int j;
                for (j = 0; j < videoCollection.Count; j++)
                {
                    mediaFileProperty = videoCollection[j];

                    XmlElement functionItemElement = m_xmlDocument.CreateElement("item", USE_NAMESPACE);
                    newElement.AppendChild(functionItemElement);

                    int id = mediaFileProperty.ID;
                    // Each item refers to the tray item by file ID rather than repeating its path,
                    // so a playlist file matches the tray entry whose guid ends in the same ID.
                    functionItemElement.SetAttribute("sourcePath", ITEM_PREFIX + id.ToString() + "\"]");
                }
            }
        }

        /// <summary>
        /// オンライン再生リスト部分の作成
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="contentsElement"></param>
        private void CreateOnlinePlayListPart(ContentsModel contentsModel, XmlElement contentsElement)
        {
            XmlElement newElement = null;
            int i = 0;

            PlaylistData playlistData = null;
            Collection<PlaylistData> onlinePlayListData = null;

            onlinePlayListData = new Collection<PlaylistData>();
            // The new collection is replaced by the model's result, which may be null; then no
            // online album is written.
            onlinePlayListData = contentsModel.GetUIBindingData(FileType.OnlineFolder);

            if (onlinePlayListData != null)
            {
                for (i = 0; i < onlinePlayListData.Count; i++)
                {
                    newElement = m_xmlDocument.CreateElement("sceneList", USE_NAMESPACE);
                    contentsElement.AppendChild(newElement);
                    playlistData = onlinePlayListData[i];

                    //Name属性
                    newElement.SetAttribute("name", playlistData.Name);

                    FileType playlistType = playlistData.Type;

                    //属性はタイプにより、追加する属性                    
                    switch (playlistType)
                    {
                        // The three known album types write the same serviceId and albumId and
                        // differ only in the type text. Online albums carry no items.
                        case FileType.MediaPicasa:
                            int serviceIDPic = playlistData.ServiceID;
                            newElement.SetAttribute("serviceId", serviceIDPic.ToString());
                            newElement.SetAttribute("albumId", playlistData.AlbumID);
                            newElement.SetAttribute("type", "onlineAlbumPicasa");
                            break;
                        case FileType.MediaMSN:
                            int serviceIDMsn = playlistData.ServiceID;
                            newElement.SetAttribute("serviceId", serviceIDMsn.ToString());
                            newElement.SetAttribute("albumId", playlistData.AlbumID);
                            newElement.SetAttribute("type", "onlineAlbumMsnLive");
                            break;
                        case FileType.OnlineFolder:
                            int serviceID = playlistData.ServiceID;
                            newElement.SetAttribute("serviceId", serviceID.ToString());
                            newElement.SetAttribute("albumId", playlistData.AlbumID);
                            newElement.SetAttribute("type", "onlineAlbum");
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="disc_type"></param>
        /// <param name="discTemplate"></param>
        /// <param name="detailSetting"></param>
        /// <param name="discTemplateElement"></param>
        private void CreateDiscTemplatePart(DISC_FORMAT disc_type, DiscTemplate discTemplate, TemplateDetailSetting detailSetting, XmlElement discTemplateElement)
        {
            string templateID = null;
            string currentFont = null;
            TEMPLATE_BACKGROUND_MUSIC musicType;
            string templatePicAspect = null;
            string templateIndex = null;
            string categoryID = null;
            categoryID = discTemplate.GetCategoryID();
            templateID = discTemplate.GetTemplateID();
            int index = discTemplate.GetTemplateIndex();
            templateIndex = index.ToString();
            bool wideMenu = discTemplate.GetWideMenu();
            // Boolean.ToString gives True or False with a capital, unlike the lowercased flags in
            // the slide show part.
            templatePicAspect = wideMenu.ToString();
            currentFont = detailSetting.GetCurrentFont();                    //添加current font属性
            musicType = detailSetting.GetMusicType();
            //添加background music属性
            if (disc_type == DISC_FORMAT.DVD || disc_type == DISC_FORMAT.HDMVDVD)
            {
                // Background music is written only for DVD and HDMV discs. OWN_SONG writes the
                // chosen path, NO_SONG writes an empty bgmPath, and other music types write no
                // bgmPath.
                if (musicType == TEMPLATE_BACKGROUND_MUSIC.OWN_SONG)
                {
                    discTemplateElement.SetAttribute("bgmPath", detailSetting.GetMusicPath());
                }
                else if (musicType == TEMPLATE_BACKGROUND_MUSIC.NO_SONG)
                {
                    discTemplateElement.SetAttribute("bgmPath", "");
                }
            }
            // The font is written for every format.
            discTemplateElement.SetAttribute("fontFaceName", currentFont);
            // An empty template ID leaves out all four theme attributes.
            if (templateID != String.Empty)
            {
                discTemplateElement.SetAttribute("themeId", templateID);                    //添加themeId属性
                discTemplateElement.SetAttribute("categoryId", categoryID);
                discTemplateElement.SetAttribute("themeIndex", templateIndex);
                discTemplateElement.SetAttribute("themeAspect", templatePicAspect);
            }
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="disc_type"></param>
        /// <param name="slideShow"></param>
        /// <param name="slideShowElement"></param>
        private void CreateSlideShowPart(DISC_FORMAT disc_type, SlideShowInfo slideShow, XmlElement slideShowElement)
        {
            int i;
            XmlElement newElement = null;

            ArrayList audioFile = null;
            XmlElement musicContentsElement = null;
            XmlElement musicElement = null;
            MusicInfo info = null;

            // The caption case feeds dateTimeIntoSubtitle and the auto adjust flag feeds useBgm,
            // both lowercased.
            bool administrationCase = slideShow.GetShowingCaptionCase();
            slideShowElement.SetAttribute("dateTimeIntoSubtitle", administrationCase.ToString().ToLower());
            bool autoAdjustFlag = slideShow.GetAutoAdjustFlag();
            slideShowElement.SetAttribute("useBgm", autoAdjustFlag.ToString().ToLower());
            uint showPictureSpan = slideShow.GetShowPictureSpan();
            slideShowElement.SetAttribute("playTime", showPictureSpan.ToString());
            // Shuffle is written as Yes or No rather than as a lowercased Boolean.
            if (slideShow.GetShufState())
            {
                slideShowElement.SetAttribute("useShuffle", "Yes");
            }
            else
            {
                slideShowElement.SetAttribute("useShuffle", "No");
            }
            // Transitions are written only for HDMV discs. When random is off, the chosen
            // transition is written as a transitionUnit with both GUIDs uppercased.
            if (disc_type == DISC_FORMAT.HDMVDVD)
            {
                bool randomTransitionUseCase = slideShow.GetRandomtransitionUseCase();
                slideShowElement.SetAttribute("transitionModeRandom", randomTransitionUseCase.ToString().ToLower());
                if (!slideShow.GetRandomtransitionUseCase())
                {
                    newElement = m_xmlDocument.CreateElement("transitionUnit", USE_NAMESPACE);
                    slideShowElement.AppendChild(newElement);
                    newElement.SetAttribute
                    (
                        "transitionGuid",
                        slideShow.GetTransitionID().ToUpper()
                    );
                    newElement.SetAttribute
                    (
                        "plugGuid",
                        slideShow.GetPluginID().ToUpper()
                    );
                }
            }
            
            audioFile = slideShow.GetAudioFile();
            // With no audio files the element ends here, without backGroundMusic.
            if (audioFile.Count == 0)
            {
                return;
            }
            newElement = m_xmlDocument.CreateElement("backGroundMusic", USE_NAMESPACE);
            slideShowElement.AppendChild(newElement);

            musicContentsElement = m_xmlDocument.CreateElement("contents", USE_NAMESPACE);
            newElement.AppendChild(musicContentsElement);
            for (i = 0; i < audioFile.Count; i++)
            {
                musicElement = m_xmlDocument.CreateElement("content", USE_NAMESPACE);
                // The cast throws InvalidCastException for an entry that isn't a MusicInfo, and
                // that exception leaves SaveBraveniaProjectFile uncaught.
                info = (MusicInfo)audioFile[i];
                // A null entry is created but never appended, so it leaves no trace; if every
                // entry is null, backGroundMusic holds an empty contents.
                if (info != null)
                {
                    // Only BD-J music gets a title; every format gets the path.
                    if (disc_type == DISC_FORMAT.BD)
                    {
                        musicElement.SetAttribute
                        (
                            "title",
                            info.MusicTitle
                        );
                    }
                    musicElement.SetAttribute
                    (
                        "sourcePath",
                        info.MusicPath
                    );
                    musicContentsElement.AppendChild(musicElement);
                }
            }
        }

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="openningMovieInfo"></param>
        /// <param name="openningMovieElement"></param>
        private void CreateOpenningMoviePart(OpenningMovieInfo openningMovieInfo, XmlElement openningMovieElement)
        {
            int i;
            XmlElement newElement = null;
            ArrayList openningMovieStorage = null;

            // Each stored path becomes one content, in stored order.
            openningMovieStorage = openningMovieInfo.GetOpenningMovie();

            for (i = 0; i < openningMovieStorage.Count; i++)
            {
                // The cast to string throws InvalidCastException for a non-string entry, which
                // also propagates out of the save.
                newElement = m_xmlDocument.CreateElement("content", USE_NAMESPACE);

                //受け取ったファイルのパスを設定する
                newElement.SetAttribute
                (
                    "sourcePath",
                    (string)openningMovieStorage[i]
                );
                openningMovieElement.AppendChild(newElement);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// End this instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path releases the document, and only when its type
            // implements IDisposable.
            if (disposing)
            {
                if (m_xmlDocument != null)
                {
                    if (m_xmlDocument is IDisposable)
                    {
                        (m_xmlDocument as IDisposable).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Release all occupied resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that finalization isn't needed after an explicit Dispose.
            GC.SuppressFinalize(this);

        }

        #endregion
    }
}
