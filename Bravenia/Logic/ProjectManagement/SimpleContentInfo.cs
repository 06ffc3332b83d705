/*
 * Holds one item chosen in the simple wizard: source path, thumbnail image path, capture date
 * text, group key and map position. It only stores values; no property checks or converts what it
 * is given.
 */
using System;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// Simpleウィザードにて取得するコンテンツの情報を管理する。
    /// </summary>
    public class SimpleContentInfo
    {
        private string m_originalDateTime;              // オリジナル作成日付
        private string m_image;                         // サムネイル
        private string m_sourcePath;                    // 対象ファイルのパス
        private string m_groupGuid;                     // 静止画の場合はフォルダパスを保持する
        private string m_mapDatum;                      // 静止画の位置情報
        private double m_longitude;                     // 静止画の位置情報（経度）
        private double m_latitude;                      // 静止画の位置情報（緯度）
        /// <summary>
        /// The source path and group key start as empty strings, while the date, image and map
        /// datum start as null, so readers must handle both empty and null. Both coordinates start
        /// at 200, which is outside the valid range of longitude (±180) and latitude (±90).
        /// </summary>
        public SimpleContentInfo()
        {
            m_originalDateTime = null;
            m_image = null;
            m_sourcePath = String.Empty;
            m_groupGuid = String.Empty;
            m_longitude = 200;
            m_latitude = 200;
        }

        /// <summary>
        /// フォルダパスを保持するためのプロパティ。
        /// 対象がプレイリストの場合は、プレイリストのguidを保持する。
        /// </summary>
        public string GroupGuid
        {
            get
            {
                return m_groupGuid;
            }
            set
            {
                m_groupGuid = value;
            }
        }
        /// <summary>
        /// 静止画の作成日付
        /// </summary>
        public string OriginalDateTime
        {
            // Kept as raw text; no date parsing or format check happens here.
            get
            {
                return m_originalDateTime;
            }
            set
            {
                m_originalDateTime = value;
            }
        }
        /// <summary>
        /// サムネイルに表示する静止画のパス
        /// </summary>
        public string Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
            }
        }
        /// <summary>
        /// 静止画のソースのパス
        /// </summary>
        public string SourcePath
        {
            get
            {
                return m_sourcePath;
            }
            set
            {
                m_sourcePath = value;
            }
        }
        /// <summary>
        /// 静止画の位置情報（測地系）
        /// </summary>
        public string MapDatum
        {
            get
            {
                return m_mapDatum;
            }
            set
            {
                m_mapDatum = value;
            }
        }
        /// <summary>
        /// 静止画の位置情報（経度）
        /// </summary>
        public double Longitude
        {
            get
            {
                return m_longitude;
            }
            // The setter accepts any double, including values outside ±180, so range checks are up
            // to the caller.
            set
            {
                m_longitude = value;
            }
        }
        /// <summary>
        /// 静止画の位置情報（緯度）
        /// </summary>
        public double Latitude
        {
            get
            {
                return m_latitude;
            }
            // The setter accepts any double, including values outside ±90.
            set
            {
                m_latitude = value;
            }
        }
    }
}
