/*
 * Shows a fixed, centered dialog about an available update. The constructor builds the layout,
 * hands the OK and Cancel panels to a FenviriaForm, translates the form, then writes the version
 * lines and the news.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

namespace ImagingShop.Services
{
	/// <summary>
	/// Tells about an available update: the new and the installed version with their dates and
	/// the news of the update. OK means the user wants to open the update page.
	/// </summary>
	public sealed class UpdateDialog : Form
	{
		#region Fields
		private Label lMessage;
		private Label lUpdate;
		private Label lApp;
		private TextBox tbNews;
		private Panel pOK;
		private Panel pCancel;
		private FenviriaForm fenviriaForm;
		#endregion

		#region Constructor
		public UpdateDialog(string versionUpdate, DateTime dateUpdate, string news, string versionApp, DateTime dateApp)
		{
			InitializeComponent();
			fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			MainClass.Language.Translate(this, this.Name);

			// Each version line is a translated caption, the version and its short date in
			// brackets, formatted in the current culture.
			lUpdate.Text = MainClass.Language.Translate("Available version:", this.Name) + " " + versionUpdate + " (" + dateUpdate.ToShortDateString() + ")";
			lApp.Text = MainClass.Language.Translate("Installed version:", this.Name) + " " + versionApp + " (" + dateApp.ToShortDateString() + ")";
			// The news may come with bare line feeds; the text box breaks lines only at CR LF.
			tbNews.Text = (news == null) ? string.Empty : news.Replace("\r\n", "\n").Replace("\n", "\r\n");
		}
		#endregion

		#region Methods
		/// <summary>
		/// lUpdate and lApp get no text here, since the constructor fills them; pOK and pCancel are
		/// empty panels handed to FenviriaForm.
		/// </summary>
		private void InitializeComponent()
		{
			this.lMessage = new Label();
			this.lUpdate = new Label();
			this.lApp = new Label();
			this.tbNews = new TextBox();
			this.pOK = new Panel();
			this.pCancel = new Panel();
			this.SuspendLayout();
			// lMessage
			this.lMessage.FlatStyle = FlatStyle.System;
			this.lMessage.Location = new Point(8, 8);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new Size(376, 32);
			this.lMessage.Text = "A new version of ImagingShop is available. Do you want to open the update page?";
			// lUpdate
			this.lUpdate.FlatStyle = FlatStyle.System;
			this.lUpdate.Location = new Point(8, 44);
			this.lUpdate.Name = "lUpdate";
			this.lUpdate.Size = new Size(376, 20);
			// lApp
			this.lApp.FlatStyle = FlatStyle.System;
			this.lApp.Location = new Point(8, 64);
			this.lApp.Name = "lApp";
			this.lApp.Size = new Size(376, 20);
			// tbNews
			this.tbNews.Location = new Point(8, 88);
			this.tbNews.Multiline = true;
			this.tbNews.Name = "tbNews";
			this.tbNews.ReadOnly = true;
			this.tbNews.ScrollBars = ScrollBars.Vertical;
			this.tbNews.Size = new Size(376, 160);
			this.tbNews.TabIndex = 0;
			// pOK, pCancel
			this.pOK.Location = new Point(216, 260);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(80, 24);
			this.pOK.TabIndex = 1;
			this.pCancel.Location = new Point(304, 260);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new Size(80, 24);
			this.pCancel.TabIndex = 2;
			// UpdateDialog
			this.ClientSize = new Size(392, 292);
			this.Controls.AddRange(new Control[] { this.lMessage, this.lUpdate, this.lApp, this.tbNews, this.pOK, this.pCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Update";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
