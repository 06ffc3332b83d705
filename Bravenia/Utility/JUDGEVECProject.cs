/*
 * Declares two private project-name string constants and an empty constructor, wrapped in the
 * standard dispose pattern.
 */
using System;
namespace Bravenia.Utility
{
    public class JUDGEVECProject:System.IDisposable
    {
        #region
        private const string CLICKTODVDPROJECT		= "ClickToDvdProject";
        private const string CLICKTODVDHDVPROJECT	= "ClickToDvdHdvProject";
        #endregion

        #region Constructor
        public JUDGEVECProject()
        {
        }
        #endregion
        #region Dispose
        private void LocalDispose()
        {
        }
        private void LocalFinalize()
        {
        }
        /// <summary>
        /// Dispose(true) goes to LocalDispose and Dispose(false) to LocalFinalize; both are empty,
        /// so disposing only suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
            this.LocalFinalize();
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
