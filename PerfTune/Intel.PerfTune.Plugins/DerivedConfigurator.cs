using System.Collections.Generic;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Plugins
{
    /// <summary>
    ///   This class stores templates for and adds all the derived knobs defined by these plugins.
    /// </summary>
    public static class DerivedConfigurator
    {
        /// <summary>
        ///   A set of native knobs and the requisite data from which to compose the target of interest as a speed knob.
        /// </summary>
        static Dictionary<KnobID, KnobID[]> speedKnobIds = new Dictionary<KnobID, KnobID[]>
            {
                { new KnobID("MaxNonTurboCPUSpeed"), new KnobID[] { new KnobID("HostClockFrequency"), new KnobID("MaxNonTurboRatio") } },
                { new KnobID("MaxTurboCPUSpeed"), new KnobID[] { new KnobID("HostClockFrequency"), new KnobID("MaxTurboRatio1Core") } },
                { new KnobID("QPISpeed"), new KnobID[] { new KnobID("HostClockFrequency"), new KnobID("QPIMultiplier") } },
                { new KnobID("MemorySpeed"), new KnobID[] { new KnobID("HostClockFrequency"), new KnobID("MemoryMultiplier") } },
                { new KnobID("UncoreSpeed"), new KnobID[] { new KnobID("HostClockFrequency"), new KnobID("UncoreMultiplier") } }
            };

        /// <summary>
        ///   Configures the passed dictionary with knobs conforming to given templates.
        /// </summary>
        public static void Configure(IKnobConfigurator configurator, ref IDictionary<KnobID, Knob> knobs)
        {
            // A speed knob is added only when Initialize accepts the current knob set. Add throws
            // if the id is already present, so each speed id must be new.
            foreach (var speedKnob in speedKnobIds)
            {
                KnobConfiguration kc = configurator.GetConfiguration(speedKnob.Key);
                SpeedKnob sk = new SpeedKnob(kc, speedKnob.Value);
                if (sk.Initialize(knobs))
                {
                    knobs.Add(speedKnob.Key, sk);
                }
            }

            // A native PCIFreq knob takes priority, and the derived one is created only when it is
            // absent.
            KnobID pciFreqID = new KnobID("PCIFreq");
            if (!knobs.ContainsKey(pciFreqID))
            { // If the native knob is missing, provide a virtual one.
                PCIDerivedKnob edk = new PCIDerivedKnob(configurator.GetConfiguration(pciFreqID));
                if (edk.Initialize(knobs))
                {
                    knobs.Add(pciFreqID, edk);
                }
            }
        }
    } // end static class
} // end namespace
