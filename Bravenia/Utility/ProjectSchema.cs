/*
 * Plain data classes that mirror the tags of the project file: content tray, playlists, disc list
 * with slide-show audio, option menus, UI images, play commands and title edits. Each class only
 * stores values behind get/set properties; none validates input or keeps one field consistent with
 * another. Nested collections start as null, except the chapter list of PartsContenDefMovie, so
 * code that builds a tree must create each Collection before adding to it, and code that reads one
 * must check for null. PartsContenDef and its three subclasses describe the entries inside
 * PlayContents, and ContenType decides which SourceType ResourceType reports.
 */
using System;
using System.Collections.ObjectModel;

namespace Bravenia.Utility
{
    ////////////////////////////////////
    // スキーマ　ContenTray

    /// <summary>
    /// Chapterタグ
    /// </summary>
    public class Chapter
    {
        /// <summary>
        /// The start frame is stored as text while the thumbnail frame is a long; nothing here
        /// converts between them.
        /// </summary>
        private string m_startFrame;
        private int m_matchingId;
        private long m_thumbnailFrame;

        /// <summary>
        /// A new chapter has a null start frame and a matchingId and thumbnail frame of zero.
        /// </summary>
        public Chapter()
        {
            m_startFrame = null;
            m_matchingId = 0;
            m_thumbnailFrame = 0;
        }

        /// <summary>
        /// チャプターの開始フレーム
        /// </summary>
        public string startFrame
        {
            get { return m_startFrame; }
            set { m_startFrame = value; }
        }

        /// <summary>
        /// 識別ID
        /// </summary>
        public int matchingId
        {
            get { return m_matchingId; }
            set { m_matchingId = value; }
        }

        /// <summary>
        /// サムネイルとして取り込むフレーム数
        /// </summary>
        public long thumbnailFrame
        {
            get { return m_thumbnailFrame; }
            set { m_thumbnailFrame = value; }
        }
    };

    /// <summary>
    /// ChpterTag
    /// </summary>
    public class ChapterList
    {
        private Collection<Chapter> m_list;
        public ChapterList()
        {
            // The list starts as null; callers must assign a Collection before adding chapters.
            m_list = null;
        }
        /// <summary>
        /// チャプター
        /// </summary>
        public Collection<Chapter> list
        {
            get { return m_list; }
            set { m_list = value; }
        }
    };

    /// <summary>
    /// Sourceタグ
    /// </summary>
    public class Source
    {
        private string m_filePath;
        public Source()
        {
            m_filePath = null;
        }
        /// <summary>
        /// ソースのファイルパス
        /// </summary>
        public string filePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
    };

    /// <summary>
    /// OnlineSourceタグ
    /// </summary>
    public class OnlineSource
    {
        /// <summary>
        /// The service id is a plain int here, while SimplePlayListInfo uses an enum; any
        /// conversion between them is up to the caller.
        /// </summary>
        private int m_serviceId;
        private string m_playListId;
        private int m_index;
        public OnlineSource()
        {
            m_serviceId = 0;
            // playListId starts as an empty string rather than null, unlike most text fields in
            // these classes.
            m_playListId = "";
            m_index = 0;
        }
        /// <summary>
        /// サービスID
        /// </summary>
        public int serviceId
        {
            get { return m_serviceId; }
            set { m_serviceId = value; }
        }

        /// <summary>
        /// プレイリストID
        /// </summary>
        public string playListId
        {
            get { return m_playListId; }
            set { m_playListId = value; }
        }

        /// <summary>
        /// コンテンツ番号
        /// </summary>
        public int index
        {
            get { return m_index; }
            set { m_index = value; }
        }
    };

    /// <summary>
    /// Contentsタグ
    /// </summary>
    public class ContentsDef
    {
        private int m_contentID;
        /// <summary>
        /// Free text: the type summary lists Movie and Still, but the setter accepts any string.
        /// </summary>
        private string m_type;
        private long m_inPointFrame;
        private long m_outPointFrame;
        private Source m_source;
        private OnlineSource m_onlineSource;
        private ChapterList m_chapterList;
        /// <summary>
        /// The property summary gives 0 to 3, but the setter stores any int unchecked.
        /// </summary>
        private int m_rotate;

        /// <summary>
        /// outPointFrame is not assigned here and keeps the default 0. source, onlineSource and
        /// chapterList start as null and must be created before their members are used.
        /// </summary>
        public ContentsDef()
        {
            m_contentID = 0;
            m_type = null;
            m_inPointFrame = 0;
            m_source = null;
            m_onlineSource = null;
            m_chapterList = null;
            m_rotate = 0;
        }

        /// <summary>
        /// コンテンツ番号
        /// </summary>
        public int contentID
        {
            get { return m_contentID; }
            set { m_contentID = value; }
        }

        /// <summary>
        /// 回転状態を0～3で保存
        /// </summary>
        public int rotate
        {
            get { return m_rotate; }
            set { m_rotate = value; }
        }

        /// <summary>
        /// コンテンツタイプ
        /// [Movie,Still]
        /// </summary>
        public string type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// インポインと
        /// </summary>
        public long inPointFrame
        {
            get { return m_inPointFrame; }
            set { m_inPointFrame = value; }
        }

        /// <summary>
        /// アウトポイント
        /// </summary>
        public long outPointFrame
        {
            get { return m_outPointFrame; }
            set { m_outPointFrame = value; }
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        public Source source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        /// <summary>
        /// オンラインスタテータス
        /// </summary>
        public OnlineSource onlineSource
        {
            get { return m_onlineSource; }
            set { m_onlineSource = value; }
        }

        /// <summary>
        /// リスト
        /// </summary>
        public ChapterList chapterList
        {
            get { return m_chapterList; }
            set { m_chapterList = value; }
        }
    };

    /// <summary>
    /// ContenTrayタグ
    /// ドキュメントのルート
    /// </summary>
    public class ContentTray
    {
        private Collection<ContentsDef> m_contensDef;
        public ContentTray()
        {
            // The root's list starts as null, so "no tray assigned" and "empty tray" are different
            // states; check for null before reading Count.
            m_contensDef = null;
        }
        /// <summary>
        /// コンテンツ定義リスト
        /// </summary>
        public Collection<ContentsDef> contensDef
        {
            get { return m_contensDef; }
            set { m_contensDef = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　Playlist
    /// <summary>
    /// Contentタグ
    /// </summary>
    public class Content
    {
        private int m_contentID;
        private long m_inPointFrame;
        private long m_outPointFrame;

        /// <summary>
        /// As in ContentsDef, only contentID and inPointFrame are assigned here; outPointFrame
        /// keeps the default 0.
        /// </summary>
        public Content()
        {
            m_contentID = 0;
            m_inPointFrame = 0;
        }

        /// <summary>
        /// コンテンツ番号
        /// </summary>
        public int contentID
        {
            get { return m_contentID; }
            set { m_contentID = value; }
        }

        /// <summary>
        /// インポインと(フレーム)
        /// </summary>
        public long inPointFrame
        {
            get { return m_inPointFrame; }
            set { m_inPointFrame = value; }
        }

        /// <summary>
        /// アウトポイント(フレーム)
        /// </summary>
        public long outPointFrame
        {
            get { return m_outPointFrame; }
            set { m_outPointFrame = value; }
        }
    };

    /// <summary>
    /// Playlistタグ
    /// </summary>
    public class PlayList
    {
        private string m_title;
        private int m_id;
        /// <summary>
        /// The three counters are set on their own and are never recalculated from contentList, so
        /// code that edits the list must update them too.
        /// </summary>
        private int m_countStill;
        private int m_countVideo;
        private int m_countOnlineStill;
        private Collection<Content> m_contentList;

        public PlayList()
        {
            m_title = null;
            m_id = 0;
            m_countStill = 0;
            m_countVideo = 0;
            m_countOnlineStill = 0;
            // contentList starts as null, so a new playlist has no list to add contents to until
            // one is assigned.
            m_contentList = null;
        }
        /// <summary>
        /// プレイリストのタイトル
        /// </summary>
        public string title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// プレイリスト番号
        /// </summary>
        public int id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// 静止画の数
        /// </summary>
        public int countStill
        {
            get { return m_countStill; }
            set { m_countStill = value; }
        }

        /// <summary>
        /// 動画の数
        /// </summary>
        public int countVideo
        {
            get { return m_countVideo; }
            set { m_countVideo = value; }
        }

        /// <summary>
        /// オンライン静止画の数
        /// </summary>
        public int countOnlineStill
        {
            get { return m_countOnlineStill; }
            set { m_countOnlineStill = value; }
        }

        /// <summary>
        /// コンテンツのリスト
        /// </summary>
        public Collection<Content> contentList
        {
            get { return m_contentList; }
            set { m_contentList = value; }
        }
    };

    /// <summary>
    /// プレイリスト
    /// </summary>
    public class PlayListData
    {
        private Collection<PlayList> m_playList;
        public PlayListData()
        {
            // The container starts as null; assign a Collection before adding playlists.
            m_playList = null;
        }

        /// <summary>
        /// プレイリストのコンテナ
        /// </summary>
        public Collection<PlayList> playList
        {
            get { return m_playList; }
            set { m_playList = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　DiscList

    /// <summary>
    /// Audioタグ
    /// </summary>
    public class Audio
    {
        private int m_contentId;
        private string m_ContentPath;
        private long m_inPointFrame;
        private long m_outPointFrame;

        /// <summary>
        /// Every field is set explicitly here, and ContentPath stays null until a caller fills it.
        /// </summary>
        public Audio()
        {
            m_contentId = 0;
            m_ContentPath = null;
            m_inPointFrame = 0;
            m_outPointFrame = 0;
        }

        /// <summary>
        /// コンテンツ番号
        /// </summary>
        public int contentID
        {
            get { return m_contentId; }
            set { m_contentId = value; }
        }

        /// <summary>
        /// saveファイル保存要
        /// オーディオのパス
        /// </summary>
        public string ContentPath
        {
            get { return m_ContentPath; }
            set { m_ContentPath = value; }
        }

        /// <summary>
        /// インポイント(フレーム)
        /// </summary>
        public long inPointFrame
        {
            get { return m_inPointFrame; }
            set { m_inPointFrame = value; }
        }

        /// <summary>
        /// アウトポイント(フレーム)
        /// </summary>
        public long outPointFrame
        {
            get { return m_outPointFrame; }
            set { m_outPointFrame = value; }
        }
    };

    /// <summary>
    /// スライドショー情報
    /// </summary>
    public class SlideShowInformation
    {
        private long m_playTime;
        private Collection<Audio> m_audioList;
        private bool m_UseShuffle;      // Newschema

        public SlideShowInformation()
        {
            // 静止画のデフォルト切り替え時間。変更した場合、ビデオ作成ウィザードに反映されないので
            // 数値を変える場合は注意。
            m_playTime = 3000;
            // No audio list exists until one is assigned, and shuffle starts switched off.
            m_audioList = null;
            m_UseShuffle = false;       // Newschema
        }

        /// <summary>
        /// プレイ時間
        /// </summary>
        public long playTime
        {
            get { return m_playTime; }
            set { m_playTime = value; }
        }

        /// <summary>
        /// オーディオのリスト
        /// </summary>
        public Collection<Audio> audioList
        {
            get { return m_audioList; }
            set { m_audioList = value; }
        }

        // ★ Newschema
        /// <summary>
        /// ランダムモードのオンオフ
        /// </summary>
        public bool useShuffle
        {
            // Stored as given; nothing in this class reads it to reorder audioList.
            get { return m_UseShuffle; }
            set { m_UseShuffle = value; }
        }
    };

    /// <summary>
    /// PartsContenDef
    /// </summary>
    public class PartsContenDef
    {
        /// <summary>
        /// ResourceType has no setter, so in these classes only the ContenType setter changes this
        /// field.
        /// </summary>
        protected SourceType m_type;
        /// <summary>
        /// Content id and frames are unsigned here while ResidePlayListID is signed. Copying
        /// ContentsDef's long frame values into InPointFrame or OutPointFrame needs an explicit
        /// narrowing cast.
        /// </summary>
        private uint m_coitentID;
        private int m_playListID;
        private uint m_inPointframe;
        private uint m_outPointframe;
        private string m_sourcePath;
        private string m_Type; // #38.VEC General.
        private const string MOVIE = "Movie";
        private const string STILL = "Still";
        private const string AUDIO = "Audio";
        private const string ONLINESTILL = "OnlineStill";
        private string m_commandType;           // → NewSchama

        /// <summary>
        /// m_type is not assigned and stays at default(SourceType); every other field starts as
        /// zero or null.
        /// </summary>
        public PartsContenDef()
        {
            m_coitentID = 0;
            m_playListID = 0;
            m_inPointframe = 0;
            m_outPointframe = 0;
            m_sourcePath = null;
            m_Type = null;
            m_commandType = null;
        }

        /// <summary>
        /// コンテンツ番号
        /// </summary>
        public uint ContentID
        {
            get { return m_coitentID; }
            set { m_coitentID = value; }
        }

        /// <summary>
        /// コンテンツのインポイント
        /// </summary>
        public uint InPointFrame
        {
            get { return m_inPointframe; }
            set { m_inPointframe = value; }
        }

        /// <summary>
        /// コンテンツのアウトポイント(フレーム)
        /// </summary>
        public uint OutPointFrame
        {
            get { return m_outPointframe; }
            set { m_outPointframe = value; }
        }

        /// <summary>
        /// ソースのパス
        /// </summary>
        public string SourcePath
        {
            get { return m_sourcePath; }
            set { m_sourcePath = value; }
        }

        /// <summary>
        /// コンテンツのタイプ
        /// </summary>
        public SourceType ResourceType
        {
            // A read-only view of m_type; to change it, set ContenType.
            get { return m_type; }
        }

        /// <summary>
        /// 登録しているプレイリスト番号
        /// </summary>
        public int ResidePlayListID
        {
            get { return m_playListID; }
            set { m_playListID = value; }
        }

        // #38.VEC General.
        /// <summary>
        /// コンテンツのタイプ
        /// </summary>
        public string ContenType
        {
            get { return m_Type; }
            set
            {
                // Comparisons are exact and case-sensitive, and only Movie, Still and OnlineStill
                // are mapped. Example: setting "Still" makes ResourceType Still. Setting "Audio"
                // or "movie" afterwards stores that text but leaves ResourceType at Still, because
                // no branch matches.
                if (MOVIE == value)
                {
                    m_type = SourceType.Movie;
                }
                else if (STILL == value)
                {
                    m_type = SourceType.Still;
                }
                else if (ONLINESTILL == value)
                {
                    m_type = SourceType.OnlineStill;
                }
                // The raw string is stored in every case, so ContenType always returns exactly
                // what was last set, even when no SourceType matched.
                m_Type = value;
            }
        }

        /// <summary>
        /// Free text with no link to SourceType, unlike ContenType.
        /// </summary>
        public string CommandType
        {
            get { return m_commandType; }
            set { m_commandType = value; }
        }
    };

    /// <summary>
    /// PartsContenDef 静止画用
    /// </summary>
    public class PartsContenDefStill : PartsContenDef
    {
        private int m_rotatePic;
        public PartsContenDefStill()
        {
            // The rotation starts at 0, and the property accepts any int.
            m_rotatePic = 0;
        }

        /// <summary>
        /// サムネイル画像の回転角のプロパティ
        /// </summary>
        public int RotatePic
        {
            get { return m_rotatePic; }
            set { m_rotatePic = value; }
        }
    };

    /// <summary>
    /// PartsContenDef 動画用
    /// </summary>
    public class PartsContenDefMovie : PartsContenDef, IDisposable
    {
        private ObservableCollection<Chapter> m_chapterList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsContenDefMovie()
        {
            // Created here and exposed only through a getter, so ChaptersList is never null.
            // Because it is an ObservableCollection, each add raises a change notification for any
            // listener.
            m_chapterList = new ObservableCollection<Chapter>();
        }

        /// <summary>
        /// チャプターの追加
        /// </summary>
        public bool AddChapter(string StartFrame,int matchingId,long thumbnailFrame)
        {
            Chapter chapter = null;

            chapter = new Chapter();
            if (null == chapter)
            {
                return false;
            }

            chapter.startFrame = StartFrame;
            chapter.matchingId = matchingId;
            chapter.thumbnailFrame = thumbnailFrame;

            // Chapters are appended in call order. The list is not sorted by start frame, and a
            // repeated matchingId is not rejected.
            m_chapterList.Add(chapter);

            // The caller receives true after the chapter has been added.
            return true;
        }

        /// <summary>
        /// チャプターリストのプロパティ
        /// </summary>
        public ObservableCollection<Chapter> ChaptersList
        {
            get { return m_chapterList; }
        }

        /// <summary>
        /// リソース処理を行う。
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// リソースを解放する。
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) has an empty body here, so disposing this class only suppresses
            // finalization unless a subclass overrides it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// PartsContenDef オンライン静止画用
    /// </summary>
    public class PartsContenDefOnlineStill : PartsContenDef
    {
        private OnlineSource m_onlineSource;
        public PartsContenDefOnlineStill()
        {
            // Starts as null, so an online still has no service, playlist id or index to read
            // until an OnlineSource is assigned.
            m_onlineSource = null;
        }
        public OnlineSource onlineSource
        {
            get { return m_onlineSource; }
            set { m_onlineSource = value; }
        }
    };

    /// <summary>
    /// プレイリストのコンテンツ分
    /// </summary>
    public class PlayContents
    {
        private int m_playlistId;
        private int m_from;
        private int m_count;
        private int m_start;
        private int m_startChapterIndex;
        private Collection<PartsContenDef> m_partsContenDef;
        public PlayContents()
        {
            m_playlistId = 0;
            m_from = 0;
            m_count = 0;
            m_start = 0;
            m_startChapterIndex = 0;
            // Every counter starts at zero and the contents list at null. Once created, the list
            // can hold any mix of the still, movie and online-still subclasses, which callers tell
            // apart by ResourceType or by a type check.
            m_partsContenDef = null;
        }

        /// <summary>
        /// プレイリストID
        /// </summary>
        public int playlistId
        {
            get { return m_playlistId; }
            set { m_playlistId = value; }
        }

        /// <summary>
        /// from
        /// </summary>
        public int from
        {
            get { return m_from; }
            set { m_from = value; }
        }

        /// <summary>
        /// カウント
        /// </summary>
        public int count
        {
            get { return m_count; }
            set { m_count = value; }
        }

        /// <summary>
        /// スタート
        /// </summary>
        public int start
        {
            get { return m_start; }
            set { m_start = value; }
        }

        /// <summary>
        /// スタートインデックス
        /// </summary>
        public int startChapterIndex
        {
            get { return m_startChapterIndex; }
            set { m_startChapterIndex = value; }
        }

        /// <summary>
        /// プレイリストのコンテンツ情報
        /// </summary>
        public Collection<PartsContenDef> partsContenDef
        {
            get { return m_partsContenDef; }
            set { m_partsContenDef = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　Option

    /// <summary>
    /// Commandタグ
    /// </summary>
    public class Command 
    {
        private string m_caption;
        private string m_type;
        private SlideShowInformation m_slideShow;
        private Collection<PlayContents> m_playContents;
        private bool m_enable;

        public Command()
        {
            m_caption = null;
            m_type = null;
            m_slideShow = null;
            m_playContents = null;
            // Commands start enabled; only an explicit false disables one. The slide-show data and
            // contents list start as null.
            m_enable = true;
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        /// <summary>
        /// タイプです。
        /// </summary>
        public string type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// スライドショー情報
        /// </summary>
        public SlideShowInformation slideShow
        {
            get { return m_slideShow; }
            set { m_slideShow = value; }
        }

        /// <summary>
        /// コンテンツ情報
        /// </summary>
        public Collection<PlayContents> playContents
        {
            get { return m_playContents; }
            set { m_playContents = value; }
        }

        // Enableにするか属性
        public bool enable
        {
            get { return m_enable; }
            set { m_enable = value; }
        }
    };

    /// <summary>
    /// SubOptionタグ
    /// </summary>
    public class SubOption
    {
        private Collection<Command> m_comList;
        /// <summary>
        /// A SubOption can contain more SubOptions, so option menus can nest to any depth. Code
        /// that walks them must recurse and stop at null lists.
        /// </summary>
        private Collection<SubOption> m_subOption;
        private string m_caption;
        public SubOption()
        {
            m_comList = null;
            m_subOption = null;
            m_caption = null;
        }

        /// <summary>
        /// コマンドリスト
        /// </summary>
        public Collection<Command> comList
        {
            get { return m_comList; }
            set { m_comList = value; }
        }

        /// <summary>
        /// サブオプション？
        /// </summary>
        public Collection<SubOption> subOption
        {
            get { return m_subOption; }
            set { m_subOption = value; }
        }

        /// <summary>
        /// ELEMENTのToolStripMenuItemのText プロパティやFORMATTERの表示文字列とかに使われる。
        /// </summary>
        public string caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }
    };

    /// <summary>
    /// Optionタグ
    /// </summary>
    public class Option
    {
        private Collection<Command> m_comList;
        private Collection<SubOption> m_subOption;

        public Option()
        {
            // Both lists start as null. The top-level Option differs from SubOption only in having
            // no caption.
            m_comList = null;
            m_subOption = null;
        }

        /// <summary>
        /// コマンドリスト
        /// </summary>
        public Collection<Command> comList
        {
            get { return m_comList; }
            set { m_comList = value; }
        }

        /// <summary>
        /// サブオプション
        /// </summary>
        public Collection<SubOption> subOption
        {
            get { return m_subOption; }
            set { m_subOption = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　Ui

    /// <summary>
    /// Imageタグ
    /// </summary>
    public class Image
    {
        private string m_path;
        public Image()
        {
            // The path starts as null, and the setter stores any string without checking it.
            m_path = null;
        }
        /// <summary>
        /// パス
        /// </summary>
        public string path
        {
            get { return m_path; }
            set { m_path = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　PlayCommand

    /// <summary>
    /// PlayCommandタグ
    /// </summary>
    public class PlayCommand
    {
        private string m_caption;
        private string m_type;
        private SlideShowInformation m_slideShow;
        private Collection<PlayContents> m_playContents;
        private bool m_enable;

        public PlayCommand()
        {
            m_caption = null;
            m_type = null;
            m_slideShow = null;
            m_playContents = null;
            // Same fields and defaults as Command, including enable set to true. The two classes
            // share no base type, so code that handles both must treat each one separately.
            m_enable = true;
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        /// <summary>
        /// タイプです。
        /// </summary>
        public string type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// コンテンツ情報
        /// </summary>
        public Collection<PlayContents> playContents
        {
            get { return m_playContents; }
            set { m_playContents = value; }
        }

        /// <summary>
        /// スライドショー情報
        /// </summary>
        public SlideShowInformation slideShow
        {
            get { return m_slideShow; }
            set { m_slideShow = value; }
        }

        /// <summary>
        /// Enableにするか属性
        /// </summary>
        public bool enable
        {
            get { return m_enable; }
            set { m_enable = value; }
        }
    };

    ////////////////////////////////////
    // スキーマ　TitleEditCommand

    /// <summary>
    /// Commandタグ
    /// </summary>
    public class TitleEditCommand
    {
        private int m_matchingId;
        private string m_currentValue;
        private bool m_enable;

        public TitleEditCommand()
        {
            m_matchingId = 0;
            m_currentValue = null;
            // Title edits start enabled, with matchingId zero and currentValue null until a caller
            // sets them.
            m_enable = true;
        }
        /// <summary>
        /// 識別ID
        /// </summary>
        public int matchingId
        {
            get { return m_matchingId; }
            set { m_matchingId = value; }
        }

        /// <summary>
        /// ファイルのパス
        /// </summary>
        public string currentValue
        {
            get { return m_currentValue; }
            set { m_currentValue = value; }
        }

        /// <summary>
        /// Enableにするか属性
        /// </summary>
        public bool enable
        {
            get { return m_enable; }
            set { m_enable = value; }
        }
    };
}
