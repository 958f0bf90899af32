/*
 * Checks that the client's Preferences track unsaved changes, and that SystemData keeps what an
 * IDataProvider returns. Reset returns unsaved values to the last saved ones, while
 * RestorePreferences loads the defaults and leaves them unsaved. The class shares the "Client
 * settings" collection with SettingsTests, so the two never change the stored settings at the same
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Intel.SELRITIA.Communication;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.SystemInformation;
using Xunit;

namespace Intel.SELRITIA.Tests.Client
{
    [Collection("Client settings")]
    public class ModelTests
    {
        [Fact]
        public void PreferencesAreHeldUntilSavedUnderThePreferencesKey()
        {
            // Defaults are saved first so that the test begins from a known stored state.
            Preferences.Preferences.RestorePreferences();
            Preferences.Preferences.SavePreferences();
            Assert.False(Preferences.Preferences.IsDirty());

            Preferences.Preferences.TemperatureUnit = TemperatureUnit.Fahrenheit;
            Assert.True(Preferences.Preferences.IsDirty());
            Preferences.Preferences.Reset();
            Assert.Equal(TemperatureUnit.Celsius, Preferences.Preferences.TemperatureUnit);

            Preferences.Preferences.TemperatureUnit = TemperatureUnit.Fahrenheit;
            Preferences.Preferences.WarningsEnabled = false;
            Preferences.Preferences.SavePreferences();
            Assert.False(Preferences.Preferences.IsDirty());
            // The enum is stored by its name.
            Assert.Equal("Fahrenheit", Preferences.Preferences.GetRegistryValue("TemperatureUnit"));
            Preferences.Preferences.Reset();
            // Reset goes back to the saved value, false, and not to the default.
            Assert.False(Preferences.Preferences.WarningsEnabled);

            Preferences.Preferences.RestorePreferences();
            // RestorePreferences brings back the defaults (WarningsEnabled true) without saving
            // them, so the preferences are dirty until the next save.
            Assert.True(Preferences.Preferences.IsDirty());
            Assert.True(Preferences.Preferences.WarningsEnabled);
            Preferences.Preferences.SavePreferences();
        }

        /// <summary>
        /// The new methods hide the WMIDataProvider ones; re-implementing IDataProvider makes calls
        /// through the interface reach them.
        /// </summary>
        private class Provider : WMIDataProvider, IDataProvider
        {
            public new Dictionary<string, string> GetOperatingSystemData()
            {
                return new Dictionary<string, string> { { "Caption", "OS" }, { "TotalVisibleMemorySize", "4194304" } };
            }

            public new ArrayList GetMemoryData()
            {
                return new ArrayList { new Dictionary<string, string> { { "Size", "2147483648" }, { "MemoryType", "21" } } };
            }
        }

        [Fact]
        public void SystemDataKeepsWhatTheProviderReads()
        {
            // Under Mono WMI is not there: those parts stay at the default error value.
            SystemData.Initialize(new Provider());

            Assert.True(SystemData.Initialized);
            Assert.Equal(Environment.ProcessorCount, SystemData.ProcessorCount);
            Assert.Equal("OS", SystemData.OperatingSystemDescription);
            // 4194304 in TotalVisibleMemorySize gives 4.0, that is 4194304 / 1024 / 1024.
            Assert.Equal(4.0, SystemData.SystemMemory);
            // 2147483648 bytes gives "2.0 GB"; the MemoryType code 21 is expected as "DDR-2".
            Assert.Equal("2.0 GB", SystemData.MemoryDataList[0].GBSize);
            Assert.Equal("DDR-2", SystemData.MemoryType);
            Assert.Equal("N/A", SystemData.BoardName);
        }
    }
}
