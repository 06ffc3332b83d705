using System;
using System.Collections.ObjectModel;

namespace Bravenia.Model
{
    /// <summary>
    /// One playlist: its kind, name and contents, which a user interface binds to.
    /// </summary>
    public class PlaylistData
    {
        #region member
        private FileType m_type;
        private string m_name;
        private int m_playlistID;
        private bool m_isAddModel;
        private SortType m_sType;
        private SortType m_preSortType;
        private int m_serviceID;
        private string m_albumID;
        private ObservableCollection<MediaFileProperty> m_contentsData;
        #endregion

        #region Constructor
        public PlaylistData()
        {
            m_name = String.Empty;
            m_albumID = String.Empty;
            m_contentsData = new ObservableCollection<MediaFileProperty>();
        }

        /// <summary>
        /// A snapshot of another playlist: the same settings and the same items, in a collection
        /// of its own.
        /// </summary>
        public PlaylistData(PlaylistData source)
        {
            m_type = source.m_type;
            m_name = source.m_name;
            m_playlistID = source.m_playlistID;
            m_isAddModel = source.m_isAddModel;
            m_sType = source.m_sType;
            m_preSortType = source.m_preSortType;
            m_serviceID = source.m_serviceID;
            m_albumID = source.m_albumID;
            m_contentsData = new ObservableCollection<MediaFileProperty>(source.m_contentsData);
        }
        #endregion

        #region property
        public FileType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public int PlaylistID
        {
            get { return m_playlistID; }
            set { m_playlistID = value; }
        }
        public bool IsAddModel
        {
            get { return m_isAddModel; }
            set { m_isAddModel = value; }
        }
        /// <summary>
        /// The sort last applied to the contents.
        /// </summary>
        public SortType SType
        {
            get { return m_sType; }
            set { m_sType = value; }
        }
        /// <summary>
        /// The sort applied before SType, which an undo of the sort goes back to.
        /// </summary>
        public SortType PreSortType
        {
            get { return m_preSortType; }
            set { m_preSortType = value; }
        }
        /// <summary>
        /// The online album service and album of an online playlist.
        /// </summary>
        public int ServiceID
        {
            get { return m_serviceID; }
            set { m_serviceID = value; }
        }
        public string AlbumID
        {
            get { return m_albumID; }
            set { m_albumID = value; }
        }
        public ObservableCollection<MediaFileProperty> ContentsData
        {
            get { return m_contentsData; }
            set { m_contentsData = value; }
        }
        #endregion
    }
}
