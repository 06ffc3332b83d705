namespace Bravenia.Model
{
    /// <summary>
    /// Kind of a file, a playlist or a list of the model. Several parts spell one kind in several
    /// ways; the other spellings are aliases of the first.
    /// </summary>
    public enum FileType
    {
        None = 0,
        FILE_TYPE_UNKNOWN = None,
        /// <summary>
        /// Movies: playlists of type "movie".
        /// </summary>
        Video = 1,
        VIDEO = Video,
        MOVIE = Video,
        Movie = Video,
        /// <summary>
        /// Still pictures: playlists of type "image".
        /// </summary>
        Picture = 2,
        PICTURE = Picture,
        IMAGE = Picture,
        Image = Picture,
        Still = Picture,
        FILE_IMAGE = Picture,
        FILE_TYPE_PLAYLIST_JPEG = Picture,
        /// <summary>
        /// Movies and pictures together: playlists of type "movieAndImage", the lists of a BD-J disc.
        /// </summary>
        Media = 3,
        MIXED = Media,
        MovieAndImage = Media,
        MOVIE_AND_IMAGE = Media,
        List = Media,
        FILE_AUDIO = 4,
        /// <summary>
        /// An online album: playlists of type "onlineAlbum".
        /// </summary>
        OnlineFolder = 5,
        OnlineList = OnlineFolder,
        FILE_ONLINEVIDEO = OnlineFolder,
        MediaPicasa = 6,
        ONLINE_PICASA = MediaPicasa,
        MediaMSN = 7,
        ONLINE_MSN = MediaMSN,
        /// <summary>
        /// Every kind at once.
        /// </summary>
        ALL = 8
    }

    /// <summary>
    /// Disc format. The first three are the formats the authoring server numbers 0, 1 and 2.
    /// </summary>
    public enum DISC_FORMAT
    {
        /// <summary>
        /// DVD-Video ("DVDVideo", "DVD-VIDEO" in project files).
        /// </summary>
        DISC_FORMAT_DVD_VIDEO = 0,
        DVD = DISC_FORMAT_DVD_VIDEO,
        SD_DVD = DISC_FORMAT_DVD_VIDEO,
        DISC_STANDARD_DVD = DISC_FORMAT_DVD_VIDEO,
        /// <summary>
        /// HDMV ("HDMV" in project files).
        /// </summary>
        DISC_FORMAT_HIGH_MAT = 1,
        HDMVDVD = DISC_FORMAT_HIGH_MAT,
        BD_ROM = DISC_FORMAT_HIGH_MAT,
        DISC_STANDARD_HDDVD = DISC_FORMAT_HIGH_MAT,
        /// <summary>
        /// BD-J ("BD-J" in project files).
        /// </summary>
        DISC_FORMAT_BD_RE = 2,
        BD = DISC_FORMAT_BD_RE,
        BD_VIDEO = DISC_FORMAT_BD_RE,
        DISC_STANDARD_BD = DISC_FORMAT_BD_RE,
        AVCHD = 3,
        DISC_UNKNOWN = 4,
        /// <summary>
        /// No format chosen yet.
        /// </summary>
        DISC_FORMAT_MAX = 5
    }

    /// <summary>
    /// How the disc is written.
    /// </summary>
    public enum DISC_STATE
    {
        /// <summary>
        /// Settings of a non BD-J disc.
        /// </summary>
        DISC_SET_INFO = 0,
        /// <summary>
        /// Format the medium first ("Format").
        /// </summary>
        DS_FORMAT = 1,
        /// <summary>
        /// Write to a blank medium only ("BlankOnly").
        /// </summary>
        DS_COMPLETELY = 2,
        /// <summary>
        /// Add to what the medium holds ("Add").
        /// </summary>
        DS_APPEND = 3,
        /// <summary>
        /// Videos only, without opening movie, slideshow or menu options.
        /// </summary>
        OPENOPT = 4,
        VIDEOONLY = OPENOPT
    }

    public enum VIDEO_SYSTEM_MODEL
    {
        NTSC = 0,
        VIDEO_SYSTEM_MODEL_NTSC = NTSC,
        VSM_NTSC = NTSC,
        PAL = 1,
        VIDEO_SYSTEM_MODEL_PAL = PAL,
        VSM_PAL = PAL,
        VIDEO_SYSTEM_MODEL_OTHERS = 2
    }

    /// <summary>
    /// Background music of the menu template.
    /// </summary>
    public enum TEMPLATE_BACKGROUND_MUSIC
    {
        /// <summary>
        /// The template's own music (no bgmPath in the project file).
        /// </summary>
        TEMPLATE_MUSIC_DEFAULT = 0,
        ORIGINAL = TEMPLATE_MUSIC_DEFAULT,
        /// <summary>
        /// No music (an empty bgmPath).
        /// </summary>
        TEMPLATE_MUSIC_NOT_PLAY = 1,
        NO_SONG = TEMPLATE_MUSIC_NOT_PLAY,
        NONE = TEMPLATE_MUSIC_NOT_PLAY,
        TBM_NONE = TEMPLATE_MUSIC_NOT_PLAY,
        /// <summary>
        /// The user's own song (bgmPath names it).
        /// </summary>
        TEMPLATE_MUSIC_USING_DIFFERENT_SONG = 2,
        OWN_SONG = TEMPLATE_MUSIC_USING_DIFFERENT_SONG,
        TBM_INSTEAD = TEMPLATE_MUSIC_USING_DIFFERENT_SONG
    }

    public enum FileState
    {
        /// <summary>
        /// A video shown as its chapters: the exporters write each run of its cut chapters.
        /// </summary>
        Normal = 0,
        VIDEO_CHAPTER = Normal,
        /// <summary>
        /// A video closed to one whole content, as a project's tray item is read.
        /// </summary>
        MOVIE_CLOSE = 1
    }

    /// <summary>
    /// Why a file of a project needs the user's attention.
    /// </summary>
    public enum enumFileType
    {
        CONTENT_NOT_EXIST = 0,
        MUSIC_NOT_EXIST = 1,
        TEMPLATE_BGM_NOT_EXIST = 2,
        NEED_CONVERTED = 3
    }

    public enum SourceAddError
    {
        Success = 0,
        None = Success,
        PlaylistOverMaxNum = 1
    }

    /// <summary>
    /// Disc type of the contents editor.
    /// </summary>
    public enum DiscType
    {
        DVD = 0,
        HDMV = 1,
        BDJ = 2
    }

    public enum SortType
    {
        SORT_TYPE_NONE = 0,
        SORT_TYPE_TAKEN_TIME = 1,
        SORT_TYPE_FILE_NAME = 2
    }

    public enum TraySortType
    {
        TakenTime = 0,
        FileName = 1
    }

    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }

    public enum DisplayModel
    {
        Thumbnail = 0,
        Detail = 1
    }

    public enum DiscChangeOpeType
    {
        Keep = 0,
        Delete = 1
    }

    public enum CancleOperation
    {
        CancelAll = 0,
        CancelCurrent = 1
    }

    public enum CreatePlaylistType
    {
        ByLabel = 0,
        ByFolder = 1
    }

    public enum CutOpeError
    {
        Success = 0,
        /// <summary>
        /// No chapter of the video is chosen for the disc.
        /// </summary>
        NoCut = 1
    }

    public enum EvcOpeError
    {
        Success = 0,
        PlaylistOverMaxNum = 1
    }

    public enum UIType
    {
        TYPE_UNKNOWN = 0
    }

    /// <summary>
    /// The aspect of the DVD menu categories shown.
    /// </summary>
    public enum DVDCATEGORYType
    {
        DVD_CATEGORY_UNKNOWN = 0,
        DVD_CATEGORY_4_3 = 1,
        DVD_CATEGORY_16_9 = 2
    }

    public enum OnlineAlbumServiceID
    {
        MSN = 0,
        Picasa = 1
    }

    public enum ProjectType
    {
        ClickToDvdProject = 0,
        ClickToDvdHdvProject = 1
    }
}
