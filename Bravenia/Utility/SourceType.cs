/*
 * Lists the three kinds of content: movie, still and online still.
 */
namespace Bravenia.Utility
{
    /// <summary>
    /// コンテンツのタイプ（"Movie"、"Still"、"OnlineStill"）
    /// </summary>
    public enum SourceType
    {
        Movie,
        Still,
        OnlineStill
    }
}
