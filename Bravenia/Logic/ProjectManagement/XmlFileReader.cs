/*
 * Turns a project XML file into in-memory model objects. ReadXmlFile streams the file with an
 * XmlTextReader and builds a PreviewDefinition. It sends each start and end tag to a private
 * Get…NodesData helper, which reads attributes from the reader's current node, so the helpers only
 * make sense while ReadXmlFile is positioned on that element. GetFileList, GetMediaFileInfo and
 * GetErrorMessage instead load the whole file into one shared XmlDocument and walk it by position
 * and name. Missing matching ids come from a per-instance counter that counts down from -1 and is
 * never reset, so ids stay distinct across repeated calls on one instance.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.ObjectModel;
using Bravenia.Utility;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// プロジェクトファイルのデータをXmlから読み込むクラス
    /// </summary>
    public class XmlFileReader : IDisposable
    {
        /// <summary>
        /// DOM shared by GetFileList, GetMediaFileInfo and GetErrorMessage. Each call's Load
        /// replaces whatever an earlier call left, so the document always holds the last file
        /// loaded.
        /// </summary>
        private XmlDocument m_readerDocument;
        /// <summary>
        /// Streaming reader of the current ReadXmlFile call. Every Get…NodesData helper reads
        /// through its current node. It is closed when that call ends and replaced on the next
        /// call.
        /// </summary>
        private XmlTextReader m_reader;

        /// <summary>
        /// Next id handed out when a PlayList-type MenuFolder, a Chapter, a TitleEditCommand or a
        /// ThumbnailEditCommand has no matchingId. Post-decrement gives -1 first, then -2, -3 and
        /// so on, so generated ids are negative and differ from each other.
        /// </summary>
        protected int m_matchid;

        /// <summary>
        /// constructor
        /// </summary>
        public XmlFileReader()
        {
            m_readerDocument = null;

            m_readerDocument = new XmlDocument();

            // With no resolver, loading does not fetch external DTDs or entities that a project
            // file refers to. ReadXmlFile gives its XmlTextReader the same setting.
            m_readerDocument.XmlResolver = null;

            m_matchid = -1;

            m_reader = null;
        }

        /// <summary>
        /// Calls Dispose only if the document's runtime type implements IDisposable; otherwise
        /// nothing happens. The streaming reader is not handled here, because ReadXmlFile closes it
        /// in its own finally block.
        /// </summary>
        private void DisposeDocument()
        {
            if (m_readerDocument != null)
            {
                IDisposable disposable = m_readerDocument as IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Project fileを取得する
        /// </summary>
        /// <param name="filePath">Project fileのディレクトリ</param>
        public PreviewDefinition ReadXmlFile(string filePath)
        {
            // A null path or a path with no file behind it gives null rather than an exception.
            // That is the same result a caller gets from a file that fails to parse.
            if (null == filePath)
            {
                return null;
            }

            FileInfo fi = new FileInfo(filePath);

            if (!fi.Exists)
            {
                return null;
            }

            // The reader is opened outside the try block, but the finally block below closes it on
            // both the normal and the failing path.
            m_reader = new XmlTextReader(filePath); 

            if (null == m_reader)
            {
                return null;
            }

            // Matches the document's setting, so the stream reader does not fetch external
            // resources either.
            m_reader.XmlResolver = null;

            // Only three results reach the preview: the content tray, the playlist data and the
            // top-level menu folder list. Every other object built below is reachable only through
            // one of these.
            PreviewDefinition preview = new PreviewDefinition();

            ContentTray newContentTray = null;
            PlayListData newPlayListData = null;
            Collection<MenuFolder> newMenuFolderList = null;

            // Current-element slots. Each holds the object most recently opened for its tag, so
            // child elements know where to attach. ContentDef, ChapterList and PlayList are
            // cleared on their end tags; the others stay set until the next element of the same
            // kind replaces them.
            ContentsDef newContentDef = null;
            ChapterList newChapterList = null;
            PlayList newPlayList = null;
            MenuFolder newMenuFolder = null;
            // Stack of open MenuFolder elements. The last entry is the innermost open folder,
            // which Image, Option, Parts and nested MenuFolder elements attach to.
            Collection<MenuFolder> menuFolderListIsWorking = new Collection<MenuFolder>();
            // True until the first MenuFolder is seen. That folder alone starts the list that ends
            // up in the preview.
            bool menuFolderIsWorking = true;
            Option newOption = null;
            // Stack of open SubOption elements, used the same way as the folder stack: the last
            // entry receives nested SubOptions and commands.
            Collection<SubOption> subOptionListIsWorking = new Collection<SubOption>();
            Command newCommand = null;
            Command newPartsCommand = null;
            SlideShowInformation newSlideShowInformation = null;
            Rects newRect = null;
            CommandData newCommandData = null;
            TransitCommand newTransitCommand = null;
            ThumbnailEditCommand newThumbnailEditCommand = null;
            DiscTitleEditCommand newDiscTitleEditCommand = null;
            TitleEditCommand newTitleEditCommand = null;
            // Stack of open Parts elements. Rect, CommandData and the edit commands pick their
            // target from its last entry.
            Collection<Parts> partsListIsWorking = new Collection<Parts>();
            Collection<Parts> newPartsList = null;
            // Tells PlayCommand, SlideShowInformation and PlayContents whether they belong to a
            // part (true after any Parts) or to the current Option (an Option start tag sets it
            // back to false).
            bool isPartsElem = false;
            // Set again by each MenuFolder. Only the first Parts after it starts newPartsList and is
            // attached to that folder.
            bool partsIsWorking = true;
            Parts newParts = null;
            Parts parentParts = null;

            // Holds the parse error text, but nothing reads it after the catch block, which gives
            // null.
            string message = null;
            try
            {
                // Read visits every node in document order as a flat sequence, so nesting is
                // rebuilt only through the slots and stacks above. A known element nested inside
                // an unknown one is therefore still handled.
                while (m_reader.Read())
                {
                    // Only start and end tags matter. Text, comments, whitespace and declarations
                    // fall to the default branch and are skipped.
                    switch (m_reader.NodeType)
                    {
                        default:
                            continue;

                        case XmlNodeType.Element:
                            // Names are compared exactly, case and any prefix included. An element
                            // whose name matches none of these branches is ignored along with its
                            // attributes.
                            if (m_reader.Name == "ContentTray")
                            {
                                // Passed by ref so that a non-empty ContentTray replaces the slot;
                                // later ContentDef elements are added to the tray held there.
                                GetContentTrayNodesData(ref newContentTray);
                                continue;
                            }
                            else
                            if (m_reader.Name == "ContentDef")
                            {
                                // Each ContentDef is added to the current tray. If no tray has
                                // been opened yet, it is still built and held in the slot for its
                                // children, but it reaches no result.
                                GetContentDefNodesData(newContentTray, ref newContentDef);
                                continue;
                            }
                            else
                            if (m_reader.Name == "Source")
                            {
                                // Source, OnlineSource and Metadata write onto the current
                                // ContentDef, so each only takes effect between a non-empty
                                // ContentDef's start and end tags.
                                GetSourceNodesData(newContentDef);
                                continue;
                            }
                            else
                            if (m_reader.Name == "OnlineSource")
                            {
                                GetOnlineSourceNodesData(newContentDef);
                                continue;
                            }
                            else
                            if (m_reader.Name == "Metadata")
                            {
                                GetMetadata(newContentDef);
                                continue;
                            }
                            else
                            if (m_reader.Name == "ChapterList")
                            {
                                // The new list becomes the content's chapter list and the slot
                                // that following Chapter elements fill.
                                GetChapterListNodesData(newContentDef, ref newChapterList);
                                continue;
                            }
                            else
                            if (m_reader.Name == "Chapter")
                            {
                                GetChapterNodesData(newChapterList);
                                continue;
                            }
                            else
                            if (m_reader.Name == "PlayListData")
                            {
                                // Passed by ref like the tray; PlayList elements that follow are
                                // added to the list held in this slot.
                                GetPlayListNodesData(ref newPlayListData);
                                continue;
                            }
                            else
                            if (m_reader.Name == "PlayList")
                            {
                                // The slot receives the new playlist so its Content children can
                                // attach; it is cleared again at </PlayList>.
                                GetPlayNodesData(newPlayListData, ref newPlayList);
                                continue;
                            }
                            else
                            if (m_reader.Name == "Content")
                            {
                                GetContentNodesData(newPlayList);
                                continue;
                            }
                            else
                            if (m_reader.Name == "MenuFolder")
                            {
                                // Every MenuFolder tag gets a fresh folder, whose attributes are
                                // read before it is placed in the tree.
                                newMenuFolder = new MenuFolder();

                                GetMenuFolderNodesData(newMenuFolder);

                                // The first Parts of each folder is that folder's part.
                                partsIsWorking = true;

                                // The first folder in the file becomes the only top-level entry.
                                // Every later folder is added to the innermost open folder, and
                                // one met while no folder is open is attached nowhere. Example:
                                // <MenuFolder id="1"><MenuFolder id="2"/></MenuFolder> gives a
                                // list holding folder 1, whose menuFolderList holds folder 2.
                                if (menuFolderIsWorking)
                                {
                                    newMenuFolderList = new Collection<MenuFolder>();

                                    newMenuFolderList.Add(newMenuFolder);

                                    menuFolderIsWorking = false;
                                }
                                else
                                {
                                    if (menuFolderListIsWorking.Count > 0)
                                    {
                                        menuFolderListIsWorking[menuFolderListIsWorking.Count - 1].menuFolderList.Add(newMenuFolder);
                                    }
                                }
                                // XmlTextReader produces no EndElement for a self-closing element,
                                // so pushing it would leave the stack one entry too deep. Only
                                // folders with content are pushed, and each is popped at its end
                                // tag.
                                if (!m_reader.IsEmptyElement)
                                {
                                    //<MenuFolder/>が無い時　追加する
                                    menuFolderListIsWorking.Add(newMenuFolder);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "Image")
                            {
                                // The image goes to the innermost open folder; a second Image in
                                // the same folder replaces the first.
                                GetImageNodesData(menuFolderListIsWorking);
                                continue;
                            }
                            else
                            if (m_reader.Name == "Option")
                            {
                                // Starting an Option switches PlayCommand and its children back to
                                // the option side until the next Parts.
                                isPartsElem = false;
                                GetOptionNodesData(menuFolderListIsWorking, ref newOption);
                                continue;
                            }
                            else
                            if (m_reader.Name == "SubOption")
                            {
                                // SubOptions hang under the current Option, or under the innermost
                                // open SubOption when one is open.
                                GetSubOptionNodesData(subOptionListIsWorking, newOption);
                                continue;
                            }
                            else
                            if (m_reader.Name == "PlayCommand")
                            {
                                // On the parts side, the command is stored in the CommandData of
                                // the current part, which is attached first if it has none.
                                if (!isPartsElem)
                                {
                                    // Commands here go to the innermost open SubOption if any,
                                    // otherwise to the current Option, and newCommand becomes the
                                    // target of the SlideShowInformation and PlayContents that
                                    // follow.
                                    GetCommandNodesData(newOption, subOptionListIsWorking, ref newCommand);
                                }
                                else
                                {
                                    GetCommandDataNodesData(partsListIsWorking, ref newCommandData);
                                    GetPlayCommandNodesData(newCommandData, ref newPartsCommand);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "SlideShowInformation")
                            {
                                // Whichever command was built last on the active side receives the
                                // slide show. The new info also becomes the slot that following
                                // Audio elements fill.
                                if (!isPartsElem)
                                {
                                    GetSlideShowInfoData(newCommand, ref newSlideShowInformation);
                                }
                                else
                                {
                                    GetSlideShowInfoData(newPartsCommand, ref newSlideShowInformation);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "Audio")
                            {
                                // Audio entries are added to the most recent SlideShowInformation,
                                // whichever side it was attached to.
                                GetAudioData(newSlideShowInformation);
                                continue;
                            }
                            else
                            if (m_reader.Name == "PlayContents")
                            {
                                if (!isPartsElem)
                                {
                                    // PlayContents accumulate on the active side's current
                                    // command, so several can belong to one PlayCommand.
                                    GetPlayContentsData(newCommand);
                                }
                                else
                                {
                                    GetPlayContentsData(newPartsCommand);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "Parts")
                            {
                                // From here on, PlayCommand and its children are treated as part
                                // of a part until an Option start tag resets this.
                                isPartsElem = true;

                                newParts = new Parts();

                                // Only fills in empty rect, commandData and partsList members; a
                                // Parts tag's own attributes are not read.
                                GetPartsNodesData(newParts);

                                // Taking the first branch also clears the flag, so within one
                                // MenuFolder all later Parts go to the nesting branch, even after
                                // the first part has closed.
                                if (partsIsWorking)
                                {
                                    newPartsList = new Collection<Parts>();
                                    
                                    newPartsList.Add(newParts);

                                    partsIsWorking = false;

                                    if (menuFolderListIsWorking.Count > 0)
                                    {
                                        // The folder's first Parts becomes the part of the
                                        // innermost open folder. It is also held in newPartsList,
                                        // which is never copied into the preview.
                                        menuFolderListIsWorking[menuFolderListIsWorking.Count - 1].parts = newParts;
                                    }
                                }
                                else
                                {
                                    // Later Parts are nested under the innermost open part.
                                    if (partsListIsWorking.Count > 0)
                                    {
                                        // Example: inside an open part P, each child Parts is
                                        // added to P.partsList. A self-closing child is not
                                        // pushed, so its siblings also go to P.
                                        parentParts = partsListIsWorking[partsListIsWorking.Count - 1];

                                        parentParts.partsList.Add(newParts);
                                    }
                                }
                                // Same reason as for folders: only parts with content are pushed,
                                // because only they produce a matching end tag.
                                if (!m_reader.IsEmptyElement)
                                {
                                    //<Parts/>が無い時　追加する
                                    partsListIsWorking.Add(newParts);
                                    continue;
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "Rect")
                            {
                                // The rect values land on a part chosen from the top of the parts
                                // stack; see GetRectNodesData for the rule.
                                GetRectNodesData(partsListIsWorking, newRect);
                                continue;
                            }
                            else
                            if (m_reader.Name == "CommandData")
                            {
                                // Makes sure the chosen part has a CommandData and points
                                // newCommandData at it for the edit commands that follow.
                                GetCommandDataNodesData(partsListIsWorking, ref newCommandData);
                                continue;
                            }
                            else
                            if (m_reader.Name == "TitleEditCommand")
                            {
                                // Every edit command goes to the CommandData of the current part,
                                // so the commands of one part are kept together.
                                GetCommandDataNodesData(partsListIsWorking, ref newCommandData);

                                GetTitleEditCommandNodesData(newCommandData, ref newTitleEditCommand);
                                continue;
                            }
                            else
                            if (m_reader.Name == "DiscTitleEditCommand")
                            {
                                GetCommandDataNodesData(partsListIsWorking, ref newCommandData);

                                GetDiscTitleEditCommandNodesData(newCommandData, ref newDiscTitleEditCommand);
                                continue;
                            }
                            else
                            if (m_reader.Name == "ThumbnailEditCommand")
                            {
                                GetCommandDataNodesData(partsListIsWorking, ref newCommandData);

                                GetThumbnailEditCommandNodesData(newCommandData, ref newThumbnailEditCommand);
                                continue;
                            }
                            else
                            if (m_reader.Name == "TransitCommand")
                            {
                                GetCommandDataNodesData(partsListIsWorking, ref newCommandData);

                                GetTransitCommandNodesData(newCommandData, ref newTransitCommand);
                                continue;
                            }
                            // Any element name not handled above ends up here and is skipped.
                            continue;

                        // End tags clear slots or pop stacks so that later siblings do not attach
                        // to a finished element.
                        case XmlNodeType.EndElement:
                            // After </ContentDef>, a Source, OnlineSource or Metadata finds a null
                            // content and is dropped by its helper. A ChapterList still gets a
                            // list, but that list is attached nowhere.
                            if (m_reader.Name == "ContentDef")
                            {
                                newContentDef = null;
                                continue;
                            }
                            else
                            if (m_reader.Name == "ChapterList")
                            {
                                // Chapters after </ChapterList> find a null list and are dropped
                                // by GetChapterNodesData.
                                newChapterList = null;
                                continue;
                            }
                            else
                            if (m_reader.Name == "PlayList")
                            {
                                // Content elements after </PlayList> find a null playlist and are
                                // dropped by GetContentNodesData.
                                newPlayList = null;
                                continue;
                            }
                            else
                            if (m_reader.Name == "MenuFolder")
                            {

                                // Popping makes the parent folder innermost again, so later
                                // siblings attach to it. The count check keeps a stray end tag
                                // from throwing.
                                if (menuFolderListIsWorking.Count > 0)
                                {
                                    menuFolderListIsWorking.RemoveAt(menuFolderListIsWorking.Count - 1);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "contents")
                            {
                                // Closing contents or Option changes nothing. In particular,
                                // newOption and isPartsElem keep their values after </Option>.
                                continue;
                            }
                            else
                            if (m_reader.Name == "Option")
                            {
                                continue;
                            }
                            else
                            if (m_reader.Name == "SubOption")
                            {
                                // Pops the innermost SubOption, so commands after it go to the
                                // enclosing SubOption, or to the Option when none is left.
                                if (subOptionListIsWorking.Count > 0)
                                {
                                    subOptionListIsWorking.RemoveAt(subOptionListIsWorking.Count - 1);
                                }
                                continue;
                            }
                            else
                            if (m_reader.Name == "Parts")
                            {
                                // Every non-empty Parts was pushed at its start tag, and the
                                // reader rejects unbalanced tags, so the stack holds an entry for
                                // this end tag.
                                partsListIsWorking.RemoveAt(partsListIsWorking.Count - 1);
                                continue;
                            }
                            continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be read to its end gives no preview.
                message = ex.Message;
                return null;
            }
            finally
            {
                // Runs on success and on failure. Afterwards m_reader still refers to the closed
                // reader until the next call replaces it.
                if (m_reader != null)
                {
                    m_reader.Close();
                }
            }

            // Each of these stays null if its element never appeared or was self-closing.
            preview.contentTray = newContentTray;
            preview.playListData = newPlayListData;
            preview.menuFolderList = newMenuFolderList;

            return preview;
        }

        /// <summary>
        /// Project fileからfileのListを取得する
        /// </summary>
        /// <param name="filePath">Project fileのディレクトリ</param>
        public ArrayList GetFileList(string filePath)
        {
            // Returns an ArrayList whose entry 0 is an ArrayList of ImportedFileInfo, one per
            // child of the root's contents element. It is followed by one ImportedFileInfo per
            // sceneList element that comes after contents among the root's children. Returns null
            // for a null path, a file that fails to load, or a root without contents.
            if (null == filePath)
            {
                return null;
            }

            try
            {
                // Load failures are turned into a null result; errors while walking the loaded
                // nodes below are not caught here.
                m_readerDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                string message = ex.Message;

                return null;
            }
            XmlElement root = m_readerDocument.DocumentElement;

            if (null == root)
            {
                return null;
            }

            // A bare name in SelectSingleNode matches only direct children of the root, and the
            // first contents element wins.
            XmlNode contentNodes = root.SelectSingleNode("contents");

            if (null == contentNodes)
            {
                return null;
            }

            ArrayList nListAll = new ArrayList();

            ArrayList fileList = new ArrayList();

            XmlNode node = null;
                XmlNode nodeProperty = null;
                XmlNode nodeMenuFolderInfo = null;

            for (int i = 0; i < contentNodes.ChildNodes.Count; i += 1)
            {
                node = contentNodes.ChildNodes[i];

                if (null == node)
                {
                    continue;
                }

                ImportedFileInfo info = new ImportedFileInfo();

                // Each child of contents must carry sourcePath. This line is outside the try, so a
                // child without it throws to the caller.
                info.FilePath = node.Attributes["sourcePath"].Value;

                // GroupGuid comes from the first child's groupGuid or, when that attribute is
                // absent, from the groupGuid of that child's own first child. Example: <c
                // sourcePath="a"><p><m groupGuid="g"/></p></c> gives GroupGuid "g". A content
                // element with no children leaves GroupGuid unset.
                nodeProperty = node.FirstChild;

                if (null != nodeProperty)
                {
                    if (null == nodeProperty.Attributes["groupGuid"])
                    {
                        nodeMenuFolderInfo = nodeProperty.FirstChild;
                        if (null != nodeMenuFolderInfo)
                        {
                            info.GroupGuid = nodeMenuFolderInfo.Attributes["groupGuid"].Value;
                            nodeMenuFolderInfo = null;
                        }
                    }
                    else
                    {
                        info.GroupGuid = nodeProperty.Attributes["groupGuid"].Value;
                    }


                    nodeProperty = null;
                }

                // Every child is added in document order, whether or not a group guid was found.
                fileList.Add(info);

                node = null;
            }
            nListAll.Add(fileList);

            XmlNode elem = null;
            XmlNode ArrNodes = null;
            String typeAttr = null;
            String _filePath = null;
            
            
            ImportedFileInfo data = null;
            ArrayList files = null;



            // Only siblings after contents are scanned, so a sceneList placed before contents is
            // not picked up.
            elem = contentNodes.NextSibling;

            while (null != elem)
            {
                //sceneListかどうか
                string ename = elem.Name;
                // Other sibling element names are passed over without effect.
                if (ename == "sceneList")
                {
                    // Each sceneList becomes one ImportedFileInfo carrying its type, its name and
                    // the sourcePath of every child. The type and name attributes must be present,
                    // or the attribute lookup throws.
                    data = new ImportedFileInfo();

                    //list作成
                    files = new ArrayList();

                    //type属性
                    typeAttr = elem.Attributes["type"].Value;
                    //typeが映像なら
                    if (typeAttr == "movie")
                    {
                        data.Type = FileType.Movie;
                    }
                    //typeが静止画なら
                    else if (typeAttr == "image")
                    {
                        data.Type = FileType.Image;
                    }
                    //typeが映像と静止画なら
                    else if (typeAttr == "movieAndImage")
                    {
                        data.Type = FileType.MovieAndImage;
                    }
                    else
                    {
                        // Any other type value, including a different letter case of the three
                        // above, maps to FileType.None.
                        data.Type = FileType.None;
                    }

                    data.PlaylistName = elem.Attributes["name"].Value;

                    // Files receives plain path strings in child order, unlike entry 0, which
                    // holds ImportedFileInfo objects.
                    for (int i = 0; i < elem.ChildNodes.Count; i += 1)
                    {
                        ArrNodes = elem.ChildNodes[i];

                        if (null != ArrNodes)
                        {
                            _filePath = "";

                            _filePath = ArrNodes.Attributes["sourcePath"].Value;

                            files.Add(_filePath);

                            ArrNodes = null;
                        }
                    }

                    data.Files = files;

                    // Appended after the contents list, so index 1 holds the first sceneList,
                    // index 2 the second, and so on.
                    nListAll.Add(data);
                }

                elem = elem.NextSibling;
            }
            return nListAll;
        }

        /// <summary>
        /// Project fileからmediaFilePropertyを取得する
        /// </summary>
        /// <param name="filePath">Project fileのディレクトリ</param>
        /// <param name="mediaFileProperty">MediaFileProperty</param>
        public bool GetMediaFileInfo(MediaFileProperty mediaFileProperty, string filePath)
        {
            // Fills mediaFileProperty from the first media entry: the path comes from sourcePath,
            // and the chapters from its children. On null input, a load failure or missing nodes,
            // it returns false before touching the property.
            if (null == mediaFileProperty || null == filePath)
            {
                return false;
            }

            try
            {
                m_readerDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                string message = ex.Message;

                return false;
            }
            XmlElement root = m_readerDocument.DocumentElement;

            if (null == root)
            {
                return false;
            }

            // Nodes are taken by position, not by name: the root's first child, then that node's
            // first child. Only that single media entry is read.
            XmlNode mediasNodes = root.FirstChild;

            if (null == mediasNodes)
            {
                return false;
            }

            XmlNode mediaNode = mediasNodes.FirstChild;

            if (null == mediaNode)
            {
                return false;
            }

            Collection<Bravenia.Model.Chapter> chapters = new Collection<Bravenia.Model.Chapter>();

            // Written before the chapter loop, so if a conversion in the loop throws, the caller
            // is left with the path set and no chapters added.
            mediaFileProperty.FileFullPath = mediaNode.Attributes["sourcePath"].Value;

            XmlAttribute attData = null;

            // Every child node of the media entry becomes one chapter, in document order.
            for (int i = 0; i < mediaNode.ChildNodes.Count; i += 1)
            {
                Bravenia.Model.Chapter chapterItem = new Bravenia.Model.Chapter();

                attData = mediaNode.ChildNodes[i].Attributes["inPoint"];

                if (null != attData)
                {
                    // An absent inPoint or outPoint leaves the chapter's position at its default.
                    // A non-numeric value makes Convert.ToInt64 throw.
                    chapterItem.StartPosition = Convert.ToInt64(attData.Value);
                }

                attData = mediaNode.ChildNodes[i].Attributes["outPoint"];

                if (null != attData)
                {
                    chapterItem.EndPosition = Convert.ToInt64(attData.Value);
                }

                attData = mediaNode.ChildNodes[i].Attributes["state"];

                // CutState is true only for the exact string "1"; any other value gives false. The
                // state attribute itself is required.
                chapterItem.CutState = (attData.Value == "1");

                chapters.Add(chapterItem);
            }
            // All chapters are handed over in a single AddChapter call after the loop.
            mediaFileProperty.AddChapter(chapters);

            return true;
        }

        /// <summary>
        /// project fileからエラーメッセージを取得する
        /// </summary>
        /// <param name="filePath">Project fileのディレクトリ</param>
        /// <param name="errorType">errorType</param>
        private bool GetErrorMessage(string filePath, ref string errorType)
        {
            // Reads errorType from the first child of a direct importError child of the root.
            // Returns false for a null path, a load failure or no importError. It returns true
            // even when the attribute is absent, and errorType then keeps the value the caller
            // passed in.
            if (null == filePath)
            {
                return false;
            }

            try
            {
                m_readerDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                string message = ex.Message;

                return false;
            }
            XmlElement root = m_readerDocument.DocumentElement;

            if (null == root)
            {
                return false;
            }

            XmlNode falseData = root.SelectSingleNode("importError");

            if (null == falseData)
            {
                return false;
            }

            XmlAttribute attData = null;

            // Only the first child of importError is examined; any later entries are not read.
            falseData = falseData.FirstChild;

            attData = falseData.Attributes["errorType"];

            if (null != attData)
            {
                errorType = attData.Value;
            }
            return true;
        }

        /// <summary>
        /// Creates a tray only for a non-empty ContentTray, so &lt;ContentTray/&gt; leaves the slot
        /// as it was. A later non-empty tray replaces the earlier one, together with the
        /// ContentDefs gathered so far.
        /// </summary>
        private void GetContentTrayNodesData(ref ContentTray contentTray)
        {
            if (null == m_reader)
            {
                return;
            }

            if (!m_reader.IsEmptyElement)
            {
                contentTray = new ContentTray();

                if (null == contentTray.contensDef)
                {
                    contentTray.contensDef = new Collection<ContentsDef>();
                }
            }
        }

        /// <summary>
        /// Same rule as the tray: only a non-empty PlayListData replaces the slot, and it comes
        /// with an empty playlist collection.
        /// </summary>
        private void GetPlayListNodesData(ref PlayListData playListData)
        {
            if (null == m_reader)
            {
                return;
            }

            if (!m_reader.IsEmptyElement)
            {
                playListData = new PlayListData();

                if (null == playListData.playList)
                {
                    playListData.playList = new Collection<PlayList>();
                }
            }
        }

        /// <summary>
        /// Reads the folder attributes of the reader's current element. For id, Convert.ToInt32
        /// gives 0 when the attribute is absent and throws on non-numeric text, which makes
        /// ReadXmlFile return null. visible and selectable are true only for exactly "Yes". matchid
        /// is set only for type "PlayList", from matchingId or, when that is missing or empty, from
        /// the countdown.
        /// </summary>
        private void GetMenuFolderNodesData(MenuFolder newmenuFolder)
        {
            if (null == m_reader || null == newmenuFolder)
            {
                return;
            }

            newmenuFolder.menuFolderList = new Collection<MenuFolder>();

            string attrId = m_reader.GetAttribute("id");

            newmenuFolder.id = Convert.ToInt32(attrId);

            string attrType = m_reader.GetAttribute("type");

            if (!String.IsNullOrEmpty(attrType))
            {
                newmenuFolder.type = attrType;
                if (newmenuFolder.type == "PlayList")
                {
                    string a_matc_id = m_reader.GetAttribute("matchingId");

                    if (a_matc_id == null || a_matc_id == "")
                    {
                        newmenuFolder.matchid = m_matchid--;
                    }
                    else
                    {
                        newmenuFolder.matchid = Convert.ToInt32(a_matc_id);
                    }
                }
            }

            string attrVisible = m_reader.GetAttribute("visible");

            newmenuFolder.visible = (attrVisible == "Yes");

            string attrSelectable = m_reader.GetAttribute("selectable");

            newmenuFolder.selectable = (attrSelectable == "Yes");

            string attrCaption = m_reader.GetAttribute("caption");

            newmenuFolder.caption = attrCaption;
        }

        /// <summary>
        /// Always builds a ContentsDef and adds it to the tray when there is one. Numeric
        /// attributes become 0 when absent. For a self-closing element the ref slot is set back to
        /// null, so children of a later sibling cannot attach to it, while the object stays in the
        /// tray.
        /// </summary>
        private void GetContentDefNodesData(ContentTray contentTray, ref ContentsDef contentDef)
        {
            if (null == m_reader)
            {
                return;
            }

            contentDef = new ContentsDef();

            string attrContensId = m_reader.GetAttribute("contentId");

            contentDef.contentID = Convert.ToInt32(attrContensId);

            string attrType = m_reader.GetAttribute("type");

            contentDef.type = attrType;

            string attrInPointFrame = m_reader.GetAttribute("inPointFrame");

            contentDef.inPointFrame = Convert.ToInt32(attrInPointFrame);

            string attrOutPointFrame = m_reader.GetAttribute("outPointFrame");

            contentDef.outPointFrame = Convert.ToInt32(attrOutPointFrame);

            if (null != contentTray)
            {
                if (null != contentTray.contensDef)
                {
                    contentTray.contensDef.Add(contentDef);
                }
            }

            if (m_reader.IsEmptyElement)
            {
                contentDef = null;
            }
        }

        /// <summary>
        /// Each Source replaces the content's previous one, so the last Source inside a ContentDef
        /// wins; filePath may be null.
        /// </summary>
        private void GetSourceNodesData(ContentsDef contentDef)
        {
            if (null == m_reader || null == contentDef)
            {
                return;
            }

            Source source = new Source();

            string attrFilePath = m_reader.GetAttribute("filePath");

            source.filePath = attrFilePath;

            contentDef.source = source;
        }

        /// <summary>
        /// serviceId and index are converted to int (0 when absent), while playListId is kept as
        /// the raw string. A later OnlineSource replaces an earlier one.
        /// </summary>
        private void GetOnlineSourceNodesData(ContentsDef contentDef)
        {
            if (null == m_reader || null == contentDef)
            {
                return;
            }

            OnlineSource onlineSource = new OnlineSource();

            string attrServiceId = m_reader.GetAttribute("serviceId");

            onlineSource.serviceId = Convert.ToInt32(attrServiceId);

            string attrPlayListId = m_reader.GetAttribute("playListId");

            onlineSource.playListId = attrPlayListId;

            string attrIndex = m_reader.GetAttribute("index");

            onlineSource.index = Convert.ToInt32(attrIndex);

            contentDef.onlineSource = onlineSource;
        }

        /// <summary>
        /// Always builds a list, even when no content is open. The new list replaces any earlier
        /// chapter list on the content. A self-closing element clears the slot, as ContentDef does.
        /// </summary>
        private void GetChapterListNodesData(ContentsDef contentDef, ref ChapterList chapterList)
        {
            if (null == m_reader)
            {
                return;
            }

            chapterList = new ChapterList();

            if (null == chapterList.list)
            {
                chapterList.list = new Collection<Bravenia.Utility.Chapter>();
            }

            if (null != contentDef)
            {
                contentDef.chapterList = chapterList;
            }

            if (m_reader.IsEmptyElement)
            {
                chapterList = null;
            }
        }

        /// <summary>
        /// startFrame is kept as the raw string, possibly null, while thumbnailFrame is converted
        /// to long (0 when absent). Example: if the counter stands at -2, two chapters without
        /// matchingId get -2 and -3, and the counter ends at -4.
        /// </summary>
        private void GetChapterNodesData(ChapterList chapterList)
        {
            if (null == m_reader || null == chapterList)
            {
                return;
            }

            Bravenia.Utility.Chapter chapter = new Bravenia.Utility.Chapter();

            string attrStartFrame = m_reader.GetAttribute("startFrame");

            chapter.startFrame = attrStartFrame;

            string attrMatchingId = m_reader.GetAttribute("matchingId");

            if (String.IsNullOrEmpty(attrMatchingId))
            {
                chapter.matchingId =  m_matchid--;
            }
            else
            {
                chapter.matchingId = Convert.ToInt32(attrMatchingId);
            }

            string attrThumbnailFrame = m_reader.GetAttribute("thumbnailFrame");

            chapter.thumbnailFrame = Convert.ToInt64(attrThumbnailFrame);

            if (null != chapterList.list)
            {
                chapterList.list.Add(chapter);
            }
        }

        /// <summary>
        /// Reads title, id and the three counts and adds the playlist to the current PlayListData
        /// if one exists. The count field countVideo is filled from the countVideo attribute. For a
        /// self-closing element the slot is cleared, so later Content elements are not attached to
        /// it.
        /// </summary>
        private void GetPlayNodesData(PlayListData playListData, ref PlayList playList)
        {
            if (null == m_reader)
            {
                return;
            }

            playList = new PlayList();

            if (null == playList.contentList)
            {
                playList.contentList = new Collection<Content>();
            }

            string attrTitle = m_reader.GetAttribute("title");

            playList.title = attrTitle;

            string attrMatchingId = m_reader.GetAttribute("id");

            playList.id = Convert.ToInt32(attrMatchingId);

            string attrCountStill = m_reader.GetAttribute("countStill");

            playList.countStill = Convert.ToInt32(attrCountStill);

            string attrCountMovie = m_reader.GetAttribute("countVideo");

            playList.countVideo = Convert.ToInt32(attrCountMovie);

            string attrCountOnlineStill = m_reader.GetAttribute("countOnlineStill");

            playList.countOnlineStill = Convert.ToInt32(attrCountOnlineStill);

            if (null != playListData)
            {
                if (null != playListData.playList)
                {
                    playListData.playList.Add(playList);
                }
            }

            if (m_reader.IsEmptyElement)
            {
                playList = null;
            }
        }

        /// <summary>
        /// A missing rotate attribute gives 0, which overwrites any value an earlier Metadata in
        /// the same content had set.
        /// </summary>
        private void GetMetadata(ContentsDef contentDef)
        {
            if (null == m_reader || null == contentDef)
            {
                return;
            }

            int rotate = Convert.ToInt32(m_reader.GetAttribute("rotate"));

            contentDef.rotate = rotate;
        }

        /// <summary>
        /// Adds one content entry, in document order, to the current playlist; numeric attributes
        /// become 0 when absent.
        /// </summary>
        private void GetContentNodesData(PlayList playList)
        {
            if (null == m_reader || null == playList)
            {
                return;
            }

            Content content = new Content();

            string attrContentId = m_reader.GetAttribute("contentId");

            content.contentID = Convert.ToInt32(attrContentId);

            string attrInPointFrame = m_reader.GetAttribute("inPointFrame");

            content.inPointFrame = Convert.ToInt32(attrInPointFrame);

            string attrOutPointFrame = m_reader.GetAttribute("outPointFrame");

            content.outPointFrame = Convert.ToInt32(attrOutPointFrame);

            if (null != playList.contentList)
            {
                playList.contentList.Add(content);
            }
        }

        /// <summary>
        /// Targets the innermost open folder only. With no open folder, the image is built and then
        /// dropped.
        /// </summary>
        private void GetImageNodesData(Collection<MenuFolder> menuFolderListIsWorking)
        {
            if (null == m_reader || null == menuFolderListIsWorking)
            {
                return;
            }

            Image image = new Image();

            string attrPath = m_reader.GetAttribute("filePath");

            image.path = attrPath;

            if (menuFolderListIsWorking.Count > 0)
            {
                menuFolderListIsWorking[menuFolderListIsWorking.Count - 1].image = image;
            }
        }

        /// <summary>
        /// Always builds an Option with empty subOption and comList collections and gives it to the
        /// innermost open folder, replacing any earlier option there. A self-closing Option clears
        /// the slot, so later SubOption and PlayCommand elements do not attach to it.
        /// </summary>
        private void GetOptionNodesData(Collection<MenuFolder> menuFolderListIsWorking, ref Option option)
        {
            if (null == m_reader)
            {
                return;
            }

            option = new Option();

            if (null == option.subOption)
            {
                option.subOption = new Collection<SubOption>();
            }

            if (null == option.comList)
            {
                option.comList = new Collection<Command>();
            }

            if (null != menuFolderListIsWorking && menuFolderListIsWorking.Count > 0)
            {
                menuFolderListIsWorking[menuFolderListIsWorking.Count - 1].option = option;
            }

            if (m_reader.IsEmptyElement)
            {
                option = null;
            }
        }

        /// <summary>
        /// Returns before creating or pushing anything when there is no current Option. A SubOption
        /// with content is pushed, so its own SubOption and command children go under it until its
        /// end tag.
        /// </summary>
        private void GetSubOptionNodesData(Collection<SubOption> subOptionListIsWorking, Option option)
        {
            if (null == m_reader || null == subOptionListIsWorking || null == option)
            {
                return;
            }

            SubOption subOption = new SubOption();

            if (null == subOption.subOption)
            {
                subOption.subOption = new Collection<SubOption>();
            }

            if (null == subOption.comList)
            {
                subOption.comList = new Collection<Command>();
            }

            string attrCaption = m_reader.GetAttribute("caption");

            subOption.caption = attrCaption;

            if (subOptionListIsWorking.Count > 0)
            {
                subOptionListIsWorking[subOptionListIsWorking.Count - 1].subOption.Add(subOption);
            }
            else
            {
                option.subOption.Add(subOption);
            }
            if (!m_reader.IsEmptyElement)
            {
                //<SubOption/>が無い時　追加する
                subOptionListIsWorking.Add(subOption);
            }
        }

        /// <summary>
        /// Command取得設定
        /// </summary>
        /// <param name="option">Optionオブジェクト</param>
        /// <param name="subOptionListIsWorking">SubOptionオブジェクト</param>
        /// <param name="command">PlayCommandオブジェクト</param>
        private void GetCommandNodesData(Option option, Collection<SubOption> subOptionListIsWorking,
                                         ref Command command)
        {
            // Builds the command from type, caption and enable ("Yes" only) and attaches it to one
            // place: the innermost open SubOption when one is open, otherwise the given option's
            // comList. With neither available it is built but attached nowhere.
            if (null == m_reader)
            {
                return;
            }

            command = new Command();

            if (null == command.playContents)
            {
                command.playContents = new Collection<PlayContents>();
            }

            string attrType = m_reader.GetAttribute("type");

            command.type = attrType;

            string attrCapcion = m_reader.GetAttribute("caption");

            command.caption = attrCapcion;

            string attrEnable = m_reader.GetAttribute("enable");

            command.enable = ("Yes" == attrEnable);

            bool getComList = false;

            if (null != subOptionListIsWorking && subOptionListIsWorking.Count > 0)
            {
                subOptionListIsWorking[subOptionListIsWorking.Count - 1].comList.Add(command);

                getComList = true;
            }

            if (!getComList && null != option)
            {
                if (null != option.comList)
                {
                    option.comList.Add(command);
                }
            }
        }

        /// <summary>
        /// SlideShowInformation取得設定
        /// </summary>
        /// <param name="command">Commandインスタンス</param>
        /// <param name="slideShow">SlideShowInformationインスタンス</param>
        private void GetSlideShowInfoData(Command command, ref SlideShowInformation slideShow)
        {
            // Always builds and returns a new info object, even when command is null. Audio
            // elements that follow then collect into an object that is attached nowhere.
            if (null == m_reader)
            {
                return;
            }

            slideShow = new SlideShowInformation();

            if (null == slideShow.audioList)
            {
                slideShow.audioList = new Collection<Audio>();
            }

            string attrTime = m_reader.GetAttribute("playTime");

            slideShow.playTime = Convert.ToInt32(attrTime);

            string attrShuffle = m_reader.GetAttribute("useShuffle");

            slideShow.useShuffle = ("Yes" == attrShuffle);

            if (null != command)
            {
                command.slideShow = slideShow;
            }
        }

        /// <summary>
        /// Each numeric attribute becomes 0 when absent. The entry is appended, so a command keeps
        /// its PlayContents in document order.
        /// </summary>
        private void GetPlayContentsData(Command command)
        {
            if (null == m_reader || null == command)
            {
                return;
            }

            PlayContents playContents = new PlayContents();

            if (null == playContents.partsContenDef)
            {
                playContents.partsContenDef = new Collection<PartsContenDef>();
            }

            string attrPlaylistId = m_reader.GetAttribute("playlistId");

            playContents.playlistId = Convert.ToInt32(attrPlaylistId);

            string attrFrom = m_reader.GetAttribute("from");

            playContents.from = Convert.ToInt32(attrFrom);

            string attrCount = m_reader.GetAttribute("count");

            playContents.count = Convert.ToInt32(attrCount);

            string attrStart = m_reader.GetAttribute("start");

            playContents.start = Convert.ToInt32(attrStart);

            string attrStartChapterIndex = m_reader.GetAttribute("startChapterIndex");

            playContents.startChapterIndex = Convert.ToInt32(attrStartChapterIndex);

            if (null != command.playContents)
            {
                command.playContents.Add(playContents);
            }
        }

        /// <summary>
        /// The frame points are read as long, unlike the int frames of ContentDef and Content, and
        /// the entry is appended to the slide show's audio list.
        /// </summary>
        private void GetAudioData(SlideShowInformation slideShow)
        {
            if (null == m_reader || null == slideShow)
            {
                return;
            }

            Audio audioData = new Audio();

            string attrContentId = m_reader.GetAttribute("contentId");

            audioData.contentID = Convert.ToInt32(attrContentId);

            string attrInPointFrame = m_reader.GetAttribute("inPointFrame");

            audioData.inPointFrame = Convert.ToInt64(attrInPointFrame);

            string attrOutPointFrame = m_reader.GetAttribute("outPointFrame");

            audioData.outPointFrame = Convert.ToInt64(attrOutPointFrame);

            if (null != slideShow.audioList)
            {
                slideShow.audioList.Add(audioData);
            }
        }

        /// <summary>
        /// Only fills in members that are still null; no attributes are read, so a Parts tag
        /// contributes structure only.
        /// </summary>
        private void GetPartsNodesData(Parts newParts)
        {
            if (null == m_reader)
            {
                return;
            }

            if (null == newParts.rect)
            {
                newParts.rect = new Rects();
            }

            if (null == newParts.commandData)
            {
                newParts.commandData = new CommandData();
            }

            if (null == newParts.partsList)
            {
                newParts.partsList = new Collection<Parts>();
            }
        }

        /// <summary>
        /// The target is the last child of the innermost open part when that part has children,
        /// otherwise the open part itself. Example: with open part P whose partsList is [A, B], the
        /// rect goes to B. With no open part, nothing is attached.
        /// </summary>
        private void GetRectNodesData(Collection<Parts> partsListIsWorking, Rects rect)
        {
            if (null == m_reader || null == partsListIsWorking)
            {
                return;
            }

            rect = new Rects();

            string attrTop = m_reader.GetAttribute("top");

            rect.top = Convert.ToInt32(attrTop);

            string attrBottom = m_reader.GetAttribute("bottom");

            rect.bottom = Convert.ToInt32(attrBottom);

            string attrLeft = m_reader.GetAttribute("left");

            rect.left = Convert.ToInt32(attrLeft);

            string attrRight = m_reader.GetAttribute("right");

            rect.right = Convert.ToInt32(attrRight);

            if (null != partsListIsWorking && partsListIsWorking.Count > 0)
            {
                if (partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count > 0)
                {
                    partsListIsWorking[partsListIsWorking.Count - 1].partsList[partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count - 1].rect = rect;
                }
                else
                {
                    partsListIsWorking[partsListIsWorking.Count - 1].rect = rect;
                }
            }
        }

        /// <summary>
        /// Uses the same target rule as GetRectNodesData. The target keeps an existing CommandData,
        /// and the ref result then points at it, so successive commands fill one object. With no
        /// open part, the fresh CommandData is returned unattached, and commands written into it
        /// reach no part.
        /// </summary>
        private void GetCommandDataNodesData(Collection<Parts> partsListIsWorking, ref CommandData commandData)
        {
            if (null == m_reader)
            {
                return;
            }

            commandData = new CommandData();

            if (null != partsListIsWorking && partsListIsWorking.Count > 0)
            {
                // A part that already has a CommandData keeps it, and the commands are added to it.
                if (partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count > 0)
                {
                    partsListIsWorking[partsListIsWorking.Count - 1].partsList[partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count - 1].commandData = partsListIsWorking[partsListIsWorking.Count - 1].partsList[partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count - 1].commandData ?? commandData;
                    commandData = partsListIsWorking[partsListIsWorking.Count - 1].partsList[partsListIsWorking[partsListIsWorking.Count - 1].partsList.Count - 1].commandData;
                }
                else
                {
                    partsListIsWorking[partsListIsWorking.Count - 1].commandData = partsListIsWorking[partsListIsWorking.Count - 1].commandData ?? commandData;
                    commandData = partsListIsWorking[partsListIsWorking.Count - 1].commandData;
                }
            }
        }

        /// <summary>
        /// Gives the command a matchingId from the attribute, or from the countdown when it is
        /// missing or empty. A second TitleEditCommand for the same CommandData replaces the first.
        /// </summary>
        private void GetTitleEditCommandNodesData(CommandData commandData, ref TitleEditCommand titleEditCommand)
        {
            if (null == m_reader || null == commandData)
            {
                return;
            }

            titleEditCommand = new TitleEditCommand();

            string attrMatchingId = m_reader.GetAttribute("matchingId");

            if (string.IsNullOrEmpty(attrMatchingId))
            {
                titleEditCommand.matchingId = m_matchid--;
            }
            else
            {
                titleEditCommand.matchingId = Convert.ToInt32(attrMatchingId);
            }

            string attrCurrentValue = m_reader.GetAttribute("currentValue");

            titleEditCommand.currentValue = attrCurrentValue;

            string attrEnable = m_reader.GetAttribute("enable");

            titleEditCommand.enable = ("Yes" == attrEnable);

            if (null != commandData)
            {
                commandData.titleEditCommand = titleEditCommand;
            }
        }

        /// <summary>
        /// Only the enable flag is read ("Yes" gives true). The command replaces any earlier disc
        /// title command on the same CommandData.
        /// </summary>
        private void GetDiscTitleEditCommandNodesData(CommandData commandData, ref DiscTitleEditCommand discTitleEditCommand)
        {
            if (null == m_reader || null == commandData)
            {
                return;
            }

            discTitleEditCommand = new DiscTitleEditCommand();

            string attrEnable = m_reader.GetAttribute("enable");

            discTitleEditCommand.enable = ("Yes" == attrEnable);

            if (null != commandData)
            {
                commandData.discTitleEditCommand = discTitleEditCommand;
            }
        }

        /// <summary>
        /// Same matchingId rule as TitleEditCommand, so a missing id takes the next negative value
        /// from the shared counter.
        /// </summary>
        private void GetThumbnailEditCommandNodesData(CommandData commandData, ref ThumbnailEditCommand thumbnailEditCommand)
        {
            if (null == m_reader || null == commandData)
            {
                return;
            }

            thumbnailEditCommand = new ThumbnailEditCommand();

            string attrMatchingId = m_reader.GetAttribute("matchingId");

            if (string.IsNullOrEmpty(attrMatchingId))
            {
                thumbnailEditCommand.matchingId = m_matchid--;
            }
            else
            {
                thumbnailEditCommand.matchingId = Convert.ToInt32(attrMatchingId);
            }

            string attrEnable = m_reader.GetAttribute("enable");

            thumbnailEditCommand.enable = ("Yes" == attrEnable);

            if (null != commandData)
            {
                commandData.thumbnailEditCommand = thumbnailEditCommand;
            }
        }

        /// <summary>
        /// linkedMenuFolderId is converted to int, 0 when absent, and is meant to be compared with
        /// a MenuFolder's id read in GetMenuFolderNodesData.
        /// </summary>
        private void GetTransitCommandNodesData(CommandData commandData, ref TransitCommand transitCommand)
        {
            if (null == m_reader || null == commandData)
            {
                return;
            }

            transitCommand = new TransitCommand();

            string attrLinkedMenuFolderID = m_reader.GetAttribute("linkedMenuFolderId");

            transitCommand.linkedMenuFolderID = Convert.ToInt32(attrLinkedMenuFolderID);

            string attrEnable = m_reader.GetAttribute("enable");

            transitCommand.enable = ("Yes" == attrEnable);

            if (null != commandData)
            {
                commandData.transitCommand = transitCommand;
            }
        }

        /// <summary>
        /// Builds a command the same way GetCommandNodesData does, but stores it as the
        /// CommandData's single playCommand, replacing any earlier one, instead of appending it to
        /// a list.
        /// </summary>
        private void GetPlayCommandNodesData(CommandData commandData, ref Command command)
        {
            if (null == m_reader)
            {
                return;
            }

            command = new Command();

            if (null == command.playContents)
            {
                command.playContents = new Collection<PlayContents>();
            }

            string attrType = m_reader.GetAttribute("type");

            command.type = attrType;

            string attrCapcion = m_reader.GetAttribute("caption");

            command.caption = attrCapcion;

            string attrEnable = m_reader.GetAttribute("enable");

            command.enable = ("Yes" == attrEnable);

            if (null != commandData)
            {
                commandData.playCommand = command;
            }
        }

        /// <summary>
        /// Only the managed path does work, and there is no finalizer to take the false path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDocument();
            }
        }

        /// <summary>
        /// Runs the disposing path, then tells the GC not to finalize this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
