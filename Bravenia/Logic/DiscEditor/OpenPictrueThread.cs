using System.Collections.ObjectModel;
using System.Threading;

namespace Bravenia.Logic.DiscEditor
{
    /// <summary>
    /// Keeps the template list, UI callback and signal that the background picture-opening work
    /// shares with the UI; Run is the work.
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

        /// <summary>
        /// The thread's body: loads each template's picture shrunk to a thumbnail, then signals
        /// that the shrinking has ended.
        /// </summary>
        public void Run()
        {
            foreach (TemplateInfo template in m_pTemplateList)
            {
                template.LoadThumbnail();
            }
            m_manualevent.Set();
        }


        #region Fields
        private ObservableCollection<TemplateInfo> m_pTemplateList;
        private ManualResetEvent m_manualevent = null;

        private IChangeUICallback m_ChangeUICallback = null;
        #endregion
    }
}
