/*
 * Keeps a registration number that the constructor sets to zero, behind the standard dispose
 * pattern. LocalDispose is empty, so disposing releases nothing.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
namespace Bravenia.Utility
{
    public class QueryCancelAutoPlayWrapper : System.IDisposable
    {
        #region private member
        private uint m_dwRegisterRot;
        #endregion
        #region Constructor
        public QueryCancelAutoPlayWrapper()
		{
			m_dwRegisterRot = 0;
		}
        #endregion
        #region Dispose
        private void LocalDispose()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.LocalDispose();
                return;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
