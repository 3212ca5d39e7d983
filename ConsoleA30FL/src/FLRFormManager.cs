/*
 * Plugs one instrument with a lamp into a console host. Initialize binds this class to a remote
 * proxy looked up by instrument id. The host then asks it for navigator nodes, callbacks, toolbar
 * buttons, control panels and forms. LoadForms builds the forms lazily under a lock, and they are
 * shown through navigator callbacks or ShowForm, both keyed by names from TopFormNodeName.
 * UpdateSystemGui polls the proxy to refresh the image LEDs and the lamp and auto-zero buttons.
 * The startup members share an FLRStartupSettings object that RestoreSettings creates, and they
 * copy its values to and from the equilibration control.
 */
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Menus;
using System.Drawing;
using Talrelor.Console.PlotControl;
using Talrelor.ACQUITY.Remote;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;
using GalleVan.Altus.IRemoteA30FL;
using System.Xml;
using Talrelor.Console.CounterControl;
using GalleVan.Altus.ConsoleA30FL.Properties;
using Talrelor.Console.Utilities;
using Talrelor.ACQUITY.LogWriter;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Holds state for one instrument id. The host is expected to call Initialize first, since many
    /// members dereference the proxy that Initialize sets without checking it for null.
    /// </summary>
    public class FLRFormManager : IStartupFormManager, IStartup, IFormManager2, IFormManager, ILeakDetectors, IConsoleArguments
    {
        /// <summary>
        /// Used only by LoadForms, so that concurrent calls create at most one top form and one
        /// schematic form.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// Number of leak-detector controls that LeakDetControls builds; with 1, the single control
        /// gets index 0.
        /// </summary>
        private const int leakDetCount = 1;

        private Form parentForm = null;
        private FLRTopForm flrTopForm = null;
        private FLRSchematicForm flrSchematicForm = null;
        private IParentForm iParentForm = null;
        private EventHandler showSystem = null;
        private EventHandler showPage = null;
        private ICounterControl[] counterControls = null;
        private LeakDetectorUserControl[] leakDetControls = null;

        /// <summary>
        /// Shared by all instances. XmlToText takes the root element names it dispatches on from
        /// this object, and instrumentId starts from its Family.
        /// </summary>
        private static IdentityInfo identityInfo = Identity.Info(); // for warnings and errors
        /// <summary>
        /// Filled by Initialize from the part of the instrument id after '#', and only shown in
        /// names when useLongName is true.
        /// </summary>
        private string serialNumber = string.Empty;
        private bool useLongName = false;
        /// <summary>
        /// Reads the lamp state and asks the user to confirm, with a caption naming the opposite
        /// action. On Yes it requests the opposite state. Any state other than the on value counts
        /// as off, so the request is then to switch the lamp on.
        /// </summary>
        private void SetLamp_Click(object sender, EventArgs e)
        {
            string lampOn = Resources.GetICSEnumeration("tLampState", "LampOn_3");
            bool isOn = (iRemoteFLR.LampState == lampOn);

            if (AcquityMessageBox.Show(String.Format(Resources.GetString("LampControl_SetLampCaption"),
                                                    isOn ? Resources.GetString("LampControl_SetLampOff") : Resources.GetString("LampControl_SetLampOn")),
                                      Resources.GetString("LampControl_SetLampPrompt"), MessageBoxButtons.YesNo, AcquityMessageBox.MessageType.Query, Identity.Info(), "HelpID_SetLamp") == DialogResult.Yes)
                iRemoteFLR.SetLamp(!isOn);
        }
        /// <summary>
        /// Sends the auto-zero request straight to the remote, with no confirmation.
        /// </summary>
        private void AutoZero_Click(object sender, EventArgs e)
        {
            iRemoteFLR.AutoZero();
        }


        /// <summary>
        /// Default from the shared identity; Initialize overwrites it with the id the host passes.
        /// </summary>
        private string instrumentId = identityInfo.Family;
        /// <summary>
        /// Stays null until Initialize finds an interface that implements IRemoteFLR.
        /// </summary>
        private Talrelor.ACQUITY.Remote.IRemoteFLR iRemoteFLR = null;
        private InstrumentImage instrumentImage = null;
        /// <summary>
        /// Set by SetSystemToolBar; UpdateSystemGui skips button updates while this is null.
        /// </summary>
        private ConsoleToolBar systemToolBar;

        /// <summary>
        /// Passed to each new control panel that ControlPanel builds.
        /// </summary>
        private string consoleArgs = "";

        private FLREquilControl flrEquilControl = null;
        private FLRStartupSettings flrStartupSettings = null;

        private MessageLog log = null; // logger

        /// <summary>
        /// Within this class, InterruptStartup is the only member that writes startupState;
        /// startupStage is also written through StartupStage.
        /// </summary>
        private Stage startupStage = Stage.Null;
        private StState startupState = StState.None;


        /// <summary>
        /// Startup stages, exposed to the host as an int through StartupStage.
        /// </summary>
        private enum Stage
        {
            Null = 0,
            SettingMethod
        }

        /// <summary>
        /// Does no work; all setup happens in Initialize.
        /// </summary>
        public FLRFormManager()
        {
        }


        /// <summary>
        /// This name is used for the top navigator node, its callback key, the form captions, the
        /// instrument image and the product name pushed to the remote, so all of them depend on
        /// useLongName and serialNumber.
        /// </summary>
        public string TopFormNodeName
        {
            get
            {
                string retValue = Resources.GetString("ProductName");
                // string.Format puts serialNumber into the format item of the joined text. Because
                // ProductName is part of the format string, any braces in it are parsed as format
                // items too.
                if (useLongName)
                {
                    // Add the serial number
                    retValue = string.Format(retValue + " " + Resources.GetString("ProductSerialNumber"), serialNumber);
                }
                return retValue;
            }
        }


        /// <summary>
        /// Read by TopFormNodeName, ControlPanel and StatusControl. Initialize pushes the product
        /// name to the remote only once, so set this before calling it.
        /// </summary>
        public bool UseLongName
        {
            get { return useLongName; }
            set { useLongName = value; }
        }
        /// <summary>
        /// No forms beyond the two that LoadForms builds.
        /// </summary>
        public string[] AdditionalForms
        {
            get { return null; }
        }


        /// <summary>
        /// Return the control panel to be displayed on the operate tab
        /// </summary>
        public UserControl ControlPanel
        {
            get
            {
                // A new panel is built and connected on every access, so ConsoleArguments must
                // already hold what the panel needs to connect.
                FLRControlPanel f = new FLRControlPanel(instrumentId);
                f.RoundedCorners = true;
                f.ConnectToServer(ConsoleArguments);
                f.UseLongName = useLongName;
                return f;
            }
        }


        /// <summary>
        /// Return the status control panel to be displayed on the operate tab
        /// </summary>
        public UserControl StatusControl
        {
            get
            {
                // A new control on every access, bound to the proxy as it is at that moment.
                return new FLRStatusControl(iRemoteFLR, useLongName);
            }
        }


        /// <summary>
        /// Return a counter control object that corresponds to the specific maintenance counter
        /// </summary>
        /// 
        public ICounterControl[] CounterControls
        {
            get
            {
                // A lamp counter control is created on every access, but the array is cached on
                // the first access. Later accesses return the control made first, bound to the
                // proxy as it was then.
                FLRLampCounterControl lampCounterControl = new FLRLampCounterControl();
                lampCounterControl.RemoteFLR = iRemoteFLR;
                if (counterControls == null)
                    counterControls = new ICounterControl[] {lampCounterControl };
                return counterControls;
            }
        }

        /// <summary>
        /// Return a leak detector control object that corresponds to the specific maintenance leak detector
        /// </summary>
        /// 
        public LeakDetectorUserControl[] LeakDetControls
        {
            get
            {
                try
                {
                    // The status is read and parsed before the array is built. If reading fails or
                    // the XML is malformed, the exception is logged and the current array is
                    // returned, which is null before the first success.
                    string instrumentStatus = iRemoteFLR.StatusXml;
                    XmlDocument xmldoc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(instrumentStatus);

                    // Built once; later accesses still reparse the status but return the same
                    // array.
                    if (leakDetControls == null)
                    {
                        leakDetControls = new LeakDetectorUserControl[leakDetCount];
                        for (int i = 0; i < leakDetCount; i++)
                        {
                            leakDetControls[i] = new LeakDetectorUserControl();
                            leakDetControls[i].Index = i;
                            leakDetControls[i].InstrumentId = InstrumentId;
                            leakDetControls[i].Name = Resources.GetString("ProductName");
                            // The cast yields null if the proxy does not implement ILeakDetector.
                            leakDetControls[i].LeakDetector = iRemoteFLR as ILeakDetector;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceLog.WriteException(ex, "FLRFormManager");
                }
                return leakDetControls;
            }
        }


        public InstrumentImage Image
        {
            get
            {
                // Built once, with the node name that is current at first access. UpdateSystemGui
                // refreshes LEDs only after this has run.
                if (instrumentImage == null)
                    instrumentImage = new FLRInstrumentImage(this.TopFormNodeName);
                return instrumentImage;
            }
        }


        /// <summary>
        /// Get the remote interface object for this instrument (i.e. a proxy for the instrument)
        /// </summary>
        public IInstrumentBase Instrument
        {
            get
            {
                return iRemoteFLR;
            }
        }


        /// <summary>
        /// Get the instrument id (which may be needed for logging)
        /// </summary>
        public string InstrumentId
        {
            get
            {
                return instrumentId;
            }
        }


        /// <summary>
        /// Called to initialize the form manager for this instrument, before LoadForms is called.
        /// </summary>
        public void Initialize(string _instrumentId, Form mdiParentForm, EventHandler showSystemHandler, EventHandler showPageHandler)
        {
            try
            {
                instrumentId = _instrumentId;

                parentForm = mdiParentForm;
                showSystem = showSystemHandler;
                showPage = showPageHandler;

                
                // If the lookup returns null, iRemoteFLR keeps its previous value. If the result
                // is not an IRemoteFLR, the cast sets it to null, and the ProductName assignment
                // below then throws, which is caught and logged.
                IInstrumentBase iInstrumentBase = Globals.s_IRemote.GetRemoteInterface(instrumentId);

                if (iInstrumentBase != null)
                    iRemoteFLR = iInstrumentBase as IRemoteFLR;

                // If InstrumentId has a '#', then the remote will be a PoolInstrumentBase and have our serialNumber
                int indexOfHash = instrumentId.IndexOf("#");
                // For example, "FLR#1234" has '#' at index 3, so Remove(0, 4) leaves "1234". An id
                // with '#' at index 0, or with no '#' (-1), leaves serialNumber unchanged.
                if (indexOfHash > 0)
                    serialNumber = instrumentId.Remove(0, indexOfHash + 1);

                // The product name pushed to the remote depends on useLongName and serialNumber.
                iRemoteFLR.ProductName = TopFormNodeName;
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }


        /// <summary>
        /// Provide a set of instrument specific system-level buttons for the Instrument toolbar,
        /// (these are added when the instrument is opened as a tab-page)
        /// </summary>
        /// <param name="toolBar"></param>
        public void SetSystemToolBar(ConsoleToolBar toolBar)
        {
            // Each button's tooltip is the instrument name, a separator and the action text. Each
            // handler is registered together with the instrument name.
            string instrumentName = iRemoteFLR.Name;

            string toolTip;

            toolTip = instrumentName + Resources.GetString("InstrumentNameSeperator") + Resources.GetString("ToolTip_LampButton");
            toolBar.AddButton(ConsoleToolBar.ToolButton.ToggleLamp, toolTip, "FLR_SetLamp");
            toolBar.SetButtonDelegate(ConsoleToolBar.ToolButton.ToggleLamp,
                                                            new ConsoleToolBar.ToolButtonDelegate(SetLamp_Click),
                                                            instrumentName);

            toolTip = instrumentName + Resources.GetString("InstrumentNameSeperator") + Resources.GetString("ToolTip_AutoZeroButton");
            toolBar.AddButton(ConsoleToolBar.ToolButton.AutoZero, toolTip, "FLR_AutoZero");
            toolBar.SetButtonDelegate(ConsoleToolBar.ToolButton.AutoZero,
                                                            new ConsoleToolBar.ToolButtonDelegate(AutoZero_Click),
                                                            instrumentName);

            // Storing the toolbar turns on the button updates in UpdateSystemGui, which use the
            // same string keys given to AddButton here.
            systemToolBar = toolBar;
        }


        /// <summary>
        /// Provide a set of instrument specific system-level menus for the Instrument Console menu
        /// </summary>
        public void SetSystemMenu(MenuControl systemMenu)
        {

        }


        /// <summary>
        /// Register notification callbacks (delegates) for those nodes on the navigator tree that are associated with this instrument
        /// </summary>
        public void RegisterCallbacks(ConsoleTreeView navigatorTree)
        {
            try
            {
                // The callback keys are built inside this context, as are the node Names in
                // GetSubSystemNavigatorNode, so the two match. The child key joins the parent and
                // child names with '|'.
                using (new EnglishResourceContext())
                {
                    navigatorTree.SetCallback(TopFormNodeName, ShowDetectorTopForm);
                    navigatorTree.SetCallback(TopFormNodeName + "|" + Resources.GetString("InteractiveDisplayName"), ShowFLRSchematicForm);
                }
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }


        /// <summary>
        /// Return a TreeNode (and sub-nodes) for the subsystem navigator tree (under this instrument),
        /// based upon a given configuration (term is from ChromatographyServer usage)
        /// </summary>
        /// <returns>TreeNode</returns>
        public TreeNode GetSubSystemNavigatorNode(string configuration)
        {
            string nodeName;

            try
            {
                // create node for interactive display
                nodeName = Resources.GetString("InteractiveDisplayName");
                // The node Text comes from resources looked up outside the context below, while
                // Name is reassigned inside it, so the shown text and the Name key can differ.
                TreeNode schematicNode = new TreeNode(nodeName);
                schematicNode.Name = nodeName;
                TreeNode[] subNodes = new TreeNode[] { schematicNode };


                // create node for instrument form
                TreeNode instrumentNode = new TreeNode(TopFormNodeName, subNodes);
                using (new EnglishResourceContext())
                {

                    schematicNode.Name = Resources.GetString("InteractiveDisplayName");
                    instrumentNode.Name = TopFormNodeName;
                }

                // On any exception the error is logged and null is returned.
                return instrumentNode;
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }

            return null;

        }


        /// <summary>
        /// Load up the forms for this instrument (not displayed yet)
        /// </summary>
        public void LoadForms()
        {
            try
            {

                // The parent form must implement IParentForm. Otherwise the cast throws, the
                // exception is logged and no forms are built.
                iParentForm = (IParentForm)parentForm;

                lock (syncObject)
                {
                    if (flrTopForm == null)
                    {
                        // The top form is created first because the schematic form takes it as a
                        // constructor argument.
                        flrTopForm = new FLRTopForm(iRemoteFLR);
                        flrTopForm.MdiParent = parentForm;
                        flrTopForm.Dock = DockStyle.Fill;
                        // Both form toolbars send their button clicks to the host's showSystem
                        // handler.
                        flrTopForm.toolBar.ToolButtonClick += showSystem;
                    }
                    if (flrSchematicForm == null)
                    {
                        flrSchematicForm = new FLRSchematicForm(iRemoteFLR, flrTopForm);
                        flrSchematicForm.MdiParent = parentForm;
                        flrSchematicForm.Dock = DockStyle.Fill;
                        flrSchematicForm.toolbar.ToolButtonClick += showSystem;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }


        /// <summary>
        /// Display the indicated instrument form
        /// </summary>
        public void ShowForm(string formName)
        {
            try
            {
                // Names are compared with TopFormNodeName and with the resource as looked up here,
                // outside any EnglishResourceContext. An unknown name does nothing.
                if (formName == TopFormNodeName) ShowDetectorTopForm();
                else if (formName == Resources.GetString("InteractiveDisplayName")) ShowFLRSchematicForm();
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }


        /// <summary>
        /// Update GUI elements for this instrument
        /// Called by IntrumentConsole at 1 second intervals.
        /// </summary>
        public void UpdateSystemGui()
        {
            try
            {
                // Runs only after Image has built the image. The LED states go in the order of the
                // image's bitmaps: online state first, then the remote's LED state.
                if (instrumentImage != null)
                {
                    string onOffState = "Off";
                    // "Off" by default, "Green" when the remote is online.
                    if (iRemoteFLR.IsOnLine)
                        onOffState = "Green";

                    // The order should accord with the bitmap order of FLR.xml
                    string[] states = new string[] { onOffState, iRemoteFLR.LedState };  //Online LED
                    instrumentImage.UpdateLedStates(states);
                }

                if (systemToolBar != null)
                {
                    #region Set Lamp Button

                    // The branches are checked in order, so a lamp error wins over being offline
                    // or exclusive. Error: disabled, image 2. Offline or exclusive: disabled,
                    // image 1. Lamp on: enabled, image 1. Anything else: enabled, image 0.
                    if (iRemoteFLR.LampState == Resources.GetICSEnumeration("tLampState", "LampError_4"))
                    {
                        systemToolBar.EnableButton("FLR_SetLamp", false);
                        systemToolBar.SetButtonImage("FLR_SetLamp", 2);
                    }
                    else if (!iRemoteFLR.IsOnLine || iRemoteFLR.IsExclusive)
                    {
                        systemToolBar.EnableButton("FLR_SetLamp", false);
                        systemToolBar.SetButtonImage("FLR_SetLamp", 1);
                    }
                    else if (iRemoteFLR.LampState == Resources.GetICSEnumeration("tLampState", "LampOn_3"))
                    {
                        systemToolBar.EnableButton("FLR_SetLamp", true);
                        systemToolBar.SetButtonImage("FLR_SetLamp", 1);
                    }
                    else
                    {
                        systemToolBar.EnableButton("FLR_SetLamp", true);
                        systemToolBar.SetButtonImage("FLR_SetLamp", 0);
                    }

                    #endregion

                    // Auto-zero is enabled exactly when the remote reports itself available.
                    systemToolBar.EnableButton("FLR_AutoZero", iRemoteFLR.IsAvailable);
                }
            }
            catch (Exception ex)
            {
                TraceLog.WriteException(ex);
            }
        }

        /// <summary>
        /// Attempt translation of a given xml string to a textOut string.  textOut is not used by Altus
        /// </summary>
        /// <param name="xmlIn"></param>
        /// <param name="textOut"></param>
        /// <returns></returns>
        public bool XmlToText(string xmlIn, out string textOut)
        {
            bool isKnown = false;
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(xmlIn);
                XmlNode rootNode = xmldoc.DocumentElement;

                // Dispatches on the root element name, comparing it with the name
                // identityInfo.RootElement gives for each result type. The whole input string goes
                // to the matching converter. An unknown root gives an empty string and false.
                if (rootNode.Name == identityInfo.RootElement("AutoOptimizeGain"))
                {
                    textOut = FLRAutoOptimizeGain.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("PmtCalibration"))
                {
                    textOut = FLRCalibratePmt.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("Calibration"))
                {
                    textOut = FLRCalibrateWavelength.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("NoiseDriftTest"))
                {
                    textOut = FLRNoiseAndDrift.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("RamanNoiseTest"))
                {
                    textOut = FLRNoiseTest.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("NormalizeUnits"))
                {
                    textOut = FLRNormailzeUnits.XmlToText(xmlIn);
                    isKnown = true;
                }
                else if (rootNode.Name == identityInfo.RootElement("SampleScanResult"))
                {
                    textOut = FLRScanWavelengths.XmlToText(xmlIn);
                    isKnown = true;
                }
                else
                {
                    textOut = "";
                    isKnown = false;
                }
            }
            catch
            {
                // Reached for malformed or null input, or when a converter throws; the caller gets
                // an empty string and false.
                textOut = "";
                isKnown = false;
            }
            return isKnown;
        }

        ///-------------------------------------------------
        ///accessory function: show this form window
        ///-------------------------------------------------
        private void ShowDetectorTopForm()
        {
            // LoadForms runs on every show but builds each form only once; the wait cursor covers
            // that first build.
            Cursor.Current = Cursors.WaitCursor;
            LoadForms();
            Cursor.Current = Cursors.Default;

            if (flrTopForm != null)
            {
                // Painting stays frozen while the form is shown and brought to the front, then the
                // caption is set to the top node name.
                iParentForm.FreezePainting = true;
                flrTopForm.Show();
                flrTopForm.BringToFront();
                iParentForm.FreezePainting = false;
                iParentForm.SetFormCaption(TopFormNodeName);
            }

        }


        ///-------------------------------------------------
        ///accessory function: show this form window
        ///-------------------------------------------------
        private void ShowFLRSchematicForm()
        {
            // Same sequence as ShowDetectorTopForm, with the schematic form.
            Cursor.Current = Cursors.WaitCursor;
            LoadForms();
            Cursor.Current = Cursors.Default;

            if (flrSchematicForm != null)
            {
                iParentForm.FreezePainting = true;
                flrSchematicForm.Show();
                flrSchematicForm.BringToFront();
                iParentForm.FreezePainting = false;
                iParentForm.SetFormCaption(TopFormNodeName + " " + Resources.GetString("InteractiveDisplayName"));
                // Only the schematic form also asks the parent to apply the schematic size.
                iParentForm.SetSchematicSize();
            }
        }

        public string ConsoleArguments
        {
            get { return consoleArgs; }
            set { consoleArgs = value; }
        }


        public UserControl CharacterizeControl
        {
            get
            {
                return null;
            }
        }
        public UserControl EquilControl
        {
            get
            {
                // Created once and reused, so values applied to it persist between accesses.
                if (flrEquilControl == null)
                    flrEquilControl = new FLREquilControl();
                return flrEquilControl;
            }
        }

        public void LoadSettings()
        {
        }

        public string Get(string parameter)
        {
            return null;
        }

        public UserControl PrimeControl
        {
            get
            {
                return null;
            }
        }
        public MessageLog Log
        {
            get { return log; }
            set { log = value; }
        }

        public void Set(string parameter, string value)
        {
        }

        public void UpdateData(bool readFromForms)
        {
        }

        public bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public XmlDocument doc
        {
            // A new empty document on every access.
            get { return new XmlDocument(); }
        }

        public bool AdvanceStartup()
        {
            return true;
        }

        public void DefaultNanoSettings()
        {
            // Needs Log set and RestoreSettings run first, because log and flrStartupSettings are
            // used here without null checks. The nano defaults are then applied to the
            // equilibration control.
            log.Post(this, "Setting nano defaults");
            flrStartupSettings.SetNanoDefaults();
            ((FLREquilControl)EquilControl).Apply(flrStartupSettings.parameters);
        }

        public void DefaultSettings()
        {
            // Same preconditions as DefaultNanoSettings; the standard defaults are applied to the
            // equilibration control.
            log.Post(this, "Setting defaults");
            flrStartupSettings.SetDefaults();
            ((FLREquilControl)EquilControl).Apply(flrStartupSettings.parameters);
        }

        public void InterruptStartup()
        {
            // Resets the remote, then returns startup state and stage to None and Null.
            iRemoteFLR.ResetInstrument();
            startupState = StState.None;
            StartupStage = (int)Stage.Null;
        }

        public bool LogResult(string functionName, string instrumentName, string context)
        {
            return true;
        }

        public void RestoreSettings()
        {
            // The only place flrStartupSettings is created, so this must run before the default
            // methods, StoreSettings, RunStartup or Settings.
            if (flrStartupSettings == null)
                flrStartupSettings = new FLRStartupSettings(instrumentId);
            flrStartupSettings.Restore();

            // EquilControl builds the control on first access, so the restored parameters are
            // applied to it here.
            if (EquilControl != null)
                ((FLREquilControl)EquilControl).Apply(flrStartupSettings.parameters);
        }

        public bool RunStartup()
        {
            log.Post(this, "RunStartup() begins");
            if (iRemoteFLR != null)
            {
                // Sets the lamp to the stored startup value. With no proxy, only the log entry is
                // written, and true is still returned.
                iRemoteFLR.SetLamp(flrStartupSettings.parameters.lampOn);
            }
            return true;
        }

        public string Settings
        {
            // Converts the settings to and from text through the settings object; both directions
            // need RestoreSettings to have run.
            get { return flrStartupSettings.ToString(); }
            set { flrStartupSettings.Set(value); }
        }

        public int StartupStage
        {
            get { return (int)startupStage; }
            // Any int is cast to Stage without a range check.
            set { startupStage = (Stage)value; }
        }

        public StState StartupState
        {
            get { return startupState; }
        }

        public void StoreSettings()
        {
            ((FLREquilControl)EquilControl).Retrieve(flrStartupSettings.parameters);
            flrStartupSettings.Store();
        }

        /// <summary>
        ///  Return a Panel containing the control panel with the requested width and height
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <returns>The Panel containing the control panel</returns>
        public Panel ControlPanelViewPort(int height, int width)
        {
            // Encapsule control panel in a Panel container 
            // - this container is used for mini-console control panel
            Panel controlPanelContainer = new Panel();
            controlPanelContainer.Height = height;
            controlPanelContainer.Width = width;

            UserControl controlPanel = this.ControlPanel;
            // Placed at (-3, -2), so the panel's left and top edges sit 3 and 2 pixels outside the
            // container; the container's size clips the rest.
            controlPanel.Left = -3;
            controlPanel.Top = -2;
            controlPanelContainer.Controls.Add(controlPanel);

            return controlPanelContainer;
        }

        /// <summary>
        /// Return a flow settings control
        /// FLR ISP doesn't support flow parameter adjustment until startup,
        /// therefore its FormManager's FlowControl is always null.
        /// </summary>
        public IParameterControl FlowControl
        {
            get
            {
                return null;
            }
        }
    }
}
