/*
 * Extends the BDJ writer for export by building the ContentTray element and the per-video GPS and
 * EstimateInformation elements from ExporterVideoData items. The tray is filled in order with the
 * opening movie files, every entry of m_videoList, and then the slideshow audio files. A
 * background flag, set through MakeIsBackground, is read by MakeContentTrayNode, so it has to be
 * set before the tray is built to affect the result. The node builders rely on m_discModel,
 * m_contentsModel, m_discState and m_videoList already holding the current project's data.
 */
using System;
using System.Xml;
using System.Windows;
using System.Collections;
using System.Collections.ObjectModel;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// Exporter用のBDJのXMLファイルを作成する
	/// </summary>
	public class WriteExporterBDJXml : WriteBDJXml
	{
		// バックグラウンドかどうか判定
		private bool m_IsBackground;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WriteExporterBDJXml() :base()
		{
			// Starts as false, so an empty tray with no image playlists yields null unless
			// MakeIsBackground(true) was called first.
			m_IsBackground = false;
		}

		/// <summary>
		/// ディスク全体の状態に即したコンテンツ情報を含んだノードを作成する
		/// </summary>
		/// <param name="trayData"></param>
		/// <returns></returns>
		public override XmlElement MakeContentTrayNode(Collection<MediaFileProperty> trayData)
		{
			if (trayData == null)
			{
				return null;
			}

			Collection<PlaylistData> playlistCollection = new Collection<PlaylistData>();
			// The freshly created collection is replaced by the image-type binding data. Its count
			// drives both the early exit and the slideshow-audio decision below.
			playlistCollection = m_contentsModel.GetUIBindingData(FileType.FILE_IMAGE);

			// もし呼ばれた番号に映像がないかつ、template以外の音声が呼ばれていなければ　推定時にtamplateの音声であると推定ができるのでその場合も処理続行に修正
			if (trayData.Count == 0 && playlistCollection.Count == 0 && !m_IsBackground)
			{
				return null;
			}

			// ノードを作成する
			XmlElement contentListNode = m_writerDocument.CreateElement("ContentTray");
			if (contentListNode == null)
			{
				return null;
			}

			XmlElement element = null;

			SlideShowInfo		_slideShowInfo = m_discModel.GetSlideShow(); //スライドショー
			OpenningMovieInfo	_OpenningMovieInfo = m_discModel.GetOpenningMovie(); //オープニングムービー

			ArrayList fileAndProperty = null;

			// オープニングムービー
			if ((m_discState != DISC_STATE.VIDEOONLY) && (m_discModel.GetDiscTemplate().GetCanChangeFlag()) && (_OpenningMovieInfo != null))
			{
				// Opening movie files are added only when the disc state is not VIDEOONLY, the
				// template allows changes, and movie info exists. Each file gets its position as
				// an index starting at 0.
				fileAndProperty = _OpenningMovieInfo.GetOpenningMovieAndProperty();
				for (int i = 0; i < fileAndProperty.Count; i++)
				{
					element = MakeMovieContentDefNode((MediaFileProperty)fileAndProperty[i], (UInt32)i);
					if (element != null)
					{
						contentListNode.AppendChild(element);
						element = null;
					}
				}
			}

			// 映像を登録していく
			for (int i = 0; i < m_videoList.Count; i++)
			{
				// Each video list entry is cast to ExporterVideoData and becomes one content
				// definition, in list order.
				element = MakeContentDefNode((ExporterVideoData)m_videoList[i]);
				if (element != null)
				{
					contentListNode.AppendChild(element);
					element = null;
				}
			}

			bool bHasSound = false ;

			// 音声があるか調べる
			for (int i = 0; i < trayData.Count; i++)
			{
				// The scan stops at the first audio item, because only whether any audio exists
				// matters.
				if (trayData[i].Type == FileType.FILE_AUDIO)
				{
					bHasSound = true ;
					break;
				}
			}

			// スライドショーを登録
			if ((m_discState != DISC_STATE.VIDEOONLY) && (_slideShowInfo != null))
			{
				// Slideshow audio is written only when the tray holds audio or image playlists
				// exist. IDs start at 11, so the third audio file gets ID 13.
				if(bHasSound || playlistCollection.Count > 0)
				{
					fileAndProperty = _slideShowInfo.GetAudioFileAndProperty();
					UInt32 audioID = 11;
					for (int i = 0; i < fileAndProperty.Count; i++)
					{
						element = MakeAudioContentDefNode((MediaFileProperty)fileAndProperty[i], (UInt32)(audioID + i));
						if (element != null)
						{
							contentListNode.AppendChild(element);
							element = null;
						}
					}
				}
			}
			return contentListNode;
		}

		/// <summary>
		/// Exporter用のBD_XMLにおける<GPS>タグを作成する
		/// </summary>
		/// <param name="videoData"></param>
		/// <returns></returns>
		public override XmlElement MakeGPSNode(ExporterVideoData videoData)
		{
			if (videoData == null)
			{
				return null;
			}

			XmlElement gpsElement = null;
			gpsElement = m_writerDocument.CreateElement("GPS");
			if (gpsElement == null)
			{
				return null;
			}

			// GPS情報の代入
			string strGPSzuhyoX = string.Empty, strGPSzuhyoY = string.Empty;
			double douGPSzuhyoX = videoData.Longitude;
			// ToString uses the current culture, so the comma is replaced to keep a period as the
			// decimal mark. For example, 139,75 becomes "139.75".
			strGPSzuhyoX = douGPSzuhyoX.ToString().Replace(",", ".");
			double douGPSzuhyoY = videoData.Latitude;
			strGPSzuhyoY = douGPSzuhyoY.ToString().Replace(",", ".");
			SetNodeAttribute(gpsElement, "longitude", strGPSzuhyoX);
			SetNodeAttribute(gpsElement, "latitude", strGPSzuhyoY);

			return gpsElement;
		}


		/// <summary>
		/// Exporter用のBD_XMLにおける<EstimateInformation>タグを作成する
		/// </summary>
		/// <param name="videoData"></param>
		/// <returns></returns>
		public override XmlElement MakeEstimationInfoNode(ExporterVideoData videoData)
		{
			XmlElement estimateInfoElement = null;
			// The duration is copied from the video data, while the bitrate attribute is always
			// the fixed text "12".
			estimateInfoElement = m_writerDocument.CreateElement("EstimateInformation");
			if (estimateInfoElement == null)
			{
				return null;
			}

			// 基になるファイルから再生時間を見る
			SetNodeAttribute(estimateInfoElement, "durationMilliSec", Convert.ToString(videoData.durationMilliSec));
			// どれぐらいのBitrateをデフォルトで割り当てるか？
			SetNodeAttribute(estimateInfoElement, "bitrate", "12");	// 12Mbps

			return estimateInfoElement;
		}

		/// <summary>
		/// これがBackgroundからの処理かどうかを判断する
		/// </summary>
		/// <param name="IsBackground"></param>
		public override void MakeIsBackground(bool IsBackground)
		{
			// The stored flag is read only by MakeContentTrayNode, where it keeps an otherwise
			// empty tray from returning null.
			m_IsBackground = IsBackground;
		}

	}
}
