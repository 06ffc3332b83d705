namespace Bravenia.Model
{
    /// <summary>
    /// One music file of a slideshow or a menu.
    /// </summary>
    public class MusicInfo
    {
        private string m_musicPath;
        private string m_musicTitle;

        public MusicInfo()
        {
        }

        public string MusicPath
        {
            get { return m_musicPath; }
            set { m_musicPath = value; }
        }
        public string MusicTitle
        {
            get { return m_musicTitle; }
            set { m_musicTitle = value; }
        }
    }
}
