// Stand-in for the instrument console program: the plainest host that loads the FLR plug-in.
// It starts a simulated FLR instrument in the stand-in remote system, opens an MDI main window
// (navigator tree on the left, system tool bar on top) and calls FLRFormManager as the console
// does; the operate, maintenance and startup members are shown in tabs at the bottom.
// Usage: ConsoleHost.exe [--long-name]   (--long-name: UseLongName = true, names carry the serial)
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talrelor.ACQUITY.Remote;
using Talrelor.Console.CounterControl;
using Talrelor.Console.PlotControl;

namespace Talrelor.ACQUITY
{
    public static class Program
    {
        public const string InstrumentId = "A30-FL#F12345";

        [STAThread]
        public static void Main(string[] args)
        {
            SimulatedRemoteSystem sys = new SimulatedRemoteSystem("Sys1");
            Globals.s_IRemote = sys;
            sys.AddSimulatedFlr(InstrumentId);

            Application.EnableVisualStyles();
            Application.Run(new ConsoleMainForm(InstrumentId, args.Contains("--long-name")));
        }
    }

    /// <summary>The console's main window: MDI parent of the plug-in's forms.</summary>
    public class ConsoleMainForm : Form, IParentForm
    {
        private readonly FLRFormManager manager = new FLRFormManager();
        private readonly ConsoleTreeView navigator = new ConsoleTreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly ConsoleToolBar toolBar = new ConsoleToolBar { Dock = DockStyle.Top };
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Bottom, Height = 330 };
        private readonly ListBox startupLog = new ListBox { Dock = DockStyle.Bottom, Height = 90, IntegralHeight = false };
        private readonly Timer timer = new Timer { Interval = 1000 };
        private ICounterControl[] counters;
        private LeakDetectorUserControl[] leakDetectors;

        public ConsoleMainForm(string instrumentId, bool useLongName)
        {
            Text = "Instrument Console";
            ClientSize = new Size(1200, 840);
            IsMdiContainer = true;

            manager.UseLongName = useLongName;
            manager.Initialize(instrumentId, this, (s, e) => SetFormCaption(Globals.systemStyle.Name), (s, e) => { });
            // No role is named in this system, so the instrument carries its default role name.
            manager.Instrument.RoleName = manager.Instrument.DefaultRoleName;

            TreeNode system = new TreeNode("System") { Name = "System" };
            TreeNode node = manager.GetSubSystemNavigatorNode(Globals.s_IRemote.RemoteSystem.SystemConfigXml);
            if (node != null)
                system.Nodes.Add(node);
            navigator.Nodes.Add(system);
            system.ExpandAll();
            manager.RegisterCallbacks(navigator);
            manager.SetSystemToolBar(toolBar);
            manager.LoadForms();

            // Operate: control panel, status control and instrument image.
            TabPage operate = new TabPage("Operate") { AutoScroll = true };
            Control controlPanel = manager.ControlPanel;
            controlPanel.Location = new Point(8, 8);
            Control status = manager.StatusControl;
            status.Location = new Point(controlPanel.Right + 16, 8);
            Control image = manager.Image;
            image.Location = new Point(status.Right + 16, 8);
            operate.Controls.AddRange(new[] { controlPanel, status, image });

            // Maintenance: the counters and the leak detectors.
            TabPage maintenance = new TabPage("Maintenance") { AutoScroll = true };
            FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            counters = manager.CounterControls;
            leakDetectors = manager.LeakDetControls;
            flow.Controls.AddRange(counters.OfType<Control>().ToArray());
            if (leakDetectors != null)
                flow.Controls.AddRange(leakDetectors);
            maintenance.Controls.Add(flow);

            // Startup: the equilibration control and the start-up run with its log.
            TabPage startup = new TabPage("Startup");
            MessageLog log = new MessageLog();
            log.Posted += (s, e) => BeginInvoke((Action)(() => { startupLog.Items.Clear(); startupLog.Items.AddRange(log.Messages); }));
            manager.Log = log;
            manager.RestoreSettings();
            Control equil = manager.EquilControl;
            equil.Location = new Point(8, 8);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Location = new Point(8, equil.Bottom + 8), Size = new Size(600, 34) };
            buttons.Controls.Add(MakeButton("Run Startup", () => { manager.StoreSettings(); manager.RunStartup(); }));
            buttons.Controls.Add(MakeButton("Defaults", manager.DefaultSettings));
            buttons.Controls.Add(MakeButton("Store", manager.StoreSettings));
            startup.Controls.AddRange(new Control[] { equil, buttons, startupLog });

            tabs.TabPages.AddRange(new[] { operate, maintenance, startup });
            Controls.AddRange(new Control[] { tabs, navigator, toolBar });

            timer.Tick += (s, e) => UpdateGui();
            timer.Start();
            UpdateGui();
        }

        private static Button MakeButton(string text, Action click)
        {
            Button b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => click();
            return b;
        }

        /// <summary>What the console does each second: the plug-in's system GUI and the maintenance page.</summary>
        private void UpdateGui()
        {
            manager.UpdateSystemGui();
            foreach (ICounterControl c in counters)
                TryRun(c.UpdateControl);
            if (leakDetectors != null)
                foreach (LeakDetectorUserControl l in leakDetectors)
                    TryRun(l.UpdateControl);
        }

        private static void TryRun(Action action)
        {
            try { action(); }
            catch (Exception e) { TraceLog.WriteException(e); }
        }

        public bool FreezePainting { get; set; }

        public void SetFormCaption(string caption)
        {
            Text = "Instrument Console - " + caption;
        }

        /// <summary>The console fits its window to the schematic; this stand-in keeps its size.</summary>
        public void SetSchematicSize() { }
    }
}
