/*
 * Builds the HDMV disc-description XML with an MV_XML root and saves it to a file in the system
 * temp folder, returning that file's path. WriteXMLFile stores the project's disc and contents
 * models in the shared fields m_discModel and m_contentsModel. It then appends the disc
 * information, menu information and content list nodes, in that order, and saves m_writerDocument.
 * MakeMenuInformationNode turns the template and its detail setting into MenuInformation
 * attributes, setting BGM On as soon as a template exists. MakeSlideShowInformationNode reads the
 * slideshow from m_discModel, so it depends on WriteXMLFile or another caller having assigned that
 * field first.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.ObjectModel;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// HDMVのXMLファイルを作成する(Braveniaで作成したTemplateの出力用、ユーザーが編集したファイルを出力する場合は外部に新たにロジックを作成することが必要)
	/// </summary>
	public class WriteHDMVXml : MVAndDVDCommon
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WriteHDMVXml() :base()
		{
		}

		/// <summary>
		/// 書き出し用XMLファイルを出力する
		/// </summary>
		/// <param name="projectData"></param>
		/// <returns></returns>
		public override string WriteXMLFile(BraveniaProjectData projectData)
		{
			if (projectData == null)
			{
				return null;
			}

			// A null project or a failed root creation ends the method with null before any file
			// is written.
			XmlElement root = CreateRoot(MV_XML);
			if (root == null)
			{
				return null;
			}

			XmlElement element = null;
			SetNodeAttribute(root, "Version","2.0");

			//　テンポラリフォルダ+.xml
			string XMLFileName = System.IO.Path.GetTempPath();
			// The flags are checked in order, so the first true one picks the name: estimate wins
			// over preview, and preview wins over burning.
			if(m_isEstimate){
				XMLFileName += "estimate-temp.xml";
			}
			else if(m_isPreview){
				XMLFileName += "discpreview-temp.xml";
			}
			else if(m_isBurning){
				XMLFileName += "burning-temp.xml";
			}

			/// Modelの取得
			m_discModel = projectData.GetDiscModel();
			m_contentsModel = projectData.GetContentsModel();

			// GetPlaylistData fills this empty collection in place, and the filled collection is
			// what MakeContentListNode receives below.
			Collection<PlaylistData> playlistData = new Collection<PlaylistData>();
			m_contentsModel.GetPlaylistData(playlistData);

			// ノード作成

			// ディスク情報
			element = MakeDiscInformationNode(m_discModel);
			// A builder that returns null adds no child, so the root keeps the disc, menu,
			// contents order for whichever nodes exist.
			if (element != null)
			{
				root.AppendChild(element);
				element = null;
			}

			// メニュー情報
			element = MakeMenuInformationNode(m_discModel);
			if (element != null)
			{
				root.AppendChild(element);
				element = null;
			}

			// コンテンツ情報
			element = MakeContentListNode(playlistData);
			if (element != null)
			{
				root.AppendChild(element);
				element = null;
			}

			// xmlファイル保存
			XmlTextWriter writer = new XmlTextWriter(XMLFileName, null);
			writer.Formatting = Formatting.Indented;
			// A save failure closes the writer and returns null.
			try
			{
				this.m_writerDocument.Save(writer);
				writer.Close();
			}
			catch (Exception exception)
			{
				// Any save failure closes the writer and returns null, so callers see only that no
				// file name came back.
				string exceptionMessage = exception.Message;
				writer.Close();
				return null;
			}

			// XMLファイル名を返す
			return XMLFileName;
		}

		/// <summary>
		/// ディスク用の情報を作成する
		/// </summary>
		/// <param name="discModel"></param>
		/// <returns></returns>
		public override XmlElement MakeMenuInformationNode(DiscModel discModel)
		{
			// Without a disc model no MenuInformation element is produced.
			if (discModel == null)
			{
				return null;
			}

			// メニュー情報を作るノード
			XmlElement element = m_writerDocument.CreateElement("MenuInformation");
			if (element == null)
			{
				return null;
			}

				// テンプレートから情報を取得して

				DiscTemplate template = discModel.GetDiscTemplate();
				if (template != null)
				{
					// テンプレートのID
					SetNodeAttribute(element, "ThemeID","{"+template.GetTemplateID()+"}");
					// カテゴリID
					SetNodeAttribute(element, "CategoryID","{"+template.GetCategoryID()+"}");
					
					// 複数個のテンプレートがある場合はこれのIDも必要になる
					int index = template.GetTemplateIndex();
					// Values are wrapped in braces. For example, index 1 gives "{1}" and a
					// non-wide menu gives themeAspect "{False}".
					SetNodeAttribute(element, "themeIndex","{"+index+"}");

					// 16：９かそうでないか?
					bool isWideMenu = template.GetWideMenu();
					SetNodeAttribute(element, "themeAspect","{"+isWideMenu+"}");

					// BGM is set On whenever a template exists, and the detail setting below sets
					// BGM again when present.
					SetNodeAttribute(element, "BGM","On");
				}

				TemplateDetailSetting templateDetailSetting = discModel.GetTemplateDetailSetting();
				// With TBM_INSTEAD both bgmPath and BGM On are written, and TBM_NONE writes BGM
				// Off. Any other type writes BGM On with no path.
				if (templateDetailSetting != null)
				{
					/// BGM情報を記述する可能性がある
					if (templateDetailSetting.GetMusicType() == TEMPLATE_BACKGROUND_MUSIC.TBM_INSTEAD)
					{
						SetNodeAttribute(element, "bgmPath",templateDetailSetting.GetMusicPath());
						SetNodeAttribute(element, "BGM","On");
					}
					else if(templateDetailSetting.GetMusicType() == TEMPLATE_BACKGROUND_MUSIC.TBM_NONE)
					{
						SetNodeAttribute(element, "BGM","Off");
					}
					else
					{
						SetNodeAttribute(element, "BGM","On");
					}
				}
				
				// フォント情報
				if (templateDetailSetting != null)
				{
					// The font face comes only from the detail setting, so without one no
					// fontFaceName attribute is written.
					string currentFontFace = templateDetailSetting.GetCurrentFont();
					SetNodeAttribute(element, "fontFaceName", currentFontFace);
				}

			// 作ったノードを返す
			return element;
		}

		/// <summary>
		/// Discのスライドショー情報を持つノードを作成する
		/// </summary>
		/// <returns></returns>
		public override XmlElement MakeSlideShowInformationNode()
		{
			XmlElement SlideShowInformationNode = null;
			XmlElement element = null;
			SlideShowInfo _slideShowInfo = null;
			MusicInfo _musicInfo = null;
			ArrayList _musicInfoList = null;

			// スライドショーを作るノードを作成
			SlideShowInformationNode = m_writerDocument.CreateElement("SlideShowInformation");

			element = null;

			if (SlideShowInformationNode == null)
			{
				return null;
			}

			// A missing slideshow still returns an empty SlideShowInformation element rather than
			// null.
			_slideShowInfo = m_discModel.GetSlideShow();

			if (_slideShowInfo != null)
			{
				// The picture span is multiplied by 1000, so a span of 4 is written as play_time
				// "4000".
				SetNodeAttribute(SlideShowInformationNode, "play_time", Convert.ToString(_slideShowInfo.GetShowPictureSpan() * 1000));

				_musicInfoList = _slideShowInfo.GetAudioFile();

				// 全てのAudioファイルの情報を入れ込む
				for (int i = 0; i < _musicInfoList.Count; i++)
				{
					_musicInfo = (MusicInfo)_musicInfoList[i];
					// Null entries in the audio list are skipped, so only non-null MusicInfo items
					// add audio nodes, in list order.
					if (_musicInfo == null)
					{
						continue;
					}

					element = MakeAudioNode(_musicInfo.MusicPath);
					if (element != null)
					{
						SlideShowInformationNode.AppendChild(element);
						element = null;
					}
				}
			}

			// ノードを持って帰る
			return SlideShowInformationNode;
		}

	}
}
