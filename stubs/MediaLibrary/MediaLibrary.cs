// Stand-in for the platform's media library, which reads the length and frame rate of a media
// file. The library here is a plain text file, media.txt, in the host folder's subfolder
// "MediaLibrary" (HostFolder): one line for each known file, its full path, its length in
// milliseconds, and its frame rate as a numerator and a base, separated by tabs. It has no video
// decoder: the picture of a frame is a plain one, of a colour made from the file and the frame.
using System;
using System.Globalization;
using System.IO;

namespace Bravenia.Model
{
    internal static class MediaLibrary
    {
        /// <summary>
        /// False when the library does not know the file.
        /// </summary>
        public static bool GetMediaInfo(string path, out long durationMsec, out float framerate, out float framerateBase)
        {
            durationMsec = 0;
            framerate = 0;
            framerateBase = 1;
            string library = Path.Combine(HostFolder.Get("MediaLibrary"), "media.txt");
            if (path == null || !File.Exists(library))
                return false;
            foreach (string line in File.ReadAllLines(library))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 4 && String.Equals(fields[0], path, StringComparison.OrdinalIgnoreCase))
                {
                    durationMsec = Int64.Parse(fields[1], CultureInfo.InvariantCulture);
                    framerate = Single.Parse(fields[2], CultureInfo.InvariantCulture);
                    framerateBase = Single.Parse(fields[3], CultureInfo.InvariantCulture);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The picture of a known video at a frame, width by height, as 32-bit BGR pixels; null
        /// when the library does not know the file or the frame is not in the video.
        /// </summary>
        public static byte[] GetVideoFrame(string path, long frame, int width, int height)
        {
            long durationMsec;
            float framerate;
            float framerateBase;
            if (width <= 0 || height <= 0 || frame < 0 || !GetMediaInfo(path, out durationMsec, out framerate, out framerateBase))
                return null;
            if (framerateBase > 0 && frame >= durationMsec * (double)framerate / framerateBase / 1000)
                return null;
            int colour = path.ToUpperInvariant().GetHashCode() ^ (int)(frame * 2654435761L);
            byte[] pixels = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)colour;
                pixels[i + 1] = (byte)(colour >> 8);
                pixels[i + 2] = (byte)(colour >> 16);
            }
            return pixels;
        }
    }
}
