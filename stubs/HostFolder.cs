// Part of the stand-ins for the outside hosts: the folder in which they keep their files. The
// setting is the environment variable BRAVENIA_HOST_DIR; without it, a folder in the temp folder.
using System;
using System.IO;

internal static class HostFolder
{
    public static string Get(string name)
    {
        string root = Environment.GetEnvironmentVariable("BRAVENIA_HOST_DIR");
        if (String.IsNullOrEmpty(root))
            root = Path.Combine(Path.GetTempPath(), "BraveniaHost");
        return Path.Combine(root, name);
    }
}
