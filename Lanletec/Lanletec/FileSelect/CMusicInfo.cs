/*
 * Wraps one native shell proxy that reads properties of a single file. The constructor allocates
 * the proxy with Module1.@new and initialises it on the filename. GetProperty then asks it for a
 * value by MusicInfoPropertyID. After Dispose the pointer is null and every GetProperty call
 * returns String.Empty. Dispose and the Dispose(false) path both end in Cleanup, which frees the
 * proxy once and nulls the pointer, so a second Dispose does nothing.
 */
using System;

namespace Lanletec.FileSelect
{
    public class CMusicInfo : IDisposable
    {
        unsafe  CShellProxy* m_pShellProxy;
        string m_StrFilename;

        /// <summary>
        /// Reads the properties of the given file. A file the shell cannot find gives empty text.
        /// </summary>
        public unsafe CMusicInfo(string filename)
        {
            m_StrFilename = filename;
            m_pShellProxy = (CShellProxy*)Module1.@new((uint)sizeof(CShellProxy));
            Module1.InitShellProxy(m_pShellProxy, m_StrFilename);
        }

        private void Destroy()
        {
            Cleanup();
        }

        private unsafe void Cleanup()
        {
            if (m_pShellProxy != null)
            {
                Module1.DeleteShellProxy(m_pShellProxy, 1u);
                m_pShellProxy = null;
            }
        }

        public unsafe Object GetProperty(MusicInfoPropertyID propertyID )
        {
            Object result;
            if(m_pShellProxy != null)
            {
                result = Module1.GetShellProperty(m_pShellProxy, propertyID);
            }
            else
            {
                result = String.Empty;
            }
            
            return result;
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                Destroy();
            }
            else
            {
                Cleanup();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
