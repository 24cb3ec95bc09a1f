/*
 * Shows a modal message box with Yes/No or OK buttons and a "don't show again" checkbox, and sizes
 * it to fit the message text. ShowDontShowDialog creates a fresh dialog for each call. If the box
 * is ticked when the dialog closes with Yes or OK, it records the id in a static list shared by
 * all calls. Later calls with that id return Yes or OK without showing anything.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Mapack;
using WelmeRa;
using WelmeRa.Controls;
using Languages;

namespace CommandInterface
{
	/// <summary>
	/// Message dialog that can be suppressed for the rest of the session.
	/// </summary>
	public sealed class MsgDialog : System.Windows.Forms.Form
	{
		private const int OFFSET_HORIZONTAL = 16;
		private const int OFFSET_VERTICAL = 40;

		private System.Windows.Forms.Label lMessage;
		private System.Windows.Forms.Panel pButton1;
		private System.Windows.Forms.CheckBox chbDontShowAgain;
		private System.Windows.Forms.Panel pButton2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Stays null until the first id is suppressed, and holds ids only for the life of the
		/// process.
		/// </summary>
		private static ArrayList dontShowDialogs;

		public bool DontShowAgain
		{
			get	{ return chbDontShowAgain.Checked; }
		}

		public MsgDialog(string message, bool question, Language language)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// A question puts Yes in the left panel and No in the right. Information leaves the
			// left panel empty and puts OK on the right.
			if (question)
			{
				Text = "Question";
				PushButton bYes = new PushButton("Yes");
				bYes.DialogResult = DialogResult.Yes;
				bYes.Dock = DockStyle.Fill;
				bYes.Parent = pButton1;
				PushButton bNo = new PushButton("No");
				bNo.DialogResult = DialogResult.No;
				bNo.Dock = DockStyle.Fill;
				bNo.Parent = pButton2;
			}
			else
			{
				Text = "Information";
				PushButton bOk = new PushButton("OK");
				bOk.DialogResult = DialogResult.OK;
				bOk.Dock = DockStyle.Fill;
				bOk.Parent = pButton2;
			}

			lMessage.Text = message;

			language.Translate(this, Name);			
		}
		
		public static DialogResult ShowDontShowDialog(string id, string message, bool question, Language language)
		{
			if (dontShowDialogs != null && dontShowDialogs.Contains(id))
			{
				// A suppressed question answers Yes, the only question answer that can have
				// recorded the id.
				if (question)
					return DialogResult.Yes;

				return DialogResult.OK;
			}
			MsgDialog md = new MsgDialog(message, question, language);
			DialogResult dr = md.ShowDialog();
			// The tick is recorded only when Yes or OK closed the dialog, so later calls with this id
			// return the answer that was actually given.
			if (md.DontShowAgain && (dr == DialogResult.Yes || dr == DialogResult.OK))
			{
				if (dontShowDialogs == null)
					dontShowDialogs = new ArrayList();
				dontShowDialogs.Add(id);
				dontShowDialogs.Sort();
			}
			// Disposed only after DontShowAgain is read, because the checkbox belongs to this
			// form.
			md.Dispose();
			return dr;
		}
			
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated (ea);
			
			// Measuring needs the window handle, so sizing happens here and not in the
			// constructor. For example, a 300x26 message gives a 316x66 client area. The
			// bottom-anchored buttons and checkbox follow the new height.
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(Handle);
			System.Drawing.Size size = System.Drawing.Size.Ceiling(graphics.MeasureString(lMessage.Text, lMessage.Font));
			graphics.Dispose ();

			lMessage.Size = size;
			ClientSize = new System.Drawing.Size(size.Width + OFFSET_HORIZONTAL, size.Height + OFFSET_VERTICAL);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}


			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lMessage = new System.Windows.Forms.Label();
			this.pButton1 = new System.Windows.Forms.Panel();
			this.pButton2 = new System.Windows.Forms.Panel();
			this.chbDontShowAgain = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lMessage
			// 
			this.lMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lMessage.Location = new System.Drawing.Point(8, 8);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new System.Drawing.Size(392, 23);
			this.lMessage.TabIndex = 0;
			this.lMessage.Text = "lMessage";
			// 
			// pButton1
			// 
			this.pButton1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.pButton1.Location = new System.Drawing.Point(248, OFFSET_VERTICAL);
			this.pButton1.Name = "pButton1";
			this.pButton1.Size = new System.Drawing.Size(74, 24);
			this.pButton1.TabIndex = 1;
			// 
			// pButton2
			// 
			this.pButton2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.pButton2.Location = new System.Drawing.Point(328, OFFSET_VERTICAL);
			this.pButton2.Name = "pButton2";
			this.pButton2.Size = new System.Drawing.Size(74, 24);
			this.pButton2.TabIndex = 2;
			// 
			// chbDontShowAgain
			// 
			this.chbDontShowAgain.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chbDontShowAgain.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDontShowAgain.Location = new System.Drawing.Point(8, OFFSET_VERTICAL);
			this.chbDontShowAgain.Name = "chbDontShowAgain";
			this.chbDontShowAgain.Size = new System.Drawing.Size(232, 24);
			this.chbDontShowAgain.TabIndex = 3;
			this.chbDontShowAgain.Text = "don\'t show this dialog again";
			// 
			// MsgDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 70);
			this.Controls.Add(this.chbDontShowAgain);
			this.Controls.Add(this.pButton2);
			this.Controls.Add(this.pButton1);
			this.Controls.Add(this.lMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(414, 102);
			this.Name = "MsgDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "MsgDialog";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
