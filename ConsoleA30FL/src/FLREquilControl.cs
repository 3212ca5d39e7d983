using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
    /// <summary>
    /// The detector's page of the system startup: shows and edits the startup parameters.
    /// </summary>
    public class FLREquilControl : UserControl
    {
        private CheckBox lampOnCheckBox;

        public FLREquilControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the given parameters.
        /// </summary>
        public void Apply(FLRStartupSettings.Parameters parameters)
        {
            lampOnCheckBox.Checked = parameters.lampOn;
        }

        /// <summary>
        /// Writes the values shown into the given parameters.
        /// </summary>
        public void Retrieve(FLRStartupSettings.Parameters parameters)
        {
            parameters.lampOn = lampOnCheckBox.Checked;
        }

        private void InitializeComponent()
        {
            this.lampOnCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lampOnCheckBox
            // 
            this.lampOnCheckBox.Location = new System.Drawing.Point(8, 8);
            this.lampOnCheckBox.Name = "lampOnCheckBox";
            this.lampOnCheckBox.Size = new System.Drawing.Size(260, 24);
            this.lampOnCheckBox.TabIndex = 0;
            this.lampOnCheckBox.Text = Resources.GetString("Equil_LampOn");
            // 
            // FLREquilControl
            // 
            this.Controls.Add(this.lampOnCheckBox);
            this.Name = "FLREquilControl";
            this.Size = new System.Drawing.Size(276, 40);
            this.ResumeLayout(false);
        }
    }
}
