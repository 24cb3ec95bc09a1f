/*
 * Builds a fixed About form in InitializeComponent, then fills in the icon, the executing
 * assembly's version and the registration line at run time. Translation runs before the
 * registration text is set, so that line is translated piece by piece. The Thanks button opens a
 * ThanksDialog modally and disposes of it when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

using ImagingShop.Dialogs;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Help > About: the program's name, version and registration state, with the thanks list.
	/// </summary>
	public sealed class AboutBox : Form
	{
		private PictureBox	pbIcon;
		private Label		lName;
		private Label		lVersion;
		private Label		lRegistration;
		private Button		bThanks;
		private Panel		pOK;

		public AboutBox()
		{
			InitializeComponent();

			new FenviriaForm(this, pOK, null, null, null);

			this.pbIcon.Image = MainClass.Icon.ToBitmap();
			this.lVersion.Text = "Version " + MainClass.ThisExe.GetName().Version.ToString();

			MainClass.Language.Translate(this, this.Name);

			// the registration state is shown translated but the serial number as stored
			if (MainClass.Trial)
				this.lRegistration.Text = MainClass.Language.Translate("Trial version", this.Name);
			else
				this.lRegistration.Text = MainClass.Language.Translate("Registered", this.Name) + ": " +
					MainClass.ApplicationInfo.GetSerialNumber(true, MainClass.GlobalSettings);

			this.bThanks.Click += new EventHandler(ButtonThanksOnClick);
		}

		private void ButtonThanksOnClick(object obj, EventArgs ea)
		{
			// The using block disposes of the thanks dialog once ShowDialog returns.
			using (ThanksDialog thanks = new ThanksDialog())
			{
				thanks.ShowDialog(this);
			}
		}

		private void InitializeComponent()
		{
			this.pbIcon = new PictureBox();
			this.lName = new Label();
			this.lVersion = new Label();
			this.lRegistration = new Label();
			this.bThanks = new Button();
			this.pOK = new Panel();
			this.SuspendLayout();
			// pbIcon
			this.pbIcon.Location = new Point(8, 8);
			this.pbIcon.Size = new Size(32, 32);
			// lName
			this.lName.Font = new Font(this.Font, FontStyle.Bold);
			this.lName.Location = new Point(48, 8);
			this.lName.Name = "lName";
			this.lName.Size = new Size(232, 20);
			this.lName.Text = "ImagingShop";
			// lVersion
			this.lVersion.Location = new Point(48, 32);
			this.lVersion.Size = new Size(232, 20);
			// lRegistration
			this.lRegistration.Location = new Point(48, 56);
			this.lRegistration.Size = new Size(232, 20);
			// bThanks
			this.bThanks.Location = new Point(8, 92);
			this.bThanks.Name = "bThanks";
			this.bThanks.Size = new Size(104, 24);
			this.bThanks.Text = "Thanks...";
			// pOK
			this.pOK.Location = new Point(176, 92);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(104, 24);
			// AboutBox
			this.ClientSize = new Size(288, 124);
			this.Controls.AddRange(new Control[] { this.pbIcon, this.lName, this.lVersion, this.lRegistration, this.bThanks, this.pOK });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About ImagingShop";
			this.ResumeLayout(false);
		}
	}
}
