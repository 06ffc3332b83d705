namespace Bravenia.Model
{
    /// <summary>
    /// A receiver of the progress of a long operation.
    /// </summary>
    public class ProgressInfo
    {
        public ProgressInfo()
        {
        }
    }
}
