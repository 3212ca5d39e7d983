using System;

namespace Talrelor.ACQUITY.Remote
{
    public enum FLRChannel { ChannelA = 0, ChannelB = 1, ChannelC = 2, ChannelD = 3 }

    /// <summary>The values are the filter positions the instrument receives.</summary>
    public enum FLRFilterPosition { None = 0, Order = 1, Erbium = 2, Shutter = 3 }

    /// <summary>The values are the switch numbers the instrument receives.</summary>
    public enum FLRSwitches { Switch1 = 1, Switch2 = 2 }

    /// <summary>Alarm type values reported in the status LedAlarm/TypeValue element.</summary>
    public enum Alarm { SysConfigLedSupply_9 = 9 }

    /// <summary>One detector channel as shown to the user: texts from the status record.</summary>
    [Serializable]
    public class Channel
    {
        public string emission = string.Empty;
        public string emissionWavelength = string.Empty;
        public string excitationWavelength = string.Empty;
        public string referenceEnergy = string.Empty;
    }

    /// <summary>The remote FLR detector as the console plug-in sees it.</summary>
    public interface IRemoteFLR : IInstrumentBase
    {
        string StatusState { get; }
        string Function { get; }
        string FunctionText { get; }
        string Gain { get; set; }
        string Alarm { get; }
        string LedState { get; }
        string DataMode { get; }
        Channel ChannelA { get; }
        Channel ChannelB { get; }
        Channel ChannelC { get; }
        Channel ChannelD { get; }
        string LampState { get; }
        string LampHours { get; }
        string LampHoursThreshold { get; }
        string SignalUnits { get; }
        FLRFilterPosition FilterPosition { get; set; }
        bool IsExclusive { get; }
        bool IsInitializing { get; }

        void SetLamp(bool bOn);
        void SetLampHoursThreshold(float lampHoursThreshold);
        bool AutoZero();
        void ResetInstrument();
        bool PerformCalibration();
        void GetCalibrationResults(out string resultsXml);
        bool CalibratePmt();
        void GetPmtCalibrationResults(out string resultsXml);
        bool NormalizeUnits();
        void GetNormalizeUnitsResults(out string resultsXml);
    }
}
