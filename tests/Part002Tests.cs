/*
 * Tests the instrument plug-in's form manager by joining it the way a console does and driving a
 * simulated instrument underneath it. They check the navigator nodes, tool bar, control panel,
 * status and counter controls, diagnostics dialogs, result text and startup settings. Each test
 * calls Start, which builds a new remote system and instrument with a unique id and wires a fresh
 * manager to the shared Host, tree and tool bar. Poll pushes the simulator's state through the
 * status collator so the plug-in sees changes. Reflection helpers call private handlers on the
 * test thread, so realtime callbacks run in a known order. The constructor resets static answers
 * and settings, and Dispose undoes them and deletes the settings folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Menus;
using Talrelor.ACQUITY;
using Talrelor.ACQUITY.LogWriter;
using Talrelor.ACQUITY.Remote;
using Talrelor.ACQUITY.Simulation;
using Talrelor.Console.PlotControl;
using Talrelor.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 002: the console plug-in, joined as the console joins it (FLRFormManager first), on the
    /// stand-in remote system with RemoteFLR on the simulated instrument. All part-002 tests share
    /// Globals.s_IRemote, so they live in this one class.
    /// </summary>
    public class Part002Tests : IDisposable
    {
        /// <summary>The console's MDI parent, as the plug-in sees it.</summary>
        private class Host : Form, IParentForm
        {
            /// <summary>
            /// Holds the last caption the plug-in set, so a test can tell which form was shown
            /// last.
            /// </summary>
            public string Caption;
            /// <summary>
            /// Counts SetSchematicSize calls; opening the schematic once must raise it to exactly
            /// 1.
            /// </summary>
            public int SchematicSized;
            /// <summary>
            /// IsMdiContainer must be set before the plug-in's forms are shown, or they cannot
            /// become MDI children that tests find through MdiChildren.
            /// </summary>
            public Host() { IsMdiContainer = true; Size = new System.Drawing.Size(900, 600); }
            public bool FreezePainting { get; set; }
            public void SetFormCaption(string caption) { Caption = caption; }
            public void SetSchematicSize() { SchematicSized++; }
        }

        /// <summary>
        /// Static, so the counter keeps rising across every test instance of this class and no two
        /// Start calls produce the same instrument id; Start increments it with Interlocked.
        /// </summary>
        private static int next;
        private readonly Host parent = new Host();
        private readonly ConsoleTreeView tree = new ConsoleTreeView();
        private readonly ConsoleToolBar bar = new ConsoleToolBar();
        /// <summary>
        /// The process id keeps separate test runs from sharing one settings folder; Dispose
        /// deletes the folder and everything in it.
        /// </summary>
        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "Part002Tests_" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// Set by Start; fm, flr, sim and node stay null in a test that never calls Start.
        /// </summary>
        private FLRFormManager fm;
        private RemoteFLR flr;
        private SimulatedFlr sim;
        private TreeNode node;
        /// <summary>
        /// Every form made by Show is kept here so Dispose can dispose it.
        /// </summary>
        private readonly System.Collections.Generic.List<Form> shownForms = new System.Collections.Generic.List<Form>();

        public Part002Tests()
        {
            // Shortens the realtime thread's interval before any control starts one, so
            // live-display waits finish quickly.
            RealtimeThread.Interval = 30;
            // Must be set before any manager reads or stores settings, so nothing touches the real
            // settings location.
            FLRStartupSettings.SettingsFolder = settingsFolder;
            // Taken under the same lock Answer uses; clearing stops a reply queued but unused by
            // an earlier test from answering this test's first prompt.
            lock (AcquityMessageBox.Answers) AcquityMessageBox.Answers.Clear();
            // No scripted reply to the maintenance-level dialog unless a test installs one.
            SetMaintenanceLevelForm.Answer = null;
        }

        public void Dispose()
        {
            // Shown forms go first, then the host, tool bar and tree, which all outlive the
            // controls placed on them during the test.
            foreach (Form f in shownForms) f.Dispose();
            parent.Dispose();
            bar.Dispose();
            tree.Dispose();
            // Static, so it is cleared again in case a test left its delegate installed.
            SetMaintenanceLevelForm.Answer = null;
            // Static and shared; the FLRGlobals test sets it to an hour and then to zero, so it is
            // put back to one second for later tests.
            InstrumentGlobals<IRemoteFLR>.RefreshInterval = TimeSpan.FromSeconds(1);
            if (Directory.Exists(settingsFolder))
                Directory.Delete(settingsFolder, true);
        }

        /// <summary>Joins a new instrument as the console does: Initialize, navigator node, callbacks, tool bar, forms.</summary>
        private void Start(string tag, bool longName = false)
        {
            // The tag and counter make each id unique; with tag "N" and next at 0 the id is
            // "A30-FL#N1".
            string id = "A30-FL#" + tag + Interlocked.Increment(ref next);
            var sys = new SimulatedRemoteSystem("Sys1");
            // Set before the instrument is added, so plug-in code that reaches the remote through
            // Globals.s_IRemote sees this system.
            Globals.s_IRemote = sys;
            flr = sys.AddSimulatedFlr(id);
            // The simulator behind the remote interface; tests change its fields and then Poll to
            // make the change visible.
            sim = SimulatedFlr.Find(id);
            // Keeps simulated runs short so commands finish between polls; tests that need a run
            // in progress raise it to 30 or 60.
            sim.RunSeconds = 0.6;
            // The collator gets a first status before the manager initializes and reads it.
            Poll();
            // UseLongName is set before Initialize so the long name is in effect when the node
            // name is built.
            fm = new FLRFormManager { UseLongName = longName };
            fm.Initialize(id, parent, (s, e) => { }, null);
            node = fm.GetSubSystemNavigatorNode("");
            tree.Nodes.Add(node);
            // Callbacks are registered after the node is in the tree, since RunCallback later
            // looks them up from nodes of this tree.
            fm.RegisterCallbacks(tree);
            fm.SetSystemToolBar(bar);
            // Forms load last, once the tool bar exists for them to attach to.
            fm.LoadForms();
        }

        private static void Poll() { StatusCollator.TheCollator.PollAll(); }

        /// <summary>Polls the instrument and pumps the UI until the condition holds (bounded).</summary>
        private static bool WaitFor(Func<bool> condition, int ms = 10000)
        {
            // Each pass polls, pumps pending window messages so updates sent to the UI thread get
            // applied, then tests the condition, sleeping 15 ms between passes.
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Poll();
                Application.DoEvents();
                if (condition()) return true;
                Thread.Sleep(15);
            }
            // One last check after the deadline, so a condition that became true during the final
            // sleep still passes.
            return condition();
        }

        private static T Find<T>(Control owner, string name) where T : Control
        {
            // Searches all nested controls; Single throws when no control or several controls
            // carry the name, and the cast throws on a wrong type, so a bad lookup fails the test
            // at once.
            return (T)owner.Controls.Find(name, true).Single();
        }

        private static object Field(object o, string name)
        {
            // Looks only on the runtime type; a private field declared on a base type is not found
            // and GetValue then throws NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Calls a non-public instance method declared on the object's type or a base type and returns its result.</summary>
        private static object Call(object o, string method, params object[] args)
        {
            MethodInfo found = null;
            // Climbs from the runtime type toward object and stops at the first type that declares
            // the method; if none does, type becomes null and the loop throws
            // NullReferenceException.
            for (Type type = o.GetType(); found == null; type = type.BaseType)
                found = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // Exceptions thrown by the called method arrive wrapped in TargetInvocationException.
            return found.Invoke(o, args);
        }

        /// <summary>Shows a console control in a form of its own, so its realtime thread runs.</summary>
        private Form Show(Control c)
        {
            var f = new Form { Size = new System.Drawing.Size(700, 400) };
            f.Controls.Add(c);
            f.Show();
            // CreateControl makes sure the handles exist, which the control's realtime display
            // needs before it can post updates.
            f.CreateControl();
            // Registered so Dispose disposes the form even if the test fails first.
            shownForms.Add(f);
            return f;
        }

        private static string Answer(DialogResult r)
        {
            // Replies are used in queue order, one per message box, so a reply must be queued
            // before the click that raises its prompt.
            lock (AcquityMessageBox.Answers) AcquityMessageBox.Answers.Enqueue(r);
            // The return value is never used; callers only need the side effect.
            return null;
        }

        // ---------------------------------------------------------------- start and navigation

        [Fact]
        public void Start_NavigatorNodesShowTheTopAndSchematicFormsInTheParent()
        {
            Start("N", longName: true);
            parent.Show();
            string top = fm.TopFormNodeName;
            // The long name wraps the id's text after the "A30-FL#" prefix, for example "ACQUITY
            // FLR (N1)".
            Assert.Equal("ACQUITY FLR (" + flr.Name.Substring("A30-FL#".Length) + ")", top);
            Assert.Same(flr, fm.Instrument);
            Assert.Equal(top, flr.ProductName);
            Assert.Equal(top, node.Name);
            Assert.Equal("Interactive Display", node.Nodes.Cast<TreeNode>().Single().Name);

            // RunCallback returns true when the node had a registered callback and it ran; here it
            // opens the top form.
            Assert.True(tree.RunCallback(node));
            FLRTopForm topForm = parent.MdiChildren.OfType<FLRTopForm>().Single();
            Assert.True(topForm.Visible);
            Assert.Equal(top, parent.Caption);

            Assert.True(tree.RunCallback(node.Nodes[0]));
            FLRSchematicForm schematic = parent.MdiChildren.OfType<FLRSchematicForm>().Single();
            Assert.True(schematic.Visible);
            Assert.Equal(top + " Interactive Display", parent.Caption);
            // Opening the schematic asks the host to resize exactly once.
            Assert.Equal(1, parent.SchematicSized);

            // the schematic shows the live state of the instrument
            sim.Gain = 3;
            // Gain 3 only appears once a poll carries it and the schematic's display runs, so the
            // check waits rather than asserting at once.
            Assert.True(WaitFor(() => schematic.Controls.OfType<Panel>().Any(p => p.Controls.OfType<ConsoleLabel>().Any(l => l.Text == "Gain 3.00"))));

            fm.ShowForm(top);
            Assert.Equal(top, parent.Caption);
            // Showing the top form a second time reuses it, leaving exactly the top and schematic
            // forms.
            Assert.Equal(2, parent.MdiChildren.Length);   // forms are built once and reused
        }

        // ---------------------------------------------------------------- system tool bar

        [Theory]
        [InlineData("error", false, 2)]
        [InlineData("exclusive", false, 1)]
        [InlineData("on", true, 1)]
        [InlineData("off", true, 0)]
        public void UpdateSystemGui_SetsTheLampButtonFromTheLampState(string state, bool enabled, int image)
        {
            // "error" sets a lamp fault, "on" turns the lamp on, "exclusive" gives another console
            // ownership, and "off" changes nothing; these map to image indexes 2, 1, 1 and 0.
            Start("T");
            sim.LampFault = state == "error";
            sim.LampOn = state == "on";
            if (state == "exclusive") sim.ExclusiveOwner = "another console";
            // The tool bar only sees the new state after a poll, and UpdateSystemGui must run
            // after that poll.
            Poll();
            fm.UpdateSystemGui();
            ToolStripButton lamp = bar.GetButton("FLR_SetLamp");
            Assert.Equal(enabled, lamp.Enabled);
            Assert.Equal(image, lamp.ImageIndex);
            // Auto-zero stays enabled in every case except when another console owns the
            // instrument.
            Assert.Equal(state != "exclusive", bar.GetButton("FLR_AutoZero").Enabled);
        }

        [Fact]
        public void ToolBar_LampToggleAsksThenSwitches_AutoZeroZeroes()
        {
            Start("L");
            Assert.Contains(flr.Name, bar.GetButton("FLR_SetLamp").ToolTipText);
            // A No reply must leave the lamp off, and the prompt text still shows that the button
            // asked to turn it on.
            Answer(DialogResult.No);
            bar.GetButton("FLR_SetLamp").PerformClick();
            Assert.Equal("Lamp: Turn the lamp on?", AcquityMessageBox.Asked.Last());
            Assert.False(sim.LampOn);
            Answer(DialogResult.Yes);
            bar.GetButton("FLR_SetLamp").PerformClick();
            Assert.True(sim.LampOn);
            // Without this poll the manager would still see the lamp as off and would ask to turn
            // it on again.
            Poll();
            Answer(DialogResult.Yes);
            bar.GetButton("FLR_SetLamp").PerformClick();
            Assert.Equal("Lamp: Turn the lamp off?", AcquityMessageBox.Asked.Last());
            Assert.False(sim.LampOn);

            bar.GetButton("FLR_AutoZero").PerformClick();
            // With no prompt queued, auto-zero is expected to send its command straight away.
            Assert.Equal("Autozero", sim.LastCommand);
        }

        // ---------------------------------------------------------------- instrument image

        [Fact]
        public void InstrumentImage_ShowsOnlineAndStatusLeds()
        {
            Start("I");
            InstrumentImage image = fm.Image;
            Assert.IsType<FLRInstrumentImage>(image);
            Assert.Same(image, fm.Image);
            fm.UpdateSystemGui();
            // The first state is the online LED, the second the lamp status: off, then green with
            // the lamp on, then red on a fault.
            Assert.Equal(new[] { "Green", "Off" }, image.LedStates);
            sim.LampOn = true;
            Poll();
            fm.UpdateSystemGui();
            Assert.Equal(new[] { "Green", "Green" }, image.LedStates);
            sim.LampFault = true;
            Poll();
            fm.UpdateSystemGui();
            Assert.Equal(new[] { "Green", "Red" }, image.LedStates);
        }

        // ---------------------------------------------------------------- control panel

        [Fact]
        public void ControlPanel_LongNameLiveDisplayLampButtonAndContextMenu()
        {
            Start("P", longName: true);
            var panel = (FLRControlPanel)fm.ControlPanel;           // with a long name too: it connects before it reads the remote's name
            // The name label is filled as soon as the panel is built, before it is shown.
            Assert.Equal(flr.Name, Find<ConsoleLabel>(panel, "consoleLabel1").Text);
            Show(panel);

            sim.LampOn = true;
            sim.Excitation[0] = 265;
            // Only the excitation value changed; emission and mode keep the simulator's defaults.
            Assert.True(WaitFor(() => Find<ConsoleLabel>(panel, "excitationWavelength").Text == "265"));
            Assert.Equal("350", Find<ConsoleLabel>(panel, "emissionWavelength").Text);
            Assert.Equal("Single", Find<ConsoleLabel>(panel, "mode").Text);
            Assert.True(Find<Button>(panel, "lampButton").Enabled);

            Answer(DialogResult.Yes);
            Find<Button>(panel, "lampButton").PerformClick();
            Assert.False(sim.LampOn);

            // The popup menu is private, so reflection reads it; items are matched by their
            // localized resource text.
            var popup = (PopupMenu)Field(panel, "popup");
            Func<string, MenuCommand> command = key => popup.MenuCommands.Single(c => c.Text == Talrelor.ACQUITY.Resources.GetString(key));
            Assert.NotNull(command("Launch_ACQUITY_UPLC_Console"));
            command("ControlPanel_Menu_AutoZero").PerformClick();
            Assert.Equal("Autozero", sim.LastCommand);
            command("ControlPanel_Menu_Reset").PerformClick();
            Assert.Equal("Reset", sim.LastCommand);
            command("ControlPanel_Menu_Help").PerformClick();
            Assert.Equal("A30FLConsole.chm::HelpID_SetLamp.htm", F1HelpFilter.Shown.Last());

            sim.ExclusiveOwner = "another console";
            Poll();
            // OnUpdate re-evaluates the item after the poll that reported the other owner, which
            // disables Reset.
            command("ControlPanel_Menu_Reset").OnUpdate();
            Assert.False(command("ControlPanel_Menu_Reset").Enabled);

            // an alarm offers its help topic
            sim.ExclusiveOwner = null;
            sim.LampFault = true;
            // Clearing ownership and raising a fault makes the alarm help icon appear on a later
            // realtime refresh.
            Assert.True(WaitFor(() => Find<PictureBox>(panel, "alarmHelpPictureBox").Visible));
            Call(panel, "alarmHelpPictureBox_Click", panel, EventArgs.Empty);
            Assert.Equal("A30FLConsole.chm::Alarm_12.htm", F1HelpFilter.Shown.Last());

            // The view port takes the width argument of 300 and holds the one control panel.
            Panel viewPort = fm.ControlPanelViewPort(120, 300);
            Assert.Equal(300, viewPort.Width);
            Assert.IsType<FLRControlPanel>(viewPort.Controls.Cast<Control>().Single());
        }

        // ------------------------------------------------- rules of the control panel display

        /// <summary>Runs the control panel's display of the instrument's present status, as its realtime thread does.</summary>
        private FLRControlPanel DisplayedPanel(Action<XmlDocument> edit = null)
        {
            // Polls first so StatusXml holds the simulator's current state.
            Poll();
            var panel = (FLRControlPanel)fm.ControlPanel;
            var status = new XmlDocument();
            status.LoadXml(flr.StatusXml);
            // The edit lets a test change the status XML before the panel sees it.
            if (edit != null) edit(status);
            // Runs the handler directly on the test thread, so the result is visible as soon as
            // the call returns.
            Call(panel, "realtimeThread_DisplayStatusDataEvent", status.OuterXml);
            return panel;
        }

        [Theory]
        [InlineData(2500, 2000, true)]
        [InlineData(1500, 2000, false)]
        [InlineData(2500, 0, false)]
        public void Rule_LampHoursWarning_OnlyAboveAPositiveThreshold(float hours, float threshold, bool warned)
        {
            // 2500 hours above a 2000 threshold warns, 1500 does not, and a threshold of 0 never
            // warns.
            Start("W");
            sim.LampHours = hours;
            sim.LampHoursThreshold = threshold;
            FLRControlPanel panel = DisplayedPanel();
            Assert.Equal(warned, Find<PictureBox>(panel, "pictureBox1").Visible);
        }

        [Theory]
        [InlineData(0.5f, "0.50")]
        [InlineData(0.05f, "0.05")]
        [InlineData(1f, "1")]
        [InlineData(12f, "12")]
        public void Rule_Gain_TwoDecimalsBelowOne(float gain, string shown)
        {
            // Gains below one keep two decimals, 0.5 showing "0.50"; 1 and above show without
            // decimals, 12 as "12".
            Start("G");
            sim.Gain = gain;
            Assert.Equal(shown, Find<ConsoleLabel>(DisplayedPanel(), "gain").Text);
        }

        [Theory]
        [InlineData(true, "Lamp failed to ignite")]
        [InlineData(false, "Detector error")]
        public void Rule_ErrorState_ShowsTheAlarmTextElseTheGenericError(bool withText, string shown)
        {
            Start("E");
            sim.LampFault = true;
            // Blanking the alarm text makes the state fall back to the generic error, and the help
            // icon then stays hidden.
            FLRControlPanel panel = DisplayedPanel(s => { if (!withText) s.DocumentElement["LedAlarm"]["Text"].InnerText = ""; });
            var state = Find<ConsoleLabel>(panel, "stateText");
            Assert.Equal(shown, state.Text);
            Assert.Equal(FontStyleType.RegularAlarm, state.ConsoleFontStyle);
            Assert.Equal(withText, Find<PictureBox>(panel, "alarmHelpPictureBox").Visible);
        }

        // ---------------------------------------------------------------- status control

        [Fact]
        public void StatusControl_ShowsLiveStatus()
        {
            Start("S", longName: true);
            UserControl status = fm.StatusControl;
            Show(status);
            // The status control keeps its value labels in a private array; index 0 is state, 1
            // lamp, 2 gain and 4 the reading.
            var values = (ConsoleLabel[])Field(status, "values");
            Assert.Equal(flr.Name, Find<ConsoleLabel>(status, "nameLabel").Text);
            Assert.True(WaitFor(() => values[0].Text == "Idle"));
            Assert.Equal("1.00", values[2].Text);
            Assert.Equal("Ex 280 nm, Em 350 nm: 0.00 EU", values[4].Text);

            // A 30 second run keeps calibration in progress long enough to be seen.
            sim.RunSeconds = 30;
            flr.CalibratePmt();
            Assert.True(WaitFor(() => values[0].Text == "Running: PMT Calibration"));
            // The reset ends the run so the fault that follows is what the state shows.
            flr.ResetInstrument();
            sim.LampFault = true;
            Assert.True(WaitFor(() => values[0].Text == "Error: Lamp failed to ignite"));
            Assert.Equal("Error, 120.50 h", values[1].Text);
        }

        // ---------------------------------------------------------------- lamp counter

        [Theory]
        [InlineData(1500, DialogResult.OK, 1500)]
        [InlineData(60000, DialogResult.OK, 50000)]
        [InlineData(1500, DialogResult.Cancel, 2000)]
        public void LampCounter_ShowsHoursAndSetsTheThresholdOnTheInstrument(double entered, DialogResult answer, float threshold)
        {
            Start("C");
            // The manager exposes a single lamp counter; UpdateControl loads hours 120.5 and
            // threshold 2000 into it.
            var lamp = (FLRLampCounterControl)fm.CounterControls.Single();
            lamp.UpdateControl();
            var counter = lamp.Controls.OfType<CounterControl>().Single();
            Assert.Equal(120.5, counter.Value);
            Assert.Equal(2000, counter.Threshold);

            double shownFirst = -1;
            // The scripted dialog records the setting it was shown, enters the test value, and
            // replies.
            SetMaintenanceLevelForm.Answer = f => { shownFirst = f.Setting; f.Setting = entered; return answer; };
            Call(counter, "OnClick", EventArgs.Empty);
            Assert.Equal(2000, shownFirst);
            // OK with 1500 stores 1500; OK with 60000 is expected to store 50000; Cancel keeps
            // 2000.
            Assert.Equal(threshold, sim.LampHoursThreshold);
            Poll();
            // The counter shows the new threshold only after a poll and an update.
            lamp.UpdateControl();
            Assert.Equal(threshold, counter.Threshold);
        }

        // ---------------------------------------------------------------- leak detector

        [Fact]
        public void LeakDetector_ShowsStateAndSetsConfiguration()
        {
            Start("K");
            LeakDetectorUserControl leak = fm.LeakDetControls.Single();
            // The same leak control instance is returned on each request.
            Assert.Same(leak, fm.LeakDetControls.Single());
            Assert.Equal("NoLeak", leak.StateText);
            Assert.True(leak.ConfigEnabled);
            sim.Leak = true;
            Poll();
            leak.UpdateControl();
            Assert.Equal("Leak", leak.StateText);
            // Turning configuration off in the control writes through to the instrument's leak
            // detector.
            leak.ConfigEnabled = false;
            Assert.False(sim.LeakDetectorEnabled);
        }

        // ---------------------------------------------------------------- diagnostics dialogs

        [Theory]
        [InlineData("calibratePmtButton", "PMT Calibration", "a0=0.01|a1=1.10|a2=0.01|a3=0.00|a4=0.03|ro=12.05")]
        [InlineData("calibrateWavelengthButton", "Wavelength Calibration", "calErrorNm=0.00|calPassed=Yes")]
        [InlineData("normalizeUnitsButton", "Normalize Units", "ramanWavelength=309.46|ramanCounts=800.00|ramanGain=1.00")]
        public void DiagnosticDialog_FromTheTopForm_RunsAndShowsPrintsAndLogsItsResults(string button, string function, string results)
        {
            Start("D");
            parent.Show();
            sim.LampOn = true;
            fm.ShowForm(fm.TopFormNodeName);
            FLRTopForm top = parent.MdiChildren.OfType<FLRTopForm>().Single();
            // Each "name=value" pair gives a result label's control name and its expected text.
            string[][] expected = results.Split('|').Select(r => r.Split('=')).ToArray();

            // The dialog is modal: a timer drives it inside its own message loop.
            FlrDiagDialogBaseClass dialog = null;
            bool started = false, done = false;
            string[] shown = null;
            bool printEnabled = false, expanded = false;
            var sw = Stopwatch.StartNew();
            var timer = new System.Windows.Forms.Timer { Interval = 30 };
            // Every 30 ms tick polls, finds the dialog, clicks Start once it is enabled, and when
            // Print becomes enabled reads the results and closes the dialog.
            timer.Tick += (s, e) =>
            {
                Poll();
                // The dialog is found once and then kept, so a second diagnostics form cannot
                // replace it.
                dialog = dialog ?? Application.OpenForms.OfType<FlrDiagDialogBaseClass>().FirstOrDefault();
                if (dialog == null || done) return;
                if (!started && dialog.StartStopButton.Enabled)
                {
                    dialog.StartStopButton.PerformClick();
                    started = true;
                }
                else if (started && Find<Button>(dialog, "printButton").Enabled || sw.ElapsedMilliseconds > 20000)
                {
                    shown = expected.Select(r => Find<Control>(dialog, r[0]).Text).ToArray();
                    printEnabled = Find<Button>(dialog, "printButton").Enabled;
                    expanded = dialog.ResultsButton.Text == Talrelor.ACQUITY.Resources.GetString("CollapseResults");
                    done = true;
                    dialog.CloseButton.PerformClick();
                }
            };
            timer.Start();
            // The click shows the dialog modally and returns only after the timer closes it; the
            // timer is stopped either way.
            try { Find<Button>(top, button).PerformClick(); }
            finally { timer.Stop(); timer.Dispose(); }

            Assert.True(started, "the dialog's Start button was never enabled");
            Assert.True(printEnabled, "Print was not enabled");
            Assert.Equal(expected.Select(r => r[1]).ToArray(), shown);
            Assert.True(expanded);
            // The log must hold an entry for this instrument and function that contains the first
            // expected value.
            Assert.Contains(LogWriter.Entries, x => x.Instrument == flr.Name && x.Function == function && x.Text.Contains(expected[0][1]));
        }

        /// <summary>The state a diagnostic dialog hands on for an error status carrying this alarm (none: no TypeValue), the collator held off.</summary>
        private string DialogState(FlrDiagDialogBaseClass dialog, string typeValue)
        {
            var doc = new XmlDocument();
            doc.LoadXml(sim.StatusXml());
            // The status is forced to Error and the alarm's TypeValue is replaced, or removed when
            // null.
            doc.DocumentElement["State"].InnerText = "Error";
            XmlNode alarm = doc.DocumentElement["LedAlarm"];
            if (typeValue == null) alarm.RemoveChild(alarm["TypeValue"]); else alarm["TypeValue"].InnerText = typeValue;
            // Holding the collator's private poll lock stops another poll from replacing the
            // status between injecting it and reading it back.
            lock (typeof(StatusCollator).GetField("pollLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                Call(flr, "OnStatusDetail", "InstrStatus_OK", doc.OuterXml);
                var queue = (System.Collections.Queue)Call(dialog, "GetStatusAndData");
                // Peek reads the oldest queued status without taking it off the queue.
                doc.LoadXml((string)queue.Peek());
            }
            return doc.DocumentElement["State"].InnerText;
        }

        [Theory]
        [InlineData(typeof(FLRCalibratePmt), "25", "Idle")]
        [InlineData(typeof(FLRCalibrateWavelength), "9", "Idle")]
        [InlineData(typeof(FLRCalibrateWavelength), null, "Error")]
        public void IgnorableAlarm_ReadsIdleAfterTheDialogLostTheFocus(Type type, string typeValue, string state)
        {
            Start("F");
            using (var dialog = (FlrDiagDialogBaseClass)Activator.CreateInstance(type, (IRemoteFLR)flr))
            {
                // Activate then deactivate, so the dialog has lost the focus when the status
                // arrives.
                foreach (string e in new[] { "OnActivated", "OnDeactivate" })
                    Call(dialog, e, EventArgs.Empty);
                // Type values 25 on PMT calibration and 9 on wavelength calibration are expected
                // to read Idle; with no TypeValue the state stays Error.
                Assert.Equal(state, DialogState(dialog, typeValue));
            }
        }

        [Fact]
        public void AbortedRun_StartWaitsForTheCountdownAndCompletesOnce()
        {
            Start("B");
            sim.LampOn = true;
            // A 60 second run keeps calibration running until Stop resets it.
            sim.RunSeconds = 60;
            using (var dialog = new FLRCalibratePmt(flr))
            {
                Action update = () => { Poll(); Call(dialog, "realtimeThread_DisplayStatusDataEvent", new System.Collections.Queue(new[] { flr.StatusXml })); };
                // Six timer ticks run down the dialog's countdown.
                Action countDown = () => { for (int i = 0; i < 6; i++) Call(dialog, "timer1_Tick", null, EventArgs.Empty); };
                update();
                Call(dialog, "startStopButton_Click", null, EventArgs.Empty);
                update();
                countDown();
                Call(dialog, "startStopButton_Click", null, EventArgs.Empty);   // Stop: the instrument is reset to idle
                update();
                // Right after Stop the button stays disabled until the countdown has run again.
                Assert.False(dialog.StartStopButton.Enabled);
                countDown();
                update();
                Assert.True(dialog.StartStopButton.Enabled);
                Assert.Equal("Start", dialog.StartStopButton.Text);
            }
        }

        // ---------------------------------------------------------------- diagnostic results as text

        [Theory]
        [InlineData("AutoOptimizeGain", "Auto Optimize Gain Results\r\nGain: 6.25\r\nEmission: 800.00\r\n")]
        [InlineData("PmtCalibration", "PMT Calibration Results\r\nA0: 0.01\r\nA1: 1.10\r\nA2: 0.01\r\nA3: 0.00\r\nA4: 0.03\r\nRo: 12.05\r\n")]
        [InlineData("Calibration", "Wavelength Calibration Results\r\nPassed: Yes\r\nCalibration error: 0.00 nm\r\n")]
        [InlineData("NoiseDriftTest", "Noise and Drift Test Results\r\nNoise: 0.08\r\nDrift: 0.01\r\nPassed: Yes\r\n")]
        [InlineData("RamanNoiseTest", "Raman Noise Test Results\r\nRaman signal: 800.00\r\nNoise: 0.08\r\nSignal to noise: 10000.00\r\n")]
        [InlineData("NormalizeUnits", "Normalize Units Results\r\nRaman wavelength: 309.46 nm\r\nRaman counts: 800.00\r\nRaman gain: 1.00\r\n")]
        [InlineData("SampleScanResult", "Wavelength Scan Results\r\nStart wavelength: 300.00 nm\r\nEnd wavelength: 500.00 nm\r\nPeak wavelength: 370.00 nm\r\nPeak intensity: 1000.00\r\n")]
        [InlineData("Unknown", null)]
        public void XmlToText_FormatsEachResultKindAndRefusesOthers(string kind, string text)
        {
            Start("X");
            // Zero run time lets each command finish at once, so its results are ready to read.
            sim.RunSeconds = 0;
            sim.LampOn = true;
            Poll();
            // Kept for the "Unknown" case, where no command runs and the root name is one the
            // formatter does not accept.
            string xml = "<A30FLUnknown><A0>1</A0></A30FLUnknown>";
            switch (kind)
            {
                case "AutoOptimizeGain": flr.AutoOptimizeGain(); flr.GetAutoOptimizeGainResults(out xml); break;
                case "PmtCalibration": flr.CalibratePmt(); flr.GetPmtCalibrationResults(out xml); break;
                case "Calibration": flr.PerformCalibration(); flr.GetCalibrationResults(out xml); break;
                case "NoiseDriftTest": flr.PerformNoiseTest(); flr.GetNoiseTestResults(out xml); break;
                case "RamanNoiseTest": flr.RamanNoiseTest(); flr.GetRamanNoiseTestResults(out xml); break;
                case "NormalizeUnits": flr.NormalizeUnits(); flr.GetNormalizeUnitsResults(out xml); break;
                case "SampleScanResult": flr.PerformSampleScan(300, 500, 10, true, 300, 1, true); flr.GetSampleScanResults(out xml); break;
            }
            string textOut;
            // XmlToText returns true only for a known result kind; when it refuses, the text comes
            // back empty.
            Assert.Equal(text != null, fm.XmlToText(xml, out textOut));
            Assert.Equal(text ?? "", textOut);
            if (text == null)
                Assert.False(fm.XmlToText("not xml", out textOut));
        }

        // ---------------------------------------------------------------- startup settings

        [Fact]
        public void StartupSettings_RoundTripStoreRestoreAndRunStartup()
        {
            Start("U");
            fm.Log = new MessageLog();
            // With no settings file yet, the defaults apply and the lamp-on box is checked.
            fm.RestoreSettings();                          // no file yet: the defaults, lamp on
            var lampOn = Find<CheckBox>(fm.EquilControl, "lampOnCheckBox");
            Assert.True(lampOn.Checked);
            Assert.True(fm.RunStartup());
            Assert.True(sim.LampOn);
            Assert.Contains("FLRFormManager: RunStartup() begins", fm.Log.Messages);

            // Every "true" in the settings string becomes "false", which turns the startup lamp
            // setting off.
            string off = fm.Settings.Replace("true", "false");
            fm.Settings = off;
            Assert.Equal(off, fm.Settings);
            fm.RunStartup();
            Assert.False(sim.LampOn);

            // what the equilibration page shows is what gets stored, and a new manager restores it
            lampOn.Checked = false;
            fm.StoreSettings();
            var again = new FLRFormManager { Log = new MessageLog() };
            again.Initialize(flr.Name, parent, null, null);
            again.RestoreSettings();
            Assert.False(Find<CheckBox>(again.EquilControl, "lampOnCheckBox").Checked);
            sim.LampOn = true;
            again.RunStartup();
            Assert.False(sim.LampOn);
            // DefaultSettings puts the lamp-on default back in the new manager.
            again.DefaultSettings();
            Assert.True(Find<CheckBox>(again.EquilControl, "lampOnCheckBox").Checked);
            again.RunStartup();
            Assert.True(sim.LampOn);

            sim.RunSeconds = 30;
            flr.CalibratePmt();
            // With a run in progress at stage 1, interrupting startup sends Reset and returns
            // stage and state to their start values.
            again.StartupStage = 1;
            again.InterruptStartup();
            Assert.Equal("Reset", sim.LastCommand);
            Assert.Equal(0, again.StartupStage);
            Assert.Equal(StState.None, again.StartupState);
        }

        // ---------------------------------------------------------------- FLRGlobals

        [Fact]
        public void FLRGlobals_CachesAvailabilityAndRolePerConfiguration()
        {
            Start("R");
            flr.RoleName = "FLR left";
            // Reading the status control creates the globals for this instrument's configuration.
            UserControl status = fm.StatusControl;            // creates the globals of this configuration
            // A one hour interval holds the cached values, so later changes stay unseen until the
            // interval is set to zero.
            InstrumentGlobals<IRemoteFLR>.RefreshInterval = TimeSpan.FromHours(1);
            Assert.Equal("FLR left", FLRGlobals.RoleName(flr.Name));
            Assert.True(FLRGlobals.IsAvailable(flr.Name));
            // An unknown instrument name yields an empty role and not available.
            Assert.Equal("", FLRGlobals.RoleName("A30-FL#none"));
            Assert.False(FLRGlobals.IsAvailable("A30-FL#none"));

            flr.RoleName = "FLR right";
            sim.ExclusiveOwner = "another console";
            Poll();
            Assert.Equal("FLR left", FLRGlobals.RoleName(flr.Name));   // cached
            Assert.True(FLRGlobals.IsAvailable(flr.Name));
            InstrumentGlobals<IRemoteFLR>.RefreshInterval = TimeSpan.Zero;
            Assert.Equal("FLR right", FLRGlobals.RoleName(flr.Name));
            Assert.False(FLRGlobals.IsAvailable(flr.Name));

            // the status control shows them
            Show(status);
            var values = (ConsoleLabel[])Field(status, "values");
            // The status control shows the role at index 11 and availability at index 12 once its
            // realtime display refreshes.
            Assert.True(WaitFor(() => values[11].Text == "FLR right" && values[12].Text == "No"));
        }
    }
}
