/*
 * Hosts the detector's status control beside a group of three buttons. Each button builds a fresh
 * diagnostic dialog on the shared remote and shows it modally through ShowDiagnostic.
 * InitializeComponent creates the status control with iRemoteFLR, so the constructor must set that
 * field first.
 */
using System;
using System.Windows.Forms;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The detector's top form in the console: its live status and the diagnostics the user
    /// runs from here.
    /// </summary>
    public class FLRTopForm : Form
    {
        public ConsoleToolBar toolBar;

        private IRemoteFLR iRemoteFLR = null;
        private FLRStatusControl statusControl;
        private GroupBox diagnosticsGroupBox;
        private Button calibratePmtButton;
        private Button calibrateWavelengthButton;
        private Button normalizeUnitsButton;

        public FLRTopForm(IRemoteFLR iRemote)
        {
            iRemoteFLR = iRemote;
            InitializeComponent();
        }

        private void calibratePmtButton_Click(object sender, EventArgs e)
        {
            ShowDiagnostic(new FLRCalibratePmt(iRemoteFLR));
        }

        private void calibrateWavelengthButton_Click(object sender, EventArgs e)
        {
            ShowDiagnostic(new FLRCalibrateWavelength(iRemoteFLR));
        }

        private void normalizeUnitsButton_Click(object sender, EventArgs e)
        {
            ShowDiagnostic(new FLRNormailzeUnits(iRemoteFLR));
        }

        /// <summary>
        /// One diagnostic at a time: the dialog is modal over this form.
        /// </summary>
        private void ShowDiagnostic(FlrDiagDialogBaseClass dialog)
        {
            try
            {
                // The using disposes the dialog once ShowDialog returns or throws. Any exception
                // is logged and not passed to the caller.
                using (dialog)
                    dialog.ShowDialog(this);
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }

        private void InitializeComponent()
        {
            this.toolBar = new Talrelor.ACQUITY.ConsoleToolBar();
            this.statusControl = new Talrelor.ACQUITY.FLRStatusControl(iRemoteFLR, false);
            this.diagnosticsGroupBox = new System.Windows.Forms.GroupBox();
            this.calibratePmtButton = new System.Windows.Forms.Button();
            this.calibrateWavelengthButton = new System.Windows.Forms.Button();
            this.normalizeUnitsButton = new System.Windows.Forms.Button();
            this.diagnosticsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            this.toolBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolBar.Name = "toolBar";
            // 
            // statusControl
            // 
            this.statusControl.Location = new System.Drawing.Point(8, 40);
            this.statusControl.Name = "statusControl";
            // 
            // diagnosticsGroupBox
            // 
            this.diagnosticsGroupBox.Controls.Add(this.calibratePmtButton);
            this.diagnosticsGroupBox.Controls.Add(this.calibrateWavelengthButton);
            this.diagnosticsGroupBox.Controls.Add(this.normalizeUnitsButton);
            this.diagnosticsGroupBox.Location = new System.Drawing.Point(504, 40);
            this.diagnosticsGroupBox.Name = "diagnosticsGroupBox";
            this.diagnosticsGroupBox.Size = new System.Drawing.Size(200, 124);
            this.diagnosticsGroupBox.TabIndex = 1;
            this.diagnosticsGroupBox.Text = Resources.GetString("TopForm_Diagnostics");
            // 
            // calibratePmtButton
            // 
            this.calibratePmtButton.Location = new System.Drawing.Point(12, 22);
            this.calibratePmtButton.Name = "calibratePmtButton";
            this.calibratePmtButton.Size = new System.Drawing.Size(176, 26);
            this.calibratePmtButton.TabIndex = 0;
            this.calibratePmtButton.Text = Resources.GetString("CalibratePmt_TestName") + "...";
            this.calibratePmtButton.Click += new System.EventHandler(this.calibratePmtButton_Click);
            // 
            // calibrateWavelengthButton
            // 
            this.calibrateWavelengthButton.Location = new System.Drawing.Point(12, 56);
            this.calibrateWavelengthButton.Name = "calibrateWavelengthButton";
            this.calibrateWavelengthButton.Size = new System.Drawing.Size(176, 26);
            this.calibrateWavelengthButton.TabIndex = 1;
            this.calibrateWavelengthButton.Text = Resources.GetString("CalibrateWavelength_CalibrateWavelength") + "...";
            this.calibrateWavelengthButton.Click += new System.EventHandler(this.calibrateWavelengthButton_Click);
            // 
            // normalizeUnitsButton
            // 
            this.normalizeUnitsButton.Location = new System.Drawing.Point(12, 90);
            this.normalizeUnitsButton.Name = "normalizeUnitsButton";
            this.normalizeUnitsButton.Size = new System.Drawing.Size(176, 26);
            this.normalizeUnitsButton.TabIndex = 2;
            this.normalizeUnitsButton.Text = Resources.GetString("NormalizeUnits_NormalizeUnits") + "...";
            this.normalizeUnitsButton.Click += new System.EventHandler(this.normalizeUnitsButton_Click);
            // 
            // FLRTopForm
            // 
            this.ClientSize = new System.Drawing.Size(720, 320);
            this.Controls.Add(this.diagnosticsGroupBox);
            this.Controls.Add(this.statusControl);
            this.Controls.Add(this.toolBar);
            this.Name = "FLRTopForm";
            this.Text = Resources.GetString("ProductName");
            this.diagnosticsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
