/*
 * Loads a saved disc-authoring project from its XML file into a disc model and a contents model.
 * ReadProjectFile streams the file once with XmlTextReader. Nesting flags route content, music,
 * chapter, playlist and menu elements into local lists, and disc settings are written to the disc
 * model as they are met. Work on the contents model is then posted to the UI dispatcher one step
 * at a time, and the reader waits on addTrayContentEvent after each post, which each posted helper
 * in this class signals when done. ParseDiscModelPart and its two helpers read the same menu
 * settings from an already loaded DOM instead.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using System.Windows.Threading;

using Bravenia.Utility;
using Bravenia.Model;
using Chapter = Bravenia.Model.Chapter;

namespace Bravenia.Logic.ProjectManagement
{
	/// <summary>
	/// Holds per-read state across calls: ReadProjectFile rebuilds m_onlinePlayList and fills
	/// m_fileList, and GetOnlinePlaylist then hands the online list out and drops it.
	/// </summary>
	public class BraveniaProjectFileReader : ProjectFileReader
	{
		/// <summary>
		/// XPath prefixes such as bravenia are resolved through m_nsmgr; this one selects the
		/// sceneList whose type is contentTray.
		/// </summary>
		public const string XML_NODE_CONTENTSOURCE = "/bravenia:vcmxml/bravenia:sceneList[@type=\"contentTray\"]";
		/// <summary>
		/// Selects every sceneList, the content tray and the playlists alike.
		/// </summary>
		public const string XML_NODES_PLAYLISTDATA = "/bravenia:vcmxml/bravenia:sceneList";
		/// <summary>
		/// Ends inside an open predicate, so a caller must append a source path followed by a
		/// closing quote and bracket to get a complete XPath.
		/// </summary>
		public const string XML_NODE_CONTENTINFO = "/bravenia:vcmxml/bravenia:contents/bravenia:content[@sourcePath=\"";
		/// <summary>
		/// Used by ParseDiscModelPart to find the node whose first grandchild carries the disc
		/// type, title and menu information.
		/// </summary>
		public const string XML_NODE_DISC_INFO = "/bravenia:vcmxml/bravenia:applicationDefinition[@type=\"clicktoDiscEditorProjectFile\"]";

		/// <summary>
		/// Together with ID_EXTRA_LENGTH this cuts a playlist item's sourcePath down to its content
		/// ID: Substring(83, length - 85) drops the first 83 and last 2 characters, so a
		/// 90-character path yields the 5 characters at positions 83 to 87.
		/// </summary>
		public const int ID_START = 83;
		public const int ID_EXTRA_LENGTH = 85;

		private ArrayList m_mediaList;

		/// <summary>
		/// Set by CreatPlayList and consumed then cleared by AddMediaSourceToPlayList, both on the
		/// UI thread, so the two must run as a create-then-add pair.
		/// </summary>
		private PlaylistData playListData;

		/// <summary>
		/// Rebuilt on each ReadProjectFile call and emptied and set to null by GetOnlinePlaylist.
		/// </summary>
		private ArrayList m_onlinePlayList;

		/// <summary>
		/// Applies a backGroundMovieInformation DOM node to the opening movie: useAutoCreation sets
		/// the auto-creation flag and the inverse can-change flag, and the sourcePath of each node
		/// three levels down becomes the opening movie's media list. A null node changes nothing,
		/// and a childless node sets only the flags.
		/// </summary>
		private void ParseOpenningMoviePart(DiscModel discModel, XmlNode openningMovieinfo)
		{
			ArrayList mediaList = null;
			XmlNodeList contentList = null;
			string autoEdit = null;
			string sourcePath = null;
			XmlNode openningMovieNode = null;

			if (openningMovieinfo == null)
			{
				return;
			}

			autoEdit = GetAttributeValue(openningMovieinfo, "useAutoCreation");

			// Convert.ToBoolean accepts only true or false in any letter case; a null string gives
			// false.
			discModel.GetOpenningMovie().SetAutoCreationFlag(Convert.ToBoolean(autoEdit));

			// Template changes are allowed only when auto-creation is off: false gives flag 1 (can
			// change) and true gives 0.
			byte chageFlag;
			if (false == Convert.ToBoolean(autoEdit))
			{
				chageFlag = 1;
			}
			else
			{
				chageFlag = 0;
			}
			discModel.GetDiscTemplate().SetCanChangeFlag(chageFlag != 0);

			if (false == openningMovieinfo.HasChildNodes)
			{
				return;
			}

			// Only the first child's first child is walked; each of its children is one content
			// entry, taken in document order.
			contentList = openningMovieinfo.ChildNodes[0].ChildNodes[0].ChildNodes;

			mediaList = new ArrayList();

			for (int i = 0; i < contentList.Count; i++)
			{
				openningMovieNode = contentList[i];
				sourcePath = GetAttributeValue(openningMovieNode, "sourcePath");
				mediaList.Add(sourcePath);
			}

			discModel.GetOpenningMovie().SetOpenningMovie(mediaList);
		}

		/// <summary>
		/// Each helper below follows one pattern: on the UI thread it updates the contents model
		/// and signals addTrayContentEvent; on any other thread it re-posts itself to the
		/// dispatcher at SystemIdle and returns without signalling, so a waiting caller resumes
		/// only after the UI-thread run.
		/// </summary>
		private delegate void UpdateSetDiscType(ContentsModel contentsModel, DiscType discType);
		private void SetDiscType(ContentsModel contentsModel, DiscType discType)
		{
			if (m_uiDispatcher.CheckAccess())
			{
				contentsModel.SetDiscType(discType);
				addTrayContentEvent.Set();
			}
			else
			{
				m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
											new UpdateSetDiscType(SetDiscType),
											contentsModel,
											discType);
			}
		}

		private delegate void UpdateAddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray);
		private void AddMediaSourceToTray(ContentsModel contentsModel, ArrayList contentsTray)
		{
			SourceAddError error = default(SourceAddError);
			if (m_uiDispatcher.CheckAccess())
			{
				contentsModel.AddMediaSource(contentsTray, null, false, true, ref error);
				addTrayContentEvent.Set();
			}
			else
			{
				m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
											new UpdateAddMediaSourceToTray(AddMediaSourceToTray),
											contentsModel,
											contentsTray);
			}
		}

		private delegate void UpdateCreatPlayList(ContentsModel contentsModel, FileType playlistType, string name);
		/// <summary>
		/// Stores the new playlist in playListData for the AddMediaSourceToPlayList call that
		/// follows; running the add first would target a stale or null playlist.
		/// </summary>
		private void CreatPlayList(ContentsModel contentsModel, FileType playlistType, string name)
		{
			if (m_uiDispatcher.CheckAccess())
			{
				playListData = contentsModel.CreatePlaylist(playlistType, name, false);
				addTrayContentEvent.Set();
			}
			else
			{
				m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
											new UpdateCreatPlayList(CreatPlayList),
											contentsModel,
											playlistType,
											name);
			}
		}

		private delegate void UpdateAddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList);
		private void AddMediaSourceToPlayList(ContentsModel contentsModel, ArrayList playList)
		{
			if (m_uiDispatcher.CheckAccess())
			{
				contentsModel.AddMediaFile(playList, playListData, false);
				// Clearing after the add keeps one playlist's data from being reused by the next
				// playlist's add.
				playListData = null;
				addTrayContentEvent.Set();
			}
			else
			{
				m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
											new UpdateAddMediaSourceToPlayList(AddMediaSourceToPlayList),
											contentsModel,
											playList);
			}
		}

		/// <summary>
		/// Applies a slideShowInformation DOM node. Each of its four attributes is written only
		/// when present and non-empty. Then the child count picks the layout: one child holds the
		/// music list, two children are a transition unit followed by the music list, and any other
		/// count stops after the attributes.
		/// </summary>
		private void ParseSlideShowPart(DiscModel discModel, XmlNode slideshowSettingNode)
		{
			int index;
			tagFileInfo musicFileInfo;
			MusicInfo mInfo;

			string playTime = null;
			string enableMusic = null;
			string randomTransitValue = null;
			string showCaption = null;
			XmlNodeList slideShowChildNodeList = null;
			int playTimeIndex;
			XmlNode transitionNode = null;
			XmlNodeList musicNodeList = null;
			ArrayList bgmMediaList;
			XmlNode musicNode = null;
			string musicPath = null;
			string transitionID = null;
			string pluginID = null;
			System.IO.FileInfo fi = null;
			string musicTitle = null;

			if (slideshowSettingNode == null)
			{
				return;
			}

			playTime = GetAttributeValue(slideshowSettingNode, "playTime");
			enableMusic = GetAttributeValue(slideshowSettingNode, "useBgm");
			randomTransitValue = GetAttributeValue(slideshowSettingNode, "transitionModeRandom");
			showCaption = GetAttributeValue(slideshowSettingNode, "dateTimeIntoSubtitle");

			if (false == string.IsNullOrEmpty(enableMusic))
			{
				discModel.GetSlideShow().SetAutoAdjustFlag(Convert.ToBoolean(enableMusic));
			}

			if (false == string.IsNullOrEmpty(showCaption))
			{
				discModel.GetSlideShow().SetShowingCaptionCase(Convert.ToBoolean(showCaption));
			}
			if (false == string.IsNullOrEmpty(randomTransitValue))
			{
				discModel.GetSlideShow().SetRandomtransitionUseCase(Convert.ToBoolean(randomTransitValue));
			}

			if (false == string.IsNullOrEmpty(playTime))
			{
				// playTime is parsed as a base-10 Int32, so "5" gives a span of 5; a non-numeric
				// value throws FormatException.
				discModel.GetSlideShow().SetShowPictureSpan((uint)Convert.ToInt32(playTime));
			}

			slideShowChildNodeList = slideshowSettingNode.ChildNodes;
			if (slideShowChildNodeList.Count <= 0)
			{
				return;
			}
			playTimeIndex = 0;

			if (slideShowChildNodeList.Count == 1)
			{
				playTimeIndex = 0;
			}
			else if (slideShowChildNodeList.Count == 2)
			{
				playTimeIndex = 1;

				transitionNode = slideshowSettingNode.ChildNodes[0];
				transitionID = GetAttributeValue(transitionNode, "transitionGuid");
				discModel.GetSlideShow().SetTransitionID(transitionID);

				pluginID = GetAttributeValue(transitionNode, "plugGuid");
				discModel.GetSlideShow().SetPluginID(pluginID);
			}
			else
			{
				return;
			}

			// Music entries sit two levels below the chosen child, for example with two children:
			// child 1, its first child, then that node's children.
			musicNodeList = slideshowSettingNode.ChildNodes[playTimeIndex].ChildNodes[0].ChildNodes;
			bgmMediaList = new ArrayList();
			for (index = 0; index < musicNodeList.Count; index++)
			{
				musicNode = musicNodeList[index];

				musicPath = GetAttributeValue(musicNode, "sourcePath");
				// Existing files become MusicInfo entries; missing ones stay out of the list and
				// are recorded in m_fileList as MUSIC_NOT_EXIST for the caller.
				fi = new FileInfo(musicPath);
				if (fi.Exists)
				{
					musicTitle = GetAttributeValue(musicNode, "title");
					mInfo = new MusicInfo();
					mInfo.MusicPath = musicPath;
					mInfo.MusicTitle = musicTitle;
					bgmMediaList.Add(mInfo);
				}
				else
				{
					musicFileInfo = new tagFileInfo();
					musicFileInfo.filePath = musicPath;
					musicFileInfo.fileType = enumFileType.MUSIC_NOT_EXIST;
					m_fileList.Add(musicFileInfo);
				}
			}

			// The list is set even when it is empty or every file was missing.
			discModel.GetSlideShow().SetAudioFile(bgmMediaList);
		}

		/// <summary>
		/// Reads disc format, title and menu settings from the DOM in m_xmlDocument. Returns 7 for
		/// a null model and 0 otherwise.
		/// </summary>
		protected override int ParseDiscModelPart(DiscModel discModel)
		{
			XmlNode discAppNode = null;

			XmlNode applicationDefinitionNode = null;
			XmlNode menuInformationNode = null;
			XmlNode musicPathNode = null;
			string menuThemeID = null;
			string categoryID = null;
			string musicPath = null;
			string title = null;
			XmlNodeList menuChildNodes = null;
			XmlNode backGroundMovieInformationNode = null;
			XmlNode slideShowInformationNode = null;
			tagFileInfo musicFileInfo;

			if (discModel == null)
			{
				return 7;
			}

			discAppNode = m_xmlDocument.SelectSingleNode(XML_NODE_DISC_INFO, m_nsmgr);

			// The application definition is the disc info node's first grandchild; its first
			// child, if any, is the menu information node.
			applicationDefinitionNode = discAppNode.ChildNodes[0].ChildNodes[0];

			m_discType = GetDiscType(applicationDefinitionNode);
			discModel.GetDiscFormat().SetDiscFormat(m_discType);
			title = GetAttributeValue(applicationDefinitionNode, "title");
			discModel.SetDiscTitle(title);

			// ChildNodes[0] returns null on an empty list rather than throwing, which the null
			// checks below rely on.
			menuInformationNode = applicationDefinitionNode.ChildNodes[0];
			bool wideMenu;
			int templateIndex;
			if (menuInformationNode != null)
			{
				menuThemeID = GetAttributeValue(menuInformationNode, "themeId");
				categoryID = GetAttributeValue(menuInformationNode, "categoryId");
				templateIndex = Convert.ToInt32(GetAttributeValue(menuInformationNode, "themeIndex"));
				wideMenu = Convert.ToBoolean(GetAttributeValue(menuInformationNode, "themeAspect"));

				musicPath = string.Empty;
				// Background music has four outcomes. No bgmPath attribute means default music
				// with an empty path. An empty bgmPath means no music. A path to a missing file is
				// recorded as TEMPLATE_BGM_NOT_EXIST and falls back to default with the path
				// cleared. An existing file is used as a different song.
				if(menuInformationNode.Attributes["bgmPath"] == null)
				{
					musicPath = "";
					discModel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_DEFAULT);
				}
				else
				{
					musicPath = menuInformationNode.Attributes["bgmPath"].Value;
				
					if (string.IsNullOrEmpty(musicPath))
					{
						discModel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_NOT_PLAY);
					}
					else if (false == File.Exists(musicPath))
					{
						musicFileInfo = new tagFileInfo();
						musicFileInfo.filePath = musicPath;
						musicFileInfo.fileType = enumFileType.TEMPLATE_BGM_NOT_EXIST;
						m_fileList.Add(musicFileInfo);
						musicPath = "";
						discModel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_DEFAULT);
					}
					else
					{
						discModel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_USING_DIFFERENT_SONG);		
					}
				}

				discModel.GetTemplateDetailSetting().SetMusicPath(musicPath);

				discModel.GetDiscTemplate().SetCategoryID(categoryID);
				discModel.GetDiscTemplate().SetTemplateID(menuThemeID);
				discModel.GetDiscTemplate().SetTemplateIndex(templateIndex);
				discModel.GetDiscTemplate().SetWideMenu(wideMenu);
			}

			// Without menu information there are no opening movie and slideshow to read.
			if (menuInformationNode == null)
			{
				return 0;
			}
			menuChildNodes = menuInformationNode.ChildNodes;
			// Two menu children are the opening movie then the slideshow; a single child is read
			// as the slideshow; any other count reads neither.
			if (2 == menuChildNodes.Count)
			{
				backGroundMovieInformationNode = menuChildNodes[0];
				if (backGroundMovieInformationNode != null)
				{
					ParseOpenningMoviePart(discModel, backGroundMovieInformationNode);
				}

				slideShowInformationNode = menuChildNodes[1];
				if (slideShowInformationNode != null)
				{
					ParseSlideShowPart(discModel, slideShowInformationNode);
				}
			}
			else if (1 == menuChildNodes.Count)
			{
				musicPathNode = menuChildNodes[0];
				if (musicPathNode != null)
				{
					ParseSlideShowPart(discModel,musicPathNode);
				}
			}

			return 0;
		}

		/// <summary>
		/// Contents are not read from the DOM: both overloads return 0 without touching the model
		/// or playlist, and ReadProjectFile fills the contents model itself.
		/// </summary>
		protected override int ParseContentsModelPart(ContentsModel contentsModel, PlaylistData playlist)
		{
			return 0;
		}

		protected override int ParseContentsModelPart(ContentsModel contentsModel)
		{
			return 0;
		}

		/// <summary>
		/// True when the node named by XML_NODE_ROOT exists in the loaded document; any exception
		/// during the query, such as an unbound prefix, yields false. The bool is marshalled as one
		/// byte for interop callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool JudgeProjectType()
		{
			try
			{
				XmlNode projectInfo = m_xmlDocument.SelectSingleNode(XML_NODE_ROOT, m_nsmgr);

				if (projectInfo != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public BraveniaProjectFileReader()
		{
			playListData = null;
		}

		private void ReleaseResources()
		{
		}

		/// <summary>
		/// Returns 4 when an argument is null or the file does not exist. Returns 7 when a tray
		/// item resolves to an .xml path the contents model does not know, and 0 on completion,
		/// including after a cancel. It must run off the UI thread, because it blocks on
		/// addTrayContentEvent while the dispatcher runs the work it posts.
		/// </summary>
		public override int ReadProjectFile(BraveniaProjectData projectData, string filePath, ref ArrayList needConvertedFileList)
		{
			XmlTextReader reader = null;

			DiscModel mdmodel;
			ContentsModel ctmodel;

			ArrayList chapterList;
			ArrayList musicList;
			ArrayList contentList;

			Collection<SimpleContentInfo> simpleContentInfoList;
			Collection<SimplePlayListInfo> simplePlayListInfoList;

			SimplePlayListInfo playListInfo;
			OnlinePlayList onlinePlaylistInfo;
			SimpleContentInfo contentinfo;
			Chapter chapterinfo;

			if (null == projectData || null == filePath)
			{
				return 4;
			}

			FileInfo projectFileInfo = new FileInfo(filePath);
			if (false == projectFileInfo.Exists)
			{
				return 4;
			}

			// The existing project data is cleared on the UI thread first, and reading starts only
			// after the event is signalled.
			m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
										new UpdateClearProjectData(ClearProjectData),
										projectData);

			addTrayContentEvent.WaitOne();

			reader = new XmlTextReader(filePath);
			// With no resolver, DTDs and external entities referenced by the file are not fetched.
			reader.XmlResolver = null;
			mdmodel = projectData.GetDiscModel();
			ctmodel = projectData.GetContentsModel();

			try
			{
				bool bContentTray = false;
				bool bPlaylist = false;
				bool bOpenningMovie = false;
				bool bLinkMusic = false;
				bool bLinkMv = false;

				chapterList = null;
				musicList = null;
				contentList = null;
				simpleContentInfoList = null;
				contentinfo = null;
				simplePlayListInfoList = new Collection<SimplePlayListInfo>();

				// Rebuilt on every read so GetOnlinePlaylist returns only this file's albums.
				if (m_onlinePlayList != null)
				{
					m_onlinePlayList.Clear();
					m_onlinePlayList = null;
				}
				m_onlinePlayList = new ArrayList();

				playListInfo = null;
				onlinePlaylistInfo = null;

				string orderMode = null;

				bool hasReadConvertFileList = false;
				MidFileXmlReader midFileXmlReader = new MidFileXmlReader();

				Bravenia.Model.MediaFileProperty mediaFile = null;
				Collection<Chapter> chapterCollection = null;
				bool isVideo = false;
				bool isNotAddUsedList = false;

				// When the converted-file list loads, .dvr-ms and .gif items are looked up in it
				// below; otherwise every such item is reported as needing conversion.
				if (midFileXmlReader.GetConvertedFileList())
				{
					hasReadConvertFileList = true;
				}

				bool bDiscInformationRead = false;

				Utility.VMPFileAnalyzer analyzer = new Utility.VMPFileAnalyzer();
				string colorCorretionVersion = null;
				analyzer.parserVMSProjectFile(filePath, ref colorCorretionVersion);

				while (reader.Read())
				{
					// After a cancel every node is skipped except a discInformation element, which
					// is still applied so the disc format and title are set; once one has been
					// read, the loop ends. Tray and playlist posting below is then skipped, but
					// the disc type is still posted.
					if (m_IsCancel)
					{
						if (bDiscInformationRead)
						{
							break;
						}

						if (reader.NodeType != XmlNodeType.Element || reader.Name != "discInformation")
						{
							continue;
						}
					}

					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							if (reader.Name == "contents")
							{
								// A contents block is collected only outside an opening movie or
								// background music section and only when it is not an empty
								// element; its list is rebuilt each time.
								if (false == bOpenningMovie && false == bLinkMusic && false == reader.IsEmptyElement)
								{
									bLinkMv = true;
									simpleContentInfoList = new Collection<SimpleContentInfo>();
								}
							}
							else if (reader.Name == "content")
							{
								// A content element is routed by the open section, checked in this
								// order: opening movie, background music, then the contents
								// metadata list.
								if (bOpenningMovie)
								{
									string sPath = reader.GetAttribute("sourcePath");
									if (chapterList != null)
									{
										chapterList.Add(sPath);
									}
								}
								else if (bLinkMusic)
								{
									string musicPath = reader.GetAttribute("sourcePath");
									if (false == string.IsNullOrEmpty(musicPath))
									{
										FileInfo musicFile = new FileInfo(musicPath);
										if (musicFile.Exists)
										{
											MusicInfo mInfo = new MusicInfo();
											mInfo.MusicPath = musicPath;
											mInfo.MusicTitle = reader.GetAttribute("title");
											if (musicList != null)
											{
												musicList.Add(mInfo);
											}
										}
										else
										{
											tagFileInfo musicFileInfo = new tagFileInfo();
											musicFileInfo.filePath = musicPath;
											musicFileInfo.fileType = enumFileType.MUSIC_NOT_EXIST;
											m_fileList.Add(musicFileInfo);
										}
									}
								}
								else if (bLinkMv)
								{
									contentinfo = new SimpleContentInfo();
									contentinfo.SourcePath = reader.GetAttribute("sourcePath");
									if (simpleContentInfoList != null)
									{
										simpleContentInfoList.Add(contentinfo);
									}
								}
							}
							else if (reader.Name == "originalDateTime")
							{
								// This and the following metadata elements fill the content entry
								// opened last, and do nothing while contentinfo is null.
								if (contentinfo != null)
								{
									contentinfo.OriginalDateTime = reader.GetAttribute("dateTime");
								}
							}
							else if (reader.Name == "import")
							{
								if (contentinfo != null)
								{
									contentinfo.GroupGuid = reader.GetAttribute("groupGuid");
								}
							}
							else if (reader.Name == "image")
							{
								if (contentinfo != null)
								{
									contentinfo.Image = reader.GetAttribute("orientation");
								}
							}
							else if (reader.Name == "gps")
							{
								if (contentinfo != null)
								{
									contentinfo.MapDatum = reader.GetAttribute("mapDatum");
									contentinfo.Latitude = Convert.ToDouble(reader.GetAttribute("latitude"));
									contentinfo.Longitude = Convert.ToDouble(reader.GetAttribute("longitude"));
								}
							}
							else if (reader.Name == "sceneList")
							{
								string playListType = reader.GetAttribute("type");

								if (playListType == "contentTray")
								{
									// orderMode keeps the tray's unit attribute for the scene
									// elements that follow; only "msec" switches chapters to the
									// second-based fields.
									orderMode = reader.GetAttribute("unit");
									if (false == reader.IsEmptyElement)
									{
										bContentTray = true;
										contentList = new ArrayList();
									}
								}
								else if (playListType == "movie")
								{
									playListInfo = new SimplePlayListInfo();
									playListInfo.PlayListType = FileType.MOVIE;
									playListInfo.Name = reader.GetAttribute("name");
									// The playlist is listed even when empty, so it is still
									// created later; only a non-empty one opens a section whose
									// items are collected.
									simplePlayListInfoList.Add(playListInfo);

									if (true == reader.IsEmptyElement)
									{
										playListInfo = null;
									}
									else
									{
										bPlaylist = true;
									}
								}
								else if (playListType == "image")
								{
									playListInfo = new SimplePlayListInfo();
									playListInfo.PlayListType = FileType.IMAGE;
									playListInfo.Name = reader.GetAttribute("name");
									simplePlayListInfoList.Add(playListInfo);

									if (true == reader.IsEmptyElement)
									{
										playListInfo = null;
									}
									else
									{
										bPlaylist = true;
									}
								}
								else if (playListType == "movieAndImage")
								{
									playListInfo = new SimplePlayListInfo();
									playListInfo.PlayListType = FileType.MOVIE_AND_IMAGE;
									playListInfo.Name = reader.GetAttribute("name");
									simplePlayListInfoList.Add(playListInfo);

									if (true == reader.IsEmptyElement)
									{
										playListInfo = null;
									}
									else
									{
										bPlaylist = true;
									}
								}
								else if (playListType == "onlineAlbumPicasa")
								{
									// Online albums get ServiceType 1 here and 0 for
									// onlineAlbumMsnLive, and ServiceId 0 when the attribute is
									// missing. They never set bPlaylist, so item elements inside
									// them are ignored.
									onlinePlaylistInfo = new OnlinePlayList();

									onlinePlaylistInfo.PlayListType = FileType.ONLINE_PICASA;
									onlinePlaylistInfo.Name = reader.GetAttribute("name");

									string strServiceId = reader.GetAttribute("serviceId");
									onlinePlaylistInfo.ServiceId = Convert.ToInt32(strServiceId);
									onlinePlaylistInfo.ServiceType = 1;
									onlinePlaylistInfo.AlbumId = reader.GetAttribute("albumId");

									m_onlinePlayList.Add(onlinePlaylistInfo);

									if (true == reader.IsEmptyElement)
									{
										onlinePlaylistInfo = null;
									}
								}
								else if (playListType == "onlineAlbumMsnLive")
								{
									onlinePlaylistInfo = new OnlinePlayList();

									onlinePlaylistInfo.PlayListType = FileType.ONLINE_MSN;
									onlinePlaylistInfo.Name = reader.GetAttribute("name");
									string strServiceId = reader.GetAttribute("serviceId");
									onlinePlaylistInfo.ServiceId = Convert.ToInt32(strServiceId);
									onlinePlaylistInfo.ServiceType = 0;
									onlinePlaylistInfo.AlbumId = reader.GetAttribute("albumId");

									m_onlinePlayList.Add(onlinePlaylistInfo);

									if (true == reader.IsEmptyElement)
									{
										onlinePlaylistInfo = null;
									}
								}
							}
							else if (reader.Name == "item")
							{
								if (bContentTray)
								{
									// Each tray item becomes a MediaFileProperty whose ID is the
									// guid's characters from position 23 on, parsed as Int32.
									mediaFile = new Bravenia.Model.MediaFileProperty();
									mediaFile.State = Bravenia.Model.FileState.MOVIE_CLOSE;

									string strID = reader.GetAttribute("guid");
									string strIntID = strID.Substring(23);
									mediaFile.ID = Convert.ToInt32(strIntID);

									string strMediaFilePath = reader.GetAttribute("sourcePath");
									isVideo = false;
									isNotAddUsedList = false;

									FileInfo fileInfo = new FileInfo(strMediaFilePath);
									// Only existing files enter the tray list. Missing ones are
									// reported as CONTENT_NOT_EXIST, and their IDs are kept in
									// m_damagedFileList so that playlist items pointing at them
									// are dropped later.
									if (fileInfo.Exists == true)
									{
										contentList.Add(mediaFile);

										isVideo = MediaFileManager.GetInstance().IsVideo(strMediaFilePath);

										// These sources are used through a converted copy. When
										// the copy is found, its path becomes FileFullPath and the
										// original stays in PreConvertedPath. An unconverted
										// source is reported as NEED_CONVERTED, and FileFullPath
										// is not set here.
										if (fileInfo.Extension.ToLower().Equals(".dvr-ms")
											|| fileInfo.Extension.ToLower().Equals(".gif"))
										{
											if (fileInfo.Extension.ToLower().Equals(".gif"))
											{
												mediaFile.Type = Bravenia.Model.FileType.IMAGE;
											}

											if (false == hasReadConvertFileList)
											{
												tagFileInfo ConvertedInfo = new tagFileInfo();
												ConvertedInfo.filePath = strMediaFilePath;
												ConvertedInfo.fileType = enumFileType.NEED_CONVERTED;
												m_fileList.Add(ConvertedInfo);
											}
											else
											{
												string fullMidFilePath = "";
												if(midFileXmlReader.SearchConvertedFile(strMediaFilePath, ref fullMidFilePath, isVideo) == false)
												{
													tagFileInfo ConvertedInfo = new tagFileInfo();
													ConvertedInfo.filePath = strMediaFilePath;
													ConvertedInfo.fileType = enumFileType.NEED_CONVERTED;
													m_fileList.Add(ConvertedInfo);
													isNotAddUsedList = true;
												}
												else
												{
													mediaFile.FileFullPath = fullMidFilePath;
												}
											}
											mediaFile.PreConvertedPath = strMediaFilePath;
										}
										else
										{
											mediaFile.FileFullPath = strMediaFilePath;
										}

										// For items with a usable path, OutPointFrame and duration
										// are copied from the contents model's existing entry for
										// that path, when one exists.
										if ( isNotAddUsedList == false &&
											(mediaFile.FileFullPath != null && mediaFile.FileFullPath != ""))
										{
											Bravenia.Model.MediaFileProperty tempfileProperty = ctmodel.GetFileProp(mediaFile.FileFullPath);
											if (null != tempfileProperty)
											{
												mediaFile.OutPointFrame = tempfileProperty.OutPointFrame;
												mediaFile.OriDuration = tempfileProperty.Duration;
												mediaFile.Duration = mediaFile.OriDuration;
											}
											
											string strTempFileFullPath = mediaFile.FileFullPath;
											if (null == strTempFileFullPath || string.Empty == strTempFileFullPath)
											{
												return 7;
											}
											
											// An .xml path (last four characters, compared
											// ignoring case) that the contents model does not
											// already know aborts the read with 7; finally still
											// closes the reader, but needConvertedFileList is not
											// filled.
											strTempFileFullPath = strTempFileFullPath.Substring(strTempFileFullPath.Length - 4);
											string strTempFileExtension = ".xml";
											if ((null == tempfileProperty) &&
												(0 == string.Compare(strTempFileFullPath, strTempFileExtension, true)))
											{
												return 7;
											}
										}
									}
									else
									{
										tagFileInfo info = new tagFileInfo();
										info.filePath = strMediaFilePath;
										info.fileType = enumFileType.CONTENT_NOT_EXIST;

										mediaFile.FileFullPath = "";
										m_fileList.Add(info);

										m_damagedFileList.Add(mediaFile.ID);
									}

									// A non-empty item gets a fresh chapter collection for its
									// scene children, which is attached when the item closes.
									if (false == reader.IsEmptyElement)
									{
										chapterCollection = new Collection<Chapter>();
									}

									// The first contents entry whose SourcePath equals the item's
									// original path (PreConvertedPath when set, else FileFullPath)
									// supplies the extra data. This is the taken time, orientation
									// for non-videos, the group guid and coordinates under 200.
									// Matching needs the contents block to come before the tray in
									// the file.
									if (simpleContentInfoList != null && simpleContentInfoList.Count > 0)
									{
										for (int i = 0; i < simpleContentInfoList.Count; i++)
										{
											bool bEcho = false;
											if (string.IsNullOrEmpty(mediaFile.PreConvertedPath))
											{
												if (mediaFile.FileFullPath == simpleContentInfoList[i].SourcePath)
												{
													bEcho = true;
												}
											}
											else
											{
												if (mediaFile.PreConvertedPath == simpleContentInfoList[i].SourcePath)
												{
													bEcho = true;
												}
											}

											if (bEcho)
											{
												if (null != simpleContentInfoList[i].OriginalDateTime)
												{
													// The date is parsed and rewritten with
													// DateTime.ToString, so TakenTime uses the current
													// culture's format.
													DateTime dtDateTime = Convert.ToDateTime(simpleContentInfoList[i].OriginalDateTime);
													mediaFile.TakenTime = dtDateTime.ToString();
												}

												if (isVideo == false && null != simpleContentInfoList[i].Image)
												{
													mediaFile.Direction = Convert.ToInt32(simpleContentInfoList[i].Image);
												}

												if (!string.IsNullOrEmpty(simpleContentInfoList[i].GroupGuid))
												{
													mediaFile.GroupGuid = simpleContentInfoList[i].GroupGuid;
												}

												if ((simpleContentInfoList[i].Latitude < 200) && (simpleContentInfoList[i].Longitude < 200))
												{
													mediaFile.MapDatum = simpleContentInfoList[i].MapDatum;
													mediaFile.Latitude = simpleContentInfoList[i].Latitude;
													mediaFile.Longitude = simpleContentInfoList[i].Longitude;
												}

												break;
											}
										}
									}
								}
								else if (bPlaylist && reader.IsEmptyElement)
								{
									string sourcePath = reader.GetAttribute("sourcePath");
									string contentID = sourcePath.Substring(ID_START, sourcePath.Length - ID_EXTRA_LENGTH);
									bool isDamaged = false;
									for (int i = 0; i < m_damagedFileList.Count; i++)
									{
										if (m_damagedFileList[i].ToString().Equals(contentID))
										{
											isDamaged = true;
										}
									}

									if (false == isDamaged)
									{
										playListInfo.ContentList.Add(Convert.ToInt32(contentID));
									}
								}
							}
							else if (reader.Name == "scene")
							{
								chapterinfo = new Bravenia.Model.Chapter();
								// Only empty scene elements become chapters. A state of "0" or "1"
								// sets CutState; any other value leaves it as constructed.
								if (reader.IsEmptyElement)
								{
									string chapterName = reader.GetAttribute("title");
									chapterinfo.Name = chapterName;

									string chapterStaus = reader.GetAttribute("state");
									if (chapterStaus == "0") {
										chapterinfo.CutState = false;
									}
									else if (chapterStaus == "1") {
										chapterinfo.CutState = true;
									}

									long iStart = Convert.ToInt64(reader.GetAttribute("inPoint"));
									long iEnd = Convert.ToInt64(reader.GetAttribute("outPoint"));
									
									// With unit msec, inPoint 1500 and outPoint 4000 go to
									// StartSec and EndSec; with any other unit they go to
									// StartPosition and EndPosition.
									if (orderMode != "msec")
									{
										chapterinfo.StartPosition = iStart;
										chapterinfo.EndPosition = iEnd;
									}
									else
									{
										chapterinfo.StartSec = iStart;
										chapterinfo.EndSec = iEnd;
									}

									// A missing ThumbnailFrame or matchingId attribute becomes 0.
									long thumbnailFrame = Convert.ToInt64(reader.GetAttribute("ThumbnailFrame"));
									chapterinfo.ThumbnailFrameNum = thumbnailFrame;

									int matchingId = Convert.ToInt32(reader.GetAttribute("matchingId"));
									chapterinfo.ID = matchingId;

									chapterCollection.Add(chapterinfo);
								}
							}
							else if (reader.Name == "discInformation")
							{
								string sdiscType = reader.GetAttribute("type");
								// Types other than DVDVideo, HDMV and BD-J map to DISC_UNKNOWN;
								// setting bDiscInformationRead lets a later cancel end the loop.
								if (sdiscType == "DVDVideo")
								{
									m_discType = Bravenia.Model.DISC_FORMAT.DISC_STANDARD_DVD;
								}
								else if (sdiscType == "HDMV")
								{
									m_discType = Bravenia.Model.DISC_FORMAT.DISC_STANDARD_HDDVD;
								}
								else if (sdiscType == "BD-J")
								{
									m_discType = Bravenia.Model.DISC_FORMAT.DISC_STANDARD_BD;
								}
								else
								{
									m_discType = Bravenia.Model.DISC_FORMAT.DISC_UNKNOWN;
								}

								mdmodel.GetDiscFormat().SetDiscFormat(m_discType);
								string capTitle = reader.GetAttribute("title");
								mdmodel.SetDiscTitle(capTitle);
								bDiscInformationRead = true;
							}
							else if (reader.Name == "menuInformation")
							{
								string sMenuID = reader.GetAttribute("themeId");
								string sCateID = reader.GetAttribute("categoryId");

								int tIndex = Convert.ToInt32(reader.GetAttribute("themeIndex"));
								bool bAspect = Convert.ToBoolean(reader.GetAttribute("themeAspect"));
								string musicPath = reader.GetAttribute("bgmPath");
								string fontFaceName = reader.GetAttribute("fontFaceName");

								// Same four music outcomes as in ParseDiscModelPart; this path
								// also stores the font face name.
								if (musicPath == null)
								{
									musicPath = "";
									mdmodel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_DEFAULT);
								}
								else
								{
									if (string.IsNullOrEmpty(musicPath))
									{
										mdmodel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_NOT_PLAY);
									}
									else if (File.Exists(musicPath) == false)
									{
										tagFileInfo musicFileInfo = new tagFileInfo();
										musicFileInfo.filePath = musicPath;
										musicFileInfo.fileType = enumFileType.TEMPLATE_BGM_NOT_EXIST;
										m_fileList.Add(musicFileInfo);
										musicPath = "";
										mdmodel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_DEFAULT);
									}
									else
									{
										mdmodel.GetTemplateDetailSetting().SetMusicType(TEMPLATE_BACKGROUND_MUSIC.TEMPLATE_MUSIC_USING_DIFFERENT_SONG);
									}
								}

								mdmodel.GetTemplateDetailSetting().SetMusicPath(musicPath);
								mdmodel.GetTemplateDetailSetting().SetCurrentFont(fontFaceName);

								mdmodel.GetDiscTemplate().SetCategoryID(sCateID);
								mdmodel.GetDiscTemplate().SetTemplateID(sMenuID);
								mdmodel.GetDiscTemplate().SetTemplateIndex(tIndex);
								mdmodel.GetDiscTemplate().SetWideMenu(bAspect);
							}
							else if (reader.Name == "backGroundMovieInformation")
							{
								string sAuto = reader.GetAttribute("useAutoCreation");
								mdmodel.GetOpenningMovie().SetAutoCreationFlag(Convert.ToBoolean(sAuto));
								byte edited;
								// Can-change is the inverse of auto-creation, so a missing or
								// false attribute allows template changes.
								if (false == Convert.ToBoolean(sAuto))
								{
									edited = 1;
								}
								else
								{
									edited = 0;
								}
								mdmodel.GetDiscTemplate().SetCanChangeFlag(edited != 0);
								
								// Content paths are collected into this list until a
								// backGroundMovie element closes.
								if (false == reader.IsEmptyElement)
								{
									bOpenningMovie = true;
									chapterList = new ArrayList();
								}
							}
							else if (reader.Name == "slideShowInformation")
							{
								string playTime = reader.GetAttribute("playTime");
								string enableMusic = reader.GetAttribute("useBgm");
								string randomTransitValue = reader.GetAttribute("transitionModeRandom");
								string showCaption = reader.GetAttribute("dateTimeIntoSubtitle");
								string enableShuffleValue = reader.GetAttribute("useShuffle");

								if (false == string.IsNullOrEmpty(enableMusic))
								{
									mdmodel.GetSlideShow().SetAutoAdjustFlag(Convert.ToBoolean(enableMusic));
								}

								if (false == string.IsNullOrEmpty(showCaption))
								{
									mdmodel.GetSlideShow().SetShowingCaptionCase(Convert.ToBoolean(showCaption));
								}
								if (false == string.IsNullOrEmpty(randomTransitValue))
								{
									mdmodel.GetSlideShow().SetRandomtransitionUseCase(Convert.ToBoolean(randomTransitValue));
								}

								if (false == string.IsNullOrEmpty(playTime))
								{
									mdmodel.GetSlideShow().SetShowPictureSpan((uint)Convert.ToInt32(playTime));
								}

								if (false == string.IsNullOrEmpty(enableShuffleValue))
								{
									// Only the exact value "No" turns shuffle off; any other
									// non-empty value turns it on, and a missing one leaves it
									// unchanged.
									if (enableShuffleValue == "No")
									{
										mdmodel.GetSlideShow().SetShufState(false);
									}
									else
									{
										mdmodel.GetSlideShow().SetShufState(true);
									}
								}
							}
							else if (reader.Name == "transitionUnit")
							{
								string transitionID = reader.GetAttribute("transitionGuid");
								mdmodel.GetSlideShow().SetTransitionID(transitionID);

								string pluginID = reader.GetAttribute("plugGuid");
								mdmodel.GetSlideShow().SetPluginID(pluginID);
							}
							else if (reader.Name == "backGroundMusic" && false == reader.IsEmptyElement)
							{
								// An empty backGroundMusic element opens no section and leaves the
								// slideshow audio files unset.
								bLinkMusic = true;
								musicList = new ArrayList();
							}

							break;

						case XmlNodeType.EndElement:
							if (reader.Name == "contents" && bLinkMv)
							{
								bLinkMv = false;
							}

							if (reader.Name == "content")
							{
								if (bLinkMv)
								{
									// Clearing contentinfo stops later metadata from landing on a
									// finished entry.
									contentinfo = null;
								}
							}
							else if (reader.Name == "backGroundMovie")
							{
								bOpenningMovie = false;

								// The collected opening movie list is handed over when
								// backGroundMovie closes.
								mdmodel.GetOpenningMovie().SetOpenningMovie(chapterList);
							}
							else if (reader.Name == "backGroundMusic")
							{
								bLinkMusic = false;

								mdmodel.GetSlideShow().SetAudioFile(musicList);
							}

							if (reader.Name == "item")
							{
								// Chapters are attached only to tray items that had scenes; cut
								// info is pushed to the contents model only when the item has a
								// usable path.
								if (bContentTray && chapterCollection.Count > 0)
								{
									mediaFile.AddChapter(chapterCollection);
									if (isNotAddUsedList == false && (mediaFile.FileFullPath != null && mediaFile.FileFullPath != ""))
									{
										ctmodel.UpdateVideoCutInfo(mediaFile);
									}
								}
							}
							else if (reader.Name == "sceneList")
							{
								// Closing a sceneList ends whichever section is open, checking the
								// tray first.
								if (bContentTray)
								{
									bContentTray = false;
									mediaFile = null;
								}
								else if (bPlaylist)
								{
									bPlaylist = false;
									playListInfo = null;
								}
							}
							break;
					}
				}

				if (!(m_IsCancel || null == m_ProgressObj))
				{
					// Progress 50 is reported here only when not cancelled, a progress object is
					// set and no tray items were collected.
					if (!(null != contentList && contentList.Count > 0))
					{
						m_ProgressObj.NotifyProgressValue(50);
					}
				}

				// The disc format read from discInformation is posted even after a cancel.
				DiscType discType = GetDiscType(m_discType);

				m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
											new UpdateSetDiscType(SetDiscType),
											ctmodel,
											discType);

				addTrayContentEvent.WaitOne();

				if (false == m_IsCancel)
				{
					// Tray media are added before any playlist, and every post is followed by a
					// wait, so the UI thread runs the steps strictly in this order.
					m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
												new UpdateAddMediaSourceToTray(AddMediaSourceToTray),
												ctmodel,
												contentList);

					addTrayContentEvent.WaitOne();
				}

				if (false == m_IsCancel)
				{
					// Each playlist is created and then filled. The pair shares playListData, so
					// the add must follow its own create before the next create runs; a cancel
					// between them skips the add.
					for (int i = 0; i < simplePlayListInfoList.Count; ++i)
					{
						if (false == m_IsCancel)
						{
							m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
															new UpdateCreatPlayList(CreatPlayList),
															ctmodel,
															simplePlayListInfoList[i].PlayListType,
															simplePlayListInfoList[i].Name);

							addTrayContentEvent.WaitOne();
						}

						if (false == m_IsCancel && simplePlayListInfoList[i].ContentList.Count > 0)
						{
							m_uiDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
														new UpdateAddMediaSourceToPlayList(AddMediaSourceToPlayList),
														ctmodel,
														simplePlayListInfoList[i].ContentList);

							addTrayContentEvent.WaitOne();
						}
					}
				}
 			}
			finally
			{
                // Runs on normal completion, on exceptions and on the early returns of 7.
                if (reader != null)
                {                                                          
                    reader.Close(); 
                }
			}

            // The namespace manager is disposed only when its type implements IDisposable.
            IDisposable disposable = m_nsmgr as IDisposable;
            if (disposable != null)
            {
            	disposable.Dispose();
            }

			// m_fileList entries (missing content, missing music, missing template music and files
			// to convert) are appended to the caller's list, which must not be null.
			for (int i = 0; i < m_fileList.Count; i++)
			{
				needConvertedFileList.Add(m_fileList[i]);
			}

			return 0;
		}

		/// <summary>
		/// Appends this read's online albums to the caller's list in file order, then drops the
		/// internal list, so it works once per ReadProjectFile call; a second call before the next
		/// read finds the field null.
		/// </summary>
		public override void GetOnlinePlaylist(ArrayList onlinePlaylistList)
		{
			OnlinePlayList playlist = null;
			int listCount = m_onlinePlayList.Count;
			for (int i = 0; i < listCount; ++i)
			{
				playlist = (OnlinePlayList)m_onlinePlayList[i];
				onlinePlaylistList.Add(playlist);
			}

			m_onlinePlayList.Clear();
			m_onlinePlayList = null;
		}

		public override ArrayList GetVECData()
		{
			return m_mediaList;
		}

		/// <summary>
		/// ReleaseResources runs only on explicit disposal; base.Dispose(true) sits in finally so
		/// the base class is disposed even if releasing throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
