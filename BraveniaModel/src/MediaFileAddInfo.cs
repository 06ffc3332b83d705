namespace Bravenia.Model
{
    /// <summary>
    /// A receiver of what happens while files are added.
    /// </summary>
    public class MediaFileAddInfo
    {
        public MediaFileAddInfo()
        {
        }
    }
}
