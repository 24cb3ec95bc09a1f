/*
 * Fills a fixed dialog with a plug-in's icon, name and description. The constructor first builds
 * the controls. It then copies the plug-in's icon to the form and the picture box, and translates
 * the form's own texts under its Name. Last, it fills both labels with the plug-in's texts,
 * translated under the group the caller gives, and builds the title from the translated name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Languages;
using WelmeRa.Forms;

namespace CommandInterface
{
	/// <summary>
	/// About box of a plug-in: its icon, name and description, closed with OK.
	/// </summary>
	public class PluginAboutBox : Form
	{
		private PictureBox pbIcon;
		private Label lName;
		private Label lDescription;
		private Panel pOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components;

		/// <param name="group">The language group of the plug-in's texts (its command's name).</param>
		public PluginAboutBox(PluginBase plugin, string group, Language language)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = plugin.Icon;
			pbIcon.Image = Icon.ToBitmap();

			FenviriaForm fenviriaForm = new FenviriaForm(this, pOK, null, null, null);

			// This needs InitializeComponent to have run, since Name is set to "AboutBox" there.
			language.Translate(this, this.Name);

			// Name and description are the plug-in's own texts, translated in the command's group.
			lName.Text = language.Translate(plugin.Name, group);
			lDescription.Text = language.Translate(plugin.Description, group);
			Text = language.Translate("About", this.Name) + " " + lName.Text;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lName = new System.Windows.Forms.Label();
			this.lDescription = new System.Windows.Forms.Label();
			this.pOK = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pbIcon
			// 
			this.pbIcon.Location = new System.Drawing.Point(8, 8);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbIcon.TabIndex = 0;
			this.pbIcon.TabStop = false;
			// 
			// lName
			// 
			this.lName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lName.Location = new System.Drawing.Point(48, 8);
			this.lName.Name = "lName";
			this.lName.Size = new System.Drawing.Size(232, 16);
			this.lName.TabIndex = 1;
			// 
			// lDescription
			// 
			this.lDescription.Location = new System.Drawing.Point(48, 32);
			this.lDescription.Name = "lDescription";
			this.lDescription.Size = new System.Drawing.Size(232, 32);
			this.lDescription.TabIndex = 3;
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pOK.Location = new System.Drawing.Point(206, 88);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 4;
			// 
			// AboutBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(288, 120);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.lDescription);
			this.Controls.Add(this.lName);
			this.Controls.Add(this.pbIcon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
