/*
 * Holds three strings for one file (the source path, the midFile path and the source's date), each
 * behind a property that stores and returns the value with no checks or parsing. All three start
 * null, so callers must handle null until they are set.
 */
namespace Bravenia.Logic.ProjectManagement
{
    public class MidFileInfo
    {
        private string m_source = null;
        private string m_midFile = null;
        private string m_date = null;

        public MidFileInfo()
        {
            this.m_source = null;
            this.m_midFile = null;
            this.m_date = null;
        }

        /// <summary>
        /// アクセサ : m_source
        /// </summary>
        public string sourceFile
        {
            get
            {
                return this.m_source;
            }

            set
            {
                this.m_source = value;
            }
        }

        /// <summary>
        /// アクセサ : m_midFile
        /// </summary>
        public string midFile
        {
            get
            {
                return this.m_midFile;
            }

            set
            {
                this.m_midFile = value;
            }
        }

        /// <summary>
        /// アクセサ : m_date
        /// </summary>
        public string SourceDate
        {
            // The date is kept as given text, so comparing it compares strings, not dates.
            get
            {
                return this.m_date;
            }

            set
            {
                this.m_date = value;
            }
        }

    }
}
