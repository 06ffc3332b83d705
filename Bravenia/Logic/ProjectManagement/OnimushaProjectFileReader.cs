/*
 * Reads a project XML document in the "bravenia" namespace into the application's disc and
 * contents models. ParseDiscModelPart maps the disc information element onto a DiscModel and
 * stores the disc format in m_discType, which ParseContentsModelPart reads later.
 * ParseContentsModelPart walks each scene list and turns its file elements into MediaFileProperty
 * objects through AddDataToFile. It keeps them in m_contentsTray and keeps per-playlist ID lists
 * in m_playlistTable. Each model change is posted to m_uiDispatcher, and the caller then blocks on
 * addTrayContentEvent until the UI-side method signals it, so the parse must not run on the UI
 * thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Bravenia.Model;
using Microsoft.Win32;

namespace Bravenia.Logic.ProjectManagement
{
    public class OnimushaProjectFileReader : ProjectFileReader
    {
        #region private static constants
        /// <summary>
        /// XPath queries whose "bravenia" prefix is resolved through m_nsmgr; they only work once
        /// the namespace manager has that prefix registered.
        /// </summary>
        private const string XML_NODES_PLAYLISTDATA = "/bravenia:vcmxml/bravenia:sceneList";
        /// <summary>
        /// Only the start of a predicate: AddDataToFile appends a source path and the closing quote
        /// and bracket to select the content element for one file.
        /// </summary>
        private const string XML_NODE_CONTENTINFO = "/bravenia:vcmxml/bravenia:contents/bravenia:content[@sourcePath=\"";
        private const string XML_NODE_DISC_INFO = "/bravenia:vcmxml/bravenia:operationList/bravenia:operation/bravenia:parameters/bravenia:discInformation";
        /// <summary>
        /// Same path with the element spelled "discInfomation"; ParseDiscModelPart tries the
        /// "discInformation" spelling first and falls back to this one, so either spelling in a
        /// project file is read.
        /// </summary>
        private const string XML_NODE_DISC_INFO_R = "/bravenia:vcmxml/bravenia:operationList/bravenia:operation/bravenia:parameters/bravenia:discInfomation";
        private const string XML_NODE_DRIVE_INFO = "/bravenia:vcmxml/bravenia:operationList/bravenia:operation/bravenia:parameters/bravenia:driveInformation";
        /// <summary>
        /// Fallback spelling for the drive element, used the same way as the disc information pair
        /// above.
        /// </summary>
        private const string XML_NODE_DRIVE_INFO_R = "/bravenia:vcmxml/bravenia:operationList/bravenia:operation/bravenia:parameters/bravenia:driveInfomation";
        private const string XML_NODE_MENUINFORMATION = "/bravenia:vcmxml/bravenia:operationList/bravenia:operation/bravenia:parameters/bravenia:discInformation/bravenia::menuInformation";
        #endregion
        /// <summary>
        /// Returned as is by GetVECData; no method in this class assigns it.
        /// </summary>
        private ArrayList m_mediaList;
        /// <summary>
        /// Written on the UI thread by CreatPlayList and read by the parsing thread right after the
        /// wait on addTrayContentEvent, as the key for the new playlist's ID list;
        /// AddMediaSourceToPlayList sets it back to null.
        /// </summary>
        private PlaylistData playListData;
        /// <summary>
        /// Every accepted file in the order it was parsed; a file's ID equals its index here,
        /// because the ID is assigned and the file appended in the same step.
        /// </summary>
        private ArrayList m_contentsTray;
        /// <summary>
        /// Maps each created PlaylistData to an ArrayList of int IDs that index into
        /// m_contentsTray.
        /// </summary>
        private Hashtable m_playlistTable;
        private MidFileXmlReader m_reader;
        /// <summary>
        /// Set when m_reader reports a converted-file list, which makes AddDataToFile look up
        /// converted copies of .dvr-ms and .gif files instead of flagging them all for conversion.
        /// </summary>
        private bool m_isThereConvertedFile;
        /// <summary>
        /// What the model threw on the UI thread while adding files, for the worker to see once
        /// addTrayContentEvent is signalled.
        /// </summary>
        private Exception m_uiException;

        /// <summary>
        /// Signatures for the UI-side methods posted with Dispatcher.BeginInvoke; the ContentsModel
        /// goes as the first argument and the object array supplies the rest, so the array's order
        /// must match the parameters that follow contentsModel.
        /// </summary>
        private delegate void UpdateAddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList, PlaylistData pl);
        private delegate void UpdateAddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray);
        private delegate void UpdateCreatPlayList(ContentsModel contentsModel, FileType playlistType, string name);
        private delegate void UpdateSetDiscType(ContentsModel contentsModel, DiscType discType);

        /// <summary>
        /// Leaves playListData null until a playlist is created and starts with empty tray and
        /// playlist collections; m_mediaList is left unassigned.
        /// </summary>
        public OnimushaProjectFileReader()
        {
            playListData = null;

            m_isThereConvertedFile = false;
            m_reader = new MidFileXmlReader();
            m_contentsTray = new ArrayList();
            m_playlistTable = new Hashtable();
        }


        /// <summary>
        /// Called from Dispose(true). It disposes the reader and disposes each collection only if
        /// it implements IDisposable; the collections are not otherwise cleared.
        /// </summary>
        private void CleanUp()
        {
            if (m_reader != null)
            {
                m_reader.Dispose();
            }

            if (m_contentsTray != null)
            {
                IDisposable disposableTray = m_contentsTray as IDisposable;
                if (disposableTray != null)
                {
                    disposableTray.Dispose();
                }
            }


            if (m_playlistTable != null)
            {
                IDisposable disposableTable = m_playlistTable as IDisposable;
                if (disposableTable != null)
                {
                    disposableTable.Dispose();
                }
            }
        }


        #region public methods

        /// <summary>
        /// get the early CBHDShell version VEC data
        /// </summary>
        /// <returns>VEC data</returns>
        public override ArrayList GetVECData()
        {
            // Hands back the field reference itself, not a copy.
            return m_mediaList;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// parse DISCMODEL XML file
        /// </summary>
        /// <param name="discModel"></param>
        /// <returns></returns>
        protected override int ParseDiscModelPart(DiscModel discModel)
        {
            XmlNode node = null;
            XmlNodeList nodes;
            string title = null;
            string discTypeStr = null;
            string mediaFormat = null;
            bool ifAdjustBitrate;
            string adjustBitrate = null;
            XmlNode discInformationNode;
            XmlNode driveInformation;
            Bravenia.Model.DISC_STATE discState;
            string categoryId = null;
            string themeId = null;
            string driveLetter = null;

            // The disc information element supplies format, title, bitrate flag, media state and
            // template IDs; if neither spelling is found, all of that is skipped and only the
            // drive letter below can be set.
            node = m_xmlDocument.SelectSingleNode(XML_NODE_DISC_INFO, m_nsmgr);
            if (node == null)
            {
                node = m_xmlDocument.SelectSingleNode(XML_NODE_DISC_INFO_R, m_nsmgr);
            }

            if (node != null)
            {
                title = GetAttributeValue(node, "title");
                discTypeStr = GetAttributeValue(node, "type");
                mediaFormat = GetAttributeValue(node, "mediaFormat");

                // Adjust Bitrate
                adjustBitrate = GetAttributeValue(node, "adjustBitrate");
                ifAdjustBitrate = false;

                // Empty means false; any other text goes through Convert.ToBoolean, which accepts
                // "true" or "false" in any letter case and throws FormatException on anything
                // else.
                if (adjustBitrate != "")
                {
                    ifAdjustBitrate = Convert.ToBoolean(adjustBitrate);
                }
                else
                {
                    ifAdjustBitrate = false;
                }

                //Support the new discType Now is AVCHD
                switch (discTypeStr)
                {
                    case "DVD-VIDEO":
                        m_discType = Bravenia.Model.DISC_FORMAT.SD_DVD;
                        break;
                    case "HDMV":
                        m_discType = Bravenia.Model.DISC_FORMAT.BD_ROM;
                        break;
                    case "BD-J":
                        m_discType = Bravenia.Model.DISC_FORMAT.BD_VIDEO;
                        break;
                    default:
                        m_discType = Bravenia.Model.DISC_FORMAT.AVCHD;
                        break;
                }

                discModel.GetDiscFormat().SetDiscFormat(m_discType);
                if (title != null)
                {
                    int titleLength = title.Length;
                    // Titles are cut to at most 40 characters, e.g. a 55-character title keeps its
                    // first 40.
                    if (titleLength > 40)
                    {
                        title = title.Substring(0, 40);
                    }

                    discModel.SetDiscTitle(title);
                }

                discModel.SetAdjustBitrate(ifAdjustBitrate);

                // "BlankOnly" and any unrecognised or empty value both give DS_COMPLETELY; only
                // "Format" and "Add" select the other states.
                switch (mediaFormat)
                {
                    case "Format":
                        discState = Bravenia.Model.DISC_STATE.DS_FORMAT;
                        break;

                    case "BlankOnly":
                        discState = Bravenia.Model.DISC_STATE.DS_COMPLETELY;
                        break;

                    case "Add":
                        discState = Bravenia.Model.DISC_STATE.DS_APPEND;
                        break;

                    default:
                        discState = Bravenia.Model.DISC_STATE.DS_COMPLETELY;
                        break;
                }

                discModel.SetDiscState(discState);

                nodes = node.ChildNodes;

                // Template IDs come from the first child of the disc information element, and both
                // must be non-empty or neither is set.
                if (nodes.Count > 0)
                {
                    discInformationNode = nodes[0];

                    if (discInformationNode != null)
                    {
                        categoryId = GetAttributeValue(discInformationNode, "categoryId");
                        themeId = GetAttributeValue(discInformationNode, "themeId");

                        if (!string.IsNullOrEmpty(categoryId) && !string.IsNullOrEmpty(themeId))
                        {
                            // One pair of surrounding braces is stripped, e.g. "{1A2B}" becomes
                            // "1A2B"; a value with only a leading or only a trailing brace is kept
                            // whole.
                            if (categoryId[0].Equals('{') && categoryId[categoryId.Length - 1].Equals('}'))
                            {
                                discModel.GetDiscTemplate().SetCategoryID(categoryId.Substring(1, categoryId.Length - 2));
                            }
                            else
                            {
                                discModel.GetDiscTemplate().SetCategoryID(categoryId);
                            }

                            if (themeId[0].Equals('{') && themeId[themeId.Length - 1].Equals('}'))
                            {
                                discModel.GetDiscTemplate().SetTemplateID(themeId.Substring(1, themeId.Length - 2));
                            }
                            else
                            {
                                discModel.GetDiscTemplate().SetTemplateID(themeId);
                            }
                        }
                    }
                }
            }

            // Read independently of the disc information, so the drive letter is set whenever the
            // drive element exists under either spelling.
            driveInformation = m_xmlDocument.SelectSingleNode(XML_NODE_DRIVE_INFO, m_nsmgr);
            if (driveInformation == null)
            {
                driveInformation = m_xmlDocument.SelectSingleNode(XML_NODE_DRIVE_INFO_R, m_nsmgr);
            }

            if (driveInformation != null)
            {
                driveLetter = GetAttributeValue(driveInformation, "letter");
                discModel.DiscLetter = driveLetter;
            }

            // Returns 0 on every path that gets here; malformed attribute values surface only as
            // exceptions.
            return 0;
        }

        /// <summary>
        /// parse CONTENTSMODEL XML file
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="playlist"></param>
        /// <returns></returns>
        protected override int ParseContentsModelPart(ContentsModel contentsModel, PlaylistData playlist)
        {
            // This overload ignores both arguments and returns 0 without reading anything.
            return 0;
        }

        /// <summary>
        /// parse CONTENTSMODEL XML file
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <returns></returns>
        protected override int ParseContentsModelPart(ContentsModel contentsModel)
        {
            // Besides its initial 0, retVal is the running file ID: each accepted file gets the
            // current value and the counter then goes up by one, so IDs run 0, 1, 2 across all
            // scene lists in document order.
            int retVal = 0;
            XmlNode playListNode = null;
            string name = null;
            string type = null;
            string unit = null;
            int index;
            int fileIndex;
            bool ifVideo = false;

            MediaFileProperty mediaFileProperty;

            object[] objectArray;

            XmlNodeList contents;
            ArrayList playListItemIndexList = null;
            DiscType discType;
            XmlNode chapterNode;
            XmlNode fileNode = null;
            ArrayList videolist = null;
            ArrayList picturelist = null;
            ArrayList playList = null;

            discType = GetDiscType(m_discType);
            retVal = 0;

            // The disc type must reach the model before any playlist or file is added, so this
            // first UI step is awaited before parsing continues.
            objectArray = new object[1];
            objectArray[0] = discType;
            m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateSetDiscType(SetDiscType), contentsModel, objectArray);
            addTrayContentEvent.WaitOne();

            if (m_IsCancel)
            {
                return 0;
            }

            // Queried once before any file is read, so every AddDataToFile call sees the same
            // converted-file setting.
            if (m_reader.GetConvertedFileList())
            {
                m_isThereConvertedFile = true;
            }

            contents = m_xmlDocument.SelectNodes(XML_NODES_PLAYLISTDATA, m_nsmgr);

            // Each sceneList element is one list; its "unit" attribute decides whether chapter
            // points in its files are milliseconds or frames.
            for (index = 0; index < contents.Count; ++index)
            {
                if (m_IsCancel)
                {
                    break;
                }

                playListNode = contents[index];
                name = GetAttributeValue(playListNode, "name");

                // An empty name is passed to the model as null.
                if (name.Equals(""))
                {
                    name = null;
                }

                type = GetAttributeValue(playListNode, "type");
                unit = GetAttributeValue(playListNode, "unit");

                // On BD_VIDEO discs a content tray adds files to the tray only, and every other
                // list type becomes one MIXED playlist filled by the shared loop after this
                // if/else.
                if (m_discType == Bravenia.Model.DISC_FORMAT.BD_VIDEO)
                {
                    if (type == "contentTray")
                    {
                        for (fileIndex = 0; fileIndex < playListNode.ChildNodes.Count; ++fileIndex)
                        {
                            if (m_IsCancel)
                            {
                                break;
                            }

                            fileNode = playListNode.ChildNodes[fileIndex];

                            // Only child nodes whose InnerText is empty are treated as files; any
                            // node carrying text content is skipped.
                            if (fileNode.InnerText != "")
                            {
                                continue;
                            }

                            mediaFileProperty = new MediaFileProperty();

                            // A false result means the source file is missing; AddDataToFile has
                            // already recorded it in m_fileList, so the node just gets no ID.
                            if (AddDataToFile(fileNode, mediaFileProperty, unit, ref ifVideo, contentsModel) == false)
                            {
                                continue;
                            }

                            mediaFileProperty.ID = retVal;
                            m_contentsTray.Add(mediaFileProperty);
                            retVal = retVal + 1;
                        }

                        // Skips the shared playlist loop, so tray files are not tied to any
                        // playlist.
                        continue;
                    }
                    else
                    {
                        objectArray = new object[2];
                        objectArray[0] = FileType.MIXED;
                        objectArray[1] = name;
                        m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objectArray);
                        // The wait is needed because CreatPlayList stores the new playlist in
                        // playListData on the UI thread, and the shared loop below uses that field
                        // as its table key.
                        addTrayContentEvent.WaitOne();
                    }
                }
                else
                {
                    // For other disc types "movie" and "image" make a VIDEO or IMAGE playlist
                    // filled by the shared loop, "contentTray" only fills the tray, and any other
                    // type is split by media kind.
                    if (type == "movie")
                    {
                        objectArray = new object[2];
                        objectArray[0] = FileType.VIDEO;
                        objectArray[1] = name;
                        m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objectArray);
                        addTrayContentEvent.WaitOne();
                    }
                    else if (type == "image")
                    {
                        objectArray = new object[2];
                        objectArray[0] = FileType.IMAGE;
                        objectArray[1] = name;
                        m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objectArray);
                        addTrayContentEvent.WaitOne();
                    }
                    else if (type == "contentTray")
                    {
                        for (fileIndex = 0; fileIndex < playListNode.ChildNodes.Count; ++fileIndex)
                        {
                            if (m_IsCancel)
                            {
                                break;
                            }

                            fileNode = playListNode.ChildNodes[fileIndex];

                            if (fileNode.InnerText != "")
                            {
                                continue;
                            }

                            mediaFileProperty = new MediaFileProperty();

                            if (AddDataToFile(fileNode, mediaFileProperty, unit, ref ifVideo, contentsModel) == false)
                            {
                                continue;
                            }

                            mediaFileProperty.ID = retVal;
                            m_contentsTray.Add(mediaFileProperty);
                            retVal = retVal + 1;
                        }

                        continue;
                    }
                    else
                    {
                        // Files are sorted by the ifVideo flag AddDataToFile sets, e.g. three
                        // videos and two pictures starting at ID 4 give IDs 4 to 8, with the
                        // videos' IDs in videolist and the pictures' in picturelist.
                        videolist = new ArrayList();
                        picturelist = new ArrayList();

                        for (fileIndex = 0; fileIndex < playListNode.ChildNodes.Count; ++fileIndex)
                        {
                            fileNode = playListNode.ChildNodes[fileIndex];

                            if (fileNode.InnerText != "")
                            {
                                continue;
                            }

                            mediaFileProperty = new MediaFileProperty();

                            if (AddDataToFile(fileNode, mediaFileProperty, unit, ref ifVideo, contentsModel) == false)
                            {
                                continue;
                            }

                            mediaFileProperty.ID = retVal;
                            m_contentsTray.Add(mediaFileProperty);

                            if (ifVideo)
                            {
                                videolist.Add(retVal);
                            }
                            else
                            {
                                picturelist.Add(retVal);
                            }

                            retVal = retVal + 1;
                        }

                        // Up to two playlists with the same name are created, VIDEO first and then
                        // IMAGE, and a list with no accepted file of a kind creates no playlist of
                        // that kind.
                        if (videolist.Count > 0)
                        {
                            objectArray = new object[2];
                            objectArray[0] = FileType.VIDEO;
                            objectArray[1] = name;
                            m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objectArray);
                            addTrayContentEvent.WaitOne();
                            // Each key is the playListData just set by the awaited CreatPlayList
                            // call; Hashtable.Add throws on a null or repeated key, and exceptions
                            // here are outside the try below, so they leave the method.
                            m_playlistTable.Add(playListData, videolist);
                        }

                        if (picturelist.Count > 0)
                        {
                            objectArray = new object[2];
                            objectArray[0] = FileType.IMAGE;
                            objectArray[1] = name;
                            m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objectArray);
                            addTrayContentEvent.WaitOne();
                            m_playlistTable.Add(playListData, picturelist);
                        }

                        continue;
                    }
                }

                // Shared path for the list types that created exactly one playlist above: accepted
                // files go into both the tray and this playlist's ID list.
                playList = new ArrayList();

                for (fileIndex = 0; fileIndex < playListNode.ChildNodes.Count; ++fileIndex)
                {
                    if (m_IsCancel)
                    {
                        break;
                    }

                    chapterNode = playListNode.ChildNodes[fileIndex];

                    if (!string.IsNullOrEmpty(chapterNode.InnerText))
                    {
                        continue;
                    }

                    mediaFileProperty = new MediaFileProperty();

                    if (AddDataToFile(chapterNode, mediaFileProperty, unit, ref ifVideo, contentsModel) == false)
                    {
                        continue;
                    }

                    mediaFileProperty.ID = retVal;
                    m_contentsTray.Add(mediaFileProperty);
                    playList.Add(retVal);
                    retVal = retVal + 1;
                }

                // Added even when cancellation stopped the loop early, so a partly filled list can
                // be stored.
                m_playlistTable.Add(playListData, playList);
            }

            try
            {
                if (m_IsCancel)
                {
                    return 0;
                }

                //Add sources to tray
                objectArray = new object[1];
                // All files go to the model in one call, before any playlist is filled, so the IDs
                // in m_playlistTable refer to tray entries that already exist.
                objectArray[0] = m_contentsTray;
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToTray(AddMediaSourceToTray), contentsModel, objectArray);
                addTrayContentEvent.WaitOne();

                // AddMediaSourceToTray catches the model's exception on the UI thread and stores
                // it; rethrowing it here sends it to the catch below.
                if (m_uiException != null)
                {
                    throw m_uiException;
                }

                if (m_IsCancel)
                {
                    return 0;
                }

                ICollection playlistKeyCollection;

                // Hashtable enumeration order is not insertion order, so playlists may be filled
                // in a different order than the scene lists appear in the file.
                playlistKeyCollection = m_playlistTable.Keys;

                foreach (PlaylistData playlistData in playlistKeyCollection)
                {
                    playListItemIndexList = (ArrayList)m_playlistTable[playlistData];

                    objectArray = new object[2];
                    objectArray[0] = playListItemIndexList;
                    objectArray[1] = playlistData;

                    m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToPlayList(AddMediaSourceToPlayList), contentsModel, objectArray);
                    addTrayContentEvent.WaitOne();

                    if (m_uiException != null)
                    {
                        throw m_uiException;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the UI phase, here or in the model on the UI thread, gives
                // return code 7. Exceptions during parsing are not caught here.
                return 7;
            }

            return 0;
        }

        /// <summary>
        /// judge if Project XML file fit with current disc
        /// </summary>
        /// <returns></returns>
        protected override bool JudgeProjectType()
        {
            // Accepts every project file without checking it.
            return true;
        }

        /// <summary>
        /// parse
        /// </summary>
        /// <param name="fileNode"></param>
        /// <param name="file"></param>
        /// <param name="unit"></param>
        /// <param name="ifVideo"></param>
        /// <param name="contentsModel"></param>
        /// <returns></returns>
        private bool AddDataToFile(XmlNode fileNode, MediaFileProperty file, string unit, ref bool ifVideo, ContentsModel contentsModel)
        {
            string fileFullPath = null;
            Chapter codeVideoChpter;
            XmlNode chapterNode;
            MediaFileProperty mediaFileProperty;          
            FileInfo fInfo = null;
            VideoInfo videoInfo = null;            
            Collection<Chapter> videoCutList;
            tagFileInfo fInfoTest;
            tagFileInfo fInfoConvertTest = null;
            bool result;

            int index;
            int inPoint;
            int outPoint;
            XmlNode pictureInfoNode;
            XmlNode yearInfoNode;
            XmlNode infoNode;
            XmlNodeList chapterNodeList;
            float videoFrameRate;
            string state;
            bool isDelete;
            bool isConvert;
            string takenTime = null;

            // The file element's sourcePath is both the file to check on disk and the key used
            // below with contentsModel.GetFileProp and the content-info query.
            fileFullPath = GetAttributeValue(fileNode, "sourcePath");

            fInfo = new FileInfo(fileFullPath);

            using (videoInfo = new VideoInfo())
            {
                isConvert = false;

                // A missing file is recorded as CONTENT_NOT_EXIST and gives false before any
                // chapter or date is read; every other path returns true unless an exception
                // escapes.
                if (fInfo.Exists)
                {
                    // Set through the ref parameter so the caller can sort the file into a video
                    // or picture playlist.
                    ifVideo = MediaFileManager.GetInstance().IsVideo(fileFullPath);


                    // .dvr-ms and .gif files (compared in lower case) take the conversion path; a
                    // .gif is also marked IMAGE, and PreConvertedPath always keeps the original
                    // path.
                    if (fInfo.Extension.ToLower().Equals(".dvr-ms") || fInfo.Extension.ToLower().Equals(".gif"))
                    {
                        if (fInfo.Extension.ToLower().Equals(".gif"))
                        {
                            file.Type = FileType.IMAGE;
                        }

                        // With no converted-file list, the file is flagged NEED_CONVERTED and
                        // FileFullPath is left unset.
                        if (m_isThereConvertedFile == false)
                        {
                            fInfoConvertTest = new tagFileInfo();
                            fInfoConvertTest.filePath = fileFullPath;
                            fInfoConvertTest.fileType = enumFileType.NEED_CONVERTED;
                            m_fileList.Add(fInfoConvertTest);
                        }
                        else
                        {
                            string iconFullPath = "";
                            // With a list, a converted copy found by m_reader becomes
                            // FileFullPath; if none is found the file is flagged NEED_CONVERTED
                            // and isConvert is set, which later stops copying cut values from the
                            // model.
                            if (m_reader.SearchConvertedFile(fileFullPath, ref iconFullPath, ifVideo) == false)
                            {
                                fInfoTest = new tagFileInfo();
                                fInfoTest.filePath = fileFullPath;
                                fInfoTest.fileType = enumFileType.NEED_CONVERTED;
                                m_fileList.Add(fInfoTest);
                                isConvert = true;
                            }
                            else
                            {
                                file.FileFullPath = iconFullPath;
                            }
                        }

                        file.PreConvertedPath = fileFullPath;
                    }
                    else
                    {
                        file.FileFullPath = fileFullPath;
                    }

                    result = true;
                }
                else
                {
                    fInfoTest = new tagFileInfo();
                    fInfoTest.filePath = fileFullPath;
                    fInfoTest.fileType = enumFileType.CONTENT_NOT_EXIST;
                    m_fileList.Add(fInfoTest);
                    return false;
                }

                // Cut
                videoCutList = new Collection<Chapter>();

                // Search every item in path with a certain name
                chapterNodeList = fileNode.ChildNodes;


                // Looked up by the source path, not by any converted path, and read inside the
                // loop for the frame rate.
                mediaFileProperty = contentsModel.GetFileProp(fileFullPath);
                for (index = 0; index < chapterNodeList.Count; ++index)
                {
                    codeVideoChpter = new Chapter();
                    chapterNode = chapterNodeList[index];

                    if (chapterNode.InnerText != "")
                    {
                        continue;
                    }

                    // Convert.ToInt32 throws FormatException on an empty or non-numeric attribute,
                    // which ends the parse of this file and of the scene list loop.
                    inPoint = Convert.ToInt32(GetAttributeValue(chapterNode, "inPoint"));
                    outPoint = Convert.ToInt32(GetAttributeValue(chapterNode, "outPoint"));
                    state = GetAttributeValue(chapterNode, "state");
                    isDelete = false;

                    // Only state "0" keeps a segment; any other value, including empty, marks it
                    // as cut.
                    if (state == "0")
                    {
                        isDelete = false;
                    }
                    else
                    {
                        isDelete = true;
                    }

                    // Cast to float before dividing, e.g. 30000 / 1001 gives about 29.97 fps; with
                    // a zero base this gives infinity or NaN rather than an exception.
                    videoFrameRate = (float)mediaFileProperty.Framerate / (float)mediaFileProperty.FramerateBase;


                    // With unit "msec" the millisecond values are kept in StartSec and EndSec and
                    // the frame positions are computed from them; any other unit takes the values
                    // as frame positions directly.
                    if (unit == "msec")
                    {
                        codeVideoChpter.StartSec = inPoint;
                        codeVideoChpter.EndSec = outPoint;

                        // Get the frames
                        codeVideoChpter.StartPosition = DivisionFormatConverter.ConvertMsecToFrame(inPoint, videoFrameRate);
                        codeVideoChpter.EndPosition = DivisionFormatConverter.ConvertMsecToFrame(outPoint, videoFrameRate);
                    }
                    else
                    {
                        codeVideoChpter.StartPosition = inPoint;
                        codeVideoChpter.EndPosition = outPoint;
                    }

                    codeVideoChpter.CutState = isDelete;

                    videoCutList.Add(codeVideoChpter);
                }


                if (videoCutList.Count > 0)
                {
                    // Set cut-in value and cut-out value
                    file.AddChapter(videoCutList);

                    // Avoid to override the saved values by calling VideoCutFilter's lazy initializer
                    if (isConvert == false)
                    {
                        file.OutPointFrame = mediaFileProperty.OutPointFrame;
                        file.OriDuration = mediaFileProperty.Duration;

                        file.Duration = file.OriDuration;

                        contentsModel.UpdateVideoCutInfo(file);
                    }
                }


                // The path is placed between double quotes in the XPath, so a path containing a
                // double quote cannot be matched.
                pictureInfoNode = m_xmlDocument.SelectSingleNode(XML_NODE_CONTENTINFO + fileFullPath + "\"]", m_nsmgr);

                if (pictureInfoNode != null)
                {
                    // The date is taken from the first child of the first child of the content
                    // element, and the 'T' between date and time is replaced by a space before
                    // Convert.ToDateTime parses it with the current culture.
                    infoNode = pictureInfoNode.ChildNodes[0];
                    yearInfoNode = infoNode.ChildNodes[0];
                    takenTime = GetAttributeValue(yearInfoNode, "dateTime").Replace('T', ' ');
                    DateTime takenTimetemp = Convert.ToDateTime(takenTime);
                    file.TakenTime = GetUSCultureDateTime(takenTimetemp);
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// set disc format type
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="discType"></param>
        private void SetDiscType(ContentsModel contentsModel, DiscType discType)
        {
            // Pattern shared by the UI-side methods: on the dispatcher thread they change the
            // model and then Set addTrayContentEvent to release the waiting parser; on any other
            // thread they post themselves to the dispatcher again instead.
            if (m_uiDispatcher.CheckAccess())
            {
                contentsModel.SetDiscType(discType);
                addTrayContentEvent.Set();
            }
            else
            {
                object[] objects = new object[1];
                objects[0] = discType;
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateSetDiscType(SetDiscType), contentsModel, objects);
            }
        }

        /// <summary>
        /// Add media source to tray
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="contentsTray"></param>
        private void AddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray)
        {
            // The error returned through ref is not examined here; only an exception counts as a
            // failure.
            SourceAddError error = default(SourceAddError);
            if (m_uiDispatcher.CheckAccess())
            {
                try
                {
                    contentsModel.AddMediaSource(contentsTray, null, false, true, ref error);
                }
                catch (Exception ex)
                {
                    m_uiException = ex;
                }
                // Set even when the model threw, so the parser always wakes and can see
                // m_uiException.
                addTrayContentEvent.Set();
            }
            else
            {
                object[] objects = new object[1];
                objects[0] = contentsTray;
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToTray(AddMediaSourceToTray), contentsModel, objects);
            }
        }

        /// <summary>
        /// Create play list
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="playlistType"></param>
        /// <param name="name"></param>
        private void CreatPlayList(ContentsModel contentsModel, FileType playlistType, string name)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                // Publishes the new playlist through playListData before signalling, so the parser
                // reads it only after the wait returns.
                playListData = contentsModel.CreatePlaylist(playlistType, name, false);
                addTrayContentEvent.Set();
            }
            else
            {
                object[] objects = new object[2];
                objects[0] = playlistType;
                objects[1] = name;
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateCreatPlayList(CreatPlayList), contentsModel, objects);
            }
        }

        /// <summary>
        /// Add media source to play list
        /// </summary>
        /// <param name="contentsModel"></param>
        /// <param name="playList"></param>
        /// <param name="pl"></param>
        private void AddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList, PlaylistData pl)
        {
            if (m_uiDispatcher.CheckAccess())
            {
                try
                {
                    contentsModel.AddMediaFile(playList, pl, false);
                }
                catch (Exception ex)
                {
                    m_uiException = ex;
                }
                // Cleared after the model call, whether or not it threw, before the parser is
                // released.
                playListData = null;
                addTrayContentEvent.Set();
            }
            else
            {
                object[] objects = new object[2];
                objects[0] = playList;
                objects[1] = pl;
                m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new UpdateAddMediaSourceToPlayList(AddMediaSourceToPlayList), contentsModel, objects);
            }
        }
        #endregion

        #region System.Object Members

        /// <summary>
        /// When disposing is true, the reader and collections are released, and the finally makes
        /// sure base.Dispose(true) runs even if CleanUp throws; when false, only the base class is
        /// called and managed fields are not touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            bool disposeFlag;
            disposeFlag = disposing;

            if (disposeFlag)
            {
                try
                {
                    CleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
    }


    /// <summary>
    /// Holds a source path with in and out points, starting as an empty path and zero points.
    /// </summary>
    public class EstimateVideoData
    {
        public string sourcePath;
        public long inPoint;
        public long outPoint;

        public EstimateVideoData()
        {
            sourcePath = string.Empty;
            inPoint = 0;
            outPoint = 0;
        }
    }

    /// <summary>
    /// Holds only a source path, starting empty.
    /// </summary>
    public class EstimatePictureData
    {
        public string sourcePath;

        public EstimatePictureData()
        {
            sourcePath = string.Empty;
        }
    }
}
