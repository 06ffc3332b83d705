/*
 * Declares get and set pairs for each part of a disc project, from format, menu template details,
 * slideshow and opening movie to title, state and bitrate adjustment, plus loaders of default
 * values. GetDiscTemplate has no setter here; the DiscTemplate it returns has Set methods of its
 * own.
 */
namespace Bravenia.Model
{
    /// <summary>
    /// The disc side of a project, as the disc editor uses it.
    /// </summary>
    public interface IDiscModel
    {
        string PlugGuid { get; set; }

        DiscFormatSelect GetDiscFormat();
        bool SetDiscFormat(DiscFormatSelect discFormat);
        DiscTemplate GetDiscTemplate();
        /// <summary>
        /// Gives the default category and template IDs for the format back through ref strings
        /// instead of returning a DiscTemplate.
        /// </summary>
        void LoadDefaultDiscTemplateInfo(DISC_FORMAT discFormat, ref string categoryID, ref string templateID);
        TemplateDetailSetting GetTemplateDetailSetting();
        bool SetTemplateDetailSetting(TemplateDetailSetting templateDetailSetting);
        SlideShowInfo GetSlideShow();
        bool SetSlideShow(SlideShowInfo slideShow);
        void LoadDefaultSlideShowInfo();
        OpenningMovieInfo GetOpenningMovie();
        bool SetOpenningMovie(OpenningMovieInfo openningMovie);
        DetailSettingInfo GetDetailSetting();
        bool SetDetailSetting(DetailSettingInfo detailSetting);
        void LoadDefaultDetailSettingInfo();
        void SaveSystemSettingForDetailSetting();
        string GetDiscTitle();
        bool SetDiscTitle(string title);
        void SetDiscState(DISC_STATE state);
        bool GetAdjustBitrate();
        void SetAdjustBitrate(bool adjustBitrate);
    }
}
