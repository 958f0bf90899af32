/*
 * Defines the memory stress test. It runs the same executable as the CPU test, selects the memory
 * mode through the first argument and passes a fixed size value in place of a CPU count.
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
    sealed class TestPerfTuneMemory : AbstractTestExternal
    {
        // time in seconds that test_stress app expected to take the startup, so to get better tests resolution
        private const double MEM_TEST_INIT_TIME = 3.0;

        /// <summary>
        /// Becomes the TestID key in TestManager, so it has to differ from the CPU test's ID.
        /// </summary>
        private const string MEM_TEST_ID = "MemoryStressTest";
        private const string MEM_TEST_CATEGORY_PATH = "Memory";
        private const string MEM_TEST_EXEC_NAME = "PerfTuneStressTest.exe";
        /// <summary>
        /// 102400 * 4 = 409600; the same value is passed on every run.
        /// </summary>
        private const int MEM_TEST_DEFAULT_BUFF_SZ = 102400 * 4;
        private const double MEM_TEST_UPDATE_INTERVAL = 5.0;


        public TestPerfTuneMemory(ITestUpdate update)
            : base(update)
        {
            IMetadataManager mdm = IoC.Resolve<IMetadataManager>();
            
            // Setup test object
            this.m_TestExecPath = Path.Combine(PathToExecutingAssembly, MEM_TEST_EXEC_NAME);
            this.m_InitTime = TimeSpan.FromSeconds(MEM_TEST_INIT_TIME);
            this.m_RequiresClosing = true;
            this.m_IgnoreReturnValue = true;
            // Progress is reported every 5 seconds as elapsed time over run time, capped at 100:
            // 30 seconds into a 60 second run reports 50.
            this.m_ProgressUpdateInterval = TimeSpan.FromSeconds(MEM_TEST_UPDATE_INTERVAL);

            this.m_TestData = new TestData();
            this.m_TestData.ID = new TestID(MEM_TEST_ID);
            this.m_TestData.Category = mdm.GetMetadataCategory(MEM_TEST_CATEGORY_PATH);

            this.m_TestData.Metadata = new Dictionary<string, string>();
            this.m_TestData.Metadata.Add("Name", mdm.L10nLookup("Testing.MemoryStressTest.Name"));
            this.m_TestData.Metadata.Add("Desc", mdm.L10nLookup("Testing.MemoryStressTest.Desc"));
            this.m_TestData.Configuration = null;
        }

        public override void Configure(string userState, TimeSpan? runTime, IDictionary<ParamID, ValueID> config)
        {
            // Rejecting the run time here lets TestManager undo the registration and throw to the
            // caller, rather than the run failing later on its own thread.
            if (runTime == null || runTime == TimeSpan.Zero)
            {
                throw new InvalidOperationException("This memory stress test requires a non-zero run time to be specified.");
            }

            this.m_UserState = userState;
            this.m_RunTime = runTime.Value;
            // A 60 second run gives "MEM 60 409600". The config dictionary is ignored.
            this.m_TestExecArgs = string.Format(CultureInfo.InvariantCulture,
                                              "MEM {0} {1}",
                                              Convert.ToString(this.m_RunTime.TotalSeconds, CultureInfo.InvariantCulture),
                                              Convert.ToString(MEM_TEST_DEFAULT_BUFF_SZ, CultureInfo.InvariantCulture));
        }
    }
}
