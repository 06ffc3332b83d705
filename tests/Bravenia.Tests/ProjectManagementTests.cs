/*
 * Tests the project XML code. XmlFileReader parses a preview definition and an import list,
 * XmlFileWriter and XmlFileReader round-trip a cut list, and MidFileXmlReader finds a converted
 * file through a record file named in the user registry. Each test gets a new class instance under
 * xUnit, so each one has its own temp folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections;
using System.IO;
using Bravenia.Logic.ProjectManagement;
using Bravenia.Model;
using Bravenia.Utility;
using Chapter = Bravenia.Model.Chapter;
using Microsoft.Win32;
using Xunit;

namespace Bravenia.Tests
{
    public class ProjectManagementTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix keeps folders from different instances apart.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));

        public ProjectManagementTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(m_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void PreviewDefinitionGivesEachFolderItsPartsAndFailsOnABadNumber()
        {
            // The outer folder holds two Parts and a nested folder; the nested folder's Parts
            // carries the commands.
            string path = WriteFile("preview.xml",
                "<BDJAuthoringDefinition version=\"1.0\">" +
                "<MenuFolder id=\"1\" type=\"Top\"><Parts><Rect top=\"10\"/></Parts><Parts><Rect top=\"20\"/></Parts>" +
                "<MenuFolder id=\"2\"><Parts><Rect top=\"30\"/><CommandData><TitleEditCommand currentValue=\"Trip\"/>" +
                "<TransitCommand linkedMenuFolderId=\"1\" enable=\"Yes\"/></CommandData></Parts></MenuFolder></MenuFolder>" +
                "<PlayListData><PlayList id=\"3\" title=\"Trip\"><Content contentId=\"5\"/></PlayList></PlayListData>" +
                "</BDJAuthoringDefinition>");

            PreviewDefinition preview;
            using (XmlFileReader reader = new XmlFileReader())
                preview = reader.ReadXmlFile(path);

            // Only the top folder is in this list; the nested one sits in its own menuFolderList.
            Assert.Single(preview.menuFolderList);
            // The folder's parts is the first Parts element, top 10, not the second one with top
            // 20.
            Assert.Equal(10, preview.menuFolderList[0].parts.rect.top);
            Parts inner = preview.menuFolderList[0].menuFolderList[0].parts;
            Assert.Equal(30, inner.rect.top);
            Assert.Equal("Trip", inner.commandData.titleEditCommand.currentValue);
            // The linkedMenuFolderId attribute is read as the number 1.
            Assert.Equal(1, inner.commandData.transitCommand.linkedMenuFolderID);
            Assert.Equal("Trip", preview.playListData.playList[0].title);
            Assert.Equal(5, preview.playListData.playList[0].contentList[0].contentID);

            // A non-numeric top makes ReadXmlFile return null instead of throwing.
            File.WriteAllText(path, "<BDJAuthoringDefinition><MenuFolder id=\"1\"><Parts><Rect top=\"ten\"/></Parts></MenuFolder></BDJAuthoringDefinition>");
            using (XmlFileReader reader = new XmlFileReader())
                Assert.Null(reader.ReadXmlFile(path));
        }

        [Fact]
        public void ImportedFileListGivesTheFilesAndEachSceneList()
        {
            // GetFileList returns the content entries as an ArrayList at index 0 and the scene
            // list as one ImportedFileInfo at index 1.
            string path = WriteFile("import.xml",
                "<vcmxml><contents>" +
                "<content sourcePath=\"C:\\a.mts\"><import groupGuid=\"g1\"/></content>" +
                "<content sourcePath=\"C:\\b.jpg\"><import groupGuid=\"g2\"/></content>" +
                "</contents>" +
                "<sceneList type=\"image\" name=\"Stills\"><item sourcePath=\"C:\\b.jpg\"/></sceneList>" +
                "</vcmxml>");

            ArrayList lists;
            using (XmlFileReader reader = new XmlFileReader())
                lists = reader.GetFileList(path);

            ArrayList files = (ArrayList)lists[0];
            Assert.Equal("C:\\a.mts", ((ImportedFileInfo)files[0]).FilePath);
            Assert.Equal("g2", ((ImportedFileInfo)files[1]).GroupGuid);
            ImportedFileInfo stills = (ImportedFileInfo)lists[1];
            // A scene list of type "image" becomes FileType.Picture, and its items become Files.
            Assert.Equal(FileType.Picture, stills.Type);
            Assert.Equal("Stills", stills.PlaylistName);
            Assert.Equal(new object[] { "C:\\b.jpg" }, stills.Files.ToArray());
        }

        [Fact]
        public void ACutListWrittenForAFileIsReadBack()
        {
            MediaFileProperty video = new MediaFileProperty();
            video.FileFullPath = "C:\\a.mts";
            // The first chapter is cut and the second is kept, so the read-back check covers both
            // CutState values.
            video.ChapterList.Add(new Chapter { StartPosition = 0, EndPosition = 300, CutState = true });
            video.ChapterList.Add(new Chapter { StartPosition = 300, EndPosition = 900, CutState = false });
            string path = Path.Combine(m_folder, "scenes.xml");

            // path is passed by ref, so the reader below opens whatever path the writer left in
            // it.
            using (XmlFileWriter writer = new XmlFileWriter())
                Assert.True(writer.WriteMediaFileInfo(video, ref path));
            MediaFileProperty read = new MediaFileProperty();
            using (XmlFileReader reader = new XmlFileReader())
                Assert.True(reader.GetMediaFileInfo(read, path));

            Assert.Equal(2, read.ChapterList.Count);
            Assert.Equal(300, read.ChapterList[1].StartPosition);
            Assert.Equal(900, read.ChapterList[1].EndPosition);
            Assert.True(read.ChapterList[0].CutState);
            Assert.False(read.ChapterList[1].CutState);
        }

        [Fact]
        public void ARecordedConvertedFileIsFoundThroughTheRegisteredList()
        {
            // KeyOf builds the key path the same way the code does, so the values written here are
            // the ones it reads.
            string CommonKey = UtilityTests.KeyOf(PelvovanProject.PELVOVAN_VP_Common, BraveniaModule.General);
            string record = WriteFile("converted.xml", "<ConvertedFileList Version=\"1.0\"></ConvertedFileList>");
            string converted = WriteFile("a.mpg", "movie");
            MidFileInfo info = new MidFileInfo();
            info.sourceFile = "C:\\a.dvr-ms";
            info.midFile = converted;
            info.SourceDate = "2008/05/01";
            try
            {
                // One value points at the record file; the other names a still-image list that
                // does not exist in the folder.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CommonKey))
                {
                    key.SetValue("ConvertedFileManagementFilePath", record);
                    key.SetValue("StillConvertedFileManagementFilePath", Path.Combine(m_folder, "none.xml"));
                }
                using (XmlFileWriter writer = new XmlFileWriter())
                {
                    // After the entry is written, the record answers true for its source path and
                    // false for any other.
                    Assert.True(writer.SetMidFileFormXml(info, record));
                    Assert.True(writer.IsExsitFilePath("C:\\a.dvr-ms", record));
                    Assert.False(writer.IsExsitFilePath("C:\\b.dvr-ms", record));
                }

                string found = null;
                using (MidFileXmlReader reader = new MidFileXmlReader())
                {
                    Assert.True(reader.GetConvertedFileList());
                    // The lookup succeeds with true and fails with false, and found still holds
                    // the converted path afterwards.
                    Assert.True(reader.SearchConvertedFile("C:\\a.dvr-ms", ref found, true));
                    Assert.False(reader.SearchConvertedFile("C:\\a.dvr-ms", ref found, false));
                }
                Assert.Equal(converted, found);
            }
            finally
            {
                // The false argument keeps this from throwing when the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(CommonKey, false);
            }
        }
    }
}
