/*
 * Reads a disc-to-DVD project file for the playlist-based load. ParseDiscModelPart detects the
 * plain or HDV layout from which ThemeInfomation node exists, then applies the disc title and
 * checks the video system. That sets m_projectType, which ParseContentsModelPart later uses to
 * pick the cut-list path, so the disc part must run first, as ReadProjectFile does. The contents
 * part keeps the cut-list videos for GetVECData, posts them to the UI dispatcher, and blocks on
 * addTrayContentEvent until the UI-side handler signals it.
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
    public partial class CTDvdProjectFileReaderVEC : ProjectFileReader
    {

        //<ProjectHeader>
        public const string XML_NODE_THEMEINFOMATION = "/ClickToDvdProject/ThemeInfomation";
        public const string XML_NODE_DVDINFOMATION = "/ClickToDvdProject/Dvd";
        public const string XML_NODES_CUTLIST = "/ClickToDvdProject/CutList/Cut";

        // Click To DvdHDV
        public const string XML_HDV_NODE_THEMEINFOMATION = "/ClickToDvdHdvProject/ThemeInfomation";
        public const string XML_HDV_NODES_CUTLIST = "/ClickToDvdHdvProject/CutList/Cut";
        public const string XML_HDV_NODE_DVDINFOMATION = "/ClickToDvdHdvProject/Dvd";

        public const string XML_VIDEO_PATH = "/Video[@source=\"";

        public const string XML_VIDEO_END = "\"]";

        public const int YEAR = 1900;
        /// <summary>
        /// Matches AddMediaSourceToTray so that method can be posted to the dispatcher with its
        /// three arguments.
        /// </summary>
        private delegate void UpdateAddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray, PlaylistData playlist);

        /// <summary>
        /// Starts as the plain layout and is overwritten by ParseDiscModelPart.
        /// </summary>
        private ProjectType m_projectType;

        /// <summary>
        /// The title of a disk
        /// </summary>
        private string m_discTitle;

        PlaylistData m_playListData = null;

        /// <summary>
        /// Stays null until ParseContentsModelPart runs, so GetVECData returns null before then.
        /// </summary>
        private ArrayList m_mediaList;
 
        public CTDvdProjectFileReaderVEC() 
            : base()
        {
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
                // The HDV root is tried only when the plain root is absent, so a file with both
                // roots is read as plain.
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
                    // Neither root was found, so the title, the type and the disc model are left
                    // untouched, and ReadProjectFile stops before the contents part.
                    error = PROJECT_ERROR_UNKNOWN;
                    return error;
                }
            }
            // The title is applied before the video-system check, so it stays set even when the
            // mismatch code is returned.
            discModel.SetDiscTitle(m_discTitle);
            // Only the field is set here; the disc model's format is not changed in this method.
            m_discType = DISC_FORMAT.DVD;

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

            // A file without a Dvd node skips the check entirely and returns SUCCESS, leaving the
            // current video system as it is.
            if (dvdInfomationNode != null)
            {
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
                    // The comparisons are exact and case-sensitive, so "NTSC", or an empty string
                    // from a missing attribute, falls through to OTHERS.
                    videoSystem = VIDEO_SYSTEM_MODEL.VIDEO_SYSTEM_MODEL_OTHERS;
                }

                // ReadProjectFile does not stop on this code. It still parses the contents and
                // returns this code at the end.
                if (discModel.GetDetailSetting().GetVideoSystemModel() != videoSystem)
                {
                    error = DIFFERENT_NTSC_PAL_OLD_PROJECT_FILE_OPEN;
                    return error;
                }
                // This line is reached only when the values are equal, so it re-applies the same
                // setting.
                discModel.GetDetailSetting().SetVideoSystemModel(videoSystem);

            }
            //エラー無しでパース成功
            error = SUCCESS;
            return error;

        }

        /// <summary>
        /// Reads the videos of the cut list, each Cut's Video source once, keeps them for
        /// GetVECData and adds them to the playlist on the UI thread. A video that no longer
        /// exists is reported in the file list instead.
        /// </summary>
        protected override int ParseContentsModelPart(ContentsModel contentsModel, PlaylistData playlist)
        {
            // The path choice depends on m_projectType, which ParseDiscModelPart set.
            m_mediaList = ReadCutListVideos(
                (m_projectType == ProjectType.ClickToDvdProject) ? XML_NODES_CUTLIST : XML_HDV_NODES_CUTLIST);
            // An empty list or a cancelled read posts nothing and skips the wait, still returning
            // SUCCESS.
            if (m_mediaList.Count > 0 && !m_IsCancel)
            {
                // This runs at SystemIdle priority. If the calling thread were the UI thread, the
                // WaitOne below would block forever, because the posted call could never run.
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToTray(this.AddMediaSourceToTray), contentsModel, m_mediaList, playlist);
                addTrayContentEvent.WaitOne();
            }
            return SUCCESS;
        }

        /// <summary>
        /// This is the overload for the ReadProjectFile call that takes no playlist. It adds
        /// nothing here.
        /// </summary>
        protected override int ParseContentsModelPart(ContentsModel contentsModel)
        {
            return SUCCESS;
        }

        /// <summary>
        /// Confirms project type.
        /// </summary>
        protected override bool JudgeProjectType()
        {
            // This always accepts the file. An unrecognised layout is caught later by
            // ParseDiscModelPart.
            return true;
        }

        #endregion
        #region AddMeida to Tray

        /// <summary>
        /// Adds in the Tray by a file.
        /// </summary>
        private void AddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray, PlaylistData playlist)
        {
            // Off the UI thread, the method re-posts itself, so the event is set only after the
            // add has happened.
            if (m_uiDispatcher.CheckAccess())
            {
                SourceAddError error = default(SourceAddError);
                // The returned error is discarded. The videos go into the playlist that the caller
                // passed to ReadProjectFile.
                contentsModel.AddMTreeMediaSource(contentsTray, playlist, false, ref error);
                addTrayContentEvent.Set();
            }
            else
            {
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToTray(this.AddMediaSourceToTray), contentsModel, contentsTray, playlist);
            }
        }


        #endregion
    }
}
