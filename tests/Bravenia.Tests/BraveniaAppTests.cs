/*
 * Checks where the app looks for its DrpEdit folder: a DrpEditPath value under the Disc Editor's
 * registry key is expected at the front of PATH once the app is built, and without it
 * GetDrpCommonPath is expected to give Common\DrpEdit under ApplicationDir. Registry and PATH are
 * shared by the whole process, so finally removes the editor key and restores the saved PATH.
 */
using System;
using System.IO;
using ASProxy;
using Bravenia.Logic.BraveniaApp;
using Bravenia.Utility;
using Microsoft.Win32;
using Xunit;

namespace Bravenia.Tests
{
    public class BraveniaAppTests
    {
        [Fact]
        public void TheDrpEditFolderGoesFirstInPathAndDefaultsToTheInstallFolder()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UtilityTests.KeyOf(PelvovanProject.Click_to_Disc_Editor, BraveniaModule.DiscEditor)))
                    key.SetValue("DrpEditPath", @"C:\Drp");
                using (BraveniaApp app = new BraveniaApp(LangType.English))
                    Assert.StartsWith(@"C:\Drp" + Path.PathSeparator, Environment.GetEnvironmentVariable("PATH"));

                // The second app must find no DrpEditPath value, so the expected folder can come
                // only from ApplicationDir.
                Registry.CurrentUser.DeleteSubKeyTree(UtilityTests.EditorKey, false);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UtilityTests.EditorKey))
                    key.SetValue("ApplicationDir", @"C:\Tool");
                using (BraveniaApp app = new BraveniaApp(LangType.English))
                    Assert.Equal(@"C:\Tool\Common\DrpEdit", app.GetDrpCommonPath("DrpEditPath"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(UtilityTests.EditorKey, false);
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
