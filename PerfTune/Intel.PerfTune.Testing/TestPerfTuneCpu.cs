/*
 * Defines the CPU stress test. It points the shared external-test runner at a stress executable
 * beside this assembly and turns each requested run time into that program's command line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Intel.PerfTune.Metadata;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Testing
{
    sealed class TestPerfTuneCpu : AbstractTestExternal
    {
        /// <summary>
        /// Added to the run time before the base loop kills the process: a 60 second run is killed
        /// once 63 seconds have passed since start, which passes the base's check that the actual
        /// run time reached 60 seconds.
        /// </summary>
        private const double CPU_TEST_INIT_TIME = 3.0;
        private const string CPU_TEST_EXEC_NAME = "PerfTuneStressTest.exe";
        private const string CPU_TEST_ID = "CpuStressTest";
        private const string CPU_TEST_CATEGORY_PATH = "Processor";
        private const double CPU_TEST_UPDATE_INTERVAL = 5.0;


        public TestPerfTuneCpu(ITestUpdate update)
            : base(update)
        {
            IMetadataManager mdm = IoC.Resolve<IMetadataManager>();

            // Setup test object
            this.m_TestExecPath = Path.Combine(PathToExecutingAssembly, CPU_TEST_EXEC_NAME);
            this.m_InitTime = TimeSpan.FromSeconds(CPU_TEST_INIT_TIME);
            // Set as a pair, as the base requires: a test that is ended by a kill must ignore the
            // exit code and keep a zero exit margin.
            this.m_RequiresClosing = true;
            this.m_IgnoreReturnValue = true;
            this.m_ProgressUpdateInterval = TimeSpan.FromSeconds(CPU_TEST_UPDATE_INTERVAL);

            this.m_TestData = new TestData();
            this.m_TestData.ID = new TestID(CPU_TEST_ID);
            this.m_TestData.Category = mdm.GetMetadataCategory(CPU_TEST_CATEGORY_PATH);

            this.m_TestData.Metadata = new Dictionary<string, string>();
            this.m_TestData.Metadata.Add("Name", mdm.L10nLookup("Testing.CpuStressTest.Name"));
            this.m_TestData.Metadata.Add("Desc", mdm.L10nLookup("Testing.CpuStressTest.Desc"));
            this.m_TestData.Configuration = null;
        }

        public override void Configure(string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config)
        {
            if (runTime == null || runTime == TimeSpan.Zero)
            {
                throw new InvalidOperationException("This CPU stress test requires a non-zero run time to be specified.");
            }

            this.m_UserState = userState;
            this.m_RunTime = runTime.Value;
            // Invariant culture keeps '.' as the decimal separator in the arguments. For 60
            // seconds, where CpuInfo.GetNumCpus() returns 4, the line is "CPU 60 4". The config
            // dictionary is not used.
            this.m_TestExecArgs = "CPU " + Convert.ToString(this.m_RunTime.TotalSeconds, CultureInfo.InvariantCulture) + " "
                                                  + Convert.ToString(CpuInfo.GetNumCpus(), CultureInfo.InvariantCulture);
        }
    }
}
