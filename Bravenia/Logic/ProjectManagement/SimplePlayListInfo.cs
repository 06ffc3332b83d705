/*
 * Holds what the simple wizard collects for one playlist: its type, name, online album service and
 * album id, and its list of content entries. Values are stored as given, with no checks.
 */
using System;
using Bravenia.Model;
using System.Collections;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// Simpleウィザードにて取得する情報を管理する。
    /// </summary>
    public class SimplePlayListInfo
    {
        /// <summary>
        /// Stays FILE_TYPE_UNKNOWN until a caller sets PlayListType.
        /// </summary>
        private FileType m_playListType = FileType.FILE_TYPE_UNKNOWN;
        private ArrayList m_contentList;                // プレイリストに含まれるコンテンツのリスト
        private string m_name = String.Empty;           // プレイリストの名前
        private OnlineAlbumServiceID m_serviceId;       // オンラインアルバムのサービスID
        /// <summary>
        /// Null until set; unlike m_name, it has no empty-string default.
        /// </summary>
        private string m_albumId;                       // オンラインアルバムのID

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SimplePlayListInfo()
        {
            // The content list starts empty rather than null, but the ContentList setter can
            // replace it with any list, including null.
            m_contentList = new ArrayList();
        }

        /// <summary>
        /// プレイリストのタイプのプロパティセット
        /// </summary>
        public FileType PlayListType
        {
            // ServiceId can only be set here and has no getter.
            get
            {
                return m_playListType;
            }
            set
            {
                m_playListType = value;
            }
        }
        /// <summary>
        /// プレイリストの名称設定のプロパティ
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }
        /// <summary>
        /// プレイリストに登録されているオンラインアルバムのサービスIDのプロパティセット
        /// </summary>
        public OnlineAlbumServiceID ServiceId
        {
            // Write-only: the value is stored in m_serviceId, and no member of this class reads it
            // back.
            set
            {
                m_serviceId = value;
            }
        }
        /// <summary>
        /// プレイリストに登録されているオンラインアルバムのアルバムIDのプロパティ
        /// </summary>
        public string AlbumId
        {
            get
            {
                return m_albumId;
            }
            set
            {
                m_albumId = value;
            }
        }
        /// <summary>
        /// プレイリストに登録されているコンテンツのリストのプロパティ
        /// </summary>
        public ArrayList ContentList
        {
            get
            {
                return m_contentList;
            }
            set
            {
                m_contentList = value;
            }
        }
    }
}
