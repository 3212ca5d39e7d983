// Stand-in for the console's remote system (the server side the console connects to): IRemote,
// IRemoteSystem, Connection and Globals, holding RemoteFLR detectors on simulated FLR instruments,
// plus InstrumentGlobals<T> (per-configuration cached state), SystemTypes and the audit LogWriter.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using Talrelor.ACQUITY.Remote;
using Talrelor.ACQUITY.Simulation;

namespace Talrelor.ACQUITY.Remote
{
    public interface IRemoteSystem
    {
        string SystemConfigXml { get; }
        string InstrumentList { get; }
        IInstrumentBase Pump(int index);
        string GetContext();
    }

    public interface IRemote
    {
        IRemoteSystem RemoteSystem { get; }
        /// <summary>The instrument with this id (e.g. "A30-FL#F12345"), or null.</summary>
        IInstrumentBase GetRemoteInterface(string instrumentId);
        /// <summary>The instrument with this id, or else the first of this instrument type, or null.</summary>
        IInstrumentBase GetControlPanelRemoteInterface(string idOrType);
    }

    /// <summary>The stand-in remote system: the instruments registered in it, in order.</summary>
    public class SimulatedRemoteSystem : IRemote, IRemoteSystem
    {
        private readonly List<KeyValuePair<string, IInstrumentBase>> instruments = new List<KeyValuePair<string, IInstrumentBase>>();

        public SimulatedRemoteSystem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>Creates a simulated FLR instrument with this id, connects a RemoteFLR to it and registers that.</summary>
        public RemoteFLR AddSimulatedFlr(string instrumentId)
        {
            RemoteFLR flr = new RemoteFLR(new SimulatedFlr(instrumentId), instrumentId);
            Add(instrumentId, flr);
            return flr;
        }

        public void Add(string instrumentId, IInstrumentBase instrument)
        {
            lock (instruments)
            {
                instruments.RemoveAll(i => i.Key == instrumentId);
                instruments.Add(new KeyValuePair<string, IInstrumentBase>(instrumentId, instrument));
            }
        }

        public IRemoteSystem RemoteSystem { get { return this; } }

        public IInstrumentBase GetRemoteInterface(string instrumentId)
        {
            lock (instruments)
                return instruments.Find(i => i.Key == instrumentId).Value;
        }

        public IInstrumentBase GetControlPanelRemoteInterface(string idOrType)
        {
            lock (instruments)
                return GetRemoteInterface(idOrType) ?? instruments.Find(i => i.Value.InstrumentType == idOrType).Value;
        }

        /// <summary>No pump belongs to this system.</summary>
        public IInstrumentBase Pump(int index) { return null; }

        public string SystemConfigXml
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("SystemConfiguration");
                root.SetAttribute("Name", Name);
                doc.AppendChild(root);
                lock (instruments)
                    foreach (KeyValuePair<string, IInstrumentBase> i in instruments)
                    {
                        XmlElement e = doc.CreateElement("Instrument");
                        e.SetAttribute("ID", i.Key);
                        e.SetAttribute("Type", i.Value.InstrumentType ?? "");
                        root.AppendChild(e);
                    }
                return doc.OuterXml;
            }
        }

        public string InstrumentList
        {
            get { lock (instruments) return string.Join(",", instruments.ConvertAll(i => i.Key).ToArray()); }
        }

        /// <summary>The context the instruments are run in, as the first instrument that knows one reports it.</summary>
        public string GetContext()
        {
            lock (instruments)
                foreach (KeyValuePair<string, IInstrumentBase> i in instruments)
                {
                    RemoteCoreFLR flr = i.Value as RemoteCoreFLR;
                    if (flr != null)
                        return flr.GetContext();
                }
            return "";
        }
    }

    public class Connection
    {
        /// <summary>Connects to the remote system: the one the console already holds, or a new empty one.</summary>
        public IRemote CreateRemoteSystem(string consoleArgs)
        {
            lock (typeof(Globals))
                return Globals.s_IRemote ?? (Globals.s_IRemote = new SimulatedRemoteSystem("System"));
        }
    }
}

namespace Talrelor.ACQUITY
{
    public enum SystemTypes { HPLCSystem, NanoSystem }

    public class SystemStyle
    {
        public SystemTypes Type { get; set; }
        public string Name { get; set; } = "";

        /// <summary>Takes the system's name from its configuration (an XML root with a Name attribute); other text leaves it.</summary>
        public void SetType(string systemConfiguration)
        {
            try
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(systemConfiguration);
                Name = doc.DocumentElement.GetAttribute("Name");
            }
            catch (XmlException) { }
        }
    }

    public static class Globals
    {
        /// <summary>The remote system the console is connected to.</summary>
        public static IRemote s_IRemote;
        public static readonly SystemStyle systemStyle = new SystemStyle();

        public static IRemote Remote
        {
            get { return s_IRemote; }
            set { s_IRemote = value; }
        }

        public static string User { get { return Environment.UserName ?? ""; } }

        public static bool MassLynxIsRunning()
        {
            return Talrelor.MassLynx.MassLynxProcess.IsRunning();
        }
    }

    /// <summary>
    /// State of one kind of instrument cached per configuration (instrument id), one instance each.
    /// An instance is refreshed through updateAdditionalRemotingCalls when made and when looked up
    /// after RefreshInterval has passed.
    /// </summary>
    public abstract class InstrumentGlobals<T> where T : class, IInstrumentBase
    {
        private static readonly Dictionary<string, InstrumentGlobals<T>> instances = new Dictionary<string, InstrumentGlobals<T>>();
        public static TimeSpan RefreshInterval = TimeSpan.FromSeconds(1);

        private readonly T remote;
        private readonly string configID;
        private DateTime refreshed;

        protected InstrumentGlobals(T remote)
        {
            this.remote = remote;
            if (remote == null)
                return;
            configID = remote.Name;
            lock (instances)
                instances[configID] = this;
            Refresh();
        }

        protected abstract void updateAdditionalRemotingCalls(string configID);

        public void Refresh()
        {
            try
            {
                updateAdditionalRemotingCalls(configID);
                refreshed = DateTime.Now;
            }
            catch (Exception e) { TraceLog.WriteException(e, GetType().Name); }
        }

        public static InstrumentGlobals<T> GetInstance(string configID)
        {
            InstrumentGlobals<T> instance;
            lock (instances)
                if (configID == null || !instances.TryGetValue(configID, out instance))
                    return null;
            if (DateTime.Now - instance.refreshed >= RefreshInterval)
                instance.Refresh();
            return instance;
        }

        /// <summary>The instrument of this configuration: the cached one, else the remote system's.</summary>
        public static T RemoteInterface(string configID)
        {
            InstrumentGlobals<T> instance;
            lock (instances)
                if (configID != null && instances.TryGetValue(configID, out instance))
                    return instance.remote;
            return Globals.s_IRemote == null ? null : Globals.s_IRemote.GetRemoteInterface(configID) as T;
        }
    }
}

namespace Talrelor.ACQUITY.LogWriter
{
    /// <summary>Writes the audit log of a system context; entries stay readable through Entries.</summary>
    public class LogWriter
    {
        public class Entry
        {
            public string Context, Kind, Function, Instrument, Text;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        private readonly string context;

        public LogWriter(string context)
        {
            this.context = context ?? "";
        }

        public static Entry[] Entries
        {
            get { lock (entries) return entries.ToArray(); }
        }

        /// <summary>Logs a diagnostic's result.</summary>
        public void Diagnostic(string functionName, string instrumentName, string resultXml)
        {
            Entry e = new Entry { Context = context, Kind = "Diagnostic", Function = functionName, Instrument = instrumentName, Text = resultXml };
            lock (entries)
                entries.Add(e);
            TraceLog.Write(TraceLevel.Info, instrumentName + " " + functionName + ": " + resultXml, "LogWriter " + context);
        }
    }
}

namespace Talrelor.MassLynx
{
    public static class MassLynxProcess
    {
        /// <summary>True while the MassLynx program runs on this machine.</summary>
        public static bool IsRunning()
        {
            return Process.GetProcessesByName("MassLynx").Length > 0;
        }
    }
}
