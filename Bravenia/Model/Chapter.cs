namespace Bravenia.Model
{
    /// <summary>
    /// One chapter of a video: its range in frames (or milliseconds in StartSec and EndSec), its
    /// thumbnail frame and whether it is a cut that goes on the disc.
    /// </summary>
    public class Chapter
    {
        #region member
        private int m_id;
        private string m_name;
        private long m_startPosition;
        private long m_endPosition;
        private long m_startSec;
        private long m_endSec;
        private long m_thumbnailFrameNum;
        private bool m_cutState;
        #endregion

        public Chapter()
        {
        }

        #region property
        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public long StartPosition
        {
            get { return m_startPosition; }
            set { m_startPosition = value; }
        }
        public long EndPosition
        {
            get { return m_endPosition; }
            set { m_endPosition = value; }
        }
        public long StartSec
        {
            get { return m_startSec; }
            set { m_startSec = value; }
        }
        public long EndSec
        {
            get { return m_endSec; }
            set { m_endSec = value; }
        }
        public long ThumbnailFrameNum
        {
            get { return m_thumbnailFrameNum; }
            set { m_thumbnailFrameNum = value; }
        }
        /// <summary>
        /// True for a chapter chosen for the disc ("1" in a scene list's state).
        /// </summary>
        public bool CutState
        {
            get { return m_cutState; }
            set { m_cutState = value; }
        }
        #endregion
    }
}
