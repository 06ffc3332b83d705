/*
 * Specializes the HDMV writer for export by overriding two node builders. MakeVideoContentListNode
 * gathers the exported videos whose playlist name matches the given playlist into one
 * VideoContentList element. MakeBurnInformationNode records a video's in and out frames. Both read
 * the shared m_writerDocument, and the list builder also reads m_videoList, filled elsewhere.
 */
using System;
using System.Xml;

using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// Exporter用のHDMVのXMLファイルを作成する
	/// </summary>
	public class WriteExporterMVXml : WriteHDMVXml
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WriteExporterMVXml() : base()
		{

		}

		/// <summary>
		/// 映像の情報が入っている<VideoContentList>タグを作る(Exporter用)
		/// </summary>
		/// <param name="playlistData"></param>
		/// <returns></returns>
		public override XmlElement MakeVideoContentListNode(PlaylistData playlistData)
		{
			XmlElement videoElement = null;

			// <VideoContentList>タグを作る
			videoElement = m_writerDocument.CreateElement("VideoContentList");

			// プレイリスト名を代入
			SetNodeAttribute(videoElement, "Title", playlistData.Name);

			int playlistID = playlistData.PlaylistID;
			// The playlist's numeric ID is written as text, so ID 7 becomes matchingId "7".
			SetNodeAttribute(videoElement, "matchingId", playlistID.ToString());
			SetNodeAttribute(videoElement, "Description", string.Empty);

			XmlElement element = null;
			// 同一プレイリスト内の映像ファイルの<VideoContent>を作る
			for (int index = 0; index < m_videoList.Count; index++)
			{
				// Videos are matched by playlist name, not by ID, using exact string equality. Two
				// playlists sharing a name would both collect the same videos.
				if (playlistData.Name != ((ExporterVideoData)m_videoList[index]).playListName)
					continue;

				element = MakeVideoContentNode((ExporterVideoData)m_videoList[index]);
				if (element != null)
				{
					videoElement.AppendChild(element);
					element = null;
				}
			}

			// 作ったノードを返す
			return videoElement;
		}

		/// <summary>
		/// Exporter用のHDMV_XMLにおける<BurnInformation>タグを作成する
		/// </summary>
		/// <param name="videoData"></param>
		/// <returns></returns>
		public override XmlElement MakeBurnInformationNode(ExporterVideoData videoData)
		{
			// Null video data gives no BurnInformation element.
			if (videoData == null)
			{
				return null;
			}
			
			XmlElement element = null;
			element = m_writerDocument.CreateElement("BurnInformation");
			if (element == null)
			{
				return null;
			}

			// InPoint、OutPointをnodeに登録する
			SetNodeAttribute(element, "InPointFrame", Convert.ToString(videoData.inPoint));
			// Frame numbers are written as plain integers in text, so an outPoint of 1800 becomes
			// "1800".
			SetNodeAttribute(element, "OutPointFrame", Convert.ToString(videoData.outPoint));

			// 作ったノードを返す
			return element;
		}
	}
}
