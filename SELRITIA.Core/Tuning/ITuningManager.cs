using System;
using Intel.SELRITIA;
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// Manages tuning values by category; categories are read through the IObservable members.
    /// </summary>
    public interface ITuningManager : IObservable
    {

        /// <summary>
        /// Set when an applied or proposed value needs a reboot; see ITuningValue.IsRebootRequired
        /// and Reboot.
        /// </summary>
        bool IsRebootRequired { get; }
        /// <summary>
        /// Tells callers whether Propose would send anything new.
        /// </summary>
        bool HasChangesSinceLastProposal { get;  }

        /// <summary>
        /// Apply all tuning values and persist them.
        /// </summary>
        void Apply();

        /// <summary>
        /// get a list of supported values in this category
        /// </summary>
        /// <param name="s">category name to query</param>
        IList<ITuningValue> GetSupportedValues(string s);

        /// <summary>
        /// Propose changes to a category
        /// </summary>
        /// <param name="o">subscriber to solicit values from</param>
        void Propose(ITuningObserver o);
        /// <summary>
        /// Propose changes to a category
        /// </summary>
        /// <param name="o">subscriber to solicit values from</param>
        /// <param name="NeedActivate">Flag indicates the proposed profile need be immediately activated</param>
        void Propose(ITuningObserver o, bool NeedActivate);

        /// <summary>
        /// Reboot this system.
        /// </summary>
        void Reboot();

        /// <summary>
        /// Reset a category.
        /// </summary>
        /// <param name="categoryName">category name</param>
        void Reset(string categoryName);

        /// <summary>
        /// Reset all profiles to system defaults
        /// </summary>
        void ResetAll();

        /// <summary>
        /// Activate the tuning manager
        /// </summary>
        void Activate();

        /// <summary>
        /// Dirty means a category holds changes that have not been applied; DirtyInfo lists them.
        /// </summary>
        bool IsDirty(string categoryName);

        bool IsDirty();

        List<String> DirtyInfo(String categoryName);
    }
}
