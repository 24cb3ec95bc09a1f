/*
 * Wizard page that lets the user pick one of four tray icons, each shown as a radio button beside
 * a clickable preview. The constructor draws every preview from an icon file in the Data folder,
 * loads a tray picture, and checks the button matching the currently stored tray icon index.
 * Reading Package writes the chosen index, 0 to 3, into the registry settings and returns null;
 * NextPage builds the associations page one step further on.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

using ViewerControls;

namespace ImagingShop.Wizards.Settings
{
	public sealed class SettingsPage2_Tray : UserControl, IWizardPage
	{
		private const string FILE_ICON_PREFIX = "Tray.";
		private const string FILE_TRAY = "Wizard.Settings.Tray.png";

		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.RadioButton radioButton1;

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.RadioButton radioButton2;

		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by the wizard host and used to number the following page.
		/// </summary>
		private ushort stepNumber;
		private IWizardPage previousPage;

		public string Caption
		{ 
			get
			{
				return MainClass.Language.Translate("Set up tray bar icon", this.Name);
			}
		}

		public bool LastPage
		{ 
			get
			{
				return false;
			}
		}

		public bool AllowNext
		{
			get
			{
				return true;
			}
		}

		public ushort StepNumber
		{
			get
			{
				return stepNumber;
			}
			set
			{
				stepNumber = value;
			}
		}

		public IWizardPage PreviousPage
		{ 
			get
			{
				return previousPage;
			}
			set
			{
				previousPage = value;
			}
		}

		public IWizardPage NextPage
		{ 
			get
			{
				// A new page is built on every read and numbered one past this page, so step 2
				// yields step 3. The ushort cast wraps 65535 to 0.
				IWizardPage obj = new SettingsPage3_Associations();
				obj.StepNumber = (ushort)(stepNumber + 1);
				return obj;
			}
		}

		public object Package
		{
			get
			{
				// Reading Package is what stores the choice; the setter ignores its value.
				if (radioButton1.Checked) 
				{
					MainClass.RegSettings.trayIcon = 0;
				} 
				else if (radioButton2.Checked) 
				{
					MainClass.RegSettings.trayIcon = 1;
				} 
				else if (radioButton3.Checked) 
				{
					MainClass.RegSettings.trayIcon = 2;
				} 
				else 
				{
					// Any state without one of the first three buttons checked, including
					// radioButton4, stores 3.
					MainClass.RegSettings.trayIcon = 3;
				}

				return null;
			}
			set
			{
			}
		}

		public SettingsPage2_Tray()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			PictureBox[] pictureBoxIcons = new PictureBox[4];
			pictureBoxIcons[0] = this.pictureBox1;
			pictureBoxIcons[1] = this.pictureBox2;
			pictureBoxIcons[2] = this.pictureBox3;
			pictureBoxIcons[3] = this.pictureBox4;

			// Load pictureboxes:
			SafeLoader sl = new SafeLoader();
			for (int i=0; i<4; i++) 
			{
				// The file name is built from the loop index, so i = 2 loads "Tray.2.ico" from the
				// Data folder under the startup path.
				Icon ico = sl.LoadIcon(Application.StartupPath + "\\Data\\" + SettingsPage2_Tray.FILE_ICON_PREFIX + i.ToString() + ".ico");
				
				// Draws the icon onto an opaque 16-pixel bitmap filled with the control colour, so
				// transparent parts match the page background. The Graphics is disposed, and the
				// bitmap is kept by the picture box.
				Bitmap bmp = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
				System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmp);
				gfx.FillRectangle(SystemBrushes.Control, 0, 0, 16, 16);
				gfx.DrawIcon(ico, 0, 0);
				gfx.Dispose();
				
				pictureBoxIcons[i].Image = bmp;
			}
			sl = null;

			this.pictureBox5.Image = SafeLoader.LoadImage(Application.StartupPath + "\\Data\\" + SettingsPage2_Tray.FILE_TRAY, false);

			// Starts at -1, so if GetTrayIcon leaves the value unchanged, or returns anything
			// outside 0 to 2, the fourth button is checked. This matches Package writing 3 for it.
			int i1 = -1;
			MainClass.ApplicationInfo.GetTrayIcon(ref i1, MainClass.GlobalSettings);
			switch (i1)
			{
				case 0 : this.radioButton1.Checked = true; break;
				case 1 : this.radioButton2.Checked = true; break;
				case 2 : this.radioButton3.Checked = true; break;
				default: this.radioButton4.Checked = true; break;
			}

			// One handler instance serves all four previews; PictureBoxOnClick tells them apart by
			// the sender.
			EventHandler ehEvent = new EventHandler(this.PictureBoxOnClick);
			for(int i=0; i<4; i++)
			{
				pictureBoxIcons[i].Click += ehEvent;
			}
		}

		private void PictureBoxOnClick(object obj, EventArgs ea)
		{
			PictureBox pb = (PictureBox)obj;
			// Only the four preview boxes get this handler, so the final else branch stands for
			// pictureBox4.
			if (pb.Equals(this.pictureBox1))
			{
				this.radioButton1.Checked = true;
			}
			else if (pb.Equals(this.pictureBox2))
			{
				this.radioButton2.Checked = true;
			}
			else if (pb.Equals(this.pictureBox3))
			{
				this.radioButton3.Checked = true;
			}
			else 
			{
				this.radioButton4.Checked = true;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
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
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// pictureBox5
			// 
			this.pictureBox5.Location = new System.Drawing.Point(72, 24);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(104, 30);
			this.pictureBox5.TabIndex = 0;
			this.pictureBox5.TabStop = false;
			// 
			// radioButton1
			// 
			this.radioButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButton1.Location = new System.Drawing.Point(32, 96);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(24, 24);
			this.radioButton1.TabIndex = 1;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Location = new System.Drawing.Point(64, 96);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(20, 20);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Location = new System.Drawing.Point(184, 96);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(20, 20);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox2.TabIndex = 6;
			this.pictureBox2.TabStop = false;
			// 
			// radioButton2
			// 
			this.radioButton2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButton2.Location = new System.Drawing.Point(152, 96);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(24, 24);
			this.radioButton2.TabIndex = 5;
			// 
			// pictureBox3
			// 
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox3.Location = new System.Drawing.Point(64, 184);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(20, 20);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox3.TabIndex = 8;
			this.pictureBox3.TabStop = false;
			// 
			// radioButton3
			// 
			this.radioButton3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButton3.Location = new System.Drawing.Point(32, 184);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(24, 24);
			this.radioButton3.TabIndex = 7;
			// 
			// pictureBox4
			// 
			this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox4.Location = new System.Drawing.Point(184, 184);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(20, 20);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox4.TabIndex = 10;
			this.pictureBox4.TabStop = false;
			// 
			// radioButton4
			// 
			this.radioButton4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radioButton4.Location = new System.Drawing.Point(152, 184);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new System.Drawing.Size(24, 24);
			this.radioButton4.TabIndex = 9;
			// 
			// SettingsPage2_Tray
			// 
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.radioButton4);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.radioButton3);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.pictureBox5);
			this.Name = "SettingsPage2_Tray";
			this.Size = new System.Drawing.Size(240, 248);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
