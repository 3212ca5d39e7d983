/*
 * Exercises RemoteFLR against a SimulatedFlr, which the tests pass in both as the server library
 * and as the instrument it reports on. Each test builds a fresh simulator with its own id, wraps
 * it in a RemoteFLR, and then alternates between changing the simulator or calling control methods
 * and asserting what RemoteFLR reports. Most live status reaches RemoteFLR only after the shared
 * StatusCollator singleton is polled, so the tests follow a set, Refresh, assert order.
 * Configuration values such as versions and serial number are read without a poll.
 */
using System;
using System.Threading;
using System.Xml;
using Talrelor.ACQUITY;
using Talrelor.ACQUITY.Remote;
using Talrelor.ACQUITY.Simulation;
using Talrelor.Console.Common.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Part 003: RemoteFLR on the simulated FLR instrument.</summary>
    public class Part003Tests
    {
        /// <summary>
        /// Subclass that exposes the protected Initialize call, so a test can run initialization
        /// again after the constructor failed to read the configuration.
        /// </summary>
        private class RetryingFLR : RemoteFLR
        {
            public RetryingFLR(IServerLib lib, string id) : base(lib, id) { }
            /// <summary>
            /// Passes null as the first argument and reuses the simulator id, as a second
            /// connection attempt on the same object.
            /// </summary>
            public void Retry(string id) { Initialize(null, id); }
        }

        /// <summary>
        /// Shared counter across all tests, so each simulator gets a distinct id.
        /// </summary>
        private static int next;
        /// <summary>
        /// Interlocked.Increment keeps ids unique even when tests call this from several threads at
        /// once. The tests expect the part of the id before '#' to become the InstrumentType.
        /// </summary>
        private static SimulatedFlr Sim() { return new SimulatedFlr("A30-FL#R" + Interlocked.Increment(ref next)); }

        private static RemoteFLR Connect(out SimulatedFlr sim)
        {
            sim = Sim();
            var flr = new RemoteFLR(sim, sim.Id);
            // Polls once right after construction, so status-based properties already hold the
            // simulator's starting state when a test begins its asserts.
            StatusCollator.TheCollator.PollAll();
            return flr;
        }

        /// <summary>
        /// Must follow every simulator change or control call whose effect is read back through
        /// status properties. Without it the asserts would see the previous poll.
        /// </summary>
        private static void Refresh() { StatusCollator.TheCollator.PollAll(); }

        [Fact]
        public void Connect_ReadsThePackedConfiguration()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            Assert.Equal(sim.SerialNumber, flr.SerialNumber);
            Assert.Equal("1.10.0045", flr.SoftwareVersion);
            Assert.Equal("2.31.0012", flr.IcsSoftwareVersion);
            Assert.StartsWith("0x", flr.Checksum);
            // Requires a hex-prefixed checksum that differs from this literal.
            Assert.NotEqual("0x1234ABCD", flr.Checksum);
            sim.FirmwareVersion = "1.20.0001";
            // No Refresh before these asserts. The configuration XML and the version read from it
            // are expected to follow the simulator's firmware directly.
            Assert.Contains("<FirmwareVersion>1.20.0001</FirmwareVersion>", flr.ConfigurationXml);
            Assert.Equal("1.20.0001", flr.SoftwareVersion);
        }

        [Fact]
        public void UnreadableConfiguration_LeavesItUninitializedUntilARetry()
        {
            SimulatedFlr sim = Sim();
            // A configuration that cannot be unpacked must not throw. The object is left with an
            // empty serial number and an all-zero version string.
            sim.ConfigurationOverride = "not packed";
            var flr = new RetryingFLR(sim, sim.Id);
            Assert.Equal("", flr.SerialNumber);
            Assert.Equal("0.00.0000", flr.SoftwareVersion);
            // Clearing the override makes the next read succeed, which Retry then proves by
            // filling in the serial number.
            sim.ConfigurationOverride = null;
            flr.Retry(sim.Id);
            Assert.Equal(sim.SerialNumber, flr.SerialNumber);
        }

        [Fact]
        public void LiveStatus_FollowsTheInstrument()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            Assert.True(flr.IsOnLine && flr.IsAvailable && flr.IsIdle);
            Assert.False(flr.IsInitializing || flr.IsInjectionRunning || flr.IsExclusive);
            Assert.Equal("Idle", flr.StatusState);
            Assert.Equal("Off", flr.LedState);
            Assert.Equal("Single Wavelength", flr.DataMode);
            Assert.Equal("Off", flr.LampState);

            sim.LampOn = true;
            sim.Gain = 2;
            // Index 1 of the simulator arrays maps to channel B and to Switch2 in the asserts
            // below. 260.6 is expected to show as "261", rounded to a whole number.
            sim.Excitation[1] = 260.6f;
            sim.Switches[1] = true;
            sim.ThermalCompensation = true;
            sim.ThermalFactor = 0.5f;
            sim.FilterPosition = 2;
            Refresh();
            Assert.Equal("Green", flr.LedState);
            Assert.Equal("2.00", flr.Gain);
            Assert.Equal("261", flr.ChannelB.excitationWavelength);
            Assert.Equal("350", flr.ChannelD.emissionWavelength);
            Assert.Equal("0.00", flr.AutoZeroOffsetChannelA);
            // Expected emission is 2 * 1000 * 280 / 350 = 1600, compared to two decimal places.
            // Parsing with the invariant culture keeps the check from depending on the thread's
            // culture.
            Assert.Equal(2 * 1000 * 280 / 350.0, double.Parse(flr.ChannelA.emission, System.Globalization.CultureInfo.InvariantCulture), 2);
            Assert.True(flr.Switch2On);
            Assert.False(flr.Switch1On);
            Assert.True(flr.LampInputOn);
            Assert.True(flr.IsTemperatureCompensationEnabled);
            Assert.Equal(0.5f, flr.TemperatureCompensationFactor);
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator. The factor must still read as
            // 0.5, so the value cannot depend on the current culture. The finally block restores
            // the culture so later tests are not affected.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Assert.Equal(0.5f, flr.TemperatureCompensationFactor); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(FLRFilterPosition.Erbium, flr.FilterPosition);
            Assert.Equal("EU", flr.SignalUnits);
            Assert.Equal("120.50", flr.LampHours);
        }

        [Fact]
        public void ErrorState_ReportsTheAlarmAndUnknownFilterTextReadsNone()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            sim.LampFault = true;
            // Position 7 has no enum member. The text property passes it through unchanged, while
            // the enum property falls back to None.
            sim.FilterPosition = 7;
            Refresh();
            Assert.Equal("Error", flr.StatusState);
            Assert.Equal("Lamp failed to ignite", flr.Alarm);
            Assert.Equal("Red", flr.LedState);
            Assert.False(flr.IsIdle);
            Assert.Equal("7", flr.FilterPositionText);
            Assert.Equal(FLRFilterPosition.None, flr.FilterPosition);
        }

        [Fact]
        public void Control_ChangesTheInstrument()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            flr.SetLamp(true);
            Refresh();
            // Compared against the localized resource text rather than a literal, because
            // LampState reports the ICS enumeration's display string.
            Assert.Equal(AcquityResources.GetICSEnumeration(null, "tLampState", "LampOn_3"), flr.LampState);

            flr.Gain = "10.5";
            Assert.Equal(10.5f, sim.Gain);
            // A value that does not parse as a number sends a gain of 0 to the instrument. Setting
            // "1" afterwards puts the gain back to a normal value before the next steps.
            flr.Gain = "high";
            Assert.Equal(0f, sim.Gain);
            flr.Gain = "1";

            flr.FilterPosition = FLRFilterPosition.Shutter;
            flr.SetExcitationWavelength(300, FLRChannel.ChannelC);
            flr.SetEmissionWavelength(420, FLRChannel.ChannelD);
            flr.SetSwitchState(FLRSwitches.Switch1, true);
            flr.OverrideSaturationDropEnabled = true;
            flr.SetLampHoursThreshold(1500);
            flr.SetThermalCompensation(0.25f, true);
            Refresh();
            Assert.Equal(FLRFilterPosition.Shutter, flr.FilterPosition);
            Assert.Equal("300", flr.ChannelC.excitationWavelength);
            Assert.Equal("420", flr.ChannelD.emissionWavelength);
            Assert.True(flr.Switch1On);
            Assert.True(flr.OverrideSaturationDropEnabled);
            Assert.Equal("1500.00", flr.LampHoursThreshold);
            Assert.Equal(0.25f, flr.TemperatureCompensationFactor);

            // Filter set to None before auto zero. The offset shows up only after a poll, and
            // cancelling brings it back to "0.00".
            flr.FilterPosition = FLRFilterPosition.None;
            Assert.True(flr.AutoZero());
            Refresh();
            Assert.NotEqual("0.00", flr.AutoZeroOffsetChannelA);
            Assert.True(flr.CancelAutoZero());
            Refresh();
            Assert.Equal("0.00", flr.AutoZeroOffsetChannelA);

            sbyte granted;
            // A granted value of 1 means exclusive access was given. While it is held, IsAvailable
            // reads false. Release comes before VisualID, and the LED reports the identify state
            // on the next poll.
            flr.RequestExclusive(out granted);
            Refresh();
            Assert.Equal(1, granted);
            Assert.True(flr.IsExclusive);
            Assert.False(flr.IsAvailable);
            flr.ReleaseExclusive();
            flr.VisualID(5);
            Refresh();
            Assert.Equal("Visual Identify", flr.LedState);
            Assert.Equal("Console", flr.GetContext());
        }

        [Fact]
        public void DoCommand_SwitchesTheLampOrRefuses()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            // Both SysPrep and a Lamp command are accepted and switch the simulator lamp, while an
            // unsupported command such as Purge returns false.
            Assert.True(flr.DoCommand("<SysPrep/>"));
            Assert.True(sim.LampOn);
            Assert.True(flr.DoCommand("<Lamp>false</Lamp>"));
            Assert.False(sim.LampOn);
            Assert.False(flr.DoCommand("<Purge/>"));
            string result;
            // The overload with a result string refuses even a Lamp command, and the lamp stays
            // off.
            Assert.False(flr.DoCommand("<Lamp>true</Lamp>", out result));
            Assert.False(sim.LampOn);
        }

        [Fact]
        public void PmtCalibration_RunsToIdleWithResults()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            // Calibration runs for 0.3 s. The first poll catches it running, and the 400 ms sleep
            // outlasts it so the next poll sees Idle.
            sim.RunSeconds = 0.3;
            sim.LampOn = true;
            Assert.True(flr.CalibratePmt());
            Refresh();
            Assert.Equal("Running", flr.StatusState);
            Assert.Equal("PMT Calibration", flr.Function);
            Assert.Equal("Green Flashing", flr.LedState);
            Thread.Sleep(400);
            Refresh();
            Assert.True(flr.IsIdle);
            string xml;
            flr.GetPmtCalibrationResults(out xml);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // The root element name comes from Identity.Info() rather than a literal, so the test
            // follows whatever name that call returns.
            Assert.Equal(Identity.Info().RootElement("PmtCalibration"), doc.DocumentElement.Name);
            foreach (string name in new[] { "A0", "A1", "A2", "A3", "A4", "Ro" })
                Assert.NotNull(doc.DocumentElement[name]);
            Assert.Equal("12.05", doc.DocumentElement["Ro"].InnerText);
        }

        [Fact]
        public void Diagnostics_ReturnResultsAsTheInstrumentGivesThem()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            // A run time of zero lets each diagnostic finish at once, so its results can be read
            // right after the start call with no poll.
            sim.RunSeconds = 0;
            sim.LampOn = true;
            string xml;
            Assert.True(flr.PerformCalibration()); flr.GetCalibrationResults(out xml); Assert.Contains("<CalPassed>True</CalPassed>", xml);
            Assert.True(flr.NormalizeUnits()); flr.GetNormalizeUnitsResults(out xml); Assert.Contains("<RamanGain>1.00</RamanGain>", xml);
            Assert.True(flr.RamanNoiseTest()); flr.GetRamanNoiseTestResults(out xml); Assert.Contains("RamanNoiseTest", xml);
            Assert.True(flr.AutoOptimizeGain()); flr.GetAutoOptimizeGainResults(out xml); Assert.Contains("<Gain>", xml);
            Assert.True(flr.PerformNoiseTest()); flr.GetNoiseTestResults(out xml); Assert.Contains("<Noise>", xml);
            Assert.True(flr.PerformDriftTest()); flr.GetDriftTestResults(out xml); Assert.Contains("<Drift>", xml);
            Assert.True(flr.PerformSampleScan(300, 500, 10, true, 300, 1, true));
            float[] wavelengths, intensities;
            Assert.True(flr.GetScanData(out wavelengths, out intensities));
            // A scan from 300 to 500 in steps of 10 gives (500 - 300) / 10 + 1 = 21 points.
            Assert.Equal(21, wavelengths.Length);
            flr.GetSampleScanResults(out xml);
            Assert.Contains("<PeakWavelength>370.00</PeakWavelength>", xml);
            Assert.True(flr.PerformZeroScan(300, 500, 10, true, 300, 1, true));
            Assert.True(flr.GetDiagnosticData(out xml) && xml.Contains("<LampHours>120.50</LampHours>"));
            Assert.True(flr.MinimizeInitialization() && flr.ResetNvRam() && flr.AlignMirror(true));
            // LastCommand records only the most recent command, so this confirms AlignMirror was
            // the last one sent.
            Assert.Equal("AlignMirror", sim.LastCommand);

            // A 10 s calibration is started and then reset. The following poll must already show
            // Idle, so reset does not wait for the run to end.
            sim.RunSeconds = 10;
            flr.CalibratePmt();
            flr.ResetInstrument();
            Refresh();
            Assert.True(flr.IsIdle);
        }

        [Fact]
        public void LampRecords_AndSerialNumber()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            // Arguments after the serial number are month, day and year. The history reports the
            // date as year-month-day after the existing entry. Changing the lamp resets its hours
            // to "0.00".
            Assert.True(flr.ChangeLamp("L2002", 12, 14, 2026));
            string[] dates, serials, hours;
            Assert.True(flr.GetLampHistory(out dates, out serials, out hours));
            Assert.Equal(new[] { "L1001", "L2002" }, serials);
            Assert.Equal("2026-12-14", dates[1]);
            Refresh();
            Assert.Equal("L2002", flr.LampSerialNumber);
            Assert.Equal("0.00", flr.LampHours);
            // The new serial number must appear in the configuration XML and in SerialNumber with
            // no poll in between.
            Assert.True(flr.SetSerialNumber("F99999"));
            Assert.Contains("F99999", flr.ConfigurationXml);
            Assert.Equal("F99999", flr.SerialNumber);
        }

        [Fact]
        public void RolesAndIdentity()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            Assert.Equal("FL", flr.RoleID);
            // Numeric roles are 1-based. Role 1 is the bare "FL" with index 0, and role n is
            // "FL-n" with index n-1. Applying a role by string sets the text but leaves the index
            // at 0.
            flr.ApplyRole(3);
            Assert.Equal("FL-3", flr.RoleID);
            Assert.Equal(2, flr.RoleIndex);
            flr.ApplyRole(1);
            Assert.Equal("FL", flr.RoleID);
            Assert.Equal(0, flr.RoleIndex);
            flr.ApplyRole("FL-9");
            Assert.Equal("FL-9", flr.RoleID);
            Assert.Equal(0, flr.RoleIndex);

            // The index-to-name rule also works the other way: setting RoleIndex 4 in the
            // initializer gives "FL-5".
            var lazy = new RemoteFLR(sim, sim.Id) { RoleIndex = 4 };
            Assert.Equal("FL-5", lazy.RoleID);

            flr.ProductName = "FLR Detector";
            // With a serial number available, the default name is the product name followed by the
            // serial in brackets.
            Assert.Equal("FLR Detector [" + sim.SerialNumber + "]", flr.DefaultRoleName);
            Assert.Equal("A30-FL", flr.InstrumentType);
            Assert.Equal(SystemRole.Detector_FLR, flr.Role);
            Assert.Equal(Identity.Info().RootElement("Method"), flr.RootXmlElement);
            Assert.Equal("A30-FL", flr.ShortName);
            Assert.Same(sim, flr.InstrumentInterface);
            Assert.Same(sim, flr.DetectorInterface);
            Assert.Null(flr.AutosamplerInterface);
        }

        [Fact]
        public void WithoutSerialNumber_DefaultRoleNameIsTheProductName()
        {
            SimulatedFlr sim = Sim();
            // An unreadable configuration leaves no serial number, so the bracketed suffix is
            // dropped. An id without '#' gives a null InstrumentType.
            sim.ConfigurationOverride = "x";
            var flr = new RemoteFLR(sim, sim.Id) { ProductName = "FLR Detector" };
            Assert.Equal("FLR Detector", flr.DefaultRoleName);
            Assert.Null(new RemoteFLR(sim, "NoHash").InstrumentType);
        }

        [Fact]
        public void LeakDetector()
        {
            SimulatedFlr sim;
            RemoteFLR flr = Connect(out sim);
            // Detector 0 starts with no leak and enabled. After disabling it, the leak is still
            // reported as its state on the next poll.
            Assert.Equal(LeakDetectorState.NoLeak, flr.State(0));
            Assert.Equal(LeakDetectorConfig.Enabled, flr.Config(0));
            sim.Leak = true;
            flr.EnableConfig(false, 0);
            Refresh();
            Assert.Equal(LeakDetectorState.Leak, flr.State(0));
            Assert.Equal(LeakDetectorConfig.Disabled, flr.Config(0));
        }
    }
}
