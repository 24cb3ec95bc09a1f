/*
 * Shows an image command's effect as a side-by-side preview, with the input picture on the left,
 * the processed result on the right, and a bar of view tools, presets and a progress track box.
 * The constructor attaches the command control, fills the preset list, builds the two image boxes
 * and the buttons, and cross-links the boxes so that tool, view, stretch, zoom and scroll-bar
 * changes in one are mirrored in the other. Each value change from the command control stamps
 * dtStart and resets workState to None. Every timer tick calls Proof, which starts an asynchronous
 * job on copies of the input bitmaps once more than a second has passed in state None. Start must
 * be called before the timer runs, view controls stay disabled until the public EnableControls is
 * called, and SaveSettings writes the combo's presets back to the command.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AppInfo;
using CommandInterface;
using CommandInterface.Tools;
using WelmeRa.Controls;
using ImagingShop.Commands;
using ImagingShop.Services;
using Pictures;
using ViewerControls;

namespace ImagingShop.Dialogs
{
	public sealed class PreviewControl: UserControl
	{
		#region Statics

		/// <summary>
		/// Used by the CommandControl setter: the width is the larger of this and the command
		/// control's width, and the height is this plus the command control's height.
		/// </summary>
		private const int MINIMUM_WIDTH = 400;
		private const int MINIMUM_HEIGHT = 328;

		/// <summary>
		/// Milliseconds between timer ticks, and each tick checks whether a proof can start.
		/// </summary>
		private const int INTERVAL_TIMER = 500;
		/// <summary>
		/// Quiet period in milliseconds that must pass after the last value change before Proof
		/// starts a job.
		/// </summary>
		private const int INTERVAL_RESTART = 1000;

		#endregion

		#region Attributes

		private Panel pPresets;

		private Panel pCancel;
		private Panel pOK;
		private Panel pSetDefaults;
		private ComboBox cbPresets;
		private Panel pRemovePreset;
		private Panel pSavePreset;

		private Panel pPreview;
		private Panel pOutput;
		private Panel pInput;

		private Panel pPercentage;

		private Panel pTools;

		private Panel pProof;
		private Panel pPan;
		private Panel pColor;
		private Panel pRandomizeParams;
		private Panel pPickColor;
		private Panel pShowScrollBars;
		private Panel pStretchImage;
		private Panel pOriginalSize;
		private Panel pZoomOut;
		private Panel pZoomIn;
		private Panel pZoom;

		private System.ComponentModel.Container components;
		/// <summary>
		/// Backing delegate for the UpdateCaption event.
		/// </summary>
		private EventHandler ap;

		/// <summary>
		/// Source pictures; index 0 is shown first and the context-menu item indices select among
		/// them.
		/// </summary>
		private Picture[] input;

		private Job currentJob;

		private IImageCommandControl commandControl;

		/// <summary>
		/// Set in the CommandControl setter and returned by the MinimumSize override.
		/// </summary>
		private Size minimumSize;

		private TrackBox tbPercentage;
		private ImageBox ibInput;
		private ImageBox ibOutput;
		private PushButton btnPan;
		private PushButton btnZoom;
		private PushButton btnStretchImage;
		private PushButton btnShowScrollBars;
		private PushButton btnPickColor;

		private PanTool toolPan = new PanTool();
		private ZoomTool toolZoom = new ZoomTool(MainClass.Language, MainClass.Settings);
		private DropperTool toolDropper = new DropperTool();
		/// <summary>
		/// Held in fields so that the same delegate instances can be removed and re-added around
		/// mirrored updates.
		/// </summary>
		private ImageBox.StretchChangedDelegate ehStretchChanged;
		private EventHandler ehZoomChanged;

		private Picture picOutput = new Picture();

		private Timer timer;
		/// <summary>
		/// Starts at construction time, so even the first proof waits the INTERVAL_RESTART quiet
		/// period.
		/// </summary>
		private DateTime dtStart = DateTime.Now;
		/// <summary>
		/// None lets Proof start a job, and Proof switches it to Working so later ticks do nothing
		/// until it is reset.
		/// </summary>
		private PreviewWorkState workState;

		#endregion

		#region Properties

		public Panel PanelOK
		{
			get
			{
				return pOK;
			}
		}

		public Panel PanelCancel
		{
			get
			{
				return pCancel;
			}
		}

		public ImageBox ImageBoxInput
		{
			get
			{
				return ibInput;
			}
		}

		public ImageBox ImageBoxOutput
		{
			get
			{
				return ibOutput;
			}
		}

		public Picture PictureOutput
		{
			get
			{
				return picOutput;
			}
		}

		public string TrackBoxText
		{
			get
			{
				return tbPercentage.Text;
			}
			set
			{
				tbPercentage.Text = value;
			}
		}

		public double TrackBoxPercentage
		{
			get
			{
				return tbPercentage.Value;
			}
			set
			{
				tbPercentage.Value = value;
			}
		}

		public PreviewWorkState WorkState
		{
			get
			{
				return workState;
			}
			set
			{
				workState = value;
			}
		}

		public Timer Timer
		{
			get
			{
				return timer;
			}
		}

		private IImageCommandControl CommandControl
		{
			get
			{
				return commandControl;
			}
			set
			{
				// Parents the control, loads its presets and builds the combo so that index 0 is
				// always the default preset; SaveSettings, ButtonRemovePresetOnClick and
				// ButtonSetDefaultsOnClick rely on that position.
				commandControl = value;
				Control ctrlCommandControl = (Control) commandControl;

				ctrlCommandControl.Parent = this;
				commandControl.Command.LoadPresets();
				commandControl.UpdateView();
				cbPresets.BeginUpdate();
				Preset pDefault = commandControl.Command.DefaultPreset;
				// Renames the command's default preset object itself to the translated text, keyed
				// by this control's Name.
				pDefault.Name = MainClass.Language.Translate("default", Name);
				cbPresets.Items.Add(pDefault);
				foreach(Preset p in commandControl.Command.Presets)
				{
					// The preset named "last used" is kept out of the combo, so SaveSettings does
					// not write it back.
					if(p.Name != "last used")
						cbPresets.Items.Add(p);
				}
				// In the constructor the SelectedIndexChanged handler is not attached yet, so
				// selecting index 0 here does not apply the preset.
				if(cbPresets.Items.Count > 0)
					cbPresets.SelectedIndex = 0;
				cbPresets.EndUpdate();

				// Example: a command control of 300×120 gives max(300, 400) × (328 + 120), which
				// is 400×448.
				minimumSize = new Size(Math.Max(ctrlCommandControl.Width, MINIMUM_WIDTH), MINIMUM_HEIGHT + ctrlCommandControl.Height);

				// Relays out now that the command control's height is known.
				OnResize(EventArgs.Empty);
			}	// set CommandControl
		}	// CommandControl

		public override Size MinimumSize
		{
			get
			{
				return minimumSize;
			}
		}

		#endregion

		#region Events

		public event EventHandler UpdateCaption
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ap += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ap -= value;
			}
		}	// event EventHandler UpdateCaption

		#endregion

		#region Methods

		/// <summary>
		/// Order matters: InitializeComponent must create the panels before CommandControl is set,
		/// and CommandControl must be set before the buttons read commandControl; input must hold
		/// at least one picture.
		/// </summary>
		public PreviewControl(Picture[] input, string[] names, IImageCommandControl commandCtrl, Job currentJob)
		{
			// Required designer variable.
			//
			InitializeComponent();

			// Preview data.
			//
			this.input = input;

			this.currentJob = currentJob;

			// Create image list
			//
			var prevImgList = new PreviewImageList();

			// Set command control.
			//
			CommandControl = commandCtrl;

			// Load settings.
			//
			var showScrollBars = (bool)MainClass.Settings.GetItemValue(Name, "ShowScrollBars", typeof(bool), false);

			ibInput = new ImageBox() {
				CurrentTool = toolPan,
				Dock = DockStyle.Fill,
				Parent = pInput,
				Picture = input[0],
				ShowScrollBars = showScrollBars,
				Stretched = true };

			// A picture-switching menu is added only when more than one name is given; each item's
			// position must match an entry in input.
			if(names != null && names.Length > 1)
			{
				MenuItem[] mi = new MenuItem[names.Length];
				EventHandler eh = MenuOnClick;
				for(int i = 0; i < mi.Length; i++)
					mi[i] = new MenuItem(names[i], eh);
				ibInput.ContextMenu = new ContextMenu(mi);
			}

			ibOutput = new ImageBox() {
				CurrentTool = toolPan,
				Dock = DockStyle.Fill,
				Parent = pOutput,
				ShowScrollBars = showScrollBars,
				Stretched = true};

			// The final argument is true only for the buttons whose Pushed state the handlers
			// later read as a toggle (Zoom, Stretch Image, Show Scroll Bars, Pick Color).
			btnPan = new PushButton("Pan", prevImgList.ImageList, prevImgList.ImageListDisabled, 0, false) {
				Dock = DockStyle.Fill,
				Parent = pPan};

			PushButton btnZoomIn = new PushButton("Zoom In", prevImgList.ImageList, prevImgList.ImageListDisabled, 1, false) {
				Dock = DockStyle.Fill,
				Parent = pZoomIn};

			PushButton btnZoomOut = new PushButton("Zoom Out", prevImgList.ImageList, 2, false) {
				Dock = DockStyle.Fill,
				Parent = pZoomOut};

			btnZoom = new PushButton("Zoom", prevImgList.ImageList, 3, true) {
				Dock = DockStyle.Fill,
				Parent = pZoom};

			PushButton btnOriginalSize = new PushButton("Original Size", prevImgList.ImageList, prevImgList.ImageListDisabled, 4, false) {
				Dock = DockStyle.Fill,
				Parent = pOriginalSize};

			btnStretchImage = new PushButton("Stretch Image", prevImgList.ImageList, prevImgList.ImageListDisabled, 5, true) {
				Dock = DockStyle.Fill,
				Parent = pStretchImage};
			// Starts pushed to match the boxes, which are created with Stretched = true.
			btnStretchImage.Pushed = true;

			btnShowScrollBars = new PushButton("Show Scroll Bars", prevImgList.ImageList, prevImgList.ImageListDisabled, 6, true) {
				Dock = DockStyle.Fill,
				Parent = pShowScrollBars,
				Pushed = showScrollBars };

			btnPickColor = new PushButton("Pick Color", prevImgList.ImageList, prevImgList.ImageListDisabled, 7, true) {
				Dock = DockStyle.Fill,
				Parent = pPickColor};

			// Only command controls with settable values can be randomized.
			PushButton btnRandomizeParams = new PushButton("Randomize Parameters", prevImgList.ImageList, prevImgList.ImageListDisabled, 8, false) {
				Dock = DockStyle.Fill,
				Enabled = commandControl is IImageCommandControlValues,
				Parent = pRandomizeParams };

			// These locals share names with the panel fields, so the fields are reached through
			// this.
			PushButton pProof = new PushButton("Proof", prevImgList.ImageList, prevImgList.ImageListDisabled, 9, false) {
				Dock = DockStyle.Fill,
				Parent = this.pProof};

			PushButton pSavePreset = new PushButton("Save Preset", prevImgList.ImageList, prevImgList.ImageListDisabled, 10, false) {
				Dock = DockStyle.Fill,
				Parent = this.pSavePreset};

			PushButton pRemovePreset = new PushButton("Remove Preset", prevImgList.ImageList, prevImgList.ImageListDisabled, 11, false) {
				Dock = DockStyle.Fill,
				Parent = this.pRemovePreset};

			PushButton pSetDefaults = new PushButton("Set Defaults", prevImgList.ImageList, prevImgList.ImageListDisabled, 12, false) {
				Dock = DockStyle.Fill,
				Parent = this.pSetDefaults};

			tbPercentage = new TrackBox() {
				DisplayMode = TrackBoxDisplayMode.Message,
				Editable = false,
				Parent = this.pPercentage};

			// Created stopped; Start begins the ticks.
			timer = new Timer() {
				Interval = INTERVAL_TIMER };
			timer.Tick += TimerOnTick;

			ehStretchChanged = ImageBoxOnStretchChanged;
			ehZoomChanged = ImageBoxOnZoomChanged;

			// Register events.
			//
			ibInput.ShowScrollBarsChanged += ImageBoxOnShowScrollBarsChanged;
			// Each box forwards its tool and view changes to the other box's Change methods, so
			// acting on ibInput alone updates both.
			ibInput.ToolChanged += ibOutput.ChangeTool;
			ibInput.ViewChanged += ibOutput.ChangeView;

			ibOutput.ShowScrollBarsChanged += ImageBoxOnShowScrollBarsChanged;
			ibOutput.ToolChanged += ibInput.ChangeTool;
			ibOutput.ViewChanged += ibInput.ChangeView;

			AddImageBoxHandlers();

			pColor.Click += PanelColorOnClick;

			toolDropper.ColorPicked += DropperToolOnColorPicked;
			toolZoom.ZoomSelected += ZoomToolOnZoomSelected;

			btnPan.Click += ButtonPanOnClick;
			btnZoomIn.Click += ButtonZoomInOnClick;
			btnZoomOut.Click += ButtonZoomOutOnClick;
			btnZoom.Click += ButtonZoomOnClick;
			btnOriginalSize.Click += ButtonOriginalSizeOnClick;
			btnStretchImage.Click += ButtonStretchImageOnClick;
			btnShowScrollBars.Click += ButtonShowScrollBarsOnClick;
			btnPickColor.Click += ButtonPickColorOnClick;
			btnRandomizeParams.Click += ButtonRandomizeParamsOnClick;
			pProof.Click += ButtonProofOnClick;

			cbPresets.SelectedIndexChanged += ComboBoxPresetsOnSelectedIndexChanged;
			pSavePreset.Click += ButtonSavePresetOnClick;
			pRemovePreset.Click += ButtonRemovePresetOnClick;
			pSetDefaults.Click += ButtonSetDefaultsOnClick;

			if(commandCtrl is IImageCommandControlValues)
				((IImageCommandControlValues) commandCtrl).ValueChanged += CommandControlOnValueChanged;

			// View controls stay disabled until the owner calls EnableControls.
			DisableControls();

			if(commandCtrl is IImageCommandControlAllowColorPickChanged)
			{
				((IImageCommandControlAllowColorPickChanged) commandCtrl).AllowColorPickChanged += CommandControlOnAllowColorPickChanged;
				// Runs once so that the colour swatch, the pick button and the current tool match
				// the control's starting state.
				CommandControlOnAllowColorPickChanged(commandCtrl, EventArgs.Empty);
			}
		}	// PreviewControl

		/// <summary>
		/// Performs translation. (Language)
		/// </summary>
		public void Translate()
		{
			MainClass.Language.Translate(this, Name);
		}	// Translate

		/// <summary>
		/// Starts the working timer.
		/// </summary>
		public void Start()
		{
			timer.Start();
		}	// Start

		/// <summary>
		/// Re-enables only what DisableControls turns off; the colour, randomize, proof and preset
		/// controls are not touched by either method.
		/// </summary>
		public void EnableControls()
		{
			ibInput.Enabled = true;
			ibOutput.Enabled = true;

			pPan.Enabled = true;
			pZoomIn.Enabled = true;
			pZoomOut.Enabled = true;
			pZoom.Enabled = true;
			pOriginalSize.Enabled = true;
			pStretchImage.Enabled = true;
			pShowScrollBars.Enabled = true;
		}	// EnableControls

		public void SaveSettings()
		{
			// Save presets.
			//
			commandControl.Command.Presets.Clear();
			// Starts at 1 to skip the default preset, so the saved list is exactly the user
			// presets in combo order.
			for(int i = 1; i < cbPresets.Items.Count; i++)
				commandControl.Command.Presets.Add((Preset) cbPresets.Items[i]);
			commandControl.Command.SavePresets();
		}	// SaveSettings

		private void PerformUpdateCaption()
		{
			if(ap != null)
				ap(this, EventArgs.Empty);
		}	// PerformUpdateCaption

		/// <summary>
		/// Used with RemoveImageBoxHandlers to silence stretch and zoom handlers while one box
		/// pushes its state to the other, so the mirrored change does not bounce back.
		/// </summary>
		private void AddImageBoxHandlers()
		{
			ibInput.StretchChanged += ehStretchChanged;
			ibOutput.StretchChanged += ehStretchChanged;
			ibInput.ZoomChanged += ehZoomChanged;
			ibOutput.ZoomChanged += ehZoomChanged;
		}	// AddImageBoxHandlers

		private void RemoveImageBoxHandlers()
		{
			ibInput.StretchChanged -= ehStretchChanged;
			ibOutput.StretchChanged -= ehStretchChanged;
			ibInput.ZoomChanged -= ehZoomChanged;
			ibOutput.ZoomChanged -= ehZoomChanged;
		}	// RemoveImageBoxHandlers

		private void MenuOnClick(object obj, EventArgs ea)
		{
			// The clicked item's position in the menu is used as the index into input.
			ibInput.Picture = input[((MenuItem) obj).Index];
		}	// MenuOnClick

		private void ImageBoxOnStretchChanged(object obj, StretchChangeReason reason)
		{
			// Detached first so that setting Stretched on the other box cannot re-enter this
			// handler.
			RemoveImageBoxHandlers();

			var ib = (ImageBox) obj;

			btnStretchImage.Pushed = ib.Stretched;
			// Stretch is copied to the other box only for Zoom changes. Other stretch
			// changes reach the other box through the ViewChanged link wired in the constructor.
			if(reason == StretchChangeReason.Zoom)
			{
				if(ib == ibInput)
					ibOutput.Stretched = ib.Stretched;
				else
					ibInput.Stretched = ib.Stretched;
			}
			AddImageBoxHandlers();
		}	// ImageBoxOnStretchChanged

		/// <summary>
		/// Keeps the toggle button in step and copies the scroll-bar setting to the other box.
		/// </summary>
		private void ImageBoxOnShowScrollBarsChanged(object obj, EventArgs ea)
		{
			var ib = (ImageBox) obj;

			btnShowScrollBars.Pushed = ib.ShowScrollBars;
			if(ib == ibInput)
				ibOutput.ChangeShowScrollBars(ib.ShowScrollBars);
			else
				ibInput.ChangeShowScrollBars(ib.ShowScrollBars);
		}	// ImageBoxOnShowScrollBarsChanged

		private void ImageBoxOnZoomChanged(object obj, EventArgs ea)
		{
			// Detached so the other box's ChangeZoom does not call back into this handler.
			RemoveImageBoxHandlers();

			var ib = (ImageBox) obj;

			// A stretched box fits its own panel, so a zoom level is copied only when the changed
			// box is not stretched.
			if(!ib.Stretched)
			{
				if(ib == ibInput)
					ibOutput.ChangeZoom(ib.ZoomInt);
				else
					ibInput.ChangeZoom(ib.ZoomInt);
			}
			AddImageBoxHandlers();

			PerformUpdateCaption();
		}	// ImageBoxOnZoomChanged

		private void PanelColorOnClick(object obj, EventArgs ea)
		{
			// The swatch opens a colour dialog only for command controls that accept picked
			// colours.
			if(!(commandControl is IImageCommandControlColorPick))
				return;

			ColorDialog cDlg = new ColorDialog() {
				AllowFullOpen = true,
				AnyColor = true,
				Color = pColor.BackColor,
				FullOpen = true };

			if(cDlg.ShowDialog() == DialogResult.OK)
			{
				pColor.BackColor = cDlg.Color;
				((IImageCommandControlColorPick) commandControl).ColorPicked(cDlg.Color);
			}
			cDlg.Dispose();
		}	// PanelColorOnClick

		private void DropperToolOnColorPicked(Color color)
		{
			if(!(commandControl is IImageCommandControlColorPick))
				return;

			pColor.BackColor = color;
			((IImageCommandControlColorPick) commandControl).ColorPicked(color);
		}	// DropperToolOnColorPicked

		private void ZoomToolOnZoomSelected(bool zoomOut, Rectangle zoomRect)
		{
			// A drag smaller than 2 pixels in either direction counts as a click and zooms in one
			// step; for example, a 1×40 rectangle calls ZoomIn while a 30×20 rectangle zooms to
			// that area.
			if(zoomOut)
				ibInput.ZoomOut();
			else if(zoomRect.Width < 2 || zoomRect.Height < 2)
				ibInput.ZoomIn();
			else
				ibInput.ZoomRectange(zoomRect);
		}	// ZoomToolOnZoomSelected

		private void ButtonPanOnClick(object obj, EventArgs ea)
		{
			// Pan is the fallback tool, so the other tool toggles are released.
			btnZoom.Pushed = false;
			btnPickColor.Pushed = false;
			ibInput.CurrentTool = toolPan;
		}	// ButtonPanOnClick

		private void ButtonZoomInOnClick(object obj, EventArgs ea)
		{
			ibInput.ZoomIn();
		}	// ButtonZoomInOnClick

		private void ButtonZoomOutOnClick(object obj, EventArgs ea)
		{
			ibInput.ZoomOut();
		}	// ButtonZoomOutOnClick

		private void ButtonZoomOnClick(object obj, EventArgs ea)
		{
			btnPickColor.Pushed = false;

			if(btnZoom.Pushed)
				ibInput.CurrentTool = toolZoom;
			else
				ibInput.CurrentTool = toolPan;
		}	// ButtonZoomOnClick

		private void ButtonOriginalSizeOnClick(object obj, EventArgs ea)
		{
			// Sets both boxes directly and unpushes Stretch, then updates the caption for the new
			// zoom.
			btnStretchImage.Pushed = false;
			ibInput.ChangeZoom(0);
			ibOutput.ChangeZoom(0);

			PerformUpdateCaption();
		}	// ButtonOriginalSizeOnClick

		private void ButtonStretchImageOnClick(object obj, EventArgs ea)
		{
			// Only the input box is set; the output box follows through the stretch and view
			// links.
			ibInput.Stretched = btnStretchImage.Pushed;
		}	// ButtonStretchImageOnClick

		private void ButtonShowScrollBarsOnClick(object obj, EventArgs ea)
		{
			ibInput.ShowScrollBars = btnShowScrollBars.Pushed;
		}	// ButtonShowScrollBarsOnClick

		private void ButtonPickColorOnClick(object obj, EventArgs ea)
		{
			btnZoom.Pushed = false;

			if(btnPickColor.Pushed)
				ibInput.CurrentTool = toolDropper;
			else
				ibInput.CurrentTool = toolPan;
		}	// ButtonPickColorOnClick

		private void ButtonRandomizeParamsOnClick(object obj, EventArgs ea)
		{
			if(commandControl is IImageCommandControlValues)
				((IImageCommandControlValues) commandControl).RandomizeParams();
		}	// ButtonRandomizeParamsOnClick

		private void ButtonProofOnClick(object obj, EventArgs ea)
		{
			// Clears Working so a proof can start, but Proof still waits out the quiet period
			// since the last value change.
			workState = PreviewWorkState.None;
			Proof();
		}	// ButtonProofOnClick

		private void ComboBoxPresetsOnSelectedIndexChanged(object obj, EventArgs ea)
		{
			if(cbPresets.SelectedItem == null)
				return;

			// ValueChanged is raised only when the command control implements
			// IImageCommandControlValues. Raising ValueChanged restarts the preview delay.
			commandControl.Command.SetPreset((Preset) cbPresets.SelectedItem);
			commandControl.UpdateView();
			if(commandControl is IImageCommandControlValues)
				((IImageCommandControlValues) commandControl).PerformValueChanged();
		}	// ComboBoxPresetsOnSelectedIndexChanged

		private void ButtonSavePresetOnClick(object obj, EventArgs ea)
		{
			TextDialog dlg = new TextDialog(MainClass.Language.Translate("Save Preset", Name), "", null, false);
			if(dlg.ShowDialog() == DialogResult.OK && dlg.TextValue != "")
			{
				// The current settings become a new combo entry under the typed name; they are
				// persisted only when SaveSettings runs.
				Preset p = commandControl.Command.CurrentPreset;
				if(p != null)
				{
					p.Name = dlg.TextValue;
					cbPresets.Items.Add(p);
				}
			}
			dlg.Dispose();
		}	// ButtonSavePresetOnClick

		private void ButtonRemovePresetOnClick(object obj, EventArgs ea)
		{
			// The default preset at index 0 cannot be removed.
			if(cbPresets.SelectedItem == null || cbPresets.SelectedIndex == 0)
				return;

			cbPresets.Items.Remove(cbPresets.SelectedItem);
		}	// ButtonRemovePresetOnClick

		private void ButtonSetDefaultsOnClick(object obj, EventArgs ea)
		{
			// Reselecting index 0 would not raise SelectedIndexChanged, so the handler is called
			// directly to reapply the defaults.
			if(cbPresets.SelectedIndex == 0)
				ComboBoxPresetsOnSelectedIndexChanged(obj, ea);
			else
				cbPresets.SelectedIndex = 0;
		}	// ButtonSetDefaultsOnClick

		/// <summary>
		/// Each change restarts the quiet period and allows a new proof.
		/// </summary>
		private void CommandControlOnValueChanged(object obj, EventArgs ea)
		{
			dtStart = DateTime.Now;
			workState = PreviewWorkState.None;
		}	// CommandControlOnValueChanged

		private void CommandControlOnAllowColorPickChanged(object obj, EventArgs ea)
		{
			// Casts the sender without checking, so it must implement
			// IImageCommandControlColorPick.
			IImageCommandControlColorPick cs = (IImageCommandControlColorPick) obj;

			pColor.Enabled = cs.AllowColorPick;
			pPickColor.Enabled = cs.AllowColorPick;

			// When picking is switched off, the dropper is dropped in favour of the pan tool.
			if(!cs.AllowColorPick)
			{
				btnPickColor.Pushed = false;
				ibInput.CurrentTool = toolPan;
			}
		}	// CommandControlOnAllowColorPickChanged

		private void TimerOnTick(object obj, EventArgs ea)
		{
			Proof();
		}	// TimerOnTick

		/// <summary>
		/// Example: with ticks every 500 ms, a tick 1200 ms after the last change starts a job,
		/// while one at 900 ms does nothing; once Working, no further job starts until workState is
		/// reset.
		/// </summary>
		private void Proof()
		{
			TimeSpan ts = DateTime.Now.Subtract(dtStart);
			if(workState == PreviewWorkState.None && ts.TotalMilliseconds > INTERVAL_RESTART)
			{
				workState = PreviewWorkState.Working;

				// Create copies of the pictures.
				//
				Bitmap[] bmp = new Bitmap[input.Length];
				// Bitmaps are cloned so the job does not draw on the Bitmap objects the input box
				// displays.
				for(int i = 0; i < bmp.Length; i++)
					bmp[i] = (Bitmap) input[i].Bitmap.Clone();

				// Create and start the ImageProcessor
				//
				var ipData = new ImageProcessorData((ICommand) commandControl.Command.Clone(), bmp);
				DisableControls();

				currentJob.StartAsync(ipData);
			}
		}	// Proof

		private void DisableControls()
		{
			ibInput.Enabled = false;
			ibOutput.Enabled = false;

			pPan.Enabled = false;
			pZoomIn.Enabled = false;
			pZoomOut.Enabled = false;
			pZoom.Enabled = false;
			pOriginalSize.Enabled = false;
			pStretchImage.Enabled = false;
			pShowScrollBars.Enabled = false;
		}	// DisableControls

		/// <summary>
		/// Runs the layout and raises UpdateCaption once the window exists.
		/// </summary>
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);
			OnResize(ea);
			PerformUpdateCaption();
		}	// OnHandleCreated

		/// <summary>
		/// Stacks from the bottom up: the percentage strip, the presets bar above it, the preview
		/// filling the top, the tools bar centred under the preview, and the command control
		/// centred under the tools bar. Example: a 392×296 client area with no command control
		/// gives a preview height of 296 − 40 − 16 − 40 = 200.
		/// </summary>
		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);

			// Size panel (containing trackbox)
			//
			int y;
			y = ClientSize.Height - pPercentage.Height;
			pPercentage.Location = new Point(0, y);
			pPercentage.Width = ClientSize.Width;
			// tbPercentage is still null when the CommandControl setter calls this from the
			// constructor.
			if(tbPercentage != null)
				tbPercentage.Bounds = new Rectangle(2, 0, pPercentage.Width - 4, pPercentage.Height - 2);

			// Size panel (containing control presets)
			//
			y -= pPresets.Height;
			pPresets.Location = new Point(0, y);
			pPresets.Width = ClientSize.Width;

			// Size panel (containing preview control)
			//
			int h = (commandControl == null) ? 0 : ((Control) commandControl).Height;
			pPreview.Size = new Size(ClientSize.Width, ClientSize.Height - pPresets.Height - pPercentage.Height - pTools.Height - h);

			// Position the tools panel
			//
			pTools.Location = new Point((ClientSize.Width - pTools.Width) >> 1, pPreview.Height);

			// Position command control
			//
			if(commandControl != null)
				((Control) commandControl).Location = new Point((ClientSize.Width - ((Control) commandControl).Width) >> 1, pPreview.Height + pTools.Height);

			// Position panel contents
			//
			int width = pPreview.Width >> 1;
			// The preview is split into halves: with a preview width of 392, the half is 196, so
			// each box is 184 wide, input at x = 8 and output at x = 200.
			pInput.Bounds = new Rectangle(new Point(8, 8), new Size(width - 12, pPreview.Height - 16));
			pOutput.Bounds = new Rectangle(new Point(width + 4, 8), pInput.Size);
		}	// OnResize

		#endregion		// Methods

		#region Interface

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}	// Dispose

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.pPresets = new Panel();
			this.pCancel = new Panel();
			this.pOK = new Panel();
			this.pSetDefaults = new Panel();
			this.cbPresets = new ComboBox();
			this.pRemovePreset = new Panel();
			this.pSavePreset = new Panel();
			this.pPreview = new Panel();
			this.pOutput = new Panel();
			this.pInput = new Panel();
			this.pPercentage = new Panel();
			this.pTools = new Panel();
			this.pProof = new Panel();
			this.pPan = new Panel();
			this.pColor = new Panel();
			this.pRandomizeParams = new Panel();
			this.pPickColor = new Panel();
			this.pShowScrollBars = new Panel();
			this.pStretchImage = new Panel();
			this.pOriginalSize = new Panel();
			this.pZoomOut = new Panel();
			this.pZoomIn = new Panel();
			this.pZoom = new Panel();
			this.pPresets.SuspendLayout();
			this.pPreview.SuspendLayout();
			this.pTools.SuspendLayout();
			this.SuspendLayout();
			// 
			// pPresets
			// 
			this.pPresets.Controls.Add(this.pCancel);
			this.pPresets.Controls.Add(this.pOK);
			this.pPresets.Controls.Add(this.pSetDefaults);
			this.pPresets.Controls.Add(this.cbPresets);
			this.pPresets.Controls.Add(this.pRemovePreset);
			this.pPresets.Controls.Add(this.pSavePreset);
			this.pPresets.Location = new Point(0, 240);
			this.pPresets.Name = "pPresets";
			this.pPresets.Size = new Size(392, 40);
			this.pPresets.TabIndex = 6;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.pCancel.Location = new Point(312, 8);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new Size(74, 24);
			this.pCancel.TabIndex = 8;
			// 
			// pOK
			// 
			this.pOK.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.pOK.Location = new Point(232, 8);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(74, 24);
			this.pOK.TabIndex = 7;
			// 
			// pSetDefaults
			// 
			this.pSetDefaults.Location = new Point(192, 8);
			this.pSetDefaults.Name = "pSetDefaults";
			this.pSetDefaults.Size = new Size(22, 22);
			this.pSetDefaults.TabIndex = 6;
			// 
			// cbPresets
			// 
			this.cbPresets.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbPresets.Location = new Point(8, 8);
			this.cbPresets.Name = "cbPresets";
			this.cbPresets.Size = new Size(128, 21);
			this.cbPresets.TabIndex = 5;
			// 
			// pRemovePreset
			// 
			this.pRemovePreset.Location = new Point(168, 8);
			this.pRemovePreset.Name = "pRemovePreset";
			this.pRemovePreset.Size = new Size(22, 22);
			this.pRemovePreset.TabIndex = 4;
			// 
			// pSavePreset
			// 
			this.pSavePreset.Location = new Point(144, 8);
			this.pSavePreset.Name = "pSavePreset";
			this.pSavePreset.Size = new Size(22, 22);
			this.pSavePreset.TabIndex = 3;
			// 
			// pPreview
			// 
			this.pPreview.Controls.Add(this.pOutput);
			this.pPreview.Controls.Add(this.pInput);
			this.pPreview.Location = new Point(0, 0);
			this.pPreview.Name = "pPreview";
			this.pPreview.Size = new Size(392, 200);
			this.pPreview.TabIndex = 4;
			// 
			// pOutput
			// 
			this.pOutput.BorderStyle = BorderStyle.Fixed3D;
			this.pOutput.Location = new Point(200, 8);
			this.pOutput.Name = "pOutput";
			this.pOutput.Size = new Size(184, 184);
			this.pOutput.TabIndex = 1;
			// 
			// pInput
			// 
			this.pInput.BorderStyle = BorderStyle.Fixed3D;
			this.pInput.Location = new Point(8, 8);
			this.pInput.Name = "pInput";
			this.pInput.Size = new Size(184, 184);
			this.pInput.TabIndex = 0;
			// 
			// pPercentage
			// 
			this.pPercentage.Location = new Point(0, 280);
			this.pPercentage.Name = "pPercentage";
			this.pPercentage.Size = new Size(392, 16);
			this.pPercentage.TabIndex = 7;
			// 
			// pTools
			// 
			this.pTools.Controls.Add(this.pProof);
			this.pTools.Controls.Add(this.pPan);
			this.pTools.Controls.Add(this.pColor);
			this.pTools.Controls.Add(this.pRandomizeParams);
			this.pTools.Controls.Add(this.pPickColor);
			this.pTools.Controls.Add(this.pShowScrollBars);
			this.pTools.Controls.Add(this.pStretchImage);
			this.pTools.Controls.Add(this.pOriginalSize);
			this.pTools.Controls.Add(this.pZoomOut);
			this.pTools.Controls.Add(this.pZoomIn);
			this.pTools.Controls.Add(this.pZoom);
			this.pTools.Location = new Point(0, 200);
			this.pTools.Name = "pTools";
			this.pTools.Size = new Size(352, 40);
			this.pTools.TabIndex = 5;
			// 
			// pProof
			// 
			this.pProof.Location = new Point(320, 8);
			this.pProof.Name = "pProof";
			this.pProof.Size = new Size(22, 22);
			this.pProof.TabIndex = 13;
			// 
			// pPan
			// 
			this.pPan.Location = new Point(8, 8);
			this.pPan.Name = "pPan";
			this.pPan.Size = new Size(22, 22);
			this.pPan.TabIndex = 12;
			// 
			// pColor
			// 
			this.pColor.BackColor = Color.Gray;
			this.pColor.BorderStyle = BorderStyle.FixedSingle;
			this.pColor.Location = new Point(200, 8);
			this.pColor.Name = "pColor";
			this.pColor.Size = new Size(22, 22);
			this.pColor.TabIndex = 11;
			// 
			// pRandomizeParams
			// 
			this.pRandomizeParams.Location = new Point(280, 8);
			this.pRandomizeParams.Name = "pRandomizeParams";
			this.pRandomizeParams.Size = new Size(22, 22);
			this.pRandomizeParams.TabIndex = 10;
			// 
			// pPickColor
			// 
			this.pPickColor.Location = new Point(224, 8);
			this.pPickColor.Name = "pPickColor";
			this.pPickColor.Size = new Size(22, 22);
			this.pPickColor.TabIndex = 7;
			// 
			// pShowScrollBars
			// 
			this.pShowScrollBars.Location = new Point(160, 8);
			this.pShowScrollBars.Name = "pShowScrollBars";
			this.pShowScrollBars.Size = new Size(22, 22);
			this.pShowScrollBars.TabIndex = 4;
			// 
			// pStretchImage
			// 
			this.pStretchImage.Location = new Point(128, 8);
			this.pStretchImage.Name = "pStretchImage";
			this.pStretchImage.Size = new Size(22, 22);
			this.pStretchImage.TabIndex = 3;
			// 
			// pOriginalSize
			// 
			this.pOriginalSize.Location = new Point(104, 8);
			this.pOriginalSize.Name = "pOriginalSize";
			this.pOriginalSize.Size = new Size(22, 22);
			this.pOriginalSize.TabIndex = 2;
			// 
			// pZoomOut
			// 
			this.pZoomOut.Location = new Point(56, 8);
			this.pZoomOut.Name = "pZoomOut";
			this.pZoomOut.Size = new Size(22, 22);
			this.pZoomOut.TabIndex = 1;
			// 
			// pZoomIn
			// 
			this.pZoomIn.Location = new Point(32, 8);
			this.pZoomIn.Name = "pZoomIn";
			this.pZoomIn.Size = new Size(22, 22);
			this.pZoomIn.TabIndex = 0;
			// 
			// pZoom
			// 
			this.pZoom.Location = new Point(80, 8);
			this.pZoom.Name = "pZoom";
			this.pZoom.Size = new Size(22, 22);
			this.pZoom.TabIndex = 1;
			// 
			// PreviewControl
			// 
			this.Controls.Add(this.pPresets);
			this.Controls.Add(this.pPreview);
			this.Controls.Add(this.pPercentage);
			this.Controls.Add(this.pTools);
			this.Name = "PreviewControl";
			this.Size = new Size(392, 296);
			this.pPresets.ResumeLayout(false);
			this.pPreview.ResumeLayout(false);
			this.pTools.ResumeLayout(false);
			this.ResumeLayout(false);

		}	// InitializeComponent

		#endregion		// Interface
	}	// PreviewControl
}	// ImagingShop.Dialogs
