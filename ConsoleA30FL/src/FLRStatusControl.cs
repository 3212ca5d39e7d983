/*
 * Shows a detector's live status as thirteen caption/value rows under a name line. A
 * RealtimeThread drives two handlers. One fetches the status XML from the remote, logging any
 * failure and handing back null. The other parses the XML it receives and fills each row through
 * FLRGlobals' static getters on the root element. The role and availability rows are instead
 * looked up by configID, which the constructor takes from the remote's name. The rowCaptions order
 * is what ties the layout to the display: the display handler writes to fixed indexes (channels A
 * to D at 4 to 7), so inserting a caption shifts every one of them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Live status of the detector, read from its status XML through the FLRGlobals getters.
    /// </summary>
    public class FLRStatusControl : UserControl
    {
        private const int rowHeight = 18;

        // One caption and one value label a row, in this order.
        private static readonly string[] rowCaptions = new string[] {
            "Status_State", "Status_Lamp", "Status_Gain", "Status_Mode", "A", "B", "C", "D",
            "Status_Filter", "Status_Switches", "Status_Inputs", "Status_Role", "Status_Available" };

        private IRemoteFLR iRemoteFLR = null;
        private FLRGlobals flrGlobals = null;
        private string configID;
        private RealtimeThread realtimeThread;
        private ConsoleLabel nameLabel;
        private ConsoleLabel[] values;

        public FLRStatusControl(IRemoteFLR iRemote, bool useLongName)
        {
            InitializeComponent();

            iRemoteFLR = iRemote;
            // A failure reading the remote's name is logged and leaves configID and flrGlobals
            // null, but the control is still built and its thread still started.
            try
            {
                nameLabel.Text = useLongName ? iRemoteFLR.Name : Resources.GetString("ProductName");
                // The globals keep the availability and role of this configuration up to date.
                configID = iRemoteFLR.Name;
                flrGlobals = new FLRGlobals(iRemoteFLR);
            }
            catch (Exception e)
            {
                TraceLog.WriteException(e);
            }

            realtimeThread = new RealtimeThread(this);
            realtimeThread.RealTimeThreadEvent += new RealtimeThread.RealTimeThreadHandler(realtimeThread_RealTimeThreadEvent);
            realtimeThread.DisplayStatusDataEvent += new RealtimeThread.DisplayStatusDataHandler(realtimeThread_DisplayStatusDataEvent);
            realtimeThread.EnableUpdates = true;
        }

        private void realtimeThread_RealTimeThreadEvent(out object statusObject)
        {
            statusObject = null;
            try
            {
                if (iRemoteFLR != null)
                    statusObject = iRemoteFLR.StatusXml;
            }
            catch (Exception e)
            {
                TraceLog.WriteException(e);
            }
        }

        /// <summary>
        /// A status that cannot be read leaves the previous values shown.
        /// </summary>
        private void realtimeThread_DisplayStatusDataEvent(object oStatusXml)
        {
            try
            {
                string statusXml = oStatusXml as string;
                if (string.IsNullOrEmpty(statusXml))
                    return;
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the
                // status text might name.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(statusXml);
                XmlNode root = xmlDocument.DocumentElement;

                // An error shows its alarm text, a run the function it runs.
                string state = FLRGlobals.StatusState(root);
                // Only an error state with a non-empty alarm text, or a running state, gets a
                // suffix. An error with alarm text "X" shows "<error text>: X"; every other state
                // shows its text alone.
                if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateError_5") && FLRGlobals.Alarm(root) != "")
                    state += ": " + FLRGlobals.Alarm(root);
                else if (state == Resources.GetICSEnumeration("tSystemState", "SystemStateRunning_4"))
                    state += ": " + FLRGlobals.Function(root);
                values[0].Text = state;
                values[1].Text = string.Format(Resources.GetString("Status_LampValue"), FLRGlobals.LampState(root), FLRGlobals.LampHours(root));
                values[2].Text = FLRGlobals.Gain(root);
                values[3].Text = FLRGlobals.DataMode(root);

                // Channels A to D fill value rows 4 to 7. Each row is formatted with excitation
                // wavelength, emission wavelength, emission and the shared signal units as
                // arguments 0 to 3.
                Channel[] channels = new Channel[] { FLRGlobals.ChannelA(root), FLRGlobals.ChannelB(root), FLRGlobals.ChannelC(root), FLRGlobals.ChannelD(root) };
                string units = FLRGlobals.SignalUnits(root);
                for (int i = 0; i < channels.Length; i++)
                    values[4 + i].Text = string.Format(Resources.GetString("Status_ChannelValue"),
                        channels[i].excitationWavelength, channels[i].emissionWavelength, channels[i].emission, units);

                values[8].Text = FLRGlobals.FilterPositionText(root);
                values[9].Text = string.Format(Resources.GetString("Status_SwitchesValue"), OnOff(FLRGlobals.Switch1On(root)), OnOff(FLRGlobals.Switch2On(root)));
                values[10].Text = string.Format(Resources.GetString("Status_InputsValue"), OnOff(FLRGlobals.RemoteInputOn(root)),
                    OnOff(FLRGlobals.LampInputOn(root)), OnOff(FLRGlobals.ChartMarkInputOn(root)), OnOff(FLRGlobals.AutoZeroInputOn(root)));
                // Role and availability come from configID, not from the XML, but they are still
                // recomputed on every status update.
                values[11].Text = FLRGlobals.RoleName(configID);
                values[12].Text = Resources.GetICSEnumeration("gBoolean", FLRGlobals.IsAvailable(configID) ? "BooleanYes_1A" : "BooleanNo_0A");
            }
            catch (Exception e)
            {
                // An exception mid-way leaves the rows already written updated and the later ones
                // unchanged.
                TraceLog.WriteException(e);
            }
        }

        private static string OnOff(bool on)
        {
            return Resources.GetICSEnumeration("tSwitchState", on ? "SwitchState_1" : "SwitchState_0");
        }

        /// <summary>
        /// Rows are rowHeight (18) px apart from y 30. A one-character caption is a channel letter
        /// passed through the Status_Channel format; any other caption is a resource key. The last
        /// row ends at 30 + 13*18 = 264, and the control is 36 + 13*18 = 270 px high.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameLabel = new Talrelor.ACQUITY.ConsoleLabel();
            this.values = new ConsoleLabel[rowCaptions.Length];
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.ConsoleFontStyle = Talrelor.ACQUITY.FontStyleType.Bold;
            this.nameLabel.Location = new System.Drawing.Point(8, 6);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(472, 20);
            this.Controls.Add(this.nameLabel);
            // 
            // one caption and one value a row
            // 
            for (int i = 0; i < rowCaptions.Length; i++)
            {
                ConsoleLabel caption = new ConsoleLabel();
                caption.ConsoleFontStyle = FontStyleType.LabelNormal;
                caption.ForeColor = Color.SlateGray;
                caption.Location = new Point(8, 30 + i * rowHeight);
                caption.Size = new Size(90, rowHeight);
                caption.Text = rowCaptions[i].Length == 1 ? string.Format(Resources.GetString("Status_Channel"), rowCaptions[i]) : Resources.GetString(rowCaptions[i]);
                this.Controls.Add(caption);

                values[i] = new ConsoleLabel();
                values[i].ConsoleFontStyle = FontStyleType.RegularBold;
                values[i].ForeColor = Color.Navy;
                values[i].Location = new Point(100, 30 + i * rowHeight);
                values[i].Size = new Size(380, rowHeight);
                this.Controls.Add(values[i]);
            }
            // 
            // FLRStatusControl
            // 
            this.Name = "FLRStatusControl";
            this.Size = new System.Drawing.Size(488, 36 + rowCaptions.Length * rowHeight);
            this.ResumeLayout(false);
        }
    }
}
