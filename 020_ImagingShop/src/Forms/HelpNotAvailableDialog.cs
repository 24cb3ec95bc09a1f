/*
 * Lists the files in the Help folder under the program's start-up folder whose names begin with
 * the language prefix. On OK it turns the selected name back into a full path in SelectedPath.
 * GetPathInCurrentLanguage works without showing the dialog and looks only for the guide of the
 * language in the settings.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

namespace ImagingShop.Forms
{
	/// <summary>
	/// Finds the user guide of the current language in the Help folder; where there is none, it
	/// tells so and offers the guides of the other languages.
	/// </summary>
	public sealed class HelpNotAvailableDialog : Form
	{
		private Label		label1;
		private ListBox		lbGuides;
		private Panel		pOK;
		private Panel		pCancel;

		private FenviriaForm	fenviriaFrm;

		/// <summary>
		/// Stays empty unless OK is clicked with a guide selected, so an empty value means nothing
		/// was chosen.
		/// </summary>
		private string		selectedPath = string.Empty;

		public string SelectedPath
		{
			get
			{
				return this.selectedPath;
			}
		}

		private static string HelpDirectory
		{
			get
			{
				// Trimming the backslashes keeps Path.Combine from treating the relative help path
				// as rooted, which would drop the start-up folder.
				return Path.Combine(Application.StartupPath, MainClass.PATH_HELP.Trim('\\'));
			}
		}

		public HelpNotAvailableDialog()
		{
			InitializeComponent();

			this.fenviriaFrm = new FenviriaForm(this, pOK, pCancel, null, null);
			this.fenviriaFrm.ButtonOK.Click += new EventHandler(ButtonOKOnClick);

			// the guides of every language, shown by file name
			if (Directory.Exists(HelpDirectory))
			{
				foreach (string file in Directory.GetFiles(HelpDirectory, MainClass.LANGUAGE_PREFIX + "*"))
					this.lbGuides.Items.Add(Path.GetFileName(file));
			}

			if (this.lbGuides.Items.Count > 0)
				this.lbGuides.SelectedIndex = 0;
			// When no guides are found, OK is disabled and only cancel is left.
			this.fenviriaFrm.ButtonOK.Enabled = (this.lbGuides.Items.Count > 0);

			MainClass.Language.Translate(this, this.Name);
		}

		/// <summary>
		/// Returns true and the guide's path when a guide in the current language exists.
		/// </summary>
		public bool GetPathInCurrentLanguage(out string path)
		{
			path = string.Empty;

			if (!Directory.Exists(HelpDirectory))
				return false;

			// The pattern is prefix, language, then any extension; when several files match, the
			// first one returned is used.
			string[] files = Directory.GetFiles(HelpDirectory, MainClass.LANGUAGE_PREFIX + MainClass.RegSettings.appLanguage + ".*");
			if (files.Length == 0)
				return false;

			path = files[0];
			return true;
		}

		private void ButtonOKOnClick(object obj, EventArgs ea)
		{
			if (this.lbGuides.SelectedItem != null)
				this.selectedPath = Path.Combine(HelpDirectory, (string)this.lbGuides.SelectedItem);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.lbGuides = new ListBox();
			this.pOK = new Panel();
			this.pCancel = new Panel();
			this.SuspendLayout();
			// label1
			this.label1.Location = new Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new Size(304, 32);
			this.label1.Text = "The user guide is not available in the current language. Choose another one:";
			// lbGuides
			this.lbGuides.Location = new Point(8, 44);
			this.lbGuides.Name = "lbGuides";
			this.lbGuides.Size = new Size(304, 108);
			// pOK
			this.pOK.Location = new Point(96, 160);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(104, 24);
			// pCancel
			this.pCancel.Location = new Point(208, 160);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new Size(104, 24);
			// HelpNotAvailableDialog
			this.ClientSize = new Size(320, 192);
			this.Controls.AddRange(new Control[] { this.label1, this.lbGuides, this.pOK, this.pCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HelpNotAvailableDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "User Guide";
			this.ResumeLayout(false);
		}
	}
}
