namespace Bravenia.Logic.DiscPreview
{
    using ASProxy;
    using Bravenia.Logic.ProjectManagement;

    /// <summary>
    /// ディスクプレビュー
    /// </summary>
    public interface IDiscPreview
    {
    }

    /// <summary>
    /// ディスクプレビュー: the preview of the disc, made by the authoring server from the project
    /// that the converter holds.
    /// </summary>
    public class DiscPreview : IDiscPreview
    {
        private IAuthoringServerProxy m_pASProxy;
        private ProjectConverter m_pProjectConverter;

        public DiscPreview(IAuthoringServerProxy pASProxy, ProjectConverter pProjectConverter)
        {
            m_pASProxy = pASProxy;
            m_pProjectConverter = pProjectConverter;
        }
    }
}
