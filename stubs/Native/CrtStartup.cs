// Stands in for the C++/CLI start-up runtime linked into the mixed-mode module (msvcm's
// LanguageSupport and module uninitializer, _atexit_m, _exit_callback, _app_exit_callback,
// _cexit, the native DllMain state) and for the MFC/raw DllMain hooks: the flags Module1 reads,
// the exit lists it fills, and the static destructors it registers.
using System;
using System.Collections.Generic;

internal partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    /// <summary>Start-up flags: initialized (bih), vtables initialized (bij), initialized reported
    /// (bii), default domain initialized, started (bhu); unload registered and handled; the count
    /// of domains still loaded; the tooltip relay guard.</summary>
    internal static bool bih, bij, bii, DefaultDomainInitialized, bhu, InToolTipRelay;
    internal static int UnloadRegistered, UnloadHandled, LoadedDomains = 1;
    internal static b.Progress.State bic, bhx, bif, bhs;
    /// <summary>What the runtime answers for "appdomain initializers present" (ctr) and
    /// "native initializers present" (cts).</summary>
    internal static bool HasDomainInitializers, HasNativeInitializers;
    internal static string FailureMessage;
    internal static int AppExitCalls, CexitCalls;
    internal static EventHandler UnloadHandlers;
    internal static readonly List<nint> AtExit = new List<nint>();
    internal static readonly List<string> Log = new List<string>();

    internal unsafe static int _atexit_m(delegate*<void> func)
    {
        AtExit.Add((nint)func);
        return 0;
    }

    /// <summary>Runs the managed exit list, last registered first.</summary>
    internal unsafe static void _exit_callback()
    {
        for (int i = AtExit.Count - 1; i >= 0; i--)
        {
            var func = (delegate*<void>)AtExit[i];
            AtExit.RemoveAt(i);
            func();
        }
    }

    internal static void _app_exit_callback() => AppExitCalls++;

    internal static void _cexit() => CexitCalls++;

    internal static bool ctr() => HasDomainInitializers;

    internal static bool cts() => HasNativeInitializers;

    // LanguageSupport::InitializeDefaultAppDomain's work.
    internal static void ctv() => DefaultDomainInitialized = true;

    // LanguageSupport: the message reported if the step that follows fails.
    internal unsafe static void SetFailureMessage(ui* self, string message) => FailureMessage = message;

    // The uninitializer of the last domain: the native exit callback.
    internal unsafe static void cum() => NativeExitCallback(null);

    // ModuleUninitializer::AddHandler
    internal static void ModuleUninitializerAddHandler(EventHandler handler)
    {
        UnloadHandlers += handler;
        UnloadRegistered = 1;
    }

    internal static int RawDllMain(int hInstance, uint dwReason, int lpReserved)
    {
        Log.Add("RawDllMain " + dwReason);
        return 1;
    }

    internal static int InternalDllMain(int hInstance, uint dwReason, int lpReserved)
    {
        Log.Add("InternalDllMain " + hInstance.ToString("x") + " " + dwReason);
        return 1;
    }

    internal unsafe static int InternalDllMain(HINSTANCE__* hInstance, uint dwReason, int lpReserved) => InternalDllMain((int)hInstance, dwReason, lpReserved);

    // The static destructors of the module's globals.
    static void bjw() => Log.Add(nameof(bjw));

    static void bqm() => Log.Add(nameof(bqm));

    static void bqy() => Log.Add(nameof(bqy));

    static void bsm() => Log.Add(nameof(bsm));

    static void buk() => Log.Add(nameof(buk));

    static void cmx() => Log.Add(nameof(cmx));

    static void cps() => Log.Add(nameof(cps));
}
