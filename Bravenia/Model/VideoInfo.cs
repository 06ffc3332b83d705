using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The scope of a batch of media-file reads.
    /// </summary>
    public class VideoInfo : IDisposable
    {
        public VideoInfo()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
