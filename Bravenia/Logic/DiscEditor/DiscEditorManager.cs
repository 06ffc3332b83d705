/*
 * Manages the disc-authoring editor: it keeps the disc model and the authoring-server proxies,
 * reads the server's template and transition catalogues, and writes the user's choices back into
 * the model. The usual order is to set the model and server proxy, then call
 * LoadTemplateForDiscTypeSelect to get the template proxy and the mask of usable formats. Next
 * come Initialize and SetDiscFormat, which also sets the catalogue disc type, and then the
 * Initlialize…Collection methods that fill the collections the user interface binds to. Per-format
 * default categories and template indexes are kept in fields, so switching format can restore the
 * last choice. Every server failure is recorded through SetErrorCode for GetLastError, and the
 * class registers with the power manager so that a shutdown can stop a running program.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Bravenia.Model;
using Bravenia.Utility;

using ASProxy;
using vmp;
using LGuid = ASProxy.LGuid;

namespace Bravenia.Logic.DiscEditor
{
	public partial class DiscEditorManager : IDiscEditorManager, IPowerObserverCLI, IDisposable
	{

		// Public
		public IChangeUICallback m_ChangeUICallback;
		
		// Private
		private IDiscModel m_discModel;
		/// <summary>
		/// Source of the template and slideshow proxies; LoadTemplateProxyInterface and
		/// LoadSlideShowProxyInterface return false while it is null.
		/// </summary>
		private IAuthoringServerProxy m_pAuthoringServerProxy;
		private ITemplateProxy m_pTemplateProxy;
		private ISlideShowProxy m_pSlideShowProxy;
		/// <summary>
		/// Created afresh by InitlializeTemplateCollection; SetCategoryCollection hands it the
		/// category list that is shown.
		/// </summary>
		private CategoryCollection m_pCategoryCollection;
		private TemplateCollection m_pTemplateCollection;

		/// <summary>
		/// For a DVD this holds only the 4:3 categories; for the other formats it holds every
		/// category of the catalogue.
		/// </summary>
		private ObservableCollection<CategoryInfo> m_pCategoryList; // list of category information
		/// <summary>
		/// Filled only when m_asDiscType is 0, with the categories the server reports as wide.
		/// </summary>
		private ObservableCollection<CategoryInfo> m_pDVDWideCategoryList;//list of category information for wide
		private ObservableCollection<TemplateInfo> m_pTemplateList; // list of Templates
		private UInt32 m_currentCategoryIndex; // current category index
		private UInt32 m_currentTemplateIndex; // current template index


		// Next are for AS
		private ObservableCollection<LGuid> m_pCategoryID; // list of category's id
		/// <summary>
		/// Catalogue selector passed to every template-proxy call: 0 for DVD video, 1 for HIGH_MAT
		/// and 2 for BD_RE, as SetASDiscType maps them.
		/// </summary>
		private UInt32 m_asDiscType; // disc type of avs;

		/// <summary>
		/// Created by InitlizeSlideShowCollection; LoadSlideShowCollections copies the model's
		/// slideshow settings and the transition list into it.
		/// </summary>
		private SlideShowCollection m_pSlideShowCollection;
		private ObservableCollection<SlideShowData> m_pTransitionList; // list of transition
		/// <summary>
		/// Reset to 0 by LoadDefaultSlideShowInfomation and read by LoadFirstTransition, so
		/// Initialize must reset it before loading the first transition.
		/// </summary>
		private UInt32 m_currentTransitionIndex; // current transition index
		private PowerManager m_powerManager;

		/// <summary>
		/// Bit mask from GetUsableThemes: LoadDefaultTemplateOfAllFormat loads the DVD default for
		/// values 1, 3, 5 and 7, the HIGH_MAT default for 2, 3, 6 and 7, and the BD_RE default for
		/// 4, 5, 6 and 7. A value of 0 loads none.
		/// </summary>
		private UInt32 m_usableTemplates;


		/// <summary>
		/// Name given to the power manager through GetModelName.
		/// </summary>
		private const String m_powerManagerType = "DiscEditor";



		/// <summary>
		/// Padding character that AutoAdjust prepends.
		/// </summary>
		const String STR_0 = "0";
		/// <summary>
		/// Receives the stop request that ShutDownOn forwards; it stays null until
		/// SetCallBackImplInterface gets a non-null value.
		/// </summary>
		IDiscEditorCallBackImpl m_pDiscEditorImpl; // helper

		/// <summary>
		/// ShutDownOn forwards a stop only while this differs from UIType.TYPE_UNKNOWN.
		/// </summary>
		Enum m_pUIType;

		// 切り替え専用のスレッドオブジェクト
		System.Threading.Thread m_pictureThreadObject;

		// 縮小プロセスの終了判定用のスレッド同期用オブジェクト
		System.Threading.ManualResetEvent m_manualevent;


		#region CATEGORY_ID_SECTION
		// テンプレートのカテゴリーIDを保持
		private UInt32 BDJ_CategoryID;
		/// <summary>
		/// Template index of the BD_RE default or last choice, which LoadDefaultTemplateInformation
		/// copies into m_currentTemplateIndex.
		/// </summary>
		private UInt32 BDJ_TemplateID;
		private UInt32 HDMV_CategoryID;
		private UInt32 HDMV_TemplateID;
		private UInt32 DVD_CategoryID;
		private UInt32 DVD_TemplateID;

		/// <summary>
		/// Category IDs per format. They are filled by LoadDefaultTemplateOfAllFormat or by the
		/// LGuid overload of SaveUserSettingOfTemplate and stay null for a format that is not in
		/// m_usableTemplates.
		/// </summary>
		private LGuid m_DVDCurrentLGuid;
		private LGuid m_BDJCurrentLGuid;
		private LGuid m_BDMVCurrentLGuid;
		/// <summary>
		/// Category whose templates LoadTemplateCollections lists. Null means the first category of
		/// the shown list is used.
		/// </summary>
		private LGuid m_currentCategoryLGuid;

		/// <summary>
		/// Categories of the current catalogue, keyed by the upper-case ID string from
		/// ConvertGuidToString. An ID that repeats keeps the last category read.
		/// </summary>
		private Dictionary<string, CategoryInfo> m_dCategory;
		/// <summary>
		/// Chooses between the wide and the 4:3 DVD category lists in GetDVDCategoryList; UNKNOWN
		/// counts as wide.
		/// </summary>
		private DVDCATEGORYType m_DVDCategoryAspect;
		#endregion


		/// <summary>
		/// Appended to the application base directory, so the settings file is read from the
		/// program folder.
		/// </summary>
		private const string SYSTEM_SETTING_XML_PATH = @"\vmpRegionConf.xml";
		// The flag bits of LoadSystemSettingForDetailSetting: video system, first day, date format
		private const UInt16 SYSTEM_SETTING_ALL = 7;

		/// <summary>
		/// Last error pair returned by GetLastError. Every failure in this class sets the source to
		/// 1001 and the type to the server result, and a later success does not reset it.
		/// </summary>
		private Int32 m_errSource;
		private Int32 m_errType;
		

		// Construction
		public DiscEditorManager()
		{
			// All references start null and all indexes start at 0; the proxies and collections
			// come only from the setter and Load/Initialize methods.
			m_discModel = null;
			m_pAuthoringServerProxy = null;
			m_pTemplateProxy = null;
			m_pSlideShowProxy = null;
			m_pCategoryCollection = null;
			m_pTemplateCollection = null;
			m_pCategoryList = null;
			m_pDVDWideCategoryList = null;
			m_pTemplateList = null;
			m_currentCategoryIndex = 0;//default;
			m_currentTemplateIndex = 0;//default;

			// Next are for AS
			m_pCategoryID = null;
			m_asDiscType = 0;	// default;


			m_pSlideShowCollection = null;
			m_pTransitionList = null;
			m_currentTransitionIndex = 0;

			m_usableTemplates = 0;

			m_pDiscEditorImpl = null;
			// With the UI type unknown, ShutDownOn ignores shutdowns until SetUItype is called.
			m_pUIType = UIType.TYPE_UNKNOWN;



			BDJ_CategoryID = 0;
			BDJ_TemplateID = 0;
			HDMV_CategoryID = 0;
			HDMV_TemplateID = 0;
			DVD_CategoryID = 0;
			DVD_TemplateID = 0;
			m_DVDCurrentLGuid = null;
			m_BDJCurrentLGuid = null;
			m_BDMVCurrentLGuid = null;
			m_currentCategoryLGuid = null;

			m_dCategory = null;
			// UNKNOWN makes GetDVDCategoryList show the wide list until SetDVDCateGoryAspect
			// chooses otherwise.
			m_DVDCategoryAspect = DVDCATEGORYType.DVD_CATEGORY_UNKNOWN;

			m_errSource = 0;
			m_errType = 0;

			m_powerManager = null;
			// The power manager is obtained once here. SetCallBackImplInterface later registers
			// this instance with it, and Dispose unregisters it.
			m_powerManager = PowerManager.GetPowermanager();

			// 縮小プロセスの終了判定用のスレッド同期用オブジェクト
			m_manualevent = new System.Threading.ManualResetEvent(false);

		}


		// Destruction

		private void ReleaseResources()
		{
			// サービスから取り消し
			m_powerManager.Detach(this);
			// After this the event returned by GetManualResetEvent is closed and can no longer be
			// waited on.
			m_manualevent.Close();
		}


		// Interface
		public virtual void SetChangeUICallback(IChangeUICallback callback)
		{
			// Stored without a null check; BeginLoadPicture and the picture thread call into it.
			m_ChangeUICallback = callback;
		}

		/// <summary>
		/// m_pictureThreadObject is created only in LoadTemplateCollections, so the template
		/// collection must be loaded first. The thread is handed over unstarted.
		/// </summary>
		public virtual void BeginLoadPicture()
		{
			// スレッドオブジェクトが引数です
			m_ChangeUICallback.BeginLoad(m_pictureThreadObject);
		}

		/// <summary>
		/// A null model is refused, and any model set earlier is kept.
		/// </summary>
		public virtual Boolean SetDiscModel(IDiscModel discModel)
		{
			Boolean lRetVal;

			if (null != discModel)
			{
				m_discModel = discModel;
				lRetVal = true;
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		public virtual Boolean SetAuthoringServerInterface(IAuthoringServerProxy pAuthoringServerProxy)
		{
			Boolean lRetVal;

			if (null != pAuthoringServerProxy)
			{
				m_pAuthoringServerProxy = pAuthoringServerProxy;
				lRetVal = true;
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Registration with the power manager happens on every call, before the null check and
		/// independently of it.
		/// </summary>
		public virtual Boolean SetCallBackImplInterface(IDiscEditorCallBackImpl pImpl)
		{

			// Powerサービスに登録
			m_powerManager.Attcach(this);

			Boolean lRetVal;

			if (null != pImpl)
			{
				m_pDiscEditorImpl = pImpl;
				lRetVal = true;
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Accepts any enum value. Only the comparison with UIType.TYPE_UNKNOWN in ShutDownOn
		/// depends on it.
		/// </summary>
		public virtual Boolean SetUItype(Enum type)
		{

			m_pUIType = type;
			return true;
		}

		/// <summary>
		/// For the disc-type choice, before a project exists: the catalogue and which disc types
		/// have templates.
		/// </summary>
		public virtual void LoadTemplateForDiscTypeSelect()
		{
			// The usable-format mask is asked for only after the template proxy is obtained; if
			// that fails, m_usableTemplates keeps its previous value.
			if (this.LoadTemplateProxyInterface())
			{
				this.LoadUsableTemplates();
			}
		}

		/// <summary>
		/// Starts the editor on its model: the regional defaults of the detail settings, the
		/// default template of every format and the first transition of the slideshow.
		/// </summary>
		public virtual void Initialize()
		{
			// The slideshow proxy is fetched first because LoadFirstTransition calls it. The
			// default templates depend on m_pTemplateProxy and m_usableTemplates from
			// LoadTemplateForDiscTypeSelect. LoadDefaultSlideShowInfomation resets the transition
			// index to 0 before LoadFirstTransition reads it.
			this.LoadSlideShowProxyInterface();
			this.LoadSystemSettingForDetailSetting(SYSTEM_SETTING_ALL);
			this.LoadDefaultTemplateOfAllFormat();
			this.LoadDefaultSlideShowInfomation();
			this.LoadFirstTransition();
		}

		/// <summary>
		/// Fetches the template interface again on each call, replacing the stored one, even with
		/// null.
		/// </summary>
		public Boolean LoadTemplateProxyInterface()
		{
			Boolean lRetVal;

			if (null != m_pAuthoringServerProxy)
			{
				m_pTemplateProxy = m_pAuthoringServerProxy.GetTemplateInterface();

				if (null == m_pTemplateProxy)
				{
					lRetVal = false;
				}
				else
				{
					lRetVal = true;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// The slideshow interface comes through the disc-image interface; the result of
		/// GetDiscImageProxyInterface is used without a check.
		/// </summary>
		public Boolean LoadSlideShowProxyInterface()
		{
			Boolean lRetVal;

			if (null != m_pAuthoringServerProxy)
			{
				m_pSlideShowProxy = m_pAuthoringServerProxy.GetDiscImageProxyInterface().GetSlideShowInterface();

				if (null == m_pSlideShowProxy)
				{
					lRetVal = false;
				}
				else
				{

					lRetVal = true;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// 各format上テンプレートの初期化
		/// </summary>
		/// <returns></returns>
		public Boolean LoadDefaultTemplateOfAllFormat()
		{
			// Returns false at the first format whose lookup fails, which leaves the later formats
			// unloaded. With no usable format bit set, it returns true and changes nothing.
			Boolean lRetVal;
			LGuid pCategoryLGuid = null; 
			String pCategoryID = null;
			String pTempID = null;

			LGuid pBDJCategoryLGuid = null;
			LGuid pBDMVCategoryLGuid = null;

			if (null == m_discModel)
			{
				lRetVal = false;
				return lRetVal;
			}

			pCategoryID = String.Empty;
			pTempID = String.Empty;
			pCategoryLGuid = new LGuid();
			if (null == pCategoryLGuid)
			{
				lRetVal = false;
				return lRetVal;
			}

			pBDJCategoryLGuid = new LGuid();
			if (null == pBDJCategoryLGuid)
			{
				lRetVal = false;
				return lRetVal;

			}

			pBDMVCategoryLGuid = new LGuid();
			if (null == pBDMVCategoryLGuid)
			{
				lRetVal = false;
				return lRetVal;

			}

			// Shared by the three lookups; JudgeTemplateIndexThroughGuid resets it to 0 before
			// writing each format's result.
			UInt32 templateIndex = 0;

			// DVDのデフォルトテンプレートを設定
			if (m_usableTemplates == 1 ||
				m_usableTemplates == 3 ||
				m_usableTemplates == 5 ||
				m_usableTemplates == 7
				)
			{
				// The model writes the format's default category and template ID strings into the
				// two refs, which the next lookup matches against the catalogue.
				m_discModel.LoadDefaultDiscTemplateInfo(DISC_FORMAT.DISC_FORMAT_DVD_VIDEO, ref pCategoryID, ref pTempID);

				if (true == JudgeTemplateIndexThroughGuid(0, pCategoryID, pTempID, pCategoryLGuid, ref templateIndex))
				{
					m_DVDCurrentLGuid = pCategoryLGuid;
					DVD_TemplateID = templateIndex;
				}
				else
				{
					lRetVal = false;
					return lRetVal;
				}

			}

			// BDMVのデフォルトテンプレートを設定
			if (m_usableTemplates == 2 ||
				m_usableTemplates == 3 ||
				m_usableTemplates == 6 ||
				m_usableTemplates == 7)
			{
				// HIGH_MAT uses catalogue disc type 1, and its results go to the BDMV category and
				// HDMV template fields.
				m_discModel.LoadDefaultDiscTemplateInfo(DISC_FORMAT.DISC_FORMAT_HIGH_MAT, ref pCategoryID, ref pTempID);

				if (true == JudgeTemplateIndexThroughGuid(1, pCategoryID, pTempID, pBDMVCategoryLGuid, ref templateIndex))
				{
					m_BDMVCurrentLGuid = pBDMVCategoryLGuid;
					HDMV_TemplateID = templateIndex;
				}
				else
				{
					lRetVal = false;
					return lRetVal;
				}
			}

			// BDJのデフォルトテンプレートを設定

			if (m_usableTemplates == 4 ||
				m_usableTemplates == 5 ||
				m_usableTemplates == 6 ||
				m_usableTemplates == 7)
			{
				// BD_RE uses catalogue disc type 2, and its results go to the BDJ fields.
				m_discModel.LoadDefaultDiscTemplateInfo(DISC_FORMAT.DISC_FORMAT_BD_RE, ref pCategoryID, ref pTempID);

				if (true == JudgeTemplateIndexThroughGuid(2, pCategoryID, pTempID, pBDJCategoryLGuid, ref templateIndex))
				{
					m_BDJCurrentLGuid = pBDJCategoryLGuid;
					BDJ_TemplateID = templateIndex;
				}
				else
				{
					lRetVal = false;
					return lRetVal;

				}
			}
			lRetVal = true;

			return lRetVal;

		}

		/// <summary>
		/// Finds a format's category and template in the catalogue by their ID strings (as
		/// ConvertGuidToString writes them, in any case): categoryGuid gets the category's ID and
		/// templateIndex the template's place in it. An empty or unknown ID gives the first
		/// category or template. False on a proxy failure or an empty catalogue.
		/// </summary>
		private Boolean JudgeTemplateIndexThroughGuid(UInt32 asDiscType, String categoryID, String templateID, LGuid categoryGuid, ref UInt32 templateIndex)
		{
			// Worked case: with three categories and categoryID equal to the second one's ID
			// string, index 0 is kept first, index 1 replaces it and ends the loop, so
			// categoryGuid gets the second category's ID.
			AuthoringServerResult retError;
			UInt32 numberOfCategory = 0;
			UInt32 numberOfTemplate = 0;
			ASProxyCategoryInfo categoryInfo = null;

			if (null == m_pTemplateProxy)
			{
				return false;
			}
			retError = m_pTemplateProxy.GetNumberOfCategories(ref numberOfCategory, asDiscType);
			if (retError != AuthoringServerResult.OK)
			{
				SetErrorCode(1001, (int)retError);
				return false;
			}
			if (0 == numberOfCategory)
			{
				return false;
			}

			// The disc type comes in as an argument rather than from m_asDiscType, so all three
			// formats can be looked up whatever the current format is.
			for (UInt32 categoryIndex = 0; categoryIndex < numberOfCategory; ++categoryIndex)
			{
				ASProxyCategoryInfo info = new ASProxyCategoryInfo();
				retError = m_pTemplateProxy.GetCategoryInfo(categoryIndex, info, asDiscType);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					return false;
				}
				// Index 0 is always kept as the fallback, so a missing or unknown category ID
				// still leaves a category to assign.
				if (0 == categoryIndex || String.Equals(categoryID, ConvertGuidToString(info.GetCategoryID()), StringComparison.OrdinalIgnoreCase))
				{
					categoryInfo = info;
				}
				// The match test is repeated after the assignment so that the matched category,
				// not a later one, stays in categoryInfo.
				if (String.Equals(categoryID, ConvertGuidToString(info.GetCategoryID()), StringComparison.OrdinalIgnoreCase))
				{
					break;
				}
			}
			// The caller's LGuid object is filled in place, which is how the category ID reaches
			// the caller.
			categoryGuid.Assign(categoryInfo.GetCategoryID());

			// An unmatched template ID leaves index 0, the first template of the category.
			templateIndex = 0;
			retError = m_pTemplateProxy.GetNumberOfTemplate(categoryGuid, ref numberOfTemplate, asDiscType);
			if (retError != AuthoringServerResult.OK)
			{
				SetErrorCode(1001, (int)retError);
				return false;
			}
			for (UInt32 index = 0; index < numberOfTemplate; ++index)
			{
				ASProxyTemplateInfo templateInfo = new ASProxyTemplateInfo();
				retError = m_pTemplateProxy.GetTemplateInfo(categoryGuid, index, templateInfo, asDiscType);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					return false;
				}
				if (String.Equals(templateID, ConvertGuidToString(templateInfo.GetTemplateID()), StringComparison.OrdinalIgnoreCase))
				{
					templateIndex = index;
					break;
				}
			}
			// True even when the category has no templates, in which case templateIndex is 0.
			return true;
		}

		/// <summary>
		/// Copies the transition at m_currentTransitionIndex into the model's slideshow: its name,
		/// plugin ID, file path and transition ID. Any server failure is recorded through
		/// SetErrorCode.
		/// </summary>
		public Boolean LoadFirstTransition()
		{
			ASProxyTransitionInfo pTransitionInfo = null;
			Boolean lRetVal;
			AuthoringServerResult retError = AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER;
			LGuid pLGuidForPlugID = null;
			LGuid pLGuidForTransitionID = null;

			pTransitionInfo = new ASProxyTransitionInfo();
			if (null == pTransitionInfo)
			{
				lRetVal = false;
			}
			else
			{
				// Needs m_pSlideShowProxy from LoadSlideShowProxyInterface; it is called without a
				// null check.
				retError = m_pSlideShowProxy.GetTransitionInfo(m_currentTransitionIndex, pTransitionInfo);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					lRetVal = false;
				}
				else
				{
					// The name is written before the IDs, so a later step that returns false
					// leaves a partly updated slideshow.
					m_discModel.GetSlideShow().SetName(pTransitionInfo.GetName());

					pLGuidForPlugID = new LGuid();
					if (null == pLGuidForPlugID)
					{
						lRetVal = false;
					}
					else
					{
						// The LGuid created just above is replaced by the one the transition info
						// returns.
						pLGuidForPlugID = pTransitionInfo.GetPluginID();


						// IDs are stored in the model as ConvertGuidToString text, the same form
						// the lookups compare against.
						m_discModel.GetSlideShow().SetPluginID(ConvertGuidToString(pLGuidForPlugID));
						//FirstTransitionInfoから取得したpluginIDによって、
						//参照するオーサリングパスを切り替える、短期的対応
						m_discModel.PlugGuid = ConvertGuidToString(pLGuidForPlugID).ToUpper();
						m_discModel.GetSlideShow().SetTransitionFilePath(pTransitionInfo.GetTransitionFilePath());
						pLGuidForTransitionID = new LGuid();
						if (null == pLGuidForTransitionID)
						{
							lRetVal = false;
						}
						else
						{
							pLGuidForTransitionID = pTransitionInfo.GetTransitionID();
							// LoadSlideShowCollections later finds the current transition by
							// comparing this string with each transition's ID.
							m_discModel.GetSlideShow().SetTransitionID(ConvertGuidToString(pLGuidForTransitionID));


							lRetVal = true;
						}
					}
				}
			}

			return lRetVal;


		}
		/// <summary>
		/// Needs a model; without one this throws instead of returning null.
		/// </summary>
		public virtual DiscFormatSelect GetDiscFormat()
		{
			if (null == m_discModel)
			{
				throw new NotImplementedException();
			}

			return m_discModel.GetDiscFormat();
		}


		/// <summary>
		/// For any format other than BD_RE it first sets the disc state and trims both audio lists
		/// to 32 entries, then asks the model to change format. Only if the model accepts does it
		/// update the catalogue disc type and reload the default detail settings.
		/// </summary>
		public virtual Boolean SetDiscFormat(DiscFormatSelect discFormat)
		{
			Boolean lRetVal;

			if (null == m_discModel)
			{
				lRetVal = false;
			}
			else
			{
				// Formats other than BD_RE keep at most 32 audio entries in the model's slideshow.
				if (DISC_FORMAT.DISC_FORMAT_BD_RE != discFormat.GetDiscFormat())
				{
					// 情報削除

					m_discModel.SetDiscState(DISC_STATE.DISC_SET_INFO);

					{
						// Remove audio data over 32

						if (m_discModel.GetSlideShow().GetAudioFile().Count > 32)
						{
							// Removing at index 32 repeatedly trims from the end. With 35 entries,
							// the entries first at 32, 33 and 34 are removed in three passes.
							while (m_discModel.GetSlideShow().GetAudioFile().Count > 32)
							{
								// Entries that implement IDisposable are disposed before they
								// leave the list.
								MusicInfo discpav = (MusicInfo)(m_discModel.GetSlideShow().GetAudioFile()[32]);

								IDisposable objDispose = discpav as IDisposable;

								if (objDispose != null)
								{
									objDispose.Dispose();
								}
								m_discModel.GetSlideShow().GetAudioFile().RemoveAt(32);


							}

							// The property list is trimmed only inside the check on the audio-file
							// list, so it is trimmed only when that list had more than 32 entries.
							while (m_discModel.GetSlideShow().GetAudioFileAndProperty().Count > 32)
							{
								MediaFileProperty discpap = (MediaFileProperty)(m_discModel.GetSlideShow().GetAudioFileAndProperty()[32]);
								IDisposable objDispose = discpap as IDisposable;

								if (objDispose != null)
								{
									objDispose.Dispose();
								}

								m_discModel.GetSlideShow().GetAudioFileAndProperty().RemoveAt(32);


							}


						}
					}
				}

				// The trimming above stays in place even if the model refuses the new format.
				if (m_discModel.SetDiscFormat(discFormat))
				{
					// The catalogue disc type must follow the format, because LoadCategoryID and
					// LoadTemplateCollections read m_asDiscType.
					SetASDiscType(discFormat);
					m_discModel.LoadDefaultDetailSettingInfo();
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			return lRetVal;
		}


		/// <summary>
		/// Restores the current category and template index from the per-format fields of the
		/// model's format. For any other format the current values stay as they were.
		/// </summary>
		public Boolean LoadDefaultTemplateInformation()
		{

			DiscFormatSelect pDiscFormatSelect = null;


			// Assumes a model is set; there is no null check.
			pDiscFormatSelect = m_discModel.GetDiscFormat();

			if (DISC_FORMAT.DISC_FORMAT_DVD_VIDEO == pDiscFormatSelect.GetDiscFormat())
			{

				m_currentCategoryLGuid = m_DVDCurrentLGuid;
				m_currentTemplateIndex = DVD_TemplateID;

			}

			if (DISC_FORMAT.DISC_FORMAT_HIGH_MAT == pDiscFormatSelect.GetDiscFormat())
			{
				m_currentCategoryLGuid = m_BDMVCurrentLGuid;
				m_currentTemplateIndex = HDMV_TemplateID;

			}

			if (DISC_FORMAT.DISC_FORMAT_BD_RE == pDiscFormatSelect.GetDiscFormat())
			{

				m_currentCategoryLGuid = m_BDJCurrentLGuid;
				m_currentTemplateIndex = BDJ_TemplateID;

			}
			// True in every case, including a format that matches none of the three branches.
			return true;

		}

		/// <summary>
		/// Finds which catalogue category holds the model's current template ID and writes that
		/// category's ID into the model's template. Returns false with no categories, with no match
		/// or on any server error.
		/// </summary>
		public virtual Boolean LoadCategoryID()
		{
			AuthoringServerResult retError;
			Boolean lRetVal;
			ASProxyCategoryInfo tempCategoryInfo;
			UInt32 templateNumber;
			UInt32 templateIndex;
			ASProxyTemplateInfo tempTemplateInfo;
			UInt32 currentCategoryIndex;
			UInt32 numberOfCategory;
			String currentTemplateID;


			tempCategoryInfo = null;
			tempTemplateInfo = null;


			retError = AuthoringServerResult.ERROR_INIT_AUTHORING_SERVER;

			if (null == m_discModel)
			{
				lRetVal = false;
			}
			else
			{
				// (1)指定テンプレートのIDを取得
				currentTemplateID = m_discModel.GetDiscTemplate().GetTemplateID();
				// (2) カテゴリー数を取得
				numberOfCategory = 0;
				// Needs m_pTemplateProxy from LoadTemplateProxyInterface and the m_asDiscType set
				// by SetDiscFormat for the current format.
				retError = m_pTemplateProxy.GetNumberOfCategories(ref numberOfCategory, m_asDiscType);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					lRetVal = false;
				}
				else
				{
					if (numberOfCategory > 0)
					{

						// (3) カテゴリー情報取得
						for (currentCategoryIndex = 0; currentCategoryIndex < numberOfCategory; ++currentCategoryIndex)
						{
							tempCategoryInfo = new ASProxyCategoryInfo();
							if (null == tempCategoryInfo)
							{
								lRetVal = false;
								return lRetVal;
							}


							retError = m_pTemplateProxy.GetCategoryInfo(currentCategoryIndex, tempCategoryInfo, m_asDiscType);
							if (retError != AuthoringServerResult.OK)
							{
								SetErrorCode(1001, (int)retError);
								lRetVal = false;
								return lRetVal;
							}

							templateNumber = 0;

							// (4) テンプレート数を取得
							retError = m_pTemplateProxy.GetNumberOfTemplate(tempCategoryInfo.GetCategoryID(), ref templateNumber, m_asDiscType);
							if (retError != AuthoringServerResult.OK)
							{
								SetErrorCode(1001, (int)retError);
								lRetVal = false;
								return lRetVal;
							}

							// A category with no templates is skipped and the search goes on to
							// the next one.
							if (templateNumber > 0)
							{
								for (templateIndex = 0; templateIndex < templateNumber; ++templateIndex)
								{
									tempTemplateInfo = new ASProxyTemplateInfo();
									if (null == tempTemplateInfo)
									{
										lRetVal = false;
										return lRetVal;
									}

									// (5) テンプレート情報取得
									retError = m_pTemplateProxy.GetTemplateInfo(
									tempCategoryInfo.GetCategoryID(),
									templateIndex,
									tempTemplateInfo,
									m_asDiscType);
									if (retError != AuthoringServerResult.OK)
									{
										SetErrorCode(1001, (int)retError);
										lRetVal = false;
										return lRetVal;
									}

									// Both sides are upper-cased, so the match ignores letter
									// case. The first category that holds the template wins.
									if ((currentTemplateID.ToUpper() == ConvertGuidToString(tempTemplateInfo.GetTemplateID()).ToUpper()))
									{

										// The model gets the category ID in the same string form
										// as the template IDs.
										m_discModel.GetDiscTemplate().SetCategoryID(ConvertGuidToString(tempCategoryInfo.GetCategoryID())); 

										lRetVal = true;
										return lRetVal;
									}

								}
							}


						}
					}

					// Reached when no template matched, including when there are no categories.
					lRetVal = false;
				}

			}

			return lRetVal;
		}

		/// <summary>
		/// Each call creates new collections and lists, so any reference to the old ones no longer
		/// sees updates. LoadTemplateCollections runs last because it clears and fills these lists.
		/// </summary>
		public virtual Boolean InitlializeTemplateCollection()
		{
			m_pCategoryCollection = new CategoryCollection();
			Boolean lRetVal;
			if (null == m_pCategoryCollection)
			{
				lRetVal = false;
			}
			else
			{
				m_pTemplateCollection = new TemplateCollection();
				if (null == m_pTemplateCollection)
				{
					lRetVal = false;
				}
				else
				{
					m_pCategoryList = new ObservableCollection<CategoryInfo>();
					if (null == m_pCategoryList)
					{
						lRetVal = false;
					}
					else
					{
						m_pTemplateList = new ObservableCollection<TemplateInfo>();
						if (null == m_pTemplateList)
						{
							lRetVal = false;
						}
						else
						{
							m_pCategoryID = new ObservableCollection<LGuid>();
							if (null == m_pCategoryID)
							{
								lRetVal = false;

							}
							else
							{
								m_dCategory = new Dictionary<string, CategoryInfo>();

								if (null == m_dCategory)
								{
									lRetVal = false;
								}
								else
								{
									// DVDのワイドタイプも予め取得し、視聴デバイスのアスペクト比に合わせられるようにする。
									m_pDVDWideCategoryList = new ObservableCollection<CategoryInfo>();

									if (null == m_pDVDWideCategoryList)
									{
										lRetVal = false;

									}
									else
									{
										// Its false result also covers server errors, whose codes
										// are kept through SetErrorCode.
										if (!this.LoadTemplateCollections())
										{

											lRetVal = false;
										}
										else
										{

											lRetVal = true;
										}
									}

								}
							}
						}
					}
				}
			}

			return lRetVal;
		}

		/// <summary>
		/// Fills the category lists from the catalogue of the current disc type (a DVD's 16:9
		/// categories go to the wide list) and the template list with the templates of the
		/// format's default category and template (the first category shown when none is set),
		/// hands them to the collections,
		/// and prepares the thread that loads the template pictures.
		/// </summary>
		private Boolean LoadTemplateCollections()
		{
			// Assumes InitlializeTemplateCollection has created the lists and collections it
			// clears and fills.
			AuthoringServerResult retError;
			UInt32 numberOfCategory = 0;
			UInt32 numberOfTemplate = 0;

			// Returns before touching any list when the proxy or model is missing.
			if (null == m_pTemplateProxy || null == m_discModel)
			{
				return false;
			}
			// A count of 0 leaves every list empty; the template step then runs only if a category
			// ID is already current.
			retError = m_pTemplateProxy.GetNumberOfCategories(ref numberOfCategory, m_asDiscType);
			if (retError != AuthoringServerResult.OK)
			{
				SetErrorCode(1001, (int)retError);
				return false;
			}

			// The lists are cleared before refilling, so the items of an earlier disc type do not
			// stay behind.
			m_pCategoryList.Clear();
			m_pDVDWideCategoryList.Clear();
			m_pCategoryID.Clear();
			m_dCategory.Clear();
			// CategoryIndex is the catalogue position, which counts the wide and the 4:3
			// categories together.
			for (UInt32 index = 0; index < numberOfCategory; ++index)
			{
				ASProxyCategoryInfo info = new ASProxyCategoryInfo();
				retError = m_pTemplateProxy.GetCategoryInfo(index, info, m_asDiscType);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					return false;
				}
				CategoryInfo category = new CategoryInfo();
				category.CategoryIndex = index;
				category.CategoryName = info.GetName();
				category.CategoryGuid = info.GetCategoryID();
				category.CategoryDiscType = m_discModel.GetDiscFormat().GetDiscFormat();
				// Only a DVD category gets an aspect type, taken from the server's wide flag.
				if (0 == m_asDiscType)
				{
					category.DVDCategoryType = info.IsWide() ? DVDCATEGORYType.DVD_CATEGORY_16_9 : DVDCATEGORYType.DVD_CATEGORY_4_3;
				}
				// On a DVD, wide categories go only to the wide list and the rest to the normal
				// list; other formats put every category in the normal list.
				if (0 == m_asDiscType && info.IsWide())
				{
					m_pDVDWideCategoryList.Add(category);
				}
				else
				{
					m_pCategoryList.Add(category);
				}
				// Gets every category's ID in catalogue order, wide ones included.
				m_pCategoryID.Add(info.GetCategoryID());
				// The key is ConvertGuidToString's upper-case text, so a lookup must use the same
				// form.
				m_dCategory[ConvertGuidToString(info.GetCategoryID())] = category;
			}

			// The template list is rebuilt from empty for the category chosen below.
			m_pTemplateList.Clear();
			// Sets m_currentCategoryLGuid and m_currentTemplateIndex from the current format's
			// saved default.
			this.LoadDefaultTemplateInformation();
			LGuid categoryGuid = m_currentCategoryLGuid;
			// No saved category for this format, as when its bit in m_usableTemplates was clear.
			if (null == categoryGuid)
			{
				// The first category of the list that is shown.
				ObservableCollection<CategoryInfo> shownList = (0 == m_asDiscType) ? this.GetDVDCategoryList() : m_pCategoryList;
				// An empty shown list leaves categoryGuid null, and then no templates are listed.
				if (shownList.Count > 0)
				{
					categoryGuid = shownList[0].CategoryGuid;
				}
			}
			// Templates come from this one category only, in catalogue order, each keeping its
			// catalogue index.
			if (null != categoryGuid)
			{
				retError = m_pTemplateProxy.GetNumberOfTemplate(categoryGuid, ref numberOfTemplate, m_asDiscType);
				if (retError != AuthoringServerResult.OK)
				{
					SetErrorCode(1001, (int)retError);
					return false;
				}
				for (UInt32 index = 0; index < numberOfTemplate; ++index)
				{
					ASProxyTemplateInfo info = new ASProxyTemplateInfo();
					retError = m_pTemplateProxy.GetTemplateInfo(categoryGuid, index, info, m_asDiscType);
					if (retError != AuthoringServerResult.OK)
					{
						SetErrorCode(1001, (int)retError);
						return false;
					}
					TemplateInfo template = new TemplateInfo();
					template.TemplateIndex = index;
					template.TemplateName = info.GetName();
					template.ThumbnailPath = info.GetThumbnailPath();
					template.Audiofile = info.GetAudioFile();
					template.CanChangeAble = info.GetCanChange();
					template.IsWideMenu = info.GetWideMenu();
					template.TemplateGuid = info.GetTemplateID();
					template.TemplateDiscType = m_discModel.GetDiscFormat().GetDiscFormat();
					m_pTemplateList.Add(template);
				}
				// The current category is given to the collection only when one was found.
				m_pCategoryCollection.SetCurrentCategoryLGuid(categoryGuid);
			}

			// For a DVD the category collection gets the list that matches the stored aspect;
			// other formats get the single list.
			if (0 == m_asDiscType)
			{
				this.SetDVDCateGoryAspect(m_DVDCategoryAspect);
			}
			else
			{
				this.SetCategoryCollection(m_pCategoryList);
			}
			// The stored template index is set after the list is handed over, but it is not
			// checked against the list's length.
			this.SetTemplateCollection(m_pTemplateList);
			m_pTemplateCollection.SetCurrentTemplateIndex(m_currentTemplateIndex);

			// The pictures are shrunk on a thread of their own, which BeginLoadPicture hands to
			// the user interface; m_manualevent is set when it has ended.
			m_manualevent.Reset();
			// The thread gets the template list, the user-interface callback, the disc type and
			// the event, and is started only by whoever receives it from BeginLoadPicture.
			m_pictureThreadObject = new System.Threading.Thread(new OpenPictrueThread(m_pTemplateList, m_ChangeUICallback, m_asDiscType, m_manualevent).Run);
			return true;
		}

		/// <summary>
		/// Null until InitlializeTemplateCollection has run.
		/// </summary>
		public virtual CategoryCollection GetCategoryCollection()
		{
			return m_pCategoryCollection;
		}

		/// <summary>
		/// Hands the list to the collection's AddItem; a null list throws NotImplementedException.
		/// </summary>
		public void SetCategoryCollection(ObservableCollection<CategoryInfo> cateList)
		{
			if (null != cateList)
			{
				m_pCategoryCollection.AddItem(cateList);
			}
			else{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Null until InitlializeTemplateCollection has run.
		/// </summary>
		public virtual TemplateCollection GetTemplateCollection()
		{
			return m_pTemplateCollection;
		}

		/// <summary>
		/// Throws NotImplementedException when no template collection exists yet; the list itself
		/// is not null-checked.
		/// </summary>
		public void SetTemplateCollection(ObservableCollection<TemplateInfo> tempList)
		{
			if (null != m_pTemplateCollection)
			{
				m_pTemplateCollection.AddItem(tempList);
			}
			else{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Stores the index even when the collection is missing, then returns false in that case.
		/// The index is not checked against the template list.
		/// </summary>
		public virtual Boolean ChangeTemplate(UInt32 tempIndex)
		{
			Boolean lRetVal;

			if (tempIndex >= 0)
			{
				m_currentTemplateIndex = tempIndex;

				if (null != m_pTemplateCollection)
				{
					m_pTemplateCollection.SetCurrentTemplateIndex(tempIndex);
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Stores numeric category and template values for the model's current format. The template
		/// value is the same field that the LGuid overload and LoadDefaultTemplateInformation use.
		/// </summary>
		public void SaveUserSettingOfTemplate(UInt32 cateID, UInt32 tempID)
		{

			DiscFormatSelect pDiscFormatSelect = null;


			pDiscFormatSelect = m_discModel.GetDiscFormat();

			// The three checks are independent; a format that matches none stores nothing.
			if (DISC_FORMAT.DISC_FORMAT_DVD_VIDEO == pDiscFormatSelect.GetDiscFormat())
			{
				DVD_CategoryID = cateID;
				DVD_TemplateID = tempID;
			}
			if (DISC_FORMAT.DISC_FORMAT_HIGH_MAT == pDiscFormatSelect.GetDiscFormat())
			{
				HDMV_CategoryID = cateID;
				HDMV_TemplateID = tempID;
			}
			if (DISC_FORMAT.DISC_FORMAT_BD_RE == pDiscFormatSelect.GetDiscFormat())
			{
				BDJ_CategoryID = cateID;
				BDJ_TemplateID = tempID;
			}



		}

		/// <summary>
		/// Saves the chosen category ID and template index for the current format, so
		/// LoadDefaultTemplateInformation restores them when this format is loaded again.
		/// </summary>
		public void SaveUserSettingOfTemplate(ASProxy.LGuid lguid,UInt32 tempID)
		{

			DiscFormatSelect pDiscFormatSelect = null;


			pDiscFormatSelect = m_discModel.GetDiscFormat();

			// A null category ID throws NotImplementedException, and nothing is stored.
			if (lguid != null)
			{

				if (DISC_FORMAT.DISC_FORMAT_DVD_VIDEO == pDiscFormatSelect.GetDiscFormat())
				{

					m_DVDCurrentLGuid = lguid;
					DVD_TemplateID = tempID;
				}
				if (DISC_FORMAT.DISC_FORMAT_HIGH_MAT == pDiscFormatSelect.GetDiscFormat())
				{
					m_BDMVCurrentLGuid = lguid;	
					HDMV_TemplateID = tempID;
				}
				if (DISC_FORMAT.DISC_FORMAT_BD_RE == pDiscFormatSelect.GetDiscFormat())
				{

					m_BDJCurrentLGuid = lguid;
					BDJ_TemplateID = tempID;
				}
			}
			else
			{
				throw new System.NotImplementedException();
			}



		}

		/// <summary>
		/// Stores the aspect, then hands the matching DVD list to the category collection right
		/// away.
		/// </summary>
		public virtual Boolean SetDVDCateGoryAspect(DVDCATEGORYType DVDCategoryType)
		{
			m_DVDCategoryAspect = DVDCategoryType;

			this.SetCategoryCollection(this.GetDVDCategoryList());

			return true;

		}

		/// <summary>
		/// 16:9 and UNKNOWN give the wide list; 4:3 gives the normal list.
		/// </summary>
		private ObservableCollection<CategoryInfo> GetDVDCategoryList()
		{
			if (DVDCATEGORYType.DVD_CATEGORY_16_9 == m_DVDCategoryAspect
				|| DVDCATEGORYType.DVD_CATEGORY_UNKNOWN == m_DVDCategoryAspect)
			{
				return m_pDVDWideCategoryList;
			}
			return m_pCategoryList;
		}

		/// <summary>
		/// The work folder is sent to the server only when it differs from the model's current one
		/// and a server proxy is set. This happens before the model stores the settings.
		/// </summary>
		public virtual Boolean SaveDetailSettingInfo(DetailSettingInfo detailSetting)
		{
			Boolean lRetVal;

			if (null != detailSetting)
			{
				// Compares through the model's current work folder, which must not be null.
				if (false == m_discModel.GetDetailSetting().ASPathWorkFolder.Equals(detailSetting.ASPathWorkFolder) &&
					null != m_pAuthoringServerProxy)
				{
					m_pAuthoringServerProxy.SetWorkFolder(detailSetting.ASPathWorkFolder);
				}

				// The result reflects only the model's SetDetailSetting; the server call above
				// returns nothing here.
				if (m_discModel.SetDetailSetting(detailSetting))
				{

					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Only resets the transition index; the model's slideshow is not touched.
		/// </summary>
		public Boolean LoadDefaultSlideShowInfomation()
		{
			// カレントインデックスを０にセット
			m_currentTransitionIndex = 0;

			return true;
		}


		/// <summary>
		/// Copies the model's slideshow settings into the slideshow collection, then lists every
		/// server transition and marks the one whose ID matches the model's.
		/// </summary>
		public Boolean LoadSlideShowCollections()
		{

			UInt32 transitionIndex;
			Boolean lRetVal;
			SlideShowData slideShowData;
			ASProxyTransitionInfo pTransitionInfo = null;
			AuthoringServerResult retError;
			UInt32 numberOfTransition;
			String currentTransitionID = null;

			// Both the model and a collection from InitlizeSlideShowCollection are required.
			if (null != m_discModel && null != m_pSlideShowCollection)
			{

				m_pSlideShowCollection.SetAudioFile(m_discModel.GetSlideShow().GetAudioFile());
				m_pSlideShowCollection.PictureSpan = m_discModel.GetSlideShow().GetShowPictureSpan();
				m_pSlideShowCollection.AutoAdjust = m_discModel.GetSlideShow().GetAutoAdjustFlag();
				m_pSlideShowCollection.UseCaption = m_discModel.GetSlideShow().GetShowingCaptionCase();
				m_pSlideShowCollection.RandomTransition = m_discModel.GetSlideShow().GetRandomtransitionUseCase();
				m_pSlideShowCollection.ShufValue = m_discModel.GetSlideShow().GetShufState();
			}
			else
			{
				lRetVal = false;
				return lRetVal;
			}

			// トランジション情報の取得 
			numberOfTransition = 0;
			// Needs m_pSlideShowProxy from LoadSlideShowProxyInterface.
			retError = m_pSlideShowProxy.GetNumOfTransition(ref numberOfTransition);
			if (retError != AuthoringServerResult.OK)
			{
				SetErrorCode(1001, (int)retError);
				lRetVal = false;
			}
			else
			{

				// Read once; each transition's ID string is compared with it in the loop.
				currentTransitionID = m_discModel.GetSlideShow().GetTransitionID();

				// データを積む
				if (numberOfTransition > 0)
				{

					// The list is cleared only when the server reports transitions. With none, the
					// old items stay and the method still returns true.
					m_pTransitionList.Clear();

					for (transitionIndex = 0; transitionIndex < numberOfTransition; ++transitionIndex)
					{
						pTransitionInfo = new ASProxyTransitionInfo();
						if (null == pTransitionInfo)
						{
							lRetVal = false;
							return lRetVal;
						}

						retError = m_pSlideShowProxy.GetTransitionInfo(transitionIndex, pTransitionInfo);
						if (retError != AuthoringServerResult.OK)
						{
							SetErrorCode(1001, (int)retError);
							lRetVal = false;
							return lRetVal;
						}



						slideShowData = new SlideShowData();
						if (null == slideShowData)
						{
							lRetVal = false;
							return lRetVal;
						}


						slideShowData.TransitionFilePath = pTransitionInfo.GetTransitionFilePath();

						slideShowData.TransitionIndex = transitionIndex;

						slideShowData.TransitionName = pTransitionInfo.GetName();

						// The comparison is exact and case-sensitive. If nothing matches,
						// m_currentTransitionIndex keeps its earlier value and the collection's
						// index is not set here.
						if (currentTransitionID == ConvertGuidToString( pTransitionInfo.GetTransitionID()))
						{
							m_currentTransitionIndex = transitionIndex;
							m_pSlideShowCollection.SetCurrentTransitionIndex(m_currentTransitionIndex);
						}

						m_pTransitionList.Add(slideShowData);

					}

					// Handed over only after the whole list is built.
					this.SetSlideShowCollection(m_pTransitionList);
				}

				lRetVal = true;
			}
			return lRetVal;
		}

		/// <summary>
		/// Each call replaces the collection and the transition list, then fills them through
		/// LoadSlideShowCollections.
		/// </summary>
		public virtual Boolean InitlizeSlideShowCollection()
		{
			m_pSlideShowCollection = new SlideShowCollection();
			Boolean lRetVal;
			if (null == m_pSlideShowCollection)
			{
				lRetVal = false;
			}
			else
			{
				m_pTransitionList = new ObservableCollection<SlideShowData>();
				if (null == m_pTransitionList)
				{
					lRetVal = false;
				}
				else
				{


					if (false == this.LoadSlideShowCollections())
					{
						lRetVal = false;
					}
					else
					{
						lRetVal = true;
					}
				}

			}

			return lRetVal;
		}

		public virtual SlideShowCollection GetSlideShowCollection()
		{
			return m_pSlideShowCollection;
		}

		/// <summary>
		/// A missing collection or list throws NotImplementedException.
		/// </summary>
		public void SetSlideShowCollection(ObservableCollection<SlideShowData> slideShowList)
		{
			if (null != m_pSlideShowCollection && null != slideShowList)
			{

				m_pSlideShowCollection.AddItem(slideShowList);

			}
			else{
				throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Stores the index even when the collection is missing, then returns false in that case;
		/// the index is not checked against the transition count.
		/// </summary>
		public virtual Boolean ChangeTransitionType(UInt32 transitionIndex)
		{
			Boolean lRetVal;

			if (transitionIndex >= 0)
			{
				m_currentTransitionIndex = transitionIndex;

				if (null != m_pSlideShowCollection)
				{
					m_pSlideShowCollection.SetCurrentTransitionIndex(transitionIndex);
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Builds a fresh SlideShowInfo from the collection and stores it in the model, replacing
		/// the model's slideshow settings.
		/// </summary>
		public virtual Boolean SaveSlideShow(SlideShowCollection slideShow)
		{

			SlideShowInfo slideShowInfo = null;
			Boolean lRetVal;
			ASProxyTransitionInfo transitionInfo = null;

			if (slideShow != null)
			{
				// Kept so that later reads of m_currentTransitionIndex follow the user's choice.
				m_currentTransitionIndex = slideShow.GetCurrentTransitionIndex();

				slideShowInfo = new SlideShowInfo();
				if (null == slideShowInfo)
				{
					lRetVal = false;
				}
				else
				{
					slideShowInfo.SetAudioFile(slideShow.GetAudioFile());
					slideShowInfo.SetAutoAdjustFlag(slideShow.AutoAdjust);
					slideShowInfo.SetRandomtransitionUseCase(slideShow.RandomTransition);
					slideShowInfo.SetShowingCaptionCase(slideShow.UseCaption);
					slideShowInfo.SetShowPictureSpan(slideShow.PictureSpan);

					// The shuffle value is copied only for BD_RE; other formats leave it at
					// SlideShowInfo's default.
					if (m_discModel.GetDiscFormat().GetDiscFormat() == DISC_FORMAT.DISC_FORMAT_BD_RE)
					{
						slideShowInfo.SetShufState(slideShow.ShufValue);
					}

					// Only a DVD gets transition details, read from the server at the chosen
					// index. For other formats the name, plugin, file path and transition ID stay
					// at their defaults.
					if (m_discModel.GetDiscFormat().GetDiscFormat() == DISC_FORMAT.DISC_FORMAT_DVD_VIDEO)
					{
						transitionInfo = new ASProxyTransitionInfo();
						if (null == transitionInfo)
						{
							lRetVal = false;
							return lRetVal;
						}
						AuthoringServerResult retError = m_pSlideShowProxy.GetTransitionInfo(slideShow.GetCurrentTransitionIndex(), transitionInfo);
						if (retError != AuthoringServerResult.OK)
						{
							SetErrorCode(1001, (int)retError);
							lRetVal = false;
							return lRetVal;
						}
						slideShowInfo.SetName(transitionInfo.GetName());

						slideShowInfo.SetPluginID(ConvertGuidToString(transitionInfo.GetPluginID()));
						slideShowInfo.SetTransitionFilePath(transitionInfo.GetTransitionFilePath());
						slideShowInfo.SetTransitionID(ConvertGuidToString(transitionInfo.GetTransitionID()));
					}

					// Its result is not checked; the method returns true once it gets here.
					this.SaveSlideShowInfo(slideShowInfo);

					lRetVal = true;

				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
            
		}

		/// <summary>
		/// False for a null slideshow or when the model refuses it.
		/// </summary>
		public virtual Boolean SaveSlideShowInfo(SlideShowInfo slideShow)
		{

			Boolean lRetVal;

			if (null != slideShow)
			{

				if (m_discModel.SetSlideShow(slideShow))
				{
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Needs a model; without one this throws.
		/// </summary>
		public virtual String GetDiscTitle()
		{
			if (null == m_discModel)
			{
				throw new NotImplementedException();
			}
			return m_discModel.GetDiscTitle();
		}


		/// <summary>
		/// A null title or a missing model returns false without calling the model.
		/// </summary>
		public virtual Boolean SetDiscTitle(String title)
		{
			Boolean lRetVal;

			if (null != title && null != m_discModel)
			{

				if (m_discModel.SetDiscTitle(title))
				{
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Always true once a model is set; the model's own result is not available here.
		/// </summary>
		public virtual Boolean SetDiscState(DISC_STATE state)
		{
			Boolean lRetVal;

			if (null != m_discModel)
			{

				m_discModel.SetDiscState(state);
				lRetVal = true;
				
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}


		/// <summary>
		/// Assumes a model is set; only the argument is checked for null.
		/// </summary>
		public virtual Boolean SaveOpenningMovie(OpenningMovieInfo openningMovie)
		{
			Boolean lRetVal;

			if (null != openningMovie)
			{
				if (m_discModel.SetOpenningMovie(openningMovie))
				{
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Needs a model; without one this throws.
		/// </summary>
		public virtual OpenningMovieInfo LoadOpenningMovie()
		{
			if (null == m_discModel)
			{
				throw new NotImplementedException();
			}

			return m_discModel.GetOpenningMovie();

		}


		/// <summary>
		/// Assumes a model is set; only the argument is checked for null.
		/// </summary>
		public virtual Boolean SaveTemplateDetailSetting(TemplateDetailSetting templateDetailSetting)
		{
			Boolean lRetVal;

			if (null != templateDetailSetting)
			{
				if (m_discModel.SetTemplateDetailSetting(templateDetailSetting))
				{
					lRetVal = true;
				}
				else
				{
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Needs a model; without one this throws.
		/// </summary>
		public virtual TemplateDetailSetting LoadTemplateDetailSetting()
		{
			if (null == m_discModel)
			{
				throw new NotImplementedException();
			}
			return m_discModel.GetTemplateDetailSetting();

		}

		/// <summary>
		/// Read straight from the model with no null check.
		/// </summary>
		public virtual Boolean LoadAdjustBitrate()
		{

			return m_discModel.GetAdjustBitrate();
		}

		/// <summary>
		/// False only when no model is set.
		/// </summary>
		public virtual Boolean SaveAdjustBitrate(Boolean flag)
		{
			Boolean lRetVal;

			if (null != m_discModel)
			{
				m_discModel.SetAdjustBitrate(flag);
				lRetVal = true;

			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}

		/// <summary>
		/// Returns the cached mask, which stays 0 until LoadUsableTemplates succeeds.
		/// </summary>
		public virtual Boolean GetUsableTemplates(ref UInt32 usableTemplates)
		{


			usableTemplates = m_usableTemplates;
			return true;

		}

		/// <summary>
		/// Asks the server for the usable-format mask; the server writes it straight into
		/// m_usableTemplates.
		/// </summary>
		public virtual Boolean LoadUsableTemplates()
		{

			Boolean lRetVal;


			if (null != m_pAuthoringServerProxy)
			{
				// The ref points at the field itself, so a failed call may still change the mask.
				AuthoringServerResult retError = m_pAuthoringServerProxy.GetUsableThemes(ref m_usableTemplates);

				if (AuthoringServerResult.OK == retError)
				{
					lRetVal = true;
				}
				else
				{
					// Records the failure for GetLastError.
					SetErrorCode(1001, (int)retError);
					lRetVal = false;
				}
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;


		}

		/// <summary>
		/// Maps a disc format to the catalogue disc type used by the template-proxy calls.
		/// </summary>
		public virtual Boolean SetASDiscType(DiscFormatSelect discFormat)
		{
			Boolean lRetVal;


			if (DISC_FORMAT.DISC_FORMAT_DVD_VIDEO == discFormat.GetDiscFormat())
			{

				m_asDiscType = 0;
				lRetVal = true;

			}
			else if (DISC_FORMAT.DISC_FORMAT_HIGH_MAT == discFormat.GetDiscFormat())
			{

				m_asDiscType = 1;
				lRetVal = true;

			}
			else if (DISC_FORMAT.DISC_FORMAT_BD_RE == discFormat.GetDiscFormat())
			{

				m_asDiscType = 2;
				lRetVal = true;

			}


			else
			{
				// Any other format leaves m_asDiscType unchanged.
				lRetVal = false;
			}

			return lRetVal;


		}

		/// <summary>
		/// Reads the regional settings file and applies whichever of video system, first day and
		/// date format the flag bits ask for, then has the model save them.
		/// </summary>
		public void LoadSystemSettingForDetailSetting(UInt16 flag)
		{
			String strPath;

			// A flag of 0 asks for nothing, so the file is not read.
			if (0 == flag)
			{
				return;
			}

			// SYSTEM_SETTING_XML_PATH begins with a backslash and is appended to the base
			// directory as it is.
			strPath = AppDomain.CurrentDomain.BaseDirectory + SYSTEM_SETTING_XML_PATH;

			RegionConfig regionConfig = new RegionConfig(strPath);

			// Bit 0 selects the video system; 1, 3, 5 and 7 are the values up to 7 that have it
			// set. The next checks do the same for bit 1 and bit 2.
			if (1 == flag || 3 == flag || 5 == flag || 7 == flag)
			{
				this.SetVideoModel(regionConfig);
			}


			if (2 == flag || 3 == flag || 6 == flag || 7 == flag)
			{
				this.SetFirstDay(regionConfig);
			}
			if (4 == flag || 5 == flag || 6 == flag || 7 == flag)
			{
				this.SetDateFormat(regionConfig);
			}


			// The setters above use m_discModel without a check, so this guard does not protect
			// them.
			if (null != m_discModel)
			{
				m_discModel.SaveSystemSettingForDetailSetting();
			}
		}

		/// <summary>
		/// Only NTSC and PAL change the setting; any other format leaves it as it was. Assumes a
		/// model is set.
		/// </summary>
		public void SetVideoModel(RegionConfig regionConfig)
		{
			RegionConfig.VideoFormat videoModel = regionConfig.GetVideoFormat();
			if (RegionConfig.VideoFormat.NTSC == videoModel)
			{
				m_discModel.GetDetailSetting().SetVideoSystemModel(VIDEO_SYSTEM_MODEL.VSM_NTSC);
			}
			else if (RegionConfig.VideoFormat.PAL == videoModel)
			{
				m_discModel.GetDetailSetting().SetVideoSystemModel(VIDEO_SYSTEM_MODEL.VSM_PAL);
			}

		}
		/// <summary>
		/// Assumes a model is set.
		/// </summary>
		public void SetFirstDay(RegionConfig regionConfig)
		{
			DayOfWeek firstDay = regionConfig.GetFirstDayOfWeek();
			m_discModel.GetDetailSetting().SetFirstDayForOneweek(firstDay);
		}

		/// <summary>
		/// Assumes a model is set.
		/// </summary>
		public void SetDateFormat(RegionConfig regionConfig)
		{
			string dateFormat = regionConfig.GetDateFormat();
			m_discModel.GetDetailSetting().SetDateFormat(dateFormat);
		}

		/// <summary>
		/// Left-pads with "0" up to n characters. For example, "7" with n = 2 becomes "07".
		/// </summary>
		public string AutoAdjust(string str, int n)
		{
			string ret = str;
			// A string longer than n gives a negative count, so the loop does not run and the
			// string comes back unchanged.
			if (str.Length != n)
			{
				int replenishCount = n - str.Length;
				for (int i = 0; i < replenishCount; i++)
				{
					ret = STR_0 + ret;
				}
			}
			return ret;
		}

		/// <summary>
		/// Formats the LGuid as upper-case hex groups of 8, 4, 4, 4 and 12 digits with dashes and
		/// no braces. This is the form used for every ID comparison and dictionary key in this
		/// class.
		/// </summary>
		public string ConvertGuidToString(LGuid lGuid)
		{
			// Data1 0x1A2B becomes "1A2B" and is padded to "00001A2B".
			string pData1 = lGuid.GetData1().ToString("x").ToUpper();
			pData1 = AutoAdjust(pData1, 8);
			string pData2 = lGuid.GetData2().ToString("x").ToUpper();
			pData2 = AutoAdjust(pData2, 4);
			string pData3 = lGuid.GetData3().ToString("x").ToUpper();
			pData3 = AutoAdjust(pData3, 4);
			string pData40 = lGuid.GetData4()[0].ToString("x").ToUpper();
			pData40 = AutoAdjust(pData40, 2);
			string pData41 = lGuid.GetData4()[1].ToString("x").ToUpper();
			pData41 = AutoAdjust(pData41, 2);
			string pData42 = lGuid.GetData4()[2].ToString("x").ToUpper();
			pData42 = AutoAdjust(pData42, 2);
			string pData43 = lGuid.GetData4()[3].ToString("x").ToUpper();
			pData43 = AutoAdjust(pData43, 2);
			string pData44 = lGuid.GetData4()[4].ToString("x").ToUpper();
			pData44 = AutoAdjust(pData44, 2);
			string pData45 = lGuid.GetData4()[5].ToString("x").ToUpper();
			pData45 = AutoAdjust(pData45, 2);
			string pData46 = lGuid.GetData4()[6].ToString("x").ToUpper();
			pData46 = AutoAdjust(pData46, 2);
			string pData47 = lGuid.GetData4()[7].ToString("x").ToUpper();
			pData47 = AutoAdjust(pData47, 2);
			// The first two bytes of Data4 form the fourth group and the other six form the last
			// group.
			return pData1 + "-" + pData2 + "-" + pData3 + "-" + pData40 + pData41 + "-" + pData42 + pData43 + pData44 + pData45 + pData46 + pData47;
		}

		/// <summary>
		/// Returns the last pair stored by SetErrorCode, or 0 and 0 if no failure was recorded.
		/// </summary>
		public virtual void GetLastError(ref Int32 errSource, ref Int32 errType)
		{
			errSource = m_errSource;
			errType = m_errType;
		}


		/// <summary>
		/// Overwrites both values with each call, so only the latest failure is kept.
		/// </summary>
		public void SetErrorCode(Int32 errSource, Int32 errType)
		{
			m_errSource = errSource;
			m_errType = errType;
		}

		/// <summary>
		/// Always accepts the notification, whatever its value.
		/// </summary>
		public virtual Boolean Notify(UInt32 wParam)
		{
			return true;
		}

		/// <summary>
		/// Returns the constant "DiscEditor" name.
		/// </summary>
		public virtual string GetModelName()
		{
			return m_powerManagerType;
		}

		/// <summary>
		/// Sleep and recovery need no action from this class.
		/// </summary>
		public virtual void SleepOn()
		{

		}

		public virtual void SleepRecover()
		{

		}

		public virtual void ShutDownOn()
		{
			// 0,ディスク初始化画面or１,ストリーム変換画面等ときのShutOnに反応;
			if (null != m_pDiscEditorImpl &&
				!Equals(m_pUIType, UIType.TYPE_UNKNOWN)
			  )
			{
				// Only this stop request is sent; no other shutdown work happens here.
				m_pDiscEditorImpl.NotifyStopProgram(Bravenia.Logic.DiscExportor.stopProgram.stopProgram);
			}

		}

		// 縮小プロセスの終了判定用のスレッド同期用オブジェクト
		public virtual System.Threading.ManualResetEvent GetManualResetEvent()
		{
			// Closed after Dispose, through ReleaseResources.
			return m_manualevent;
		}

		/// <summary>
		/// False only when no model is set; otherwise the model reloads its default slideshow
		/// settings.
		/// </summary>
		public virtual Boolean LoadDefaultSlideShowInfo()
		{
			Boolean lRetVal;
			if (null != m_discModel)
			{
				m_discModel.LoadDefaultSlideShowInfo();
				lRetVal = true;
			}
			else
			{
				lRetVal = false;
			}

			return lRetVal;
		}


		/// <summary>
		/// Only a call with true runs ReleaseResources.
		/// </summary>
		protected virtual void Dispose(Boolean disposing)
		{
			// A call with false releases nothing.
			if (disposing)
			{
				ReleaseResources();
			}
		}

		/// <summary>
		/// Runs the release path and tells the garbage collector that no finalizer call is needed.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}

}
