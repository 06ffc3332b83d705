/*
 * Checks that VistaDialog splits a NUL-separated filter string into COMDLG_FILTERSPEC entries.
 * Each entry's name and spec pointers point to NUL-terminated UTF-16 text. The dialog reports zero
 * selected files before it is shown.
 */
using VistaFileOpenDialog;
using Xunit;

namespace Bravenia.Tests
{
    public class VistaFileOpenDialogTests
    {
        [Fact]
        public unsafe void FilterStringGivesOneFileTypeForEachNameAndPattern()
        {
            using (VistaDialog dialog = new VistaDialog())
            {
                Assert.True(dialog.SetOptions(FILEOPENDIALOGOPTIONS.FOS_ALLOWMULTISELECT | FILEOPENDIALOGOPTIONS.FOS_FILEMUSTEXIST));
                // Four NUL-separated pieces, read in name/pattern pairs, give two entries; the
                // string has no trailing NUL.
                Assert.True(dialog.SetFileType("Text (*.txt)\0*.txt\0Images (*.jpg;*.png)\0*.jpg;*.png"));

                COMDLG_FILTERSPEC[] fileTypes = dialog.GetFileTypes();

                Assert.Equal(2, fileTypes.Length);
                // new string(char*) reads up to the first NUL, and it runs inside the using block
                // while the dialog still exists.
                Assert.Equal("Text (*.txt)", new string((char*)fileTypes[0].pszName));
                Assert.Equal("*.txt", new string((char*)fileTypes[0].pszSpec));
                Assert.Equal("Images (*.jpg;*.png)", new string((char*)fileTypes[1].pszName));
                Assert.Equal("*.jpg;*.png", new string((char*)fileTypes[1].pszSpec));
                Assert.Equal(0u, dialog.GetFileNum());
            }
        }
    }
}
