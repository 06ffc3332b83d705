namespace Bravenia.Model
{
    /// <summary>
    /// A receiver of the progress of adding files: how many of how many are done.
    /// </summary>
    public class ProgressInfo
    {
        private int m_current;
        private int m_total;

        public ProgressInfo()
        {
        }

        public int Current
        {
            get { return m_current; }
            set { m_current = value; }
        }
        public int Total
        {
            get { return m_total; }
            set { m_total = value; }
        }
    }
}
