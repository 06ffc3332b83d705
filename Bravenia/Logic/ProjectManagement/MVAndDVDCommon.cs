/*
 * Builds the XML elements that describe a disc project: the menu theme and music, the disc title
 * and video system, playlists of video and still files, and each file's source path, burn range,
 * chapters, metadata and slide show settings. Every builder creates a new element from the shared
 * m_writerDocument and returns it without inserting it, so the caller decides where it goes.
 * MakeContentListNode passes each playlist to MakeVideoContentListNode or
 * MakeStillContentListNode, and these call the per-file builders, which add Source,
 * BurnInformation, ChapterList with Chapter nodes, and Metadata. Each still list ends with a
 * SlideShowInformation element holding Audio and TransitionUnit nodes. MakeChapterNode,
 * MakeSlideShowInformationNode and MakeTransitionUnitNode read m_discModel rather than a
 * parameter, so it has to refer to a disc model before they run. Virtual builders let a derived
 * writer replace parts, and a builder that returns null is treated by its parent as having no
 * child to append.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Collections;
using Bravenia.Model;
using System.Runtime.InteropServices;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// This class handle the creation of xml file
    /// </summary>
    public partial class MVAndDVDCommon : XmlFileWriter
    {

        // construct
        public MVAndDVDCommon()
        {
        }
        private void ReleaseResources() {

        }

        /// <summary>
        /// Return Xml informations
        /// </summary>
        public override string WriteXMLFile(BraveniaProjectData projectData)
        {
            projectData = null;
            return null;
        }

        #region
        /// <summary>
        /// Create menu information element
        /// </summary>
        public virtual XmlElement MakeMenuInformationNode(DiscModel discModel)
        {
            XmlElement xmlElement;
            DiscTemplate discTemplate;
            TemplateDetailSetting templateDetailSetting;
            string strFont;
            xmlElement = null;
            discTemplate = null;
            templateDetailSetting = null;
            strFont = null;
            // A null disc model gives null, and m_writerDocument is left untouched because no
            // element is created before this check.
            if (discModel == null) {
                return null;
            }

            xmlElement = m_writerDocument.CreateElement("MenuInformation");

            if (xmlElement == null) {
                return null;
            }

            discTemplate = discModel.GetDiscTemplate();

            if (discTemplate != null) {
                // Both IDs are wrapped in braces as they stand, so a template ID text T becomes
                // "{T}", and nothing is added to or checked in the ID itself.
                SetNodeAttribute(xmlElement, "ThemeID", "{" + discTemplate.GetTemplateID() + "}");
                SetNodeAttribute(xmlElement, "CategoryID", "{" + discTemplate.GetCategoryID() + "}");
                // The index and the wide-menu flag also get braces, so index 2 is written as
                // "{2}", and a true flag is written as "{True}" because bool.ToString gives a
                // capitalized word.
                int themeIndex = discTemplate.GetTemplateIndex();
                SetNodeAttribute(xmlElement, "themeIndex", "{" + themeIndex.ToString() + "}");
                bool wideThemeFlag = discTemplate.GetWideMenu();
                SetNodeAttribute(xmlElement, "themeAspect", "{" + wideThemeFlag.ToString() + "}");

            }
            // add the background music
            templateDetailSetting = discModel.GetTemplateDetailSetting();
            if (templateDetailSetting != null) {
                // Three cases choose the BGM attributes. ORIGINAL writes the music path and BGM
                // On. NONE writes only BGM Off. Any other music type writes BGM On without a
                // bgmPath, so the path is kept only for ORIGINAL.
                if (templateDetailSetting.GetMusicType() == TEMPLATE_BACKGROUND_MUSIC.ORIGINAL) {
                    SetNodeAttribute(xmlElement, "bgmPath", templateDetailSetting.GetMusicPath());
                    SetNodeAttribute(xmlElement, "BGM", "On");
                }
                else if (templateDetailSetting.GetMusicType() == TEMPLATE_BACKGROUND_MUSIC.NONE) {
                    SetNodeAttribute(xmlElement, "BGM", "Off");
                }
                else {
                    SetNodeAttribute(xmlElement, "BGM", "On");
                }

            }

            // The font is taken from the same template setting as the music, so without that
            // setting strFont stays null and no font attribute is written.
            if (templateDetailSetting != null) {
                strFont = templateDetailSetting.GetCurrentFont();
            }
            // An empty font name counts as no font, so fontFaceName is either absent or a
            // non-empty name.
            if (!string.IsNullOrEmpty(strFont)) {
                SetNodeAttribute(xmlElement, "fontFaceName", strFont);
            }
            return xmlElement;
        }


        /// <summary>
        /// Make the ContentList for VideoTilte
        /// </summary>
        public virtual XmlElement MakeContentListNode(Collection<PlaylistData> playListData)
        {
            XmlElement xmlElement;
            int count;
            int index;
            XmlElement xmlChildElement;
            Collection<MediaFileProperty> ContentsData;
            xmlElement = null;
            count = 0;
            index = 0;
            xmlChildElement = null;
            ContentsData = null;
            // A null playlist collection gives null rather than an empty ContentList element.
            if (playListData == null) {
                return null;
            }
            //make node
            xmlElement = m_writerDocument.CreateElement("ContentList");
            xmlChildElement = null;


            if (xmlElement == null) {
                return null;
            }


            // The count is read once before the loop, and the playlists are visited in collection
            // order, so their child elements keep that order.
            count = playListData.Count;

            for (index = 0; index < count; index++) {
                ContentsData = null;
                // Only Video and Still playlists that have at least one content file add a child,
                // and other types are passed over. For example, playlists Video with 2 files,
                // Still with 0 and Video with 1 give two VideoContentList children, in that order.
                ContentsData = playListData[index].ContentsData;
                // Create Video and Title
                if (playListData[index].Type == FileType.Video) {
                    // An empty Video playlist adds no VideoContentList, so a menu never gets a
                    // video title with no content.
                    if (ContentsData.Count != 0) {
                        xmlChildElement = MakeVideoContentListNode(playListData[index]);
                        if (xmlChildElement != null) {
                            xmlElement.AppendChild(xmlChildElement);
                            xmlChildElement = null;
                        }
                    }
                }
                else if (playListData[index].Type == FileType.Still) {
                    // Stills follow the same rule, and because of it a Still playlist with no
                    // pictures also gets no SlideShowInformation.
                    if (ContentsData.Count != 0) {
                        xmlChildElement = MakeStillContentListNode(playListData[index]);
                        if (xmlChildElement != null) {
                            xmlElement.AppendChild(xmlChildElement);
                            xmlChildElement = null;
                        }

                    }
                }
            }

            return xmlElement;
        }


        /// <summary>
        /// Make the BurnInformation for infomation of backup or conversion
        /// </summary>
        public XmlElement MakeBurnInformationNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement xmlElement;
            xmlElement = null;
            //make node
            xmlElement = m_writerDocument.CreateElement("BurnInformation");


            if (xmlElement == null) {
                return null;
            }

            // Both frame numbers are written as plain decimal text, so in point 0 and out point
            // 1800 become "0" and "1800". This is the part of the file that is burned.
            SetNodeAttribute(xmlElement, "InPointFrame", Convert.ToString(mediaFileProperty.InPointFrame));
            SetNodeAttribute(xmlElement, "OutPointFrame", Convert.ToString(mediaFileProperty.OutPointFrame));

            return xmlElement;
        }


        /// <summary>
        /// Make the StillContent
        /// </summary>
        public XmlElement MakeStillContentNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement xmlChildElement;
            XmlElement xmlElement;
            xmlChildElement = null;
            xmlElement = null;

            if (mediaFileProperty == null) {
                return null;
            }

            //make node
            xmlElement = m_writerDocument.CreateElement("StillContent");
            xmlChildElement = null;


            if (xmlElement == null) {
                return null;
            }

            // A null Title is left out, while matchingId is always written from ID, so the element
            // can be matched back to its file even when it has no title.
            if (mediaFileProperty.Title != null) {
                SetNodeAttribute(xmlElement, "Title", mediaFileProperty.Title);
            }
            SetNodeAttribute(xmlElement, "matchingId", mediaFileProperty.ID.ToString());

            // Source is appended before Metadata, and the output keeps that order. Unlike a video,
            // a still has no BurnInformation or ChapterList.
            xmlChildElement = MakeSourceNode(mediaFileProperty.FileFullPath);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
                xmlChildElement = null;
            }

            xmlChildElement = MakeMetaDataNode(mediaFileProperty);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
                xmlChildElement = null;
            }

            return xmlElement;
        }


        /// <summary>
        /// Create source node
        /// </summary>
        /// <param name="filePath"></param>
        public XmlElement MakeSourceNode(string filePath)
        {
            XmlElement xmlElement;
            xmlElement = null;

            //make node
            xmlElement = m_writerDocument.CreateElement(SOURCE);


            if (xmlElement == null) {
                return null;
            }

            // The element name comes from SOURCE and the path is written unchanged. The still
            // builder passes its file path here, and the video builders pass either the file path
            // or the exporter's chosen path.
            SetNodeAttribute(xmlElement, "FilePath", filePath);

            return xmlElement;
        }


        /// <summary>
        /// Make the ChapterList for
        /// </summary>
        public XmlElement MakeChapterListNode(Collection<Chapter> chapterList)
        {
            int count;
            int index;
            XmlElement xmlChildElement;
            XmlElement xmlElement;
            count = 0;
            index = 0;
            xmlChildElement = null;
            xmlElement = null;
            if (chapterList == null) {
                return null;
            }

            //make node
            xmlElement = m_writerDocument.CreateElement("ChapterList");
            xmlChildElement = null;


            if (xmlElement == null) {
                return null;
            }

            // The callers check that the list holds at least one chapter, but not how many of them
            // are chosen, so this element can end up with no Chapter children.
            count = chapterList.Count;

            for (index = 0; index < count; index++) {
                // Only chapters whose CutState is true are written, in list order. For example,
                // flags true, false, true, false give two Chapter nodes, for the first and third
                // chapters.
                if (chapterList[index].CutState) {
                    xmlChildElement = MakeChapterNode(chapterList[index]);
                    if (xmlChildElement != null) {
                        xmlElement.AppendChild(xmlChildElement);
                        xmlChildElement = null;
                    }
                }
            }

            return xmlElement;
        }


        /// <summary>
        /// Make the chapter node
        /// </summary>
        public XmlElement MakeChapterNode(Chapter chapter)
        {
            long nStartPos;
            long nTumbnailPos;
            XmlElement xmlElement;
            DetailSettingInfo detailSettingInfo;
            nStartPos = 0;
            nTumbnailPos = 0;
            xmlElement = null;
            detailSettingInfo = null;

            //make node
            xmlElement = m_writerDocument.CreateElement("Chapter");


            if (xmlElement == null) {
                return null;
            }

            // The audio mode depends on the disc model's detail setting rather than on the
            // chapter, so every chapter on a disc gets the same AudioMode.
            detailSettingInfo = m_discModel.GetDetailSetting();

            SetNodeAttribute(xmlElement, "Title", chapter.Name);
            SetNodeAttribute(xmlElement, "StartFrame", Convert.ToString(chapter.StartPosition));
            // Every chapter that is written is linked in the menu, because only chosen chapters
            // reach this method.
            SetNodeAttribute(xmlElement, "ShowLinkInMenu", "Yes");
            // Bilingual is written only when a detail setting exists and reports repaired audio. A
            // missing setting or a false flag both give Original.
            if (detailSettingInfo != null) {
                if (detailSettingInfo.GetHaveRepairedAudio()) {
                    SetNodeAttribute(xmlElement, "AudioMode", "Bilingual");
                }
                else {
                    SetNodeAttribute(xmlElement, "AudioMode", "Original");
                }

            }
            else {
                SetNodeAttribute(xmlElement, "AudioMode", "Original");
            }
            // The ID is already text after ToString, so Convert.ToString passes it through
            // unchanged.
            SetNodeAttribute(xmlElement, "matchingId", Convert.ToString(chapter.ID.ToString()));

            nStartPos = 0;
            // A thumbnail at or after the chapter start is written as an offset from that start,
            // and an earlier one is written as its raw frame number. For example, start 300 and
            // thumbnail 450 give "150", while start 300 and thumbnail 100 give "100".
            if (chapter.ThumbnailFrameNum >= chapter.StartPosition) {
                nStartPos = chapter.ThumbnailFrameNum - chapter.StartPosition;
                nTumbnailPos = nStartPos;
                SetNodeAttribute(xmlElement, "ThumbnailFrame", Convert.ToString(nTumbnailPos.ToString()));
            }
            else {
                nTumbnailPos = chapter.ThumbnailFrameNum;
                SetNodeAttribute(xmlElement, "ThumbnailFrame", Convert.ToString(nTumbnailPos.ToString()));
            }

            return xmlElement;
        }

        /// <summary>
        /// Make the SlideShowInformation
        /// </summary>
        public virtual XmlElement MakeSlideShowInformationNode()
        {
            SlideShowInfo slideShowInfo;
            XmlElement xmlElement;
            XmlElement xmlChildElement;
            slideShowInfo = null;
            xmlElement = null;
            xmlChildElement = null;

            ArrayList detailSlideList;
            MusicInfo info;

            int index;

            index = 0;
            detailSlideList = null;
            info = null;
 
            //make node
            xmlElement = m_writerDocument.CreateElement("SlideShowInformation");
            xmlChildElement = null;


            if (xmlElement == null) {
                return null;
            }

            // The slide show settings come from m_discModel, so every still list built from the
            // same disc gets the same values. Without them the element gets no attributes and no
            // Audio children, only a TransitionUnit.
            slideShowInfo = m_discModel.GetSlideShow();

            if (slideShowInfo != null)
            {
                // With the auto-adjust flag the mode is by_bgm, otherwise by_time. Either way
                // play_time is written.
                if (slideShowInfo.GetAutoAdjustFlag())
                {
                    SetNodeAttribute(xmlElement, "calculate_mode", "by_bgm");
                }
                else
                {
                    SetNodeAttribute(xmlElement, "calculate_mode", "by_time");
                }
                // The picture span is multiplied by 1000 before it is written, so a span of 5 is
                // written as "5000". use_bgm and use_transition are always "on" whenever settings
                // exist.
                SetNodeAttribute(xmlElement, "play_time", Convert.ToString(slideShowInfo.GetShowPictureSpan() * 1000));
                SetNodeAttribute(xmlElement, "use_bgm", "on");
                SetNodeAttribute(xmlElement, "use_transition", "on");
                if (slideShowInfo.GetRandomtransitionUseCase())
                {
                    SetNodeAttribute(xmlElement, "transition_mode_random", "on");
                }
                else
                {
                    SetNodeAttribute(xmlElement, "transition_mode_random", "off");
                }
                if (slideShowInfo.GetShowingCaptionCase())
                {
                    SetNodeAttribute(xmlElement, "date_time_into_subtitle", "on");
                }
                else
                {
                    SetNodeAttribute(xmlElement, "date_time_into_subtitle", "off");
                }

                // choose music file to add the audio node
                detailSlideList = slideShowInfo.GetAudioFile();
                // Each entry of the audio list is cast to MusicInfo, so an entry of another type
                // throws an InvalidCastException. Null entries are skipped, and each remaining one
                // gives an Audio node, in list order.
                for (index = 0; index < detailSlideList.Count; index++)
                {
                    info = (MusicInfo)detailSlideList[index];
                    if (info == null)
                    {
                        continue;
                    }

                    xmlChildElement = MakeAudioNode(info.MusicPath);
                    if (xmlChildElement != null)
                    {
                        xmlElement.AppendChild(xmlChildElement);
                        xmlChildElement = null;
                    }
                }
            }
            // TransitionUnit is appended after all Audio nodes, so it is always the last child,
            // with or without slide show settings.
            xmlElement.AppendChild(MakeTransitionUnitNode());

            return xmlElement;
        }


        /// <summary>
        /// Make the audio node
        /// </summary>
        public XmlElement MakeAudioNode(string filePath)
        {
            XmlElement xmlElement;
            xmlElement = null;

            //make node
            xmlElement = m_writerDocument.CreateElement("Audio");


            if (xmlElement == null) {
                return null;
            }

            // Audio always starts from the beginning of the file, because in_point is fixed at
            // "0". The path is written as it is in the MusicInfo.
            SetNodeAttribute(xmlElement, "source", filePath);
            SetNodeAttribute(xmlElement, "in_point", "0");

            return xmlElement;
        }


        /// <summary>
        /// Make the Transition unit node
        /// </summary>
        public XmlElement MakeTransitionUnitNode()
        {
            XmlElement xmlElement;
            SlideShowInfo slideShowInfo;
            xmlElement = null;
            slideShowInfo = null;

            //make node
            xmlElement = m_writerDocument.CreateElement("TransitionUnit");
            // The slide show settings are read again here rather than passed in. Without them
            // TransitionUnit has no attributes, and with them both IDs are wrapped in braces the
            // same way as the menu theme IDs.
            slideShowInfo = m_discModel.GetSlideShow();

            if (xmlElement == null) {
                return null;
            }
            if (slideShowInfo != null) {
                SetNodeAttribute(xmlElement, "plugin_guid", "{" + slideShowInfo.GetPluginID() + "}");
                SetNodeAttribute(xmlElement, "transition_guid", "{" + slideShowInfo.GetTransitionID() + "}");
            }


            return xmlElement;
        }


        /// <summary>
        /// Make the VideoContentList element
        /// </summary>
        public virtual XmlElement MakeVideoContentListNode(PlaylistData playlistData)
        {
            XmlElement xmlChildElement;
            XmlElement xmlElement;
            int index;
            Collection<MediaFileProperty> ContentsData;
            xmlChildElement = null;
            xmlElement = null;

            index = 0;
            ContentsData = null;

            //make node
            xmlElement = m_writerDocument.CreateElement("VideoContentList");



            // The playlist gives the title and matchingId, and Description is always an empty
            // string.
            SetNodeAttribute(xmlElement, "Title", playlistData.Name);
            SetNodeAttribute(xmlElement, "matchingId", playlistData.PlaylistID.ToString());
            SetNodeAttribute(xmlElement, "Description", "");

            xmlChildElement = null;
            ContentsData = null;


            //make video content node
            ContentsData = playlistData.ContentsData;
            // Each content file gives one VideoContent in collection order, and a null file gives
            // null from MakeVideoContentNode, so it adds nothing.
            for (index = 0; index < ContentsData.Count; index++) {
                xmlChildElement = MakeVideoContentNode(ContentsData[index]);
                if (xmlChildElement != null) {
                    xmlElement.AppendChild(xmlChildElement);
                    xmlChildElement = null;
                }
            }

            return xmlElement;
        }

        /// <summary>
        /// Make the StillContentList element
        /// </summary>
        public virtual XmlElement MakeStillContentListNode(PlaylistData playlistData)
        {
            XmlElement xmlChildElement;
            XmlElement xmlElement;
            int index;
            Collection<MediaFileProperty> ContentsData;
            xmlChildElement = null;
            xmlElement = null;

            index = 0;
            ContentsData = null;

            //make node
            xmlElement = m_writerDocument.CreateElement("StillContentList");
            // The attributes match MakeVideoContentListNode's, but are written in the order Title,
            // Description, matchingId.
            SetNodeAttribute(xmlElement, "Title", playlistData.Name);
            SetNodeAttribute(xmlElement, "Description", "");
            SetNodeAttribute(xmlElement, "matchingId", playlistData.PlaylistID.ToString());
            xmlChildElement = null;

            ContentsData = null;
            ContentsData = playlistData.ContentsData;

            //make still content node
            for (index = 0; index < ContentsData.Count; index++) {
                // Each picture gives one StillContent, in order, and a null entry adds nothing
                // because MakeStillContentNode returns null for it.
                xmlChildElement = MakeStillContentNode(ContentsData[index]);
                if (xmlChildElement != null) {
                    xmlElement.AppendChild(xmlChildElement);
                    xmlChildElement = null;
                }
            }

            //make slide show information
            xmlChildElement = MakeSlideShowInformationNode();
            // SlideShowInformation comes after all StillContent children. Each still list gets its
            // own copy, built from the same disc-wide slide show settings.
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
                xmlChildElement = null;
            }

            return xmlElement;
        }

        /// <summary>
        /// Make the DiscInformation: the disc title, the video system and how the medium is
        /// written
        /// </summary>
        public XmlElement MakeDiscInformationNode(DiscModel discModel)
        {
            XmlElement xmlElement;

            if (discModel == null) {
                return null;
            }

            //make node
            xmlElement = m_writerDocument.CreateElement("DiscInformation");
            if (xmlElement == null) {
                return null;
            }

            SetNodeAttribute(xmlElement, "Title", discModel.GetDiscTitle());
            // Only the PAL value gives "PAL", and every other video system model is written as
            // "NTSC".
            SetNodeAttribute(xmlElement, "VideoFormat",
                (discModel.GetDetailSetting().GetVideoSystemModel() == VIDEO_SYSTEM_MODEL.PAL) ? "PAL" : "NTSC");
            // GetMediaFormat turns the disc state into the MediaFormat text, and this method
            // writes whatever text comes back.
            SetNodeAttribute(xmlElement, "MediaFormat", GetMediaFormat(discModel.GetDiscState()));

            return xmlElement;
        }


        /// <summary>
        /// Make the Metadata of a file: when and with what it was taken, and a picture's rotation
        /// </summary>
        public XmlElement MakeMetaDataNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement xmlElement;

            //make node
            xmlElement = m_writerDocument.CreateElement("Metadata");
            if (xmlElement == null) {
                return null;
            }

            // Recording time and camera model are left out when null, but Direction is always
            // written as its number in decimal text, so a still's rotation is never missing.
            if (mediaFileProperty.TakenTime != null) {
                SetNodeAttribute(xmlElement, "RecordingDateTime", mediaFileProperty.TakenTime);
            }
            if (mediaFileProperty.Model != null) {
                SetNodeAttribute(xmlElement, "Model", mediaFileProperty.Model);
            }
            SetNodeAttribute(xmlElement, "Direction", Convert.ToString(mediaFileProperty.Direction));

            return xmlElement;
        }


        /// <summary>
        /// Make the VideoContent of a file of a playlist: the source, the part burned, the
        /// chapters chosen and the metadata
        /// </summary>
        public XmlElement MakeVideoContentNode(MediaFileProperty mediaFileProperty)
        {
            XmlElement xmlChildElement;
            XmlElement xmlElement;

            if (mediaFileProperty == null) {
                return null;
            }

            //make node
            xmlElement = m_writerDocument.CreateElement("VideoContent");
            if (xmlElement == null) {
                return null;
            }

            if (mediaFileProperty.Title != null) {
                SetNodeAttribute(xmlElement, "Title", mediaFileProperty.Title);
            }
            SetNodeAttribute(xmlElement, "matchingId", mediaFileProperty.ID.ToString());

            // The children are written in the order Source, BurnInformation, ChapterList and
            // Metadata. ChapterList is added only when the file has at least one chapter.
            xmlChildElement = MakeSourceNode(mediaFileProperty.FileFullPath);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
            }

            // This calls the MediaFileProperty overload, which writes the in and out frames
            // directly. The exporter overload is a different, virtual method.
            xmlChildElement = MakeBurnInformationNode(mediaFileProperty);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
            }

            // A file with no chapters gets no ChapterList element. A file whose chapters are all
            // unchosen still gets one, but it is empty.
            if (mediaFileProperty.ChapterList.Count > 0) {
                xmlChildElement = MakeChapterListNode(mediaFileProperty.ChapterList);
                if (xmlChildElement != null) {
                    xmlElement.AppendChild(xmlChildElement);
                }
            }

            xmlChildElement = MakeMetaDataNode(mediaFileProperty);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
            }

            return xmlElement;
        }


        /// <summary>
        /// Make the VideoContent of a video of the exporter's list: the source (the converted
        /// file when there is one), the exporter's BurnInformation and the chapters chosen
        /// </summary>
        public XmlElement MakeVideoContentNode(ExporterVideoData videoData)
        {
            XmlElement xmlChildElement;
            XmlElement xmlElement;

            if (videoData == null) {
                return null;
            }

            //make node
            xmlElement = m_writerDocument.CreateElement("VideoContent");
            if (xmlElement == null) {
                return null;
            }

            if (videoData.title != null) {
                SetNodeAttribute(xmlElement, "Title", videoData.title);
            }
            SetNodeAttribute(xmlElement, "matchingId", videoData.contentID.ToString());

            // The converted file is preferred whenever its path is non-empty. For example, a null
            // or empty converted path makes Source point at sourceFilePath instead.
            xmlChildElement = MakeSourceNode(string.IsNullOrEmpty(videoData.convertedFilePath) ? videoData.sourceFilePath : videoData.convertedFilePath);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
            }

            // The ExporterVideoData overload returns null here, so this element has no
            // BurnInformation unless a derived writer overrides that method.
            xmlChildElement = MakeBurnInformationNode(videoData);
            if (xmlChildElement != null) {
                xmlElement.AppendChild(xmlChildElement);
            }

            // This overload writes no Metadata child, so an exporter's VideoContent ends after its
            // chapters.
            if (videoData.chapterCollection.Count > 0) {
                xmlChildElement = MakeChapterListNode(videoData.chapterCollection);
                if (xmlChildElement != null) {
                    xmlElement.AppendChild(xmlChildElement);
                }
            }

            return xmlElement;
        }


        /// <summary>
        /// The BurnInformation of a video of the exporter's list; the exporters write it
        /// </summary>
        public virtual XmlElement MakeBurnInformationNode(ExporterVideoData videoData)
        {
            // Returning null tells MakeVideoContentNode to append nothing. A derived writer
            // returns its own element to add burn details for exporter videos.
            return null;
        }

        #endregion


        #region



        /// <summary>
        /// Standard dispose pattern. When disposing is true, ReleaseResources runs first, and the
        /// finally block ensures the base class is disposed even if it throws. The finalizer path
        /// skips it and disposes only the base.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // MarshalAs with U1 makes the flag a one-byte boolean whenever this method is called
            // across a native boundary. The flag has no effect on calls made from managed code.
            if (disposing) {

                try{ReleaseResources();} finally{ base.Dispose(disposing);}
            } else {
                base.Dispose(false);
            }
        }

        #endregion


    }
}
