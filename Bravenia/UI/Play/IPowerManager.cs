/*
 * Declares a power-event source whose notification is started and stopped by its two methods and
 * delivered through PowerManagerCallBackEvent.
 */
namespace Bravenia.UI.Play
{
    /// <summary>
    /// 電源イベントの通知を開始・停止し、イベントとして渡す
    /// </summary>
    interface IPowerManager
    {
        void StartPowerManager();

        void StopPowerManager();

        void Dispose();

        event PowerManagerCallBackEventHandler PowerManagerCallBackEvent;
    }

    public delegate void PowerManagerCallBackEventHandler(object sender, PowerManagerCallBackEventArgs e);
}
