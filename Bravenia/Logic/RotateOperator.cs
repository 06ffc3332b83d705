/*
 * Records one picture rotation for undo and redo. Do asks the contents model to rotate the
 * pictures in PicList by Degree, and Undo rotates the same list by PreDegree. The model, PicList,
 * Degree and PreDegree must all be set before either call, since both methods read them directly.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;

using Bravenia.Model;

namespace Bravenia.Logic
{
    public class RotateOperator:IOperator,UndoRedoState
    {
        private PlaylistData m_playlist;
        private ArrayList m_picList;
        private int m_degree;
        private int m_preDegree;
        private IContentsModel m_model;
        private PlaylistData m_dataCache;

        public RotateOperator()
        {
            m_dataCache = new PlaylistData();
            m_dataCache.Name = "RotateOperator";
        }

        #region IOperator Members

        public virtual void Do()
        {
            m_model.PictureRotate(m_picList, this.m_degree);
        }

        public virtual void Undo()
        {
            m_model.PictureRotate(m_picList, this.m_preDegree);
        }

        public void SetContentsModel(IContentsModel dataModel)
        {
            m_model = dataModel;
        }

        #endregion

        public ArrayList PicList
        {
            set { m_picList = value; }
        }

        public int Degree
        {
            set { m_degree = value; }
        }

        /// <summary>
        /// Undo does not negate Degree; it passes PreDegree unchanged, so the caller decides which
        /// value reverses the rotation.
        /// </summary>
        public int PreDegree
        {
            set { m_preDegree = value; }
        }

        /// <summary>
        /// Neither Do nor Undo reads this playlist; it is only held for whoever keeps the operator.
        /// </summary>
        public PlaylistData Playlist
        {
            get { return m_playlist; }
            set { m_playlist = value; }
        }

        #region UndoRedoState Members

        public virtual void Reset()
        {
        }

        #endregion
    }
}
