/*
 * Exposes the thermal operating mode as a byte-valued knob and, when the mode changes, toggles
 * which other knobs are enabled. CoolingKnobs.Create builds it for THERMAL_MODE and calls
 * Initialize. The constructor hooks ResolveCoolingMode in as the dependency resolver, so it runs
 * against a shared State that holds all knobs.
 */
using Intel.GenericParameters.Input;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs
{
    public class CoolingModeKnob : VanillaKnob
    {
        public CoolingModeKnob(KnobConfiguration config) : base(config) 
        {
            ResolveDependencies = new DependencyResolver(ResolveCoolingMode);
        }

        public bool Initialize(ItemId id, IInitializedHecetaOperatingModeSetting initset)
        {
            if (initset == null)
            {
                return false;
            }

            initSetting = initset;
            ID = id;
            Data.Boot = new KnobValue(typeof(byte), initset.ValueOnBoot);                                // boot state for this element
            Data.Default = new KnobValue(typeof(byte), (byte)initset.SystemDefaultValue);               // default value for boot parameter (e.g. NV_Default)
            // Active is read from the discrete ThermalControlMode view of the setting rather than
            // from the generic Value, and is narrowed to a byte like Boot and Default.
            Data.Active = new KnobValue(typeof(byte), (byte)((IParameterInputDiscrete<ThermalControlMode>)initset).Value);  // actively committed value (e.g. NV_Written).
            Data.Proposed = null;                                                                       // temporary proposed values
            UseFormattedDisplayString(ref Data.Boot);
            UseFormattedDisplayString(ref Data.Default);
            UseFormattedDisplayString(ref Data.Active);
            Data.Settable = initset.IsValueWritable;
            Data.RebootRequired = initset.IsRebootRequired;
            Data.ApplyOnly = !initset.CommitSupported;

            if (initset != null)
            {
                // An explicit cast, so a setting that is not an IInitializedDiscreteSetting throws
                // InvalidCastException instead of leaving the list empty.
                var inits = (IInitializedDiscreteSetting)initset;

                // Each supported mode is narrowed to a byte. Null entries are logged and skipped,
                // so the list can be shorter than the source.
                foreach (var svalue in inits.SupportedValues)
                {
                    if (svalue == null)
                    {
                        LoggerBase<Instrumentation.Core.Logger>.TraceWarn("Null SupportedValues entry in IInitializedDiscreteSetting");
                        continue;
                    }

                    var val = new KnobValue(typeof(byte), (byte)svalue);
                    UseFormattedDisplayString(ref val);

                    Data.SupportedValues.Add(val);
                }
            }

            return true;
        }

        public void ResolveCoolingMode(ref State state)
        {
            // Nothing changes when this knob is absent from the state. Because Proposed wins over
            // Active, a pending change drives the enabling before it is activated.
            if (state.Knobs.ContainsKey(Data.Configuration.ID))
            { 
                // Use the proposed value if it exists, otherwise use the active
                var manualMode = (state.Knobs[Data.Configuration.ID].Proposed ?? state.Knobs[Data.Configuration.ID].Active).BooleanValue;

                // When the mode value is true, knobs whose Mode property is Automatic become
                // enabled and Manual ones disabled; when it is false, the reverse. Knobs without a
                // Mode property, or with another Mode value, keep their Enabled flag.
                foreach (var knobData in state.Knobs.Values)
                {
                    if (knobData.Configuration.Properties.ContainsKey("Mode"))
                    {
                        switch (knobData.Configuration.Properties["Mode"])
                        {
                            case "Manual":
                                knobData.Enabled = !manualMode;
                                break;
                            case "Automatic":
                                knobData.Enabled = manualMode;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
}
