/*
 * A stateless disposable object; disposal releases nothing, so instances can be created and
 * disposed in any order.
 */
using System;
namespace Bravenia.Utility
{
    public class ErrorCodeConvertor : System.IDisposable 
    {
        #region Constructor
        public ErrorCodeConvertor()
        {
        }
        #endregion
        #region Dispose
        private void LocalDispose()
        {
         
        }

        /// <summary>
        /// Only the disposing path runs LocalDispose, which is empty, so repeated calls are
        /// harmless.
        /// </summary>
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
            // Keeps any derived class's finalizer from running after an explicit Dispose.
            System.GC.SuppressFinalize(this);
        }
        #endregion
        #region public method
        /// <summary>
        /// Returns an empty string for every code; the argument is not read.
        /// </summary>
        public string PlayerErrorToString(uint drpError)
        {
            return "";
        }
        #endregion
    }
}
