using System;
using System.Collections.ObjectModel;
using System.Threading;
using Bravenia.Model;
using Bravenia.Logic.DiscExportor;
using ASProxy;

namespace Bravenia.Logic.DiscEditor
{
	/// <summary>
	/// The disc editor: disc format, menu template, slideshow and the disc's settings.
	/// </summary>
	public interface IDiscEditorManager
	{
		void SetChangeUICallback(IChangeUICallback callback);
		void BeginLoadPicture();
		Boolean SetDiscModel(IDiscModel discModel);
		Boolean SetAuthoringServerInterface(IAuthoringServerProxy pAuthoringServerProxy);
		Boolean SetCallBackImplInterface(IDiscEditorCallBackImpl pImpl);
		Boolean SetUItype(Enum type);
		void LoadTemplateForDiscTypeSelect();
		void Initialize();
		DiscFormatSelect GetDiscFormat();
		Boolean SetDiscFormat(DiscFormatSelect discFormat);
		Boolean LoadCategoryID();
		Boolean InitlializeTemplateCollection();
		CategoryCollection GetCategoryCollection();
		TemplateCollection GetTemplateCollection();
		Boolean ChangeTemplate(UInt32 tempIndex);
		Boolean SetDVDCateGoryAspect(DVDCATEGORYType DVDCategoryType);
		Boolean SaveDetailSettingInfo(DetailSettingInfo detailSetting);
		Boolean InitlizeSlideShowCollection();
		SlideShowCollection GetSlideShowCollection();
		Boolean ChangeTransitionType(UInt32 transitionIndex);
		Boolean SaveSlideShow(SlideShowCollection slideShow);
		Boolean SaveSlideShowInfo(SlideShowInfo slideShow);
		String GetDiscTitle();
		Boolean SetDiscTitle(String title);
		Boolean SetDiscState(DISC_STATE state);
		Boolean SaveOpenningMovie(OpenningMovieInfo openningMovie);
		OpenningMovieInfo LoadOpenningMovie();
		Boolean SaveTemplateDetailSetting(TemplateDetailSetting templateDetailSetting);
		TemplateDetailSetting LoadTemplateDetailSetting();
		Boolean LoadAdjustBitrate();
		Boolean SaveAdjustBitrate(Boolean flag);
		Boolean GetUsableTemplates(ref UInt32 usableTemplates);
		Boolean LoadUsableTemplates();
		Boolean SetASDiscType(DiscFormatSelect discFormat);
		void GetLastError(ref Int32 errSource, ref Int32 errType);
		ManualResetEvent GetManualResetEvent();
		Boolean LoadDefaultSlideShowInfo();
	}

	/// <summary>
	/// The user interface's side of the editor (it implements this): handed the thread that
	/// loads the template pictures, to start it.
	/// </summary>
	public interface IChangeUICallback
	{
		void BeginLoad(Thread loadThread);
	}

	/// <summary>
	/// The user interface's side of the editor (it implements this): told to stop the program.
	/// </summary>
	public interface IDiscEditorCallBackImpl
	{
		void NotifyStopProgram(stopProgram method);
	}
}
