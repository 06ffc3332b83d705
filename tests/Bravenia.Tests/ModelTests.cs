/*
 * Checks that MediaFileManager fills a MediaFileProperty from the file name and from a media
 * library table. The table is read from MediaLibrary/media.txt under the folder named by
 * BRAVENIA_HOST_DIR. The test builds that folder in the temp directory, points the process-wide
 * environment variable at it, and clears the variable and deletes the folder in finally.
 */
using System;
using System.IO;
using Bravenia.Model;
using Xunit;

namespace Bravenia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void MediaFilePropertiesComeFromTheFileAndTheMediaLibrary()
        {
            string host = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(host, "MediaLibrary"));
            // Tab-separated fields on this line: the path, the duration 65000, the framerate 30000
            // and the framerate base 1001.
            File.WriteAllText(Path.Combine(host, "MediaLibrary", "media.txt"), "C:\\Videos\\a.MTS\t65000\t30000\t1001\n");
            Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", host);
            try
            {
                MediaFileProperty video = new MediaFileProperty();
                MediaFileManager.GetInstance().GetMediaFileProperty("C:\\Videos\\a.MTS", video, true);
                Assert.Equal(FileType.Video, video.Type);
                Assert.Equal(65000, video.OriDuration);
                Assert.Equal(30000f / 1001f, video.Framerate / video.FramerateBase);
                // 1948 is 65000 × 30000 ÷ 1001 ÷ 1000 ≈ 1948.05 with the fraction dropped.
                Assert.Equal(1948, video.OutPointFrame);
                Assert.Equal("C:\\Videos\\a.MTS", video.PreConvertedPath);

                MediaFileProperty converted = new MediaFileProperty();
                converted.PreConvertedPath = "C:\\Videos\\a.dvr-ms";
                // This path is not in the table and the flag is false: the type comes from .jpg,
                // the preset PreConvertedPath is kept and the duration stays 0.
                MediaFileManager.GetInstance().GetMediaFileProperty("C:\\Videos\\b.jpg", converted, false);
                Assert.Equal(FileType.Picture, converted.Type);
                Assert.Equal("C:\\Videos\\a.dvr-ms", converted.PreConvertedPath);
                Assert.Equal(0, converted.OriDuration);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", null);
                Directory.Delete(host, true);
            }
        }
    }
}
