/*
 * Records an automatic sort of one playlist's contents. Setting Playlist snapshots the playlist's
 * current items in order, and Do has the contents model sort that playlist by SType. Undo refills
 * ContentsData from the snapshot without going through the model, restoring the old order.
 * PreSortType must be set before Playlist, because the setter copies it into the cached header at
 * that moment.
 */
using System;
using System.Collections.ObjectModel;

using Bravenia.Model;

namespace Bravenia.Logic
{
    public class SortOperator : IOperator, UndoRedoState
    {
        private PlaylistData m_playlist;
        private PlaylistData m_playlistCache;
        private Collection<MediaFileProperty> m_dataCache;
        private SortType m_type;
        private IContentsModel m_model;
        private SortType m_preSortType;

        public SortOperator()
        {
            m_dataCache = new Collection<MediaFileProperty>();
        }

        #region IOperator Members

        public virtual void Do()
        {
            m_model.PlaylistContentsAutoSort(m_playlist, m_type);
        }

        public virtual void Undo()
        {
            // Clearing first means the playlist ends with exactly the snapshot's items, in
            // snapshot order.
            m_playlist.ContentsData.Clear();
            
            foreach (MediaFileProperty prop in m_dataCache)
            {
                m_playlist.ContentsData.Add(prop);
            }
        }

        public void SetContentsModel(IContentsModel dataModel)
        {
            m_model = dataModel;
        }

        #endregion

        #region 属性访问
        public PlaylistData Playlist
        {
            set
            {
                // The getter returns this detached header (type, sort types, name) instead of the
                // live playlist.
                m_playlistCache = new PlaylistData();
                m_playlistCache.Type = value.Type;
                m_playlistCache.SType = value.SType;
                m_playlistCache.PreSortType = this.m_preSortType;
                m_playlistCache.Name = value.Name;
                m_playlist = value;
                m_dataCache.Clear();
                // The items are copied into a separate collection, so reordering ContentsData
                // later leaves the snapshot's order intact.
                foreach (MediaFileProperty prop in value.ContentsData)
                {
                    m_dataCache.Add(prop);
                }
            }
            get { return m_playlistCache; }
        }

        public SortType SType
        {
            set { m_type = value; }
        }

        public SortType PreSortType
        {
            set { m_preSortType = value; }
        }

        #endregion

        #region UndoRedoState 成员

        /// <summary>
        /// After Reset, a later Do sorts with SORT_TYPE_NONE until SType is set again. The Undo
        /// snapshot is left untouched.
        /// </summary>
        public virtual void Reset()
        {
            this.m_type = SortType.SORT_TYPE_NONE;
        }
        #endregion
    }
}
