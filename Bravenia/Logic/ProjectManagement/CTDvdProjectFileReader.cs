/*
 * Reads a disc-to-DVD project file in either of two XML layouts, a standard root and an HDV root,
 * and loads it into the disc and contents models. ParseDiscModelPart runs first. It picks the
 * layout from whichever root holds the ThemeInfomation node, keeps the title and layout in fields,
 * and checks the project's video system against the current one. ParseContentsModelPart then
 * collects the cut list's videos and hands each model change to the UI thread through the
 * dispatcher. It waits on the shared auto-reset event after every step, so the disc type, tray,
 * playlist and playlist contents are applied in that order.
 */
using System;
using System.Collections;
using Bravenia.Model;
using System.Xml;
using System.Windows.Threading;
using Bravenia.Utility;
using Bravenia.Logic.ProjectManagement;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// Reader for the disc-to-DVD project format: the disc title and video system, and the videos
    /// of the cut list as a DVD project's tray and one playlist named with the title.
    /// </summary>
    public class CTDvdProjectFileReader : ProjectFileReader
    {

        //<ProjectHeader>
        public const string XML_NODE_THEMEINFOMATION = "/ClickToDvdProject/ThemeInfomation";
        public const string XML_NODE_DVDINFOMATION = "/ClickToDvdProject/Dvd";
        public const string XML_NODES_CUTLIST = "/ClickToDvdProject/CutList/Cut";

        // Click To DvdHDV
        public const string XML_HDV_NODE_THEMEINFOMATION = "/ClickToDvdHdvProject/ThemeInfomation";
        /// <summary>
        /// The HDV paths mirror the standard ones under the other root; m_projectType decides which
        /// set ParseDiscModelPart and ParseContentsModelPart query.
        /// </summary>
        public const string XML_HDV_NODES_CUTLIST = "/ClickToDvdHdvProject/CutList/Cut";
        public const string XML_HDV_NODE_DVDINFOMATION = "/ClickToDvdHdvProject/Dvd";

        public const string XML_VIDEO_PATH = "/Video[@source=\"";

        public const string XML_VIDEO_END = "\"]";

        public const int YEAR = 1900;
        /// <summary>
        /// Delegates that let each helper below queue a call to itself on the UI thread; once it
        /// runs there, CheckAccess is true and the helper does the work.
        /// </summary>
        private delegate void UpdateAddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray);
        private delegate void UpdateAddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList);
        private delegate void UpdateCreatPlayList(ContentsModel contentsModel, FileType playlistType, string name);
        private delegate void UpdateSetDiscType(ContentsModel contentsModel, DiscType discType);

        /// <summary>
        /// Set by ParseDiscModelPart from whichever root is present; ParseContentsModelPart reads
        /// it to choose the cut-list path, so the disc part must be parsed first.
        /// </summary>
        private ProjectType m_projectType;

        /// <summary>
        /// The title of a disk
        /// </summary>
        private string m_discTitle;

        /// <summary>
        /// The video playlist made by CreatPlayList, held only until AddMediaSourceToPlayList adds
        /// the videos to it and sets it back to null; the two calls must run in that order.
        /// </summary>
        PlaylistData playListData = null;

        /// <summary>
        /// Source paths of existing, distinct cut-list videos; null until
        /// ParseContentsModelPart(ContentsModel) runs, so GetVECData returns null before that.
        /// </summary>
        private ArrayList m_mediaList;
 
        public CTDvdProjectFileReader() 
            : base()
        {
            // Defaults until ParseDiscModelPart reads the file; a missing content_title attribute
            // also leaves the title empty.
            m_projectType = ProjectType.ClickToDvdProject;
            m_discTitle = "";
        }

   
        public override System.Collections.ArrayList GetVECData()
        {
            return this.m_mediaList;
        }


        #region XML file reading support function
        /// <summary>
        /// Confirms a project type.
        /// </summary>
        protected override int ParseDiscModelPart(DiscModel discModel)
        {
            XmlNode themeInfomationNode = null;
            VIDEO_SYSTEM_MODEL videoSystem;
            XmlNode dvdInfomationNode = null;
            int error;

            // Confirm the kind of the project of the work
            themeInfomationNode = m_xmlDocument.SelectSingleNode(XML_NODE_THEMEINFOMATION);
            // Theme project
            if (themeInfomationNode != null)
            {
                m_projectType = ProjectType.ClickToDvdProject;
                m_discTitle = this.GetAttributeValue(
                    themeInfomationNode, "content_title");
            }
            // Commercial theme project
            else
            {
                // Reached only when the standard root has no ThemeInfomation node; if the HDV root
                // has none either, the file is not this format and PROJECT_ERROR_UNKNOWN (7) ends
                // the read before any model is changed.
                themeInfomationNode = m_xmlDocument.SelectSingleNode(XML_HDV_NODE_THEMEINFOMATION);
                if (themeInfomationNode != null)
                {
                    m_projectType = ProjectType.ClickToDvdHdvProject;
                    m_discTitle = GetAttributeValue(
                        themeInfomationNode, "content_title");
                }
                // It is unknown
                else
                {
                    error = PROJECT_ERROR_UNKNOWN;
                    return error;
                }
            }
            // Title and DVD format are written to the disc model even if the video system check
            // below then returns an error.
            discModel.SetDiscTitle(m_discTitle);
            // A CTD project is a DVD project.
            m_discType = DISC_FORMAT.DVD;
            discModel.GetDiscFormat().SetDiscFormat(m_discType);

            // Type of confirming DVD type
            // Theme project
            if (m_projectType == ProjectType.ClickToDvdProject)
            {
                dvdInfomationNode = m_xmlDocument.SelectSingleNode(XML_NODE_DVDINFOMATION);
            }
            else
            {
                dvdInfomationNode = m_xmlDocument.SelectSingleNode(XML_HDV_NODE_DVDINFOMATION);
            }

            // Without a Dvd node the video system is neither checked nor set and the parse still
            // succeeds.
            if (dvdInfomationNode != null)
            {
                // Matching is exact and case-sensitive: "ntsc" and "pal" map to their systems,
                // while "NTSC", an empty value or a missing attribute all map to OTHERS.
                string videoType = GetAttributeValue(dvdInfomationNode, "system_information");
                // in case of ntsc
                if (videoType == "ntsc")
                {
                    videoSystem = VIDEO_SYSTEM_MODEL.VIDEO_SYSTEM_MODEL_NTSC;
                }
                // in case of pal
                else if (videoType == "pal")
                {
                    videoSystem = VIDEO_SYSTEM_MODEL.VIDEO_SYSTEM_MODEL_PAL;
                }
                // in case of OTHERS
                else
                {
                    videoSystem = VIDEO_SYSTEM_MODEL.VIDEO_SYSTEM_MODEL_OTHERS;
                }

                // A project whose system differs from the current setting, e.g. "pal" while the
                // model is set to NTSC, returns DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN (5);
                // ReadProjectFile keeps that code, still parses the contents and returns 5 at the
                // end. The setting itself is left as it was.
                if (discModel.GetDetailSetting().GetVideoSystemModel() != videoSystem)
                {
                    error = DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN;
                    return error;
                }
                discModel.GetDetailSetting().SetVideoSystemModel(videoSystem);

            }
            //エラー無しでパース成功
            error = SUCCESS;
            return error;

        }

        protected override int ParseContentsModelPart(ContentsModel contentsModel,
            PlaylistData playlist)
        {
            // This reader takes nothing from the playlist overload, so a read through
            // ReadProjectFile with a playlist leaves the contents model untouched for this format.
            return SUCCESS;
        }


        /// <summary>
        /// Reads the videos of the cut list, keeps them for GetVECData and, on the UI thread,
        /// makes the disc a DVD, adds the videos to the tray and to one video playlist named with
        /// the project's title.
        /// </summary>
        protected override int ParseContentsModelPart(ContentsModel contentsModel)
        {
            int error = SUCCESS;

            // The cut-list path follows the layout chosen in ParseDiscModelPart; videos missing
            // from disk are recorded in m_fileList rather than here.
            m_mediaList = ReadCutListVideos(
                (m_projectType == ProjectType.ClickToDvdProject) ? XML_NODES_CUTLIST : XML_HDV_NODES_CUTLIST);

            SetDiscType(contentsModel, DiscType.DVD);
            // Each WaitOne blocks this thread until the helper has run on the UI thread and set
            // the event; on the UI thread itself the helper sets it first, so the wait returns at
            // once. Without the waits, later steps could reach the model before earlier ones.
            addTrayContentEvent.WaitOne();
            // With no usable videos, or after SetReadState(true), the disc is left typed DVD and
            // nothing is added; the result is still SUCCESS.
            if (m_mediaList.Count == 0 || m_IsCancel)
            {
                return error;
            }
            AddMediaSourceToTray(contentsModel, m_mediaList);
            addTrayContentEvent.WaitOne();
            // Cancel is checked for the last time here; once the playlist is created, the videos
            // are added to it regardless.
            if (m_IsCancel)
            {
                return error;
            }
            // The playlist is named with the disc title, which is empty if the project has no
            // content_title.
            CreatPlayList(contentsModel, FileType.Video, m_discTitle);
            addTrayContentEvent.WaitOne();
            AddMediaSourceToPlayList(contentsModel, m_mediaList);
            addTrayContentEvent.WaitOne();

            return error;
        }

        /// <summary>
        /// Confirms project type.
        /// </summary>
        protected override bool JudgeProjectType()
        {
            // The format is recognised in ParseDiscModelPart instead, which returns
            // PROJECT_ERROR_UNKNOWN when neither root is found.
            return true;
        }

        #endregion
        #region AddMeida to Tray
        /// <summary>
        /// Sets disc type.
        /// </summary>
        private void SetDiscType(ContentsModel contentsModel, DiscType discType)
        {
            // Same pattern in each helper: on the UI thread do the work and set the event;
            // otherwise queue this method on the dispatcher at the lowest, SystemIdle priority, so
            // it runs once the UI thread has no other work.
            if (m_uiDispatcher.CheckAccess())
            {
                contentsModel.SetDiscType(discType);
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateSetDiscType(this.SetDiscType), contentsModel, discType);
            }
        }
        /// <summary>
        /// Adds in the Tray by a file.
        /// </summary>
        private void AddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                SourceAddError error = default(SourceAddError);
                // The SourceAddError outcome stays local; the event is set either way, so the
                // waiting worker resumes.
                contentsModel.AddMediaSource(contentsTray, null, false, true, ref error);
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToTray(this.AddMediaSourceToTray), contentsModel, contentsTray);
            }
        }

        private void CreatPlayList(ContentsModel contentsModel, FileType playlistType, string name)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                // A JPEG playlist is created but not kept; only other types are stored in
                // playListData for the next AddMediaSourceToPlayList.
                if (playlistType == FileType.FILE_TYPE_PLAYLIST_JPEG)
                {
                    contentsModel.CreatePlaylist(playlistType, name, false);
                }
                else
                {
                    playListData = contentsModel.CreatePlaylist(playlistType, name, false);
                }
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(this.CreatPlayList), contentsModel, playlistType, name);
            }
        }

        private void AddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                // Adds to the playlist stored by CreatPlayList, then clears it, so the next add
                // only targets a playlist created after it.
                contentsModel.AddMediaFile(playList, playListData, false);
                playListData = null;
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToPlayList(this.AddMediaSourceToPlayList), contentsModel, playList);
            }
        }

        #endregion
    }
}
