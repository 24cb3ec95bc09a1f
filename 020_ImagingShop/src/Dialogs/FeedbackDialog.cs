/*
 * Collects a message and sends it through FeedbackService when Send is clicked. The dialog starts
 * empty for feedback or is filled with an error report. The report flag comes from a non-empty
 * message and chooses the caption, the prompt, taskbar visibility and an extra Quit Program
 * button, which ends the dialog with DialogResult.Abort. Send keeps the dialog open when the text
 * is blank or sending returns errors, and closes it with OK after thanking the user.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Controls;
using WelmeRa.Forms;

using ImagingShop.Services;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Sends feedback (or the report of an error) to the makers. Opened with an error report it
	/// also offers to quit the program (DialogResult.Abort).
	/// </summary>
	public sealed class FeedbackDialog : System.Windows.Forms.Form
	{
		private TextBox tbMessage;
		private bool report;

		public FeedbackDialog(string message)
		{
			// A null or empty message means plain feedback mode.
			report = message != null && message != "";

			this.Name = "FeedbackDialog";
			this.Text = report ? "Error Report" : "Send Feedback";
			this.ShowInTaskbar = report;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize = new Size(432, 288);
			this.MinimumSize = new Size(320, 200);

			Label lInfo = new Label();
			lInfo.Name = "lInfo";
			lInfo.Text = report ? "The program has met an error. You can send this report:" : "Your message:";
			lInfo.Bounds = new Rectangle(8, 8, 416, 16);
			lInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lInfo.Parent = this;

			tbMessage = new TextBox();
			tbMessage.Multiline = true;
			tbMessage.AcceptsReturn = true;
			tbMessage.ScrollBars = ScrollBars.Both;
			tbMessage.Bounds = new Rectangle(8, 28, 416, 220);
			tbMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Line breaks are normalised in two steps: CRLF first becomes LF, then every LF
			// becomes CRLF. Mixed text like "a\r\nb\nc" turns into "a\r\nb\r\nc" for the multiline
			// box; without the first step an existing CRLF would become CR CR LF.
			tbMessage.Text = report ? message.Replace("\r\n", "\n").Replace("\n", "\r\n") : "";
			tbMessage.Parent = this;

			Panel pSend = CreatePanel(268);
			PushButton bSend = new PushButton("Send");
			bSend.Dock = DockStyle.Fill;
			bSend.Parent = pSend;

			Panel pCancel = CreatePanel(350);
			// Only Cancel is handed to FenviriaForm; Send is an ordinary button with its own
			// handler.
			new FenviriaForm(this, null, pCancel, null, null);

			PushButton bQuit = null;
			if(report)
			{
				Panel pQuit = CreatePanel(8);
				pQuit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
				bQuit = new PushButton("Quit Program");
				bQuit.Dock = DockStyle.Fill;
				bQuit.Parent = pQuit;
			}

			MainClass.Language.Translate(this, this.Name);

			bSend.Click += new EventHandler(ButtonSendOnClick);
			if(bQuit != null)
				bQuit.Click += new EventHandler(ButtonQuitOnClick);
		}

		private Panel CreatePanel(int x)
		{
			Panel panel = new Panel();
			panel.Bounds = new Rectangle(x, 256, 74, 24);
			panel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			panel.Parent = this;
			return panel;
		}

		private void ButtonSendOnClick(object obj, EventArgs ea)
		{
			// Text made only of whitespace is ignored without a message.
			if(tbMessage.Text.Trim() == "")
				return;
			string errors = "";
			FeedbackService service = new FeedbackService();
			// The send call runs on the UI thread, so the wait cursor shows until it returns.
			Cursor = Cursors.WaitCursor;
			service.SendFeedback(tbMessage.Text, report, ref errors);
			Cursor = Cursors.Default;
			// Errors come back through the ref string; when there are any, they are shown and the
			// dialog stays open for another try.
			if(errors != null && errors != "")
			{
				MainClass.Msg.Show(this, errors, MsgType.Error);
				return;
			}
			MainClass.Msg.Show(this, "Thank you, your message has been sent.", MsgType.Information, this.Name);
			this.DialogResult = DialogResult.OK;
		}

		private void ButtonQuitOnClick(object obj, EventArgs ea)
		{
			this.DialogResult = DialogResult.Abort;
		}
	}
}
