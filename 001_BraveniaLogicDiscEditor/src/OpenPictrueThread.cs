using System.Collections.ObjectModel;
using System.Threading;

namespace Bravenia.Logic.DiscEditor
{
    /// <summary>
    /// Keeps the template list, UI callback and signal that the background picture-opening work
    /// shares with the UI.
    /// </summary>
    public class OpenPictrueThread
    {
        /// <summary>
        /// discType is accepted but not kept.
        /// </summary>
        public OpenPictrueThread(ObservableCollection<TemplateInfo> pTemplateList, IChangeUICallback changeUICallback, uint discType, ManualResetEvent manualevent)
        {
            m_ChangeUICallback = changeUICallback;
            m_pTemplateList = pTemplateList;

            m_manualevent = manualevent;
       }


        #region Filed
        private ObservableCollection<TemplateInfo> m_pTemplateList;
        private ManualResetEvent m_manualevent = null;

        private IChangeUICallback m_ChangeUICallback = null;
        #endregion
    }
}
