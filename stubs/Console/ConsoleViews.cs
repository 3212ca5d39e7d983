// Stand-in for the console framework's views: the system tool bar (ConsoleToolBar), the navigator
// (ConsoleTreeView), the instrument picture with its LEDs (InstrumentImage) and the leak detector control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The console's tool bar. Buttons are keyed by name; the lamp button shows image 0, 1 or 2
    /// (off, on, error); a button raises ToolButtonClick and then its own delegate when clicked.
    /// </summary>
    public class ConsoleToolBar : ToolStrip
    {
        public enum ToolButton { ToggleLamp, AutoZero }
        public delegate void ToolButtonDelegate(object sender, EventArgs e);

        public event EventHandler ToolButtonClick;

        private readonly Dictionary<ToolStripButton, ToolButtonDelegate> delegates = new Dictionary<ToolStripButton, ToolButtonDelegate>();

        public ConsoleToolBar()
        {
            ConsoleStatusLED leds = new ConsoleStatusLED();
            ImageList = new ImageList { ImageSize = new Size(ConsoleStatusLED.Size, ConsoleStatusLED.Size) };
            ImageList.Images.Add(leds.LEDBitmap(LED.Mode.Off));
            ImageList.Images.Add(leds.LEDBitmap(LED.Mode.Green));
            ImageList.Images.Add(leds.LEDBitmap(LED.Mode.Red));
        }

        public ToolStripButton AddButton(ToolButton kind, string toolTip, string key)
        {
            ToolStripButton button = new ToolStripButton(kind == ToolButton.ToggleLamp ? "Lamp" : "Auto Zero")
            {
                Name = key, Tag = kind, ToolTipText = toolTip, ImageIndex = kind == ToolButton.ToggleLamp ? 0 : -1,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText
            };
            button.Click += OnButtonClick;
            Items.Add(button);
            return button;
        }

        /// <summary>Sets the delegate of the last button of this kind; the instrument name goes into its tool tip if it has none.</summary>
        public void SetButtonDelegate(ToolButton kind, ToolButtonDelegate handler, string instrumentName)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                ToolStripButton button = Items[i] as ToolStripButton;
                if (button != null && kind.Equals(button.Tag))
                {
                    delegates[button] = handler;
                    if (string.IsNullOrEmpty(button.ToolTipText))
                        button.ToolTipText = instrumentName;
                    return;
                }
            }
        }

        public ToolStripButton GetButton(string key)
        {
            return Items[key] as ToolStripButton;
        }

        public void EnableButton(string key, bool enable)
        {
            ToolStripButton button = GetButton(key);
            if (button != null)
                button.Enabled = enable;
        }

        public void SetButtonImage(string key, int imageIndex)
        {
            ToolStripButton button = GetButton(key);
            if (button != null)
                button.ImageIndex = imageIndex;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            EventHandler click = ToolButtonClick;
            if (click != null)
                click(sender, e);
            ToolButtonDelegate handler;
            if (delegates.TryGetValue((ToolStripButton)sender, out handler))
                handler(sender, e);
        }
    }

    /// <summary>The console's navigator: selecting a node calls the callback registered for its name path ("parent|child").</summary>
    public class ConsoleTreeView : TreeView
    {
        private readonly Dictionary<string, Action> callbacks = new Dictionary<string, Action>();

        public void SetCallback(string namePath, Action callback)
        {
            callbacks[namePath] = callback;
        }

        /// <summary>Calls the callback of the node: the one registered for the shortest name path that ends at the node.</summary>
        public bool RunCallback(TreeNode node)
        {
            string path = null;
            for (TreeNode n = node; n != null; n = n.Parent)
            {
                path = path == null ? n.Name : n.Name + "|" + path;
                Action callback;
                if (callbacks.TryGetValue(path, out callback))
                {
                    callback();
                    return true;
                }
            }
            return false;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            RunCallback(e.Node);
        }
    }

    /// <summary>
    /// A picture of the instrument with its status LEDs laid over it. A subclass sets pictureBox,
    /// bitmap, bitmapHighLighted (shown while the mouse is over it), leds and ledLocations (in the
    /// picture's design size), then calls InitializeBase.
    /// </summary>
    public class InstrumentImage : UserControl
    {
        protected PictureBox pictureBox;
        protected Bitmap bitmap, bitmapHighLighted;
        protected PictureBox[] leds;
        protected Point[] ledLocations;

        private readonly ConsoleStatusLED ledBitmaps = new ConsoleStatusLED();
        private readonly ToolTip toolTip = new ToolTip();
        private Size designSize;

        public InstrumentImage() : this("") { }

        public InstrumentImage(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }

        public string ToolTipText
        {
            get { return toolTip.GetToolTip(this); }
            set { toolTip.SetToolTip(this, value); }
        }

        /// <summary>The state text each LED shows now ("Off", "Green", ...).</summary>
        public string[] LedStates { get; private set; } = new string[0];

        protected void InitializeBase(int ledCount)
        {
            designSize = Size;
            LedStates = new string[ledCount];
            if (pictureBox != null)
            {
                pictureBox.Image = bitmap;
                toolTip.SetToolTip(pictureBox, ToolTipText);
                pictureBox.MouseEnter += (s, e) => { if (bitmapHighLighted != null) pictureBox.Image = bitmapHighLighted; };
                pictureBox.MouseLeave += (s, e) => pictureBox.Image = bitmap;
                pictureBox.Click += (s, e) => OnClick(e);
            }
            UpdateLedStates(new string[ledCount]);
            PlaceLeds();
        }

        public void UpdateLedStates(string[] states)
        {
            if (leds == null)
                return;
            for (int i = 0; i < leds.Length && i < states.Length; i++)
            {
                LedStates[i] = states[i] ?? "Off";
                leds[i].Image = ledBitmaps.LEDBitmap(LED.ModeOf(LedStates[i]));
                leds[i].BringToFront();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            PlaceLeds();
        }

        /// <summary>Keeps each LED at its place on the picture when the picture is stretched.</summary>
        private void PlaceLeds()
        {
            if (leds == null || ledLocations == null || designSize.Width == 0 || designSize.Height == 0)
                return;
            for (int i = 0; i < leds.Length && i < ledLocations.Length; i++)
                leds[i].Location = new Point(ledLocations[i].X * Width / designSize.Width, ledLocations[i].Y * Height / designSize.Height);
        }
    }

    /// <summary>Shows a leak detector's state and lets the user enable or disable it.</summary>
    public class LeakDetectorUserControl : UserControl
    {
        private readonly Label caption = new Label { Location = new Point(4, 4), AutoSize = true };
        private readonly Label state = new Label { Location = new Point(4, 24), AutoSize = true };
        private readonly CheckBox enabled = new CheckBox { Location = new Point(4, 44), AutoSize = true, Text = "Enabled" };
        private ILeakDetector leakDetector;
        private bool updating;

        public LeakDetectorUserControl()
        {
            Size = new Size(220, 70);
            Controls.AddRange(new Control[] { caption, state, enabled });
            enabled.CheckedChanged += (s, e) => { if (!updating && leakDetector != null) leakDetector.EnableConfig(enabled.Checked, Index); };
        }

        public int Index { get; set; }
        public string InstrumentId { get; set; }

        public ILeakDetector LeakDetector
        {
            get { return leakDetector; }
            set { leakDetector = value; UpdateControl(); }
        }

        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; caption.Text = value; }
        }

        public string StateText { get { return state.Text; } }
        public bool ConfigEnabled { get { return enabled.Checked; } set { enabled.Checked = value; } }

        /// <summary>Reads the detector's state and configuration into the control.</summary>
        public void UpdateControl()
        {
            updating = true;
            try
            {
                enabled.Enabled = leakDetector != null;
                if (leakDetector == null)
                {
                    state.Text = LeakDetectorState.NotPresent.ToString();
                    return;
                }
                LeakDetectorState s = leakDetector.State(Index);
                state.Text = s.ToString();
                state.ForeColor = s == LeakDetectorState.Leak ? Color.Red : ForeColor;
                enabled.Checked = leakDetector.Config(Index) == LeakDetectorConfig.Enabled;
            }
            finally { updating = false; }
        }
    }
}
