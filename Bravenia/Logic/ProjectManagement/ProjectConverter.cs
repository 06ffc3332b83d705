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
        private ArrayList m_videoList = null;
        private const string YES = "Yes";
        private const string NO = "No";
        //動画追加画像追加画面に何番目の動画・画像
        private int m_contentID = 0;

        //セットプロジェクトデータ
        public virtual void SetProjectData(BraveniaProjectData projectData)
        {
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
            ExporterVideoData exampleProperty = null;
            Collection<Chapter> chapterCollection = null;

            //p1 videoちょキャピターリストは1つのときちょキャピター分けない
            if (media.State == FileState.VIDEO_CHAPTER)
            {
                chapterCollection = media.ChapterList;
                //if the number of chapter is 0
                if (chapterCollection.Count == 0)
                {
                    //new exampleProperty and set its member variables
                    ExporterVideoData exampleProperty2 = new ExporterVideoData();
                    exampleProperty2.isChanged = true;
                    exampleProperty2.sourceFilePath = media.FileFullPath;
                    exampleProperty2.title = media.FileName;
                    exampleProperty2.type = media.Type;
                    exampleProperty2.contentID = media.ID;
                    exampleProperty2.direction = media.Direction;
                    exampleProperty2.model = media.Model;
                    exampleProperty2.recordingDateTime = media.TakenTime;
                    exampleProperty2.channelName = media.ChannelName;
                    exampleProperty2.programInformation = media.ProgramInfomation;
                    exampleProperty2.thumbnailFrame = (uint)media.ThumbnailFrame;
                    exampleProperty2.forceReEncodeIfMPEG = rpVideo;
                    exampleProperty2.durationMilliSec = media.OriDuration;
                    exampleProperty2.createNewMovieFolder = NO;
                    exampleProperty2.Latitude = media.Latitude;
                    exampleProperty2.Longitude = media.Longitude;
                    exampleProperty2.m_isPMB = media.IsPMB;
                    exampleProperty2.playListName = name;
                    videoList.Add(exampleProperty2);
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
                    Chapter chapter1 = null;
                    Chapter chapter2 = null;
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
                                h++;
                                continue;
                            }
                            chapter1 = chapterCollection[h];
                            chapter2 = null;
                            // If the last chapter is kept it closes its own run. Otherwise the run
                            // ends just before it.
                            if (i == chapterCollection.Count - 1 && chapterCollection[i].CutState == true)
                            {
                                j = i;
                                chapter2 = chapterCollection[j];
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
                                chapter2 = chapterCollection[j];
                            }
                            //new exampleProperty and set its member variables
                            exampleProperty = new ExporterVideoData();
                            exampleProperty.isChanged = true;
                            // Worked example with states T,T,F,T: at i=2 chapters 0..1 are emitted
                            // and h becomes 3. At i=3 (last, T) chapter 3 is emitted alone, giving
                            // two entries.
                            if (j > h)
                            {
                                //clear exampleProperty's collection field
                                exampleProperty.chapterCollection.Clear();
                                // The in and out points cover the run, from the first chapter's
                                // start to the last chapter's end. They are cast to uint, so the
                                // positions must be non-negative.
                                exampleProperty.inPoint = (uint)(chapter1.StartPosition);
                                exampleProperty.outPoint = (uint)(chapter2.EndPosition);
                                int m;
                                for (m = h; m <= j; m++)
                                {
                                    chapter = chapterCollection[m];
                                    exampleProperty.chapterCollection.Add(chapter);
                                }
                            }
                            else if (j == h)
                            {
                                exampleProperty.inPoint = (uint)(chapter1.StartPosition);
                                exampleProperty.outPoint = (uint)(chapter2.EndPosition);
                                if (h == 0)
                                {
                                    exampleProperty.chapterCollection.Add(chapterCollection[0]);
                                }
                                else
                                {
                                    exampleProperty.chapterCollection.Add(chapterCollection[j]);
                                }
                            }
                            else
                            {
                                // Happens when the last chapter is dropped and no kept chapters
                                // precede it since h. No entry is added.
                                continue;
                            }
                            exampleProperty.sourceFilePath = media.FileFullPath;
                            exampleProperty.type = media.Type;
                            // A chapter-run entry takes its first chapter's ID as contentID, not
                            // the media ID.
                            exampleProperty.contentID = chapter1.ID;
                            exampleProperty.title = media.FileName;
                            exampleProperty.direction = media.Direction;
                            exampleProperty.model = media.Model;
                            exampleProperty.recordingDateTime = media.TakenTime;
                            exampleProperty.channelName = media.ChannelName;
                            exampleProperty.programInformation = media.ProgramInfomation;
                            exampleProperty.thumbnailFrame = (uint)media.ThumbnailFrame;
                            exampleProperty.forceReEncodeIfMPEG = rpVideo;
                            exampleProperty.durationMilliSec = media.OriDuration;
                            exampleProperty.createNewMovieFolder = NO;
                            exampleProperty.playListName = name;
                            exampleProperty.Latitude = media.Latitude;
                            exampleProperty.Longitude = media.Longitude;
                            exampleProperty.m_isPMB = media.IsPMB;
                            videoList.Add(exampleProperty);
                            // The next run can only start after the chapter that closed this one.
                            h = i + 1;
                        }
                    }
                }
            }
            //if FileInfo's State is not video
            else
            {
                Collection<Chapter> chaptersCollection = media.ChapterList;
                ExporterVideoData exampleProperty4 = new ExporterVideoData();
                exampleProperty4.isChanged = false;
                exampleProperty4.sourceFilePath = media.FileFullPath;
                exampleProperty4.title = media.FileName;
                exampleProperty4.recordingDateTime = media.TakenTime;
                exampleProperty4.type = media.Type;
                exampleProperty4.contentID = media.ID;
                exampleProperty4.direction = media.Direction;
                exampleProperty4.model = media.Model;
                exampleProperty4.channelName = media.ChannelName;
                exampleProperty4.programInformation = media.ProgramInfomation;
                exampleProperty4.thumbnailFrame = (uint)media.ThumbnailFrame;
                exampleProperty4.forceReEncodeIfMPEG = rpVideo;
                exampleProperty4.durationMilliSec = media.OriDuration;
                exampleProperty4.createNewMovieFolder = NO;
                exampleProperty4.playListName = name;
                exampleProperty4.Latitude = media.Latitude;
                exampleProperty4.Longitude = media.Longitude;
                exampleProperty4.m_isPMB = media.IsPMB;
                if (chaptersCollection.Count != 0)
                {
                    int k;
                    for (k = 0; k < chaptersCollection.Count; k++)
                    {
                        Chapter chapter = chaptersCollection[k];
                        exampleProperty4.chapterCollection.Add(chapter);
                    }
                }
                videoList.Add(exampleProperty4);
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
                if (playList.Type == FileType.PICTURE)
                {
                    continue;
                }
                ObservableCollection<MediaFileProperty> videoCollection = playList.ContentsData;
                int m;
                for (m = 0; m < videoCollection.Count; m++)
                {
                    MediaFileProperty media = videoCollection[m];
                    if (media != null)
                    {
                        AddDataToVideoList(videoList, media, rpVideo, playList.Name);
                    }
                }
            }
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
            m_projectData.GetContentsModel().GetResourceTrayData(collectionFile);
            int i;
            for (i = 0; i < collectionFile.Count; i++)
            {
                fileProperty = collectionFile[i];
                if (fileProperty != null && fileProperty.PlayListIcons != null && fileProperty.PlayListIcons.Count > 0)
                {
                    AddDataToVideoList(videoList, fileProperty, rpVideo, string.Empty);
                }
            }
            return true;
        }

        //get video list
        public virtual bool GetVideoList(ArrayList videoList)
        {
            if (videoList == null)
            {
                return false;
            }
            videoList.Clear();
            DiscFormatSelect discFormat = m_projectData.GetDiscModel().GetDiscFormat();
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
                m_videoList = new ArrayList();
            }
            m_videoList.Clear();
            int i;
            ExporterVideoData exampleProperty1 = null;
            ExporterVideoData exampleProperty2 = null;
            for (i = 0; i < videoList.Count; i++)
            {
                exampleProperty1 = (ExporterVideoData)videoList[i];
                exampleProperty2 = new ExporterVideoData();
                exampleProperty2.isChanged = exampleProperty1.isChanged;
                exampleProperty2.inPoint = exampleProperty1.inPoint;
                exampleProperty2.outPoint = exampleProperty1.outPoint;
                exampleProperty2.convertedFilePath = exampleProperty1.convertedFilePath;
                exampleProperty2.isNeedConverted = exampleProperty1.isNeedConverted;
                exampleProperty2.sourceFilePath = exampleProperty1.sourceFilePath;
                exampleProperty2.title = exampleProperty1.title;
                exampleProperty2.type = exampleProperty1.type;
                exampleProperty2.direction = exampleProperty1.direction;
                exampleProperty2.model = exampleProperty1.model;
                exampleProperty2.contentID = exampleProperty1.contentID;
                exampleProperty2.recordingDateTime = exampleProperty1.recordingDateTime;
                exampleProperty2.channelName = exampleProperty1.channelName;
                exampleProperty2.programInformation = exampleProperty1.programInformation;
                exampleProperty2.thumbnailFrame = exampleProperty1.thumbnailFrame;
                exampleProperty2.forceReEncodeIfMPEG = exampleProperty1.forceReEncodeIfMPEG;
                exampleProperty2.durationMilliSec = exampleProperty1.durationMilliSec;
                exampleProperty2.createNewMovieFolder = exampleProperty1.createNewMovieFolder;
                exampleProperty2.chapterCollection = exampleProperty1.chapterCollection;
                exampleProperty2.playListName = exampleProperty1.playListName;

                m_videoList.Add(exampleProperty2);
            }
            return true;
        }

        //ディスク形式の得る
        public virtual void GetDiscData(ref DISC_FORMAT format, ref bool IfNtsc, ref bool onlyOne)
        {
            DiscModel disc = null;
            disc = m_projectData.GetDiscModel();
            format = disc.GetDiscFormat().GetDiscFormat();
            VIDEO_SYSTEM_MODEL videoSystemModel = disc.GetDetailSetting().GetVideoSystemModel();
            if (videoSystemModel == VIDEO_SYSTEM_MODEL.NTSC)
            {
                IfNtsc = true;
            }
            else
            {
                IfNtsc = false;
            }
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
            WriteExporterBDJXml writeXml = null;
            writeXml = null;
            
            writeXml = new WriteExporterBDJXml();
            filePath = writeXml.WriteXMLFile();
            return true;
        }

        //推定データの得る
        public virtual bool GetEstimateData(ArrayList videoData, ArrayList pictureData)
        {
            if (videoData == null || pictureData == null)
            {
                return false;
            }
            videoData.Clear();
            pictureData.Clear();
            Collection<PlaylistData> collection = null;
            ObservableCollection<MediaFileProperty> photoCollection = null;
            collection = new Collection<PlaylistData>();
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
                        EstimatePictureData imageProperty = new EstimatePictureData();
                        imageProperty.sourcePath = fileProperty.FileFullPath;
                        pictureData.Add(imageProperty);
                    }
                    else if (fileProperty.Type == FileType.VIDEO)
                    {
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
                                Chapter chapter1 = null;
                                Chapter chapter2 = null;
                                Chapter chapter3 = null;
                                for (i = 0; i < chapterCollection.Count; i++)
                                {
                                    chapter3 = chapterCollection[i];
                                    //if shortchaptercollection's cutstatus is false or it's the last shortchapter
                                    if (chapter3.CutState != true || i == chapterCollection.Count - 1)
                                    {
                                        // A false chapter at the run start only advances h.
                                        if (h > i - 1 && i != chapterCollection.Count - 1)
                                        {
                                            h++;
                                        }
                                        else
                                        {
                                            chapter1 = chapterCollection[h];
                                            chapter2 = null;
                                            if (i == chapterCollection.Count - 1 && chapterCollection[i].CutState == true)
                                            {
                                                chapter2 = chapterCollection[i];
                                            }
                                            else if (i - 1 >= h)
                                            {
                                                chapter2 = chapterCollection[i - 1];
                                            }
                                            else
                                            {
                                                // A dropped last chapter with no kept chapter
                                                // before it since h: no estimate entry.
                                                continue;
                                            }
                                            EstimateVideoData videoProperty = new EstimateVideoData();
                                            videoProperty.sourcePath = fileProperty.FileFullPath;
                                            videoProperty.inPoint = chapter1.StartSec;
                                            videoProperty.outPoint = chapter2.EndSec;
                                            videoData.Add(videoProperty);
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
                                videoProperty.outPoint = fileProperty.Duration;
                                videoData.Add(videoProperty);
                            }
                        }
                        else
                        {
                            EstimateVideoData videoProperty = new EstimateVideoData();
                            videoProperty.sourcePath = fileProperty.FileFullPath;
                            videoProperty.inPoint = 0;
                            videoProperty.outPoint = fileProperty.Duration;
                            videoData.Add(videoProperty);
                        }
                    }
                }
            }
            return true;
        }
    }
}
