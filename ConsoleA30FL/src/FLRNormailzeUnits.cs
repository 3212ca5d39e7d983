/*
 * Runs the fluorescence detector's normalize-units diagnostic through an IRemoteFLR instrument
 * interface and shows the Raman wavelength, counts and gain that it reports. The protected
 * overrides supply the base dialog's hooks. Start requests the run, and GetStatusAndData returns
 * the instrument's status XML. GetResults fetches the result XML, and DisplayResults fills the
 * labels, keeps that XML and enables printing. GetStatusAndData reports an error state as idle
 * when the LED alarm type is 26, using state strings that NormailzeUnits_Activated loads. Printing
 * turns the kept XML into text with XmlToText, which returns the raw XML if formatting fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Talrelor.ACQUITY;
using Talrelor.Controls;
using Talrelor.Console.CommonForms;
using DotNetMagicForms; 
using Talrelor.ACQUITY.Remote;
using System.Text;


using Line = DotNetMagic.Controls.Line;

namespace Talrelor.ACQUITY
{
	/// <summary>
	/// The extrinsic fluorescence diagnostic test dialog displays live run time data from
	///	the instrument results, and any other data particular to the running of
	///  this diagnostic test.
	/// </summary>
	[ComVisible(false)]
	public class FLRNormailzeUnits : FlrDiagDialogBaseClass  
	{
		/// <summary>
		/// Every instrument call in this class goes through this field. The default constructor
		/// leaves it null, so running the test needs the constructor that takes an interface.
		/// </summary>
		private IRemoteFLR iRemoteFLR = null;

		private ConsoleButton startStopButton;
		private ConsoleButton closeButton;
		private ConsoleLabel functionState;
		private Talrelor.Controls.CounterControl runtimeCounter;
		private System.Windows.Forms.Panel resultsPanel;
		private ConsoleLabel resultsPanelLabel;
		private ConsoleLabel ramanWavelengthLabel;
		private ConsoleLabel ramanWavelength;
		private ConsoleLabel wavelengthUnits;
		private ConsoleLabel runTimeLabel;
		private ConsoleButton printButton;
		/// <summary>
		/// Set by DisplayResults and read by printButton_Click. It stays null until a result has
		/// been shown, and ClearResults does not reset it.
		/// </summary>
		private String xmlResult;
		private  ConsoleButton resultsButton;
		/// <summary>
		/// The help file and keyword that were current before this dialog was activated. They are
		/// captured on Activated and handed back on Deactivate.
		/// </summary>
		private string filename;
		private string keyword;
		
		private ConsoleLabel ramanGainLabel;
		private ConsoleLabel ramanGain;
		private ConsoleLabel ramanCountsLabel;
		private ConsoleLabel ramanCounts;
		private ConsoleLabel warningMessage;
		
		/// <summary>
		/// Static, so it is looked up once for the type. It is the function name shown while
		/// running, while NORMALIZE_UNITS is the name logged and the title used by XmlToText.
		/// </summary>
		private static string NORMALIZING =
			Resources.GetICSEnumeration("tFunction", "Fid_Normalize_1011");
		private static string NORMALIZE_UNITS =
			Resources.GetString("NormalizeUnits_NormalizeUnits");
		private string parentHelpFile = null;
		private string helpFile = null;
		private string helpKeyword = null;	

		/// <summary>
		/// Both strings stay null until the first activation, so until then the error comparison in
		/// GetStatusAndData matches only a null state.
		/// </summary>
		private string systemStateError_5 = null;
		private string systemStateIdle_1 = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Default Constructor 
		/// </summary>
		public FLRNormailzeUnits()
		{
			// No instrument interface is stored here, so the overrides that call iRemoteFLR cannot
			// be used on an instance built this way.
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
			}
			catch( Exception ex )
			{
				TraceLog.WriteException( ex );
			}
		}

        /// <summary>
        /// Constructor - Store the iRemote interface that connects with 
        ///	instrument. Initialize class members.
        /// </summary>
        /// <param name="iRemote">IRemote - interface to FLR instrument.</param>
        public FLRNormailzeUnits( IRemoteFLR iRemote ) : base( false )
        {
            // Any failure here is logged, leaving the dialog partly set up.
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                // Must be stored before InstrIdentifier is read below. A null iRemote throws
                // there, the exception is logged, and the rest of the setup is skipped.
                this.iRemoteFLR = iRemote;

                // Change windows
                ConsoleStyles.ChangeBackground( this, BackgroundStyleType.DataMode );
                ConsoleStyles.ChangeBackground( resultsPanel, BackgroundStyleType.Titled );

                // Assign variables to standard controls
                this.StartStopButton = startStopButton;
                this.CloseButton = closeButton;
                this.FunctionStateLabel = functionState;
                this.RuntimeCounter = runtimeCounter;
                this.BottomControl = resultsPanel;
                this.ResultsButton = resultsButton;

                InstrIdentifier = this.iRemoteFLR.Name;
                FunctionName = NORMALIZING;
                FunctionNameToLog = NORMALIZE_UNITS;

                
                IdentityInfo id = Identity.Info();
                this.parentHelpFile = id.HelpFile + ".chm";
                this.helpFile = id.HelpSubFile + ".chm::";
                this.helpKeyword = id.HelpKeyword( "console_optimizing" );
               
            }
            catch( Exception e )
            {
                TraceLog.WriteException( e );
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit dispose, not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLRNormailzeUnits));
			this.startStopButton = new Talrelor.ACQUITY.ConsoleButton();
			this.closeButton = new Talrelor.ACQUITY.ConsoleButton();
			this.functionState = new Talrelor.ACQUITY.ConsoleLabel();
			this.runtimeCounter = new Talrelor.Controls.CounterControl();
			this.resultsPanel = new System.Windows.Forms.Panel();
			this.resultsPanelLabel = new Talrelor.ACQUITY.ConsoleLabel();
			this.printButton = new Talrelor.ACQUITY.ConsoleButton();
			this.ramanGainLabel = new Talrelor.ACQUITY.ConsoleLabel();
			this.ramanGain = new Talrelor.ACQUITY.ConsoleLabel();
			this.ramanCountsLabel = new Talrelor.ACQUITY.ConsoleLabel();
			this.ramanCounts = new Talrelor.ACQUITY.ConsoleLabel();
			this.ramanWavelengthLabel = new Talrelor.ACQUITY.ConsoleLabel();
			this.ramanWavelength = new Talrelor.ACQUITY.ConsoleLabel();
			this.wavelengthUnits = new Talrelor.ACQUITY.ConsoleLabel();
			this.runTimeLabel = new Talrelor.ACQUITY.ConsoleLabel();
			this.resultsButton = new Talrelor.ACQUITY.ConsoleButton();
			this.warningMessage = new Talrelor.ACQUITY.ConsoleLabel();
			((System.ComponentModel.ISupportInitialize)(this.startStopButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.functionState)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).BeginInit();
			this.resultsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.resultsPanelLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.printButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanGainLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanGain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanCountsLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanCounts)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanWavelengthLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanWavelength)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.wavelengthUnits)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.runTimeLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.resultsButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.warningMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// startStopButton
			// 
			this.startStopButton.BackColor = System.Drawing.Color.GreenYellow;
			this.startStopButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Inactive;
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
			// closeButton
			// 
			this.closeButton.BackColor = System.Drawing.Color.GreenYellow;
			this.closeButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Inactive;
			this.closeButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Button;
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
			this.functionState.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(238)));
			this.functionState.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.DataMode;
			this.functionState.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.StateTextLarge;
			this.functionState.DecimalPlaces = -1;
			this.functionState.Exclusive = false;
			resources.ApplyResources(this.functionState, "functionState");
			this.functionState.ForeColor = System.Drawing.Color.Navy;
			this.functionState.Name = "functionState";
			this.functionState.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.functionState.Offline = false;
			this.functionState.WordWrap = false;
			// 
			// runtimeCounter
			// 
			this.runtimeCounter.AboveSetPointFillColor = System.Drawing.Color.Green;
			this.runtimeCounter.AboveWarningPointFillColor = System.Drawing.Color.Green;
			this.runtimeCounter.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(238)));
			this.runtimeCounter.BackFillColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.runtimeCounter.BelowSetFillColor = System.Drawing.Color.Green;
			this.runtimeCounter.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.DataMode;
			this.runtimeCounter.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataText;
			this.runtimeCounter.CounterHeight = 20;
			this.runtimeCounter.CounterY = 1;
			this.runtimeCounter.DecimalPlaces = 1;
			this.runtimeCounter.EnableThumbDragging = true;
			this.runtimeCounter.EnableWarningPoint = false;
			this.runtimeCounter.Exclusive = false;
			resources.ApplyResources(this.runtimeCounter, "runtimeCounter");
			this.runtimeCounter.ForeColor = System.Drawing.Color.Navy;
			this.runtimeCounter.Maximum = 2;
			this.runtimeCounter.Minimum = 0;
			this.runtimeCounter.Name = "runtimeCounter";
			this.runtimeCounter.Offline = false;
			this.runtimeCounter.SetPoint = 2;
			this.runtimeCounter.ShowExtents = true;
			this.runtimeCounter.ShowMaximum = true;
			this.runtimeCounter.ShowSetPointLine = true;
			this.runtimeCounter.ShowTickMarks = false;
			this.runtimeCounter.ShowWarningPointLine = false;
			this.runtimeCounter.Text = null;
			this.runtimeCounter.Unbounded = false;
			this.runtimeCounter.Value = 0;
			this.runtimeCounter.WarningPoint = 2;
			// 
			// resultsPanel
			// 
			this.resultsPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.resultsPanel.Controls.Add(this.resultsPanelLabel);
			this.resultsPanel.Controls.Add(this.printButton);
			this.resultsPanel.Controls.Add(this.ramanGainLabel);
			this.resultsPanel.Controls.Add(this.ramanGain);
			this.resultsPanel.Controls.Add(this.ramanCountsLabel);
			this.resultsPanel.Controls.Add(this.ramanCounts);
			this.resultsPanel.Controls.Add(this.ramanWavelengthLabel);
			this.resultsPanel.Controls.Add(this.ramanWavelength);
			this.resultsPanel.Controls.Add(this.wavelengthUnits);
			resources.ApplyResources(this.resultsPanel, "resultsPanel");
			this.resultsPanel.ForeColor = System.Drawing.Color.Red;
			this.resultsPanel.Name = "resultsPanel";
			// 
			// resultsPanelLabel
			// 
			this.resultsPanelLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.resultsPanelLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.resultsPanelLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.UnitTextBold;
			this.resultsPanelLabel.DecimalPlaces = -1;
			this.resultsPanelLabel.Exclusive = false;
			resources.ApplyResources(this.resultsPanelLabel, "resultsPanelLabel");
			this.resultsPanelLabel.ForeColor = System.Drawing.Color.SlateGray;
			this.resultsPanelLabel.Name = "resultsPanelLabel";
			this.resultsPanelLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.resultsPanelLabel.Offline = false;
			this.resultsPanelLabel.WordWrap = false;
			// 
			// printButton
			// 
			this.printButton.BackColor = System.Drawing.Color.GreenYellow;
			this.printButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Inactive;
			this.printButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Button;
			this.printButton.Exclusive = false;
			resources.ApplyResources(this.printButton, "printButton");
			this.printButton.ForeColor = System.Drawing.Color.Black;
			this.printButton.HasError = false;
			this.printButton.Name = "printButton";
			this.printButton.Offline = false;
			this.printButton.ToolTip = "";
			this.printButton.UseVisualStyleBackColor = false;
			this.printButton.Click += new System.EventHandler(this.printButton_Click);
			// 
			// ramanGainLabel
			// 
			this.ramanGainLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanGainLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanGainLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextBold;
			this.ramanGainLabel.DecimalPlaces = -1;
			this.ramanGainLabel.Exclusive = false;
			resources.ApplyResources(this.ramanGainLabel, "ramanGainLabel");
			this.ramanGainLabel.ForeColor = System.Drawing.Color.SlateGray;
			this.ramanGainLabel.Name = "ramanGainLabel";
			this.ramanGainLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanGainLabel.Offline = false;
			this.ramanGainLabel.WordWrap = false;
			// 
			// ramanGain
			// 
			this.ramanGain.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanGain.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanGain.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextLarge;
			this.ramanGain.DecimalPlaces = -1;
			this.ramanGain.Exclusive = false;
			resources.ApplyResources(this.ramanGain, "ramanGain");
			this.ramanGain.ForeColor = System.Drawing.Color.Navy;
			this.ramanGain.Name = "ramanGain";
			this.ramanGain.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanGain.Offline = false;
			this.ramanGain.WordWrap = false;
			// 
			// ramanCountsLabel
			// 
			this.ramanCountsLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanCountsLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanCountsLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextBold;
			this.ramanCountsLabel.DecimalPlaces = -1;
			this.ramanCountsLabel.Exclusive = false;
			resources.ApplyResources(this.ramanCountsLabel, "ramanCountsLabel");
			this.ramanCountsLabel.ForeColor = System.Drawing.Color.SlateGray;
			this.ramanCountsLabel.Name = "ramanCountsLabel";
			this.ramanCountsLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanCountsLabel.Offline = false;
			this.ramanCountsLabel.WordWrap = false;
			// 
			// ramanCounts
			// 
			this.ramanCounts.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanCounts.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanCounts.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextLarge;
			this.ramanCounts.DecimalPlaces = -1;
			this.ramanCounts.Exclusive = false;
			resources.ApplyResources(this.ramanCounts, "ramanCounts");
			this.ramanCounts.ForeColor = System.Drawing.Color.Navy;
			this.ramanCounts.Name = "ramanCounts";
			this.ramanCounts.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanCounts.Offline = false;
			this.ramanCounts.WordWrap = false;
			// 
			// ramanWavelengthLabel
			// 
			this.ramanWavelengthLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanWavelengthLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanWavelengthLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextBold;
			this.ramanWavelengthLabel.DecimalPlaces = -1;
			this.ramanWavelengthLabel.Exclusive = false;
			resources.ApplyResources(this.ramanWavelengthLabel, "ramanWavelengthLabel");
			this.ramanWavelengthLabel.ForeColor = System.Drawing.Color.SlateGray;
			this.ramanWavelengthLabel.Name = "ramanWavelengthLabel";
			this.ramanWavelengthLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanWavelengthLabel.Offline = false;
			this.ramanWavelengthLabel.WordWrap = false;
			// 
			// ramanWavelength
			// 
			this.ramanWavelength.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.ramanWavelength.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.ramanWavelength.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextLarge;
			this.ramanWavelength.DecimalPlaces = -1;
			this.ramanWavelength.Exclusive = false;
			resources.ApplyResources(this.ramanWavelength, "ramanWavelength");
			this.ramanWavelength.ForeColor = System.Drawing.Color.Navy;
			this.ramanWavelength.Name = "ramanWavelength";
			this.ramanWavelength.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.ramanWavelength.Offline = false;
			this.ramanWavelength.WordWrap = false;
			// 
			// wavelengthUnits
			// 
			this.wavelengthUnits.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(234)), ((System.Byte)(243)));
			this.wavelengthUnits.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Titled;
			this.wavelengthUnits.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.UnitText;
			this.wavelengthUnits.DecimalPlaces = -1;
			this.wavelengthUnits.Exclusive = false;
			resources.ApplyResources(this.wavelengthUnits, "wavelengthUnits");
			this.wavelengthUnits.ForeColor = System.Drawing.Color.SlateGray;
			this.wavelengthUnits.Name = "wavelengthUnits";
			this.wavelengthUnits.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.wavelengthUnits.Offline = false;
			this.wavelengthUnits.WordWrap = false;
			// 
			// runTimeLabel
			// 
			this.runTimeLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(238)));
			this.runTimeLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.DataMode;
			this.runTimeLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextBold;
			this.runTimeLabel.DecimalPlaces = -1;
			this.runTimeLabel.Exclusive = false;
			resources.ApplyResources(this.runTimeLabel, "runTimeLabel");
			this.runTimeLabel.ForeColor = System.Drawing.Color.SlateGray;
			this.runTimeLabel.Name = "runTimeLabel";
			this.runTimeLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.runTimeLabel.Offline = false;
			this.runTimeLabel.WordWrap = false;
			// 
			// resultsButton
			// 
			this.resultsButton.BackColor = System.Drawing.Color.GreenYellow;
			this.resultsButton.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.Inactive;
			this.resultsButton.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Button;
			this.resultsButton.Exclusive = false;
			resources.ApplyResources(this.resultsButton, "resultsButton");
			this.resultsButton.ForeColor = System.Drawing.Color.Black;
			this.resultsButton.HasError = false;
			this.resultsButton.Name = "resultsButton";
			this.resultsButton.Offline = false;
			this.resultsButton.ToolTip = "";
			this.resultsButton.UseVisualStyleBackColor = false;
			// 
			// warningMessage
			// 
			this.warningMessage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(238)));
			this.warningMessage.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.DataMode;
			this.warningMessage.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.DataTextBold;
			this.warningMessage.DecimalPlaces = -1;
			this.warningMessage.Exclusive = false;
			resources.ApplyResources(this.warningMessage, "warningMessage");
			this.warningMessage.ForeColor = System.Drawing.Color.SlateGray;
			this.warningMessage.Name = "warningMessage";
			this.warningMessage.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.SetValue;
			this.warningMessage.Offline = false;
			this.warningMessage.WordWrap = true;
			// 
			// FLRNormailzeUnits
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(238)));
			this.CancelButton = this.closeButton;
			this.Controls.Add(this.warningMessage);
			this.Controls.Add(this.resultsButton);
			this.Controls.Add(this.runTimeLabel);
			this.Controls.Add(this.resultsPanel);
			this.Controls.Add(this.startStopButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.runtimeCounter);
			this.Controls.Add(this.functionState);
			this.Name = "FLRNormailzeUnits";
			this.Deactivate += new System.EventHandler(this.NormailzeUnits_Deactivate);
			this.Activated += new System.EventHandler(this.NormailzeUnits_Activated);
			((System.ComponentModel.ISupportInitialize)(this.startStopButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.functionState)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.runtimeCounter)).EndInit();
			this.resultsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.resultsPanelLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.printButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanGainLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanGain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanCountsLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanCounts)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanWavelengthLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ramanWavelength)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.wavelengthUnits)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.runTimeLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.resultsButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.warningMessage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Tell the instrument to start the diagnostic test.
		/// </summary>
		/// <returns>True - Successful.</returns>
		protected override bool Start()
		{
			// Printing stays off from the start of a run until DisplayResults re-enables it with
			// new values. The return value is the instrument's answer to the request.
			printButton.Enabled = false;
			return iRemoteFLR.NormalizeUnits();
		}
		
		/// <summary>
		/// Clear the results panel
		/// </summary>
		protected override void ClearResults()
		{
			// Only the labels are cleared, and xmlResult keeps the previous result.
			ramanWavelength.Text = System.String.Empty;
			ramanCounts.Text = System.String.Empty;
			ramanGain.Text = System.String.Empty;

		}
		
		/// <summary>
		/// Retreives Instrument Status.
		/// </summary>
		/// <returns>Queue containing formatted xml strings.</returns>
		protected override Queue GetStatusAndData()
		{
			// Do Status
			string status = iRemoteFLR.StatusXml;
			//ME,  RUN - DIAGNOSTIC and there is RemoteFault - rule is to change it to  SYSTEM - IDLE
			string state = iRemoteFLR.StatusState;
			// The state strings used here are loaded when the window is activated and kept on
			// deactivate.
			if (String.Compare(state, systemStateError_5) == 0)
			{
				// The status is parsed only in the error state. When the LED alarm type is 26, the
				// State element's text is replaced with the idle string and the XML is serialized
				// again. For example, TypeValue "26" reports idle, while "3" leaves the error in
				// place.
				XmlDocument statusXmlDocument = new XmlDocument();
				statusXmlDocument.LoadXml(status);
				XmlNode statusRoot = statusXmlDocument.DocumentElement;
				XmlNode statusLedAlarm = statusRoot["LedAlarm"];
				// A status with no LedAlarm or TypeValue element passes unchanged; throws if
				// TypeValue is not an integer.
				Int32 type = (statusLedAlarm == null || statusLedAlarm["TypeValue"] == null) ? 0 : System.Convert.ToInt32(statusLedAlarm["TypeValue"].InnerText);
				if (type == 26)
				{
					// Throws if the status has no State element.
					statusRoot["State"].InnerText = systemStateIdle_1; 
					status = statusXmlDocument.OuterXml;
				}
			}
			// Do Data - no intermediate data for this diagnostic
			Queue queue = new Queue();
			// The queue holds only the status string, because this diagnostic reports no
			// intermediate data.
			queue.Enqueue(status);
			return queue;
		}
		
		/// <summary>
		/// Tell the instrument to reset itself
		/// </summary>
		protected override void InstrumentAbort()
		{
			// Abort is carried out as a full instrument reset.
			iRemoteFLR.ResetInstrument();
		}

		/// <summary>
		/// Display any results from diagnostic
		/// </summary>
		/// <param name="resultsRoot">Root node of results xml.</param>
		protected override void DisplayResults(XmlNode resultsRoot)
		{
			// The XML is stored first. If any of the three elements is missing, this throws before
			// printing is enabled.
			xmlResult = resultsRoot.OuterXml;
			ramanWavelength.Text = resultsRoot["RamanWavelength"].InnerText;
			ramanCounts.Text = resultsRoot["RamanCounts"].InnerText;
			ramanGain.Text = resultsRoot["RamanGain"].InnerText;
			printButton.Enabled = true;
			
		}

		/// <summary>
		/// Use IRemote to retrive instrument results for this diagnostic.
		/// </summary>
		/// <param name="resultsXml">OutParam - Xml of results for this diagnostic.</param>
		/// <param name="xmlResults">OutParam - true if xml is of the proper form.</param>
		protected override void GetResults(out string resultsXml, out bool xmlResults )
		{
            iRemoteFLR.GetNormalizeUnitsResults(out resultsXml);
			// Always reported as well formed, without checking resultsXml.
			xmlResults = true;
		}
		/// <summary>
		/// In the base OnDiagResultsAvailable method, the auto show of the
		/// results window is controlled
		/// </summary>
		protected override void OnDiagResultsAvailable()
		{
			// When bShowResults is false, the results window is opened by invoking
			// resultsButton_Click as if it had been clicked.
			if (bShowResults == false)
				resultsButton_Click(this, new EventArgs());
		}

		private void printButton_Click(object sender, EventArgs e)
		{
			
			// A result that cannot be formatted prints as its raw XML.
			Print(XmlToText(xmlResult));
			
		}
		/// <summary>
		/// To find the location of the F1 help file and startup the diagnostics.
		/// Help related initializations.
		/// </summary>
		/// <param name="sender">Object that generates the event</param>
		/// <param name="e">Focus state</param>
		private void NormailzeUnits_Activated(object sender, EventArgs e)
		{
			// Saves the current help ID before this dialog's own help topic is set, so Deactivate
			// can restore it.
			F1HelpFilter.GetHelpID(ref filename, ref keyword);
			F1HelpFilter.SetDriverHelp(Identity.Info(), this,
				"HelpID_NormalizeUnits");

			// These lookups are repeated on every activation; the status rewrite depends on them
			// being set.
			systemStateError_5 = Resources.GetICSEnumeration("tSystemState", "SystemStateError_5");
			// Reloaded on every activation, so the strings follow the current resources.
			systemStateIdle_1 = Resources.GetICSEnumeration("tSystemState", "SystemStateIdle_1");

		}

		/// <summary>
		/// To free the help key word while the user moves outside the 
		/// normalize units diagnostics.
		/// </summary>
		/// <param name="sender">Object that generates the event</param>
		/// <param name="e">Focus state</param>
		private void NormailzeUnits_Deactivate(object sender, EventArgs e)
		{
			// Puts back the help ID saved in NormailzeUnits_Activated.
			F1HelpFilter.SetPreviousHelpID(filename, keyword);
		}
		/// <summary>
		/// Convert xmlResult to a formated string for the communications buffer and printer.
		/// </summary>
		///  <param name="xmlIn">xml format string.</param>
		/// <returns>This string format formated string.</returns>
		public static string XmlToText(string xmlIn)
		{
			string results;
			try
			{
				XmlDocument xmlResult = new XmlDocument();
				xmlResult.LoadXml(xmlIn);
				XmlNode resultsRoot = xmlResult.DocumentElement;
				StringBuilder sb = new StringBuilder();
				
				// The four resource format strings are appended in order: title, wavelength,
				// counts, then gain. No separators are added here, so any line breaks must come
				// from the resource strings.
				sb.AppendFormat(Resources.GetString("NormailzeUnits_Title"), 
					NORMALIZE_UNITS);
				
				sb.AppendFormat(Resources.GetString
					("NormailzeUnits_RamanWavelength"),
					resultsRoot["RamanWavelength"].InnerText);
				sb.AppendFormat(Resources.GetString
					("NormailzeUnits_RamanCounts"),
					resultsRoot["RamanCounts"].InnerText);
				sb.AppendFormat(Resources.GetString
					("NormailzeUnits_RamanGain"),
					resultsRoot["RamanGain"].InnerText);
				
				results = sb.ToString();
			}
			catch (Exception ex)
			{
				// Any failure, such as malformed XML or a missing element, is logged, and the
				// input is returned unchanged.
				TraceLog.WriteException( ex );
				//Return the Original XML, If the string Conversion fails.
				results = xmlIn;
			}
			return results;
		}
	}
}
