/*
 * Shows image thumbnails so the user can set how many copies of each to produce, and can rotate
 * the selected ones. The constructor fills a multi-select thumbnail grid from the given collection
 * and hosts push buttons inside the designer's placeholder panels. Every count button routes
 * through ChangeCounts, which edits Copies on the selected thumbnails and then raises Updated.
 * IsValid checks the same Copies values to decide whether any image is chosen.
 */
namespace ImagingShop.Dialogs
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;

	using ImagingShop.Controls;

	public sealed class ImageSelectionControl : UserControl, ImagingShop.Dialogs.IDialogControl
	{
		private const int	DEFAULT_WIDTH  = 528;
		private const int	DEFAULT_HEIGHT = 432;

		private const string FILE_ICON_PRINT = "Dialog.Print.ico";
		private const string FONT_COPY_FAMILY = "Tahoma";
		private const float FONT_COPY_SIZE = 24;
        
		private System.Windows.Forms.Panel pThumbnails;
		private System.Windows.Forms.Panel pMinus5;
		private System.Windows.Forms.Panel pMinus;
		private System.Windows.Forms.Panel pPlus;
		private System.Windows.Forms.Panel pPlus5;
		private System.Windows.Forms.TextBox tbCustom;
		private System.Windows.Forms.Panel pSet;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pRotate;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region IDialogControl Members

		public string Caption
		{
			get { return MainClass.Language.Translate("Image Selection", Name); }
		}

		public int DefaultWidth
		{
			get { return DEFAULT_WIDTH; }
		}

		public int DefaultHeight
		{
			get { return DEFAULT_HEIGHT; }
		}

		public bool AllowResize
		{
			// Resizing works because the designer anchors the grid panel on all four sides and the
			// bottom-row controls to the bottom edge.
			get { return true; }
		}

		public Icon Icon
		{
			get 
			{
				global::ViewerControls.SafeLoader loader = new global::ViewerControls.SafeLoader();
				// Each read of Icon creates a new loader and loads a new Icon from the Data folder
				// under the startup path.
				Icon icon = loader.LoadIcon( Application.StartupPath + @"\Data\" + FILE_ICON_PRINT);
				loader = null;

				return icon;
			}
		}

		public bool IsValid
		{
			get 
			{
				// Returns true at the first thumbnail whose Copies is nonzero and false for an
				// empty collection, so any negative count also counts as valid.
				ThumbnailCollection thumbnails = thumbnailCtrl.Thumbnails;
				foreach (PrintThumbnail thumb in thumbnails)
					if (thumb.Copies != 0)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Backing delegate for Updated. The accessors lock on this instance while combining, and
		/// ChangeCounts invokes it.
		/// </summary>
		private EventHandler bt;
		public event EventHandler Updated
		{
			add 
			{ 
				lock (this)
					this.bt += value;
			}
			remove 
			{
				lock (this)
					this.bt -= value;
			}
		}

		#endregion

		private ThumbnailControl thumbnailCtrl;
        
		public ImageSelectionControl( ThumbnailCollection printThumbnails )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// One Font instance is shared by every thumbnail that lacks one, and thumbnails that
			// already have a font keep it.
			Font fontCopies = new Font(FONT_COPY_FAMILY, FONT_COPY_SIZE);
			foreach (PrintThumbnail thumb in printThumbnails)
				if ( thumb.FntCopy == null )
				 {
					thumb.FntCopy = fontCopies;
				 }
			thumbnailCtrl = new ThumbnailControl();
			thumbnailCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			// The grid fills pThumbnails, so it grows with the panel's four-sided anchoring.
			thumbnailCtrl.Parent = this.pThumbnails;
			thumbnailCtrl.SelectionMode = ThumbnailSelectionMode.Multi;
			thumbnailCtrl.Thumbnails = printThumbnails;

			WelmeRa.Controls.PushButton btn=new WelmeRa.Controls.PushButton("-5");
			btn.Dock = DockStyle.Fill;
			btn.Parent = pMinus5;
			
			WelmeRa.Controls.PushButton btnr=new WelmeRa.Controls.PushButton("-1");
			btnr.Dock = DockStyle.Fill;
			btnr.Parent = pMinus;

			WelmeRa.Controls.PushButton btnp=new WelmeRa.Controls.PushButton("+1");
			btnp.Dock = DockStyle.Fill;
			btnp.Parent = pPlus;

			WelmeRa.Controls.PushButton btnpp=new WelmeRa.Controls.PushButton("+5");
			btnpp.Dock = DockStyle.Fill;
			btnpp.Parent = pPlus5;

			WelmeRa.Components.NumberValidator copiesValidator = new WelmeRa.Components.NumberValidator
				(
					MainClass.Language.Translate("Insert valid number", Name) + " (0-999)",
					MainClass.Language.Translate("Invalid number, should be", Name) + " (0-999)"
				);
			// Limits typed counts to whole numbers from 0 to 999.
			copiesValidator.Minimum = 0; copiesValidator.Maximum = 999; copiesValidator.Round = 0;
			WelmeRa.Components.TextBoxValidator tbVal=new WelmeRa.Components.TextBoxValidator();
			// ButtonSetOnClick casts tbCustom.Tag back to NumberValidator, so it expects this call
			// to leave the validator there.
			tbVal.SetValidator(tbCustom,copiesValidator);

			WelmeRa.Controls.PushButton btns=new WelmeRa.Controls.PushButton("Set");
			btns.Dock = DockStyle.Fill;
			btns.Parent = pSet;

			WelmeRa.Controls.PushButton btnRotate=new WelmeRa.Controls.PushButton("Rotate");
			btnRotate.Dock = DockStyle.Fill;
			btnRotate.Parent = pRotate;

			MainClass.Language.Translate(this, Name);

			btn.Click+=new EventHandler(ButtonMinus5OnClick);
			btnr.Click+=new EventHandler(ButtonMinusOnClick);
			btnp.Click+=new EventHandler(ButtonPlusOnClick);
			btnpp.Click+=new EventHandler(ButtonPlus5OnClick);
			btns.Click+=new EventHandler(ButtonSetOnClick);
			btnRotate.Click+=new EventHandler(ButtonRotateOnClick);
		}

		/// <summary>
		/// Nothing is stored here, because the counts live on the thumbnails themselves.
		/// </summary>
		public void	SaveSettings()
		{
		}

		//---------------- Event Handlers ----------------
		private void ButtonMinus5OnClick(object obj, EventArgs ea )
		{
			ChangeCounts(-5, true);
		}
		private void ButtonMinusOnClick(object obj, EventArgs ea )
		{
			ChangeCounts(-1, true);
		}
		private void ButtonPlusOnClick(object obj, EventArgs ea )
		{
			ChangeCounts(1, true);
		}
		private void ButtonPlus5OnClick(object obj, EventArgs ea )
		{
			ChangeCounts(5, true);
		}
		private void ButtonSetOnClick(object obj, EventArgs ea )
		{
			// Replaces rather than adds. For example, text "12" sets every selected thumbnail to
			// 12 copies.
			ChangeCounts((int)((WelmeRa.Components.NumberValidator)tbCustom.Tag).GetCorrectValue(tbCustom.Text), false);
		}
		private void ButtonRotateOnClick(object obj, EventArgs ea)
		{
			ThumbnailCollection thumbnails = thumbnailCtrl.SelectedThumbnails;
			// Unlike count changes, rotating does not raise Updated.
			foreach (PrintThumbnail thumb in thumbnails)
				thumb.Rotate();
		}

		/// <summary>
		/// When relative is true, val is added to each selected count, so a thumbnail at 3 becomes
		/// 8 after the +5 button. Otherwise every selected count is set to val.
		/// </summary>
		private void ChangeCounts( int val, bool relative )
		{
			ThumbnailCollection thumbnails = thumbnailCtrl.SelectedThumbnails;
			if (relative)
			{
				foreach (PrintThumbnail thumb in thumbnails)
					thumb.Copies += val;
			}
			else
			{
				foreach (PrintThumbnail thumb in thumbnails)
					thumb.Copies = val;
			}
			// Raised after every call, even when nothing is selected, so listeners can re-read
			// IsValid.
			if ( bt != null ) bt(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The thumbnail control is told to stop updating before the designer components
				// and the base control are disposed.
				thumbnailCtrl.StopUpdating(false);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pThumbnails = new System.Windows.Forms.Panel();
			this.pMinus5 = new System.Windows.Forms.Panel();
			this.pMinus = new System.Windows.Forms.Panel();
			this.pPlus = new System.Windows.Forms.Panel();
			this.pPlus5 = new System.Windows.Forms.Panel();
			this.tbCustom = new System.Windows.Forms.TextBox();
			this.pSet = new System.Windows.Forms.Panel();
			this.pRotate = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pThumbnails
			// 
			this.pThumbnails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pThumbnails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pThumbnails.Location = new System.Drawing.Point(8, 8);
			this.pThumbnails.Name = "pThumbnails";
			this.pThumbnails.Size = new System.Drawing.Size(512, 384);
			this.pThumbnails.TabIndex = 0;
			// 
			// pMinus5
			// 
			this.pMinus5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pMinus5.Location = new System.Drawing.Point(80, 400);
			this.pMinus5.Name = "pMinus5";
			this.pMinus5.Size = new System.Drawing.Size(48, 24);
			this.pMinus5.TabIndex = 1;
			// 
			// pMinus
			// 
			this.pMinus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pMinus.Location = new System.Drawing.Point(136, 400);
			this.pMinus.Name = "pMinus";
			this.pMinus.Size = new System.Drawing.Size(48, 24);
			this.pMinus.TabIndex = 2;
			// 
			// pPlus
			// 
			this.pPlus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pPlus.Location = new System.Drawing.Point(200, 400);
			this.pPlus.Name = "pPlus";
			this.pPlus.Size = new System.Drawing.Size(48, 24);
			this.pPlus.TabIndex = 3;
			// 
			// pPlus5
			// 
			this.pPlus5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pPlus5.Location = new System.Drawing.Point(256, 400);
			this.pPlus5.Name = "pPlus5";
			this.pPlus5.Size = new System.Drawing.Size(48, 24);
			this.pPlus5.TabIndex = 4;
			// 
			// tbCustom
			// 
			this.tbCustom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbCustom.Location = new System.Drawing.Point(328, 400);
			this.tbCustom.Name = "tbCustom";
			this.tbCustom.Size = new System.Drawing.Size(40, 20);
			this.tbCustom.TabIndex = 5;
			this.tbCustom.Text = "";
			// 
			// pSet
			// 
			this.pSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pSet.Location = new System.Drawing.Point(392, 400);
			this.pSet.Name = "pSet";
			this.pSet.Size = new System.Drawing.Size(48, 24);
			this.pSet.TabIndex = 6;
			// 
			// pRotate
			// 
			this.pRotate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pRotate.Location = new System.Drawing.Point(448, 400);
			this.pRotate.Name = "pRotate";
			this.pRotate.Size = new System.Drawing.Size(74, 24);
			this.pRotate.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 400);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 8;
			this.label1.Text = "Copies:";
			// 
			// ImageSelectionControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pRotate);
			this.Controls.Add(this.pSet);
			this.Controls.Add(this.tbCustom);
			this.Controls.Add(this.pPlus5);
			this.Controls.Add(this.pPlus);
			this.Controls.Add(this.pMinus);
			this.Controls.Add(this.pMinus5);
			this.Controls.Add(this.pThumbnails);
			this.Name = "ImageSelectionControl";
			this.Size = new System.Drawing.Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
