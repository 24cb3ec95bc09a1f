using System;
using System.Windows.Forms;
using System.Drawing;
using CommandInterface;
using WelmeRa.Controls;
using ImagingShop;

namespace ImagingShop.Controls {

	/// <summary>
	/// Defines a user control for formatstring manipulation.
	/// </summary>
	public sealed class FormatStringControl : UserControl {
		/// <summary>
		/// tbString is multiline and accepts Return, so the format string may contain line breaks.
		/// </summary>
		private TextBox tbString;
		private Panel pCustomize;
		private System.ComponentModel.Container components = null;


		#region init

		/// <summary>
		/// Initializes the control.
		/// </summary>
		public FormatStringControl(string formatString) {
			// initialize designer components
			InitializeComponent();

			// The button is placed inside pCustomize and filled to it so layout is driven by the
			// designer panel.
			PushButton button = new PushButton("Customize...");	// hardcoded
			button.Dock = DockStyle.Fill;
			button.Parent = pCustomize;
			// set default value
			tbString.Text = formatString;
			// load translations
			MainClass.Language.Translate(this, this.Name);

			// set event handlers
			button.Click += new EventHandler(ButtonCustomizeOnClick);
		}

		#endregion


		#region Public properties

		/// <summary>
		/// Gets or sets the format string value.
		/// </summary>
		public string FormatString {
			get { return tbString.Text; }
			set { tbString.Text = value; }
		}

		#endregion


		#region Events

		/// <summary>
		/// Invoked when the user wants to customize the formatstring.
		/// </summary>
		private void ButtonCustomizeOnClick(object obj, EventArgs ea) {
			// open a formatstring customize dialog
			FormatStringCustomizeDialog dialog = new FormatStringCustomizeDialog(FormatString);
			// check the result
			if(dialog.ShowDialog().Equals(DialogResult.OK)) {
				// The text box changes only when the dialog returns OK; cancelling leaves the
				// user's current text untouched.
				FormatString = dialog.FormatString;
			}
			// dispose
			dialog.Dispose();
		}

		#endregion


		#region Dispose

		/// <summary>
		/// Disposes the used resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// check
			if(disposing && components != null) {
				// dispose
				components.Dispose();
			}
			// dispose base
			base.Dispose(disposing);
		}

		#endregion


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.tbString = new System.Windows.Forms.TextBox();
			this.pCustomize = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			this.tbString.AcceptsReturn = true;
			this.tbString.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbString.Location = new Point(0, 0);
			this.tbString.Multiline = true;
			this.tbString.Name = "tbString";
			this.tbString.Size = new System.Drawing.Size(72, 20);
			this.tbString.TabIndex = 0;
			this.tbString.Text = "";
			this.pCustomize.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pCustomize.Location = new Point(0, 32);
			this.pCustomize.Name = "pCustomize";
			this.pCustomize.Size = new System.Drawing.Size(72, 24);
			this.pCustomize.TabIndex = 1;
			this.Controls.Add(this.pCustomize);
			this.Controls.Add(this.tbString);
			this.Name = "FormatStringControl";
			this.Size = new System.Drawing.Size(72, 56);
			this.ResumeLayout(false);
		}

		#endregion

	}

}
