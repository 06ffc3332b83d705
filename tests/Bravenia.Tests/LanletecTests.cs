/*
 * Checks that StringConvertor gives back the same text whether it is built from a string, a char
 * array, a char pointer or a ushort pointer, and that a null string or null array throws. Also
 * checks that raising the music handler's error event, with a native code stored in the shared
 * GlobalObjects.g_MusicParam, throws a FacadeException. That exception carries the mapped ErrorId,
 * the same parameter object and its message text.
 */
using System;
using Lanletec.FileSelect;
using StringUtilities;
using Xunit;

namespace Bravenia.Tests
{
    public class LanletecTests
    {
        [Fact]
        public unsafe void StringConvertorGivesTheSameTextFromEveryForm()
        {
            // Pinning the literal gives both pointer constructors the same UTF-16 buffer; the
            // ushort* cast reads those same code units as ushort.
            fixed (char* text = "Disc 1")
            {
                using (StringConvertor fromString = new StringConvertor("Disc 1"))
                using (StringConvertor fromArray = new StringConvertor("Disc 1".ToCharArray()))
                using (StringConvertor fromChars = new StringConvertor(text))
                using (StringConvertor fromWide = new StringConvertor((ushort*)text))
                {
                    Assert.Equal("Disc 1", fromString.ToString());
                    Assert.Equal("Disc 1", fromArray.op_Implicit());
                    Assert.Equal("Disc 1", fromChars.ToString());
                    Assert.Equal("Disc 1".ToCharArray(), fromWide.CharArray);
                }
            }
        }

        [Fact]
        public void StringConvertorRefusesNull()
        {
            // xUnit's Assert.Throws<Exception> passes only for exactly System.Exception, so a
            // derived type such as ArgumentNullException would fail these checks.
            Assert.Throws<Exception>(() => new StringConvertor((string)null));
            Assert.Throws<Exception>(() => new StringConvertor((char[])null));
        }

        /// <summary>
        /// The first four rows map consecutive native codes to their own ids; the last row checks
        /// that a code other than those four maps to PB_MSG_UNEXPECTED_ERROR.
        /// </summary>
        [Theory]
        [InlineData(0x80044100u, ErrorId.PB_MSG_SEARCH_FILE_ERROR, "Failed to search for files.")]
        [InlineData(0x80044101u, ErrorId.PB_MSG_FILE_FILTER_ERROR, "Failed to set the file filter.")]
        [InlineData(0x80044102u, ErrorId.PB_MSG_CHANGE_DIRECTORY_ERROR, "Failed to change the directory.")]
        [InlineData(0x80044103u, ErrorId.PB_MSG_LOAD_FILE_MANAGER_ERROR, "Failed to load the file manager.")]
        [InlineData(0x800440FFu, ErrorId.PB_MSG_UNEXPECTED_ERROR, "An unknown error occurred.")]
        public void NativeErrorIsThrownAsFacadeExceptionWithItsId(uint code, ErrorId expected, string what)
        {
            // g_MusicParam is a process-wide static that each case overwrites, which is why the
            // assembly turns off parallel test runs.
            GlobalObjects.g_MusicParam.ErrorId = code;

            FacadeException error = Assert.Throws<FacadeException>(() => GlobalObjects.g_MusicHandler.raise_OnErrorHandler(this, GlobalObjects.g_MusicParam));

            Assert.Equal(expected, error.ErrorID);
            Assert.Same(GlobalObjects.g_MusicParam, error.Param);
            Assert.Equal(what, error.Param.What);
        }
    }
}
