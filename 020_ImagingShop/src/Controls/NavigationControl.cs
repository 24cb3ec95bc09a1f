#region Using directives

using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using ViewerControls;

using AppInfo;

using WelmeRa.Controls;

#endregion

namespace ImagingShop.Controls
{
	/// <summary>
	/// Navigation bar with directory browsing and thumbnail zoom.
	/// </summary>	
	public sealed class NavigationControl : UserControl
	{
		#region Fields
		/// <summary>
		/// Standard height for the navigation control.
		/// </summary>
		public const int DEFAULT_HEIGHT = 28;
		/// <summary>
		/// Name of the image stripe file.
		/// </summary>
		public const string FILE_STRIPE = "NavigationStripe.png";
		/// <summary>
		/// Individual image width.
		/// </summary>
		public const int STRIPE_IMAGE_SIZE = 16;
		/// <summary>
		/// Browse directory button index in the image stripe.
		/// </summary>
		public const int STRIPE_INDEX_BROWSE = 0;
		/// <summary>
		/// Larger thumbnails button index in the image stripe.
		/// </summary>
		private const int STRIPE_INDEX_PLUS = 1;
		/// <summary>
		/// Smaller thumbnails button index in the image stripe.
		/// </summary>
		private const int STRIPE_INDEX_MINUS = 2;
		
		/// <summary>
		/// Stripe button panel.
		/// </summary>
		private Panel	pMinus;
		/// <summary>
		/// Panel holding the thumbnail zoom slider, placed between the minus and plus panels.
		/// </summary>
		private Panel	pThumbZoom;
		/// <summary>
		/// Panel holding the larger thumbnails button.
		/// </summary>
		private Panel	pPlus;
		/// <summary>
		/// Navigation button panel.
		/// </summary>
		private Panel	pNavigationCtrl;

		/// <summary>
		/// Container.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Navigation browse button.
		/// </summary>
		private DirectoryBrowseControl	directoryBrowseCtrl;
		/// <summary>
		/// Thumbnail slider.
		/// </summary>		
		private TrackBox					tbThumbZoom;
		/// <summary>
		/// Larger thumbnails button.
		/// </summary>	
		private PushButton					bPlus;
		/// <summary>
		/// Smaller thumbnails button.
		/// </summary>	
		private PushButton					bMinus;
		/// <summary>
		/// To prevent conflict during automatic or manual update.
		/// </summary>
		private bool						updating = false;
		#endregion
		#region Events
		/// <summary>
		/// Occurs when a new place or search result has been selected.
		/// </summary>
		public event FilesTab.DirectoryChangedDelegate	DirectoryChanged;
		/// <summary>
		/// Occurs when thumbnails zoom has changed.
		/// </summary>
		public event EventHandler						ZoomChanged;
		/// <summary>
		/// Occurs when the larger thumbnails button is clicked.
		/// </summary>
		public event EventHandler						ZoomIn;	
		/// <summary>
		/// Occurs when the smaller thumbnails button is clicked.
		/// </summary>
		public event EventHandler						ZoomOut;
		#endregion
		#region Accessors
		/// <summary>
		/// Obtains or defines thumbnails zoom.
		/// </summary>
		/// <value>Zoom.</value>
		public int Zoom
		{
			// The slider holds a double, so the getter truncates toward zero; a value of 63.9
			// reads back as 63.
			get{return (int)tbThumbZoom.Value;}
			// Setting the value here is not guarded by the updating flag, so it raises ZoomChanged
			// like a user change would.
			set{tbThumbZoom.Value = Convert.ToDouble(value);}
		}
		#endregion
		
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public NavigationControl()
		{
			// Designer layout
			InitializeComponent();
			// 16x48 navigation stripe
			SafeLoader		spLoader = new SafeLoader();  			
			// One 16 pixel wide image list is shared by the browse control and both zoom buttons,
			// which pick their icon by stripe index.
			ImageList		ilStripe = spLoader.LoadImageList(Application.StartupPath + "\\Data\\" + FILE_STRIPE, STRIPE_IMAGE_SIZE);
			// Only the loader reference is dropped; the image list it returned stays in use by the
			// child controls.
			spLoader = null;
			// Browse control
			directoryBrowseCtrl = new DirectoryBrowseControl(ilStripe);
			// Each created control fills its designer panel, so the panels alone decide layout and
			// anchoring.
			directoryBrowseCtrl.Dock = DockStyle.Fill;
			directoryBrowseCtrl.Parent = pNavigationCtrl;
			directoryBrowseCtrl.Visible = true;
			// + -
			bPlus = new PushButton("", ilStripe, STRIPE_INDEX_PLUS, false);
			// The button captions start empty and are filled by Translate, which must run after
			// both buttons exist.
			bMinus = new PushButton("", ilStripe, STRIPE_INDEX_MINUS, false);
			bPlus.Dock = DockStyle.Fill;
			bPlus.Parent = pPlus;
			bMinus.Dock = DockStyle.Fill;
			bMinus.Parent = pMinus;
			// Trackbox
			tbThumbZoom = new TrackBox();
			tbThumbZoom.Dock = DockStyle.Fill;
			// The upper bound is fixed at 256 while the lower bound comes later from
			// UpdateThumbnailZoom.
			tbThumbZoom.Maximum = 256;
			tbThumbZoom.Parent = pThumbZoom;
			// Round is set to 0 so the slider presumably yields whole values that match the int
			// Zoom property.
			tbThumbZoom.Round = 0;
			// Translate
			Translate();
			// Events
			directoryBrowseCtrl.DirectoryChanged	+= DirectoryBrowseControlOnDirectoryChanged;
			// Handlers are attached after the initial setup so construction and translation raise
			// no events.
			bPlus.Click								+= ButtonPlusOnClick;
			bMinus.Click							+= ButtonMinusOnClick;
			// The trackbox raises ValueChanged both for user drags and for programmatic updates;
			// the handler tells them apart with the updating flag.
			tbThumbZoom.ValueChanged				+= TrackBoxThumbZoomOnValueChanged;
		}
		#endregion

		#region Appearance
		/// <summary>
		/// Translates the control.
		/// </summary>
		public void Translate()
		{
			// Name is passed as the translation context, so it must stay "NavigationControl" for
			// the lookups to match.
			bPlus.Text = MainClass.Language.Translate("Larger Thumbnails", Name);
			bMinus.Text = MainClass.Language.Translate("Smaller Thumbnails", Name);
			directoryBrowseCtrl.Translate();
		}		
		#endregion
		#region Update
		/// <summary>
		/// Updates current directory.
		/// </summary>
		/// <param name="path">New directory.</param>
		public void UpdateDirectory(string path)
		{
			// The flag suppresses DirectoryChanged while the parent pushes a directory in, which
			// avoids echoing the change back.
			updating = true;
			directoryBrowseCtrl.Directory = path;
			updating = false;
		}
		/// <summary>
		/// Updates thumbnail size.
		/// </summary>
		/// <param name="minZoom">Minimum thumbnail size.</param>
		/// <param name="zoom">Thumbnail size.</param>
		public void UpdateThumbnailZoom(int minZoom, int zoom)
		{
			// Minimum is set before Value so a zoom below the old minimum is not rejected or
			// clamped first.
			updating = true;
			tbThumbZoom.Minimum = minZoom;
			tbThumbZoom.Value = zoom;
			updating = false;
		}
		#endregion
		#region Events Handling Methods
		/// <summary>
		/// Handles the DirectoryChanged event of the BrowseControl control.
		/// </summary>
		/// <param name="path">Current path.</param>
		private void DirectoryBrowseControlOnDirectoryChanged(object obj, string path)
		{
			// Can exit
			if (updating) return;
			// Inform parent
			PerformDirectoryChanged(path);
		}
		/// <summary>
		/// Handles the Thumbnail Zoom In event of the Plus control.
		/// </summary>
		/// <param name="obj">Object sending the event.</param>
		/// <param name="ea">Event arguments.</param>
		private void ButtonPlusOnClick(object obj, EventArgs ea)
		{
			// Both zoom buttons forward the button as sender, not this control.
			if (ZoomIn != null) ZoomIn(obj, ea);
		}
		/// <summary>
		/// Handles the Thumbnail Zoom Out event of the Minus control.
		/// </summary>
		/// <param name="obj">Object sending the event.</param>
		/// <param name="ea">Event arguments.</param>
		private void ButtonMinusOnClick(object obj, EventArgs ea)
		{
			if (ZoomOut != null) ZoomOut(obj, ea);
		}
		/// <summary>
		/// Handles the ValueChanged event of the trackbox thumbnail zoom control.
		/// </summary>
		/// <param name="obj">Object sending the event.</param>
		/// <param name="ea">Event arguments.</param>
		private void TrackBoxThumbZoomOnValueChanged(object obj, EventArgs ea)
		{
			// Can exit
			if (updating) return;
			// Inform parent
			if (ZoomChanged != null) ZoomChanged(this, EventArgs.Empty);
		}
		#endregion
		#region Events Performing Methods
		/// <summary>
		/// Fires the Directory Changed event.
		/// </summary>
		/// <param name="path">Current directory.</param>
		private void PerformDirectoryChanged(string path)
		{
			// Event firing
			if (DirectoryChanged != null) DirectoryChanged(this, path);
		}
		#endregion
		#region Other Methods

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only designer components are disposed here; the child controls are released through
			// the Controls collection by the base class.
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pMinus = new Panel();
			this.pThumbZoom = new Panel();
			this.pPlus = new Panel();
			this.pNavigationCtrl = new Panel();
			this.SuspendLayout();
			// 
			// pMinus
			// 
			this.pMinus.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pMinus.Location = new Point(104, 4);
			this.pMinus.Name = "pMinus";
			this.pMinus.Size = new Size(20, 20);
			this.pMinus.TabIndex = 2;
			// 
			// pThumbZoom
			// 
			this.pThumbZoom.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pThumbZoom.Location = new Point(128, 4);
			this.pThumbZoom.Name = "pThumbZoom";
			this.pThumbZoom.Size = new Size(64, 20);
			this.pThumbZoom.TabIndex = 3;
			// 
			// pPlus
			// 
			this.pPlus.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.pPlus.Location = new Point(200, 4);
			this.pPlus.Name = "pPlus";
			this.pPlus.Size = new Size(20, 20);
			this.pPlus.TabIndex = 4;
			// 
			// pNavigationCtrl
			// 
			this.pNavigationCtrl.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
			this.pNavigationCtrl.Location = new Point(4, 4);
			this.pNavigationCtrl.Name = "pNavigationCtrl";
			this.pNavigationCtrl.Size = new Size(92, 20);
			this.pNavigationCtrl.TabIndex = 5;
			// 
			// NavigationControl
			// 
			this.Controls.AddRange(new Control[]
									   {
											this.pNavigationCtrl,
											this.pPlus,
											this.pThumbZoom,
											this.pMinus
									   });
			this.Name = "NavigationControl";
			this.Size = new Size(224, NavigationControl.DEFAULT_HEIGHT);
			this.ResumeLayout(false);
		}
		#endregion

		#endregion
	}

}
