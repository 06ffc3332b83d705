/*
 * Records an event-clustering edit so it can be undone. SetContentsModel snapshots the model's
 * playlists of the chosen FileType, Do runs EventClustering on the model for Data and Type, and
 * Undo hands the snapshot back through SetPlaylistData. Type must be set before SetContentsModel,
 * because the snapshot filter reads m_type; with FileType.ALL every playlist is taken. Data must
 * be set before Do.
 */
using System;
using System.Collections.ObjectModel;

using Bravenia.Model;
using Bravenia.Utility;

namespace Bravenia.Logic
{
    public class EventClusteringOperator : IOperator
    {
        private IContentsModel m_model;
        private PlaylistData m_playlist;
        private Collection<PlaylistData> m_preData;
        private FileType m_type;

        public EventClusteringOperator()
        {
            m_preData = new Collection<PlaylistData>();
        }

        #region IOperator Members

        public virtual void Do()
        {
            m_model.EventClustering(m_playlist, m_type);
        }

        public virtual void Undo()
        {
            m_model.SetPlaylistData(m_preData);
        }

        public void SetContentsModel(IContentsModel dataModel, PlaylistData playlist)
        {
            m_model = dataModel;
            Collection<PlaylistData> playlistData = new Collection<PlaylistData>();
            m_model.GetPlaylistData(playlistData);
            foreach (PlaylistData data in playlistData)
            {
                if (data.Type == this.m_type || this.m_type == FileType.ALL)
                {
                    // The playlist being clustered is kept as the same object, while every other
                    // matching playlist is added through the PlaylistData copy constructor.
                    if (data.Name == playlist.Name)
                    {
                        m_preData.Add(data);
                    }
                    else
                    {
                        PlaylistData copyData = new PlaylistData(data);
                        m_preData.Add(copyData);
                    }
                }
            }
        }

        /// <summary>
        /// This overload keeps every matching playlist as the same object and makes no copies.
        /// </summary>
        public void SetContentsModel(IContentsModel dataModel)
        {
            m_model = dataModel;
            Collection<PlaylistData> playlistData = new Collection<PlaylistData>();
            m_model.GetPlaylistData(playlistData);
            foreach (PlaylistData data in playlistData)
            {
                if (data.Type == this.m_type || this.m_type == FileType.ALL)
                {
                    m_preData.Add(data);
                }
            }
        }
        #endregion

        public PlaylistData Data
        {
            set { m_playlist = value; }
        }

        public FileType Type
        {
            set { m_type = value; }
        }

    }
}
