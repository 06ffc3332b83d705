using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Bravenia.Model
{
    /// <summary>
    /// One media file of the resource tray or a playlist. Playlists and the tray hold the same
    /// objects, so an object is compared by reference.
    /// </summary>
    public class MediaFileProperty
    {
        /// <summary>
        /// Latitude and longitude of a file without GPS data; positions of 200 and above are none.
        /// </summary>
        private const double NO_POSITION = 32767.0;

        #region member
        private int m_id;
        private FileType m_type;
        private FileState m_state;
        private string m_fileFullPath;
        private string m_fileName;
        private string m_preConvertedPath;
        private string m_title;
        private string m_takenTime;
        private string m_model;
        private string m_channelName;
        private string m_programInfomation;
        private string m_groupGuid;
        private string m_mapDatum;
        private double m_latitude;
        private double m_longitude;
        private int m_direction;
        private long m_duration;
        private long m_oriDuration;
        private float m_framerate;
        private float m_framerateBase;
        private long m_inPointFrame;
        private long m_outPointFrame;
        private uint m_thumbnailFrame;
        private int m_cutCount;
        private bool m_isPMB;
        private Collection<Chapter> m_chapterList;
        private ArrayList m_playListIcons;
        #endregion

        #region Constructor
        public MediaFileProperty()
        {
            m_state = FileState.Normal;
            m_cutCount = 1;
            m_framerateBase = 1;
            m_latitude = NO_POSITION;
            m_longitude = NO_POSITION;
            m_chapterList = new Collection<Chapter>();
            m_playListIcons = new ArrayList();
        }
        #endregion

        #region method
        /// <summary>
        /// Appends the chapters to the chapter list.
        /// </summary>
        public void AddChapter(Collection<Chapter> chapters)
        {
            foreach (Chapter chapter in chapters)
            {
                m_chapterList.Add(chapter);
            }
        }
        #endregion

        #region property
        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public FileType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        public FileState State
        {
            get { return m_state; }
            set { m_state = value; }
        }
        public string FileFullPath
        {
            get { return m_fileFullPath; }
            set { m_fileFullPath = value; }
        }
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }
        /// <summary>
        /// The path of the file before it was converted; the same as FileFullPath for a file that
        /// needed no conversion.
        /// </summary>
        public string PreConvertedPath
        {
            get { return m_preConvertedPath; }
            set { m_preConvertedPath = value; }
        }
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }
        public string TakenTime
        {
            get { return m_takenTime; }
            set { m_takenTime = value; }
        }
        /// <summary>
        /// The camera model that took the file.
        /// </summary>
        public string Model
        {
            get { return m_model; }
            set { m_model = value; }
        }
        public string ChannelName
        {
            get { return m_channelName; }
            set { m_channelName = value; }
        }
        public string ProgramInfomation
        {
            get { return m_programInfomation; }
            set { m_programInfomation = value; }
        }
        public string GroupGuid
        {
            get { return m_groupGuid; }
            set { m_groupGuid = value; }
        }
        public string MapDatum
        {
            get { return m_mapDatum; }
            set { m_mapDatum = value; }
        }
        public double Latitude
        {
            get { return m_latitude; }
            set { m_latitude = value; }
        }
        public double Longitude
        {
            get { return m_longitude; }
            set { m_longitude = value; }
        }
        /// <summary>
        /// The rotation of a picture in degrees.
        /// </summary>
        public int Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }
        /// <summary>
        /// The length played, and the length of the whole file.
        /// </summary>
        public long Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }
        public long OriDuration
        {
            get { return m_oriDuration; }
            set { m_oriDuration = value; }
        }
        /// <summary>
        /// The frame rate is Framerate / FramerateBase frames a second.
        /// </summary>
        public float Framerate
        {
            get { return m_framerate; }
            set { m_framerate = value; }
        }
        public float FramerateBase
        {
            get { return m_framerateBase; }
            set { m_framerateBase = value; }
        }
        public long InPointFrame
        {
            get { return m_inPointFrame; }
            set { m_inPointFrame = value; }
        }
        public long OutPointFrame
        {
            get { return m_outPointFrame; }
            set { m_outPointFrame = value; }
        }
        public uint ThumbnailFrame
        {
            get { return m_thumbnailFrame; }
            set { m_thumbnailFrame = value; }
        }
        /// <summary>
        /// How many contents the file gives on a disc: one for each cut (chosen chapter) of a
        /// video.
        /// </summary>
        public int CutCount
        {
            get { return m_cutCount; }
            set { m_cutCount = value; }
        }
        /// <summary>
        /// True for a file whose labels come from the photo library.
        /// </summary>
        public bool IsPMB
        {
            get { return m_isPMB; }
            set { m_isPMB = value; }
        }
        public Collection<Chapter> ChapterList
        {
            get { return m_chapterList; }
            set { m_chapterList = value; }
        }
        public ArrayList PlayListIcons
        {
            get { return m_playListIcons; }
            set { m_playListIcons = value; }
        }
        #endregion
    }
}
