/*
 * Settings page for the splash-screen flag and the thumbnail quality, with a live preview of the
 * chosen quality. The constructor cuts a strip image into 128x128 frames, builds a 1–99 quality
 * track box and a centered preview box, and loads both values from MainClass.CommonSettings. If
 * the strip loaded, it hooks the quality handler so the preview follows the slider. ApplyChanges
 * writes both values back, SetDefaults resets them to true and 85, Validate always accepts, and
 * CancelChanges does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Pictures;
using WelmeRa.Controls;

namespace ImagingShop.Controls
{
    /// <summary>
    /// Summary description for AppearanceSettingsControl.
    /// </summary>
    public sealed class AppearanceSettingsControl : System.Windows.Forms.UserControl, IInfoProviderControl
    {
        #region Constants

        /// <summary>
        /// Default width
        /// </summary>
        private const int DEFAULT_WIDTH = 416;

        /// <summary>
        /// Default height
        /// </summary>
        private const int DEFAULT_HEIGHT = 438;

        /// <summary>
        /// Thumbnail stripe file
        /// </summary>
        private const string FILE_THUMBSTRIPE = "ThumbStripe.png";

        #endregion

        #region Interface implementation

        /// <summary>
        /// Get tab name
        /// </summary>
        public string TabName { get { return MainClass.Language.Translate("Appearance", this.Name); } }
        /// <summary>
        /// Get default width
        /// </summary>
        public int DefaultWidth { get { return DEFAULT_WIDTH; } }
        /// <summary>
        /// Get default height
        /// </summary>
        public int DefaultHeight { get { return DEFAULT_HEIGHT; } }
        /// <summary>
        /// Get stretch flag
        /// </summary>
        public bool StretchMe { get { return false; } }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pQuality;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Image list
        /// </summary>
        private ImageList thumbImageList;

        private TrackBoxText tbtQuality;
        private System.Windows.Forms.PictureBox preview;
        /// <summary>
        /// Last quality
        /// </summary>
        private int lastThumbQuality = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public AppearanceSettingsControl()
        {
            // contructor
            InitializeComponent();
            
            // create stripe image list
            try {
                // thumb image list
                thumbImageList = new ImageList();
                thumbImageList.ColorDepth = ColorDepth.Depth24Bit;
                // The frame size must be set before AddStrip, because the strip is cut into frames
                // of this size.
                thumbImageList.ImageSize = new Size(128, 128);
                // The strip must hold at least 20 frames, since the quality handler indexes frames
                // 0 to 19.
                thumbImageList.Images.AddStrip(Image.FromFile(Application.StartupPath + "\\Data\\" + FILE_THUMBSTRIPE));
            } catch {
                // Any failure to load or split the strip lands here. With a null list the
                // value-changed handler is never attached, so the preview stays empty instead of
                // failing.
                thumbImageList = null;
            }

            // create and layout thumb quality track-box
            tbtQuality = new TrackBoxText("Quality", 1, 99);
            tbtQuality.Dock = DockStyle.Fill;
            tbtQuality.Parent = pQuality;
            tbtQuality.Round = 0;

            // create image
            preview = new PictureBox();
            preview.Dock = System.Windows.Forms.DockStyle.Fill;
            // The panel is 132x132, so a centered 128x128 frame fits inside its border.
            preview.Parent = panel2;
            preview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

            // update controls
            checkBox1.Checked = MainClass.CommonSettings.ShowSplash;
            // This must run before the handler is called below, so the first preview matches the
            // stored quality.
            tbtQuality.Value = MainClass.CommonSettings.ThumbnailQuality;

            // translate
            MainClass.Language.Translate(this, this.Name);

            // if thumb-image list exists, simulate refresh
            if (thumbImageList != null) {
                tbtQuality.ValueChanged += new EventHandler(TrackBoxTextOnValueChanged);
                // This call runs the handler once by hand to show the starting frame. Because
                // lastThumbQuality starts at -1, the comparison always passes on this first call.
                TrackBoxTextOnValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Validate changes
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool Validate(ref string message) { return true; }

        /// <summary>
        /// Apply changes
        /// </summary>
        public void ApplyChanges()
        {
            MainClass.CommonSettings.ShowSplash = checkBox1.Checked;
            // Track box values lie between 1 and 99, so the cast to ushort cannot overflow.
            MainClass.CommonSettings.ThumbnailQuality = (ushort)tbtQuality.Value;
        }
        /// <summary>
        /// Maps quality to a frame in buckets of five. The stored bucket keeps the same image from
        /// being reassigned when the value moves within one bucket.
        /// </summary>
        private void TrackBoxTextOnValueChanged(object obj, EventArgs ea)
        {
            // The division truncates: 1–4 gives 0, 85 gives 17, and 99 gives 19.
            int value = (int)(tbtQuality.Value / 5);
            if (lastThumbQuality != value) {
                lastThumbQuality = value;
                // The index runs backwards from the bucket, so higher quality shows earlier
                // frames. For example, 85 gives frame 2, 99 gives frame 0, and 1 gives frame 19.
                preview.Image = thumbImageList.Images[(19-value)];
            }
        }

        /// <summary>
        /// Cancel changes
        /// </summary>
        public void CancelChanges() {}

        /// <summary>
        /// Set defaults
        /// </summary>
        public void SetDefaults()
        {
            checkBox1.Checked = true;
            // This only changes the controls; nothing is stored until ApplyChanges runs.
            tbtQuality.Value = 85;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pQuality = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(400, 48);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Common";
            // 
            // checkBox1
            // 
            this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBox1.Location = new System.Drawing.Point(8, 16);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(384, 24);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "show splash screen on startup";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.pQuality);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(8, 64);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(400, 368);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Thumbnails";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(72, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(248, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Thumbnail quality:";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Location = new System.Drawing.Point(128, 96);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(132, 132);
            this.panel2.TabIndex = 2;
            // 
            // pQuality
            // 
            this.pQuality.Location = new System.Drawing.Point(72, 56);
            this.pQuality.Name = "pQuality";
            this.pQuality.Size = new System.Drawing.Size(248, 20);
            this.pQuality.TabIndex = 1;
            // 
            // AppearanceSettingsControl
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "AppearanceSettingsControl";
            this.Size = new System.Drawing.Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
