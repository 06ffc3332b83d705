/*
 * Reads a project XML file and collects the media it refers to into a dictionary keyed by file
 * path. VMPFileParser drives the work. OpenFile loads the file into a native parser created on
 * first use, and GetAspectFromVmp keeps the root's aspect attribute as a native UTF-16 buffer.
 * parserVMSProjectFile then finds the movie element's path, and GetContentInfo adds each still and
 * video element. The parser pointer, the aspect buffer and the remembered movie path are instance
 * state shared across calls. Dispose frees the two native resources. On success the project file
 * itself is deleted, and DeleteTempFile can later remove the movie file.
 */
using System;
using System.Collections.Generic;

namespace Bravenia.Utility
{
    /// <summary>
    /// One media entry: a path, an orientation as an integer (0 when the attribute is absent) and a
    /// mirror flag.
    /// </summary>
    public class VMPContentInfo
    {
        public string m_FilePath;
        public int m_Orientation;
        public bool m_Mirror;

        public VMPContentInfo()
        {
        }
    }

    public partial class VMPFileAnalyzer : System.IDisposable
    {
        #region private member
        /// <summary>
        /// Created on the first OpenFile call and reused; each OpenFile loads a new file into it.
        /// </summary>
        private unsafe XmlAnalyzer* m_pxmlParser;
        /// <summary>
        /// Movie path from the last successful VMPFileParser call; DeleteTempFile deletes that
        /// file.
        /// </summary>
        private string m_sTempFile;
        /// <summary>
        /// Native copy of the aspect attribute, owned here. GetAspectFromVmp replaces it, and
        /// Dispose frees it.
        /// </summary>
        private unsafe ushort* m_sAspect;
        #endregion
        #region Constructor
        public unsafe VMPFileAnalyzer()
		{
			 m_pxmlParser = null;
		}
        #endregion
        #region Dispose
        private void LocalFinalize()
        {
        }
        /// <summary>
        /// Frees both native resources and nulls them, so a second Dispose does nothing.
        /// </summary>
        private unsafe void LocalDispose()
        {
            if (m_pxmlParser != null)
            {
                NativeModule.delete(m_pxmlParser);
                m_pxmlParser = null;
            }
            if (m_sAspect != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_sAspect);
                m_sAspect = null;
            }
        }
        #endregion
        #region private method
        /// <summary>
        /// True if the file can be opened for reading; an XML file is also loaded into the parser.
        /// </summary>
        private unsafe bool OpenFile(string strFilename)
        {
            // A null, empty or missing path returns false before any parser is created.
            if (String.IsNullOrEmpty(strFilename) || !System.IO.File.Exists(strFilename))
            {
                return false;
            }
            if (m_pxmlParser == null)
            {
                m_pxmlParser = NativeModule.CreateXmlAnalyzer();
            }
            // Only IOException is turned into false; any other exception from Load reaches the
            // caller.
            try
            {
                NativeModule.Load(m_pxmlParser, strFilename);
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the aspect attribute of the project element into m_sAspect.
        /// </summary>
        private unsafe bool GetAspectFromVmp()
        {
            // Without a loaded document or the attribute, the previous buffer stays as it was.
            System.Xml.XmlDocument document = NativeModule.GetDocument(m_pxmlParser);
            if (document == null || document.DocumentElement == null || !document.DocumentElement.HasAttribute("aspect"))
            {
                return false;
            }
            // The previous buffer is freed first, so repeated parses do not leave old copies
            // allocated.
            if (m_sAspect != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)m_sAspect);
            }
            m_sAspect = (ushort*)System.Runtime.InteropServices.Marshal.StringToHGlobalUni(document.DocumentElement.GetAttribute("aspect"));
            return true;
        }
        private unsafe void GetStillInfo(XmlAnalyzer* pxmlParser, Dictionary<string, VMPContentInfo> retList)
        {
            GetContentInfo(pxmlParser, "still", retList);
        }
        private unsafe void GetVideoInfo(XmlAnalyzer* pxmlParser, Dictionary<string, VMPContentInfo> retList)
        {
            GetContentInfo(pxmlParser, "video", retList);
        }
        /// <summary>
        /// Adds one entry for each element of the name: its path, orientation and mirror flag.
        /// </summary>
        private unsafe void GetContentInfo(XmlAnalyzer* pxmlParser, string elementName, Dictionary<string, VMPContentInfo> retList)
        {
            // GetElementsByTagName finds matching elements at any depth, in document order.
            foreach (System.Xml.XmlElement element in NativeModule.GetDocument(pxmlParser).GetElementsByTagName(elementName))
            {
                VMPContentInfo cVmp = new VMPContentInfo();
                cVmp.m_FilePath = element.GetAttribute("path");
                // XmlConvert.ToInt32 throws FormatException on non-numeric text: "90" gives 90,
                // but "ninety" throws.
                cVmp.m_Orientation = element.HasAttribute("orientation") ? System.Xml.XmlConvert.ToInt32(element.GetAttribute("orientation")) : 0;
                // XmlConvert.ToBoolean accepts only "true", "false", "1" or "0"; any other text
                // throws.
                cVmp.m_Mirror = element.HasAttribute("mirror") && System.Xml.XmlConvert.ToBoolean(element.GetAttribute("mirror"));
                // The first entry for a path wins, so a later element with the same path is
                // dropped even if its orientation differs. A missing path attribute gives the key
                // "".
                if (!retList.ContainsKey(cVmp.m_FilePath))
                {
                    retList.Add(cVmp.m_FilePath, cVmp);
                }
            }
        }
        #endregion
        #region public method
        /// <summary>
        /// Parses the project file and gives the path of the movie it was rendered to in
        /// szTempFile. False if the file is not a project or names no movie.
        /// </summary>
        public unsafe bool parserVMSProjectFile(string strFilename, ref string szTempFile)
        {
            // OpenFile loads the file again, so this works on its own and also after VMPFileParser
            // has already loaded it.
            if (!OpenFile(strFilename))
            {
                return false;
            }
            System.Xml.XmlDocument document = NativeModule.GetDocument(m_pxmlParser);
            // Only the first movie element directly under a root named vmp counts.
            System.Xml.XmlElement movie = document == null ? null : document.SelectSingleNode("/vmp/movie") as System.Xml.XmlElement;
            // szTempFile is left unchanged on every false return.
            if (movie == null || movie.GetAttribute("path").Length == 0)
            {
                return false;
            }
            szTempFile = movie.GetAttribute("path");
            return true;
        }
        #endregion
        #region 
        /// <summary>
        /// Fills retList and returns true when the file is a project that names a movie. Order
        /// matters: the movie's entry is added before stills and videos, so its orientation 0 and
        /// mirror false win over any still or video element with the same path. retList must be
        /// non-null and may already hold entries, which are kept.
        /// </summary>
        public unsafe bool VMPFileParser(string strFilename, Dictionary<string, VMPContentInfo> retList)
        {
            VMPContentInfo cVmp;
            bool retValue;
            string szTempFile = null;
            cVmp = null;

            // Only the empty string is caught here; null reaches OpenFile, which also returns
            // false.
            if (String.Empty == strFilename)
            {
                retValue = false;
            }
            else if (!OpenFile(strFilename))
            {
                retValue = false;
            }
            else
            {
                // The result is ignored: a project without aspect still parses, and m_sAspect
                // keeps any earlier value.
                GetAspectFromVmp();

                szTempFile = String.Empty;
                // This loads the file a second time; the scans below read the document the parser
                // holds afterward.
                bool parseProject = parserVMSProjectFile(strFilename, ref szTempFile);
                if (!parseProject)
                {
                    retValue = false;
                }
                else
                {
                    // Remembered only on success, for DeleteTempFile.
                    m_sTempFile = szTempFile;
                    cVmp = new VMPContentInfo();
                    cVmp.m_FilePath = szTempFile;
                    cVmp.m_Orientation = 0;
                    cVmp.m_Mirror = false;
                    if (!retList.ContainsKey(cVmp.m_FilePath))
                    {
                        retList.Add(cVmp.m_FilePath, cVmp);
                    }
                    GetStillInfo(m_pxmlParser, retList);
                    GetVideoInfo(m_pxmlParser, retList);
                    // Deletion comes last, after every entry has been collected. A delete that
                    // throws does so with retList already filled.
                    System.IO.File.Delete(strFilename);
                    retValue = true;
                }
            }

            return retValue;
        }

        /// <summary>
        /// OpenFile serves as the existence check. Before any successful VMPFileParser call
        /// m_sTempFile is null, so nothing happens. When the check passes, the movie file is also
        /// loaded into the parser, replacing the project document.
        /// </summary>
        public void DeleteTempFile()
        {
            if (OpenFile(m_sTempFile))
            {
                System.IO.File.Delete(m_sTempFile);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose(false) reaches only the empty LocalFinalize, so native memory is freed only on
        /// the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
            this.LocalFinalize();
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion

    }

}
