/*
 * Shows the lamp hours counter and its alarm threshold, and lets the user change the threshold
 * through a dialog. The constructor sets the caption and units text, hooks the click handler and
 * builds the help file and keyword strings. RemoteFLR must be assigned before UpdateControl or a
 * click, since both go through that field. UpdateControl parses the remote hour strings into the
 * counter. A click opens a dialog bounded to 0–50000 and sends the new threshold only when the
 * user confirms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Talrelor.ACQUITY.Remote;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// Displays the lamp life counter on the hardware Maintenance tab,
    /// and allows the user to change the lamp life alarm setting.
    /// </summary>
	public class FLRLampCounterControl : PMIUserControl
	{
        // Key references to the immediate parents of this control.
	    IRemoteFLR iRemoteFLR = null;

        /// <summary>
        /// Built once in the constructor from the Identity info.
        /// </summary>
        string parentHelpFile = null;
        string helpFile = null;
        string helpKeyword = null;

		public FLRLampCounterControl()
		{
			InitializeComponent();

			caption.Text = Resources.GetString("LampCounter_Caption");
			counter.Units = Resources.GetString("LampCounter_Units");
			counter.Click += new EventHandler(lampCounter_Click);

            // Store help links.
            IdentityInfo info = Identity.Info();
            parentHelpFile = info.HelpFile + ".chm";
            // The sub help file gets a ".chm::" suffix and is handed to the maintenance dialog
            // with the keyword on each click.
            helpFile = info.HelpSubFile + ".chm::";
            helpKeyword = info.HelpKeyword("console_lamp_maintenance_counter");
		}

        public override void UpdateControl()
        {
            // Hours and threshold arrive as text and are parsed with the invariant culture, so "."
            // is the decimal separator on any locale.
            counter.Value = Convert.ToDouble(iRemoteFLR.LampHours, NumberFormatInfo.InvariantInfo);
            counter.Threshold = Convert.ToDouble(iRemoteFLR.LampHoursThreshold, NumberFormatInfo.InvariantInfo);
        }

		/// <summary>
		/// Handles a click on the counter.
		/// </summary>
		private void lampCounter_Click(object sender, EventArgs e)
		{
			try
			{
				//---------------------------------------------------------------------------
				// Create a PMI Set Maintenance Level dialog.
				//---------------------------------------------------------------------------
				SetMaintenanceLevelForm setMaintenanceLevelForm = new SetMaintenanceLevelForm(
				    Resources.GetString("LampCounter_Prompt"), counter, helpFile, helpKeyword);
				setMaintenanceLevelForm.Title = Resources.GetString("LampCounter_Caption");
				setMaintenanceLevelForm.Minimum = 0;
                // The dialog limits the new threshold to 0 through 50000 hours, and the setting is
                // cast to int before it is sent.
                setMaintenanceLevelForm.Maximum = 50000;

				//---------------------------------------------------------------------------
				// Update the instrument only on OK.
				//---------------------------------------------------------------------------
                if (setMaintenanceLevelForm.ShowDialog() == DialogResult.OK)
                    iRemoteFLR.SetLampHoursThreshold((int) setMaintenanceLevelForm.Setting);
                // Disposed after both OK and cancel. If an earlier step throws, control jumps
                // straight to the catch below.
                setMaintenanceLevelForm.Dispose();
			}
			catch (Exception exception)
			{
				// Any failure from the dialog or the remote call is logged and swallowed, so it
				// never leaves the click handler.
				TraceLog.WriteException(exception);
			}
		}

        /// <summary>
        /// Write-only, and the only way the control gets its remote interface.
        /// </summary>
        public IRemoteFLR RemoteFLR
		{
			set { iRemoteFLR = value; }
		}

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FLRLampCounterControl));
            ((ISupportInitialize)(caption)).BeginInit();
            ((ISupportInitialize)(counter)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // caption
            // 
            resources.ApplyResources(caption, "caption");
            caption.ForeColor = Color.SlateGray;
            // 
            // counter
            // 
            resources.ApplyResources(counter, "counter");
            counter.ForeColor = Color.Navy;
            // 
            // FLRLampCounterControl
            // 
            resources.ApplyResources(this, "$this");
            ForeColor = SystemColors.ControlText;
            Name = "FLRLampCounterControl";
            ((ISupportInitialize)(caption)).EndInit();
            ((ISupportInitialize)(counter)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }
    }
}
