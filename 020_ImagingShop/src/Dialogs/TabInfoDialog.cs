using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WelmeRa.Forms;
using WelmeRa.Controls;

using ImagingShop.Controls;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Dialog with a collection of panels stacked in tabs
	/// </summary>
	public sealed class TabInfoDialog : Form
	{
		/// <summary>
		/// Vertical space between the panel controls and the buttons OK, Application etc.
		/// </summary>
		private const int BUTTON_OFFSET = 40;

		/// <summary>
		/// Standard distance between diverse dialog and control components
		/// between them and to the borders.
		/// </summary>
		private const int OFFSET = 16;

		/// <summary>
		/// Standard width of the tab control passed to this dialog.
		/// </summary>
		private const int TABCONTROL_MIN_CLIENT_WIDTH = 416;

		/// <summary>
		/// Standard height of the tab control passed to this dialog.
		/// </summary>
		private const int TABCONTROL_MIN_CLIENT_HEIGHT = 438;

		/// <summary>
		/// Buttons for standard operations on windows in this dialog.
		/// </summary>
		private Panel pOK, pApply, pDefaults, pCancel;

		/// <summary>
		/// The main container of all content controls is a panel.
		/// </summary>
		private Panel pMain;

		/// <summary>
		/// Extra space for special button
		/// </summary>
		private Panel pSpecial;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// Event occurs when one of the dialog's content window had
		/// changes implemented.
		/// </summary>
		public event EventHandler Apply;

		/// <summary>
		/// Event raised whenever the Special button is pressed
		/// </summary>
		public event EventHandler SpecialButtonOnClick;

		/// <summary>
		/// The datawebForm object helping to make the correct
		/// calls to the buttons OK, Cancel etc.
		/// </summary>
		private FenviriaForm datawebForm;

		/// <summary>
		/// Array of panels this dialog hosts.
		/// </summary>
		private IInfoProviderControl[] infoProviderCtrls;

		/// <summary>
		/// Tab Control containing the panels
		/// </summary>
		private TabControl tabCtrl;

		/// <summary>
		/// Field specifying if the main panel operates on more than one TWAIN source.
		/// </summary>
		private bool multipleSources;

		/// <summary>
		/// Button with extra functionality
		/// </summary>
		private PushButton bSpecial;

		/// <summary>
		/// Create this dialog with additional standard Windows controls and specified parameters.
		/// </summary>
		/// <param name="icon">Icon to display in this window.</param>
		/// <param name="caption">Text displayed in this window.</param>
		/// <param name="infoProviderCtrls">Array of controls to display or offer in tabs.</param>
		/// <param name="prefferedControlIndex">index of preffered tab</param>
		/// <param name="apply">True if the standard "Apply" button should be present.</param>
		/// <param name="defaults">True if th standard "Defaults" button should be present.</param>
		/// <param name="multipleSources">Boolean specifying if the infoProviderCntrl operates on more than one TWAIN source.</param>
		public TabInfoDialog(Icon icon, string caption, IInfoProviderControl[] infoProviderCtrls, int prefferedControlIndex, bool apply, bool defaults, bool multipleSources)
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (icon != null)
			{
				this.Icon = icon;
			}

			this.multipleSources = multipleSources;
			this.infoProviderCtrls = infoProviderCtrls;

			// Every panel starts filled. The tab path below re-docks the non-stretching ones.
			foreach (IInfoProviderControl infoCtrl in infoProviderCtrls)
			{
				Control anime = (Control)infoCtrl;
				anime.Dock = DockStyle.Fill;
			}

			// Only more than one panel gets tabs. An empty array goes to the else branch and
			// throws at index 0.
			if (infoProviderCtrls.Length > 1)
			{
				tabCtrl = new TabControl();
				int width = TABCONTROL_MIN_CLIENT_WIDTH;
				int height = TABCONTROL_MIN_CLIENT_HEIGHT;
				foreach (IInfoProviderControl infoCtrl in infoProviderCtrls)
				{
					width = Math.Max(width, infoCtrl.DefaultWidth);
					height = Math.Max(height, infoCtrl.DefaultHeight);
				}

				foreach (IInfoProviderControl infoCtrl in infoProviderCtrls)
				{
					TabPage tabPage = new TabPage(infoCtrl.TabName);
					Control ctrl = (Control)infoCtrl;
					ctrl.Parent = tabPage;
					if (infoCtrl.StretchMe)
					{
						ctrl.Dock = DockStyle.Fill;
					}
					else
					{
						ctrl.Dock = DockStyle.None;
						// Mono keeps the size the fill gave it in the new tab page.
						ctrl.Size = new Size(infoCtrl.DefaultWidth, infoCtrl.DefaultHeight);
						// Centres the panel in the largest panel's area. The slack is never
						// negative here because width and height are maxima, e.g. (500-400)>>1 =
						// 50.
						ctrl.Location = new Point((width - infoCtrl.DefaultWidth) >> 1,
							(height - infoCtrl.DefaultHeight) >> 1);
					}
					tabCtrl.TabPages.Add(tabPage);
				}
				// Tab control size is the largest panel size plus Padding on both sides plus the
				// tab row height. With Padding (6,3) and a 20-pixel tab row, 416x438 becomes
				// 428x464.
				Size _tabCtrlSize = new Size(width + (tabCtrl.Padding.X << 1),
					height + (tabCtrl.Padding.Y << 1) + tabCtrl.GetTabRect(0).Height);
				// Leaves OFFSET + BUTTON_OFFSET below the tabs for the button row, so a 464-high
				// tab control gives a client height of 520.
				this.ClientSize = new Size(_tabCtrlSize.Width, _tabCtrlSize.Height + OFFSET + BUTTON_OFFSET);
				tabCtrl.Size = _tabCtrlSize;
				tabCtrl.Dock = DockStyle.Fill;
				tabCtrl.Parent = pMain;
				// An out-of-range index is ignored and the first tab stays selected.
				if (prefferedControlIndex >= 0 && prefferedControlIndex < tabCtrl.TabCount)
				{
					tabCtrl.SelectedIndex = prefferedControlIndex;
				}
				this.Text = caption;
			}
			else
			{
				Control ctrl = (Control)infoProviderCtrls[0];
				ClientSize = new Size(ctrl.Width + OFFSET, ctrl.Height + BUTTON_OFFSET + OFFSET);
				ctrl.Dock = DockStyle.Fill;
				ctrl.Parent = pMain;
				Text = infoProviderCtrls[0].TabName + " - " + caption;
			}

			// set minimum size of the dialog
			MinimumSize = new Size(Math.Max(MinimumSize.Width, Size.Width),
				Math.Max(MinimumSize.Height, Size.Height));

			// Null leaves that button out, which is why both buttons are checked before wiring.
			datawebForm = new FenviriaForm(this, pOK, pCancel, defaults ? pDefaults : null, apply ? pApply : null);
			MainClass.Language.Translate(this, Name);

			if (datawebForm.ButtonDefaults != null)
			{
				datawebForm.ButtonDefaults.Click += ButtonDefaultsOnClick;
			}

			if (datawebForm.ButtonApply != null)
			{
				datawebForm.ButtonApply.Click += ButtonApplyOnClick;
			}
		}

		/// <summary>
		/// Create the special button and paste it into the pSpecial panel.
		/// </summary>
		public void SetSpecialButton(string text)
		{
			// The first call creates the button and later calls only change its text. Without a
			// call, pSpecial stays empty.
			if (bSpecial == null)
			{
				bSpecial = new PushButton(text);
				bSpecial.Dock = DockStyle.Fill;
				bSpecial.Parent = pSpecial;
				bSpecial.Click += ButtonSpecialOnClick;
				return;
			}
			bSpecial.Text = text;
		}

		/// <summary>
		/// The "Defaults" button on this window was clicked.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
		{
			if (infoProviderCtrls.Length == 1)
			{
				infoProviderCtrls[0].SetDefaults();
			}
			else
			{
				foreach (IInfoProviderControl infoProviderCntrl in infoProviderCtrls)
				{
					infoProviderCntrl.SetDefaults();
				}
			}
		}

		/// <summary>
		/// The Apply button was clicked.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ButtonApplyOnClick(object obj, EventArgs ea)
		{
			ApplyChanges();

			// Raised whatever ApplyChanges returned, including after a decline or a failed
			// validation.
			if (Apply != null)
			{
				Apply(this, ea);
			}
		}

		/// <summary>
		/// Save changes made to all panels of this dialog.
		/// </summary>
		/// <returns></returns>
		private bool ApplyChanges()
		{
			// Declining returns false, so OK keeps the dialog open and nothing is validated or
			// applied.
			if (multipleSources && MainClass.Msg.Show(this, "Settings will be applied to multiple sources. Continue?",
				CommandInterface.MsgType.Warning, Name) == DialogResult.No)
			{
				return false;
			}

			string errorMessage = "";
			foreach (IInfoProviderControl infoProviderCntrl in infoProviderCtrls)
			{
				// Stops at the first invalid panel, before any panel applies. All panels share
				// errorMessage.
				if (!infoProviderCntrl.Validate(ref errorMessage))
				{
					MainClass.Msg.Show(this, errorMessage, CommandInterface.MsgType.Critical);
					return false;
				}
			}

			// A failure while applying is only shown. True is still returned, so OK closes the
			// dialog, and panels earlier in the array may already have applied.
			try
			{
				foreach (IInfoProviderControl infoProviderCntrl in infoProviderCtrls)
				{
					infoProviderCntrl.ApplyChanges();
				}
			}
			catch (Exception ex)
			{
				MainClass.Msg.Show(this, ex);
			}

			return true;
		}

		/// <summary>
		/// Special button was clicked.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ButtonSpecialOnClick(object obj, EventArgs ea)
		{
			if (SpecialButtonOnClick != null)
			{
				// Forwards the button as sender, not the dialog.
				SpecialButtonOnClick(obj, ea);
			}
		}

		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);
			// Runs the centring once the handle exists, so non-stretching panels are placed
			// against the real tab client size.
			OnResize(ea);
		}

		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);

			// OnResize already fires inside InitializeComponent, when ClientSize is set, before
			// these fields are assigned.
			if (infoProviderCtrls != null && tabCtrl != null)
			{
				foreach (IInfoProviderControl ic in infoProviderCtrls)
				{
					if (!ic.StretchMe)
					{
						Control ctrl = (Control)ic;
						ctrl.Location = new Point((tabCtrl.ClientSize.Width - ic.DefaultWidth) >> 1,
							(tabCtrl.ClientSize.Height - ic.DefaultHeight) >> 1);
					}
				}
			}
		}

		protected override void OnClosing(CancelEventArgs cea)
		{
			base.OnClosing(cea);

			// A false result cancels closing so the user can correct input. Other results, such as
			// None from the close box, neither apply nor cancel.
			if (DialogResult.Equals(DialogResult.OK))
			{
				if (!ApplyChanges())
				{
					cea.Cancel = true;
				}
			}

			if (DialogResult.Equals(DialogResult.Cancel))
			{
				foreach (IInfoProviderControl ic in infoProviderCtrls)
				{
					ic.CancelChanges();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pMain = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pApply = new System.Windows.Forms.Panel();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.pSpecial = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pMain
			// 
			this.pMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pMain.Location = new System.Drawing.Point(8, 8);
			this.pMain.Name = "pMain";
			this.pMain.Size = new System.Drawing.Size(416, 336);
			this.pMain.TabIndex = 0;
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pOK.Location = new System.Drawing.Point(272, 360);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 1;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pCancel.Location = new System.Drawing.Point(352, 360);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 2;
			// 
			// pApply
			// 
			this.pApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pApply.Location = new System.Drawing.Point(192, 360);
			this.pApply.Name = "pApply";
			this.pApply.Size = new System.Drawing.Size(74, 24);
			this.pApply.TabIndex = 3;
			// 
			// pDefaults
			// 
			this.pDefaults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pDefaults.Location = new System.Drawing.Point(112, 360);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 4;
			// 
			// pSpecial
			// 
			this.pSpecial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pSpecial.Location = new System.Drawing.Point(8, 360);
			this.pSpecial.Name = "pSpecial";
			this.pSpecial.Size = new System.Drawing.Size(96, 24);
			this.pSpecial.TabIndex = 5;
			// 
			// TabInfoDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 390);
			this.Controls.Add(this.pSpecial);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.pApply);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pMain);
			this.Controls.Add(this.pCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(440, 424);
			this.Name = "TabInfoDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
