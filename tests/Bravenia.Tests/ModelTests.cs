using System;
using System.IO;
using Bravenia.Model;
using Xunit;

namespace Bravenia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void EachSpellingOfAKindIsTheValueItsWriterTests()
        {
            // Project readers set the first spelling, the writers of that format test the second.
            Assert.Equal(DISC_FORMAT.DVD, DISC_FORMAT.DISC_STANDARD_DVD);
            Assert.Equal(DISC_FORMAT.HDMVDVD, DISC_FORMAT.DISC_STANDARD_HDDVD);
            Assert.Equal(DISC_FORMAT.BD, DISC_FORMAT.BD_VIDEO);
            Assert.Equal(2, (int)DISC_FORMAT.DISC_STANDARD_BD);
            Assert.Equal(FileType.VIDEO, FileType.MOVIE);
            Assert.Equal(FileType.PICTURE, FileType.IMAGE);
            Assert.Equal(FileType.MovieAndImage, FileType.MOVIE_AND_IMAGE);
            Assert.Equal(FileType.MediaPicasa, FileType.ONLINE_PICASA);
            Assert.Equal(TEMPLATE_BACKGROUND_MUSIC.OWN_SONG, TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_USING_DIFFERENT_SONG);
            Assert.Equal(TEMPLATE_BACKGROUND_MUSIC.NO_SONG, TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_NOT_PLAY);
            Assert.NotEqual(DISC_FORMAT.AVCHD, DISC_FORMAT.DISC_UNKNOWN);
        }

        [Fact]
        public void DefaultsComeFromTheSavedSystemSettingsAndTheProjectTemplate()
        {
            DiscModel model = new DiscModel();
            model.GetDetailSetting().SetVideoSystemModel(VIDEO_SYSTEM_MODEL.PAL);
            model.GetDetailSetting().SetFirstDayForOneweek(DayOfWeek.Monday);
            model.SaveSystemSettingForDetailSetting();
            model.GetDetailSetting().SetVideoSystemModel(VIDEO_SYSTEM_MODEL.NTSC);
            model.GetDetailSetting().ASPathWorkFolder = @"C:\Work";

            model.LoadDefaultDetailSettingInfo();

            Assert.Equal(VIDEO_SYSTEM_MODEL.PAL, model.GetDetailSetting().GetVideoSystemModel());
            Assert.Equal(DayOfWeek.Monday, model.GetDetailSetting().GetFirstDayForOneweek());
            Assert.Equal(@"C:\Work", model.GetDetailSetting().ASPathWorkFolder);

            model.GetDiscFormat().SetDiscFormat(DISC_FORMAT.DISC_FORMAT_BD_RE);
            model.GetDiscTemplate().SetCategoryID("cat");
            model.GetDiscTemplate().SetTemplateID("tmp");
            string categoryID = null, templateID = null;
            model.LoadDefaultDiscTemplateInfo(DISC_FORMAT.BD, ref categoryID, ref templateID);
            Assert.Equal(new[] { "cat", "tmp" }, new[] { categoryID, templateID });
            model.LoadDefaultDiscTemplateInfo(DISC_FORMAT.DVD, ref categoryID, ref templateID);
            Assert.Equal(new[] { "", "" }, new[] { categoryID, templateID });
        }

        [Fact]
        public void MediaFilePropertiesComeFromTheFileAndTheMediaLibrary()
        {
            string host = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(host, "MediaLibrary"));
            File.WriteAllText(Path.Combine(host, "MediaLibrary", "media.txt"), "C:\\Videos\\a.MTS\t65000\t30000\t1001\n");
            Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", host);
            try
            {
                MediaFileProperty video = new MediaFileProperty();
                MediaFileManager.GetInstance().GetMediaFileProperty("C:\\Videos\\a.MTS", video, true);
                Assert.Equal(FileType.Video, video.Type);
                Assert.Equal(65000, video.OriDuration);
                Assert.Equal(30000f / 1001f, video.Framerate / video.FramerateBase);
                Assert.Equal("C:\\Videos\\a.MTS", video.PreConvertedPath);

                MediaFileProperty converted = new MediaFileProperty();
                converted.PreConvertedPath = "C:\\Videos\\a.dvr-ms";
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
