/*
 * Declares registry hive names, a key path, value names and version strings as private constants,
 * alongside an empty constructor.
 */
using System;
namespace Bravenia.Utility
{
    public class OnimushaSetOptions
    {
        #region

        private const string HKCU = "hkcu";

        private const string HKLM = "hklm";

        private const string REG_KEY_ONIMUSHA_PATH = "Software\\Sony Corporation\\PELVOVAN VP Utilities";

        private const string CURRENT_VERSION = "CurrentVersion";

        private const string VERSION = "Version";

        private const string REQUIRE_ONIMUSHA_VERSION = "1.3.00.00000";

        private const string MAJOR_VERSION = "0.0";

        #endregion

        #region Constructor
        public OnimushaSetOptions()
        {
        }
        #endregion
    }
}
