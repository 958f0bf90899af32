using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// This interface serves as a point of contact for
    /// Automated tuning functionality.
    /// </summary>
    public interface IAutoTuneManager
    {
        /// <summary>
        /// Scripts that can be started; their IDs are the scriptID values passed to Start.
        /// </summary>
        IList<IAutoTuneScript> Scripts { get; }
        /// <summary>
        /// Whether automatic tuning can be used at all.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// True while a session runs; RunningScriptID then names its script.
        /// </summary>
        bool IsRunning { get; }
        string RunningScriptID { get; }

        /// <summary>
        /// Start the selected auto tune script
        /// </summary>
        /// <param name="scriptID">Auto Tune script ID</param>
        /// <param name="durationID">duration identifier</param>
        /// <param name="voltageID">voltage specification identifier</param>
        /// <param name="configuration">tuning configuration</param>
        void Start(String scriptID, String durationID, String voltageID, IDictionary<String, String> configuration);

        /// <summary>
        /// Start the selected auto tune script with a single observer
        /// </summary>
        /// <param name="o">auto tune observer</param>
        /// <param name="scriptID">Auto Tune script ID</param>
        /// <param name="durationID">duration identifier</param>
        /// <param name="voltageID">voltage specification identifier</param>
        /// <param name="configuration">tuning configuration</param>
        void Start(IAutoTuneObserver o, String scriptID, String durationID, String voltageID, IDictionary<String, String> configuration);

        /// <summary>
        /// Resume the attached process.
        /// </summary>
        void Resume(IAutoTuneObserver o);

        /// <summary>
        /// Get the current status of an ongoing tuning session.
        /// Use this method only to display status between statistic sampling
        /// (or when no tests are running) as it will call sampling callbacks whenever
        /// test callbacks are not being made.
        /// </summary>
        /// <returns></returns>
        IAutoTuneStatus GetAutoTuneStatus();

        /// <summary>
        /// Stop the ongoing session.
        /// </summary>
        void Stop();

        /// <summary>
        /// Subscribe to informational messages from the auto tune
        /// </summary>
        /// <param name="o">observer to subscribe</param>
        void Subscribe(IAutoTuneObserver o);

        /// <summary>
        /// Unsubscribe from informational messages from the auto tune
        /// </summary>
        /// <param name="o">observer to unsubscribe</param>
        void Unsubscribe(IAutoTuneObserver o);

        /// <summary>
        /// Uses the test information metadata to look for stages
        /// </summary>
        /// <param name="scriptID">test name</param>
        /// <param name="durationID">tuning duration</param>
        /// <param name="voltageID">model id</param>
        /// <param name="configuration">identifier options</param>
        /// <returns></returns>
        IList<string> GetStageList(string scriptID, string durationID, string voltageID, IDictionary<String, String> configuration);

        /// <summary>
        /// get voltage limits for returned queries
        /// </summary>
        /// <param name="scriptID">script identifier for limits</param>
        /// <param name="durationID">script duration id of limits</param>
        /// <param name="voltageID">script voltage</param>
        /// <param name="configuration">limit configuration</param>
        /// <returns></returns>
        IDictionary<String, decimal> GetVoltageLimits(string scriptID, string durationID, string voltageID, IDictionary<String, String> configuration);

        /// <summary>
        /// Gets an XDocument that contains the current profile.
        /// This method carries the end assumption that no daemon
        /// is currently tuning the system.
        /// </summary>
        /// <returns></returns>
        XDocument GetCurrentProfileXmlDoc();
    }
}
