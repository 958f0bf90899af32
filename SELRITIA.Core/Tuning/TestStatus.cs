/*
 * Converts test status from the remoting boundary into the local ITestStatus snapshot, set once in
 * the constructor. It accepts three forms: a polled status, a progress event and a completion
 * event.
 */
using System;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Tuning
{
    class TestStatus : ITestStatus
    {
        #region ITestStatus Members

        public TestStatus(Intel.PerfTune.RemotingBoundary2.ITestStatus testStatus)
        {
            // No error is recorded for a polled or in-progress test.
            this.Error = null;
            // The progress value decides the state: 99.5 gives Running, and 100 or more gives
            // Completed.
            this.Status = testStatus.ProgressPercentage < 100 ? TestStatusEnum.Running : TestStatusEnum.Completed;
            this.StatusDescription = testStatus.Status;
            this.TestID = testStatus.Test.ToString();
            this.ProgressPercentage = testStatus.ProgressPercentage;
            this.UserState = testStatus.UserState;
        }

        public TestStatus(TestProgressChangedEventArgs e)
        {
            this.Error = null;
            // A progress event always means Running, whatever the percentage.
            this.Status = TestStatusEnum.Running;
            this.StatusDescription = e.Status;
            this.TestID = e.Test.ToString();
            this.ProgressPercentage = e.ProgressPercentage;
            this.UserState = e.UserState;
        }

        public TestStatus(TestCompletedEventArgs e)
        {
            // The checks run in order, so a cancelled test that also carries an Error reports
            // Cancelled, and Failed wins over Pass. ProgressPercentage is left at 0 for completed
            // tests.
            if (e.Cancelled)
                this.Status = TestStatusEnum.Cancelled;
            else if (e.Error != null)
                this.Status = TestStatusEnum.Failed;
            else if (e.Pass)
                this.Status = TestStatusEnum.Passed;
            else
                this.Status = TestStatusEnum.Unknown;

            this.Error = e.Error;
            this.StatusDescription = e.Result;
            this.TestID = e.Test.ToString();
            this.UserState = e.UserState;
        }

        public Exception Error
        {
            get;
            private set;
        }

        public TestStatusEnum Status
        {
            get;
            private set;
        }

        public string StatusDescription
        {
            get;
            private set;
        }

        public string TestID
        {
            get;
            private set;
        }

        public double ProgressPercentage
        {
            get;
            private set;
        }

        public string UserState
        {
            get;
            private set;
        }

        #endregion
    }
}
