/*
 * Checks that OnLinePlayPowerManager, once started, turns SystemPower broadcasts into
 * PowerManagerCallBackEvent codes: 0x4 gives SleepOn, 0x12 gives SleepRecover and EndSession gives
 * ShutDownOn.
 */
using System.Collections.Generic;
using Bravenia.UI.Play;
using Bravenia.Utility;
using Xunit;

namespace Bravenia.Tests
{
    public class UIPlayTests
    {
        [Fact]
        public void PowerEventsReachThePowerManagerEventUntilStopped()
        {
            OnLinePlayPowerManager manager = new OnLinePlayPowerManager();
            List<PowerCodes> codes = new List<PowerCodes>();
            manager.PowerManagerCallBackEvent += (sender, e) => codes.Add(e.PowerCode);

            manager.StartPowerManager();
            SystemPower.Broadcast(0x4);
            SystemPower.Broadcast(0x12);
            SystemPower.EndSession();
            manager.StopPowerManager();
            // This comes after StopPowerManager, so nothing is added and the list keeps three
            // codes.
            SystemPower.Broadcast(0x4);

            Assert.Equal(new List<PowerCodes> { PowerCodes.SleepOn, PowerCodes.SleepRecover, PowerCodes.ShutDownOn }, codes);
        }
    }
}
