using System;
using System.Globalization;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Knobs {
    /// <summary>
    /// Abstract class that can be specialized by any knob implementation
    /// </summary>
    public abstract class Knob {

        /// <summary>
        /// Delegate type that resolves value changes for a knob.
        /// Usually, a changed knob value may cause additional knob values to change. The dependency resolver consults the metadata rules to
        /// determine these additional changes. These changes are then written to the ChangeState. The ChangeExecutor then processes the
        /// ChangeState to actually apply the changes. Dependency resolvers may trigger additional changes to their own knob value (example:
        /// a coercion rule) or another knob value. This process is run iteratively, until a steady-state (no further changes) is reached.
        /// </summary>
        /// <param name="state">Contains the changes made on each iteration of the resolver, and the current knob values.</param>
        public delegate void DependencyResolver(ref State state);

        /// <summary>
        /// Dependency resolver instance that can be used to ResolveDependencies 
        /// </summary>
        public DependencyResolver ResolveDependencies = DefaultDependencyResolver;

        /// <summary>
        /// Delegate type that orders changes to knobs.
        /// </summary>
        /// <param name="state">Contains the changes made on each iteration of the resolver, and the current knob values.</param>
        public delegate void Orderer(ref State state);

        /// <summary>
        /// Orderer instance that can be used to Orderer changes.
        /// </summary>
        public Orderer Order = DefaultOrderer;

        /// <summary>
        /// A no-op, so a knob without its own resolver adds no follow-on changes and the iteration
        /// can settle at once.
        /// </summary>
        private static void DefaultDependencyResolver(ref State state) { }

        /// <summary>
        /// A no-op, so by default the order of changes in the state is left as it is.
        /// </summary>
        private static void DefaultOrderer(ref State state) { }

        /// <summary>
        /// Constructs a Knob.
        /// </summary>
        /// <param name="config">The configuration metadata describing the knob.</param>
        public Knob(KnobConfiguration config) {
            // Data is created here, so Data.Configuration is set before any subclass constructor
            // body runs.
            Data = new KnobData();
            Data.Configuration = config;
        }

        /// <summary>
        /// <see cref="KnobData"/>.
        /// </summary>
        public KnobData Data { get; set; }

        /// <summary>
        /// Checks whether the specified value valid for this knob,
        /// e.g. validating range, checking current system state, etc.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>True if the value is valid; otherwise false</returns>
        public abstract bool Validate(ValueID value);

        /// <summary>
        /// Always call before ActivateKnob to validate and prepare knob for actuation.  Failure should cause ActivateKnob to fail.
        /// ProposeKnob should not alter the state of the system and can be called repeatedly.
        /// </summary>
        public abstract void Propose(ValueID value);

        /// <summary>
        /// Applies/cancels the proposed change to the system, based on the commit flag.
        /// </summary>
        /// <param name="commit">True if the proposed change is to be applied, False otherwise.</param>
        public abstract void Activate(bool commit);

        /// <summary>
        /// Sets value.Display and also returns it. Without a "FormatString" metadata entry the
        /// plain value.ToString() is used.
        /// </summary>
        protected string UseFormattedDisplayString(ref KnobValue value) {
            string fmt = null;
            string display = string.Empty;
            if (Data.Configuration.Metadata.TryGetValue("FormatString", out fmt)) {
                // A format containing "|" is read as a list of choices indexed by the integer
                // value, e.g. "Off|On" gives "Off" for 0 and "On" for 1.
                if (fmt.Contains("|")) {
                    string[] fmtChoices = fmt.Split("|".ToCharArray());
                    // An index below zero or at or past the number of choices falls back to
                    // value.ToString() and logs a warning rather than throwing.
                    if (0 <= value.IntValue && fmtChoices.Length > value.IntValue) {
                        display = fmtChoices[value.IntValue];
                    } else {
                        Instrumentation.Core.Logger.TraceWarn("KnobValue (int){0} is outside the range of the Knob's FormatString {1}", value.IntValue, fmt);
                        display = value.ToString();
                    }
                } else {
                    // Any other format string is passed to KnobValue.ToString along with the
                    // current culture, so the output follows the user's locale.
                    display = value.ToString(fmt, CultureInfo.CurrentCulture);
                }
            } else {
                display = value.ToString();
            }

            return value.Display = display;
        }
    }
}
