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
        public readonly List<string> Calls = new List<string>();
        public bool Notify(uint wParam) { Calls.Add("Notify " + wParam); return true; }
        public string GetModelName() { return "Test"; }
        public void SleepOn() { Calls.Add("SleepOn"); }
        public void SleepRecover() { Calls.Add("SleepRecover"); }
        public void ShutDownOn() { Calls.Add("ShutDownOn"); }
    }

    public class UtilityTests
    {
        private const string CommonKey = @"Software\Sony Corporation\PELVOVAN VP Common";
        internal const string EditorKey = @"Software\Sony Corporation\Click to Disc Editor";

        [Fact]
        public void ReadValueReadsTheUserHiveUnderTheProjectAndModuleKey()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CommonKey))
                    key.SetValue("ConvertedFileManagementFilePath", @"C:\Data\converted.xml");
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EditorKey + @"\1.0\UI\MainWindow"))
                    key.SetValue("Recent", new[] { "a", "b" });

                RegistryEditor editor = new RegistryEditor();
                Assert.Equal(@"C:\Data\converted.xml", editor.ReadValue(default(PelvovanProject), default(BraveniaModule), "ConvertedFileManagementFilePath"));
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
            const string International = @"Control Panel\International";
            using (RegistryKey existing = Registry.CurrentUser.OpenSubKey(International))
            {
                if (existing != null)
                    return;
            }
            RegistryEditor editor = new RegistryEditor();
            Assert.Equal("", editor.GetRegEditCurrentSystemShortDate());
            Assert.Equal("", editor.GetRegEditCurrentSystemTimeFormat());
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(International))
                    key.SetValue("sShortDate", "yyyy/MM/dd");
                Assert.Equal("yyyy/MM/dd", editor.GetRegEditCurrentSystemShortDate());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(International, false);
            }
        }

        [Fact]
        public void StateManagerChangeFlagsCascadeDownwardOnly()
        {
            StateManager state = StateManager.GetStateManagerInstance();
            state.SetProjectChange(true);
            Assert.True(state.GePreviewChange());
            Assert.True(state.GetProjectDataChange());

            state.SetProjectChange(false);
            state.SetPreviewChange(false);
            state.SetProjectDataChange(false);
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

            Assert.True(SystemPower.Broadcast(0x4));
            SystemPower.Broadcast(0x12);
            power.Detach(first);
            SystemPower.EndSession();
            power.Detach(second);
            SystemPower.EndSession();

            Assert.Equal(new[] { "Notify 4", "SleepOn", "Notify 18", "SleepRecover" }, first.Calls);
            Assert.Equal(new[] { "Notify 4", "SleepOn", "Notify 18", "SleepRecover", "ShutDownOn" }, second.Calls);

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
                Assert.False(File.Exists(vmp));
                Assert.Equal(new[] { movie, "a.jpg", "b.mts" }, contents.Keys);
                Assert.Equal(90, contents["a.jpg"].m_Orientation);
                Assert.True(contents["a.jpg"].m_Mirror);
                Assert.False(contents["b.mts"].m_Mirror);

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
            mixer.IsMuting = false;

            mixer.Volume = 1000;
            mixer.IsMuting = true;

            Assert.Equal(1000, mixer.Volume);
            Assert.True(mixer.IsMuting);
            Assert.True(mixer.MinVolume < mixer.MaxVolume);
            Assert.Equal(ChangedType.ctMuting, changes[changes.Count - 1].Type);
            Assert.Contains(changes, args => args.Type == ChangedType.ctVolume && args.Volume == 1000);
            VolumeFacade.DestroyInstance();
        }
    }
}
