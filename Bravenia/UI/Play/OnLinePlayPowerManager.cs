/*
 * Relays power events from the Utility PowerManager to subscribers of PowerManagerCallBackEvent.
 * StartPowerManager registers this object as an observer and StopPowerManager removes it, so calls
 * should be paired. While registered, the SleepOn, SleepRecover and ShutDownOn callbacks each
 * raise the event with their matching PowerCodes value.
 */
using Bravenia.Utility;

namespace Bravenia.UI.Play
{
    /// <summary>
    /// Powermanagerをコントロール
    /// </summary>
    class OnLinePlayPowerManager : IPowerObserverCLI,IPowerManager
    {
        /// <summary>
        /// Set once in the constructor; Start and Stop both act on this same instance.
        /// </summary>
        private Bravenia.Utility.PowerManager m_powerManager;
        public OnLinePlayPowerManager()
        {
            // Powermanagerをコントロールする
            m_powerManager = Bravenia.Utility.PowerManager.GetPowermanager();
        }
        public void StartPowerManager()
        {
            // 通知の開始
            m_powerManager.Attcach(this);
          
        }

        public void Dispose()
        {
        }

        public void StopPowerManager()
        {
            m_powerManager.Detach(this);
        }

        public bool Notify(uint wParam)
        {
            // Ignores wParam and always reports true.
            return true;
        }

        #region IPowerObserverCLI メンバ

        /// <summary>
        /// モデル名を通知
        /// </summary>
        public string GetModelName()
        {
            // Supplies an empty model name.
            return "";
        }

        public void SleepOn()
        {
            // The null check keeps the callback from throwing when nobody has subscribed; the same
            // guard appears in each callback below.
            if (this.PowerManagerCallBackEvent != null)
            {
                this.PowerManagerCallBackEvent(this, new PowerManagerCallBackEventArgs(PowerCodes.SleepOn));
            }

        }

        public void SleepRecover()
        {
            if (this.PowerManagerCallBackEvent != null)
            {
                this.PowerManagerCallBackEvent(this, new PowerManagerCallBackEventArgs(PowerCodes.SleepRecover));
            }
        }

        public void ShutDownOn()
        {
            if (this.PowerManagerCallBackEvent != null)
            {
                this.PowerManagerCallBackEvent(this, new PowerManagerCallBackEventArgs(PowerCodes.ShutDownOn));
            }

        }
        #endregion

        #region IPowerManager メンバ


        public event PowerManagerCallBackEventHandler PowerManagerCallBackEvent;

        #endregion


    }
}
