/*
 * Tests the utility classes. These are RegistryEditor's key paths and reads, the StateManager
 * change-flag cascade, PowerManager observers and execution state, the VMP file parser and the
 * volume facade. Many of these touch shared state: the user registry hive, process environment
 * variables and singletons. For that reason the assembly attribute turns off parallel runs for
 * every test class here. KeyOf and CopyKey are helpers that other test classes also use or rely
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bravenia.Utility;
using Bravenia.Utility.StateManagerLogic;
using Bravenia.Utility.Volume;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bravenia.Tests
{
    /// <summary>
    /// An observer that records what the power subject calls.
    /// </summary>
    internal class RecordingObserver : IPowerObserverCLI
    {
        /// <summary>
        /// Notify records its argument in decimal, so a 0x12 broadcast shows as "Notify 18".
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public bool Notify(uint wParam) { Calls.Add("Notify " + wParam); return true; }
        public string GetModelName() { return "Test"; }
        public void SleepOn() { Calls.Add("SleepOn"); }
        public void SleepRecover() { Calls.Add("SleepRecover"); }
        public void ShutDownOn() { Calls.Add("ShutDownOn"); }
    }

    public class UtilityTests
    {
        /// <summary>
        /// Both paths come from RegistryEditor itself, so cleanup deletes the same keys the code
        /// reads.
        /// </summary>
        private static readonly string CommonKey = KeyOf(PelvovanProject.PELVOVAN_VP_Common, BraveniaModule.General);
        internal static readonly string EditorKey = KeyOf(PelvovanProject.Click_to_Disc_Editor_InstallPath, BraveniaModule.General);

        /// <summary>The key path the code builds for a project and module.</summary>
        internal static string KeyOf(PelvovanProject project, Enum module)
        {
            string key = null;
            // CreateRegistryPath writes the built path into key through the ref argument.
            new RegistryEditor().CreateRegistryPath(project, module, ref key);
            return key;
        }

        /// <summary>
        /// Copies values and subkeys recursively; DoNotExpandEnvironmentNames and the copied value
        /// kind keep expandable strings unexpanded, so a restore gives back the same data.
        /// </summary>
        private static void CopyKey(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames())
                to.SetValue(name, from.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), from.GetValueKind(name));
            foreach (string name in from.GetSubKeyNames())
                using (RegistryKey source = from.OpenSubKey(name))
                using (RegistryKey target = to.CreateSubKey(name))
                    CopyKey(source, target);
        }

        [Fact]
        public void ReadValueReadsTheUserHiveUnderTheProjectAndModuleKey()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CommonKey))
                    key.SetValue("ConvertedFileManagementFilePath", @"C:\Data\converted.xml");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyOf(PelvovanProject.Click_to_Disc_Editor, BraveniaModule.UI_MainWindow)))
                    key.SetValue("Recent", new[] { "a", "b" });

                RegistryEditor editor = new RegistryEditor();
                // Reading with the enum defaults finds the value written under CommonKey.
                Assert.Equal(@"C:\Data\converted.xml", editor.ReadValue(default(PelvovanProject), default(BraveniaModule), "ConvertedFileManagementFilePath"));
                // A multi-string value is read back with "\n" after each element; a module key
                // with no such value gives "".
                Assert.Equal("a\nb\n", editor.ReadValue(PelvovanProject.Click_to_Disc_Editor, BraveniaModule.UI_MainWindow, "Recent"));
                Assert.Equal("", editor.ReadValue(PelvovanProject.Click_to_Disc_Editor, BraveniaModule.UI_ListPlay, "Recent"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(CommonKey, false);
                Registry.CurrentUser.DeleteSubKeyTree(EditorKey, false);
            }
        }

        [Fact]
        public void ShortDateAndTimeFormatAreEmptyWithoutTheInternationalKey()
        {
            // The user's real International key is copied to a scratch key and deleted, so the
            // test can check the missing-key case and then restore it in finally.
            const string International = @"Control Panel\International";
            const string Saved = @"Software\Bravenia.Tests\International";
            RegistryKey existing = Registry.CurrentUser.OpenSubKey(International);
            if (existing != null)
            {
                using (existing)
                using (RegistryKey saved = Registry.CurrentUser.CreateSubKey(Saved))
                    CopyKey(existing, saved);
                Registry.CurrentUser.DeleteSubKeyTree(International);
            }
            try
            {
                RegistryEditor editor = new RegistryEditor();
                // Both reads give "" when the key is absent.
                Assert.Equal("", editor.GetRegEditCurrentSystemShortDate());
                Assert.Equal("", editor.GetRegEditCurrentSystemTimeFormat());
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(International))
                    key.SetValue("sShortDate", "yyyy/MM/dd");
                // The same editor sees the value added after it was created, so the reads go to
                // the registry each time.
                Assert.Equal("yyyy/MM/dd", editor.GetRegEditCurrentSystemShortDate());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(International, false);
                if (existing != null)
                {
                    using (RegistryKey saved = Registry.CurrentUser.OpenSubKey(Saved))
                    using (RegistryKey restored = Registry.CurrentUser.CreateSubKey(International))
                        CopyKey(saved, restored);
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Bravenia.Tests");
                }
            }
        }

        [Fact]
        public void StateManagerChangeFlagsCascadeDownwardOnly()
        {
            // The singleton keeps flags between tests, so the second half clears all three before
            // checking the cascade.
            StateManager state = StateManager.GetStateManagerInstance();
            // Setting the project flag also sets the preview and project-data flags.
            state.SetProjectChange(true);
            Assert.True(state.GePreviewChange());
            Assert.True(state.GetProjectDataChange());

            state.SetProjectChange(false);
            state.SetPreviewChange(false);
            state.SetProjectDataChange(false);
            // Setting preview sets project data but not project, so the flags cascade only
            // downward.
            state.SetPreviewChange(true);
            Assert.False(state.GetProjectChange());
            Assert.True(state.GetProjectDataChange());
        }

        [Fact]
        public void PowerManagerCallsAttachedObserversAndKeepsTheSystemAwake()
        {
            PowerManager power = PowerManager.GetPowermanager();
            RecordingObserver first = new RecordingObserver();
            RecordingObserver second = new RecordingObserver();
            power.Attcach(first);
            power.Attcach(second);

            // Broadcast returns true here, and every attached observer gets Notify followed by the
            // matching SleepOn or SleepRecover call.
            Assert.True(SystemPower.Broadcast(0x4));
            SystemPower.Broadcast(0x12);
            // first is detached before the first EndSession, so only second gets ShutDownOn; the
            // second EndSession reaches neither.
            power.Detach(first);
            SystemPower.EndSession();
            power.Detach(second);
            SystemPower.EndSession();

            Assert.Equal(new[] { "Notify 4", "SleepOn", "Notify 18", "SleepRecover" }, first.Calls);
            Assert.Equal(new[] { "Notify 4", "SleepOn", "Notify 18", "SleepRecover", "ShutDownOn" }, second.Calls);

            // Trace of the state: PreventScreen gives CONTINUOUS|DISPLAY; AllowTimerPower(false)
            // then AllowScreen gives CONTINUOUS|SYSTEM; AllowTimerPower(true) leaves CONTINUOUS
            // alone.
            power.PreventScreen();
            Assert.Equal(SystemPower.ES_CONTINUOUS | SystemPower.ES_DISPLAY_REQUIRED, SystemPower.ExecutionState);
            power.AllowTimerPower(false);
            power.AllowScreen();
            Assert.Equal(SystemPower.ES_CONTINUOUS | SystemPower.ES_SYSTEM_REQUIRED, SystemPower.ExecutionState);
            power.AllowTimerPower(true);
            Assert.Equal(SystemPower.ES_CONTINUOUS, SystemPower.ExecutionState);
        }

        [Fact]
        public void VMPFileParserListsTheMovieStillsAndVideos()
        {
            // The movie file exists so the parser can list it; the still and video paths are only
            // names in the XML.
            string folder = Path.Combine(Path.GetTempPath(), "vmp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string movie = Path.Combine(folder, "story.mpg");
            string vmp = Path.Combine(folder, "story.vmp");
            File.WriteAllText(movie, "movie");
            File.WriteAllText(vmp,
                "<vmp aspect=\"16:9\"><movie path=\"" + movie + "\"/>" +
                "<still path=\"a.jpg\" orientation=\"90\" mirror=\"true\"/><video path=\"b.mts\"/></vmp>");

            Dictionary<string, VMPContentInfo> contents = new Dictionary<string, VMPContentInfo>();
            using (VMPFileAnalyzer analyzer = new VMPFileAnalyzer())
            {
                Assert.True(analyzer.VMPFileParser(vmp, contents));
                // Parsing deletes the .vmp file itself.
                Assert.False(File.Exists(vmp));
                Assert.Equal(new[] { movie, "a.jpg", "b.mts" }, contents.Keys);
                // Orientation and mirror are read from the still's attributes; the video has no
                // mirror attribute, so it reads false.
                Assert.Equal(90, contents["a.jpg"].m_Orientation);
                Assert.True(contents["a.jpg"].m_Mirror);
                Assert.False(contents["b.mts"].m_Mirror);

                // DeleteTempFile removes the movie file, and a path with no file makes the parser
                // return false.
                analyzer.DeleteTempFile();
                Assert.False(File.Exists(movie));
                Assert.False(analyzer.VMPFileParser(Path.Combine(folder, "missing.vmp"), contents));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void VolumeFacadeSetsVolumeAndMuteAndReportsEachChange()
        {
            IMixerVolumeController mixer = VolumeFacade.CreateInstance().CreateMixerVolumeController();
            List<IVolumeEventArgs> changes = new List<IVolumeEventArgs>();
            mixer.OnVolumeChangedEvent += (sender, args) => changes.Add(args);
            // Starting unmuted makes the later IsMuting = true a change of state, so the last
            // event can be checked as ctMuting.
            mixer.IsMuting = false;

            mixer.Volume = 1000;
            mixer.IsMuting = true;

            Assert.Equal(1000, mixer.Volume);
            Assert.True(mixer.IsMuting);
            Assert.True(mixer.MinVolume < mixer.MaxVolume);
            Assert.Equal(ChangedType.ctMuting, changes[changes.Count - 1].Type);
            // Contains is used because the volume event's place among the recorded events is not
            // fixed.
            Assert.Contains(changes, args => args.Type == ChangedType.ctVolume && args.Volume == 1000);
            // Releases the facade instance this test used.
            VolumeFacade.DestroyInstance();
        }
    }
}
