/*
 * Builds a read-only snapshot of an auto-tune session from either a progress event or a completion
 * event from the remoting boundary. Both constructors wrap the input through AutoTuneInput and
 * build the log through AutoTuneLogItem.BuildLog. A progress snapshot takes its status from the
 * caller and its live timings and descriptions from the event. A completion snapshot derives its
 * status from the result and blanks the fields that only describe a running session.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    class AutoTuneStatus : IAutoTuneStatus
    {
        /// <summary>
        /// Each field holds the event the snapshot was built from, and the other one is set to
        /// null, so after construction exactly one of the two is non-null.
        /// </summary>
        AutoTuneProgressChangedEventArgs _AutoTuneProgress;
        AutoTuneCompletedEventArgs _AutoTuneCompleted;

        #region Public Constructors

        /// <summary>
        /// ElapsedTime is not set here, so progress snapshots report TimeSpan.Zero for it.
        /// </summary>
        public AutoTuneStatus(AutoTuneProgressChangedEventArgs autoTuneProgress, AutoTuneStatusEnum autoTuneStatus)
        {
            _AutoTuneProgress = autoTuneProgress;
            _AutoTuneCompleted = null;

            this.AutoTuneStatusEnum = autoTuneStatus;
            this.AutoTuneInput = new AutoTuneInput(autoTuneProgress.AutoTuneInput);
            this.Log = AutoTuneLogItem.BuildLog(autoTuneProgress.AutoTuneLog);
            this.CurrentSessionTimeRemaining = autoTuneProgress.CurrentSessionTimeRemaining;
            this.CurrentStageDescription = autoTuneProgress.CurrentStageDescription;
            this.CurrentTaskDescription = autoTuneProgress.CurrentTaskDescription;
            this.CurrentTaskTimeRemaining = autoTuneProgress.CurrentTaskTimeRemaining;
            this.SessionID = autoTuneProgress.AutoTuneSessionId;
            this.SessionStartedDateTime = autoTuneProgress.AutoTuneStarted;
        }

        /// <summary>
        /// The fields that only describe a running session, including SessionID, become zero spans
        /// and empty strings, so none of the string fields is null for a finished session.
        /// </summary>
        public AutoTuneStatus(AutoTuneCompletedEventArgs e)
        {
            _AutoTuneProgress = null;
            _AutoTuneCompleted = e;

            
            // Maps the result onto the local enum: Cancelled becomes Canceled, Succeeded becomes
            // Successful, Failed stays Failed, and any other value becomes Unknown.
            switch (e.Status)
            {
                case AutoTuneResultStatus.Cancelled:
                    this.AutoTuneStatusEnum = AutoTuneStatusEnum.Canceled;
                    break;
                case AutoTuneResultStatus.Failed:
                    this.AutoTuneStatusEnum = AutoTuneStatusEnum.Failed;
                    break;
                case AutoTuneResultStatus.Succeeded:
                    this.AutoTuneStatusEnum = AutoTuneStatusEnum.Successful;
                    break;
                default:
                    this.AutoTuneStatusEnum = AutoTuneStatusEnum.Unknown;
                    break;
            }
            
            this.ElapsedTime = e.ElapsedTime;
            this.AutoTuneInput = new AutoTuneInput(e.AutoTuneInput);
            this.Log = AutoTuneLogItem.BuildLog(e.Log);
            this.CurrentSessionTimeRemaining = new TimeSpan(0);
            this.CurrentStageDescription = string.Empty;
            this.CurrentTaskDescription = string.Empty;
            this.CurrentTaskTimeRemaining = new TimeSpan(0);
            this.SessionID = string.Empty;
            // The start time is kept from the event even for a finished session.
            this.SessionStartedDateTime = e.AutoTuneStarted;
        }

        #endregion

        #region Public IAutoTuneStatus Properties

        public AutoTuneStatusEnum AutoTuneStatusEnum 
        {
            get;
            private set;
        }

        public IAutoTuneInput AutoTuneInput
        {
            get;
            private set;
        }

        public IList<IAutoTuneLogItem> Log
        {
            get;
            private set;
        }

        public string SessionID
        {
            get;
            private set;
        }

        public TimeSpan ElapsedTime
        {
            get;
            private set;
        }

        public DateTime SessionStartedDateTime
        {
            get;
            private set;
        }

        public TimeSpan CurrentSessionTimeRemaining
        {
            get;
            private set;
        }

        public TimeSpan CurrentTaskTimeRemaining
        {
            get;
            private set;
        }

        public string CurrentTaskDescription
        {
            get;
            private set;
        }

        public string CurrentStageDescription
        {
            get;
            private set;
        }

        #endregion
    }
}
