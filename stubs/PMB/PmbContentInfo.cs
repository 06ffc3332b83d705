// Stand-in for the photo-library program whose label database PMBProxy wraps. The database is a
// plain text file, labels.txt, in the host folder's subfolder "PMB" (HostFolder): one line for
// each registered file, its full path and then its labels, separated by tabs.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace PMBProxy
{
    /// <summary>
    /// The native instance of the photo library from which content infos read.
    /// </summary>
    public struct PmbInstanceFactory
    {
        internal static unsafe PmbInstanceFactory* Create()
        {
            return (PmbInstanceFactory*)Marshal.AllocHGlobal(sizeof(PmbInstanceFactory));
        }

        internal static unsafe void Delete(PmbInstanceFactory* pFactory)
        {
            Marshal.FreeHGlobal((IntPtr)pFactory);
        }
    }

    /// <summary>
    /// One file of the photo library.
    /// </summary>
    public class PmbContentInfo
    {
        private readonly string m_mainfilepath;
        private unsafe PmbInstanceFactory* m_pFactory;

        public PmbContentInfo(string mainfilepath)
        {
            m_mainfilepath = mainfilepath;
        }

        public unsafe void SetInstance(PmbInstanceFactory* pFactory)
        {
            m_pFactory = pFactory;
        }

        /// <summary>
        /// Adds the file's labels to labels; false without an instance, without a database or
        /// for a file the library does not hold.
        /// </summary>
        public unsafe bool GetLabelNameListByFilePath(ArrayList labels)
        {
            string database = Path.Combine(HostFolder.Get("PMB"), "labels.txt");
            if (m_pFactory == null || m_mainfilepath == null || !File.Exists(database))
                return false;
            foreach (string line in File.ReadAllLines(database))
            {
                string[] fields = line.Split('\t');
                if (String.Equals(fields[0], m_mainfilepath, StringComparison.OrdinalIgnoreCase))
                {
                    for (int i = 1; i < fields.Length; i++)
                        labels.Add(fields[i]);
                    return true;
                }
            }
            return false;
        }
    }
}
