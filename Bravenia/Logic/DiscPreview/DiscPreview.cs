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
    /// ディスクプレビュー: keeps the authoring server's proxy and the project converter.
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
