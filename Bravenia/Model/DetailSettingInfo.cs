using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The detail settings of the disc: the authoring server's work folder and the regional
    /// settings (video system, first day of the week, date format).
    /// </summary>
    public class DetailSettingInfo
    {
        #region member
        private string m_asPathWorkFolder;
        private VIDEO_SYSTEM_MODEL m_videoSystemModel;
        private DayOfWeek m_firstDayForOneweek;
        private string m_dateFormat;
        private bool m_haveRepairedVideo;
        private bool m_haveRepairedAudio;
        #endregion

        public DetailSettingInfo()
        {
            m_asPathWorkFolder = String.Empty;
            m_videoSystemModel = VIDEO_SYSTEM_MODEL.NTSC;
            m_firstDayForOneweek = DayOfWeek.Sunday;
            m_dateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// A copy of the settings.
        /// </summary>
        public DetailSettingInfo(DetailSettingInfo source)
        {
            m_asPathWorkFolder = source.m_asPathWorkFolder;
            m_videoSystemModel = source.m_videoSystemModel;
            m_firstDayForOneweek = source.m_firstDayForOneweek;
            m_dateFormat = source.m_dateFormat;
            m_haveRepairedVideo = source.m_haveRepairedVideo;
            m_haveRepairedAudio = source.m_haveRepairedAudio;
        }

        public string ASPathWorkFolder
        {
            get { return m_asPathWorkFolder; }
            set { m_asPathWorkFolder = value; }
        }

        public VIDEO_SYSTEM_MODEL GetVideoSystemModel() { return m_videoSystemModel; }
        public void SetVideoSystemModel(VIDEO_SYSTEM_MODEL videoSystemModel) { m_videoSystemModel = videoSystemModel; }
        public DayOfWeek GetFirstDayForOneweek() { return m_firstDayForOneweek; }
        public void SetFirstDayForOneweek(DayOfWeek firstDay) { m_firstDayForOneweek = firstDay; }
        /// <summary>
        /// The format in which dates are shown, e.g. "yyyy/MM/dd".
        /// </summary>
        public string GetDateFormat() { return m_dateFormat; }
        public void SetDateFormat(string dateFormat) { m_dateFormat = dateFormat; }
        /// <summary>
        /// True when the videos or their audio were repaired for the disc, so the authoring
        /// writers use the repaired files.
        /// </summary>
        public bool GetHaveRepairedVideo() { return m_haveRepairedVideo; }
        public bool GetHaveRepairedAudio() { return m_haveRepairedAudio; }
    }
}
