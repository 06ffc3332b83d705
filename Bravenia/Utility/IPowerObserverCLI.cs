/*
 * Observer that PowerManager.Attcach adds to its notify list; Notify's bool marshals as one byte.
 */
using System.Runtime.InteropServices;
namespace Bravenia.Utility
{
    public interface IPowerObserverCLI
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool Notify(uint wParam);

        string GetModelName();

        void SleepOn();
        void SleepRecover();
        void ShutDownOn();
    }
}
