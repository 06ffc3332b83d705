using System;
using System.IO;

namespace Bravenia.Model
{
    /// <summary>
    /// Reads the properties of media files: what the file itself tells (path, name, kind, date)
    /// and, from the platform's media library, its length and frame rate.
    /// </summary>
    public class MediaFileManager
    {
        private static readonly string[] VIDEO_EXTENSIONS = { ".mpg", ".mpeg", ".m2ts", ".mts", ".m2t", ".mod", ".tod", ".vob", ".avi", ".wmv", ".mp4", ".m4v", ".mov", ".dvr-ms" };
        private static readonly string[] AUDIO_EXTENSIONS = { ".mp3", ".wav", ".wma", ".m4a", ".aac" };
        private static MediaFileManager m_pInstance;

        private MediaFileManager()
        {
        }

        public static MediaFileManager GetInstance()
        {
            if (m_pInstance == null)
            {
                m_pInstance = new MediaFileManager();
            }
            return m_pInstance;
        }

        /// <summary>
        /// True for a file whose extension is a video format's.
        /// </summary>
        public bool IsVideo(string fileName)
        {
            return Array.IndexOf(VIDEO_EXTENSIONS, Path.GetExtension(fileName).ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Fills the properties of the file at path. isNewFile marks a file just added, whose
        /// path before conversion is the path itself; otherwise the property keeps the path it was
        /// converted from.
        /// </summary>
        public void GetMediaFileProperty(string path, MediaFileProperty property, bool isNewFile)
        {
            property.FileFullPath = path;
            property.FileName = Path.GetFileName(path);
            if (isNewFile)
            {
                property.PreConvertedPath = path;
            }
            if (IsVideo(path))
            {
                property.Type = FileType.Video;
            }
            else if (Array.IndexOf(AUDIO_EXTENSIONS, Path.GetExtension(path).ToLowerInvariant()) >= 0)
            {
                property.Type = FileType.FILE_AUDIO;
            }
            else
            {
                property.Type = FileType.Picture;
            }
            if (File.Exists(path))
            {
                property.TakenTime = File.GetLastWriteTime(path).ToString();
            }

            long durationMsec;
            float framerate, framerateBase;
            if (MediaLibrary.GetMediaInfo(path, out durationMsec, out framerate, out framerateBase))
            {
                property.OriDuration = durationMsec;
                property.Duration = durationMsec;
                property.Framerate = framerate;
                property.FramerateBase = framerateBase;
                // The frame after the last one: the out point of the whole video.
                if (framerateBase > 0)
                {
                    property.OutPointFrame = (long)(durationMsec * (double)framerate / framerateBase / 1000);
                }
            }
        }
    }
}
