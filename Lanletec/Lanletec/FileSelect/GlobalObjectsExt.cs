/*
 * Turns native failure codes into exceptions. RaiseError in CFileOpenManager writes a code into
 * the shared ErrorEventArgs and calls ErrorNotifyHandler.raise_OnErrorHandler. That method maps
 * the code to an ErrorId and a message, stores the arguments on its single FacadeException and
 * throws it. Subscribers added through OnErrorHandler are kept in a synchronized delegate list and
 * reached only by raise_m_OnErrorHandler. GlobalObjects holds the one handler and the one argument
 * object that every manager shares.
 */
using System;
using System.Collections.Generic;

namespace Lanletec.FileSelect
{
    // 各エラー状態とエラーの ID 
    public enum ErrorId
    {
        /// <summary>
        /// Values that FacadeException.ErrorID carries; they are negative and separate from the
        /// uint codes in IErrorEventArgs.ErrorId, and a new exception starts at
        /// PB_MSG_UNEXPECTED_ERROR.
        /// </summary>
        PB_MSG_UNEXPECTED_ERROR = -5,
        PB_MSG_LOAD_FILE_MANAGER_ERROR = -4,
        PB_MSG_CHANGE_DIRECTORY_ERROR = -3,
        PB_MSG_FILE_FILTER_ERROR = -2,
        PB_MSG_SEARCH_FILE_ERROR = -1,
    }

    public interface IErrorEventArgs
    {
        uint ErrorId
        {
            get;
        }
        string What
        {
            get;
        }
    }

    /// <summary>
    /// Mutable arguments behind IErrorEventArgs. The global instance is rewritten by each error, so
    /// readers should copy ErrorId and What before the next failure.
    /// </summary>
    internal class ErrorEventArgs : EventArgs, IErrorEventArgs, IDisposable
    {
        uint m_ErrorId;
        uint m_ObjectId;
        string m_What;

        public ErrorEventArgs()
        {
        }

        private void Destroy()
        {
        }

        /// <seealso cref="IErrorEventArgs.ErrorId" />
        public virtual uint ErrorId
        {
            get
            {
                return m_ErrorId;
            }
            set
            {
                m_ErrorId = value;
            }
        }

        public uint ObjectId
        {
            get
            {
                return m_ObjectId;
            }
            set
            {
                m_ObjectId = value;
            }
        }

        /// <seealso cref="IErrorEventArgs.What" />
        public virtual string What
        {
            get
            {
                return m_What;
            }
            set
            {
                m_What = value;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Thrown by ErrorNotifyHandler; that handler reuses one instance, so its Param and ErrorID
    /// reflect the latest failure.
    /// </summary>
    public class FacadeException : Exception
    {
        private IErrorEventArgs m_Param;
        private ErrorId m_ErrorID;

        public FacadeException()
        {
            m_Param = null;
            m_ErrorID = ErrorId.PB_MSG_UNEXPECTED_ERROR;
        }

        public IErrorEventArgs Param
        {
            get
            {
                return m_Param;
            }
            set
            {
                m_Param = value;
            }
        }

        public ErrorId ErrorID
        {
            get
            {
                return m_ErrorID;
            }
            set
            {
                m_ErrorID = value;
            }
        }
    }

    // 選択変更時のイベント処理
    public delegate void ErrorHandler(Object sender, IErrorEventArgs param);

    // エラーを通知するためのインターフェイス
    public interface IErrorNotifyHandler // 外部公開クラス
    {
        // イベント 
        event ErrorHandler OnErrorHandler;
    };

    internal class ErrorNotifyHandler : IErrorNotifyHandler, IDisposable
    {
        private ErrorHandler m_ErrorHandlerList;
        /// <summary>
        /// Created once with the handler; every raise rewrites its two fields and throws this same
        /// object.
        /// </summary>
        private readonly FacadeException m_Except = new FacadeException();

        public ErrorNotifyHandler()
        {
        }

        private void Destroy()
        {
        }

        private void Cleanup()
        {
        }

        /// <summary>
        /// Forwards to the private synchronized event, so adding and removing both lock on this
        /// handler.
        /// </summary>
        public virtual event ErrorHandler OnErrorHandler
        {
            add
            {
                m_OnErrorHandler += value;
            }
            remove
            {
                m_OnErrorHandler -= value;
            }

        }

        /// <summary>
        /// Never returns normally: the code is mapped to an ErrorId and message, and the exception
        /// is thrown. Subtracting the base in uint wraps codes below it to large values, so
        /// 0x80044105 gives 5 and 0x80044000 gives 0xFFFFFF00, both landing in default. Param must
        /// be an ErrorEventArgs, or the cast throws InvalidCastException instead.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void raise_OnErrorHandler(Object Sender, IErrorEventArgs Param)
        {
            uint uErrorCode = Param.ErrorId;
            switch (uErrorCode - 0x80044100u)
            {
            case 0:
                m_Except.ErrorID = ErrorId.PB_MSG_SEARCH_FILE_ERROR;
                ((ErrorEventArgs)Param).What = "Failed to search for files.";
                break;
            case 1:
                m_Except.ErrorID = ErrorId.PB_MSG_FILE_FILTER_ERROR;
                ((ErrorEventArgs)Param).What = "Failed to set the file filter.";
                break;
            case 2:
                m_Except.ErrorID = ErrorId.PB_MSG_CHANGE_DIRECTORY_ERROR;
                ((ErrorEventArgs)Param).What = "Failed to change the directory.";
                break;
            case 3:
                m_Except.ErrorID = ErrorId.PB_MSG_LOAD_FILE_MANAGER_ERROR;
                ((ErrorEventArgs)Param).What = "Failed to load the file manager.";
                break;
            default:
                m_Except.ErrorID = ErrorId.PB_MSG_UNEXPECTED_ERROR;
                ((ErrorEventArgs)Param).What = "An unknown error occurred.";
                break;
            }
            // The caller's argument object is attached as is; from RaiseError it is the shared
            // global instance.
            m_Except.Param = Param;
            throw m_Except;
        }
    
        private event ErrorHandler m_OnErrorHandler
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_ErrorHandlerList = (ErrorHandler)System.Delegate.Combine(m_ErrorHandlerList, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_ErrorHandlerList = (ErrorHandler)System.Delegate.Remove(m_ErrorHandlerList, value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_m_OnErrorHandler(Object sender, IErrorEventArgs param)
        {
            // Copying the field first means a concurrent remove cannot null it between the check
            // and the call.
            ErrorHandler handler = m_ErrorHandlerList;
            if(handler != null)
            {
                handler(sender, param);
            }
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

    internal class GlobalObjects
    {
        /// <summary>
        /// Shared static instances, created with the class. Any thread that touches them sees the
        /// same objects.
        /// </summary>
        public static ErrorNotifyHandler g_MusicHandler = new ErrorNotifyHandler();
        public static ErrorEventArgs g_MusicParam = new ErrorEventArgs();
    }
}
