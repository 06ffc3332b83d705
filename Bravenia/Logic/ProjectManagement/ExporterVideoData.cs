/*
 * Carries one video's export settings as public fields: source and converted paths, in and out
 * points, encoding and metadata values, chapters, playlist name and a location. The constructor
 * gives the paths and playlist name empty strings, sets the points to zero and the flags to false,
 * puts INVALIDNUM in the location and creates a fresh empty chapter collection, while title starts
 * null.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows.Threading;

using Bravenia.Model;
using Bravenia.Utility;

namespace Bravenia.Logic.ProjectManagement
{
    public class ExporterVideoData
    {
        public string model;
        //Asp disk種類
        public int direction;

        //Asp Video連番
        public int contentID;
        //Asp Video種類
        public FileType type;

        //inファイルパス
        public string sourceFilePath;

        //変換後ファイルパス
        public string convertedFilePath;

        //in点
        public uint inPoint;

        //out点
        public uint outPoint;

        //変換が必要？
        //VEプロジェクトファイル上のファイルは全て
        //キテエンベク→プロジェクトファイルに含まれるファイル
        //VEプロジェクトに含まれないファイルをキテエンコードが必要かどうかを基本的に
        //判別する
        //bravenia projectは全てキテエンコードが必要な項目であることが条件
        public bool isNeedConverted;

        //Asp
        public uint videoBitrate;
        public string title;
        public string recordingDateTime;
        public string channelName;
        public string programInformation;
        public uint thumbnailFrame;
        public string forceReEncodeIfMPEG;
        public long durationMilliSec;
        public string createNewMovieFolder;

        //DVR-MSか否か
        public bool isDVR_MS;

        //in out点が変更されたかどうか
        public bool isChanged = false;
        /// <summary>
        /// 32767.0 lies outside the degree range of any latitude or longitude, so it cannot be
        /// mistaken for a real coordinate.
        /// </summary>
        public const double INVALIDNUM = 32767.0;

        public Collection<Bravenia.Model.Chapter> chapterCollection;

        public string playListName;

        public double Longitude = INVALIDNUM;

        public double Latitude = INVALIDNUM;

        public ExporterVideoData()
        {
            sourceFilePath = "";
            convertedFilePath = "";
            inPoint = 0;
            outPoint = 0;
            isNeedConverted = false;
            isDVR_MS = false;
            isChanged = false;
            playListName = string.Empty;
            Longitude = INVALIDNUM;
            Latitude = INVALIDNUM;
            title = null;
            // Each instance owns its own chapter collection, so adding chapters to one entry never
            // touches another.
            chapterCollection = new Collection<Bravenia.Model.Chapter>();
        }

        public bool m_isPMB = false;

    }
}
