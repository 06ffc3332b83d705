/*
 * Holds one entry of an imported file list. It is either a group, with a GroupGuid, a playlist
 * name, a FileType and the group's Files, or a single file given by FilePath.
 */
using System.Collections;

namespace Bravenia.Model
{
    /// <summary>
    /// One group of an imported file list: a playlist's kind and name, or one file of a group.
    /// </summary>
    public class ImportedFileInfo
    {
        private string m_filePath;
        private string m_groupGuid;
        private string m_playlistName;
        private FileType m_type;
        private ArrayList m_files;

        public ImportedFileInfo()
        {
            // Files starts out as an empty list, so a new entry can be added to without a null
            // check. Its setter still accepts any list, including null.
            m_files = new ArrayList();
        }

        public string FilePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
        public string GroupGuid
        {
            get { return m_groupGuid; }
            set { m_groupGuid = value; }
        }
        public string PlaylistName
        {
            get { return m_playlistName; }
            set { m_playlistName = value; }
        }
        public FileType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public ArrayList Files
        {
            get { return m_files; }
            set { m_files = value; }
        }
    }
}
