// Stand-in for the console framework's small helpers: ComHelper (COM registration as safe for
// scripting), CompanyBrand (brand names), Utilities (on-demand assembly loading) and CPConsoleButton.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Talrelor.ACQUITY
{
    public static class ComHelper
    {
        private const string SafeForScripting = "{7DD95801-9882-11CF-9FA9-00AA006C42C4}";
        private const string SafeForInitializing = "{7DD95802-9882-11CF-9FA9-00AA006C42C4}";

        private static string CategoriesKey(Type t)
        {
            return @"Software\Classes\CLSID\{" + t.GUID.ToString().ToUpperInvariant() + @"}\Implemented Categories";
        }

        /// <summary>Marks a COM-visible control as safe for scripting and initializing (for the current user).</summary>
        public static void RegisterSafeForScripting(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CategoriesKey(t)))
            {
                key.CreateSubKey(SafeForScripting).Close();
                key.CreateSubKey(SafeForInitializing).Close();
            }
        }

        public static void UnregisterSafeForScripting(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(CategoriesKey(t), true))
                if (key != null)
                {
                    key.DeleteSubKey(SafeForScripting, false);
                    key.DeleteSubKey(SafeForInitializing, false);
                }
        }
    }

    public static class CompanyBrand
    {
        /// <summary>Prefix of the console's own assembly names.</summary>
        public const string AssemblyPrefix = "Talrelor.Console.";
        /// <summary>Name of the stand-alone console program's process.</summary>
        public const string ClientProcessName = "ConsoleHost";
    }

    public static class Utilities
    {
        private static bool hooked;

        /// <summary>Lets console assemblies load on demand from the console's own folder.</summary>
        public static void DemandLoad()
        {
            lock (typeof(Utilities))
            {
                if (hooked)
                    return;
                hooked = true;
            }
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(typeof(Utilities).Assembly.Location), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }
    }

    /// <summary>The control panel's link to the stand-alone console: it launches that program with the console arguments.</summary>
    public class CPConsoleButton
    {
        /// <summary>The owner is the control panel; isConsole tells that it already sits in the console.</summary>
        public CPConsoleButton(Control owner, bool isConsole)
        {
            IsConsole = isConsole;
        }

        public bool IsConsole { get; private set; }
        public string ConsoleArgs { get; set; } = "";

        /// <summary>The console program: ClientProcessName.exe beside the console assemblies.</summary>
        public static string ConsoleProgram
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(CPConsoleButton).Assembly.Location), CompanyBrand.ClientProcessName + ".exe"); }
        }

        public void LaunchConsoleMenuEvent(object sender, EventArgs e)
        {
            try
            {
                Process.Start(ConsoleProgram, ConsoleArgs);
            }
            catch (Exception exception)
            {
                TraceLog.WriteException(exception, "CPConsoleButton");
            }
        }
    }
}
