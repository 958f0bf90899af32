/*
 * Declares the profile contract that extends IXmpProfile with cloning and equality against any
 * IXmpProfile. Per-setting values are keyed by XmpProfileSettings and typed as any IComparable. A
 * value can be held in the profile alone, or tied to an IParameterInput through AddBinding.
 * Clone(bool) chooses whether a copy keeps those bindings.
 */
using System;
using Intel.GenericParameters.Input;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    /// <summary>
    /// extending the capabilities of an IXmpProfile
    /// add to ability to bind input and output
    /// passes from the parameters to the profile by update
    /// </summary>
    interface IBindableXmpProfile : IXmpProfile, ICloneable, IEquatable<IXmpProfile>
    {
        bool IsBindableProfile { get; }
        /// <summary>
        /// The only flag with a setter, so code outside the profile can change it.
        /// </summary>
        bool IsUnsupportedProfile { get; set; }
        /// <summary>
        /// Read-only, so it can only report bindings that were added through AddBinding.
        /// </summary>
        bool ContainsBindings { get; }

        /// <summary>
        /// clone with option for without bindings
        /// </summary>
        object Clone(bool bindable);

        /// <summary>
        /// add a binding
        /// </summary>
        void AddBinding<T>(XmpProfileSettings setting, IParameterInput<T> parameter, T value) where T : IComparable;

        /// <summary>
        /// sets a value in a profile without sending to an output parameter
        /// </summary>
        void SetProfileValue<T>(XmpProfileSettings setting, T value) where T : IComparable;

        /// <summary>
        /// Takes the same setting key and IComparable constraint as SetProfileValue.
        /// </summary>
        void SetPlatformValue<T>(XmpProfileSettings setting, T value) where T : IComparable;

        /// <summary>
        /// gets a value from the profile
        /// </summary>
        T GetProfileValue<T>(XmpProfileSettings setting) where T : IComparable;

        /// <summary>
        /// return yes if profile has data for setting
        /// </summary>
        bool ContainsProfileValue(XmpProfileSettings setting);

        /// <summary>
        /// A method rather than a property, unlike the flags above.
        /// </summary>
        bool IsActive();

        /// <summary>
        /// propose this profile for tuning
        /// </summary>
        void ProposeProfile();
    }
}
