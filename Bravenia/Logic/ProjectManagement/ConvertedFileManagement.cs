/*
 * Maps source files to their converted files using two XML lists, one for videos and one for
 * stills, whose paths come from RegistryEditor values. GetConvertedFileList reads both paths and
 * loads each file in turn into the one shared XmlDocument. Right after each load, it copies every
 * child of the root into the matching list as a source/converted path pair. SearchConvertedFile
 * then looks up a source path in one list and answers only with a converted file that exists on
 * disk, so the lists must be filled before searching.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// One list entry: the Source attribute paired with the Path attribute of a root child; both
    /// start empty, matching what a missing attribute yields.
    /// </summary>
    class ConvertedFile
    {
        public string sourcePath;
        public string convertedPath;

        public ConvertedFile()
        {
            sourcePath = "";
            convertedPath = "";
        }
    }
    /// <summary>
    /// Reads a XML file.
    /// </summary>
    public class MidFileXmlReader : IDisposable
    {
        /// <summary>
        /// XMlDocument
        /// </summary>
        private XmlDocument m_xmlDocument = null;
        /// <summary>
        /// The storage region of the list of files which are a cut candidate.
        /// </summary>
        private ArrayList m_videoFileList = null;
        /// <summary>
        /// The storage region of a list of the still files which are a cut candidate.
        /// </summary>
        private ArrayList m_stillFileList = null;
        /// <summary>
        /// Node of a file to which cuts and edits of the moving image were applied on Bravenia(VE)
        /// </summary>
        private const string XML_NODE_CONVERTEDFILE = "/ConvertedFileList";
        /// <summary>
        /// It has a consturctor.
        /// </summary>
        public MidFileXmlReader()
        {
            // The lists are only appended to, never cleared, so each further GetConvertedFileList
            // call adds the entries again; SearchConvertedFile returns the first match whose file
            // exists, so repeats do not change its answer.
            m_videoFileList = new ArrayList();
            m_stillFileList = new ArrayList();
            m_xmlDocument = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs while
            // loading.
            m_xmlDocument.XmlResolver = null;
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
        /// Get  video file list.
        /// </summary>
        public bool GetVideoList()
        {
            XmlNodeList convertedFileNodes = null;

            XmlNode node = null;
            string converted;
            string source;

            // Reads whatever document OpenFile loaded last, so it has to run before the next
            // OpenFile replaces it.
            XmlElement rootNode = m_xmlDocument.DocumentElement;

            if (null != rootNode)
            {
                // Every child of the root is taken, whatever its element name; a child lacking
                // Path or Source gets an empty string for it, and a node with no attributes at all
                // yields an empty pair because GetAttributeValue swallows the exception.
                convertedFileNodes = rootNode.ChildNodes;
                
                if (convertedFileNodes.Count > 0)
                {

                    for (int i = 0; i < convertedFileNodes.Count; ++i)
                    {

                        node = convertedFileNodes[i];
                        if (node != null)
                        {
                            converted = GetAttributeValue(node, "Path");
                            source = GetAttributeValue(node, "Source");
                            ConvertedFile file = new ConvertedFile();
                            file.convertedPath = converted;
                            file.sourcePath = source;
                            m_videoFileList.Add(file);
                        }

                    }

                    


                }

            }


            // Returns true even when the document has no root or no children.
            return true;
        }

        /// <summary>
        /// Get still file list.
        /// </summary>
        public bool GetStillList()
        {
            XmlNodeList convertedFileNodes = null;

            XmlNode node = null;
            string converted;
            string source;

            // Same walk as GetVideoList, filling the still list from the document loaded last.
            XmlElement rootNode = m_xmlDocument.DocumentElement;

            if (null != rootNode)
            {
                convertedFileNodes = rootNode.ChildNodes;

                if (convertedFileNodes.Count > 0)
                {

                    for (int i = 0; i < convertedFileNodes.Count; ++i)
                    {

                        node = convertedFileNodes[i];
                        if (node != null)
                        {
                            converted = GetAttributeValue(node, "Path");
                            source = GetAttributeValue(node, "Source");
                            ConvertedFile file = new ConvertedFile();
                            file.convertedPath = converted;
                            file.sourcePath = source;
                            m_stillFileList.Add(file);
                        }

                    }




                }

            }

            return true;

        }
        /// <summary>
        /// Get file lists for both a video file and still image.
        /// </summary>
        public bool GetConvertedFileList()
        {

            string fileVideo = null;
            string fileStill = null;

            bool ok = false;


            fileVideo = "";
            fileStill = "";

            // GetMidFilePath fills both paths; each file is loaded and read before the next load
            // replaces the shared document.
            if (GetMidFilePath(ref fileVideo, ref fileStill))
            {
                if (OpenFile(fileVideo))
                {
                    // ok becomes true if either file loads, so an unreadable video list with a
                    // readable still list still returns true, and the caller can't tell which one
                    // failed to load.
                    ok = true;
                    GetVideoList();

                }
                if (OpenFile(fileStill))
                {
                    ok = true;
                    GetStillList();

                }
            }
            else
            {
                return false;
            }
            return ok;
        }
        /// <summary>
        /// It opens a XML file corresponding to the XML of the FileManagement inside of Bravenia.
        /// </summary>
        public bool OpenFile(string file)
        {
            Exception ex = null;
            try
            {
                // Any load error, including a missing file, an empty path or malformed XML, gives
                // false; the exception message is not kept.
                m_xmlDocument.Load(file);
            }
            // In case of failure of the file opening
            catch (Exception e)
            {
                ex = e;
                string strException = ex.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// It searches the file which is a cut candidate from the source files.
        /// </summary>
        public bool SearchConvertedFile(string filePath, ref string convertedFilePath, bool ifVideo)
        {
            ConvertedFile videoBuf = null;
            ConvertedFile stillBuf = null;
            FileInfo fi;

            // Lookup is by exact, case-sensitive string equality with the stored Source value,
            // walking the list in order.
            if (true == ifVideo)
            {
                for (int i = 0; i < m_videoFileList.Count; ++i)
                {

                    videoBuf = (ConvertedFile)(m_videoFileList[i]);
                    if (filePath == videoBuf.sourcePath)
                    {
                        // convertedFilePath is written before the existence check, so on a false
                        // result it may hold a matched but missing path; with no match it is left
                        // as passed in. E.g. with entries a→x (x missing) and a→y (y exists), x is
                        // written, the loop goes on and returns true with y.
                        convertedFilePath = videoBuf.convertedPath;
                        fi = new System.IO.FileInfo(convertedFilePath);
                        if (fi.Exists)
                            return true;
                    }

                }

            }
            else
            {
                for (int i = 0; i < m_stillFileList.Count; ++i)
                {

                    stillBuf = (ConvertedFile)(m_stillFileList[i]);
                    if (filePath == stillBuf.sourcePath)
                    {
                        convertedFilePath = stillBuf.convertedPath;
                        fi = new System.IO.FileInfo(convertedFilePath);
                        if (fi.Exists)
                            return true;
                    }

                }
            }


            return false;
        }
        /// <summary>
        /// Get XML file local path
        /// </summary>
        public bool GetMidFilePath(ref string videoPath, ref string stillPath)
        {
            Bravenia.Utility.RegistryEditor regEdit = null;
            regEdit = new Bravenia.Utility.RegistryEditor();
            // Both paths are read by value name through RegistryEditor.ReadValue, with default
            // arguments for the project and module; the method reports true whatever comes back,
            // and an empty path only fails later in OpenFile.
            videoPath = regEdit.ReadValue(default(Bravenia.Utility.PelvovanProject), default(Bravenia.Utility.BraveniaModule), "ConvertedFileManagementFilePath");
            stillPath = regEdit.ReadValue(default(Bravenia.Utility.PelvovanProject), default(Bravenia.Utility.BraveniaModule), "StillConvertedFileManagementFilePath");


            return true;
        }
        /// <summary>
        /// Get the value of specified property
        /// </summary>
        private string GetAttributeValue(XmlNode xmlNode, string attrName)
        {
            try
            {
                // A null node, or one whose attribute collection is null, throws inside the try
                // and ends up as string.Empty, like a missing attribute.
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
        /// Each member is disposed only if its runtime type implements IDisposable; with disposing
        /// false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // managed resource
                if (m_videoFileList != null)
                {
                    IDisposable videoFileListDisposable = m_videoFileList as IDisposable;
                    if (videoFileListDisposable != null)
                        videoFileListDisposable.Dispose();
                }
                if (m_stillFileList != null)
                {
                    IDisposable stillFileListDisposable = m_stillFileList as IDisposable;
                    if (stillFileListDisposable != null)
                        stillFileListDisposable.Dispose();
                }
                if (m_xmlDocument != null)
                {
                    IDisposable xmlDocumentDisposable = m_xmlDocument as IDisposable;
                    if (xmlDocumentDisposable != null)
                        xmlDocumentDisposable.Dispose();
                }
            }
        }

    }
}
