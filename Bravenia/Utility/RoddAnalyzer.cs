/*
 * Defines a geographic content record and an analyzer that owns a native XML parser pointer.
 * RoddContentInfo carries a latitude, a longitude and a map datum name as public fields.
 * RoddAnalyzer starts with no parser. ReleaseXmlParser deletes the parser and nulls the pointer,
 * so a repeated release does nothing.
 */
using System;

namespace Bravenia.Utility
{
    public class RoddContentInfo
    {
        public double m_Latitude;
        public double m_Longitude;
        public string m_MapDatum;

        public RoddContentInfo()
        {
        }
    }

    public partial class RoddAnalyzer : System.IDisposable
    {
        #region member
        /// <summary>
        /// Null at construction. Once set, the parser is owned here and deleted by
        /// ReleaseXmlParser.
        /// </summary>
        private unsafe XmlAnalyzer* m_pxmlParser;
        #endregion
        #region Constructor
        public unsafe RoddAnalyzer()
		{
			m_pxmlParser = null;
		}
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the parser this analyzer holds.
        /// </summary>
        private unsafe void ReleaseXmlParser()
        {
            if (m_pxmlParser != null)
            {
                NativeModule.delete(m_pxmlParser);
                m_pxmlParser = null;
            }
        }
        private void LocalDispose()
        {
            this.ReleaseXmlParser();
        }

        /// <summary>
        /// Both paths end in ReleaseXmlParser, so the parser is released whether disposed or
        /// finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
            this.ReleaseXmlParser();
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
