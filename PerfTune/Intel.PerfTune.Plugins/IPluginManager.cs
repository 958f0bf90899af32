using System.Collections.Generic;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.Monitoring;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.Plugins
{
    /// <summary>
    /// Defines a plugin interface
    /// </summary>
    public interface IPluginManager
    {
        /// <summary>
        /// Initializes the plugin
        /// </summary>
        void Init();

        /// <summary>
        /// Dictionary associating KnobIDs to exceptions thrown during knob intialization
        /// </summary>
        IDictionary<KnobID, string> InitErrors { get; }

        /// <summary>
        /// Collection of Knobs, indexed by KnobID
        /// </summary>
        IDictionary<KnobID, Knob> Knobs { get; }                

        /// <summary>
        /// Fetches a Knob by its identifier
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Knob or null</returns>
        Knob GetKnob(KnobID id);

        /// <summary>
        /// List of plugin monitoring implementations
        /// </summary>
        IList<IMonitoringImpl> Monitors { get; }           
    }
   /// <summary>
   /// Callback type taking only the sender, as used for initialization-complete notifications.
   /// </summary>
   public delegate void DelegateCommandHandler(object sender);
   /// <summary>
   /// Exposes the reverse of the ItemId-to-KnobID table; each KnobID must be unique for the
   /// reversal to succeed.
   /// </summary>
   public interface IKnobAssociations
   {
       /// <summary>
       /// Gets the correspondance between ItemIds specified by VDCP and KnobIDs used by PerfTune
       /// </summary>
       IDictionary<KnobID, ItemId> ItemIdAssociations {get;}
   }
   /// <summary>
   /// NOT_SUPPORTED is never assigned in the shown code; completion checks only for
   /// NOT_INITIALIZED.
   /// </summary>
   public enum InitStatus { INITIALIZED, NOT_INITIALIZED, NOT_SUPPORTED }
}
