namespace Bravenia.Model
{
    /// <summary>
    /// One file of an online album.
    /// </summary>
    public class OnlineFileProperty : MediaFileProperty
    {
        public OnlineFileProperty()
        {
        }
    }
}
