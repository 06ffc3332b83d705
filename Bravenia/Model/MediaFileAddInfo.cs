using System.Collections;

namespace Bravenia.Model
{
    /// <summary>
    /// A receiver of the files that are added to the resource tray.
    /// </summary>
    public class MediaFileAddInfo
    {
        private ArrayList m_addedFiles;

        public MediaFileAddInfo()
        {
            m_addedFiles = new ArrayList();
        }

        /// <summary>
        /// The MediaFileProperty of each file added since the receiver was set.
        /// </summary>
        public ArrayList AddedFiles
        {
            get { return m_addedFiles; }
        }
    }
}
