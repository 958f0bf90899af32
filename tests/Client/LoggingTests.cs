/*
 * Checks that FeatureUsageLog counts each feature name across LogFeatureUsage calls, writes the
 * counts to an XML file under the logs folder and resumes from that file when it is read again,
 * and that LoggingManager.Post returns null for every AlertType. The feature test reads the file
 * back with XmlSerializer directly, so it checks the stored form and not only the in-memory
 * counts.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Intel.SELRITIA.Logging;
using Xunit;

namespace Intel.SELRITIA.Tests.Client
{
    public class LoggingTests
    {
        [Fact]
        public void FeatureUsageIsCountedWrittenAndReadBack()
        {
            // The folder the code composes from the base directory (the test host's has no
            // trailing separator).
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "logs");
            // The name App passes (Settings.FeatureUseLogFileName): LogFeatureUsage writes under it.
            string name = "FeatureLog.xml";
            string written = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + name;
            // File.Delete does not throw when the file is missing, so the test starts from no
            // stored counts whether or not an earlier run left a file.
            File.Delete(written);

            // Reading before any write loads the just-deleted log, so the counts below start at
            // zero.
            FeatureUsageLog.ReadFeatureUsageLog(name);
            FeatureUsageLog.LogFeatureUsage("Tuning");
            FeatureUsageLog.LogFeatureUsage("Tuning");
            FeatureUsageLog.LogFeatureUsage("Monitoring");

            // No save call is made, so each LogFeatureUsage call must write the file itself: two
            // "Tuning" calls give 2 and one "Monitoring" call gives 1.
            Assert.True(File.Exists(written));
            FeatureUsageLog read;
            using (var reader = new StreamReader(written))
            {
                read = (FeatureUsageLog)new XmlSerializer(typeof(FeatureUsageLog)).Deserialize(reader);
            }
            Assert.Equal(2, Array.Find(read.Features, f => f.FeatureName == "Tuning").UsageCount);
            Assert.Equal(1, Array.Find(read.Features, f => f.FeatureName == "Monitoring").UsageCount);

            // Reading the file back goes on counting from what was stored.
            FeatureUsageLog.ReadFeatureUsageLog(name);
            FeatureUsageLog.LogFeatureUsage("Tuning");
            using (var reader = new StreamReader(written))
            {
                read = (FeatureUsageLog)new XmlSerializer(typeof(FeatureUsageLog)).Deserialize(reader);
            }
            // The 2 stored "Tuning" uses plus one more call give 3.
            Assert.Equal(3, Array.Find(read.Features, f => f.FeatureName == "Tuning").UsageCount);

            // A corrupt file is read as an empty log, and the next write replaces it.
            File.WriteAllText(written, "<FeatureUsageLog><Features>");
            FeatureUsageLog.ReadFeatureUsageLog(name);
            FeatureUsageLog.LogFeatureUsage("Tuning");
            using (var reader = new StreamReader(written))
            {
                read = (FeatureUsageLog)new XmlSerializer(typeof(FeatureUsageLog)).Deserialize(reader);
            }
            // The count restarts at 1 because nothing from the corrupt file was kept.
            Assert.Equal(1, Array.Find(read.Features, f => f.FeatureName == "Tuning").UsageCount);
        }

        [Fact]
        public void PostTakesEveryAlertType()
        {
            // Enum.GetValues yields each declared AlertType, so a newly added type is covered too.
            foreach (AlertType type in Enum.GetValues(typeof(AlertType)))
            {
                // Both overloads are checked, the one taking a message string and the one taking
                // an exception.
                Assert.Null(LoggingManager.Post(type, "title", "message"));
                Assert.Null(LoggingManager.Post(type, "title", new InvalidOperationException("x")));
            }
        }
    }
}
