/*
 * Runs a wizard by showing one page control at a time in a panel. ShowPage swaps pages, moves the
 * event subscriptions from the old page to the new one and refreshes caption and buttons. Next
 * links the following page back to the current one and passes it the current package, and Finish
 * closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImagingShop.Wizards
{
	/// <summary>
	/// The dialog that runs a chain of IWizardPage controls: Back, Next, Finish and Cancel. The
	/// package read from a page on Next is handed to the page that follows.
	/// </summary>
	public sealed class WizardSheet : Form
	{
		private Label		lCaption;
		private Panel		pPage;
		private Button		bBack;
		private Button		bNext;
		private Button		bFinish;
		private Button		bCancel;

		private IWizardPage	currentPage;

		public WizardSheet(string caption, UserControl firstPage)
		{
			InitializeComponent();

			this.Text = MainClass.Language.Translate(caption, "WizardSheet");
			this.Icon = MainClass.Icon;
			MainClass.Language.Translate(this, "WizardSheet");

			ShowPage((IWizardPage)firstPage);
		}

		private void ShowPage(IWizardPage page)
		{
			if (this.currentPage != null)
			{
				// Without unsubscribing, a page left behind could still change the buttons through
				// its events.
				Unlisten(this.currentPage);
				// The control is removed but not disposed, so Back can show it again as it was
				// left.
				this.pPage.Controls.Remove((Control)this.currentPage);
			}

			this.currentPage = page;

			Control ctrl = (Control)page;
			ctrl.Dock = DockStyle.Fill;
			this.pPage.Controls.Add(ctrl);

			if (page is IWizardPageUpdate)
				((IWizardPageUpdate)page).Updated += new EventHandler(PageOnUpdated);
			if (page is IWizardPageDisable)
			{
				((IWizardPageDisable)page).DisableControls += new EventHandler(PageOnDisableControls);
				((IWizardPageDisable)page).EnableControls += new EventHandler(PageOnEnableControls);
			}

			this.lCaption.Text = page.StepNumber.ToString() + ". " + page.Caption;
			UpdateButtons();
		}

		private void Unlisten(IWizardPage page)
		{
			if (page is IWizardPageUpdate)
				((IWizardPageUpdate)page).Updated -= new EventHandler(PageOnUpdated);
			if (page is IWizardPageDisable)
			{
				((IWizardPageDisable)page).DisableControls -= new EventHandler(PageOnDisableControls);
				((IWizardPageDisable)page).EnableControls -= new EventHandler(PageOnEnableControls);
			}
		}

		private void UpdateButtons()
		{
			bool allowNext = this.currentPage.AllowNext;

			this.bBack.Enabled = (this.currentPage.PreviousPage != null);
			// On the last page with AllowNext true, Next is off, Finish is on and Enter presses
			// Finish; with AllowNext false both stay off.
			this.bNext.Enabled = allowNext && !this.currentPage.LastPage;
			this.bFinish.Enabled = allowNext && this.currentPage.LastPage;
			this.AcceptButton = this.currentPage.LastPage ? this.bFinish : this.bNext;
		}

		private void PageOnUpdated(object obj, EventArgs ea)
		{
			UpdateButtons();
		}

		private void PageOnDisableControls(object obj, EventArgs ea)
		{
			this.bBack.Enabled = this.bNext.Enabled = this.bFinish.Enabled = this.bCancel.Enabled = false;
		}

		private void PageOnEnableControls(object obj, EventArgs ea)
		{
			// UpdateButtons leaves Cancel alone, so it is turned back on here.
			this.bCancel.Enabled = true;
			UpdateButtons();
		}

		private void ButtonBackOnClick(object obj, EventArgs ea)
		{
			IWizardPage previous = this.currentPage.PreviousPage;
			if (previous != null)
				ShowPage(previous);
		}

		private void ButtonNextOnClick(object obj, EventArgs ea)
		{
			// Reading Package stores the page's choices, so it is read before the sheet moves on.
			object package = this.currentPage.Package;
			IWizardPage next = this.currentPage.NextPage;
			if (next == null)
				return;

			// Back follows this link, so a page reached twice goes back to the page that led to it
			// last.
			next.PreviousPage = this.currentPage;
			next.Package = package;
			ShowPage(next);
		}

		private void ButtonFinishOnClick(object obj, EventArgs ea)
		{
			object package = this.currentPage.Package;
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lCaption = new Label();
			this.pPage = new Panel();
			this.bBack = new Button();
			this.bNext = new Button();
			this.bFinish = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// lCaption
			this.lCaption.Font = new Font(this.Font, FontStyle.Bold);
			this.lCaption.Location = new Point(8, 8);
			this.lCaption.Size = new Size(400, 24);
			this.lCaption.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// pPage
			this.pPage.Location = new Point(8, 36);
			this.pPage.Size = new Size(400, 448);
			this.pPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// buttons
			this.bBack.Text = "< Back";
			this.bBack.Location = new Point(68, 494);
			this.bBack.Click += new EventHandler(ButtonBackOnClick);
			this.bNext.Text = "Next >";
			this.bNext.Location = new Point(148, 494);
			this.bNext.Click += new EventHandler(ButtonNextOnClick);
			this.bFinish.Text = "Finish";
			this.bFinish.Location = new Point(228, 494);
			this.bFinish.Click += new EventHandler(ButtonFinishOnClick);
			this.bCancel.Text = "Cancel";
			this.bCancel.Location = new Point(332, 494);
			this.bCancel.DialogResult = DialogResult.Cancel;
			foreach (Button b in new Button[] { this.bBack, this.bNext, this.bFinish, this.bCancel })
			{
				b.Size = new Size(76, 24);
				b.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			}
			// WizardSheet
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(416, 526);
			this.Controls.AddRange(new Control[] { this.lCaption, this.pPage, this.bBack, this.bNext, this.bFinish, this.bCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "WizardSheet";
			this.ResumeLayout(false);
		}
	}
}
