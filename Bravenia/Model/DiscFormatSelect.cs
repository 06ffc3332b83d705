namespace Bravenia.Model
{
    /// <summary>
    /// The chosen disc format; DISC_FORMAT_MAX until one is chosen.
    /// </summary>
    public class DiscFormatSelect
    {
        private DISC_FORMAT m_discFormat;

        public DiscFormatSelect()
        {
            m_discFormat = DISC_FORMAT.DISC_FORMAT_MAX;
        }

        public DISC_FORMAT GetDiscFormat()
        {
            return m_discFormat;
        }

        public void SetDiscFormat(DISC_FORMAT discFormat)
        {
            m_discFormat = discFormat;
        }
    }
}
