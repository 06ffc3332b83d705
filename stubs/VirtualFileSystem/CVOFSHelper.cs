// Stand-in for the virtual file system component, which on Windows gives an application a
// virtual store of its own. Here Start creates the application's store as a folder under the
// host folder (HostFolder, subfolder "VOFS") and remembers that it is started.
using System;
using System.IO;

namespace Bravenia.Utility
{
    internal struct CVOFSHelper
    {
        private bool m_started;

        public bool Start(string appName, bool isWindows7)
        {
            if (String.IsNullOrEmpty(appName))
                return false;
            if (!m_started)
            {
                Directory.CreateDirectory(Path.Combine(HostFolder.Get("VOFS"), appName));
                m_started = true;
            }
            return true;
        }
    }
}
