/*
 * Checks that a newly built metadata manager supplies knob configurations, localized strings and
 * categories. The first test registers the manager in the container before it creates and
 * initialises the knob configurator. The second test calls the manager directly, with nothing
 * registered.
 */
using System;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    public class MetadataTests
    {
        [Fact]
        public void KnobConfigurationsComeFromTheShippedMetadata()
        {
            IoC.RegisterInstance<IMetadataManager>(new MetadataManager());
            var configurator = new KnobConfigurator();
            configurator.Init();

            KnobConfiguration turbo = configurator.GetConfiguration(new KnobID("TurboModeEnable"));
            Assert.Equal("ProcessorPalette", turbo.Category.Path);
            Assert.Equal(1UL, turbo.Category.Order);
            Assert.Equal("Disabled|Enabled", turbo.Metadata["FormatString"]);
            Assert.True(turbo.Metadata.ContainsKey("EISTDependency"));
            // An unknown knob ID makes GetConfiguration throw NotSupportedException instead of
            // returning an empty configuration.
            Assert.Throws<NotSupportedException>(() => configurator.GetConfiguration(new KnobID("NoSuchKnob")));
        }

        [Fact]
        public void StringsAndCategoriesFallBackToTheirKeys()
        {
            var metadata = new MetadataManager();
            Assert.Equal("Processor Stress Test", metadata.L10nLookup("Testing.CpuStressTest.Name"));
            // A key with no localized text comes back unchanged. A category missing from the
            // metadata has a null Order. A null XML source gives an empty result rather than an
            // exception.
            Assert.Equal("No.Such.Key", metadata.L10nLookup("No.Such.Key"));
            Assert.Null(metadata.GetMetadataCategory("Elsewhere").Order);
            Assert.Empty(metadata.ReadXmlMetadata(null));
        }
    }
}
