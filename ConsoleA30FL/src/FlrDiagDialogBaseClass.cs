using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using Talrelor.Controls;
using Talrelor.ACQUITY.Remote;
using Talrelor.MassLynx;
using Talrelor.Console.Utilities;
using Talrelor.ACQUITY;
using Talrelor.ACQUITY.LogWriter;
using GalleVan.Altus.IRemoteA30FL;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Provides management and standard behaviour for Instrument Components.
    /// </summary>
    [ComVisible(false)]
    public class FlrDiagDialogBaseClass : Form, ISupportInitialize
    {

        #region Control Initialization	

        /// <summary>
        /// Abortable by default. Any construction failure is logged and swallowed, so the form may
        /// be only partly initialized.
        /// </summary>
        public FlrDiagDialogBaseClass()
        {
            try
            {
                this.testIsAbortable = true;
                CommonInitialization();

            } catch (Exception e)
            {
                TraceLog.WriteException(e);
            }
        }

        public FlrDiagDialogBaseClass(bool abortable)
        {
            try
            {
                this.testIsAbortable = abortable;
                CommonInitialization();

            } catch (Exception e)
            {
                TraceLog.WriteException(e);
            }

        }

        #endregion

        #region Class data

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

        #region Designer Generated Code
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlrDiagDialogBaseClass));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = false;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // DiagDialogBaseClass
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(238)))));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CausesValidation = false;
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.ControlBox = false;
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximizeBox = false;
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimizeBox = false;
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "FlrDiagDialogBaseClass";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.ShowInTaskbar = false;
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.Activated += new System.EventHandler(this.FlrDiagDialogBaseClass_Activated);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Realtime

        #region Realtime Thread

        // This thread handles updating the data for this form.  It calls GetStatusAndData to get
        //  the status XML string.  It is then loaded into
        //  an XML Document and navigated using the .Net XML functions to display the relevant data.

        private const double BASERUNTIME = 3.0;

        private RealtimeThread realtimeThread;
        
        /// <summary>
        /// firstStatusRec marks that the first-status handling has run. aborted records a user
        /// abort until the completion that follows it.
        /// </summary>
        private bool firstStatusRec = false;
        private bool firstAbortAtt = false;
        private bool aborted = false;
        private bool currentlyRunningThisTest = false;

        private string functionName;
        private string functionNameToLog;
        private string instrName;

        private bool testIsAbortable;

        private bool stateIsIdle;
        private bool stateIsRunning;
        private bool stateIsError;

        /// <summary>
        /// Zero means the collapsed height has not been recorded yet.
        /// </summary>
        protected int heightHideResults = 0;
        protected int heightShowResults = 0;
        protected bool bShowResults = false;

        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Runs on the realtime thread. It only gathers data and touches no controls. Without an
        /// IRemote it passes out null, and the display handler then does nothing.
        /// </summary>
        private void realtimeThread_RealTimeThreadEvent(out object statusObject)
        {
            statusObject = null;
           
            if (Globals.s_IRemote != null)
            {
                // Loads a queue (collection of objects) with results retrieved from IRemote
                Queue q = GetStatusAndData();

                // pass the queue out of the realtime thread (rather then pulling the data from IRemote
                // 1. Thread safe access to IRemote.
                // 2. Realtime thread is not allowed to touch controls (this is also necessary when updating the plot).
                statusObject = q;
            }
        }

        /// <summary>
        /// Runs with the queue gathered on the realtime thread. The first entry must be the status
        /// XML string. Every exception is logged and the update is dropped.
        /// </summary>
        private void realtimeThread_DisplayStatusDataEvent(object oStatusAndData)
        {
            try
            {
            
                if (oStatusAndData != null)
                {
                    // The realtime thread has updated the realtime data queue with the latest status data
                    Queue q = (Queue)oStatusAndData;

                    // Retrieve the status xmldata
                    string analogStatus = (string)q.Dequeue();

                    // Load the string into the Parser to read the xml document
                    XmlDocument asXml = new XmlDocument();
                    // An empty or malformed status string throws here. The base GetStatusAndData
                    // supplies an empty string, so a derived dialog must override it.
                    asXml.LoadXml(analogStatus);
                    XmlNode asRoot = asXml.DocumentElement;

                    // Get state data from rlt data
                    this.stateIsIdle = (asRoot["State"].InnerText == Resources.GetICSEnumeration("tSystemState", "SystemStateIdle_1"));
                    // A state matching none of the three enumeration texts leaves all three flags
                    // false.
                    this.stateIsRunning = (asRoot["State"].InnerText == Resources.GetICSEnumeration("tSystemState", "SystemStateRunning_4"));
                    this.stateIsError = (asRoot["State"].InnerText == Resources.GetICSEnumeration("tSystemState", "SystemStateError_5"));

                    // Determine that the test is running and that the correct test is running
                    bool currentlyRunningTest = (asRoot["Function"].InnerText == this.functionName);
                    // This latches true and is cleared only in the completion block. A later
                    // update with another Function name does not reset it.
                    if ((currentlyRunningTest)&&(this.stateIsRunning))
                    {
                       this.currentlyRunningThisTest = true;
                    }

                    // The next block of code handles abort detection and display for those tests that are abortable
                    if (this.testIsAbortable)
                    {
                        // For abortable tests the buttons are enabled only once the instrument is
                        // first seen idle. Until then Start stays disabled as set by the
                        // StartStopButton setter. A running state at open waits here until it goes
                        // idle.
                        if ((!this.firstStatusRec)&&(this.stateIsIdle))
                        {
                            // This code block will be executed on the first realtime update after showing the 
                            //  form.  We need to check the instrument to determine if a test is currently running or not.
                            //  If something is running, then we need to update the button labels and counters.
                            this.firstStatusRec = true;
                            ClearResults();

                            if (this.startStopButton != null)
                                this.startStopButton.Enabled = true;
                            if (this.closeButton != null)
                                this.closeButton.Enabled = true;
                            if (runtimeCounter != null)
                                runtimeCounter.Unbounded = true;

                            // Called after the default button setup, so an override can adjust
                            // those buttons for a test already running.
                            FirstStatus(asRoot);
                        }
                        else if (!(this.firstStatusRec) && (!this.firstAbortAtt) && (this.stateIsError))
                        {
                            // The test is abortable.  It was first looked at above and found to not be running.
                            //  The problem is that the instrument is in an error state.  We sent a reset to the
                            //  instrument to clear out the error, and we need to keep track that we have done this.
                            // Tell the user what is going on
                            this.firstAbortAtt = true;
                            String s = Resources.GetString("DiagBase_ResetErrorMessage");
                            AcquityMessageBox.Show(
                                1,
                                s,
                                Resources.GetString("DiagBase_ResettingCaption"),
                                MessageBoxButtons.OK,
                                AcquityMessageBox.MessageType.Information);

                            // send the abort to the instrument
                            InstrumentAbort();
                        }                    
                    }
                    else
                    { 
                        // This test is not abortable
                        if (!this.firstStatusRec)
                        {
                            // This code block is executed on the first realtime iteration.  We need
                            //  to determine if a test is running before enabling the Start/Stop and Close buttons 
                            this.firstStatusRec = true;
                            ClearResults();
                            // For non-abortable tests the first update decides the buttons,
                            // whatever the state. Start is enabled only when idle, and Close is
                            // always enabled.
                            if (this.stateIsIdle)
                            {
                                // An instrument test is not running
                                if (this.startStopButton != null)
                                    this.startStopButton.Enabled = true;
                                if (this.closeButton != null)
                                    this.closeButton.Enabled = true;
                                if (runtimeCounter != null)
                                    runtimeCounter.Unbounded = true;
                            }
                            else if (this.currentlyRunningThisTest)
                            {

                                // our test is currently running, and it is a test that can't be aborted.
                                if (runtimeCounter != null)
                                    runtimeCounter.Unbounded = false;

                                // Disable the Start/Stop button and enable the Close button                                   
                                if (this.startStopButton != null)
                                    this.startStopButton.Enabled = false;
                                if (this.closeButton != null)
                                    this.closeButton.Enabled = true;
                            }
                            else
                            {
                                if (this.startStopButton != null)
                                    this.startStopButton.Enabled = false;
                                if (this.closeButton != null)
                                    this.closeButton.Enabled = true;
                            }

                            FirstStatus(asRoot);
                        }
                    }

                    // Runs on every status update, before the completion and running checks below.
                    AdditionalStatusUpdateRunningOrNot(asRoot);

                    // Check for queue overflow 
                    if (q.Count > 0)
                    {
                        // perform updates of plots and spectra here
                        AdditionalUpdateWithResidualQueue(q);
                    }

                    // Test is not running if the system state is idle
                    if ((this.stateIsIdle)||(this.stateIsError))
                    {
                        // Completion is handled only if this dialog saw its own test running, or
                        // the user aborted. Idle or error updates otherwise leave the buttons
                        // alone. Abort sets the flag so completion still runs once when the running
                        // state was never observed; after an abort Start waits for the countdown.
                        if ((this.currentlyRunningThisTest)||(this.aborted))
                        {
                            // Diagnostic run is complete or instrument returned to idle, update controls
                            this.currentlyRunningThisTest = false;

                            this.functionState.Text = "";
                            if (this.startStopButton != null)
                            {
                                this.startStopButton.Text = this.START;
                                this.startStopButton.Enabled = !this.aborted;
                            }
                            if (this.closeButton != null)
                                this.closeButton.Enabled = true;

                            // Called before results are fetched, for every finish, abort or error.
                            OnDiagStopped();

                            bool xmlResults;
                            string resultsXml;

                            // Results are fetched only after a normal finish. An error or an abort
                            // leaves the previous display cleared and writes no log entry.
                            if (!(this.stateIsError || this.aborted))
                            {
                                // Get the results from the instrument.
                                GetResults(out resultsXml, out xmlResults);
                                // An empty result skips display, logging and
                                // OnDiagResultsAvailable altogether.
                                if ((null != resultsXml) && (resultsXml != ""))
                                {
                                    // If the results are in xml format, then load into a document
                                    //  and display.  The data display is a virtual function to give
                                    //  each test the opportunity to display the results in its own
                                    //  manner.
                                    if (xmlResults)
                                    {
                                        XmlDocument resultsDoc = new XmlDocument();
                                        resultsDoc.LoadXml(resultsXml);
                                        XmlNode resultsRoot = resultsDoc.DocumentElement;
                                        // Only XML results are displayed. Non-XML results are
                                        // still offered to the log below.
                                        DisplayResults(resultsRoot);
                                    }

                                    string logXml = string.Empty;
                                    GetResultsToLog(resultsXml, out logXml);
                                    // GetResultsToLog returns the raw results by default. An
                                    // override can suppress logging by returning an empty string.
                                    if (logXml != string.Empty)
                                    {
                                        LogWriter.LogWriter lw = new LogWriter.LogWriter(Globals.s_IRemote.RemoteSystem.GetContext());
                                        lw.Diagnostic(FunctionNameToLog, this.instrName, logXml);
                                    }
                                    OnDiagResultsAvailable();
                                }

                            }
                            this.aborted = false;
                        }
                    }

                    // The running display needs both the latched flag and a matching Function in
                    // this update. A different function running on the instrument falls to the
                    // else branch.
                    if ((this.currentlyRunningThisTest)&&(currentlyRunningTest))
                    {
                        // The instrument is in some running state
                        // Update Controls

                        // Calculate the runtime by subtracting the remaining time from the total runtime.
                        // The remainder time may be negative if it has not been retrieved from the instrument.
                        //  In this case set the runtime to 0: default behaviour of the diagnostic form.

                        if (runtimeCounter != null)
                        {
                            // Both times are parsed with the invariant culture, so the
                            // instrument's '.' decimal point works under any locale. A missing
                            // RunTime or TotalRunTime node throws, and the catch below skips the
                            // rest of this update.
                            double runtime = Convert.ToDouble(asRoot["RunTime"].InnerText,NumberFormatInfo.InvariantInfo);

                            double totalTime = Convert.ToDouble(asRoot["TotalRunTime"].InnerText,NumberFormatInfo.InvariantInfo);
                            // A TotalRunTime of zero or less means the instrument has not yet
                            // reported a total. The counter stays unbounded until it does.
                            if (totalTime <= 0)
                            {
                                runtimeCounter.Unbounded = true;
                            }                               

                            else
                            {
                                runtimeCounter.Unbounded = false;
                            }

                            if (runtimeCounter.Unbounded) 
                            {
                                // When unbounded, the 3.0 base becomes the starting maximum. The
                                // loop below then keeps pushing it ahead of the elapsed time.
                                totalTime = BASERUNTIME;    // let things get close to the end
                            }

                            // Force a little more to the end in case the instrument test takes a little longer,
                            //  print only works when running - end and print are disabled when the 
                            //  instrument is not running.
                            int n = 0;
                            // Stretches the scale so the bar never sits at its end while the test
                            // is still going. Whenever the elapsed time passes 95% of the maximum,
                            // the maximum grows by 30%, at most 50 times. For example, with
                            // runtime 3.5 and an unbounded total of 3.0: 3.5 > 2.85 gives 3.9,
                            // then 3.5 < 3.705 stops the loop, so Maximum becomes 3.9.
                            while ((runtime > totalTime*0.95)&&(n < 50))
                            {
                                totalTime = totalTime * 1.3;
                                n++;
                            }

                            // Update the runtime counter
                            runtimeCounter.Value = (runtime < 0 ? 0 : runtime);
                            runtimeCounter.Maximum = totalTime;
                        }

                        if (this.functionState != null)
                        {
                            // Diagnositic function state display: blank or error
                            XmlNode led = asRoot["LedAlarm"];
                            // An empty LedAlarm Type shows the function text, or the generic error
                            // while in error. A non-empty Type is shown as the error text.
                            if (led["Type"].InnerText == String.Empty)
                            {
                                if (this.stateIsError)
                                {
                                    this.functionState.ConsoleFontStyle = FontStyleType.Error;
                                    this.functionState.Text = Resources.GetString("Error_FLRError");
                                }
                                else
                                {
                                    this.functionState.ConsoleFontStyle = FontStyleType.Inverse;
                                    this.functionState.Text = asRoot["FunctionTextID"].InnerText;
                                }
                            }
                            else
                            {
                                this.functionState.ConsoleFontStyle = FontStyleType.Error;
                                this.functionState.TruncatedText = led["Type"].InnerText;
                            }
                            
                        }

                        AdditionalStatusUpdateRunning(asRoot);
                    }
                    else
                    {
                        // The instrument is in error
                        if (this.stateIsError)
                        {
                            this.functionState.ConsoleFontStyle = FontStyleType.Error;
                            XmlNode led = asRoot["LedAlarm"];
                            if (led["Type"].InnerText == String.Empty)
                                this.functionState.Text = Resources.GetString("Error_FLRError");
                            else
                                this.functionState.Text = led["Type"].InnerText;
                        }
                        else
                        {
                            // simple call to say nonsense arrived
                            this.functionState.ConsoleFontStyle = FontStyleType.Inverse;
                            this.functionState.Text = "";
                            if (runtimeCounter != null)
                                this.runtimeCounter.Value = 0;
                        }
                    }
                }
            }
            catch (Exception e) 
            {
                TraceLog.WriteException(e);
            }
        }
        #endregion

        #endregion // Realtime

        #region Button Handlers

        private void closeButton_Click(object sender, System.EventArgs e)
        {
            // Disable any updates and close the form
            this.realtimeThread.EnableUpdates = false;
            this.Close();
        }

        // Start or Stop the instrument test
        private void startStopButton_Click(object sender, System.EventArgs e)
        {
            // The button's text is the start/abort state. START and STOP are resource strings
            // loaded at construction, so the comparison depends on the text set by this class.
            if (this.startStopButton.Text == START)
            {
                // Start the Test
                if (this.stateIsIdle)
                {
                    // The state of the instrument allows a test run
                    ClearResults();

                    // call the start test function
                    bool start = Start();
                    // A false return leaves every control unchanged. The base Start returns false,
                    // so a derived dialog must override it and return true for the run to begin.
                    if (!start)
                        // async code has been called (and expects result in calling method
                        //  (note:  this will probably not catch an exception)
                        return;  

                    if (this.testIsAbortable)
                    {
                        // Turn on the Start/Stop button and disable the close button
                        this.startStopButton.Text = this.STOP;
                        // STOP is shown but disabled for six ticks of the 1000 ms timer, about 6
                        // s, before an abort is possible. Close stays disabled for the whole
                        // abortable run.
                        this.startStopButton.Enabled = false;
                        this.closeButton.Enabled = false;
                        this.countDown = 6;
                        this.timer1.Enabled = true;
                    }
                    else
                    {
                        // Non-abortable tests keep Start disabled until the completion block
                        // re-enables it.
                        this.startStopButton.Enabled = false;
                    }

                    if (runtimeCounter != null)
                    {
                        // Unbounded until the instrument reports a TotalRunTime above zero.
                        runtimeCounter.Unbounded = true;     // wait for the runtime to be spit out by the instrument
                        runtimeCounter.Value = 0;
                    }

                    OnDiagStarted();

                    this.functionState.Text = "";
                    // Cleared so the next return to idle fetches and logs results.
                    this.aborted = false;
                               
                }
                else
                {
                    // The instrument is not ready
                    AcquityMessageBox.Show(
                        1,
                        Resources.GetString("DiagBase_InstrumentBusyMessage"),
                        Resources.GetString("ErrorCaption"),
                        MessageBoxButtons.OK, 
                        AcquityMessageBox.MessageType.Warning);
                }
            }
            else
            {
                // Abort the Test
                this.aborted = true;
                InstrumentAbort();
                this.startStopButton.Text = this.START;
                this.startStopButton.Enabled = false;
                this.closeButton.Enabled = true;
                // Start is re-enabled only after six 1000 ms ticks, which blocks an immediate
                // restart.
                this.countDown = 6;
                this.timer1.Enabled = true;
            }
        }


        #endregion

        #region Counter

        #region Rountime Counter
        // Holds the runtime counter control 
        Talrelor.Controls.CounterControl runtimeCounter = null;

        // Returns and sets the runtime counter control - set is called by the form designer
        public Talrelor.Controls.CounterControl RuntimeCounter
        {
            get { return runtimeCounter; }
            set { runtimeCounter = value; }
        }
        #endregion // RunTimeCounter

        #endregion // Counter

        #region Start Stop and Close buttons

        // Hold the start, stop and close buttons
        private System.Windows.Forms.Button startStopButton = null;
        private System.Windows.Forms.Button closeButton = null;

        public System.Windows.Forms.Button StartStopButton
        {
            get { return startStopButton; }
            set 
            { 
                startStopButton = value; 
                // A newly assigned Start button stays disabled until the first status update
                // enables it.
                startStopButton.Enabled = false; 
                startStopButton.Click += new EventHandler(startStopButton_Click); 
            }
        }

        public System.Windows.Forms.Button CloseButton
        {
            get { return closeButton; }
            set 
            { 
                closeButton = value;
                // Close is usable at once, so the dialog can be closed before any status arrives.
                closeButton.Enabled = true;
                closeButton.Click += new EventHandler(closeButton_Click);
            }
        }

        // Stores the label aggregate (extended like button) that shows the function status and error text
        private ConsoleLabel functionState = null;

        public ConsoleLabel FunctionStateLabel
        {
            get { return functionState; }
            set { functionState = value; }
        }

        // Control that will hold results and scan plot
        private System.Windows.Forms.Control bottomControl = null;

        public System.Windows.Forms.Control BottomControl
        {
            get { return bottomControl; }
            set 
            {
                bottomControl = value;
                // Only a Panel receives the red background.
                if(bottomControl is System.Windows.Forms.Panel)
                    ConsoleStyles.ChangeBackground(bottomControl, BackgroundStyleType.Red);  
            }
        }

        private System.Windows.Forms.Button _resultsButton = null;
        public System.Windows.Forms.Button ResultsButton
        {
            get { return _resultsButton; }
            set
            {
                _resultsButton = value;
                _resultsButton.Click += new System.EventHandler(resultsButton_Click);
            }
        }

        #endregion // Start Stop and Close buttons

        #region Button Label Text

        // All diagnostics start with the Start button, and go to stop once the start is accepted.
        // Abort back to start, and finished back to start.
        protected string START = Resources.GetString("DiagBase_Start");
        private string STOP = Resources.GetString("DiagBase_Stop");

        #endregion //Start Stop and Close buttons

        #region Timer

        // This timer implements the stop behaviour to prevent rapid fire restarting of the test.
        private int countDown = -1;

        #endregion // Timer

        #region Local Mebers

        // Supports a single text label for print body.
        protected string InstrIdentifier { get { return this.instrName; } set { this.instrName = value; } }
        protected string FunctionNameToLog { get { return this.functionNameToLog; } set { this.functionNameToLog = value; } }
        protected string FunctionName { get { return this.functionName; } set { this.functionName = value; } }

        #endregion // Data Members

        #endregion // Class data

        #region Common Diag Handling

        private void CommonInitialization()
        {
            try
            {
                // Controls are created before the realtime thread, and both handlers are attached
                // before updates are enabled.
                InitializeComponent();

                this.functionName = "";
                this.functionNameToLog = "";
                this.instrName = "";

                this.stateIsIdle = false;
                this.stateIsRunning = false;
                this.stateIsError = false;

                // create realtime thread
                this.realtimeThread = new RealtimeThread(this);
                
                // register realtime thread event
                this.realtimeThread.DisplayStatusDataEvent += new RealtimeThread.DisplayStatusDataHandler(this.realtimeThread_DisplayStatusDataEvent);
                this.realtimeThread.RealTimeThreadEvent += new RealtimeThread.RealTimeThreadHandler(this.realtimeThread_RealTimeThreadEvent);

                // enable realtime thread event
                this.realtimeThread.EnableUpdates = true;

            }
            catch (Exception e)
            {
                TraceLog.WriteException(e);
            }
        }

        #endregion // Common Diag Handling

        #region Virtual Functions

        // The following virtual functions are overrideable by the derived classes.
        protected virtual bool Start()
        {
            return false;
        }

        protected virtual void OnDiagStarted()
        {

        }

        protected virtual void OnDiagStopped()
        {

        }

        protected virtual void OnDiagResultsAvailable()
        {

        }

        protected virtual void ClearResults()
        {

        }

        protected virtual void InstrumentAbort()
        {

        }

         protected virtual void GetResults(out string resultsXml, out bool xmlResults)
         {
             // The default gives empty, non-XML results, which skips display and logging.
             resultsXml = "";
             xmlResults = false;
         }

        protected virtual void GetResultsToLog(string resultsXml, out string logXml)
        {
            // By default the full results string is logged unchanged.
            logXml = resultsXml;
        }

        protected virtual void DisplayResults(XmlNode resultsRoot)
        {
        }

        // This virtual function will be overridden by each diagnostic.
        //  It will need to implement the logic to parse through the instrument status XML returned
        //  from PMBS - the method below gets the status - and update the screen with the results.
        //  based on the results, the diagnostic can implement logic to make sure buttons are enabled
        //  disabled when necessary.
        //
        // Update things that need to be handled the first time the diag realtime thread iterates.  This
        //  allows a running instrument test to display appropriately with the start/stop button looking good.

        protected virtual void FirstStatus(XmlNode asRoot)
        { 
            // no default behaviours 
        }

        // Call to the instrument to get the analog status - qualitative things like gradient slope and status (equilibration)
        protected virtual Queue GetStatusAndData()
        {
            // Default queue holding only an empty status string.
            Queue q = new Queue(); 
            q.Enqueue("");
            return q;
        }

        // This virtual function is called after the common code has been executed, if needed by 
        //  a diagnostic.
        protected virtual void AdditionalStatusUpdateRunning(XmlNode asRoot)
        {        
        }

        // This virtual function is called for something like setting the run time counters to 
        //  unbounded.  Gets called anytime, regardless of the state of the instrument.
        protected virtual void AdditionalStatusUpdateRunningOrNot(XmlNode asRoot)
        {
        }

        // This virtual function is called if the queue has more than one entry in it in order to 
        //  handle updates of the plots while the instrument runs.  No longer draw plots based on the queue,
        //  just update the latest data, because we can't draw plots based on data not available from the IRemote.
        protected virtual void AdditionalUpdateWithResidualQueue(Queue queue)
        {       
        }

        #endregion // Virtual Functions

        #region Printing

        protected string GetPrintHeader()
        {
            StringBuilder header = new StringBuilder();
            String userName = Globals.User;
            String systemName = Globals.systemStyle.Name;
            String instrName = this.InstrIdentifier;

            if (userName.Length > 0)
            {
                header.AppendFormat(Resources.GetString("DiagBase_User"), userName);   
            }

            if (systemName.Length > 0)
            {
                header.AppendFormat(Resources.GetString("DiagBase_System"), systemName);
            }

            if (instrName.Length > 0)
            {
                header.AppendFormat(Resources.GetString("DiagBase_Instrument"), instrName);
            }

            // The header always ends with a line break, even when every field is empty.
            header.Append("\r\n");

            return header.ToString();
        }

        protected virtual void Print(string body)
        {
            Print(this.FunctionNameToLog, body);
        }

        protected virtual void Print(string title, string body)
        {
            string header = GetPrintHeader();

            AcquityPrintDocument acquityPrintDoc = new AcquityPrintDocument(title, header);
            acquityPrintDoc.AddText(body);

            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = acquityPrintDoc;
            DialogResult res = printDialog.ShowDialog();

            // Nothing is printed unless the user confirms the print dialog.
            if (res == DialogResult.OK)
            {
                acquityPrintDoc.PrinterSettings = printDialog.PrinterSettings;
                acquityPrintDoc.Print();
            }
        }

        #endregion // Printing

        #region Misc Event Handlers

        // Used to prevent rapid fire restarting of the test - make sure the instrument has enough time for the user
        //  to have to hit stop a second time.
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Counts 6 down to 0 over six ticks, then stops the timer and re-enables Start.
            this.countDown--;
            if (this.countDown <= 0)
            {
                this.timer1.Enabled = false;
                this.startStopButton.Enabled = true;
            }
        }

        // Want to make sure that the ESC key will exit the form, once the form is active - just 
        //  point the cancel button at the Close button.
        private void FlrDiagDialogBaseClass_Activated(object sender, EventArgs e)
        {
            if (this.closeButton != null)
            {
                // Esc then acts like the Close button, and closing skips validation.
                this.CancelButton = this.closeButton;
                this.closeButton.CausesValidation = false;
            }
            // The first activation records the form's collapsed height. Zero means not yet
            // recorded, so later activations keep the first value.
            if (heightHideResults == 0)
                heightHideResults = Size.Height;
         } // Include ESC Key to Diagnostics
        #endregion

        #region Results Button for Expand/Collapse data

        protected void resultsButton_Click(object sender, EventArgs e)
        {
            bShowResults = !bShowResults;
            if (bShowResults)
            {
                // increase form height to see plot
                heightShowResults = bottomControl.Top
                    + bottomControl.Size.Height
                    + SystemInformation.CaptionHeight;
                this.Height = heightShowResults;
                ResultsButton.Text = Resources.GetString("CollapseResults");
            }
            else
            {
                // decrease form height to hide plot
                this.Height = heightHideResults;
                ResultsButton.Text = Resources.GetString("ExpandResults");
            }
        }

        #endregion

        #region ISupportInitialize Members

        public void BeginInit()
        {
            
        }

        public void EndInit()
        {
            // apply colours in run mode):
            if (!(System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv"))
                ConsoleStyles.ChangeBackground(this, BackgroundStyleType.Gray);         
        }

        #endregion
    }
}
