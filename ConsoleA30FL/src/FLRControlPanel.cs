/*
 * Displays live status for one remotely hosted detector in a COM-visible WinForms panel, and lets
 * the user switch its lamp, auto-zero it, reset it and open help. The constructor builds the child
 * controls, the right-click menu, the lamp and LED bitmaps and a realtime thread, but shows
 * nothing yet. ConnectToServer, or SetConfig when Globals.Remote is already set, stores the
 * IRemoteFLR interface that every later call reads. Once ConnectToServer enables updates, the
 * thread raises a fetch event that reads StatusXml, then a display event that parses it and
 * refreshes labels, images, visibility and layout. Menu, lamp-button and help-icon handlers call
 * the same interface and do nothing while it is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;
using System.Resources;
using System.Xml;
using System.Drawing.Drawing2D;

using Talrelor.ACQUITY;
using Talrelor.ACQUITY.Remote;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Menus;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// COM-visible user control whose members are exposed through late-bound dispatch. All live
    /// values come from the IRemoteFLR interface, and nothing is shown until a connection is made
    /// through ConnectToServer or SetConfig.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("7ECAD085-80D9-42DB-ADAE-64DCD557A183")]
    public class FLRControlPanel : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        #region Com Registration
        /// <summary>
        /// Runs when the assembly is registered for COM, and hands the registered type to ComHelper
        /// so the control is marked for scripting.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterFunction(Type t)
        {
            ComHelper.RegisterSafeForScripting(t);
        }

        /// <summary>
        /// Counterpart to RegisterFunction, run when the assembly is unregistered for COM; it
        /// removes the marking that registration added.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type t)
        {
            ComHelper.UnregisterSafeForScripting(t);
        }

        #endregion
        /// <summary>
        /// Loaded once in the constructor. The display handler picks lampOn, lampOff or lampError
        /// for lampButton on each update, according to the reported lamp state.
        /// </summary>
        private Bitmap lampError;
        private Bitmap lampOff;
        private Bitmap lampOn;

        /// <summary>
        /// Built from the off-mask bitmap and assigned to statusLed.Region, so the LED picture box
        /// is clipped to that outline on every image change.
        /// </summary>
        private Region maskLEDRegion;
        private Bitmap maskBmp;
        /// <summary>
        /// Supplies the LED bitmap for each LED.Mode, including the mask used for the clip region.
        /// </summary>
        private ConsoleStatusLED statusLEDResource;
        private ConsoleLabel consoleLabel1;
        private PictureBox statusLed;
        private ConsoleLabel stateText;
        /// <summary>
        /// Set by the id constructor or by SetConfig. Only SetConfig uses it to look up the
        /// interface, and ConnectToServer ignores it.
        /// </summary>
        private string configID;
        /// <summary>
        /// Null until a connection succeeds. Every handler and public method checks it before
        /// calling through, so an unconnected panel stays blank and inert.
        /// </summary>
        private IRemoteFLR iRemoteFLR;
        /// <summary>
        /// Raises the fetch and display events wired up at the end of construction. It is enabled
        /// only by ConnectToServer.
        /// </summary>
        private RealtimeThread realtimeThread;
        private ButtonWithStyle lampButton;
        private Label label2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Cached from iRemoteFLR.IsExclusive at the start of each display update. It gates the
        /// lamp button and is pushed to every IConsoleControl child.
        /// </summary>
        private bool Exclusive = false;
        /// <summary>
        /// Only the setter reads it, to decide whether to copy the remote name into consoleLabel1.
        /// </summary>
        private bool useLongName = false;
        /// <summary>
        /// Read by OnLayout on each layout pass. Changing it does not force a new layout by itself.
        /// </summary>
        private bool roundedCorners = false;

        /// <summary>
        /// Shared by both constructors. Any exception is logged and swallowed, so a failed step
        /// leaves the later fields unset (popup, bitmaps, realtimeThread), and handlers that use
        /// them will then fail.
        /// </summary>
        private void ConstructFLRControlPanel()
        {
            // Every step below runs inside this one try block, so steps that come later depend on
            // every earlier step succeeding.
            try
            {
                // Turns on user painting with double buffering, so the panel draws its own
                // background without flicker.
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true) ;
                // Created before InitializeComponent, because the LED mask taken from it later in
                // this method clips statusLed.
                statusLEDResource = new ConsoleStatusLED();
                Utilities.DemandLoad();
                // Runs before every Resources.GetString and GetICSEnumeration call in this class,
                // since those lookups go through the assembly given here.
                Resources.Initialize(this.GetType().Assembly);
                // Creates and lays out all child controls. Every later step that touches
                // pictureBox1, statusLed, stateText or alarmHelpPictureBox needs them to exist.
                InitializeComponent();

                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
                // The panel and each ConsoleLabel that is a direct child get the control-panel
                // background style. Labels nested inside other containers would not be reached by
                // this loop.
                ConsoleStyles.ChangeBackground(this, BackgroundStyleType.BackControlPanel);
                // Only the direct children in Controls are visited; nothing here recurses into
                // nested controls.
                foreach (Control ctrl in Controls)
                {
                    if (ctrl is ConsoleLabel)
                        ConsoleStyles.ChangeBackground(ctrl, BackgroundStyleType.BackControlPanel);
                }

                // Must be created before the menu is built, because the launch-console item binds
                // to its handler. ConnectToServer also stores its console arguments here.
                this.cpConsoleButton1 = new CPConsoleButton(this, false);
                
                // Context menu
                MenuCommand cmAutoZero = new MenuCommand(Resources.GetString("ControlPanel_Menu_AutoZero"), new EventHandler(autoZeroMenu_Click));
                // Reset goes through ResetInstrument, which only logs a failure. Help opens the
                // set-lamp help topic.
                MenuCommand cmReset = new MenuCommand(Resources.GetString("ControlPanel_Menu_Reset"), new EventHandler(resetMenu_Click));
                MenuCommand cmHelp = new MenuCommand(Resources.GetString("ControlPanel_Menu_Help"), new EventHandler(helpMenu_Click));

                // Shown by consoleLabel1_MouseUp on a right-click over the panel or any of the
                // child controls wired to that handler.
                popup = new PopupMenu();
				// The standalone console gets no Launch Console item, since it would be launching
				// itself.
				if (!IsStandaloneConsole)
				{
					// The handler belongs to cpConsoleButton1, so the launch goes through the
					// console button's own logic and its stored arguments.
					MenuCommand cmLaunchConsole = new MenuCommand(Resources.GetString("Launch_ACQUITY_UPLC_Console"), new EventHandler(this.cpConsoleButton1.LaunchConsoleMenuEvent));

					// Order in the menu: Auto-Zero, a separator, Launch Console, Reset, Help.
					popup.MenuCommands.AddRange(new Crownwood.DotNetMagic.Menus.MenuCommand[] 
                    {cmAutoZero, new MenuCommand("-"),
										cmLaunchConsole, cmReset, cmHelp});
				}
				else
				{
					// Same menu without the launch item: Auto-Zero, a separator, Reset, Help.
					popup.MenuCommands.AddRange(new Crownwood.DotNetMagic.Menus.MenuCommand[] 
                    {cmAutoZero, new MenuCommand("-"),
										cmReset, cmHelp});
				}
                // Auto-zero and Reset are re-evaluated on each menu update. They are disabled when
                // not connected or when another client holds exclusive control.
                cmAutoZero.Update += new EventHandler(MenuItemNotExclusive);
                // Help gets no Update handler, so it stays enabled even when not connected.
                cmReset.Update += new EventHandler(MenuItemNotExclusive);

                // Both the resource namespace and the embedded image names are fixed here. A wrong
                // name fails only at runtime, inside the catch below.
                string resSpace = CompanyBrand.AssemblyPrefix + "CommonForms";
                lampError = Crownwood.DotNetMagic.Common.ResourceHelper.LoadBitmap(resSpace, "Talrelor.ACQUITY.Images.LampErrorTool_small.gif",new Point(0,0));
                lampOff = Crownwood.DotNetMagic.Common.ResourceHelper.LoadBitmap(resSpace, "Talrelor.ACQUITY.Images.LampOffTool_small.gif", new Point(0,0));
                lampOn = Crownwood.DotNetMagic.Common.ResourceHelper.LoadBitmap(resSpace, "Talrelor.ACQUITY.Images.LampOnTool_small.gif", new Point(0,0));


                // Opens log file if it doesn't already exist.
                TraceLog.Initialize("AcquityConsoleLog.txt", true);

                // The pixel at (1,1) is taken as the background colour and made transparent. If
                // the designer image is missing, this throws and the rest of construction is
                // skipped.
                Bitmap sourceBmp = (Bitmap)pictureBox1.Image;
                // For example, if the pixel at (1,1) is white, every white pixel in the warning
                // icon becomes see-through.
                Color Col = sourceBmp.GetPixel(1, 1);
                sourceBmp.MakeTransparent(Col);

                // Assigned back so the picture box shows the bitmap with transparency applied.
                this.pictureBox1.Image = sourceBmp;

                // Clips the LED picture box to the shape taken from the off-mask bitmap, so only
                // the LED outline is drawn over the panel background.
                maskBmp = statusLEDResource.LEDBitmap(LED.Mode.OffMask);
                // Black is the colour passed to GetRegion to build the region. The region stays in
                // maskLEDRegion for the life of the control.
                maskLEDRegion = ConsoleStyles.GetRegion(maskBmp, Color.Black, true);
                statusLed.Region = maskLEDRegion;

                // Loaded once and used as a prefix. Each update sets emissionUnitsLabel to this
                // text followed by the reported signal units.
                channelALabel = Resources.GetString("ControlPanel_ChannelALabel");
                // These rectangles must be captured here, before any status update moves
                // stateText. The display handler restores the label from them on every update.
                this.initialAlarmHelpPictureBoxRect = new Rectangle(alarmHelpPictureBox.Location, alarmHelpPictureBox.Size);
                // Both rectangles hold the designer layout. The display handler swaps stateText
                // between the two positions depending on whether the help icon is shown.
                this.initialStateLabelRect = new Rectangle(stateText.Location, stateText.Size);

                // The realtime thread is created last, after every field its handlers touch has
                // been set. It does nothing until ConnectToServer sets EnableUpdates.
                realtimeThread = new RealtimeThread(this);
                // The display callback receives whatever object the fetch callback produced, and
                // ignores it unless it is a non-empty string.
                realtimeThread.DisplayStatusDataEvent += new RealtimeThread.DisplayStatusDataHandler(realtimeThread_DisplayStatusDataEvent);
                // The fetch callback writes StatusXml into its out parameter, or null when not
                // connected or when the call throws.
                realtimeThread.RealTimeThreadEvent += new RealtimeThread.RealTimeThreadHandler(realtimeThread_RealTimeThreadEvent);
            }
            catch (Exception er)
            {
                // The exception is only logged. The panel is still created, possibly missing the
                // popup, the bitmaps or the realtime thread.
                TraceLog.WriteException(er);
            }

        }

        /// <summary>
        /// Leaves configID null. A connection must still come from ConnectToServer, or from
        /// SetConfig once Globals.Remote is set.
        /// </summary>
        public FLRControlPanel()
        {
            ConstructFLRControlPanel();
        }

        public FLRControlPanel(string id)
        {
            // The id is stored before construction but not used to connect. SetConfig or
            // ConnectToServer must still be called.
            configID = id;
            ConstructFLRControlPanel();
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. It holds toolTip1, which
            // InitializeComponent created with it.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Globals.Remote must already be assigned. The cast throws if the interface returned for
        /// this id is not an IRemoteFLR, and nothing here catches that.
        /// </summary>
        public void SetConfig(string id)
        {
            configID = id;

            // Reads the shared Globals.Remote, so any panel or call that replaces it changes which
            // system this lookup uses.
            iRemoteFLR = (IRemoteFLR)Globals.Remote.GetControlPanelRemoteInterface(configID);
            // A null result leaves iRemoteFLR null, and the panel then behaves as unconnected.
            bool success = (iRemoteFLR != null);

            // Logs the outcome under the "ConnectToServer" text even though this is SetConfig.
            TraceLog.Write(TraceLevel.Info, "ConnectToServer : " + success.ToString(), "FLR Control Panel");
        }

        /// <summary>
        /// Setting true reads iRemoteFLR.Name, so it requires a connection first. Setting false
        /// leaves the label text unchanged.
        /// </summary>
        public bool UseLongName
        {
            get { return useLongName; }
            set
            {
                // The flag is stored before the name is read. If the read throws, the flag is
                // already true.
                useLongName = value;
                if (useLongName)
                {
                    // The remote name replaces the designer text in consoleLabel1 each time true
                    // is assigned.
                    consoleLabel1.Text = iRemoteFLR.Name;
                }
            }
        }

        public bool RoundedCorners
        {
            get { return roundedCorners; }
            // No layout is triggered here. The corners change at the next OnLayout.
            set { roundedCorners = value; }
        }

        /// <summary>
        /// Corners are reapplied on every layout so the shaped outline follows size changes.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // MakeRoundedCorners runs before the base layout, on every layout pass while the flag
            // is true.
            if (RoundedCorners)
                ConsoleStyles.MakeRoundedCorners(this);
            base.OnLayout(levent);
        }

        /// <summary>
        /// Fetch callback for the realtime thread. It returns null when not connected or when the
        /// call throws, and the display handler ignores null or empty status.
        /// </summary>
        private void realtimeThread_RealTimeThreadEvent(out Object statusObject)
        {
            // Cleared first, so every path that fails or is not connected hands the display
            // handler null.
            statusObject = null;

            try
            {
                // The connection check and the property read are separate steps. If iRemoteFLR is
                // replaced between them, the read goes to the new interface.
                if (iRemoteFLR != null)
                    statusObject = iRemoteFLR.StatusXml;
            }
            catch (Exception e)
            {
                TraceLog.WriteException(e);
            }
        }

        /// <summary>
        /// Display callback for the realtime thread. Any exception, including a missing XML element
        /// or an unparsable number, aborts the rest of the update. Controls further down then keep
        /// their previous values, so reordering these blocks changes what survives a bad status.
        /// </summary>
        private void realtimeThread_DisplayStatusDataEvent(Object oStatusXml)
        {
            try
            {
                // A null object or empty string skips the whole update, leaving every control as
                // it was.
                if ((iRemoteFLR != null) && (!string.IsNullOrEmpty((string)oStatusXml)))
                {
                    // Read first so that both the lamp button and the child controls below use the
                    // current exclusive state.
                    Exclusive = iRemoteFLR.IsExclusive;
                    // Parse status items from DOM
                    XmlDocument xmlDataModel = new XmlDocument();
                    // Malformed XML throws here and aborts the update before any control changes.
                    xmlDataModel.LoadXml((string)oStatusXml);
                    // All element lookups below are made on the root element's direct children by
                    // name.
                    XmlNode xmlData = xmlDataModel.DocumentElement;

                    // Display status items               
                    string state = this.iRemoteFLR.StatusState;

                    // States are compared as localized enumeration strings from the resources, not
                    // as enum values.
                    if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateError_5"))
                        stateText.ConsoleFontStyle = FontStyleType.RegularAlarm;
                    else
                        stateText.ConsoleFontStyle = FontStyleType.Regular;

                    // The same error comparison as above, repeated to choose the alarm text path.
                    if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateError_5"))
                    {
                        // A missing LedAlarm or Text element gives null and throws, which ends the
                        // update in the catch.
                        XmlNode xmlAlarm = xmlData["LedAlarm"];
                        // An error with alarm text shows that text and enables the help icon. An
                        // error without text shows a generic message and sets alarmId to -1, which
                        // the help click handler treats as no alarm.
                        if (xmlAlarm["Text"].InnerText != "")
                        {
                            alarmHelpPictureBox.Visible = true;
                            // TypeValue must parse as an integer. Otherwise the update stops
                            // before stateText changes, with the help icon already made visible.
                            this.alarmId = Convert.ToInt32(xmlAlarm["TypeValue"].InnerText);
                            stateText.TruncatedText = xmlAlarm["Text"].InnerText;
                        }
                        else
                        {
                            alarmHelpPictureBox.Visible = false;
                            this.alarmId = -1;
                            stateText.TruncatedText = Resources.GetString("Error_FLRError");
                        }
                    }
                    else
                    {
                        // Running shows either the plain state text or the active function,
                        // depending on the Function element.
                        if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateRunning_4"))
                        {
                            alarmHelpPictureBox.Visible = false;

                            // The plain chromatogram function shows just the state. Any other
                            // function shows "Function: FunctionTextID", or the function alone
                            // when FunctionTextID is empty.
                            if (xmlData["Function"].InnerText == Resources.GetICSEnumeration("tFunction", "Fid_LcChromatogram_1001"))
                            {
                                // The state string itself is shown, for example the localized
                                // running text.
                                stateText.TruncatedText = state;
                            }
                            else
                            {
                                if (xmlData["FunctionTextID"].InnerText.Length > 0)
                                {
                                    // For example, a function "Scan" with text ID "Step 2" shows
                                    // "Scan: Step 2".
                                    stateText.TruncatedText = String.Format("{0}: {1}", xmlData["Function"].InnerText, xmlData["FunctionTextID"].InnerText);
                                }
                                else
                                    stateText.TruncatedText = xmlData["Function"].InnerText;
                            }
                        }
                        else
                        {
                            // Initializing and GettingReady both show the FunctionTextID element
                            // as the state text, which may be empty.
                            if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateInitializing_0") || state == Resources.GetICSEnumeration("tSystemState", "SystemStateGettingReady_2"))
                            {
                                alarmHelpPictureBox.Visible = false;
                                stateText.TruncatedText = xmlData["FunctionTextID"].InnerText;
                            }
                            else
                            {
                                // States matching none of these branches leave the state text and
                                // help icon as they were after the previous update.
                                if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateIdle_1") || state == Resources.GetICSEnumeration("tSystemState", "SystemStateReady_3"))
                                {
                                    alarmHelpPictureBox.Visible = false;
                                    // Idle and Ready clear the state text and hide the help icon.
                                    stateText.TruncatedText = "";
                                }
                            }
                        }
                    }
                    // Parsed with invariant culture, so the server must send '.' as the decimal
                    // separator. Values below 1 keep two decimals and others are rounded to whole
                    // numbers: "0.5" shows "0.50", "12.7" shows "13".
                    double gainVal = Convert.ToDouble(iRemoteFLR.Gain, System.Globalization.NumberFormatInfo.InvariantInfo);

                    // DecimalPlaces is kept in step with the text format so the label shows the
                    // same number of decimals.
                    if (gainVal < 1)
                    {
                        gain.DecimalPlaces = 2;
                        gain.Text = string.Format("{0:0.00}", gainVal);
                    }
                    else
                    {
                        gain.DecimalPlaces = 0;
                        gain.Text = string.Format("{0:0}", gainVal);
                    }

                    // The channel A values are copied to the labels as given, without parsing.
                    excitationWavelength.Text = iRemoteFLR.ChannelA.excitationWavelength;
                    emissionWavelength.Text = iRemoteFLR.ChannelA.emissionWavelength;
                    emissionUnits.Text = iRemoteFLR.ChannelA.emission;

                    // Read live from the interface, not from the parsed XML.
                    String LedState = iRemoteFLR.LedState;
                    // Exact, case-sensitive match. Any other value keeps the previous LED image.
                    switch (LedState){
                        
                        // Each recognized state maps to one LED.Mode bitmap from
                        // statusLEDResource.
                        case "Off":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.Off);
							break;
                        case "Green":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.Green);
							break;
                        case "Green Flashing":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.GreenFlashing);
							break;
                        case "Red":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.Red);
							break;
                        case "Red Flashing":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.RedFlashing);
							break;
                        case "Visual Identify":
							statusLed.Image = statusLEDResource.LEDBitmap(LED.Mode.VisualIdentifying);
							break;
					}
                    // Both values must parse as invariant-culture numbers, or the update stops
                    // here and the lamp button, mode, layout and offline state are not refreshed.
                    double lampHours =  double.Parse(iRemoteFLR.LampHours, System.Globalization.NumberFormatInfo.InvariantInfo);
                    // For example, hours "2100.5" and a threshold "2000" parse to 2100.5 and
                    // 2000.0.
                    double lampHoursThreshold = double.Parse(iRemoteFLR.LampHoursThreshold, System.Globalization.NumberFormatInfo.InvariantInfo);

                    // The count and tooltip text let several warnings be gathered, although only
                    // the lamp-hours check adds one here.
                    int warningCount = 0;
                    string toolTipText = string.Empty;
                    // A threshold of zero or less disables the warning. For example, 2100 hours
                    // against a threshold of 2000 warns, and any hours against a threshold of 0
                    // never warn.
                    if ((lampHours > lampHoursThreshold) && (lampHoursThreshold > 0))
                    {
                        warningCount++;
                        toolTipText += Resources.GetString("LampHoursWarning");
                    }

                    if (warningCount > 0)
                    {
                        // The warning icon and its tooltip show only while the count is non-zero.
                        pictureBox1.Visible = true;
                        toolTip1.SetToolTip(pictureBox1, toolTipText);
                    }
                    else
                    {
                        // Hiding the icon leaves its last tooltip text set, but the hidden icon
                        // cannot show it.
                        pictureBox1.Visible = false;
                    }

                    // The button toggles only from a known on or off state, and only when online
                    // and not exclusive. Any other lamp state shows the error image and disables
                    // the button.
                    string lampState = iRemoteFLR.LampState;
                    // Compared with the localized lamp enumeration text, not with an enum value.
                    if (lampState == Resources.GetICSEnumeration("tLampState", "LampOn_3"))
                    {
                        this.lampButton.Image = lampOn;
                        // IsOnLine is read live here. A remote that goes offline between updates
                        // keeps the button enabled until the next update.
                        lampButton.Enabled = (iRemoteFLR.IsOnLine) && (!Exclusive);
                    }
                    else
                    {
                        if (lampState == Resources.GetICSEnumeration("tLampState", "LampOff_0"))
                        {
                            this.lampButton.Image = lampOff;
                            lampButton.Enabled = (iRemoteFLR.IsOnLine) && (!Exclusive);
                        }
                        else
                        {
                            this.lampButton.Image = lampError;
                            lampButton.Enabled = false;
                        }
                    }

                    // For example, a prefix text followed by units "EU" shows the two strings
                    // joined with nothing added between them.
                    emissionUnitsLabel.Text = this.channelALabel + iRemoteFLR.SignalUnits;
                    // The local variable mode hides the field of the same name, which is why the
                    // mode label below is reached through this.mode.
                    String mode = iRemoteFLR.DataMode;

                    // The single, dual, triple and quad modes show the wavelength fields. The
                    // "DataQuad_7" and "DataScanning_8" entries hide them. An unrecognised mode
                    // blanks the mode text but leaves field visibility as set by the last
                    // recognised mode.
                    if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataSingle_3"))
                    {
                        this.mode.Text = Resources.GetString("DataModeDisplay_SingleWavelength");
                        this.excitationWavelengthLabel.Visible = true;
                        this.emissionWavelengthLabel.Visible = true;
                        this.excitationWavelength.Visible = true;
                        this.emissionWavelength.Visible = true;
                        this.excitationWavelengthUnits.Visible = true;
                        this.emissionWavelengthUnits.Visible = true;
                        this.emissionUnitsLabel.Visible = true;
                        this.emissionUnits.Visible = true;
                    }
                    else
                    {
                        // Dual shows the same eight wavelength fields as single, with only the
                        // mode text differing.
                        if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataDual_4"))
                        {
                            this.mode.Text = Resources.GetString("DataModeDisplay_DualWavelength");
                            this.excitationWavelengthLabel.Visible = true;
                            this.emissionWavelengthLabel.Visible = true;
                            this.excitationWavelength.Visible = true;
                            this.emissionWavelength.Visible = true;
                            this.excitationWavelengthUnits.Visible = true;
                            this.emissionWavelengthUnits.Visible = true;
                            this.emissionUnitsLabel.Visible = true;
                            this.emissionUnits.Visible = true;
                        }
                        else
                        {
                            if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataTriple_5"))
                            {
                                this.mode.Text = Resources.GetString("DataModeDisplay_TripleWavelength");
                                this.excitationWavelengthLabel.Visible = true;
                                this.emissionWavelengthLabel.Visible = true;
                                this.excitationWavelength.Visible = true;
                                this.emissionWavelength.Visible = true;
                                this.excitationWavelengthUnits.Visible = true;
                                this.emissionWavelengthUnits.Visible = true;
                                this.emissionUnitsLabel.Visible = true;
                                this.emissionUnits.Visible = true;
                            }
                            else
                            {
                                if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataQuad_6"))
                                {
                                    this.mode.Text = Resources.GetString("DataModeDisplay_QuadrupleWavelength");
                                    this.excitationWavelengthLabel.Visible = true;
                                    this.emissionWavelengthLabel.Visible = true;
                                    this.excitationWavelength.Visible = true;
                                    this.emissionWavelength.Visible = true;
                                    this.excitationWavelengthUnits.Visible = true;
                                    this.emissionWavelengthUnits.Visible = true;
                                    this.emissionUnitsLabel.Visible = true;
                                    this.emissionUnits.Visible = true;
                                }
                                else
                                {
                                    // The "DataQuad_7" enumeration entry maps to the 3D scan text
                                    // and hides all wavelength and emission fields.
                                    if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataQuad_7"))
                                    {
                                        this.mode.Text = Resources.GetString("DataModeDisplay_3DScan");
                                        this.excitationWavelengthLabel.Visible = false;
                                        this.emissionWavelengthLabel.Visible = false;
                                        this.excitationWavelength.Visible = false;
                                        this.emissionWavelength.Visible = false;
                                        this.excitationWavelengthUnits.Visible = false;
                                        this.emissionWavelengthUnits.Visible = false;
                                        this.emissionUnitsLabel.Visible = false;
                                        this.emissionUnits.Visible = false;
                                    }
                                    else
                                    {
                                        if (mode == Resources.GetICSEnumeration("tOperatingMode", "DataScanning_8"))
                                        {
                                            this.mode.Text = Resources.GetString("DataModeDisplay_3DPlot");
                                            this.excitationWavelengthLabel.Visible = false;
                                            this.emissionWavelengthLabel.Visible = false;
                                            this.excitationWavelength.Visible = false;
                                            this.emissionWavelength.Visible = false;
                                            this.excitationWavelengthUnits.Visible = false;
                                            this.emissionWavelengthUnits.Visible = false;
                                            this.emissionUnitsLabel.Visible = false;
                                            this.emissionUnits.Visible = false;
                                        }
                                        else
                                        {
                                            // An unknown mode blanks only the text. Visibility
                                            // stays as the last recognized mode left it.
                                            this.mode.Text = string.Empty;
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // This must run after the state block, which decides icon visibility. Without
                    // the icon, the label shifts left to the icon's original X and widens by 15 px
                    // to use the freed space.
                    if (alarmHelpPictureBox.Visible)
                    {
                        // With the help icon shown, the label returns to its designer position and
                        // size so it does not overlap the icon.
                        stateText.Location = new Point(initialStateLabelRect.X, initialStateLabelRect.Y);
                        stateText.Size = new Size(initialStateLabelRect.Width, initialStateLabelRect.Height); 
                    }
                    else
                    {
                        // For example, with the icon at X 10 and the label at X 30 and width 100,
                        // the label moves to X 10 with width 115.
                        stateText.Location = new Point(initialAlarmHelpPictureBoxRect.X, initialStateLabelRect.Y);
                        stateText.Size = new Size(initialStateLabelRect.Width+15, initialStateLabelRect.Height);
                    }
                    // Passing true also repaints child controls, so the new label bounds and
                    // images are drawn together.
                    this.Invalidate(true);

                    // Pushes online and exclusive state into every console-aware child so they
                    // render as disabled when appropriate.
                    foreach (Control ctrl in Controls)
                    {
                        if (ctrl is IConsoleControl)
                        {
                            IConsoleControl ic = (IConsoleControl)ctrl;
                            if (iRemoteFLR == null)
                                ic.Offline = true;
                            else
                                ic.Offline = !iRemoteFLR.IsOnLine;
                            // The Offline flag comes from a live IsOnLine read, while Exclusive
                            // comes from the value cached at the top of this update.
                            ic.Exclusive = Exclusive;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only logged. Controls already updated keep their new values, and the rest keep
                // their old ones.
                TraceLog.WriteException(e);
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLRControlPanel));
            this.consoleLabel1 = new Talrelor.ACQUITY.ConsoleLabel();
            this.statusLed = new System.Windows.Forms.PictureBox();
            this.stateText = new Talrelor.ACQUITY.ConsoleLabel();
            this.lampButton = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.emissionUnits = new Talrelor.ACQUITY.ConsoleLabel();
            this.excitationWavelengthLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.emissionWavelengthLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.excitationWavelength = new Talrelor.ACQUITY.ConsoleLabel();
            this.emissionWavelength = new Talrelor.ACQUITY.ConsoleLabel();
            this.emissionWavelengthUnits = new Talrelor.ACQUITY.ConsoleLabel();
            this.excitationWavelengthUnits = new Talrelor.ACQUITY.ConsoleLabel();
            this.gainLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.gain = new Talrelor.ACQUITY.ConsoleLabel();
            this.emissionUnitsLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.modeLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.mode = new Talrelor.ACQUITY.ConsoleLabel();
            this.alarmHelpPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusLed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stateText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionUnits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelengthLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelengthLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelengthUnits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelengthUnits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gainLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionUnitsLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.modeLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmHelpPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // consoleLabel1
            // 
            this.consoleLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.consoleLabel1.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.consoleLabel1.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.consoleLabel1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.consoleLabel1.DecimalPlaces = -1;
            this.consoleLabel1.Exclusive = false;
            resources.ApplyResources(this.consoleLabel1, "consoleLabel1");
            this.consoleLabel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.consoleLabel1.Name = "consoleLabel1";
            this.consoleLabel1.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.consoleLabel1.Offline = false;
            this.consoleLabel1.WordWrap = false;
            this.consoleLabel1.MouseUp += new MouseEventHandler(consoleLabel1_MouseUp);
            // 
            // statusLed
            // 
            resources.ApplyResources(this.statusLed, "statusLed");
            this.statusLed.Name = "statusLed";
            this.statusLed.TabStop = false;
            this.statusLed.MouseUp += new MouseEventHandler(consoleLabel1_MouseUp);
            // 
            // stateText
            // 
            this.stateText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.stateText.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.stateText.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Regular;
            this.stateText.DecimalPlaces = -1;
            this.stateText.Exclusive = false;
            resources.ApplyResources(this.stateText, "stateText");
            this.stateText.ForeColor = System.Drawing.Color.Navy;
            this.stateText.Name = "stateText";
            this.stateText.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.stateText.Offline = false;
            this.stateText.WordWrap = false;
            this.stateText.MouseUp += new MouseEventHandler(consoleLabel1_MouseUp);
            // 
            // lampButton
            // 
            this.lampButton.Image = ((System.Drawing.Image)(resources.GetObject("lampButton.Image")));
            resources.ApplyResources(this.lampButton, "lampButton");
            this.lampButton.Name = "lampButton";
            this.toolTip1.SetToolTip(this.lampButton, resources.GetString("lampButton.ToolTip"));
            this.lampButton.Click += new System.EventHandler(this.lampButton_Click);
            this.lampButton.MouseUp += new MouseEventHandler(consoleLabel1_MouseUp);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.Navy;
            this.label2.Name = "label2";
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // emissionUnits
            // 
            this.emissionUnits.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.emissionUnits.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.emissionUnits.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.RegularBold;
            this.emissionUnits.DecimalPlaces = 1;
            this.emissionUnits.Exclusive = false;
            resources.ApplyResources(this.emissionUnits, "emissionUnits");
            this.emissionUnits.ForeColor = System.Drawing.Color.Navy;
            this.emissionUnits.Name = "emissionUnits";
            this.emissionUnits.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.emissionUnits.Offline = false;
            this.emissionUnits.WordWrap = false;
            // 
            // excitationWavelengthLabel
            // 
            this.excitationWavelengthLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.excitationWavelengthLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.excitationWavelengthLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.excitationWavelengthLabel.DecimalPlaces = -1;
            this.excitationWavelengthLabel.Exclusive = false;
            resources.ApplyResources(this.excitationWavelengthLabel, "excitationWavelengthLabel");
            this.excitationWavelengthLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.excitationWavelengthLabel.Name = "excitationWavelengthLabel";
            this.excitationWavelengthLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.excitationWavelengthLabel.Offline = false;
            this.excitationWavelengthLabel.WordWrap = true;
            // 
            // emissionWavelengthLabel
            // 
            this.emissionWavelengthLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.emissionWavelengthLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.emissionWavelengthLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.emissionWavelengthLabel.DecimalPlaces = -1;
            this.emissionWavelengthLabel.Exclusive = false;
            resources.ApplyResources(this.emissionWavelengthLabel, "emissionWavelengthLabel");
            this.emissionWavelengthLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.emissionWavelengthLabel.Name = "emissionWavelengthLabel";
            this.emissionWavelengthLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.emissionWavelengthLabel.Offline = false;
            this.emissionWavelengthLabel.WordWrap = true;
            // 
            // excitationWavelength
            // 
            this.excitationWavelength.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.excitationWavelength.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.excitationWavelength.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.RegularBold;
            this.excitationWavelength.DecimalPlaces = 0;
            this.excitationWavelength.Exclusive = false;
            resources.ApplyResources(this.excitationWavelength, "excitationWavelength");
            this.excitationWavelength.ForeColor = System.Drawing.Color.Navy;
            this.excitationWavelength.Name = "excitationWavelength";
            this.excitationWavelength.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.excitationWavelength.Offline = false;
            this.excitationWavelength.WordWrap = false;
            // 
            // emissionWavelength
            // 
            this.emissionWavelength.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.emissionWavelength.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.emissionWavelength.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.RegularBold;
            this.emissionWavelength.DecimalPlaces = 0;
            this.emissionWavelength.Exclusive = false;
            resources.ApplyResources(this.emissionWavelength, "emissionWavelength");
            this.emissionWavelength.ForeColor = System.Drawing.Color.Navy;
            this.emissionWavelength.Name = "emissionWavelength";
            this.emissionWavelength.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.emissionWavelength.Offline = false;
            this.emissionWavelength.WordWrap = false;
            // 
            // emissionWavelengthUnits
            // 
            this.emissionWavelengthUnits.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.emissionWavelengthUnits.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.emissionWavelengthUnits.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.emissionWavelengthUnits.DecimalPlaces = -1;
            this.emissionWavelengthUnits.Exclusive = false;
            resources.ApplyResources(this.emissionWavelengthUnits, "emissionWavelengthUnits");
            this.emissionWavelengthUnits.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.emissionWavelengthUnits.Name = "emissionWavelengthUnits";
            this.emissionWavelengthUnits.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.emissionWavelengthUnits.Offline = false;
            this.emissionWavelengthUnits.WordWrap = true;
            // 
            // excitationWavelengthUnits
            // 
            this.excitationWavelengthUnits.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.excitationWavelengthUnits.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.excitationWavelengthUnits.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.excitationWavelengthUnits.DecimalPlaces = -1;
            this.excitationWavelengthUnits.Exclusive = false;
            resources.ApplyResources(this.excitationWavelengthUnits, "excitationWavelengthUnits");
            this.excitationWavelengthUnits.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.excitationWavelengthUnits.Name = "excitationWavelengthUnits";
            this.excitationWavelengthUnits.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.excitationWavelengthUnits.Offline = false;
            this.excitationWavelengthUnits.WordWrap = true;
            // 
            // gainLabel
            // 
            this.gainLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.gainLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.gainLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.gainLabel.DecimalPlaces = -1;
            this.gainLabel.Exclusive = false;
            resources.ApplyResources(this.gainLabel, "gainLabel");
            this.gainLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.gainLabel.Name = "gainLabel";
            this.gainLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.gainLabel.Offline = false;
            this.gainLabel.WordWrap = true;
            // 
            // gain
            // 
            this.gain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.gain.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.gain.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.RegularBold;
            this.gain.DecimalPlaces = 0;
            this.gain.Exclusive = false;
            resources.ApplyResources(this.gain, "gain");
            this.gain.ForeColor = System.Drawing.Color.Navy;
            this.gain.Name = "gain";
            this.gain.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.gain.Offline = false;
            this.gain.WordWrap = false;
            // 
            // emissionUnitsLabel
            // 
            this.emissionUnitsLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.emissionUnitsLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.emissionUnitsLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.emissionUnitsLabel.DecimalPlaces = -1;
            this.emissionUnitsLabel.Exclusive = false;
            resources.ApplyResources(this.emissionUnitsLabel, "emissionUnitsLabel");
            this.emissionUnitsLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.emissionUnitsLabel.Name = "emissionUnitsLabel";
            this.emissionUnitsLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.emissionUnitsLabel.Offline = false;
            this.emissionUnitsLabel.WordWrap = true;
            // 
            // modeLabel
            // 
            this.modeLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.modeLabel.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.modeLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.modeLabel.DecimalPlaces = -1;
            this.modeLabel.Exclusive = false;
            resources.ApplyResources(this.modeLabel, "modeLabel");
            this.modeLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(95)))), ((int)(((byte)(110)))));
            this.modeLabel.Name = "modeLabel";
            this.modeLabel.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.modeLabel.Offline = false;
            this.modeLabel.WordWrap = true;
            // 
            // mode
            // 
            this.mode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.mode.ConsoleBackStyle = Talrelor.ACQUITY.BackgroundStyleType.BackDisable;
            this.mode.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.RegularBold;
            this.mode.DecimalPlaces = 0;
            this.mode.Exclusive = false;
            resources.ApplyResources(this.mode, "mode");
            this.mode.ForeColor = System.Drawing.Color.Navy;
            this.mode.Name = "mode";
            this.mode.NumericFormat = Talrelor.ACQUITY.ConsoleLabel.NumericFormatEnum.None;
            this.mode.Offline = false;
            this.mode.WordWrap = false;
            // 
            // alarmHelpPictureBox
            // 
            this.alarmHelpPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.alarmHelpPictureBox, "alarmHelpPictureBox");
            this.alarmHelpPictureBox.Name = "alarmHelpPictureBox";
            this.alarmHelpPictureBox.TabStop = false;
            this.alarmHelpPictureBox.Click += new System.EventHandler(this.alarmHelpPictureBox_Click);
            // 
            // FLRControlPanel
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(226)))), ((int)(((byte)(234)))), ((int)(((byte)(243)))));
            this.Controls.Add(this.alarmHelpPictureBox);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.modeLabel);
            this.Controls.Add(this.mode);
            this.Controls.Add(this.gainLabel);
            this.Controls.Add(this.emissionUnitsLabel);
            this.Controls.Add(this.excitationWavelengthUnits);
            this.Controls.Add(this.emissionWavelengthUnits);
            this.Controls.Add(this.gain);
            this.Controls.Add(this.emissionWavelength);
            this.Controls.Add(this.excitationWavelength);
            this.Controls.Add(this.emissionWavelengthLabel);
            this.Controls.Add(this.excitationWavelengthLabel);
            this.Controls.Add(this.emissionUnits);
            this.Controls.Add(this.statusLed);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lampButton);
            this.Controls.Add(this.consoleLabel1);
            this.Controls.Add(this.stateText);
            this.Name = "FLRControlPanel";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.FLRControlPanel_Load);
            this.MouseUp += new MouseEventHandler(consoleLabel1_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.consoleLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusLed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stateText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionUnits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelengthLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelengthLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionWavelengthUnits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excitationWavelengthUnits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gainLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emissionUnitsLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.modeLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alarmHelpPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Reuses the arguments stored on the console button by the last ConnectToServer call.
        /// </summary>
        private bool ReconnectToServer()
        {
            // Passes whatever ConnectToServer stored last, including the arguments of an attempt
            // that failed.
            return ConnectToServer(this.cpConsoleButton1.ConsoleArgs);
        }

        /// <summary>
        /// Replaces Globals.Remote, which is shared state that SetConfig and others read. The
        /// system type defaults to HPLC and becomes Nano only when pump 0 answers the IsNanoPump
        /// command true.
        /// </summary>
        public bool ConnectToServer(string consoleArgs)
        {

            // Stays false unless the interface lookup returns a non-null result.
            bool success = false;

            // Stored before connecting so that a later reconnect can reuse these arguments even if
            // this attempt fails.
            this.cpConsoleButton1.ConsoleArgs = consoleArgs;
            // A new Connection is created on every call. The remote it returns becomes the
            // process-wide Globals.Remote.
            Connection conn = new Connection();
            try
            {

                IRemote mRemote = conn.CreateRemoteSystem(consoleArgs);
                // Assigned before the remaining steps, so if a later step throws, Globals.Remote
                // still holds this new remote.
                Globals.Remote = mRemote;
                string systemConfiguration = mRemote.RemoteSystem.SystemConfigXml;

                // Reset on every connect, so a Nano type from a previous connection does not carry
                // over.
                Globals.systemStyle.Type = SystemTypes.HPLCSystem;
                // If pump 0 is null, or the command returns false, the type stays HPLC.
                IInstrumentBase iP = mRemote.RemoteSystem.Pump(0);

                if (iP != null)
                    if (iP.DoCommand("<IsNanoPump/>"))
                        Globals.systemStyle.Type = SystemTypes.NanoSystem;

                // While MassLynx is running, the instrument list replaces the system configuration
                // XML when setting the system type.
                if (Globals.MassLynxIsRunning())
                {
                    // The instrument list replaces the configuration XML read above; that XML is
                    // then not used.
                    systemConfiguration = mRemote.RemoteSystem.InstrumentList;
                }
                // SetType receives either the system configuration XML or, while MassLynx runs,
                // the instrument list.
                Globals.systemStyle.SetType(systemConfiguration);

                // Here the interface is looked up by instrument type from Identity, not by
                // configID as in SetConfig.
                iRemoteFLR = (IRemoteFLR)mRemote.GetControlPanelRemoteInterface(Identity.Info().InstrumentType);
                // The cast throws for a non-IRemoteFLR interface, and the catch below then reports
                // failure.
                success =  (iRemoteFLR != null);

                TraceLog.Write(TraceLevel.Info, "ConnectToServer : " + success.ToString(), "Fluorescence Detector Control Panel");
            }
            catch (Exception exc)
            {
                TraceLog.WriteException(exc);
                // Even on failure, execution continues to enable updates. If iRemoteFLR is still
                // null, each fetch yields null and nothing is displayed. An iRemoteFLR left from
                // an earlier connection keeps being read.
                success = false;
            }

            // Enable server status updates.
            realtimeThread.EnableUpdates = true;


            return success;
        }


        /// <summary>
        /// lampButton_Click calls iRemoteFLR.SetLamp directly and does not go through this method.
        /// </summary>
        public bool SetLamp()
        {
            bool success = true;
            try
            {
                if (iRemoteFLR != null)
                {
                }
            }
            catch (Exception exc)
            {
                TraceLog.WriteException(exc);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Returns false only when the call throws. It returns true without doing anything when not
        /// connected.
        /// </summary>
        public bool ResetInstrument()
        {
            // Starts true, so not being connected also reports success.
            bool success = true;
            try
            {
                if (iRemoteFLR != null)
                    iRemoteFLR.ResetInstrument();
            }
            catch (Exception exc)
            {
                TraceLog.WriteException(exc);
                success = false;
            }

            return success;
        }

        /******************************
         * 
         * context menu event handlers
         * 
         ******************************/
        private void resetMenu_Click(object sender, System.EventArgs e)
        {
            // The boolean result is dropped, so a failed reset shows nothing to the user and is
            // only logged.
            this.ResetInstrument();
        }

        private void autoZeroMenu_Click(object sender, System.EventArgs e)
        {
            // Runs without a confirmation prompt. Any exception thrown by AutoZero is not caught
            // here.
            if (iRemoteFLR != null)
                iRemoteFLR.AutoZero();
        }

        private void consoleLabel1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button opens the menu. The same handler serves the panel,
            // consoleLabel1, statusLed, stateText and lampButton.
            if (e.Button == MouseButtons.Right)
            {
                this.popup.TrackPopup(this.PointToScreen(new Point(e.X, e.Y)));
            }
        }

        /// <summary>
        /// Enables the item only while connected and the remote reports IsAvailable.
        /// </summary>
        private void MenuItemOnlineOffline(object sender, System.EventArgs e)
        {
            if (iRemoteFLR != null)
                ((MenuCommand)sender).Enabled = iRemoteFLR.IsAvailable;
            else
                ((MenuCommand)sender).Enabled = false;
        }

        /// <summary>
        /// Disables the item when not connected or when the instrument is held exclusively.
        /// </summary>
        private void MenuItemNotExclusive(object sender, System.EventArgs e)
        {
            // IsExclusive is read live each time the menu updates, not taken from the cached
            // Exclusive field.
            if (iRemoteFLR != null)
                ((MenuCommand)sender).Enabled = !iRemoteFLR.IsExclusive;
            else
                ((MenuCommand)sender).Enabled = false;
        }

        private void helpMenu_Click(object sender, System.EventArgs e)
        {
            // Points the help context at the set-lamp topic for this instrument, then opens it.
            F1HelpFilter.SetDriverHelp(Identity.Info(), this, "HelpID_SetLamp");
            F1HelpFilter.ShowContextHelp();
        }

        /// <summary>
        /// The lamp state is read live at click time rather than taken from the last display.
        /// Anything other than on is treated as off, so Yes sends a switch-on.
        /// </summary>
        private void lampButton_Click(object sender, System.EventArgs e)
        {
            if (iRemoteFLR == null)
                return;

            // The on state is compared with the same localized enumeration text the display
            // handler uses.
            string on = Resources.GetICSEnumeration("tLampState", "LampOn_3");
            bool isOn = (iRemoteFLR.LampState == on);

            // The caption names the action the click will take: off when the lamp reads on,
            // otherwise on. No is a no-op.
            if (AcquityMessageBox.Show(String.Format(Resources.GetString("LampControl_SetLampCaption"), isOn ? Resources.GetString("LampControl_SetLampOff") : Resources.GetString("LampControl_SetLampOn")), Resources.GetString("LampControl_SetLampPrompt"),
                System.Windows.Forms.MessageBoxButtons.YesNo,
                AcquityMessageBox.MessageType.Warning,
                Identity.Info(), "HelpID_SetLamp") == System.Windows.Forms.DialogResult.Yes)
                iRemoteFLR.SetLamp(!isOn);
        }

        private void FLRControlPanel_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// After the alarm topic is shown, the F1 context is reset to the general alarms topic for
        /// later F1 presses.
        /// </summary>
        private void alarmHelpPictureBox_Click(object sender, System.EventArgs e)
        {
            // No alarm text was present at the last error update, so there is no topic to show.
            if (this.alarmId == -1)
                return;
            // Opens the help topic for the alarm number taken from TypeValue at the last error
            // update.
            F1HelpFilter.SetDriverAlarmHelp(Identity.Info(), this.alarmId);
            F1HelpFilter.ShowContextHelp();
            // Resets the F1 context so a later F1 press opens the general alarms topic rather than
            // this alarm.
            F1HelpFilter.SetDriverHelp(Identity.Info(), this, "HelpID_Alarms");
        }

        /// <summary>
        /// True when the process name starts with the client process name, compared
        /// case-insensitively.
        /// </summary>
        public static bool IsStandaloneConsole
        {
            get
            {
                // For example, a process whose name begins with the client process name in any
                // letter case counts as the standalone console.
                return Process.GetCurrentProcess().ProcessName.StartsWith(CompanyBrand.ClientProcessName, StringComparison.InvariantCultureIgnoreCase);
            }
        }

		/// <summary>
		/// Created in the constructor before the menu, and holds ConsoleArgs between
		/// ConnectToServer and ReconnectToServer.
		/// </summary>
		private CPConsoleButton cpConsoleButton1 = null;
        private System.Windows.Forms.PictureBox alarmHelpPictureBox;
        /// <summary>
        /// -1 means no alarm is selected, and the help icon click does nothing.
        /// </summary>
        private int alarmId = -1;
        /// <summary>
        /// Filled from resources in the constructor, and empty until then.
        /// </summary>
        private string channelALabel = string.Empty;
        /// <summary>
        /// Only its X is used, as the label's left edge when the help icon is hidden.
        /// </summary>
        private Rectangle initialAlarmHelpPictureBoxRect;
        /// <summary>
        /// The stateText bounds as laid out by the designer, used to restore or widen the label on
        /// every update.
        /// </summary>
        private Rectangle initialStateLabelRect;
        private ConsoleLabel emissionUnits;
        private ConsoleLabel excitationWavelengthLabel;
        private ConsoleLabel emissionWavelengthLabel;
        private ConsoleLabel excitationWavelength;
        private ConsoleLabel emissionWavelength;
        private ConsoleLabel emissionWavelengthUnits;
        private ConsoleLabel excitationWavelengthUnits;
        private ConsoleLabel gainLabel;
        /// <summary>
        /// Shows the gain with two decimals below 1 and as a whole number otherwise.
        /// </summary>
        private ConsoleLabel gain;
        private ConsoleLabel emissionUnitsLabel;
        private ConsoleLabel modeLabel;
        /// <summary>
        /// Reached as this.mode in the display handler, because a local string of the same name
        /// hides it there.
        /// </summary>
        private ConsoleLabel mode;
        /// <summary>
        /// Built in the constructor, and stays null if construction fails before that step, which
        /// the right-click handler then cannot show.
        /// </summary>
        private PopupMenu popup;
    }
}
