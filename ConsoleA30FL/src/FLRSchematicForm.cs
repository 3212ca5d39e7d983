/*
 * Shows channel A's light path as five boxed stages joined by connector lines, with a state line
 * above them and a link that brings up the diagnostics top form. A RealtimeThread drives two
 * handlers. One fetches the status XML from the remote. The other receives a status object, uses
 * it only as a go/no-go check, and reads every value from the remote's own properties. The order
 * of stages fixes both the boxes' layout and the stageValues index each value is written to, so
 * InitializeComponent must build those labels before the constructor enables the thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The interactive display: the detector's light path (lamp, excitation, flow cell, emission,
    /// PMT) with the live values of channel A at each stage.
    /// </summary>
    public class FLRSchematicForm : Form
    {
        public ConsoleToolBar toolbar;

        // Stage titles, left to right along the light path.
        private static readonly string[] stages = new string[] {
            "Schematic_Lamp", "Schematic_Excitation", "Schematic_FlowCell", "Schematic_Emission", "Schematic_Pmt" };

        private IRemoteFLR iRemoteFLR = null;
        private FLRTopForm topForm = null;
        private RealtimeThread realtimeThread;
        private ConsoleLabel stateText;
        private ConsoleLabel[] stageValues;
        private LinkLabel diagnosticsLink;

        public FLRSchematicForm(IRemoteFLR iRemote, FLRTopForm flrTopForm)
        {
            iRemoteFLR = iRemote;
            topForm = flrTopForm;
            InitializeComponent();

            realtimeThread = new RealtimeThread(this);
            realtimeThread.RealTimeThreadEvent += new RealtimeThread.RealTimeThreadHandler(realtimeThread_RealTimeThreadEvent);
            realtimeThread.DisplayStatusDataEvent += new RealtimeThread.DisplayStatusDataHandler(realtimeThread_DisplayStatusDataEvent);
            realtimeThread.EnableUpdates = true;
        }

        private void realtimeThread_RealTimeThreadEvent(out object statusObject)
        {
            statusObject = iRemoteFLR == null ? null : iRemoteFLR.StatusXml;
        }

        private void realtimeThread_DisplayStatusDataEvent(object oStatusXml)
        {
            try
            {
                // The XML is never parsed here. A null or empty status, or a non-string object
                // (which 'as' turns into null), returns at once and leaves the previous values
                // shown.
                if (iRemoteFLR == null || string.IsNullOrEmpty(oStatusXml as string))
                    return;
                Channel channel = iRemoteFLR.ChannelA;
                string nm = Resources.GetString("Schematic_Wavelength");

                stateText.Text = iRemoteFLR.StatusState;
                stageValues[0].Text = string.Format(Resources.GetString("Status_LampValue"), iRemoteFLR.LampState, iRemoteFLR.LampHours);
                stageValues[1].Text = string.Format(nm, channel.excitationWavelength);
                stageValues[2].Text = channel.emission + " " + iRemoteFLR.SignalUnits;
                stageValues[3].Text = string.Format(nm, channel.emissionWavelength);
                stageValues[4].Text = Resources.GetString("Status_Gain") + " " + iRemoteFLR.Gain;
            }
            catch (Exception e)
            {
                // A failure part-way leaves the labels already written with their new text and the
                // rest with their old text; it is logged, not rethrown.
                TraceLog.WriteException(e);
            }
        }

        private void diagnosticsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // BringToFront raises the form when it is already open behind other windows.
            topForm.Show();
            topForm.BringToFront();
        }

        /// <summary>
        /// Boxes are 100 px wide and start 124 px apart from x 12, so box i-1 ends at
        /// 12+(i-1)*124+100 = i*124-12 and box i starts at i*124+12. The 24 px connector placed at
        /// i*124-12 exactly fills that gap. At y 107 it sits near the middle of the 56 px boxes
        /// that start at y 80. The last box ends at x 608, inside the 640 px client width.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolbar = new Talrelor.ACQUITY.ConsoleToolBar();
            this.stateText = new Talrelor.ACQUITY.ConsoleLabel();
            this.diagnosticsLink = new System.Windows.Forms.LinkLabel();
            this.stageValues = new ConsoleLabel[stages.Length];
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolbar.Name = "toolbar";
            // 
            // stateText
            // 
            this.stateText.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.InfoLarge;
            this.stateText.ForeColor = System.Drawing.Color.Navy;
            this.stateText.Location = new System.Drawing.Point(12, 44);
            this.stateText.Name = "stateText";
            this.stateText.Size = new System.Drawing.Size(400, 24);
            // 
            // one box a stage, joined by a line
            // 
            for (int i = 0; i < stages.Length; i++)
            {
                Panel box = new Panel();
                box.BorderStyle = BorderStyle.FixedSingle;
                box.BackColor = Color.FromArgb(226, 234, 243);
                box.Location = new Point(12 + i * 124, 80);
                box.Size = new Size(100, 56);

                ConsoleLabel title = new ConsoleLabel();
                title.ConsoleFontStyle = FontStyleType.Bold;
                title.ForeColor = Color.SlateGray;
                title.Location = new Point(4, 4);
                title.Size = new Size(90, 20);
                title.Text = Resources.GetString(stages[i]);
                box.Controls.Add(title);

                stageValues[i] = new ConsoleLabel();
                stageValues[i].ConsoleFontStyle = FontStyleType.RegularBold;
                stageValues[i].ForeColor = Color.Navy;
                stageValues[i].Location = new Point(4, 28);
                stageValues[i].Size = new Size(90, 20);
                box.Controls.Add(stageValues[i]);
                this.Controls.Add(box);

                if (i > 0)
                {
                    Panel line = new Panel();
                    line.BackColor = Color.SlateGray;
                    line.Location = new Point(i * 124 - 12, 107);
                    line.Size = new Size(24, 2);
                    this.Controls.Add(line);
                }
            }
            // 
            // diagnosticsLink
            // 
            this.diagnosticsLink.Location = new System.Drawing.Point(12, 150);
            this.diagnosticsLink.Name = "diagnosticsLink";
            this.diagnosticsLink.Size = new System.Drawing.Size(200, 20);
            this.diagnosticsLink.TabIndex = 0;
            this.diagnosticsLink.TabStop = true;
            this.diagnosticsLink.Text = Resources.GetString("TopForm_Diagnostics");
            this.diagnosticsLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.diagnosticsLink_LinkClicked);
            // 
            // FLRSchematicForm
            // 
            this.ClientSize = new System.Drawing.Size(640, 190);
            this.Controls.Add(this.diagnosticsLink);
            this.Controls.Add(this.stateText);
            this.Controls.Add(this.toolbar);
            this.Name = "FLRSchematicForm";
            this.Text = Resources.GetString("InteractiveDisplayName");
            this.ResumeLayout(false);
        }
    }
}
