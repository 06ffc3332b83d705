/*
 * Holds a managed string built from a native or managed source, on a base class that manages two
 * native vectors of unmanaged copies. StringConvertorBase creates both vectors at construction. On
 * Dispose it frees every pointer stored in each vector with the matching Marshal free and then
 * deletes the vector. StringConvertor itself only fills m_String. TRACE is defined so that the
 * Trace.WriteLine in the Dispose(false) path is compiled in.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace StringUtilities
{
    abstract partial class StringConvertorBase : IDisposable
    { 
        protected 
            unsafe std.NativeVector* m_vec_hglobal;
        protected unsafe std.NativeVector* m_vec_bstr;

        protected unsafe StringConvertorBase() {
            InternalInit();
        }

        private void Destroy()
        {
            InternalCleanUp();
        }

        /// <summary>
        /// Creates the two native vectors that keep the HGLOBAL and BSTR copies of the string.
        /// </summary>
        private unsafe void InternalInit()
        {
            m_vec_hglobal = Module1.InitVector((std.NativeVector*)Module1.@new((uint)sizeof(std.NativeVector)));
            m_vec_bstr = Module1.InitVector((std.NativeVector*)Module1.@new((uint)sizeof(std.NativeVector)));
        }

        /// <summary>
        /// Frees every copy the vectors hold, then the vectors; a second call finds nothing left.
        /// </summary>
        private unsafe void InternalCleanUp()
        {
            FreeCopies(ref m_vec_hglobal, Marshal.FreeHGlobal);
            FreeCopies(ref m_vec_bstr, Marshal.FreeBSTR);
        }

        /// <summary>
        /// Walks GetVectorSize entries starting from the address stored inside the vector and hands
        /// each stored pointer to free. It then deletes the vector and nulls the caller's field
        /// through ref, which makes the next call return at once.
        /// </summary>
        private static unsafe void FreeCopies(ref std.NativeVector* vector, Action<IntPtr> free)
        {
            if (vector == null)
            {
                return;
            }
            IntPtrRoot* first = *(IntPtrRoot**)((byte*)vector + 12);
            for (uint i = 0; i < Module1.GetVectorSize(vector); i++)
            {
                free(Module1.GetIntPtrRootValue((IntPtrRoot*)((byte*)first + i * 4)));
            }
            Module1.DeleteVector(vector, 1u);
            vector = null;
        }
        /// <summary>
        /// Reached through Dispose(false); it frees the same way as Dispose(true) and then writes a
        /// trace line.
        /// </summary>
        private void Cleanup()
        {
            InternalCleanUp();			
            Trace.WriteLine("Finalizer should not have got called");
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

    class StringConvertor : StringConvertorBase
    {
        protected String m_String;

        /// <summary>
        /// On a null pointer the finally disposes the base vectors before the exception leaves the
        /// constructor; on success the flag is set and nothing is disposed.
        /// </summary>
        public unsafe StringConvertor(char* s)
        {
            bool theException = false;
            try
            {
                if(s == null)
                {
                    throw new Exception("You need to pass a non-null BSTR");
                }
                // Copies characters up to the first zero; no length prefix is read.
                m_String = new string(s);

                theException = true;
            }
            finally
            {
                if(!theException)
                {
                    base.Dispose(true);
                }
            }
        }

        public StringConvertor(char[] s)
        {
            bool theException = false;
            try
            {
                if(s == null)
                {
                    throw new Exception("You need to pass a non-null Char array");
                }
                // Unlike the pointer overloads, this copies the whole array, including any zeros.
                m_String = new string(s);
                theException = true;
            }
            finally
            {
                if(!theException)
                {
                    base.Dispose(true);
                }
            }
        }

        public unsafe StringConvertor(ushort* s)
        {
            bool theException = false;
            try
            {
                if(s == null)
                {
                    throw new Exception("You need to pass a non-null __wchar_t*");
                }
                m_String = new string((char*)s);
                theException = true;
            }
            finally
            {
                if(!theException)
                {
                    base.Dispose(true);
                }

            }
        }

        /// <summary>
        /// Keeps the given reference; a null one disposes the base and throws, as the other
        /// overloads do.
        /// </summary>
        public StringConvertor(string s)
        {
            m_String = s;
            bool theExecption = false;

            try
            {
                if(!(m_String == null))
                {
                    theExecption = true;
                }
                else
                {

                    throw new Exception("You need to pass a non-null String");

                }
            }
            finally
            {
                if(!theExecption)
                {
                    base.Dispose(true);
                }
            }
        }

        public override string ToString()
        {
            return m_String;
        }

        /// <summary>
        /// Returns the same string as ToString.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string op_Implicit()
        {
            return m_String;
        }

        /// <summary>
        /// Each read copies the string into a new array, so changing the array does not affect
        /// m_String.
        /// </summary>
        public char[] CharArray
        {
            get
            {
                return m_String.ToCharArray();
            }
        }

    }
}
