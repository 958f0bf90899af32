using System.Threading;
using ChipsetAccessLib;
using Intel.PerfTune.Watchdog;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    public class WatchdogTests
    {
        [Fact]
        public void InitReportsTheTimeoutTheTimerRecorded()
        {
            // Armed (as the firmware does at boot) and never pinged: the timer runs out.
            new ChipsetWDTControlClass().WdtStart(1000, 0);
            Thread.Sleep(1300);

            var watchdog = new Watchdog();
            watchdog.Init();
            Assert.Equal(WatchdogStatus.TimeoutOccurred, watchdog.Status & WatchdogStatus.TimeoutOccurred);

            // Init clears the record, so the next start reports none.
            var next = new Watchdog();
            next.Init();
            Assert.Equal((WatchdogStatus)0, next.Status & WatchdogStatus.TimeoutOccurred);
        }
    }
}
