/*
 * Picks the power manager: the registry-driven one when the registry enable value is nonzero,
 * otherwise one that reads the operating system's power status.
 */
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.Power;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Power
{
    public static class PowerManageFactory
    {
        public static IPowerManager CreateInstance()
        {
            if (PowerManagerReg.IsEnabled)
                return new PowerManagerReg();
            else
                return new PowerManagerOS();
        }
    }
}
