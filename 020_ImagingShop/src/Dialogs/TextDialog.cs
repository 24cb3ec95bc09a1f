/*
 * Shows a single-line text prompt. The constructor fills the box, can attach a validator, and can
 * add a "..." button that puts a chosen folder path into the box. The caller reads TextValue after
 * the dialog closes. Closing with OK runs the validator, and if it fails the dialog shows the
 * message and stays open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using WelmeRa.Components;
using WelmeRa.Controls;
using WelmeRa.Forms;
using CommandInterface;
using AppInfo;
using ImagingShop;
namespace ImagingShop.Dialogs
{
	public sealed class TextDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbText;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.Panel pCancel;
		private System.Windows.Forms.Panel pBrowse;
		private System.ComponentModel.Container components = null;
		private FenviriaForm datawebForm;
		private WelmeRa.Components.TextBoxValidator textBoxValidator;

		public string TextValue
		{
			get { return this.tbText.Text; }
		}

		public TextDialog (string caption, string text, WelmeRa.Components.TextValidator validator, 
			bool browse)  
		{
			this.InitializeComponent();

			this.Text = caption;
			this.datawebForm = new FenviriaForm (this, this.pOK, this.pCancel, null, null); 

			this.tbText.Text = text;
			if (validator != null)
			{
				this.textBoxValidator = new WelmeRa.Components.TextBoxValidator();
				this.textBoxValidator.SetValidator (this.tbText, validator);
			}

			Control b = null;
			if (browse) 
			{
				b = new PushButton ("...");
				b.Dock = DockStyle.Fill;
				b.Parent = this.pBrowse; 
			}

			MainClass.Language.Translate (this, this.Name);

			if (b != null) 
				b.Click += new EventHandler (this.ButtonBrowseOnClick);
		}

		private void ButtonBrowseOnClick (object obj, System.EventArgs ea)
		{
			FolderBrowserDialog fbDialog = new FolderBrowserDialog();
			
			fbDialog.ShowNewFolderButton = true;
			if (fbDialog.ShowDialog () == DialogResult.OK)
				this.tbText.Text = fbDialog.SelectedPath;
			// The folder dialog is freed whether or not a folder was picked, and on cancel the box
			// keeps its current text.
			fbDialog.Dispose();
		}
		
		protected override void OnActivated (System.EventArgs ea)
		{
			// This runs on every activation, so returning from the folder browser puts the cursor
			// back in the box.
			this.tbText.Focus();
		}
		
		protected override void OnClosing (System.ComponentModel.CancelEventArgs cea)
		{
			string message = "";
			// Only OK closes are checked: Cancel or closing the window skips validation, and with
			// no validator nothing is checked.
			if ((this.DialogResult == DialogResult.OK) && (this.textBoxValidator != null) && (this.textBoxValidator.ValidateAll (this, ref message) == false))
			{
				MainClass.Msg.Show (this, message, MsgType.Error);
				cea.Cancel = true;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.tbText = new System.Windows.Forms.TextBox();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pBrowse = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// tbText
			// 
			this.tbText.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbText.Location = new System.Drawing.Point (8, 8);
			this.tbText.Name = "tbText";
			this.tbText.Size = new System.Drawing.Size (256, 20);
			this.tbText.TabIndex = 0;
			this.tbText.Text = "";
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pOK.Location = new System.Drawing.Point (160, 48);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size (74, 24);
			this.pOK.TabIndex = 1;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pCancel.Location = new System.Drawing.Point (240, 48);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size (74, 24);
			this.pCancel.TabIndex = 2;
			// 
			// pBrowse
			// 
			this.pBrowse.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Right));
			this.pBrowse.Location = new System.Drawing.Point (296, 8);
			this.pBrowse.Name = "pBrowse";
			this.pBrowse.Size = new System.Drawing.Size (24, 24);
			this.pBrowse.TabIndex = 3;
			// 
			// TextDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.ClientSize = new System.Drawing.Size (328, 78);
			this.Controls.AddRange (new System.Windows.Forms.Control[] {
																		   this.pBrowse,
																		   this.pCancel,
																		   this.pOK,
																		   this.tbText});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size (1024, 104);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size (336, 104);
			this.Name = "TextDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout (false);

		}
	}
}
