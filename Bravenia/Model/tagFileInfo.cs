namespace Bravenia.Model
{
    /// <summary>
    /// A file of an opened project that needs the user's attention, and why.
    /// </summary>
    public class tagFileInfo
    {
        public string filePath;
        public enumFileType fileType;
    }
}
