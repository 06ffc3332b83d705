using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The disc side of a project: format, title and state, menu template, slideshow, opening
    /// movie and detail settings.
    /// </summary>
    public class DiscModel : IDiscModel
    {
        #region member
        private DiscFormatSelect m_discFormat;
        private DiscTemplate m_discTemplate;
        private TemplateDetailSetting m_templateDetailSetting;
        private SlideShowInfo m_slideShow;
        private OpenningMovieInfo m_openningMovie;
        private DetailSettingInfo m_detailSetting;
        /// <summary>
        /// The regional settings of this system, which LoadDefaultDetailSettingInfo starts from.
        /// </summary>
        private DetailSettingInfo m_systemDetailSetting;
        private string m_discTitle;
        private DISC_STATE m_discState;
        private bool m_adjustBitrate;
        private string m_plugGuid;
        private string m_discLetter;
        #endregion

        public DiscModel()
        {
            m_discFormat = new DiscFormatSelect();
            m_discTemplate = new DiscTemplate();
            m_templateDetailSetting = new TemplateDetailSetting();
            m_slideShow = new SlideShowInfo();
            m_openningMovie = new OpenningMovieInfo();
            m_detailSetting = new DetailSettingInfo();
            m_systemDetailSetting = new DetailSettingInfo();
            m_discTitle = String.Empty;
            m_discState = DISC_STATE.DISC_SET_INFO;
            m_plugGuid = String.Empty;
            m_discLetter = String.Empty;
        }

        #region property
        /// <summary>
        /// The plug-in of the slideshow's transition, which chooses the authoring path.
        /// </summary>
        public string PlugGuid
        {
            get { return m_plugGuid; }
            set { m_plugGuid = value; }
        }
        /// <summary>
        /// The drive the disc is written in.
        /// </summary>
        public string DiscLetter
        {
            get { return m_discLetter; }
            set { m_discLetter = value; }
        }
        #endregion

        #region disc
        public DiscFormatSelect GetDiscFormat() { return m_discFormat; }
        public bool SetDiscFormat(DiscFormatSelect discFormat)
        {
            if (discFormat == null)
                return false;
            m_discFormat = discFormat;
            return true;
        }
        public string GetDiscTitle() { return m_discTitle; }
        public bool SetDiscTitle(string title)
        {
            if (title == null)
                return false;
            m_discTitle = title;
            return true;
        }
        public DISC_STATE GetDiscState() { return m_discState; }
        public void SetDiscState(DISC_STATE state) { m_discState = state; }
        /// <summary>
        /// True when the bit rate is fitted to the disc's capacity.
        /// </summary>
        public bool GetAdjustBitrate() { return m_adjustBitrate; }
        public void SetAdjustBitrate(bool adjustBitrate) { m_adjustBitrate = adjustBitrate; }
        #endregion

        #region template
        public DiscTemplate GetDiscTemplate() { return m_discTemplate; }
        /// <summary>
        /// The category and template a format starts with: those of the project's template when
        /// the project has that format and a template, otherwise empty, which means the first of
        /// the catalogue.
        /// </summary>
        public void LoadDefaultDiscTemplateInfo(DISC_FORMAT discFormat, ref string categoryID, ref string templateID)
        {
            categoryID = String.Empty;
            templateID = String.Empty;
            if (m_discFormat.GetDiscFormat() == discFormat && m_discTemplate.GetTemplateID().Length > 0)
            {
                categoryID = m_discTemplate.GetCategoryID();
                templateID = m_discTemplate.GetTemplateID();
            }
        }
        public TemplateDetailSetting GetTemplateDetailSetting() { return m_templateDetailSetting; }
        public bool SetTemplateDetailSetting(TemplateDetailSetting templateDetailSetting)
        {
            if (templateDetailSetting == null)
                return false;
            m_templateDetailSetting = templateDetailSetting;
            return true;
        }
        #endregion

        #region slideshow and opening movie
        public SlideShowInfo GetSlideShow() { return m_slideShow; }
        public bool SetSlideShow(SlideShowInfo slideShow)
        {
            if (slideShow == null)
                return false;
            m_slideShow = slideShow;
            return true;
        }
        public void LoadDefaultSlideShowInfo()
        {
            m_slideShow = new SlideShowInfo();
        }
        public OpenningMovieInfo GetOpenningMovie() { return m_openningMovie; }
        public bool SetOpenningMovie(OpenningMovieInfo openningMovie)
        {
            if (openningMovie == null)
                return false;
            m_openningMovie = openningMovie;
            return true;
        }
        #endregion

        #region detail setting
        public DetailSettingInfo GetDetailSetting() { return m_detailSetting; }
        public bool SetDetailSetting(DetailSettingInfo detailSetting)
        {
            if (detailSetting == null)
                return false;
            m_detailSetting = detailSetting;
            return true;
        }
        /// <summary>
        /// Starts the detail settings anew from this system's regional settings, keeping the work
        /// folder.
        /// </summary>
        public void LoadDefaultDetailSettingInfo()
        {
            DetailSettingInfo detailSetting = new DetailSettingInfo(m_systemDetailSetting);
            detailSetting.ASPathWorkFolder = m_detailSetting.ASPathWorkFolder;
            m_detailSetting = detailSetting;
        }
        /// <summary>
        /// Keeps the current regional settings as this system's, for LoadDefaultDetailSettingInfo.
        /// </summary>
        public void SaveSystemSettingForDetailSetting()
        {
            m_systemDetailSetting = new DetailSettingInfo(m_detailSetting);
        }
        #endregion
    }
}
