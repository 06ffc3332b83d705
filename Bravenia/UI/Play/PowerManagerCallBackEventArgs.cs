/*
 * Defines the three power event kinds and the event arguments that carry one; the kind is fixed
 * when the arguments are constructed and can only be read afterwards.
 */
using System;

namespace Bravenia.UI.Play
{
    /// <summary>
    /// 電源イベントの種類
    /// </summary>
    public enum PowerCodes
    {
        SleepOn,
        SleepRecover,
        ShutDownOn
    }

    /// <summary>
    /// 通知された電源イベント
    /// </summary>
    public class PowerManagerCallBackEventArgs : EventArgs
    {
        private PowerCodes m_powerCode;

        public PowerManagerCallBackEventArgs(PowerCodes powerCode)
        {
            m_powerCode = powerCode;
        }

        public PowerCodes PowerCode
        {
            get { return m_powerCode; }
        }
    }
}
