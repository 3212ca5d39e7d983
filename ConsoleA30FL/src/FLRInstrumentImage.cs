/*
 * A Windows Forms control that shows a detector picture with two small LED images laid over it.
 * The constructor first builds the designer controls. It then gives the base class the main
 * picture box, a normal and a highlighted bitmap read from embedded resources, the LED boxes and
 * their positions, and finally calls InitializeBase.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Talrelor.ACQUITY
{
	/// <summary>
	/// Instrument image for the fluorescence detector.
	/// </summary>
    public class FLRInstrumentImage : InstrumentImage
    {
        private System.Windows.Forms.PictureBox FLRPictureBox;
        private System.Windows.Forms.PictureBox ledPictureBox2;
        private System.Windows.Forms.PictureBox ledPictureBox1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FLRInstrumentImage(string moduleName)
            : base(moduleName)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // This must follow InitializeComponent, since FLRPictureBox is null until that method
            // creates it.
            pictureBox = FLRPictureBox;
            ToolTipText = Resources.GetString("ProductName");

            // get the image strings and get the assembly dynamically so this can work for all ACQUITY products.
            string imageString = Identity.Info().GetIdentityString("InstrumentImage");
            // An empty or null identity string falls back to the built-in resource name.
            if (string.IsNullOrEmpty(imageString))
                imageString = "Talrelor.ACQUITY.Images.AltusA30FL.gif";

            string imageStringHighlight = Identity.Info().GetIdentityString("InstrumentImageGlow");
            if (string.IsNullOrEmpty(imageStringHighlight))
                imageStringHighlight = "Talrelor.ACQUITY.Images.AltusA30FLGlow.gif";

            // Resources are looked up in the assembly of the runtime type. A name that is not
            // found gives a null stream, and the Bitmap constructor then throws.
            System.Reflection.Assembly assemblyRef = this.GetType().Assembly;
            System.IO.Stream stream = assemblyRef.GetManifestResourceStream(imageString);
            bitmap = new Bitmap(stream);

            stream = assemblyRef.GetManifestResourceStream(imageStringHighlight);
            bitmapHighLighted = new Bitmap(stream);

            leds = new PictureBox[] { this.ledPictureBox1, this.ledPictureBox2 };

            // The designer positions, (21,6) and (29,6), are stored in the same order as the leds
            // array.
            ledLocations = new Point[] { ledPictureBox1.Location, ledPictureBox2.Location };

            // The 2 matches the entry count of leds and ledLocations.
            InitializeBase(2);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLRInstrumentImage));
            this.FLRPictureBox = new System.Windows.Forms.PictureBox();
            this.ledPictureBox2 = new System.Windows.Forms.PictureBox();
            this.ledPictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.FLRPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ledPictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ledPictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // FLRPictureBox
            // 
            this.FLRPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FLRPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("FLRPictureBox.Image")));
            this.FLRPictureBox.Location = new System.Drawing.Point(0, 0);
            this.FLRPictureBox.Name = "FLRPictureBox";
            this.FLRPictureBox.Size = new System.Drawing.Size(144, 81);
            this.FLRPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FLRPictureBox.TabIndex = 0;
            this.FLRPictureBox.TabStop = false;
            // 
            // ledPictureBox2
            // 
            this.ledPictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("ledPictureBox2.Image")));
            this.ledPictureBox2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ledPictureBox2.Location = new System.Drawing.Point(29, 6);
            this.ledPictureBox2.Name = "ledPictureBox2";
            this.ledPictureBox2.Size = new System.Drawing.Size(6, 6);
            this.ledPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ledPictureBox2.TabIndex = 2;
            this.ledPictureBox2.TabStop = false;
            // 
            // ledPictureBox1
            // 
            this.ledPictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("ledPictureBox1.Image")));
            this.ledPictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ledPictureBox1.Location = new System.Drawing.Point(21, 6);
            this.ledPictureBox1.Name = "ledPictureBox1";
            this.ledPictureBox1.Size = new System.Drawing.Size(6, 6);
            this.ledPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ledPictureBox1.TabIndex = 3;
            this.ledPictureBox1.TabStop = false;
            // 
            // FLRInstrumentImage
            // 
            this.Controls.Add(this.ledPictureBox1);
            this.Controls.Add(this.ledPictureBox2);
            this.Controls.Add(this.FLRPictureBox);
            this.Name = "FLRInstrumentImage";
            this.Size = new System.Drawing.Size(144, 81);
            ((System.ComponentModel.ISupportInitialize)(this.FLRPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ledPictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ledPictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
