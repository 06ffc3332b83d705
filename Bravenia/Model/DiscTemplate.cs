using System;

namespace Bravenia.Model
{
    /// <summary>
    /// The menu template of the disc: its category and template in the menu-theme catalogue.
    /// </summary>
    public class DiscTemplate
    {
        #region member
        private string m_categoryID;
        private string m_templateID;
        private int m_templateIndex;
        private bool m_wideMenu;
        private bool m_canChangeFlag;
        #endregion

        public DiscTemplate()
        {
            m_categoryID = String.Empty;
            m_templateID = String.Empty;
        }

        #region get/set
        public string GetCategoryID() { return m_categoryID; }
        public void SetCategoryID(string categoryID) { m_categoryID = categoryID; }
        public string GetTemplateID() { return m_templateID; }
        public void SetTemplateID(string templateID) { m_templateID = templateID; }
        public int GetTemplateIndex() { return m_templateIndex; }
        public void SetTemplateIndex(int templateIndex) { m_templateIndex = templateIndex; }
        /// <summary>
        /// True for a 16:9 menu.
        /// </summary>
        public bool GetWideMenu() { return m_wideMenu; }
        public void SetWideMenu(bool wideMenu) { m_wideMenu = wideMenu; }
        /// <summary>
        /// True when the menu may be changed, which lets an opening movie be written.
        /// </summary>
        public bool GetCanChangeFlag() { return m_canChangeFlag; }
        public void SetCanChangeFlag(bool canChangeFlag) { m_canChangeFlag = canChangeFlag; }
        #endregion
    }
}
