/*
 * Runs a wavelength calibration on a remote FLR instrument from a dialog built on
 * FlrDiagDialogBaseClass, by overriding its hooks. Start asks the instrument to calibrate,
 * GetStatusAndData polls its status XML and hides one lamp-supply alarm, GetResults fetches the
 * result XML, and DisplayResults shows the error value and a localised pass or fail.
 * DisplayResults also keeps the raw result XML in xmlResult, which the print button turns into
 * text through XmlToText. The error-state check in GetStatusAndData compares against
 * systemStateError_5, which is only filled in by the Activated handler, so that handler must have
 * run before the check can match. Activation and deactivation also swap the F1 help topic in and
 * out, using filename and keyword to hold the previous topic.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// ComVisible(false) keeps this dialog out of any COM type library exported from the assembly.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FLRCalibrateWavelength : FlrDiagDialogBaseClass
    {
        #region Private Member Variables
        /// <summary>
        /// The start/stop, close, state label, counter, results panel and results button are handed
        /// to base-class properties in the runtime constructor.
        /// </summary>
        private ConsoleButton startStopButton;
        private ConsoleButton closeButton;
        private ConsoleLabel functionState;
        private Talrelor.Controls.CounterControl runtimeCounter;
        private Panel resultsPanel;
        private ConsoleLabel consoleLabel2;
        private ConsoleLabel consoleLabel4;
        /// <summary>
        /// Shows the CalErrorNm text from the last result; ClearResults empties it.
        /// </summary>
        private ConsoleLabel calErrorNm;
        private ConsoleLabel consoleLabel5;
        private ConsoleLabel consoleLabel1;
        private ConsoleButton printButton;
        /// <summary>
        /// Raw result XML written by DisplayResults and read by printButton_Click, which formats it
        /// through XmlToText.
        /// </summary>
        private string xmlResult;
        private ConsoleButton resultsButton;
        /// <summary>
        /// Together with keyword, holds the help topic captured on Activated so Deactivate can
        /// restore it.
        /// </summary>
        private string filename;
        private string keyword;
        /// <summary>
        /// Shows the localised yes or no worked out from CalPassed in DisplayResults.
        /// </summary>
        private ConsoleLabel calPassed;
        private ConsoleLabel consoleLabel3;

        #endregion

        //instrument on which function runs
        IRemoteFLR iRemoteFLR = null;
        string parentHelpFile = null;
        string helpFile = null;
        string helpKeyword = null;

        //for comparing calibration status
        string systemStateError_5 = null;
        string systemStateIdle_1 = null;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, so the localised name is looked up once for the class and shared by every
        /// instance of the dialog.
        /// </summary>
        private static string CALIBRATING =
            Resources.GetICSEnumeration("tFunction", "Fid_Calibrate_1004");
        /// <summary>
        /// Used both as the audit-trail function name and as the title argument in XmlToText.
        /// </summary>
        private static string CALIBRATEWAVELENGTH =
            Resources.GetString("CalibrateWavelength_CalibrateWavelength");
        
        #region Constructor / Dispose
        /// <summary>
        /// The designer constructor logs any exception from InitializeComponent rather than letting
        /// it escape.
        /// </summary>
        public FLRCalibrateWavelength()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }

        /// <summary>
        /// This is the runtime constructor. The parameterless one exists only for the designer and
        /// leaves iRemoteFLR null.
        /// </summary>
        public FLRCalibrateWavelength(IRemoteFLR iRemote) : base(false)
        {
            try
            {
                InitializeComponent();

                // Iremote interface to instrument
                iRemoteFLR = iRemote;

                //Change style
                ConsoleStyles.ChangeBackground(this, BackgroundStyleType.ContentPane);
                // The results panel gets its own background style before it becomes the base
                // class's BottomControl.
                ConsoleStyles.ChangeBackground(resultsPanel, BackgroundStyleType.Control2);


                //Assign references to IRemoteProp2
                StartStopButton = startStopButton;
                CloseButton = closeButton;
                FunctionStateLabel = functionState;
                RuntimeCounter = runtimeCounter;
                BottomControl = resultsPanel;

                ResultsButton = resultsButton;

                // The instrument name becomes the identifier, so iRemote has to be non-null by
                // this point.
                InstrIdentifier = iRemoteFLR.Name;

                //the name of the function as it appears in all alarm and warning messages
                FunctionName = CALIBRATING;

                //the name of the function as logged in the audit trail
                FunctionNameToLog = CALIBRATEWAVELENGTH;

                // Identity.Info supplies the help file names and keyword used to build the help
                // link below.
                IdentityInfo identityInfo = Identity.Info();
                // A help link is built as parent file plus sub file with "::", for example "X.chm"
                // and "Y.chm::".
                parentHelpFile = identityInfo.HelpFile + ".chm";
                helpFile = identityInfo.HelpSubFile + ".chm::";
                helpKeyword = identityInfo.HelpKeyword("console_calibrate_wavelength");

            }
            catch (Exception)
            {
             }
        }

       


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLRCalibrateWavelength));
            this.startStopButton = new Talrelor.ACQUITY.ConsoleButton();
            this.closeButton = new Talrelor.ACQUITY.ConsoleButton();
            this.functionState = new Talrelor.ACQUITY.ConsoleLabel();
            this.runtimeCounter = new Talrelor.Controls.CounterControl();
            this.resultsPanel = new System.Windows.Forms.Panel();
            this.consoleLabel2 = new Talrelor.ACQUITY.ConsoleLabel();
            this.printButton = new Talrelor.ACQUITY.ConsoleButton();
            this.consoleLabel4 = new Talrelor.ACQUITY.ConsoleLabel();
            this.calErrorNm = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel5 = new Talrelor.ACQUITY.ConsoleLabel();
            this.consoleLabel1 = new Talrelor.ACQUITY.ConsoleLabel();
            this.resultsButton = new Talrelor.ACQUITY.ConsoleButton();
            this.consoleLabel3 = new Talrelor.ACQUITY.ConsoleLabel();
            this.calPassed = new Talrelor.ACQUITY.ConsoleLabel();
            ((System.ComponentModel.ISupportInitialize)(this.startStopButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.functionState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).BeginInit();
            this.resultsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.printButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calErrorNm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultsButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.calPassed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // startStopButton
            // 
            this.startStopButton.BackColor = System.Drawing.Color.GreenYellow;
            this.startStopButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control;
            this.startStopButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ControlButton;
            this.startStopButton.Exclusive = false;
            resources.ApplyResources(this.startStopButton, "startStopButton");
            this.startStopButton.ForeColor = System.Drawing.Color.Black;
            this.startStopButton.HasError = false;
            this.startStopButton.Name = "startStopButton";
            this.startStopButton.Offline = false;
            this.startStopButton.ToolTip = "";
            this.startStopButton.UseVisualStyleBackColor = false;
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.GreenYellow;
            this.closeButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control;
            this.closeButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ControlButton;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Exclusive = false;
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.ForeColor = System.Drawing.Color.Black;
            this.closeButton.HasError = false;
            this.closeButton.Name = "closeButton";
            this.closeButton.Offline = false;
            this.closeButton.ToolTip = "";
            this.closeButton.UseVisualStyleBackColor = false;
            // 
            // functionState
            // 
            this.functionState.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.functionState.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.ContentPane;
            this.functionState.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.FunctionState;
            this.functionState.DecimalPlaces = -1;
            this.functionState.Exclusive = false;
            resources.ApplyResources(this.functionState, "functionState");
            this.functionState.ForeColor = System.Drawing.Color.Navy;
            this.functionState.Name = "functionState";
            this.functionState.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.functionState.Offline = false;
            this.functionState.WordWrap = false;
            // 
            // runtimeCounter
            // 
            this.runtimeCounter.AboveSetPointFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.AboveWarningPointFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.runtimeCounter.BackFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.runtimeCounter.BelowSetFillColor = System.Drawing.Color.Green;
            this.runtimeCounter.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.ContentPane;
            this.runtimeCounter.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ConsoleCounterLabel;
            this.runtimeCounter.CounterHeight = 20;
            this.runtimeCounter.CounterY = 1;
            this.runtimeCounter.DecimalPlaces = 1;
            this.runtimeCounter.EnableThumbDragging = true;
            this.runtimeCounter.EnableWarningPoint = false;
            this.runtimeCounter.Exclusive = false;
            resources.ApplyResources(this.runtimeCounter, "runtimeCounter");
            this.runtimeCounter.ForeColor = System.Drawing.Color.Navy;
            this.runtimeCounter.Maximum = 2D;
            this.runtimeCounter.Minimum = 0D;
            this.runtimeCounter.Name = "runtimeCounter";
            this.runtimeCounter.Offline = false;
            this.runtimeCounter.SetPoint = 2D;
            this.runtimeCounter.ShowExtents = true;
            this.runtimeCounter.ShowMaximum = true;
            this.runtimeCounter.ShowSetPointLine = true;
            this.runtimeCounter.ShowTickMarks = false;
            this.runtimeCounter.ShowWarningPointLine = false;
            this.runtimeCounter.Text = null;
            this.runtimeCounter.Unbounded = false;
            this.runtimeCounter.Value = 0D;
            this.runtimeCounter.WarningPoint = 2D;
            // 
            // resultsPanel
            // 
            this.resultsPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.resultsPanel.Controls.Add(this.calPassed);
            this.resultsPanel.Controls.Add(this.consoleLabel3);
            this.resultsPanel.Controls.Add(this.consoleLabel2);
            this.resultsPanel.Controls.Add(this.printButton);
            this.resultsPanel.Controls.Add(this.consoleLabel4);
            this.resultsPanel.Controls.Add(this.calErrorNm);
            this.resultsPanel.Controls.Add(this.consoleLabel5);
            resources.ApplyResources(this.resultsPanel, "resultsPanel");
            this.resultsPanel.ForeColor = System.Drawing.Color.Red;
            this.resultsPanel.Name = "resultsPanel";
            // 
            // consoleLabel2
            // 
            this.consoleLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel2.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.consoleLabel2.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonBoldLabel12pt;
            this.consoleLabel2.DecimalPlaces = -1;
            this.consoleLabel2.Exclusive = false;
            resources.ApplyResources(this.consoleLabel2, "consoleLabel2");
            this.consoleLabel2.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel2.Name = "consoleLabel2";
            this.consoleLabel2.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.consoleLabel2.Offline = false;
            this.consoleLabel2.WordWrap = false;
            // 
            // printButton
            // 
            this.printButton.BackColor = System.Drawing.Color.GreenYellow;
            this.printButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control;
            this.printButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ControlButton;
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.Exclusive = false;
            this.printButton.ForeColor = System.Drawing.Color.Black;
            this.printButton.HasError = false;
            this.printButton.Name = "printButton";
            this.printButton.Offline = false;
            this.printButton.ToolTip = "";
            this.printButton.UseVisualStyleBackColor = false;
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // consoleLabel4
            // 
            this.consoleLabel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel4.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.consoleLabel4.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonBoldLabel11pt;
            this.consoleLabel4.DecimalPlaces = -1;
            this.consoleLabel4.Exclusive = false;
            resources.ApplyResources(this.consoleLabel4, "consoleLabel4");
            this.consoleLabel4.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel4.Name = "consoleLabel4";
            this.consoleLabel4.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.consoleLabel4.Offline = false;
            this.consoleLabel4.WordWrap = false;
            // 
            // calErrorNm
            // 
            this.calErrorNm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.calErrorNm.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.calErrorNm.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonLabel10pt;
            this.calErrorNm.DecimalPlaces = -1;
            this.calErrorNm.Exclusive = false;
            resources.ApplyResources(this.calErrorNm, "calErrorNm");
            this.calErrorNm.ForeColor = System.Drawing.Color.Navy;
            this.calErrorNm.Name = "calErrorNm";
            this.calErrorNm.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.calErrorNm.Offline = false;
            this.calErrorNm.WordWrap = false;
            // 
            // consoleLabel5
            // 
            this.consoleLabel5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel5.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.consoleLabel5.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonBoldLabel10pt;
            this.consoleLabel5.DecimalPlaces = -1;
            this.consoleLabel5.Exclusive = false;
            resources.ApplyResources(this.consoleLabel5, "consoleLabel5");
            this.consoleLabel5.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel5.Name = "consoleLabel5";
            this.consoleLabel5.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.consoleLabel5.Offline = false;
            this.consoleLabel5.WordWrap = false;
            // 
            // consoleLabel1
            // 
            this.consoleLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.consoleLabel1.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.ContentPane;
            this.consoleLabel1.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonBoldLabel11pt;
            this.consoleLabel1.DecimalPlaces = -1;
            this.consoleLabel1.Exclusive = false;
            resources.ApplyResources(this.consoleLabel1, "consoleLabel1");
            this.consoleLabel1.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel1.Name = "consoleLabel1";
            this.consoleLabel1.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.consoleLabel1.Offline = false;
            this.consoleLabel1.WordWrap = false;
            // 
            // resultsButton
            // 
            this.resultsButton.BackColor = System.Drawing.Color.GreenYellow;
            this.resultsButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control;
            this.resultsButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.ControlButton;
            this.resultsButton.Exclusive = false;
            resources.ApplyResources(this.resultsButton, "resultsButton");
            this.resultsButton.ForeColor = System.Drawing.Color.Black;
            this.resultsButton.HasError = false;
            this.resultsButton.Name = "resultsButton";
            this.resultsButton.Offline = false;
            this.resultsButton.ToolTip = "";
            this.resultsButton.UseVisualStyleBackColor = false;
            // 
            // consoleLabel3
            // 
            this.consoleLabel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel3.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.consoleLabel3.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonBoldLabel11pt;
            this.consoleLabel3.DecimalPlaces = -1;
            this.consoleLabel3.Exclusive = false;
            resources.ApplyResources(this.consoleLabel3, "consoleLabel3");
            this.consoleLabel3.ForeColor = System.Drawing.Color.SlateGray;
            this.consoleLabel3.Name = "consoleLabel3";
            this.consoleLabel3.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.consoleLabel3.Offline = false;
            this.consoleLabel3.WordWrap = false;
            // 
            // calPassed
            // 
            this.calPassed.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.calPassed.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Control2;
            this.calPassed.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.CommonLabel10pt;
            this.calPassed.DecimalPlaces = -1;
            this.calPassed.Exclusive = false;
            resources.ApplyResources(this.calPassed, "calPassed");
            this.calPassed.ForeColor = System.Drawing.Color.Navy;
            this.calPassed.Name = "calPassed";
            this.calPassed.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.Decimal;
            this.calPassed.Offline = false;
            this.calPassed.WordWrap = false;
            // 
            // FLRCalibrateWavelength
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.resultsButton);
            this.Controls.Add(this.consoleLabel1);
            this.Controls.Add(this.resultsPanel);
            this.Controls.Add(this.startStopButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.runtimeCounter);
            this.Controls.Add(this.functionState);
            this.Name = "FLRCalibrateWavelength";
            this.Deactivate += new System.EventHandler(this.CalibrateWavelength_Deactivate);
            this.Activated += new System.EventHandler(this.CalibrateWavelength_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.startStopButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.functionState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).EndInit();
            this.resultsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.printButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calErrorNm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.resultsButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.calPassed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region base class method impementations
        protected override bool Start()
        {
            // Printing is disabled when a run starts so stale results cannot be printed.
            // DisplayResults enables it again.
            printButton.Enabled = false;

            // The return value reports whether the instrument accepted the request, and the base
            // class acts on it.
            return iRemoteFLR.PerformCalibration();
       }

        /// <summary>
        /// Only the two result labels are cleared; functionState and the print button are left to
        /// other methods.
        /// </summary>
        protected override void ClearResults()
        {
            //Clear results
            calErrorNm.Text = "";  
            calPassed.Text = "";
        }
 
        protected override Queue GetStatusAndData()
        {
            //fetch new status from remote instrument
            string xml;
            string state;

            // fetch new status from remote instrument
            xml = iRemoteFLR.StatusXml;
            state = iRemoteFLR.StatusState;

            //if status is in alarm state, check to see if this is a LedSupplyError, which we can ignore
            if (String.Compare(state, systemStateError_5) == 0)
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver means the status XML never fetches external entities or DTDs
                // while it is parsed.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml);
                XmlNode root = xmlDoc.DocumentElement;

				// An error state with no LedAlarm or TypeValue element is passed on as it is.
				XmlNode node = root["LedAlarm"];
				// If TypeValue holds text that is not an integer, Convert.ToInt32 throws
				// FormatException, which nothing in this method catches.
				int iValue = (node == null || node["TypeValue"] == null) ? 0 : Convert.ToInt32(node["TypeValue"].InnerText);
                // Only the lamp-supply alarm is masked, by rewriting State to idle so the base
                // class keeps polling. Any other alarm code leaves the error state in the XML as
                // it is.
                if ( iValue == (int)Alarm.SysConfigLedSupply_9 )
                {
				    // This rewrite relies on the status root having a State element; the lookup is
				    // repeated here instead of using systemStateIdle_1.
				    root["State"].InnerText = (Resources.GetICSEnumeration("tSystemState", 
					    "SystemStateIdle_1"));
				    // The rewritten document replaces the raw status. Only the copy handed to the
				    // base class changes, and the instrument's state stays as it was.
				    xml = xmlDoc.OuterXml;
                }
            }

            // Each poll returns a queue holding exactly one status XML string.
            Queue Q = new Queue();
            Q.Enqueue(xml);

            //return status
            return Q;
        }

        /// <summary>
        /// Aborting the calibration is carried out as a reset of the whole instrument.
        /// </summary>
        protected override void InstrumentAbort()
        {
            iRemoteFLR.ResetInstrument();
        }

        /// <summary>
        /// The result root must contain both CalErrorNm and CalPassed elements; if either is
        /// missing, the lookup throws before the print button is re-enabled.
        /// </summary>
        protected override void DisplayResults(XmlNode resultsRoot)
        {
            // The raw XML is kept so Print can reformat it later. The print button stays disabled
            // until this point, so printing always has a result.
            xmlResult = resultsRoot.OuterXml;

            // The value is shown exactly as received, with no numeric parsing or rounding.
            calErrorNm.Text = resultsRoot["CalErrorNm"].InnerText;

            // CalPassed is compared with the localised boolean-true enumeration, not a literal.
            // Any other value, including an empty one, counts as a fail.
            if (resultsRoot["CalPassed"].InnerText == Resources.GetICSEnumeration("gBoolean", "BooleanTrue_1C"))
                calPassed.Text = Resources.GetICSEnumeration("gBoolean", "BooleanYes_1A");
            else
            {
                calPassed.Text = Resources.GetICSEnumeration("gBoolean", "BooleanNo_0A");
                // On a fail, the state label is overwritten with the calibrate-fail alarm text.
                functionState.Text = (Resources.GetICSEnumeration(
                    "tAlarmType", "Alarm_CalibrateFail_10"));
            }

            printButton.Enabled = true;
        }

        /// <summary>
        /// The result text comes straight from the instrument call into resultsXml, unchanged.
        /// </summary>
        protected override void GetResults(out string resultsXml, out bool xmlResults)
        {
            //Call IRemo to obtain Results
            iRemoteFLR.GetCalibrationResults(out resultsXml);
            // Results always arrive as XML.
            xmlResults = true;
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Formats the stored result XML and passes the text to the inherited Print method.
        /// </summary>
        private void printButton_Click(object sender, System.EventArgs e)
        {
            string resultsText = XmlToText(xmlResult);

            Print(resultsText);
        }


        /// <summary>
        /// turn xml result into a Text string for printing
        /// </summary>
        /// <param name="xmlIn"></param>
        /// <returns></returns>
        public static string XmlToText(string xmlIn)
        {
            // Public and static so the same formatting can be used without a dialog instance; its
            // CalPassed test matches the one in DisplayResults, so the two must change together.
            try
            {
                string strPassed = String.Empty;
                XmlDocument xmlDoc = new XmlDocument();
                // As in GetStatusAndData, no resolver is set, so loading the result never fetches
                // external resources.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlIn);

                // Get a reference to the root node.
                XmlNode root = xmlDoc.DocumentElement;

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Each resource string is a format pattern with one placeholder, filled with the
                // title, the pass text and then the deviation, in that order.
                sb.AppendFormat(Resources.GetString("CalibrateWavelength_Title"), CALIBRATEWAVELENGTH);

                // For example, a CalPassed text equal to the BooleanTrue_1C enumeration prints the
                // BooleanYes_1A text; anything else, including an empty string, prints
                // BooleanNo_0A.
                if (root["CalPassed"].InnerText == Resources.GetICSEnumeration("gBoolean", "BooleanTrue_1C"))
                    strPassed = Resources.GetICSEnumeration("gBoolean", "BooleanYes_1A");
                else
                    strPassed = Resources.GetICSEnumeration("gBoolean", "BooleanNo_0A");
                sb.AppendFormat(Resources.GetString("CalibrateWavelength_Passed"), strPassed);

                // A missing CalErrorNm element throws here and falls through to the catch, so the
                // raw XML is printed instead.
                sb.AppendFormat(Resources.GetString("CalibrateWavelength_Deviation"),
                    root["CalErrorNm"].InnerText);

                return (sb.ToString());

            }
            catch (Exception ex)
            {
                // The exception is only logged; execution continues to the fallback return below.
                TraceLog.WriteException(ex);
            }

            // If parsing or formatting throws, the raw XML is printed in place of the formatted
            // text.
            return (xmlIn);
        }
        #endregion


        #region show the results when the diag result is downloaded
        protected override void OnDiagResultsAvailable()
        {
            // The results view opens on its own only if it is not already showing. This avoids
            // toggling it closed when results arrive while it is open.
            if (!bShowResults)
                resultsButton_Click(this, new EventArgs());   // Simulate clicking the results button
        }
        #endregion

        #region F1Help

        //F1 Help is set in the gotfocus event and reset to the last control in look feel on form
        //in the lostfocus event
        private void CalibrateWavelength_Activated(object sender, System.EventArgs e)
        {
            // Set F1Help topic for console 
            F1HelpFilter.GetHelpID(ref filename, ref keyword);
            // The current help topic is saved to filename and keyword first, so Deactivate can put
            // it back with SetPreviousHelpID.
            F1HelpFilter.SetDriverHelp(Identity.Info(), this, "HelpID_CalWavelength");

            // These strings are read again each time the dialog is activated and kept after
            // Deactivate, so GetStatusAndData recognises the error state while another window has
            // the focus too.
            systemStateError_5 = Resources.GetICSEnumeration("tSystemState", "SystemStateError_5");
            systemStateIdle_1 = Resources.GetICSEnumeration("tSystemState", "SystemStateIdle_1");

        }

        /// <summary>
        /// Restores the help topic saved in the Activated handler; the status strings loaded there
        /// are left as they are.
        /// </summary>
        private void CalibrateWavelength_Deactivate(object sender, System.EventArgs e)
        {
            // Reset F1Help topic to last control in look and feel 
            F1HelpFilter.SetPreviousHelpID(filename, keyword);
        }
        #endregion
    }
}
