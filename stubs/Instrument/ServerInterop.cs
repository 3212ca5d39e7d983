// Stand-in for the instrument server's COM interop: the INSTRUMENTIFCLib interfaces and the
// server library (IServerLib with IInstr, IDetector and the FLR diagnostics interface IDiag).
using System;

namespace INSTRUMENTIFCLib
{
    public interface IInstrument
    {
        void Identify(string instrumentId, int timeout);
        void GetConfiguration(out string configuration);
        void RequestExclusive(string owner, out sbyte granted);
        void ReleaseExclusive();
    }
    public interface IInstrument2 : IInstrument { }
    public interface IDetector { }
    public interface IAutoSampler { }
}

namespace Talrelor.ACQUITY.Remote
{
    public interface IServerLib
    {
        INSTRUMENTIFCLib.IInstrument IInstr { get; }
        INSTRUMENTIFCLib.IDetector IDetector { get; }
        IDiag IDiag { get; }
    }

    public interface IDiag
    {
        void SetGain(float gain);
        void SetFilterPosition(int position);
        void OverrideSaturationResponse(sbyte enable);
        void ResetInstrument();
        void VisualID(int seconds);
        string GetContext();
        void GetDiagnosticData(out string resultsXml);
        void SetExcitationWavelength(float wavelength, int channel);
        void SetEmissionWavelength(float wavelength, int channel);
        void SetLamp(sbyte on);
        void SetLampHoursThreshold(float hours);
        void GetLampHistory(out Array installDates, out Array serialNumbers, out Array hours);
        void ChangeLamp(ref string serialNumber, float month, float day, float year);
        void SetSerialNumber(string serialNumber);
        void PerformSampleScan(float start, float end, float rate, sbyte scanEmission, float staticWavelength, float gain, sbyte emissionUnits);
        void PerformZeroScan(float start, float end, float rate, sbyte scanEmission, float staticWavelength, float gain, sbyte emissionUnits);
        void GetScanData(out Array wavelength, out Array intensity);
        void GetSampleScanResults(out string resultsXml);
        void PerformCalibration();
        void GetCalibrationResults(out string resultsXml);
        void NormalizeUnits();
        void GetNormalizeUnitsResults(out string resultsXml);
        void SetSwitchState(int switchNumber, sbyte on);
        void Autozero();
        void CancelAutoZero();
        void RamanNoiseTest();
        void GetRamanNoiseTestResults(out string resultsXml);
        void AutoOptimizeGain();
        void GetAutoOptimizeGainResults(out string resultsXml);
        void MinimizeInitialization();
        void CalibratePmt();
        void GetPmtCalibrationResults(out string resultsXml);
        void PerformNoiseTest();
        void GetNoiseTestResults(out string resultsXml);
        void PerformDriftTest();
        void GetDriftTestResults(out string resultsXml);
        void ResetNVRam();
        void AlignMirror(sbyte alignNow);
        void SetThermalCompensation(float factor, sbyte enable);
        void SetLeakDetectConfig(sbyte enable, int index);
    }
}
