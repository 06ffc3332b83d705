/*
 * Turns the project model into plain lists for later export and size estimation. SetProjectData
 * must be called first, because every method that reads the project dereferences m_projectData
 * without checking it. GetVideoList picks a disc-specific builder. For DVD/HDMV that builder reads
 * the playlists, and for BD-J it reads the content tray. Both hand each media file to
 * AddDataToVideoList, which emits ExporterVideoData entries and splits chaptered videos into runs
 * of kept chapters. GetEstimateData runs the same run grouping but measures in seconds and fills
 * separate picture and video lists. SetVideoList stores field-by-field copies of a finished list.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// 様々なデータをHUXデコンポーザーへのインターフェース形式に変換するクラス
    /// </summary>
    public class ProjectConverter : IProjectConverter
    {
        //プロジェクトデータ
        private BraveniaProjectData m_projectData = null;
        /// <summary>
        /// Filled only by SetVideoList, with fresh ExporterVideoData objects copied from the list
        /// passed in.
        /// </summary>
        private ArrayList m_videoList = null;
        /// <summary>
        /// The Yes/No spellings written into each entry's forceReEncodeIfMPEG.
        /// </summary>
        private const string YES = "Yes";
        private const string NO = "No";
        //動画追加画像追加画面に何番目の動画・画像
        private int m_contentID = 0;

        //セットプロジェクトデータ
        public virtual void SetProjectData(BraveniaProjectData projectData)
        {
            // Later calls read the disc and contents models through this reference, so they fail
            // if it was never set or was set to null.
            m_projectData = projectData;
            return;
        }

        /// <summary>
        /// videoListに動画データを追加する(BDJ)
        /// </summary>
        /// <param name="videoList"></param>
        /// <param name="media"></param>
        /// <param name="name"></param>
        public void AddDataToVideoList(ArrayList videoList, MediaFileProperty media, string rpVideo, string name)
        {
            // Appends one or more entries to videoList for one media file. A chaptered video with
            // chapters gives one entry per run of kept chapters. A chaptered video with none gives
            // one whole-file entry. Any other state gives one entry that carries every chapter.
            ExporterVideoData chapterRunData = null;
            Collection<Chapter> chapterCollection = null;

            //p1 videoちょキャピターリストは1つのときちょキャピター分けない
            if (media.State == FileState.VIDEO_CHAPTER)
            {
                // Only this branch looks at CutState. A chapter with CutState true is kept, and
                // one with false ends the current run and is itself left out.
                chapterCollection = media.ChapterList;
                //if the number of chapter is 0
                if (chapterCollection.Count == 0)
                {
                    //new videoData and set its member variables
                    ExporterVideoData videoData = new ExporterVideoData();
                    // Marked as changed, but no inPoint or outPoint is set and no chapters are
                    // added, so the entry stands for the whole file.
                    videoData.isChanged = true;
                    videoData.sourceFilePath = media.FileFullPath;
                    videoData.title = media.FileName;
                    videoData.type = media.Type;
                    videoData.contentID = media.ID;
                    videoData.direction = media.Direction;
                    videoData.model = media.Model;
                    videoData.recordingDateTime = media.TakenTime;
                    videoData.channelName = media.ChannelName;
                    videoData.programInformation = media.ProgramInfomation;
                    videoData.thumbnailFrame = media.ThumbnailFrame;
                    // rpVideo is the YES or NO string chosen by the caller from the repaired-video
                    // setting.
                    videoData.forceReEncodeIfMPEG = rpVideo;
                    videoData.durationMilliSec = media.OriDuration;
                    videoData.createNewMovieFolder = NO;
                    videoData.Latitude = media.Latitude;
                    videoData.Longitude = media.Longitude;
                    videoData.m_isPMB = media.IsPMB;
                    // An empty name is passed by the BD-J builder, and a playlist name by the
                    // DVD/HDMV builder.
                    videoData.playListName = name;
                    videoList.Add(videoData);
                }
                //if the number of chapter is not 0
                else
                {
                    // h is the first chapter of the current run, i is the scan position, and j is
                    // the last chapter of the run being emitted.
                    int h = 0;
                    int j = 0;
                    int i;
                    Chapter chapter = null;
                    Chapter firstChapter = null;
                    Chapter lastChapter = null;
                    // A run is closed when a dropped chapter or the last chapter is reached.
                    // Example with states F,F,T: at i=0 and i=1, h only advances to 2. At i=2
                    // (last, T) chapter 2 is emitted alone, so there is one entry.
                    for (i = 0; i < chapterCollection.Count; i++)
                    {
                        chapter = chapterCollection[i];
                        //if the current chapter's cutstatus is false or it is the last chapter
                        if (chapter.CutState != true || i == chapterCollection.Count - 1)
                        {
                            // A false chapter right at the run start has nothing before it.
                            // Advancing h skips it without emitting an entry.
                            if (h > i - 1 && i != chapterCollection.Count - 1)
                            {
                                // h is never greater than i when this check runs, so this branch
                                // fires only when h equals i, which is a dropped chapter right
                                // where a run would start.
                                h++;
                                continue;
                            }
                            // Valid because h is at most i here. It is the first kept chapter of
                            // the run being closed.
                            firstChapter = chapterCollection[h];
                            lastChapter = null;
                            // If the last chapter is kept it closes its own run. Otherwise the run
                            // ends just before it.
                            if (i == chapterCollection.Count - 1 && chapterCollection[i].CutState == true)
                            {
                                j = i;
                                lastChapter = chapterCollection[j];
                            }
                            else
                            {
                                j = i - 1;
                                // A dropped last chapter with no kept chapter before it since h
                                // ends no run.
                                if (j < h)
                                {
                                    continue;
                                }
                                lastChapter = chapterCollection[j];
                            }
                            //new chapterRunData and set its member variables
                            chapterRunData = new ExporterVideoData();
                            // Every chapter-run entry is flagged as changed, unlike the
                            // unchaptered case further down, which sets false.
                            chapterRunData.isChanged = true;
                            // Worked example with states T,T,F,T: at i=2 chapters 0..1 are emitted
                            // and h becomes 3. At i=3 (last, T) chapter 3 is emitted alone, giving
                            // two entries.
                            if (j > h)
                            {
                                //clear chapterRunData's collection field
                                chapterRunData.chapterCollection.Clear();
                                // The in and out points cover the run, from the first chapter's
                                // start to the last chapter's end. They are cast to uint, so the
                                // positions must be non-negative.
                                chapterRunData.inPoint = (uint)(firstChapter.StartPosition);
                                // Example: a run of chapters 2..3 gets inPoint = chapter 2's
                                // StartPosition and outPoint = chapter 3's EndPosition. Dropped
                                // chapters between runs are therefore outside every entry.
                                chapterRunData.outPoint = (uint)(lastChapter.EndPosition);
                                int m;
                                for (m = h; m <= j; m++)
                                {
                                    chapter = chapterCollection[m];
                                    chapterRunData.chapterCollection.Add(chapter);
                                }
                            }
                            else if (j == h)
                            {
                                chapterRunData.inPoint = (uint)(firstChapter.StartPosition);
                                chapterRunData.outPoint = (uint)(lastChapter.EndPosition);
                                // Here j equals h, so both branches add the single chapter at h.
                                if (h == 0)
                                {
                                    chapterRunData.chapterCollection.Add(chapterCollection[0]);
                                }
                                else
                                {
                                    chapterRunData.chapterCollection.Add(chapterCollection[j]);
                                }
                            }
                            else
                            {
                                // Happens when the last chapter is dropped and no kept chapters
                                // precede it since h. No entry is added.
                                continue;
                            }
                            // All runs from one file share its path and FileName as title. Only
                            // the in and out points, the chapters and contentID differ.
                            chapterRunData.sourceFilePath = media.FileFullPath;
                            chapterRunData.type = media.Type;
                            // A chapter-run entry takes its first chapter's ID as contentID, not
                            // the media ID.
                            chapterRunData.contentID = firstChapter.ID;
                            chapterRunData.title = media.FileName;
                            chapterRunData.direction = media.Direction;
                            chapterRunData.model = media.Model;
                            chapterRunData.recordingDateTime = media.TakenTime;
                            chapterRunData.channelName = media.ChannelName;
                            chapterRunData.programInformation = media.ProgramInfomation;
                            chapterRunData.thumbnailFrame = media.ThumbnailFrame;
                            chapterRunData.forceReEncodeIfMPEG = rpVideo;
                            chapterRunData.durationMilliSec = media.OriDuration;
                            chapterRunData.createNewMovieFolder = NO;
                            chapterRunData.playListName = name;
                            chapterRunData.Latitude = media.Latitude;
                            chapterRunData.Longitude = media.Longitude;
                            chapterRunData.m_isPMB = media.IsPMB;
                            // Entries are appended in chapter order, so the runs of one file stay
                            // together and in sequence in videoList.
                            videoList.Add(chapterRunData);
                            // The next run can only start after the chapter that closed this one.
                            h = i + 1;
                        }
                    }
                }
            }
            //if FileInfo's State is not video
            else
            {
                // Any state other than VIDEO_CHAPTER ignores CutState and copies every chapter,
                // kept or not, into the single entry.
                Collection<Chapter> chaptersCollection = media.ChapterList;
                ExporterVideoData videoData = new ExporterVideoData();
                // Not flagged as changed, and inPoint and outPoint keep their defaults, so the
                // whole file is used.
                videoData.isChanged = false;
                videoData.sourceFilePath = media.FileFullPath;
                videoData.title = media.FileName;
                videoData.recordingDateTime = media.TakenTime;
                videoData.type = media.Type;
                videoData.contentID = media.ID;
                videoData.direction = media.Direction;
                videoData.model = media.Model;
                videoData.channelName = media.ChannelName;
                videoData.programInformation = media.ProgramInfomation;
                videoData.thumbnailFrame = media.ThumbnailFrame;
                videoData.forceReEncodeIfMPEG = rpVideo;
                videoData.durationMilliSec = media.OriDuration;
                videoData.createNewMovieFolder = NO;
                videoData.playListName = name;
                videoData.Latitude = media.Latitude;
                videoData.Longitude = media.Longitude;
                videoData.m_isPMB = media.IsPMB;
                // With no chapters the entry's chapterCollection is left as constructed.
                if (chaptersCollection.Count != 0)
                {
                    int k;
                    for (k = 0; k < chaptersCollection.Count; k++)
                    {
                        Chapter chapter = chaptersCollection[k];
                        videoData.chapterCollection.Add(chapter);
                    }
                }
                videoList.Add(videoData);
            }
            return;
        }

        /// <summary>
        /// videoListに動画データを追加する(DVD/HDMV)
        /// </summary>
        /// <param name="videoList"></param>
        /// <returns></returns>
        public bool GetDvdAndHDMVVideoList(ArrayList videoList)
        {
            Collection<PlaylistData> collection = null;
            collection = new Collection<PlaylistData>();
            // Playlists are visited in the order the contents model fills this collection, and
            // their media in ContentsData order. That order becomes the order of videoList.
            m_projectData.GetContentsModel().GetPlaylistData(collection);
            string rpVideo = string.Empty;
            // The repaired-video setting becomes the Yes/No string passed to every entry as
            // forceReEncodeIfMPEG.
            if(m_projectData.GetDiscModel().GetDetailSetting().GetHaveRepairedVideo())
            {
                rpVideo = YES;
            }            
            else
            {
                rpVideo = NO;
            }
            int k;
            for (k = 0; k < collection.Count; k++)
            {
                PlaylistData playList = collection[k];
                // Whole picture playlists are skipped. Other playlist types are read, and each of
                // their media goes through AddDataToVideoList whatever its own type.
                if (playList.Type == FileType.PICTURE)
                {
                    continue;
                }
                ObservableCollection<MediaFileProperty> videoCollection = playList.ContentsData;
                int m;
                for (m = 0; m < videoCollection.Count; m++)
                {
                    MediaFileProperty media = videoCollection[m];
                    // Null slots in a playlist are passed over without adding an entry.
                    if (media != null)
                    {
                        // A media file that sits in two playlists is added twice, once under each
                        // playlist's name.
                        AddDataToVideoList(videoList, media, rpVideo, playList.Name);
                    }
                }
            }
            // Returns true whatever the playlists hold, including when none exist.
            return true;
        }

        /// <summary>
        /// videoListに動画データを追加する(BDJ)
        /// </summary>
        /// <param name="videoList"></param>
        /// <returns></returns>
        public bool GetBDJVideoList(ArrayList videoList)
        {
            MediaFileProperty fileProperty = null;
            Collection<MediaFileProperty> collectionFile = null;
            string rpVideo = string.Empty;
            if (m_projectData.GetDiscModel().GetDetailSetting().GetHaveRepairedVideo())
            {
                rpVideo = YES;
            }
            else
            {
                rpVideo = NO;
            }
            collectionFile = new Collection<MediaFileProperty>();
            collectionFile.Clear();
            // BD-J reads the content tray instead of the playlists, so each tray file is
            // considered once and in tray order.
            m_projectData.GetContentsModel().GetResourceTrayData(collectionFile);
            int i;
            for (i = 0; i < collectionFile.Count; i++)
            {
                fileProperty = collectionFile[i];
                // Only tray files with at least one playlist icon go into the list. Null entries
                // and files without icons are skipped.
                if (fileProperty != null && fileProperty.PlayListIcons != null && fileProperty.PlayListIcons.Count > 0)
                {
                    // BD-J entries carry an empty playlist name.
                    AddDataToVideoList(videoList, fileProperty, rpVideo, string.Empty);
                }
            }
            return true;
        }

        //get video list
        public virtual bool GetVideoList(ArrayList videoList)
        {
            // A null list is rejected before anything is read. Otherwise the list is cleared, so
            // it holds only the entries of this call.
            if (videoList == null)
            {
                return false;
            }
            videoList.Clear();
            DiscFormatSelect discFormat = m_projectData.GetDiscModel().GetDiscFormat();
            // BD selects the tray-based builder. Every other disc format uses the playlist-based
            // one.
            if (discFormat.GetDiscFormat() == DISC_FORMAT.BD)       // BD-J disc
            {
                if (GetBDJVideoList(videoList))
                {
                    return true;
                }
            }
            else // original
            {
                if (GetDvdAndHDMVVideoList(videoList))
                {
                    return true;
                }
            }
            return false;
        }

        //set video所データはdecomposerモジュールと一致していないため、
        //モジュールと一致するようにデータを再配置する
        // 電源チェックのためのので、ビデオリストを得る為に呼ばれたデータを格所に入れる
        public virtual bool SetVideoList(ArrayList videoList)
        {
            // The list is created once and cleared on every call, so it holds only the latest set.
            if (m_videoList == null)
            {
                // Created lazily on the first call and then reused.
                m_videoList = new ArrayList();
            }
            m_videoList.Clear();
            int i;
            ExporterVideoData sourceData = null;
            ExporterVideoData copyData = null;
            for (i = 0; i < videoList.Count; i++)
            {
                // Each element must be an ExporterVideoData, or the cast throws.
                sourceData = (ExporterVideoData)videoList[i];
                copyData = new ExporterVideoData();
                copyData.isChanged = sourceData.isChanged;
                copyData.inPoint = sourceData.inPoint;
                copyData.outPoint = sourceData.outPoint;
                copyData.convertedFilePath = sourceData.convertedFilePath;
                copyData.isNeedConverted = sourceData.isNeedConverted;
                copyData.sourceFilePath = sourceData.sourceFilePath;
                copyData.title = sourceData.title;
                copyData.type = sourceData.type;
                copyData.direction = sourceData.direction;
                copyData.model = sourceData.model;
                copyData.contentID = sourceData.contentID;
                copyData.recordingDateTime = sourceData.recordingDateTime;
                copyData.channelName = sourceData.channelName;
                copyData.programInformation = sourceData.programInformation;
                copyData.thumbnailFrame = sourceData.thumbnailFrame;
                copyData.forceReEncodeIfMPEG = sourceData.forceReEncodeIfMPEG;
                copyData.durationMilliSec = sourceData.durationMilliSec;
                copyData.createNewMovieFolder = sourceData.createNewMovieFolder;
                // The chapter collection is assigned, not rebuilt element by element like the
                // other fields.
                copyData.chapterCollection = sourceData.chapterCollection;
                copyData.playListName = sourceData.playListName;

                // The copies keep the input's order.
                m_videoList.Add(copyData);
            }
            return true;
        }

        //ディスク形式の得る
        public virtual void GetDiscData(ref DISC_FORMAT format, ref bool IfNtsc, ref bool onlyOne)
        {
            DiscModel disc = null;
            // Reads from the disc model only. The three values are returned through the ref
            // parameters.
            disc = m_projectData.GetDiscModel();
            format = disc.GetDiscFormat().GetDiscFormat();
            VIDEO_SYSTEM_MODEL videoSystemModel = disc.GetDetailSetting().GetVideoSystemModel();
            // IfNtsc is true only for VIDEO_SYSTEM_MODEL.NTSC, and any other video system model
            // gives false.
            if (videoSystemModel == VIDEO_SYSTEM_MODEL.NTSC)
            {
                IfNtsc = true;
            }
            else
            {
                IfNtsc = false;
            }
            // onlyOne takes the disc model's adjust-bitrate flag unchanged.
            onlyOne = disc.GetAdjustBitrate();
            return;
        }

        /// <summary>
        /// Create the xml file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public virtual bool MakeUpdateFile(ref string filePath)
        {
            // The file is written by WriteExporterBDJXml, and the path it returns is handed back
            // through filePath. The method itself always returns true.
            WriteExporterBDJXml writeXml = new WriteExporterBDJXml();
            filePath = writeXml.WriteXMLFile();
            return true;
        }

        //推定データの得る
        public virtual bool GetEstimateData(ArrayList videoData, ArrayList pictureData)
        {
            // Both lists are required. If either is null, nothing is cleared or filled.
            if (videoData == null || pictureData == null)
            {
                return false;
            }
            videoData.Clear();
            pictureData.Clear();
            Collection<PlaylistData> collection = null;
            ObservableCollection<MediaFileProperty> photoCollection = null;
            collection = new Collection<PlaylistData>();
            // Unlike GetDvdAndHDMVVideoList, every playlist is read here, picture playlists
            // included, so media in several playlists is counted once per playlist.
            m_projectData.GetContentsModel().GetPlaylistData(collection);
            // Stores the model's current ID in m_contentID during the estimate.
            m_contentID = m_projectData.GetContentsModel().GetCurID();
            int j;
            for (j = 0; j < collection.Count; j++)
            {
                PlaylistData playList = collection[j];
                photoCollection = playList.ContentsData;
                //writing photoCollection's content into videoCollection
                int k;
                for (k = 0; k < photoCollection.Count; k++)
                {
                    MediaFileProperty fileProperty = photoCollection[k];
                    // Media of types other than picture or video contributes nothing to either
                    // list.
                    if (fileProperty.Type == FileType.PICTURE)
                    {
                        // A picture contributes only its path. Chapters and duration do not apply
                        // to it.
                        EstimatePictureData imageProperty = new EstimatePictureData();
                        imageProperty.sourcePath = fileProperty.FileFullPath;
                        pictureData.Add(imageProperty);
                    }
                    else if (fileProperty.Type == FileType.VIDEO)
                    {
                        // Only chaptered videos are split. A video in any other state counts as
                        // one span.
                        if (fileProperty.State == FileState.VIDEO_CHAPTER)
                        {
                            Collection<Chapter> chapterCollection = fileProperty.ChapterList;
                            // Uses the same run grouping as AddDataToVideoList, but with in and
                            // out points in seconds (StartSec/EndSec) rather than frame positions.
                            if (chapterCollection.Count > 0)
                            {
                                //h is the current shortchapter's number in chapterCollection
                                int h = 0;
                                //i is the next shortchapter's number in chapterCollection
                                int i;
                                Chapter firstChapter = null;
                                Chapter lastChapter = null;
                                Chapter chapter = null;
                                // Worked example with chapter states T,T,F,T and seconds 0-5, 5-9,
                                // 9-12 and 12-20: at i=2 the span is 0 to 9, and at i=3 it is 12
                                // to 20. The dropped 9-12 is not counted.
                                for (i = 0; i < chapterCollection.Count; i++)
                                {
                                    chapter = chapterCollection[i];
                                    //if shortchaptercollection's cutstatus is false or it's the last shortchapter
                                    if (chapter.CutState != true || i == chapterCollection.Count - 1)
                                    {
                                        // A false chapter at the run start only advances h.
                                        if (h > i - 1 && i != chapterCollection.Count - 1)
                                        {
                                            h++;
                                        }
                                        else
                                        {
                                            firstChapter = chapterCollection[h];
                                            lastChapter = null;
                                            if (i == chapterCollection.Count - 1 && chapterCollection[i].CutState == true)
                                            {
                                                lastChapter = chapterCollection[i];
                                            }
                                            else if (i - 1 >= h)
                                            {
                                                lastChapter = chapterCollection[i - 1];
                                            }
                                            else
                                            {
                                                // A dropped last chapter with no kept chapter
                                                // before it since h: no estimate entry.
                                                continue;
                                            }
                                            EstimateVideoData videoProperty = new EstimateVideoData();
                                            videoProperty.sourcePath = fileProperty.FileFullPath;
                                            // Seconds from the chapter fields, where
                                            // AddDataToVideoList uses frame positions for the same
                                            // run.
                                            videoProperty.inPoint = firstChapter.StartSec;
                                            videoProperty.outPoint = lastChapter.EndSec;
                                            videoData.Add(videoProperty);
                                            // As in AddDataToVideoList, the next run starts after
                                            // the chapter that closed this one.
                                            h = i + 1;
                                        }
                                    }
                                }
                            }
                            else if (chapterCollection.Count == 0)
                            {
                                EstimateVideoData videoProperty = new EstimateVideoData();
                                videoProperty.sourcePath = fileProperty.FileFullPath;
                                // Unchaptered, or chaptered with no chapters, counts the full
                                // Duration from zero.
                                videoProperty.inPoint = 0;
                                // The span is Duration, not the OriDuration used for export
                                // entries.
                                videoProperty.outPoint = fileProperty.Duration;
                                videoData.Add(videoProperty);
                            }
                        }
                        else
                        {
                            // A video that is not chaptered counts from 0 to Duration, and its
                            // chapters, if any, are ignored.
                            EstimateVideoData videoProperty = new EstimateVideoData();
                            videoProperty.sourcePath = fileProperty.FileFullPath;
                            videoProperty.inPoint = 0;
                            videoProperty.outPoint = fileProperty.Duration;
                            videoData.Add(videoProperty);
                        }
                    }
                }
            }
            // Reaching here always returns true, even when both lists stay empty.
            return true;
        }
    }
}
