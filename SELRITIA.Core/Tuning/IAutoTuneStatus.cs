/*
 * Status of an auto-tune session, as returned by IAutoTuneManager.GetAutoTuneStatus: its state,
 * the input it was started with, a log, elapsed and remaining time for the session and the current
 * task, and descriptions of the current task and stage.
 */
using System;
using System.Collections.Generic;

namespace Intel.SELRITIA.Tuning
{
    public enum AutoTuneStatusEnum
    {
        Successful,
        Failed,
        Canceled,
        Running,
        Unknown,
        Stopping

    }

    public interface IAutoTuneStatus
    {

        AutoTuneStatusEnum AutoTuneStatusEnum { get; }

        IAutoTuneInput AutoTuneInput { get; }
        IList<IAutoTuneLogItem> Log { get; }
        string SessionID { get; }
        TimeSpan ElapsedTime { get; }
        DateTime SessionStartedDateTime { get; }

        TimeSpan CurrentSessionTimeRemaining { get; }

        TimeSpan CurrentTaskTimeRemaining { get; }

        string CurrentTaskDescription { get; }

        string CurrentStageDescription { get; }
    }
}
