using Intel.SELRITIA.Preferences;
using Xunit;

namespace Intel.SELRITIA.Tests.Client
{
    public class SettingsTests
    {
        [Fact]
        public void UserSettingsRoundTripThroughSave()
        {
            Settings.Default.SurveyAvailableUrl = "file:///survey";
            Settings.Default.SurveyAvailableVersion = 2.5;
            Settings.Default.Save();

            var read = new Settings();
            Assert.Equal("file:///survey", read.SurveyAvailableUrl);
            Assert.Equal(2.5, read.SurveyAvailableVersion);
            Assert.Equal("XTUService", read.Global_PerfTuneServiceName);

            Settings.Default.Reset();
        }
    }
}
