// Stand-in for the console framework's identity, resource and trace services that the remote
// detector and the plug-in share: Identity/IdentityInfo (what this kind of detector is),
// AcquityResources (the ICS enumeration texts) and TraceLog.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Talrelor.ACQUITY
{
    public class IdentityInfo
    {
        public bool IsValid { get { return true; } }
        public bool HasLeakDetector { get { return true; } }
        public string InstrumentType { get { return "A30-FL"; } }
        public string Family { get { return "A30-FL"; } }
        public string FilenameRoot { get { return "A30FL"; } }
        public string EditorExtName { get { return "A30FL.MethodEditor"; } }
        public string HelpFile { get { return FilenameRoot + "Console"; } }
        public string HelpSubFile { get { return FilenameRoot + "Diagnostics"; } }

        public string RootElement(string kind) { return FilenameRoot + kind; }
        public string HelpKeyword(string topic) { return topic + ".htm"; }
        /// <summary>No identity strings are configured here, so callers use their defaults.</summary>
        public string GetIdentityString(string key) { return null; }
    }

    public static class Identity
    {
        private static readonly IdentityInfo info = new IdentityInfo();
        public static IdentityInfo Info() { return info; }
    }

    public static class AcquityResources
    {
        private static Dictionary<string, string> table;

        /// <summary>The text of an ICS enumeration entry; the file root is ignored since one table serves this detector.</summary>
        public static string GetICSEnumeration(string filenameRoot, string type, string name)
        {
            if (table == null)
            {
                var t = new Dictionary<string, string>();
                using (var reader = new StreamReader(typeof(AcquityResources).Assembly.GetManifestResourceStream("IcsEnumerations.txt")))
                    for (string line; (line = reader.ReadLine()) != null; )
                    {
                        string[] f = line.Split('\t');
                        if (f.Length == 3 && !line.StartsWith("#"))
                            t[f[0] + "/" + f[1]] = f[2];
                    }
                table = t;
            }
            string text;
            return table.TryGetValue(type + "/" + name, out text) ? text : name;
        }
    }

    public static class TraceLog
    {
        public static string LastMessage { get; private set; }
        /// <summary>The file the trace also goes to once Initialize has named one.</summary>
        public static string LogFile { get; private set; }

        /// <summary>Sends the trace also to this file in the temporary folder (kept if append, else begun anew); later calls keep the first file.</summary>
        public static void Initialize(string fileName, bool append)
        {
            lock (typeof(TraceLog))
            {
                if (LogFile != null)
                    return;
                string file = Path.Combine(Path.GetTempPath(), fileName);
                try
                {
                    FileStream stream = new FileStream(file, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    Trace.Listeners.Add(new TextWriterTraceListener(new StreamWriter(stream) { AutoFlush = true }));
                    LogFile = file;
                }
                catch (IOException) { } // another console has the file: trace without it
            }
        }
        public static void Write(TraceLevel level, string message, string source)
        {
            LastMessage = source + ": " + message;
            Trace.WriteLine(LastMessage, level.ToString());
        }
        public static void WriteException(Exception e) { WriteException(e, e.TargetSite == null ? "" : e.TargetSite.Name); }
        public static void WriteException(Exception e, string source) { Write(TraceLevel.Error, e.ToString(), source); }
    }
}
