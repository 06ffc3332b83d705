/*
 * Runs DiscExport against the file-based hosts. Each test sets BRAVENIA_HOST_DIR to a new temp
 * folder, so HostFolder.Get places every host file under it; a drive is a folder under Drives
 * named by its letter, with drive.txt giving its kind and media.txt the inserted medium. The
 * nested classes record callback notices and set wait handles that the tests wait on with
 * timeouts. Dispose releases the export before clearing the variable and deleting the folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using ASProxy;
using Bravenia.Logic.DiscExportor;
using Bravenia.Logic.ProjectManagement;
using Bravenia.Model;
using Bravenia.Utility;
using Xunit;

namespace Bravenia.Tests
{
    public class DiscExportTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test gets its own folder.
        /// </summary>
        private readonly string m_host = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
        private readonly DiscExport m_export = new DiscExport();

        /// <summary>
        /// AutoResetEvent clears after each WaitOne, so each of the two waits below needs a fresh
        /// notice; Last keeps the letter of the latest one as a char.
        /// </summary>
        private class DriveEvents : IDeviceDetectCallbackRef
        {
            public readonly AutoResetEvent Changed = new AutoResetEvent(false);
            public string Last;
            public void DiskInsert(sbyte driver) { Last = "insert " + (char)driver; Changed.Set(); }
            public void DiskEject(sbyte driver) { Last = "eject " + (char)driver; Changed.Set(); }
        }

        private class BurnEvents : IBurningCallbackRef, IFileConvertCallbackRef
        {
            public readonly ManualResetEvent Finished = new ManualResetEvent(false);
            /// <summary>
            /// Starts as ERROR_CANCELLED, so a finish notice that never comes leaves a failing
            /// result.
            /// </summary>
            public AuthoringServerResult Result = AuthoringServerResult.ERROR_CANCELLED;
            public uint Progress;
            public void NotifyProgress(uint percent) { Progress = percent; }
            public void NotifyFinish(AuthoringServerResult result) { Result = result; Finished.Set(); }
            public void NotifyStopProgram(stopProgram method) { }
        }

        /// <summary>
        /// The converter of a BD-J project.
        /// </summary>
        private class BDJConverter : IProjectConverter
        {
            public void SetProjectData(BraveniaProjectData projectData) { }
            public bool GetVideoList(ArrayList videoList) { return true; }
            public bool SetVideoList(ArrayList videoList) { return true; }
            /// <summary>
            /// Reports a BD disc that is not NTSC; the read-back test expects PAL on the recorded
            /// disc, and onlyOne is left as the caller passed it.
            /// </summary>
            public void GetDiscData(ref DISC_FORMAT format, ref bool IfNtsc, ref bool onlyOne) { format = DISC_FORMAT.BD; IfNtsc = false; }
            public bool MakeUpdateFile(ref string filePath) { return false; }
            public bool GetEstimateData(ArrayList videoData, ArrayList pictureData) { return true; }
        }

        public DiscExportTests()
        {
            // Set before AddDrive and any host call so every file lands under m_host; drive E gets
            // a folder with neither file.
            Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", m_host);
            AddDrive("E", null, null);
            m_export.SetAuthoringServerInterface(new AuthoringServerProxy(LangType.English));
        }

        public void Dispose()
        {
            // Clearing the variable makes later HostFolder.Get calls fall back to BraveniaHost in
            // the temp folder; the host folder is then deleted with all it holds.
            m_export.Dispose();
            Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", null);
            Directory.Delete(m_host, true);
        }

        /// <summary>
        /// Makes Drives\letter under m_host; a null kind or media leaves out drive.txt or
        /// media.txt, and the drive folder is returned.
        /// </summary>
        private string AddDrive(string letter, string kind, string media)
        {
            string drive = Path.Combine(m_host, "Drives", letter);
            Directory.CreateDirectory(drive);
            if (kind != null)
                File.WriteAllText(Path.Combine(drive, "drive.txt"), kind);
            if (media != null)
                File.WriteAllText(Path.Combine(drive, "media.txt"), media);
            return drive;
        }

        [Fact]
        public void TheWatcherTellsTheCallbackOfDiscsPutInAndTakenOut()
        {
            DriveEvents events = new DriveEvents();
            Assert.True(m_export.CreateDetector());
            Assert.True(m_export.AttachDeviceDetectCallback(events));
            Assert.True(m_export.StartDiscWatcher());

            // Writing media.txt into E is expected to bring an insert notice within 5 seconds, and
            // deleting it an eject notice.
            File.WriteAllText(Path.Combine(m_host, "Drives", "E", "media.txt"), "DVD_R 4700000000");
            Assert.True(events.Changed.WaitOne(5000));
            Assert.Equal("insert E", events.Last);
            File.Delete(Path.Combine(m_host, "Drives", "E", "media.txt"));
            Assert.True(events.Changed.WaitOne(5000));
            Assert.Equal("eject E", events.Last);

            Assert.True(m_export.DetachDeviceDetectCallback(events));
            // A second detach of the same callback is expected to fail, as it is no longer
            // attached.
            Assert.False(m_export.DetachDeviceDetectCallback(events));
        }

        [Fact]
        public void DrivesAndTheirMediaAreReportedForTheSelectedDrive()
        {
            string drive = AddDrive("F", "BD", "BD_RE 25000000000");
            Directory.CreateDirectory(Path.Combine(drive, "disc"));
            File.WriteAllBytes(Path.Combine(drive, "disc", "a.m2ts"), new byte[3000]);
            uint count = 0, capability = 0;
            ArrayList bdDrives = new ArrayList();
            MediaType type = MediaType.NONE;
            MediaStatus status = MediaStatus.NO_MEDIA;
            ulong used = 0, usedByFileSize = 0;

            Assert.Equal(AuthoringServerResult.OK, m_export.GetNumberOfDrives(ref count));
            m_export.GetDBDriverList(bdDrives);
            Assert.Equal(AuthoringServerResult.OK, m_export.SelectDrive((sbyte)'F'));
            m_export.GetMediaType(ref type);
            m_export.GetMediaUsedSpace(ref used);
            m_export.GetMediaUsedSpaceByFileSize(ref usedByFileSize);
            m_export.GetMediaStatus(ref status, ref capability);

            // Two drives are expected, E from the constructor and F; only F, whose drive.txt says
            // BD, is listed as a BD drive.
            Assert.Equal(2u, count);
            Assert.Equal(new object[] { (sbyte)'F' }, bdDrives.ToArray());
            Assert.Equal(MediaType.BD_RE, type);
            // Used space is expected as 4096 while the size by files is the file's exact 3000
            // bytes.
            Assert.Equal(4096ul, used);
            Assert.Equal(3000ul, usedByFileSize);
            Assert.Equal(MediaStatus.APPENDABLE, status);

            // After Eject no medium is expected, and UpdateMediaInformation(1000) is expected to
            // report it appendable again.
            Assert.Equal(AuthoringServerResult.OK, m_export.Eject());
            m_export.GetMediaStatus(ref status, ref capability);
            Assert.Equal(MediaStatus.NO_MEDIA, status);
            m_export.UpdateMediaInformation(1000);
            m_export.GetMediaStatus(ref status, ref capability);
            Assert.Equal(MediaStatus.APPENDABLE, status);
        }

        [Fact]
        public void ARecordedDiscIsReadBackWithTheServersApplication()
        {
            AddDrive("F", "BD", "BD_R 25000000000");
            string movie = Path.Combine(m_host, "a.m2ts");
            File.WriteAllBytes(movie, new byte[5000]);
            // The authoring definition goes to the shared temp folder rather than m_host, so
            // finally deletes it; it holds one movie and one play list, Day 1.
            string burning = Path.Combine(Path.GetTempPath(), "burning-temp.xml");
            File.WriteAllText(burning,
                "<BDJAuthoringDefinition version=\"1.0\"><DiscInformation title=\"Trip\" mediaFormat=\"BlankOnly\"/>" +
                "<ContentTray><ContentDef type=\"Movie\" contentId=\"1\"><Source filePath=\"" + movie + "\"/></ContentDef></ContentTray>" +
                "<PlayListData><PlayList matchingId=\"2\" title=\"Day 1\"><Content contentId=\"1\"/></PlayList></PlayListData>" +
                "</BDJAuthoringDefinition>");
            BurnEvents events = new BurnEvents();
            string logFile = null, title = null, version = null, serverVersion = null;
            uint playLists = 0;
            bool updatable = true;
            VideoSystemValue videoSystem = VideoSystemValue.NTSC;
            try
            {
                m_export.SetProjectConverterInterface(new BDJConverter());
                m_export.CreateAuthoringServer2(LangType.English);
                m_export.SelectDrive((sbyte)'F');
                Assert.Equal(AuthoringServerResult.OK, m_export.Initialize(DiscType.BDJ, ref logFile, 0, null));
                Assert.Equal(AuthoringServerResult.OK, m_export.StartRecord(events, events, 0));
                // While recording SystemPower holds 0x80000003, ES_CONTINUOUS with both required
                // flags; after DeleteTempFile only 0x80000000 is expected, as
                // SetThreadExecutionState keeps only calls carrying ES_CONTINUOUS.
                Assert.Equal(SystemPower.ES_CONTINUOUS | SystemPower.ES_DISPLAY_REQUIRED | SystemPower.ES_SYSTEM_REQUIRED, SystemPower.ExecutionState);
                Assert.True(events.Finished.WaitOne(10000));
                m_export.DeleteTempFile();
                Assert.Equal(SystemPower.ES_CONTINUOUS, SystemPower.ExecutionState);
            }
            finally
            {
                File.Delete(burning);
            }

            Assert.Equal(AuthoringServerResult.OK, events.Result);
            Assert.Equal(100u, events.Progress);
            m_export.GetDiscTitle(ref title);
            m_export.GetNumberOfPlayList(ref playLists);
            m_export.GetInfoOnDiscVideoSystem(ref videoSystem);
            m_export.GetCurrentBDJApplicationVersion(ref version);
            m_export.GetBDJApplicationVersion(ref serverVersion);
            m_export.IsUpdatable(ref updatable);
            Assert.Equal("Trip", title);
            Assert.Equal(1u, playLists);
            // PAL matches the IfNtsc false that BDJConverter reports; the disc's application
            // version is expected to equal the server's, and the disc not to be updatable.
            Assert.Equal(VideoSystemValue.PAL, videoSystem);
            Assert.Equal(serverVersion, version);
            Assert.False(updatable);
        }

        [Fact]
        public void TranscodersComeFromTheCapabilityAndFailuresReachGetLastError()
        {
            Directory.CreateDirectory(Path.Combine(m_host, "Transcoder"));
            // caps.txt under the Transcoder host folder gives the capability; 5 is 1 | 4, and the
            // test expects 4 as fastest, 1 usable and 2 refused.
            File.WriteAllText(Path.Combine(m_host, "Transcoder", "caps.txt"), "5");
            uint caps = 0, fastest = 0, bindingSec = 0;

            m_export.GetTranscodeCapability(ref caps);
            m_export.GetFastestTranscodeOptions(ref fastest, ref bindingSec);
            Assert.Equal(5u, caps);
            Assert.Equal(4u, fastest);
            Assert.Equal(AuthoringServerResult.OK, m_export.CanUseTargetTranscoders(1));
            // A success is expected to leave GetLastError at 0, and each failure below to leave
            // its own result there.
            Assert.Equal(0u, m_export.GetLastError());

            Assert.Equal(AuthoringServerResult.ERROR_NOT_SUPPORTED, m_export.CanUseTargetTranscoders(2));
            Assert.Equal((uint)AuthoringServerResult.ERROR_NOT_SUPPORTED, m_export.GetLastError());
            // Z has no folder under Drives, so selecting it is expected to fail with
            // ERROR_NO_DRIVE.
            Assert.Equal(AuthoringServerResult.ERROR_NO_DRIVE, m_export.SelectDrive((sbyte)'Z'));
            Assert.Equal((uint)AuthoringServerResult.ERROR_NO_DRIVE, m_export.GetLastError());
        }
    }
}
