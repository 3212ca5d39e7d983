// Stand-in for the console framework's instrument contracts that a remote detector implements:
// IInstrumentBase, IEditorManager, ILeakDetector with its enums, and SystemRole.
namespace Talrelor.ACQUITY
{
    public interface IInstrumentBase
    {
        string Name { get; }
        string ProductName { get; set; }
        string RoleID { get; set; }
        string RoleName { get; set; }
        string DefaultRoleName { get; }
        string InstrumentType { get; }
        string SerialNumber { get; }
        string StatusXml { get; }
        string ConfigurationXml { get; }
        bool IsOnLine { get; }
        bool IsAvailable { get; }
        bool IsIdle { get; }
        Talrelor.Console.Common.Forms.SystemRole Role { get; }
        void ApplyRole(int roleNumber);
        bool DoCommand(string commandXml);
    }

    public interface IEditorManager
    {
        string ProgID { get; }
        string RootXmlElement { get; }
        string ShortName { get; }
    }

    public enum LeakDetectorState { NotPresent, NoLeak, Leak, HWNotSupported }
    public enum LeakDetectorConfig { Disabled, Enabled }

    public interface ILeakDetector
    {
        LeakDetectorState State(int index);
        LeakDetectorConfig Config(int index);
        void EnableConfig(bool enable, int index);
    }
}

namespace Talrelor.Console.Common.Forms
{
    public enum SystemRole { Unknown, Detector_FLR }
}
