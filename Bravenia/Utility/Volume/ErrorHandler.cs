/*
 * Error event types: a handler delegate, arguments with a numeric id and text, and a source
 * interface.
 */
namespace Bravenia.Utility.Volume
{
    public delegate void ErrorHandler(object sender, IErrorEventArgs param);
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
    public interface IErrorNotifyHandler
    {
        event ErrorHandler OnErrorHandler;
    }
}
