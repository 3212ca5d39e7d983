/*
 * Runs a PMT calibration on a remote FLR device from a dialog built on FlrDiagDialogBaseClass,
 * which drives the run through the overridden hooks. Start asks the device to calibrate.
 * GetStatusAndData is polled for status XML: if the state is the error state and the alarm type is
 * 25, it rewrites the state to idle before queuing the XML. GetResults fetches the results XML,
 * and DisplayResults fills the six value labels (A0 to A4 and Ro) and keeps the XML for printing.
 * The Activated handler caches the state strings that GetStatusAndData compares against, so that
 * comparison depends on the dialog having been activated at least once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Talrelor.ACQUITY;
using Talrelor.ACQUITY.Remote;

using Talrelor.Controls;

namespace Talrelor.ACQUITY
{
	/// <summary>
	/// Summary description for Calibrate PMT.
	/// </summary>
	/// 
    public class FLRCalibratePmt : FlrDiagDialogBaseClass
    {
        /// <summary>
        /// This is looked up once for the type, and the constructor uses it as both FunctionName
        /// and FunctionNameToLog.
        /// </summary>
        private static string PMTCALIBRATION = Resources.GetICSEnumeration("tFunction", "Fid_CalibratePMT_1012");

        /// <summary>
        /// Only the IRemoteFLR constructor sets this, and every override that talks to the device
        /// goes through it.
        /// </summary>
        private Talrelor.ACQUITY.Remote.IRemoteFLR iRemoteFLR = null;
        /// <summary>
        /// This stays null until DisplayResults first runs, and the print handler reads it.
        /// </summary>
        private String xmlResult;

        private System.Windows.Forms.Panel resultsPanel;
        private Talrelor.ACQUITY.ConsoleLabel resultsLabel;
        private System.Windows.Forms.Button printButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button resultsButton;
        private Talrelor.Controls.CounterControl runtimeCounter;
        private ConsoleLabel functionState;

		private System.ComponentModel.Container components = null;

        private ConsoleLabel consoleLabel1;
        private ConsoleLabel consoleLabel3;
        private ConsoleLabel consoleLabel4;
        private ConsoleLabel consoleLabel5;
        private ConsoleLabel consoleLabel7;
        private ConsoleLabel consoleLabel11;
        private ConsoleLabel a0Label;
        private ConsoleLabel a0;
        private ConsoleLabel a1Label;
        private ConsoleLabel a1;
        private ConsoleLabel a2Label;
        private ConsoleLabel a2;
        private ConsoleLabel a3Label;
        private ConsoleLabel a3;
        private ConsoleLabel a4Label;
        private ConsoleLabel a4;
        private ConsoleLabel roLabel;
        private ConsoleLabel ro;
        private ConsoleLabel runtimeLabel;

        /// <summary>
        /// This holds the help file and keyword saved in Activated, which Deactivate passes back to
        /// restore the earlier help ID.
        /// </summary>
        string filename;
        string keyword;

        private string parentHelpFile = null;
        private string helpFile = null;
        private string helpKeyword = null;

        private ConsoleButton startStopButton;

        private ConsoleLabel warningMessage;
        private ConsoleLabel errorMessage;

        /// <summary>
        /// Both stay null until the first Activated event; until then, the String.Compare in
        /// GetStatusAndData matches only a null state.
        /// </summary>
        private string systemStateError_5 = null;
        private string systemStateIdle_1 = null;

        /// <summary>
        /// This builds the controls only: no device is attached, and the base dialog is handed none
        /// of its controls.
        /// </summary>
        public FLRCalibratePmt()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exception)
            {
                TraceLog.WriteException(exception);
            }
        }

        /// <summary>
        /// Any exception here is dropped without logging, so a failure partway leaves later
        /// assignments such as FunctionName and the help fields unset.
        /// </summary>
        public FLRCalibratePmt(IRemoteFLR iRemote)
        {
            try
            {
                InitializeComponent();

                iRemoteFLR = iRemote;
                // These assignments give the base dialog the controls it drives while the function
                // runs.
                FunctionStateLabel = functionState;
                RuntimeCounter = runtimeCounter;
                StartStopButton = startStopButton;
                CloseButton = closeButton;
                BottomControl = resultsPanel;
                ResultsButton = resultsButton;

                // For this product to always use the driver name rather then the device name.
                InstrIdentifier = iRemoteFLR.Name;

                FunctionName = PMTCALIBRATION;
                FunctionNameToLog = PMTCALIBRATION;

                // This records the dialog height with the results panel hidden, measured before
                // the panel is shown.
                heightHideResults = SystemInformation.CaptionHeight + ClientSize.Height;

                IdentityInfo identityInfo = Identity.Info();
                parentHelpFile = identityInfo.HelpFile + ".chm";
                // For example, a HelpSubFile of "Sub" becomes "Sub.chm::", ready for a topic name
                // to be appended.
                helpFile = identityInfo.HelpSubFile + ".chm::";
                helpKeyword = identityInfo.HelpKeyword("console_detector_troubleshooting");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Printing is disabled for the new run so results from the previous run can't be printed.
        /// DisplayResults enables it again.
        /// </summary>
        protected override bool Start()
        {
            printButton.Enabled = false;

            // The base class uses the returned value to decide whether the function started.
            return iRemoteFLR.CalibratePmt();
        }

        /// <summary>
        /// Only the value labels are blanked; the caption labels and the stored xmlResult stay as
        /// they are.
        /// </summary>
        protected override void ClearResults()
        {
            a0.Text = "";
            a1.Text = "";
            a2.Text = "";
            a3.Text = "";
            a4.Text = "";
            ro.Text = "";
        }

        /// <summary>
        /// Each poll returns a queue holding exactly one status string.
        /// </summary>
        protected override Queue GetStatusAndData()
        {
            string status = iRemoteFLR.StatusXml;
            // The state is read separately from the XML, and it only decides whether the XML is
            // parsed and possibly rewritten.
            string curState = iRemoteFLR.StatusState;

            // systemStateError_5 is filled when the dialog is first activated and kept after
            // Deactivate, so the rewrite below also runs while another window has the focus.
            if (String.Compare(curState, systemStateError_5) == 0)
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Malformed status XML throws here.
                xmlDocument.LoadXml(status);
                XmlNode itemRoot = xmlDocument.DocumentElement;

                // A missing LedAlarm or TypeValue element passes the status on as it is;
                // non-numeric text throws here.
                XmlNode ledAlarm = itemRoot["LedAlarm"];
                // For example, a status with LedAlarm/TypeValue "25" gives 25 and the state is
                // rewritten, while a status without LedAlarm gives 0 and is queued unchanged.
                int AlarmTypeValue = (ledAlarm == null || ledAlarm["TypeValue"] == null) ? 0 : Convert.ToInt32(ledAlarm["TypeValue"].InnerText);

                if (AlarmTypeValue == 25) // Test is fine, changing the state to SY_Idle
                {
                    // The status XML is edited before it is queued, so the base class sees the
                    // idle state instead of the error state for this alarm type and does not treat
                    // the run as failed.
                    itemRoot["State"].InnerText = systemStateIdle_1;
                    status = xmlDocument.OuterXml;
                }
            }

            Queue messageQueue = new Queue();
            messageQueue.Enqueue(status);
            return messageQueue;
        }

        protected override void GetResults(out string resultsXml, out bool xmlResults)
        {
            // The device fills resultsXml directly through the out parameter.
            iRemoteFLR.GetPmtCalibrationResults(out resultsXml);
            // This is always true here, so the results string is always passed on as XML.
            xmlResults = true;
        }

        protected override void OnDiagResultsAvailable()
        {
            // The results handler is called only when the results are hidden, so results arriving
            // while they are already shown leave the view alone.
            if (!bShowResults) resultsButton_Click(this, new EventArgs());   
        }

        protected override void DisplayResults(XmlNode resultsRoot)
        {
            // The raw XML is kept for printButton_Click, which formats it again through XmlToText.
            xmlResult = resultsRoot.OuterXml;

            // Each of A0 to A4 and Ro must be present; a missing element throws
            // NullReferenceException.
            a0.Text = resultsRoot["A0"].InnerText;
            a1.Text = resultsRoot["A1"].InnerText;
            a2.Text = resultsRoot["A2"].InnerText;
            a3.Text = resultsRoot["A3"].InnerText;
            a4.Text = resultsRoot["A4"].InnerText;
            ro.Text = resultsRoot["Ro"].InnerText;

            printButton.Enabled = true;
        }

        // The method popup the led alarm message when the test is running.
        protected override void AdditionalStatusUpdateRunningOrNot(XmlNode asRoot)
        {
            // The root must carry a State element, or this throws before either branch runs.
            string CurState = asRoot["State"].InnerText;

            // The enumeration is looked up on every call instead of using the cached field, so
            // this still works while the dialog is inactive.
            if (CurState == Resources.GetICSEnumeration("tSystemState", "SystemStateError_5"))
            {
                // In the error state, LedAlarm and its Type child must both be present, or the
                // Type lookup throws NullReferenceException.
                XmlNode ledAlarm = asRoot["LedAlarm"];
                // An empty alarm type falls back to the generic FLR error text, so the label is
                // never blank in the error state.
                if (ledAlarm["Type"].InnerText != "")
                    errorMessage.TruncatedText = ledAlarm["Type"].InnerText;
                else
                    errorMessage.TruncatedText = Resources.GetString("FLR_Error");
            }
            else
            {
                // Any state other than error clears a message left over from an earlier poll.
                errorMessage.TruncatedText = string.Empty;
            }
        }

        protected override void InstrumentAbort()
        {
            // An abort resets the whole instrument rather than stopping only the calibration.
            iRemoteFLR.ResetInstrument();
        }

		/// <summary>
		/// Any parse or lookup failure is logged and the input is returned unchanged, so a print
		/// always gets some text. A null input also returns null.
		/// </summary>
		public static string XmlToText(string xmlIn)
		{
			// This starting value is replaced on both the success path and the failure path.
			string strOut = "";
			try
			{
				// Parse the XML document and get the first node.
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(xmlIn);

				XmlNode itemRoot = xmlDocument.DocumentElement;

				// Format the XML input as DiagResultDisplay defines.
				StringBuilder sb = new StringBuilder();
                // The output is built in a fixed order: the title, then A0 to A4, then Ro. Each
                // format resource gets exactly one argument, so it can refer only to {0}.
                sb.Append(Resources.GetString("CalibratePmt_ResultsTitle"));
                // A missing element throws NullReferenceException here, and the catch turns that
                // into the raw-XML fallback.
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsA0"), itemRoot["A0"].InnerText);
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsA1"), itemRoot["A1"].InnerText);
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsA2"), itemRoot["A2"].InnerText);
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsA3"), itemRoot["A3"].InnerText);
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsA4"), itemRoot["A4"].InnerText);
                sb.AppendFormat(Resources.GetString("CalibratePmt_ResultsRo"), itemRoot["Ro"].InnerText);
				strOut = sb.ToString();
			}
			catch(Exception exception)
			{
				TraceLog.WriteException(exception);
				// The unformatted XML is printed in place of the formatted text.
				strOut = xmlIn;
			}
			return strOut;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLRCalibratePmt));
            this.resultsButton = new System.Windows.Forms.Button();
            this.runtimeCounter = new Talrelor.Controls.CounterControl();
            this.runtimeLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.resultsPanel = new System.Windows.Forms.Panel();
            this.roLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.ro = new Talrelor.ACQUITY.ConsoleLabel();
            this.a4Label = new Talrelor.ACQUITY.ConsoleLabel();
            this.a4 = new Talrelor.ACQUITY.ConsoleLabel();
            this.a3Label = new Talrelor.ACQUITY.ConsoleLabel();
            this.a3 = new Talrelor.ACQUITY.ConsoleLabel();
            this.a2Label = new Talrelor.ACQUITY.ConsoleLabel();
            this.a2 = new Talrelor.ACQUITY.ConsoleLabel();
            this.a1Label = new Talrelor.ACQUITY.ConsoleLabel();
            this.a1 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel11 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel7 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel5 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel4 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel3 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel1 = new Talrelor.ACQUITY.ConsoleLabel();
            this.resultsLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.a0Label = new Talrelor.ACQUITY.ConsoleLabel();
            this.a0 = new Talrelor.ACQUITY.ConsoleLabel();
            this.printButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.functionState = new Talrelor.ACQUITY.ConsoleLabel();
            this.errorMessage = new Talrelor.ACQUITY.ConsoleLabel();
            this.startStopButton = new Talrelor.ACQUITY.ConsoleButton();
            this.warningMessage = new Talrelor.ACQUITY.ConsoleLabel();
            ((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.runtimeLabel)).BeginInit();
            this.resultsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.roLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ro)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a4Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a3Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a2Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a1Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a0Label)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.a0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.functionState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.startStopButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningMessage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // resultsButton
            // 
            resources.ApplyResources(this.resultsButton, "resultsButton");
            this.resultsButton.Name = "resultsButton";
            // 
            // runtimeCounter
            // 
            this.runtimeCounter.AboveSetPointFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.AboveWarningPointFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.runtimeCounter.BackFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.runtimeCounter.BelowSetFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Slate;
            this.runtimeCounter.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumericCondition;
            this.runtimeCounter.CounterHeight = 20;
            this.runtimeCounter.CounterY = 1;
            this.runtimeCounter.DecimalPlaces = 1;
            this.runtimeCounter.EnableThumbDragging = true;
            this.runtimeCounter.EnableWarningPoint = false;
            this.runtimeCounter.Exclusive = false;
            resources.ApplyResources(this.runtimeCounter, "runtimeCounter");
            this.runtimeCounter.ForeColor = System.Drawing.Color.Navy;
            this.runtimeCounter.Maximum = 100D;
            this.runtimeCounter.Minimum = 0D;
            this.runtimeCounter.Name = "runtimeCounter";
            this.runtimeCounter.Offline = false;
            this.runtimeCounter.SetPoint = 100D;
            this.runtimeCounter.ShowExtents = true;
            this.runtimeCounter.ShowMaximum = true;
            this.runtimeCounter.ShowSetPointLine = true;
            this.runtimeCounter.ShowTickMarks = false;
            this.runtimeCounter.ShowWarningPointLine = false;
            this.runtimeCounter.Text = null;
            this.runtimeCounter.Unbounded = true;
            this.runtimeCounter.Value = 0D;
            this.runtimeCounter.WarningPoint = 90D;
            // 
            // runtimeLabel
            // 
            this.runtimeLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.runtimeLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Wax;
            this.runtimeLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.runtimeLabel.DecimalPlaces = -1;
            this.runtimeLabel.Exclusive = false;
            resources.ApplyResources(this.runtimeLabel, "runtimeLabel");
            this.runtimeLabel.ForeColor = System.Drawing.Color.SlateGray;
            this.runtimeLabel.Name = "runtimeLabel";
            this.runtimeLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.runtimeLabel.Offline = false;
            this.runtimeLabel.WordWrap = false;
            // 
            // resultsPanel
            // 
            this.resultsPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.resultsPanel.Controls.Add(this.roLabel);
            this.resultsPanel.Controls.Add(this.ro);
            this.resultsPanel.Controls.Add(this.a4Label);
            this.resultsPanel.Controls.Add(this.a4);
            this.resultsPanel.Controls.Add(this.a3Label);
            this.resultsPanel.Controls.Add(this.a3);
            this.resultsPanel.Controls.Add(this.a2Label);
            this.resultsPanel.Controls.Add(this.a2);
            this.resultsPanel.Controls.Add(this.a1Label);
            this.resultsPanel.Controls.Add(this.a1);
            this.resultsPanel.Controls.Add(this.consoleLabel11);
            this.resultsPanel.Controls.Add(this.consoleLabel7);
            this.resultsPanel.Controls.Add(this.consoleLabel5);
            this.resultsPanel.Controls.Add(this.consoleLabel4);
            this.resultsPanel.Controls.Add(this.consoleLabel3);
            this.resultsPanel.Controls.Add(this.consoleLabel1);
            this.resultsPanel.Controls.Add(this.resultsLabel);
            this.resultsPanel.Controls.Add(this.a0Label);
            this.resultsPanel.Controls.Add(this.a0);
            this.resultsPanel.Controls.Add(this.printButton);
            resources.ApplyResources(this.resultsPanel, "resultsPanel");
            this.resultsPanel.ForeColor = System.Drawing.Color.Red;
            this.resultsPanel.Name = "resultsPanel";
            // 
            // roLabel
            // 
            this.roLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.roLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.roLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.roLabel.DecimalPlaces = -1;
            this.roLabel.Exclusive = false;
            resources.ApplyResources(this.roLabel, "roLabel");
            this.roLabel.ForeColor = System.Drawing.Color.SlateGray;
            this.roLabel.Name = "roLabel";
            this.roLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.roLabel.Offline = false;
            this.roLabel.WordWrap = false;
            // 
            // ro
            // 
            this.ro.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.ro.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.ro.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.ro.DecimalPlaces = -1;
            this.ro.Exclusive = false;
            resources.ApplyResources(this.ro, "ro");
            this.ro.ForeColor = System.Drawing.Color.Navy;
            this.ro.Name = "ro";
            this.ro.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.ro.Offline = false;
            this.ro.WordWrap = false;
            // 
            // a4Label
            // 
            this.a4Label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a4Label.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a4Label.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.a4Label.DecimalPlaces = -1;
            this.a4Label.Exclusive = false;
            resources.ApplyResources(this.a4Label, "a4Label");
            this.a4Label.ForeColor = System.Drawing.Color.SlateGray;
            this.a4Label.Name = "a4Label";
            this.a4Label.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a4Label.Offline = false;
            this.a4Label.WordWrap = false;
            // 
            // a4
            // 
            this.a4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a4.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a4.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.a4.DecimalPlaces = -1;
            this.a4.Exclusive = false;
            resources.ApplyResources(this.a4, "a4");
            this.a4.ForeColor = System.Drawing.Color.Navy;
            this.a4.Name = "a4";
            this.a4.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a4.Offline = false;
            this.a4.WordWrap = false;
            // 
            // a3Label
            // 
            this.a3Label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a3Label.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a3Label.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.a3Label.DecimalPlaces = -1;
            this.a3Label.Exclusive = false;
            resources.ApplyResources(this.a3Label, "a3Label");
            this.a3Label.ForeColor = System.Drawing.Color.SlateGray;
            this.a3Label.Name = "a3Label";
            this.a3Label.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a3Label.Offline = false;
            this.a3Label.WordWrap = false;
            // 
            // a3
            // 
            this.a3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a3.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a3.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.a3.DecimalPlaces = -1;
            this.a3.Exclusive = false;
            resources.ApplyResources(this.a3, "a3");
            this.a3.ForeColor = System.Drawing.Color.Navy;
            this.a3.Name = "a3";
            this.a3.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a3.Offline = false;
            this.a3.WordWrap = false;
            // 
            // a2Label
            // 
            this.a2Label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a2Label.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a2Label.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.a2Label.DecimalPlaces = -1;
            this.a2Label.Exclusive = false;
            resources.ApplyResources(this.a2Label, "a2Label");
            this.a2Label.ForeColor = System.Drawing.Color.SlateGray;
            this.a2Label.Name = "a2Label";
            this.a2Label.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a2Label.Offline = false;
            this.a2Label.WordWrap = false;
            // 
            // a2
            // 
            this.a2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a2.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a2.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.a2.DecimalPlaces = -1;
            this.a2.Exclusive = false;
            resources.ApplyResources(this.a2, "a2");
            this.a2.ForeColor = System.Drawing.Color.Navy;
            this.a2.Name = "a2";
            this.a2.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a2.Offline = false;
            this.a2.WordWrap = false;
            // 
            // a1Label
            // 
            this.a1Label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a1Label.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a1Label.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.a1Label.DecimalPlaces = -1;
            this.a1Label.Exclusive = false;
            resources.ApplyResources(this.a1Label, "a1Label");
            this.a1Label.ForeColor = System.Drawing.Color.SlateGray;
            this.a1Label.Name = "a1Label";
            this.a1Label.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a1Label.Offline = false;
            this.a1Label.WordWrap = false;
            // 
            // a1
            // 
            this.a1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a1.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a1.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.a1.DecimalPlaces = -1;
            this.a1.Exclusive = false;
            resources.ApplyResources(this.a1, "a1");
            this.a1.ForeColor = System.Drawing.Color.Navy;
            this.a1.Name = "a1";
            this.a1.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a1.Offline = false;
            this.a1.WordWrap = false;
            // 
            // consoleLabel11
            // 
            resources.ApplyResources(this.consoleLabel11, "consoleLabel11");
            this.consoleLabel11.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel11.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel11.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel11.DecimalPlaces = -1;
            this.consoleLabel11.Exclusive = false;
            this.consoleLabel11.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel11.Name = "consoleLabel11";
            this.consoleLabel11.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel11.Offline = false;
            this.consoleLabel11.WordWrap = false;
            // 
            // consoleLabel7
            // 
            resources.ApplyResources(this.consoleLabel7, "consoleLabel7");
            this.consoleLabel7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel7.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel7.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel7.DecimalPlaces = -1;
            this.consoleLabel7.Exclusive = false;
            this.consoleLabel7.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel7.Name = "consoleLabel7";
            this.consoleLabel7.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel7.Offline = false;
            this.consoleLabel7.WordWrap = false;
            // 
            // consoleLabel5
            // 
            resources.ApplyResources(this.consoleLabel5, "consoleLabel5");
            this.consoleLabel5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel5.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel5.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel5.DecimalPlaces = -1;
            this.consoleLabel5.Exclusive = false;
            this.consoleLabel5.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel5.Name = "consoleLabel5";
            this.consoleLabel5.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel5.Offline = false;
            this.consoleLabel5.WordWrap = false;
            // 
            // consoleLabel4
            // 
            resources.ApplyResources(this.consoleLabel4, "consoleLabel4");
            this.consoleLabel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel4.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel4.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel4.DecimalPlaces = -1;
            this.consoleLabel4.Exclusive = false;
            this.consoleLabel4.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel4.Name = "consoleLabel4";
            this.consoleLabel4.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel4.Offline = false;
            this.consoleLabel4.WordWrap = false;
            // 
            // consoleLabel3
            // 
            resources.ApplyResources(this.consoleLabel3, "consoleLabel3");
            this.consoleLabel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel3.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel3.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel3.DecimalPlaces = -1;
            this.consoleLabel3.Exclusive = false;
            this.consoleLabel3.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel3.Name = "consoleLabel3";
            this.consoleLabel3.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel3.Offline = false;
            this.consoleLabel3.WordWrap = false;
            // 
            // consoleLabel1
            // 
            resources.ApplyResources(this.consoleLabel1, "consoleLabel1");
            this.consoleLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel1.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.consoleLabel1.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.consoleLabel1.DecimalPlaces = -1;
            this.consoleLabel1.Exclusive = false;
            this.consoleLabel1.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel1.Name = "consoleLabel1";
            this.consoleLabel1.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.consoleLabel1.Offline = false;
            this.consoleLabel1.WordWrap = false;
            // 
            // resultsLabel
            // 
            this.resultsLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.resultsLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.resultsLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelWarning;
            this.resultsLabel.DecimalPlaces = -1;
            this.resultsLabel.Exclusive = false;
            resources.ApplyResources(this.resultsLabel, "resultsLabel");
            this.resultsLabel.ForeColor = System.Drawing.Color.SlateGray;
            this.resultsLabel.Name = "resultsLabel";
            this.resultsLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.resultsLabel.Offline = false;
            this.resultsLabel.WordWrap = false;
            // 
            // a0Label
            // 
            this.a0Label.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a0Label.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a0Label.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.a0Label.DecimalPlaces = -1;
            this.a0Label.Exclusive = false;
            resources.ApplyResources(this.a0Label, "a0Label");
            this.a0Label.ForeColor = System.Drawing.Color.SlateGray;
            this.a0Label.Name = "a0Label";
            this.a0Label.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a0Label.Offline = false;
            this.a0Label.WordWrap = false;
            // 
            // a0
            // 
            this.a0.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.a0.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Clay;
            this.a0.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ValueNumeric;
            this.a0.DecimalPlaces = -1;
            this.a0.Exclusive = false;
            resources.ApplyResources(this.a0, "a0");
            this.a0.ForeColor = System.Drawing.Color.Navy;
            this.a0.Name = "a0";
            this.a0.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.a0.Offline = false;
            this.a0.WordWrap = false;
            // 
            // printButton
            // 
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.Name = "printButton";
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            // 
            // functionState
            // 
            this.functionState.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.functionState.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Wax;
            this.functionState.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.InfoLarge;
            this.functionState.DecimalPlaces = -1;
            this.functionState.Exclusive = false;
            resources.ApplyResources(this.functionState, "functionState");
            this.functionState.ForeColor = System.Drawing.Color.Navy;
            this.functionState.Name = "functionState";
            this.functionState.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.functionState.Offline = false;
            this.functionState.WordWrap = false;
            // 
            // errorMessage
            // 
            this.errorMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.errorMessage.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Wax;
            this.errorMessage.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelCritical;
            this.errorMessage.DecimalPlaces = -1;
            this.errorMessage.Exclusive = false;
            resources.ApplyResources(this.errorMessage, "errorMessage");
            this.errorMessage.ForeColor = System.Drawing.Color.Red;
            this.errorMessage.Name = "errorMessage";
            this.errorMessage.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.errorMessage.Offline = false;
            this.errorMessage.WordWrap = false;
            // 
            // startStopButton
            // 
            this.startStopButton.BackColor = System.Drawing.Color.GreenYellow;
            this.startStopButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Transparent;
            this.startStopButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Button;
            this.startStopButton.Exclusive = false;
            resources.ApplyResources(this.startStopButton, "startStopButton");
            this.startStopButton.ForeColor = System.Drawing.Color.Black;
            this.startStopButton.HasError = false;
            this.startStopButton.Name = "startStopButton";
            this.startStopButton.Offline = false;
            this.startStopButton.ToolTip = "";
            this.startStopButton.UseVisualStyleBackColor = false;
            // 
            // warningMessage
            // 
            this.warningMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.warningMessage.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Wax;
            this.warningMessage.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.LabelNormal;
            this.warningMessage.DecimalPlaces = -1;
            this.warningMessage.Exclusive = false;
            resources.ApplyResources(this.warningMessage, "warningMessage");
            this.warningMessage.ForeColor = System.Drawing.Color.SlateGray;
            this.warningMessage.Name = "warningMessage";
            this.warningMessage.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.F;
            this.warningMessage.Offline = false;
            this.warningMessage.WordWrap = true;
            // 
            // FLRCalibratePmt
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.warningMessage);
            this.Controls.Add(this.startStopButton);
            this.Controls.Add(this.errorMessage);
            this.Controls.Add(this.functionState);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.resultsPanel);
            this.Controls.Add(this.resultsButton);
            this.Controls.Add(this.runtimeCounter);
            this.Controls.Add(this.runtimeLabel);
            this.Name = "FLRCalibratePmt";
            this.Deactivate += new System.EventHandler(this.FLRCalibratePmt_Deactivate);
            this.Activated += new System.EventHandler(this.FLRCalibratePmt_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.runtimeLabel)).EndInit();
            this.resultsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.roLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ro)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a4Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a3Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a2Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a1Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a0Label)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.a0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.functionState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.startStopButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningMessage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// This prints the most recently displayed results under a localized test name through the
        /// base Print method.
        /// </summary>
        private void printButton_Click(object sender, System.EventArgs e)
        {
            string TestName = Resources.GetString("CalibratePmt_TestName");
            // xmlResult holds whatever DisplayResults stored last, so a print after a later run
            // shows that run's values.
            string resultsText = XmlToText(xmlResult);

            Print(TestName, resultsText);
        }

        private void FLRCalibratePmt_Activated(object sender, System.EventArgs e)
        {
            // The current help ID is saved here so Deactivate can restore it.
            F1HelpFilter.GetHelpID(ref filename, ref keyword);
            // While this dialog is active, F1 opens the driver's troubleshooting help topic.
            F1HelpFilter.SetDriverHelp(Identity.Info(), this, "HelpID_Troubleshooting");
            // The state names are cached here, and GetStatusAndData compares against them.
            systemStateError_5 = Resources.GetICSEnumeration("tSystemState", "SystemStateError_5");
            systemStateIdle_1 = Resources.GetICSEnumeration("tSystemState", "SystemStateIdle_1");
        }

        /// <summary>
        /// This handler is wired to Deactivate in InitializeComponent, and it pairs with the
        /// Activated handler above it.
        /// </summary>
        private void FLRCalibratePmt_Deactivate(object sender, System.EventArgs e)
        {
            // This restores the help ID saved in Activated; the cached states stay.
            F1HelpFilter.SetPreviousHelpID(filename, keyword);
        }
    }
}
