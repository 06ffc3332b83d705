/*
 * Plain data model for a preview definition. A PreviewDefinition root holds a version string, a
 * ContentTray, a PlayListData and a list of MenuFolder entries. Each MenuFolder carries display
 * attributes, an optional list of child folders and one Parts object. Each Parts pairs a Rects
 * area with a CommandData and may nest further Parts, so both folders and parts form trees of any
 * depth. CommandData keeps up to five independent command slots, one per kind of operation, and
 * any of them may be left null. None of the classes validate, copy or link their values: every
 * reference property starts null and every setter stores what it is given, so code reading the
 * model must check for null at each level.
 */
using System;
using System.Collections.ObjectModel;

namespace Bravenia.Utility
{
    /// <summary>
    /// DiscTitleEdite ImageObjectクラス
    /// </summary>
    public class DiscTitleEditCommand
    {
        /// <summary>
        /// DiscTitleEditCommandを有効にするかどうか
        /// </summary>
        private bool m_Enable;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DiscTitleEditCommand()
        {
            // Disc title editing starts disabled, unlike ThumbnailEditCommand and TransitCommand,
            // which start enabled, so a caller that wants it on must set enable to true
            // explicitly.
            m_Enable = false;
        }
        /// <summary>
        /// Reads and writes m_Enable directly. Because CommandData stores the reference, a change
        /// here is seen through every CommandData holding this same instance.
        /// </summary>
        public bool enable
        { 
            get { return this.m_Enable; }
            set { m_Enable = value; }
        }
    }
    /// <summary>
    /// サムネイル編集のImageObjectクラス
    /// </summary>
    public class ThumbnailEditCommand
    {
        /// <summary>
        /// ThumbnailEditCommandのマッチングID
        /// </summary>
        private int m_MatchingId;

        /// <summary>
        /// ThumbnailEditCommandを有効にするかどうか
        /// </summary>
        private bool m_Enable;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ThumbnailEditCommand()
        {
            // Zero is the starting matching ID. Nothing here checks that the ID is positive or
            // unique, so a default 0 cannot be told apart from an ID deliberately set to 0.
            m_MatchingId = 0;
            // Thumbnail editing starts enabled, the opposite of the DiscTitleEditCommand default.
            m_Enable = true;
        }
        /// <summary>
        /// Accepts any int, including negatives, and stores it unchanged.
        /// </summary>
        public int matchingId 
        {
            get { return this.m_MatchingId; }
            set { m_MatchingId = value; }
        }
        public bool enable
        {
            get { return this.m_Enable; }
            set { m_Enable = value; }
        }
    }

    /// <summary>
    /// 遷移操作のクラス。
    /// </summary>
    public class TransitCommand
    {
        /// <summary>
        /// 遷移先ID。
        /// </summary>
        private int m_linkedMenuFolderID;

        /// <summary>
        /// 遷移先IDが使用可能かどうか。
        /// </summary>
        private bool m_enable;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public TransitCommand()
        {
            // The destination ID is an int like MenuFolder.id, but this class never looks it up,
            // so an ID with no matching folder is kept as is. 0 is the value before any
            // destination is assigned.
            m_linkedMenuFolderID = 0;
            m_enable = true;
        }

        /// <summary>
        /// 遷移先ID用のプロパティ。
        /// </summary>
        public int linkedMenuFolderID
        {
            get { return this.m_linkedMenuFolderID; }
            set { m_linkedMenuFolderID = value; }
        }

        /// <summary>
        /// 遷移先IDが使用可能かどうか。
        /// </summary>
        public bool enable
        {
            // Independent of linkedMenuFolderID: disabling keeps the stored ID, and setting an ID
            // does not turn the flag back on.
            get { return this.m_enable; }
            set { m_enable = value; }
        }
    }


    /// <summary>
    /// 1操作毎のコマンドデータを扱うクラス。(複数登録する場合はImageObject毎に設定する)
    /// </summary>
    public class CommandData
    {
        /// <summary>
        /// 再生リモコンキーの操作コマンド。
        /// </summary>
        private Command m_playCommand;

        /// <summary>
        /// タイトル編集操作コマンド。
        /// </summary>
        private TitleEditCommand m_titleEditCommand;

        /// <summary>
        /// ディスクタイトル編集操作コマンド。
        /// </summary>
        private DiscTitleEditCommand m_discTitleEditCommand;

        /// <summary>
        /// サムネイル編集操作コマンド。
        /// </summary>
        private ThumbnailEditCommand m_thumbnailEditCommand;

        /// <summary>
        /// 遷移操作コマンド。
        /// </summary>
        private TransitCommand m_transitCommand;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CommandData()
        {
            // All five slots start empty. The slots are independent, so one CommandData may hold
            // several commands at once or none at all, and readers must null-check each slot
            // before use.
            m_playCommand = null;
            m_titleEditCommand = null;
            m_discTitleEditCommand = null;
            m_thumbnailEditCommand = null;
            m_transitCommand = null;
        }

        /// <summary>
        /// 再生リモコンキーの操作用プロパティ。
        /// </summary>
        public Command playCommand
        {
            // Holds the caller's Command reference itself, so later changes to that object show
            // through here.
            get { return this.m_playCommand; }
            set { m_playCommand = value; }
        }

        /// <summary>
        /// タイトル属性操作用プロパティ。
        /// </summary>
        public TitleEditCommand titleEditCommand
        {
            get { return this.m_titleEditCommand; }
            set { m_titleEditCommand = value; }
        }

        /// <summary>
        /// ディスクタイトル属性操作用プロパティ。
        /// </summary>
        public DiscTitleEditCommand discTitleEditCommand
        {
            // Assigning null empties the slot; the setter does no checking of any kind.
            get { return this.m_discTitleEditCommand; }
            set { m_discTitleEditCommand = value; }
        }

        /// <summary>
        /// サムネイル属性操作用プロパティ。
        /// </summary>
        public ThumbnailEditCommand thumbnailEditCommand
        {
            get { return this.m_thumbnailEditCommand; }
            set { m_thumbnailEditCommand = value; }
        }

        /// <summary>
        /// 遷移操作コマンド用プロパティ。
        /// </summary>
        public TransitCommand transitCommand
        {
            get { return this.m_transitCommand; }
            set { m_transitCommand = value; }
        }
    }

    /// <summary>
    /// スイッチ定義座標を管理するクラス。
    /// </summary>
    public class Rects
    {
        /// <summary>
        /// スイッチ定義座標の上端の値。
        /// </summary>
        private int m_Top;

        /// <summary>
        /// スイッチ定義座標の下端の値。
        /// </summary>
        private int m_Bottom;

        /// <summary>
        /// スイッチ定義座標の左端の値。
        /// </summary>
        private int m_Left;

        /// <summary>
        /// スイッチ定義座標の右端の値。
        /// </summary>
        private int m_Right;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public Rects()
        {
            // All four edges start at 0, an empty area at the origin. The edges are independent
            // fields set one at a time, so nothing keeps top at or above bottom or left at or
            // below right. An in-between state such as top 50 with bottom still 0 is stored
            // without complaint.
            m_Top = 0;
            m_Bottom = 0;
            m_Left = 0;
            m_Right = 0;
        }

        /// <summary>
        /// 上端の値を管理するプロパティ。
        /// </summary>
        public int top
        {
            // No clamping: negative or out-of-order values are stored exactly as given.
            get { return this.m_Top; }
            set { m_Top = value; }
        }

        /// <summary>
        /// 下端の値を管理するプロパティ。
        /// </summary>
        public int bottom
        {
            get { return this.m_Bottom; }
            set { m_Bottom = value; }
        }

        /// <summary>
        /// 左端の値を管理するプロパティ。
        /// </summary>
        public int left
        {
            get { return this.m_Left; }
            set { m_Left = value; }

        }

        /// <summary>
        /// 右端の値を管理するプロパティ。
        /// </summary>
        public int right
        {
            get { return this.m_Right; }
            set { m_Right = value; }

        }
    }

    /// <summary>
    /// スイッチデータを管理するクラス。
    /// </summary>
    public class Parts
    {
        /// <summary>
        /// Rectsクラス。
        /// </summary>
        private Rects m_Rect;

        /// <summary>
        /// CommandDataクラス。
        /// </summary>
        private CommandData m_CommandData;

        /// <summary>
        /// Partsクラスの配列。
        /// </summary>
        private System.Collections.ObjectModel.Collection<Parts> m_PartsList;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public Parts()
        {
            // A new Parts has no area, no commands and no children, and each of the three must be
            // assigned separately.
            m_Rect = null;
            m_CommandData = null;
            // Null, not an empty collection, marks a part without children, so recursive walks
            // over partsList must stop on null as well as on an empty list.
            m_PartsList = null;
        }

        /// <summary>
        /// Rectクラス用プロパティ。
        /// </summary>
        public Rects rect
        {
            get { return this.m_Rect; }
            set { m_Rect = value; }
        }

        /// <summary>
        /// CommanDataクラス用プロパティ。
        /// </summary>
        public CommandData commandData
        {
            get { return this.m_CommandData; }
            set { m_CommandData = value; }
        }

        /// <summary>
        /// Partsクラスの配列を扱うプロパティ。
        /// </summary>
        public System.Collections.ObjectModel.Collection<Parts> partsList
        {
            // The setter keeps the given Collection itself, so adding to it later from outside
            // also changes this part's children.
            get { return this.m_PartsList; }
            set { m_PartsList = value; }
        }
    }

    /// <summary>
    /// メニューフォルダの情報を管理するクラス。
    /// </summary>
    public class MenuFolder
    {
        /// <summary>
        /// メニューフォルダID
        /// </summary>
        private int m_id;

        /// <summary>
        /// メニューフォルダマッチングID
        /// </summary>
        private int match_id;

        /// <summary>
        /// フォルダ種類属性。
        /// </summary>
        private string m_type;

        /// <summary>
        /// フォルダ選択属性。
        /// </summary>
        private bool m_selectable;

        /// <summary>
        /// フォルダ表示属性。
        /// </summary>
        private bool m_visible;

        /// <summary>
        /// フォルダ見出し属性。
        /// </summary>
        private string m_caption;

        /// <summary>
        /// 背景属性。
        /// </summary>
        private Image m_image;

        /// <summary>
        /// conf属性。
        /// </summary>
        private Option m_option;

        /// <summary>
        /// 子フォルダの配列。
        /// </summary>
        private System.Collections.ObjectModel.Collection<MenuFolder> m_menuFolderList;

        /// <summary>
        /// Partsクラス属性。
        /// </summary>
        private Parts m_parts;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public MenuFolder()
        {
            // selectable and visible are not assigned here, so they start false by the C# default,
            // and a new folder reports both as false until they are set. The two strings, the
            // image, the option, the child list and parts all start null.
            m_id = 0;
            match_id = 0;
            m_type = null;
            m_caption = null;
            m_image = null;
            m_option = null;
            m_menuFolderList = null;
            m_parts = null;
        }

        /// <summary>
        /// メニューフォルダID[int]用プロパティ
        /// </summary>
        public int id
        {
            get { return this.m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// メニューフォルダマッチングID[int]用プロパティ
        /// </summary>
        public int matchid
        {
            // The matching ID is kept apart from id. Both start at 0, and neither is checked for
            // uniqueness here.
            get { return this.match_id; }
            set { match_id = value; }
        }

        /// <summary>
        /// 種類属性[String]用プロパティ。
        /// </summary>
        public string type
        {
            // Free text: no set of allowed values is enforced here, and null is left as null.
            get { return this.m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// 選択属性[bool]用プロパティ。
        /// </summary>
        public bool selectable
        {
            get { return this.m_selectable; }
            set { m_selectable = value; }
        }

        /// <summary>
        /// 表示属性[bool]用プロパティ。
        /// </summary>
        public bool visible
        {
            get { return this.m_visible; }
            set { m_visible = value; }
        }

        /// <summary>
        /// 見出し属性[String]用プロパティ。
        /// </summary>
        public string caption
        {
            get { return this.m_caption; }
            set { m_caption = value; }
        }

        /// <summary>
        /// 背景属性[Image]用プロパティ。
        /// </summary>
        public Image image
        {
            get { return this.m_image; }
            set { m_image = value; }
        }

        /// <summary>
        /// Optionクラス属性[Option]用プロパティ。
        /// </summary>
        public Option option
        {
            get { return this.m_option; }
            set { m_option = value; }
        }

        /// <summary>
        /// フォルダ属性[MenuFolder]用プロパティ。
        /// </summary>
        public System.Collections.ObjectModel.Collection<MenuFolder> menuFolderList
        {
            // Child folders nest to any depth, the same way PreviewDefinition.menuFolderList holds
            // the top level. Null means the folder has no children.
            get { return this.m_menuFolderList; }
            set { m_menuFolderList = value; }
        }

        /// <summary>
        /// Partsクラス属性[Parts]用プロパティ。
        /// </summary>
        public Parts parts
        {
            // A folder holds a single Parts root, and further parts hang off that root's
            // partsList.
            get { return this.m_parts; }
            set { m_parts = value; }
        }
    }

    /// <summary>
    /// プレビューデータ定義クラスの情報を管理するクラス。
    /// </summary>
    public class PreviewDefinition
    {
        /// <summary>
        /// バージョン情報。
        /// </summary>
        private string m_version;

        /// <summary>
        /// ContentTrayクラス。
        /// </summary>
        private ContentTray m_contentTray;

        /// <summary>
        /// PlayListDataクラス。
        /// </summary>
        private PlayListData m_playListData;

        /// <summary>
        /// MenuFolderクラスの配列。
        /// </summary>
        private System.Collections.ObjectModel.Collection<MenuFolder> m_menuFolderList;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public PreviewDefinition()
        {
            // The whole definition starts empty. Version, content tray, play list data and folder
            // list are each filled in separately, and any of them may stay null.
            m_version = null;
            m_contentTray = null;
            m_playListData = null;
            m_menuFolderList = null;
        }

        /// <summary>
        /// バージョン情報用プロパティ。
        /// </summary>
        public string version
        {
            get { return this.m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// ContentTrayクラス用プロパティ。
        /// </summary>
        public ContentTray contentTray
        {
            get { return this.m_contentTray; }
            set { m_contentTray = value; }
        }

        /// <summary>
        /// PlayListDataクラス用プロパティ。
        /// </summary>
        public PlayListData playListData
        {
            get { return this.m_playListData; }
            set { m_playListData = value; }
        }

        /// <summary>
        /// MenuFolderクラスの配列用プロパティ。
        /// </summary>
        public System.Collections.ObjectModel.Collection<MenuFolder> menuFolderList
        {
            // Top-level folders only; children are reached through each MenuFolder's own
            // menuFolderList. The getter returns the stored collection itself, so edits made
            // through it change this definition.
            get { return this.m_menuFolderList; }
            set { m_menuFolderList = value; }
        }
    }
}
