/*
 * Checks that the knob and monitor metadata managers, once initialized, answer lookups by numeric
 * id with the names, units and ids of their embedded entries, and return false for an id they do
 * not hold.
 */
namespace XtuTests
{
    using BravaRex.Common;
    using MineMex.XtuMetadata;
    using Xunit;

    public class MetadataTests
    {
        [Fact]
        public void KnobMetadataLoadsTheEmbeddedControlsListsAndXmpEntries()
        {
            // Initialize runs before any TryGetKnob call, because the lookups below depend on the
            // entries it loads.
            var knobs = new KnobMetadataManager();
            knobs.Initialize();

            Assert.True(knobs.TryGetKnob(34, out KnobMetadata voltage));
            Assert.Equal("Processor Core Voltage Override", voltage.Name);
            Assert.Equal("mV", voltage.Units);

            // knoblist entries take their ids from ControlIdHelper by list name; the third is pluralized
            Assert.True(knobs.TryGetKnob(ControlIdHelper.CoreMaxTurboRatio[0], out KnobMetadata first));
            Assert.Equal("1 Active Performance Core Ratio Limit", first.Name);
            Assert.True(knobs.TryGetKnob(ControlIdHelper.CoreMaxTurboRatio[1], out KnobMetadata second));
            Assert.Equal("2 Active Performance Cores Ratio Limit", second.Name);

            // The number computed for Vdd, DIMM 1 and profile 3 finds the entry whose Id reads
            // Vdd:Dimm1Profile3, so the computed id and the list entry agree.
            Assert.True(knobs.TryGetKnob(ControlIdHelper.GetXmpControlId(XmpControls.Vdd, 1, 3), out KnobMetadata xmp));
            Assert.Equal("Vdd:Dimm1Profile3", xmp.Id);
            Assert.Equal("V", xmp.Units);
            // An id with no entry makes TryGetKnob return false rather than throw.
            Assert.False(knobs.TryGetKnob(123456, out _));
        }

        [Fact]
        public void MonitorMetadataLoadsTheEmbeddedMonitors()
        {
            var monitors = new MonitorMetadataManager();
            monitors.Initialize();

            Assert.True(monitors.TryGetMonitor(5, out MonitorMetadata frequency));
            Assert.Equal("Processor Core Frequency", frequency.Name);
            // Id 25 resolves to a per-core temperature entry, while 999 resolves to nothing.
            Assert.True(monitors.TryGetMonitor(25, out MonitorMetadata temperature));
            Assert.Equal("Core 9 Temperature", temperature.Name);
            Assert.False(monitors.TryGetMonitor(999, out _));
        }
    }
}
