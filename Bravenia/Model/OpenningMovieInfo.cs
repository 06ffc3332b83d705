using System.Collections;

namespace Bravenia.Model
{
    /// <summary>
    /// The opening movie of a BD-J disc: the movie files played before the menu.
    /// </summary>
    public class OpenningMovieInfo
    {
        private ArrayList m_openningMovie;
        private ArrayList m_openningMovieAndProperty;
        private bool m_autoCreationFlag;

        public OpenningMovieInfo()
        {
            m_openningMovie = new ArrayList();
            m_openningMovieAndProperty = new ArrayList();
        }

        /// <summary>
        /// The movie paths.
        /// </summary>
        public ArrayList GetOpenningMovie() { return m_openningMovie; }
        /// <summary>
        /// Sets the movie paths, and reads each file's properties for GetOpenningMovieAndProperty.
        /// </summary>
        public void SetOpenningMovie(ArrayList openningMovie)
        {
            m_openningMovie = openningMovie;
            m_openningMovieAndProperty = new ArrayList();
            foreach (string path in openningMovie)
            {
                MediaFileProperty property = new MediaFileProperty();
                MediaFileManager.GetInstance().GetMediaFileProperty(path, property, true);
                m_openningMovieAndProperty.Add(property);
            }
        }
        public ArrayList GetOpenningMovieAndProperty() { return m_openningMovieAndProperty; }
        /// <summary>
        /// True when the opening movie is made automatically.
        /// </summary>
        public bool GetAutoCreationFlag() { return m_autoCreationFlag; }
        public void SetAutoCreationFlag(bool flag) { m_autoCreationFlag = flag; }
    }
}
