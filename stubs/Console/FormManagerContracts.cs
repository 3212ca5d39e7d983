// Stand-in for the console framework's plug-in contracts: what the console asks of an instrument's
// form manager (IFormManager, IFormManager2, IStartupFormManager, IStartup, ILeakDetectors,
// IConsoleArguments), what it offers the plug-in (IParentForm, MessageLog) and StState, IParameterControl.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Menus;
using Talrelor.ACQUITY.Remote;
using Talrelor.Console.CounterControl;
using Talrelor.Console.PlotControl;

namespace Talrelor.ACQUITY
{
    /// <summary>The console's main window as a plug-in sees it.</summary>
    public interface IParentForm
    {
        bool FreezePainting { get; set; }
        void SetFormCaption(string caption);
        void SetSchematicSize();
    }

    /// <summary>A control setting one start-up parameter (e.g. flow).</summary>
    public interface IParameterControl { }

    /// <summary>State of an instrument's start-up run.</summary>
    public enum StState { None, Running, Done, Failed }

    public interface IConsoleArguments
    {
        string ConsoleArguments { get; set; }
    }

    public interface ILeakDetectors
    {
        LeakDetectorUserControl[] LeakDetControls { get; }
    }

    /// <summary>An instrument's forms in the console: navigator nodes, forms, tool bar, control panel.</summary>
    public interface IFormManager
    {
        string TopFormNodeName { get; }
        bool UseLongName { get; set; }
        string[] AdditionalForms { get; }
        UserControl ControlPanel { get; }
        InstrumentImage Image { get; }
        IInstrumentBase Instrument { get; }
        string InstrumentId { get; }
        void Initialize(string instrumentId, Form mdiParentForm, EventHandler showSystemHandler, EventHandler showPageHandler);
        void SetSystemToolBar(ConsoleToolBar toolBar);
        void SetSystemMenu(MenuControl systemMenu);
        void RegisterCallbacks(ConsoleTreeView navigatorTree);
        TreeNode GetSubSystemNavigatorNode(string configuration);
        void LoadForms();
        void ShowForm(string formName);
        void UpdateSystemGui();
        bool XmlToText(string xmlIn, out string textOut);
    }

    public interface IFormManager2 : IFormManager
    {
        UserControl StatusControl { get; }
        ICounterControl[] CounterControls { get; }
        Panel ControlPanelViewPort(int height, int width);
    }

    /// <summary>An instrument's part in the system start-up: its settings and the controls that edit them.</summary>
    public interface IStartupFormManager
    {
        UserControl EquilControl { get; }
        UserControl PrimeControl { get; }
        UserControl CharacterizeControl { get; }
        IParameterControl FlowControl { get; }
        MessageLog Log { get; set; }
        string Settings { get; set; }
        void RestoreSettings();
        void StoreSettings();
        void DefaultSettings();
        void DefaultNanoSettings();
        void LoadSettings();
    }

    /// <summary>The start-up run of an instrument.</summary>
    public interface IStartup
    {
        int StartupStage { get; set; }
        StState StartupState { get; }
        XmlDocument doc { get; }
        bool RunStartup();
        bool AdvanceStartup();
        void InterruptStartup();
        bool LogResult(string functionName, string instrumentName, string context);
        string Get(string parameter);
        void Set(string parameter, string value);
        void UpdateData(bool readFromForms);
        bool Validate(out string msg);
    }
}

namespace Talrelor.Console.PlotControl
{
    /// <summary>The start-up message log: keeps each posted line with its sender's type.</summary>
    public class MessageLog
    {
        private readonly List<string> messages = new List<string>();

        public event EventHandler Posted;

        public string[] Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        public void Post(object sender, string message)
        {
            lock (messages)
                messages.Add((sender == null ? "" : sender.GetType().Name + ": ") + message);
            EventHandler posted = Posted;
            if (posted != null)
                posted(this, EventArgs.Empty);
        }
    }
}
