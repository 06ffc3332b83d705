using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The data of the open project: one contents model and one disc model, which stay the same
    /// objects for the life of the program, since the editors hold them.
    /// </summary>
    public class BraveniaProjectData
    {
        private ContentsModel m_contentsModel;
        private DiscModel m_discModel;

        public BraveniaProjectData()
        {
        }

        public void InitializeBraveniaProjectData()
        {
            m_contentsModel = new ContentsModel();
            m_discModel = new DiscModel();
        }

        public ContentsModel GetContentsModel()
        {
            return m_contentsModel;
        }

        public DiscModel GetDiscModel()
        {
            return m_discModel;
        }

        /// <summary>
        /// Empties the contents and the disc settings before a project is read.
        /// </summary>
        public void ClearCurrentProjectData()
        {
            m_contentsModel.Clear();
            m_discModel.SetDiscFormat(new DiscFormatSelect());
            m_discModel.SetDiscTitle(String.Empty);
            m_discModel.SetDiscState(DISC_STATE.DISC_SET_INFO);
            m_discModel.SetAdjustBitrate(false);
            m_discModel.GetDiscTemplate().SetCategoryID(String.Empty);
            m_discModel.GetDiscTemplate().SetTemplateID(String.Empty);
            m_discModel.GetDiscTemplate().SetTemplateIndex(0);
            m_discModel.SetTemplateDetailSetting(new TemplateDetailSetting());
            m_discModel.SetOpenningMovie(new OpenningMovieInfo());
            m_discModel.LoadDefaultSlideShowInfo();
        }

        /// <summary>
        /// Empties the project for a new one, with the default detail settings.
        /// </summary>
        public void ClearProjectDataAndSetDefault()
        {
            ClearCurrentProjectData();
            m_discModel.LoadDefaultDetailSettingInfo();
        }

        /// <summary>
        /// True when the project holds files or playlists.
        /// </summary>
        public bool IfContainsData()
        {
            return m_contentsModel.IfContainsData();
        }
    }
}
