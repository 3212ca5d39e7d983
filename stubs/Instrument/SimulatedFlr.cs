// Stand-in for the FLR detector itself (no device here): a simulated instrument that keeps the
// state the server commands change and answers through the server's interfaces. Status and
// results are built from that state; diagnostics run for RunSeconds and then leave results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using INSTRUMENTIFCLib;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY.Simulation
{
    public class SimulatedFlr : IServerLib, IInstrument2, IDetector, IDiag
    {
        private static readonly Dictionary<string, SimulatedFlr> instruments = new Dictionary<string, SimulatedFlr>();
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        private readonly object sync = new object();

        public readonly string Id;
        public string SerialNumber;
        public string FirmwareVersion = "1.10.0045";
        public string IcsVersion = "2.31.0012";
        /// <summary>When set, GetConfiguration hands out this text instead of the packed configuration.</summary>
        public string ConfigurationOverride;
        public double RunSeconds = 2;
        public bool LampOn, LampFault, OverrideSaturation, ThermalCompensation, LeakDetectorEnabled = true, Leak;
        public float Gain = 1, LampHours = 120.5f, LampHoursThreshold = 2000, ThermalFactor;
        public int FilterPosition, DataMode = 3, LampTotalIgnitions = 40, LampGoodIgnitions = 39;
        public string LampSerial = "L1001", ExclusiveOwner, Context = "Console";
        public readonly float[] Excitation = { 280, 280, 280, 280 }, Emission = { 350, 350, 350, 350 }, AutozeroOffset = new float[4];
        public readonly bool[] Switches = new bool[2];
        public readonly List<string[]> LampRecords = new List<string[]>();
        public string LastCommand;

        private string function = "Fid_None_0", runningResult;
        private DateTime started, visualIdUntil;
        private readonly Dictionary<string, string> results = new Dictionary<string, string>();
        private float[] scanWavelengths = new float[0], scanIntensities = new float[0];

        public SimulatedFlr(string id)
        {
            Id = id;
            int hash = id.IndexOf('#');
            SerialNumber = hash > 0 ? id.Substring(hash + 1) : "F00001";
            LampRecords.Add(new[] { "2026-01-15", LampSerial, "120.5" });
            lock (instruments) instruments[id] = this;
        }

        public static SimulatedFlr Find(string id)
        {
            lock (instruments) { SimulatedFlr f; return id != null && instruments.TryGetValue(id, out f) ? f : null; }
        }

        public IInstrument IInstr { get { return this; } }
        IDetector IServerLib.IDetector { get { return this; } }
        public IDiag IDiag { get { return this; } }

        private static string Ics(string type, string name) { return AcquityResources.GetICSEnumeration(null, type, name); }
        private static string F(double v) { return v.ToString("0.00", inv); }

        /// <summary>The signal a channel sees: grows with gain and the lamp, falls with the Stokes shift.</summary>
        private double Signal(int channel)
        {
            if (!LampOn || LampFault || FilterPosition == 3) return 0;
            return Gain * 1000.0 * Excitation[channel] / Math.Max(Emission[channel], 1) - AutozeroOffset[channel];
        }

        public bool IsRunning { get { lock (sync) { Advance(); return runningResult != null; } } }

        /// <summary>Ends a diagnostic whose run time has passed and stores its results.</summary>
        private void Advance()
        {
            if (runningResult != null && (DateTime.Now - started).TotalSeconds >= RunSeconds)
            {
                results[runningResult] = Results(runningResult);
                runningResult = null;
                function = "Fid_None_0";
            }
        }

        private void Start(string functionName, string resultKind)
        {
            lock (sync)
            {
                LastCommand = functionName;
                function = functionName;
                runningResult = resultKind;
                started = DateTime.Now;
            }
        }

        public string StatusXml()
        {
            lock (sync)
            {
                Advance();
                bool running = runningResult != null;
                double runTime = running ? (DateTime.Now - started).TotalSeconds : 0;
                var sb = new StringBuilder("<A30FLStatus>");
                Action<string, string> add = (n, v) => sb.Append('<').Append(n).Append('>').Append(System.Security.SecurityElement.Escape(v)).Append("</").Append(n).Append('>');
                add("State", Ics("tSystemState", LampFault ? "SystemStateError_5" : running ? "SystemStateRunning_4" : "SystemStateIdle_1"));
                add("Function", Ics("tFunction", function));
                add("FunctionTextID", running ? Ics("tFunction", function) + " " + F(runTime) + " s" : "");
                add("PmtGain", F(Gain));
                add("Gain", F(Gain));
                sb.Append("<LedAlarm>");
                add("Text", LampFault ? "Lamp failed to ignite" : Leak ? "Leak detected" : "");
                add("Type", LampFault ? Ics("tAlarmType", "AlarmLampIgnition_12") : Leak ? Ics("tAlarmType", "AlarmLeak_14") : "");
                add("TypeValue", LampFault ? "12" : Leak ? "14" : "0");
                sb.Append("</LedAlarm>");
                add("LedState", DateTime.Now < visualIdUntil ? "Visual Identify" : LampFault ? "Red" : running ? "Green Flashing" : LampOn ? "Green" : "Off");
                add("DataMode", Ics("tOperatingMode", new[] { "DataSingle_3", "DataDual_4", "DataTriple_5", "DataQuad_6", "DataQuad_7", "DataScanning_8" }[Math.Max(0, Math.Min(5, DataMode - 3))]));
                for (int c = 0; c < 4; c++)
                {
                    sb.Append("<Channel").Append((char)('A' + c)).Append('>');
                    add("Emission", F(Signal(c)));
                    add("EmissionWavelength", F(Emission[c]));
                    add("ExcitationWavelength", F(Excitation[c]));
                    add("ReferenceEnergy", F(LampOn && !LampFault ? 5000 - LampHours : 0));
                    add("AutozeroOffset", F(AutozeroOffset[c]));
                    sb.Append("</Channel").Append((char)('A' + c)).Append('>');
                }
                add("Lamp", Ics("tLampState", LampFault ? "LampError_4" : LampOn ? "LampOn_3" : "LampOff_0"));
                add("LampHours", F(LampHours));
                add("LampHoursThreshold", F(LampHoursThreshold));
                add("LampTotalIgnitions", LampTotalIgnitions.ToString(inv));
                add("LampGoodIgnitions", LampGoodIgnitions.ToString(inv));
                add("LampSerialNumber", LampSerial);
                string on = Ics("tSwitchState", "SwitchState_1"), off = Ics("tSwitchState", "SwitchState_0");
                add("SwitchState1", Switches[0] ? on : off);
                add("SwitchState2", Switches[1] ? on : off);
                add("RemoteInputState", off);
                add("LampInputState", LampOn ? on : off);
                add("ChartMarkInputState", off);
                add("AutoZeroInputState", off);
                add("AlignRatio", F(Excitation[0] / 100.0));
                add("AlignResolution", F(1.5));
                add("AlignReference", F(LampOn ? 5000 - LampHours : 0));
                add("AlignPeak", F(Signal(0)));
                add("FilterPosition", FilterPosition >= 0 && FilterPosition < 4 ? Ics("tFilterPosition", new[] { "FilterPositionNone_0", "FilterPositionOrder_1", "FilterPositionErbium_2", "FilterPositionShutter_3" }[FilterPosition]) : FilterPosition.ToString(inv));
                add("TemperatureCompensationFactor", F(ThermalFactor));
                add("TemperatureCompensationEnabled", ThermalCompensation ? "true" : "false");
                add("OverrideSaturationDrop", OverrideSaturation ? "true" : "false");
                add("SignalUnits", "EU");
                add("IsExclusive", ExclusiveOwner != null ? "true" : "false");
                add("LeakDetectorState", Ics("tLeakDetectorState", Leak ? "LeakDetectorState_1" : "LeakDetectorState_2"));
                add("LeakDetectorConfig", Ics("tLeakDetectorConfig", LeakDetectorEnabled ? "LeakDetectorConfig_2" : "LeakDetectorConfig_1"));
                add("RunTime", F(runTime));
                add("TotalRunTime", F(running ? RunSeconds : 0));
                return sb.Append("</A30FLStatus>").ToString();
            }
        }

        /// <summary>The results of a finished diagnostic, computed from the present state.</summary>
        private string Results(string kind)
        {
            double s = Signal(0), g = Gain;
            string[] values;
            switch (kind)
            {
                case "PmtCalibration":
                    values = new[] { "A0", F(0.01 * g), "A1", F(1 + g / 10), "A2", F(g * g / 100), "A3", F(s / 1e6), "A4", F(Excitation[0] / 1e4), "Ro", F(LampHours / 10) };
                    break;
                case "Calibration":
                    double error = Math.Abs(Excitation[0] - Math.Round(Excitation[0] / 10) * 10) / 10;
                    values = new[] { "CalErrorNm", F(error), "CalPassed", Ics("gBoolean", LampOn && error < 1 ? "BooleanTrue_1C" : "BooleanFalse_0C") };
                    break;
                case "NormalizeUnits":
                    values = new[] { "RamanWavelength", F(1e7 / (1e7 / Excitation[0] - 3400)), "RamanCounts", F(s), "RamanGain", F(g) };
                    break;
                case "AutoOptimizeGain":
                    values = new[] { "Gain", F(s > 0 ? g * 5000 / s : g), "Emission", F(s) };
                    break;
                case "NoiseDriftTest":
                    values = new[] { "Noise", F(s / 1e4), "Drift", F(LampHours / 1e4), "Passed", Ics("gBoolean", LampOn ? "BooleanYes_1A" : "BooleanNo_0A") };
                    break;
                case "RamanNoiseTest":
                    values = new[] { "RamanSignal", F(s), "Noise", F(s / 1e4), "SignalToNoise", F(s > 0 ? 1e4 : 0) };
                    break;
                default: // SampleScanResult
                    int peak = scanIntensities.Length == 0 ? 0 : Array.IndexOf(scanIntensities, Max(scanIntensities));
                    values = new[] { "StartWavelength", F(scanWavelengths.Length > 0 ? scanWavelengths[0] : 0), "EndWavelength", F(scanWavelengths.Length > 0 ? scanWavelengths[scanWavelengths.Length - 1] : 0),
                                     "PeakWavelength", F(scanWavelengths.Length > 0 ? scanWavelengths[peak] : 0), "PeakIntensity", F(scanIntensities.Length > 0 ? scanIntensities[peak] : 0) };
                    break;
            }
            var sb = new StringBuilder("<" + Identity.Info().RootElement(kind) + ">");
            for (int i = 0; i < values.Length; i += 2)
                sb.AppendFormat("<{0}>{1}</{0}>", values[i], values[i + 1]);
            return sb.Append("</" + Identity.Info().RootElement(kind) + ">").ToString();
        }

        private static float Max(float[] a) { float m = float.MinValue; foreach (float v in a) m = Math.Max(m, v); return m; }

        private string Result(string kind) { lock (sync) { Advance(); string r; return results.TryGetValue(kind, out r) ? r : string.Empty; } }

        // IInstrument
        public void Identify(string instrumentId, int timeout)
        {
            if (Find(instrumentId) != this) throw new ArgumentException("No instrument " + instrumentId);
        }

        /// <summary>The configuration XML packed two ASCII bytes to a UTF-16 char, low byte first.</summary>
        public void GetConfiguration(out string configuration)
        {
            if (ConfigurationOverride != null) { configuration = ConfigurationOverride; return; }
            string xml = string.Format("<A30FLConfiguration><SerialNumber>{0}</SerialNumber><FirmwareVersion>{1}</FirmwareVersion><IcsVersion>{2}</IcsVersion><Checksum>0x{3:X8}</Checksum></A30FLConfiguration>",
                SerialNumber, FirmwareVersion, IcsVersion, (uint)(SerialNumber + FirmwareVersion + IcsVersion).GetHashCode());
            if (xml.Length % 2 == 1) xml += " ";
            var packed = new StringBuilder();
            for (int i = 0; i < xml.Length; i += 2)
                packed.Append((char)(xml[i] | (xml[i + 1] << 8)));
            configuration = packed.ToString();
        }

        public void RequestExclusive(string owner, out sbyte granted)
        {
            lock (sync)
            {
                granted = (sbyte)(ExclusiveOwner == null || ExclusiveOwner == owner ? 1 : 0);
                if (granted == 1) ExclusiveOwner = owner;
            }
        }
        public void ReleaseExclusive() { ExclusiveOwner = null; }

        // IDiag
        public void SetGain(float gain) { Gain = gain; }
        public void SetFilterPosition(int position) { FilterPosition = position; }
        public void OverrideSaturationResponse(sbyte enable) { OverrideSaturation = enable != 0; }
        public void ResetInstrument() { lock (sync) { runningResult = null; function = "Fid_None_0"; LampFault = false; LastCommand = "Reset"; } }
        public void VisualID(int seconds) { visualIdUntil = DateTime.Now.AddSeconds(seconds); }
        public string GetContext() { return Context; }
        public void GetDiagnosticData(out string resultsXml)
        {
            resultsXml = string.Format(inv, "<{0}><LampHours>{1}</LampHours><LampGoodIgnitions>{2}</LampGoodIgnitions><ReferenceEnergy>{3}</ReferenceEnergy></{0}>",
                Identity.Info().RootElement("DiagnosticData"), F(LampHours), LampGoodIgnitions, F(LampOn ? 5000 - LampHours : 0));
        }
        public void SetExcitationWavelength(float wavelength, int channel) { Excitation[channel] = wavelength; }
        public void SetEmissionWavelength(float wavelength, int channel) { Emission[channel] = wavelength; }
        public void SetLamp(sbyte on)
        {
            if (on != 0 && !LampOn) { LampTotalIgnitions++; if (!LampFault) LampGoodIgnitions++; }
            LampOn = on != 0;
        }
        public void SetLampHoursThreshold(float hours) { LampHoursThreshold = hours; }
        public void GetLampHistory(out Array installDates, out Array serialNumbers, out Array hours)
        {
            installDates = LampRecords.ConvertAll(r => r[0]).ToArray();
            serialNumbers = LampRecords.ConvertAll(r => r[1]).ToArray();
            hours = LampRecords.ConvertAll(r => r[2]).ToArray();
        }
        public void ChangeLamp(ref string serialNumber, float month, float day, float year)
        {
            LampSerial = serialNumber;
            LampHours = 0;
            LampRecords.Add(new[] { string.Format("{0:0000}-{1:00}-{2:00}", year, month, day), serialNumber, F(0) });
        }
        public void SetSerialNumber(string serialNumber) { SerialNumber = serialNumber; }

        private void Scan(string function, float start, float end, float rate, sbyte scanEmission, float staticWavelength, float gain)
        {
            int n = (int)(Math.Abs(end - start) / Math.Max(rate, 1)) + 1;
            scanWavelengths = new float[n];
            scanIntensities = new float[n];
            for (int i = 0; i < n; i++)
            {
                scanWavelengths[i] = start + Math.Sign(end - start) * i * Math.Max(rate, 1);
                // A band centred where the Stokes shift from the static wavelength puts it.
                double centre = scanEmission != 0 ? staticWavelength + 70 : staticWavelength - 70;
                scanIntensities[i] = function == "Fid_ZeroScan_1006" || !LampOn ? 0 : (float)(gain * 1000 * Math.Exp(-Math.Pow((scanWavelengths[i] - centre) / 20, 2)));
            }
            Start(function, "SampleScanResult");
        }
        public void PerformSampleScan(float start, float end, float rate, sbyte scanEmission, float staticWavelength, float gain, sbyte emissionUnits) { Scan("Fid_SampleScan_1005", start, end, rate, scanEmission, staticWavelength, gain); }
        public void PerformZeroScan(float start, float end, float rate, sbyte scanEmission, float staticWavelength, float gain, sbyte emissionUnits) { Scan("Fid_ZeroScan_1006", start, end, rate, scanEmission, staticWavelength, gain); }
        public void GetScanData(out Array wavelength, out Array intensity) { wavelength = (float[])scanWavelengths.Clone(); intensity = (float[])scanIntensities.Clone(); }
        public void GetSampleScanResults(out string resultsXml) { resultsXml = Result("SampleScanResult"); }
        public void PerformCalibration() { Start("Fid_Calibrate_1004", "Calibration"); }
        public void GetCalibrationResults(out string resultsXml) { resultsXml = Result("Calibration"); }
        public void NormalizeUnits() { Start("Fid_Normalize_1011", "NormalizeUnits"); }
        public void GetNormalizeUnitsResults(out string resultsXml) { resultsXml = Result("NormalizeUnits"); }
        public void SetSwitchState(int switchNumber, sbyte on) { Switches[switchNumber - 1] = on != 0; }
        public void Autozero() { for (int c = 0; c < 4; c++) AutozeroOffset[c] += (float)Signal(c); LastCommand = "Autozero"; }
        public void CancelAutoZero() { Array.Clear(AutozeroOffset, 0, 4); LastCommand = "CancelAutoZero"; }
        public void RamanNoiseTest() { Start("Fid_RamanNoiseTest_1009", "RamanNoiseTest"); }
        public void GetRamanNoiseTestResults(out string resultsXml) { resultsXml = Result("RamanNoiseTest"); }
        public void AutoOptimizeGain() { Start("Fid_AutoOptimizeGain_1010", "AutoOptimizeGain"); }
        public void GetAutoOptimizeGainResults(out string resultsXml) { resultsXml = Result("AutoOptimizeGain"); }
        public void MinimizeInitialization() { LastCommand = "MinimizeInitialization"; }
        public void CalibratePmt() { Start("Fid_CalibratePMT_1012", "PmtCalibration"); }
        public void GetPmtCalibrationResults(out string resultsXml) { resultsXml = Result("PmtCalibration"); }
        public void PerformNoiseTest() { Start("Fid_NoiseTest_1007", "NoiseDriftTest"); }
        public void GetNoiseTestResults(out string resultsXml) { resultsXml = Result("NoiseDriftTest"); }
        public void PerformDriftTest() { Start("Fid_DriftTest_1008", "NoiseDriftTest"); }
        public void GetDriftTestResults(out string resultsXml) { resultsXml = Result("NoiseDriftTest"); }
        public void ResetNVRam() { LampHoursThreshold = 2000; Gain = 1; FilterPosition = 0; ThermalFactor = 0; ThermalCompensation = false; LastCommand = "ResetNVRam"; }
        public void AlignMirror(sbyte alignNow) { LastCommand = alignNow != 0 ? "AlignMirror" : "AlignMirrorCheck"; }
        public void SetThermalCompensation(float factor, sbyte enable) { ThermalFactor = factor; ThermalCompensation = enable != 0; }
        public void SetLeakDetectConfig(sbyte enable, int index) { LeakDetectorEnabled = enable != 0; }
    }
}
