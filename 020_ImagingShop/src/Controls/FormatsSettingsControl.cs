/*
 * Settings tab holding a single JPEG quality value. The constructor loads the stored quality into
 * a 1 to 99 track box, and ApplyChanges writes it back to the common settings. SetDefaults only
 * resets the box, so the default of 85 is stored only after a later ApplyChanges.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelmeRa.Controls;


namespace ImagingShop.Controls
{
	public sealed class FormatsSettingsControl : System.Windows.Forms.UserControl, IInfoProviderControl
	{
		#region Constants
		private const int DEFAULT_WIDTH = 304;
		private const int DEFAULT_HEIGHT = 72;
		#endregion

		#region Designer Controls
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel pQuality;
		#endregion

		#region Other Controls
		private TrackBoxText tbtQuality;
		#endregion

		#region Instance Variables
		private System.ComponentModel.Container components;
		#endregion

		#region Properties
		public string TabName
		{
			get
			{
				return MainClass.Language.Translate("Formats", this.Name);
			}
		}

		public int DefaultWidth
		{
			get
			{
				return DEFAULT_WIDTH;
			}
		}

		public int DefaultHeight
		{
			get
			{
				return DEFAULT_HEIGHT;
			}
		}

		public bool StretchMe
		{
			get
			{
				// Unlike the file information tab, this page asks to be stretched.
				return true;
			}
		}
		#endregion

		public FormatsSettingsControl()
		{
			InitializeComponent();

			// The range of 1 to 99 keeps the value within the ushort cast in ApplyChanges.
			tbtQuality = new TrackBoxText("Quality", 1, 99);
			tbtQuality.Dock = DockStyle.Fill;
			tbtQuality.Parent = this.pQuality;
			tbtQuality.Round = 0;

			MainClass.Language.Translate(this, this.Name);
			tbtQuality.Value = MainClass.CommonSettings.JpegQuality;
		}

		public bool Validate(ref string message)
		{
			return true;
		}

		public void ApplyChanges()
		{
			MainClass.CommonSettings.JpegQuality = (ushort) tbtQuality.Value;
		}

		public void CancelChanges()
		{
		}

		public void SetDefaults()
		{
			// Only the track box changes here; nothing is stored until ApplyChanges runs.
			tbtQuality.Value = 85;
		}

		#region Cleaning up
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();

			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pQuality = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.pQuality);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(288, 56);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "JPEG";
			// 
			// pQuality
			// 
			this.pQuality.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pQuality.Location = new System.Drawing.Point(16, 24);
			this.pQuality.Name = "pQuality";
			this.pQuality.Size = new System.Drawing.Size(256, 20);
			this.pQuality.TabIndex = 0;
			// 
			// FormatsSettingsControl
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "FormatsSettingsControl";
			this.Size = new System.Drawing.Size(304, 72);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


	}
}
