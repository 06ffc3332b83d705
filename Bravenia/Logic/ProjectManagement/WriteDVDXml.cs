/*
 * Builds the DVD disc-description XML and saves it to a file in the system temp folder, returning
 * that file's path. WriteXMLFile creates the root with CreateRoot and sets Version to 2.0. It then
 * stores the project's disc and contents models in the shared fields m_discModel and
 * m_contentsModel. After that it appends the disc information, menu information and content list
 * nodes, in that order, and saves m_writerDocument. The node builders called here are inherited
 * from MVAndDVDCommon, except MakeMenuInformationNode, which is overridden in this class to read
 * the template and its detail setting.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Collections.ObjectModel;
using Bravenia.Model;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// DVDのXMLファイルを作成する(Braveniaで作成したTemplateの出力用、ユーザーが編集したファイルを出力する場合は外部に新たにロジックを作成することが必要)
	/// </summary>
	public class WriteDVDXml : MVAndDVDCommon
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WriteDVDXml() :base()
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
			XmlElement root = CreateRoot(DVD_XML);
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
			// Any save failure closes the writer and returns null instead of throwing.
			try
			{
				this.m_writerDocument.Save(writer);
				writer.Close();
			}
			catch (Exception exception)
			{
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
			// Without a disc model no MenuInformation element is produced, and the caller then
			// appends nothing.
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

			// ディスク情報
				// テンプレートから情報を取得して

				DiscTemplate template = discModel.GetDiscTemplate();
				// Each template value is wrapped in braces. For example, index 2 gives themeIndex
				// "{2}" and a wide menu gives themeAspect "{True}", because bool.ToString yields
				// "True".
				if (template != null)
				{
					// テンプレートのID
					SetNodeAttribute(element, "ThemeID","{"+template.GetTemplateID()+"}");
					// カテゴリID
					SetNodeAttribute(element, "CategoryID","{"+template.GetCategoryID()+"}");
					
					// 複数個のテンプレートがある場合はこれのIDも必要になる
					int index = template.GetTemplateIndex();
					SetNodeAttribute(element, "themeIndex","{"+index+"}");

					// 16：９かそうでないか?
					bool isWideMenu = template.GetWideMenu();
					SetNodeAttribute(element, "themeAspect","{"+isWideMenu+"}");
				}

				TemplateDetailSetting templateDetailSetting = discModel.GetTemplateDetailSetting();
				// With TBM_INSTEAD both bgmPath and BGM On are written, and TBM_NONE writes BGM
				// Off. Any other music type writes BGM On with no path. Without a detail setting
				// no BGM attribute is written at all.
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
					string currentFontFace = templateDetailSetting.GetCurrentFont();
					SetNodeAttribute(element, "fontFaceName", currentFontFace);
				}

			// 作ったノードを返す
			return element;
		}
	}
}
