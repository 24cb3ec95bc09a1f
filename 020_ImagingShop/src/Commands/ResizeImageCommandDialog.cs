/*
 * Runs a modal dialog that edits a resize command. The user sets the target size in pixels, in
 * percent or as a print size at a given DPI, and chooses whether to keep the aspect ratio, to
 * place the image on a coloured canvas or resample it, and which filter to use. The working size
 * is kept only in the double fields newWidth/newHeight (pixels) and newResolutionH/V (DPI); each
 * unit-specific property converts to and from those fields. A text box edit sets one property,
 * then the handler rewrites the other boxes under the updating flag so those writes don't
 * re-enter. SetPreview supplies the source size that the percent and aspect formulas divide by; OK
 * writes the values into the command and, on close, validates the boxes and stores the choices in
 * settings.
 */
using System;
using System.Drawing;
using System.Timers;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using CommandInterface;
using WelmeRa;
using WelmeRa.Controls;
using WelmeRa.Components;
using WelmeRa.Forms;
using Pictures;
using ImagingShop.Dialogs;

namespace ImagingShop.Commands {
	/// <summary>
	/// Implements both the command-control and preview interfaces, so the host can pass it the
	/// picture being resized through SetPreview.
	/// </summary>
	public sealed class ResizeImageCommandDialog : System.Windows.Forms.Form, IImageCommandControl, IImageCommandControlPreview {
		private System.Windows.Forms.GroupBox	groupBox3;
		private System.Windows.Forms.CheckBox	chbPreserveAspect;
		private System.Windows.Forms.Label		label13;
		private System.Windows.Forms.TextBox	tbResolutionV;
		private System.Windows.Forms.Label		label12;
		private System.Windows.Forms.TextBox	tbResolutionH;
		private System.Windows.Forms.Label		label11;
		private System.Windows.Forms.Label		label3;
		private System.Windows.Forms.Label		lPrintHeight;
		private System.Windows.Forms.Label		lPrintWidth;
		private System.Windows.Forms.RadioButton	rbInches;
		private System.Windows.Forms.Label		label6;
		private System.Windows.Forms.TextBox	tbPrintWidth;
		private System.Windows.Forms.Label		label10;
		private System.Windows.Forms.RadioButton	rbCentimeters;
		private System.Windows.Forms.TextBox	tbPrintHeight;
		private System.Windows.Forms.RadioButton	rbPrintSize;
		private System.Windows.Forms.Label		label9;
		private System.Windows.Forms.Label		lPixelHeight;
		private System.Windows.Forms.Label		lPixelWidth;
		private System.Windows.Forms.RadioButton	rbPixels;
		private System.Windows.Forms.Label		label1;
		private System.Windows.Forms.TextBox	tbPixelWidth;
		private System.Windows.Forms.Label		label2;
		private System.Windows.Forms.RadioButton	rbPercent;
		private System.Windows.Forms.TextBox	tbPixelHeight;
		private System.Windows.Forms.RadioButton	rbPixelSize;
		private System.Windows.Forms.Panel		pCommonSizes;
		private System.Windows.Forms.RadioButton	rbCanvas;
		private System.Windows.Forms.RadioButton	rbResample;
		private System.Windows.Forms.Label		label4;
		private System.Windows.Forms.Panel		pColor;
		private System.Windows.Forms.Label		label5;
		private System.Windows.Forms.Panel		pCanvas;
		private System.Windows.Forms.Panel		pResample;
		private System.Windows.Forms.GroupBox	gbPrintSize;
		private System.Windows.Forms.GroupBox	gbPixelSize;
		private System.Windows.Forms.ComboBox	cbFilter;
		private System.Windows.Forms.Panel		pDefaults;
		private System.Windows.Forms.Panel		pCancel;
		private System.Windows.Forms.Panel		pOK;
		private System.Windows.Forms.GroupBox	groupBox1;
		private System.Windows.Forms.Label		label8;
		private System.Windows.Forms.Label		label7;
		private System.Windows.Forms.Label		lInputSize;
		private System.Windows.Forms.Label		lOutputSize;
		private System.Windows.Forms.GroupBox	gbMethod;
		private System.ComponentModel.Container components = null;
		
		private ImageCommand					cmd;
		/// <summary>
		/// Upper bound shared by all six numeric text boxes, whatever their unit (pixels, percent,
		/// inches, centimetres or DPI).
		/// </summary>
		private const int						MAX_VALUE = 8192;
		private TextBoxValidator				textBoxValidator;
		/// <summary>
		/// Size of the source bitmap, set in SetPreview; the percent conversions and the
		/// aspect-ratio formulas divide by its width and height.
		/// </summary>
		private Size							oldSize;
		/// <summary>
		/// Target width in pixels, kept unrounded so that switching units back and forth does not
		/// drift; it is rounded only for display and in ButtonOKOnClick.
		/// </summary>
		private double							newWidth;
		private double							newHeight;
		/// <summary>
		/// Source resolution, kept so that Defaults can restore it.
		/// </summary>
		private SizeF							oldResolution;
		private double							newResolutionH;
		private double							newResolutionV;
		/// <summary>
		/// Re-entrancy guard: while true, the TextChanged handlers return at once, so code can
		/// write several boxes without each write recalculating the others.
		/// </summary>
		private bool							updating;

		public ImageCommand Command {
			get { return cmd; }
		}
		public bool AllowPreview {
			get { return true; }
		}
		
		/// <summary>
		/// Width in the selected pixel-size unit. The getter gives pixels, or a percent of the
		/// source width (300 px of 1200 gives 25). The setter stores the value back as pixels (50%
		/// of 1200 gives 600) and, with aspect kept, derives the height (600*800/1200 gives 400 for
		/// a 1200×800 source).
		/// </summary>
		private double PixelWidth {
			get {
				if(rbPixels.Checked) return Math.Round(newWidth, 2);
				else return Math.Round(newWidth*100/oldSize.Width, 2);
			}
			set {
				if(rbPixels.Checked) newWidth = value;
				else newWidth = value*oldSize.Width/100;
				if(chbPreserveAspect.Checked)newHeight = newWidth*oldSize.Height/oldSize.Width;
				UpdateSizeLabel();
			}
		}
		/// <summary>
		/// Mirror of PixelWidth for the height; with aspect kept, it derives the width from the
		/// height.
		/// </summary>
		private double PixelHeight {
			get {
				if(rbPixels.Checked) return Math.Round(newHeight, 2);
				else return Math.Round(newHeight*100/oldSize.Height, 2);
			}
			set {
				if(rbPixels.Checked) newHeight = value;
				else newHeight = value*oldSize.Height/100;
				if(chbPreserveAspect.Checked)newWidth = newHeight*oldSize.Width/oldSize.Height;
				UpdateSizeLabel();
			}
		}
		/// <summary>
		/// Print width is pixels divided by DPI, in inches or times 2.54 for centimetres; 600 px at
		/// 300 DPI gives 2 in or 5.08 cm. A zero resolution reads as 0. The setter reverses this:
		/// 5.08 cm at 300 DPI gives 600 px.
		/// </summary>
		private double PrintWidth {
			get {
				double res = newResolutionH == 0 ? 0 : newWidth/newResolutionH;
				if(rbInches.Checked)return Math.Round(res, 3);
				else return Math.Round(res*2.54, 3);
			}
			set {
				if(rbInches.Checked) newWidth = value*newResolutionH;
				else newWidth = value*newResolutionH/2.54;
				if(chbPreserveAspect.Checked)newHeight = newWidth*oldSize.Height/oldSize.Width;
				UpdateSizeLabel();
			}
		}
		/// <summary>
		/// Same as PrintWidth, using the height and the vertical resolution.
		/// </summary>
		private double PrintHeight {
			get {
				double res = newResolutionV == 0 ? 0 : newHeight/newResolutionV;
				if(rbInches.Checked)return Math.Round(res, 3);
				else return Math.Round(res*2.54, 3);
			}
			set {
				if(rbInches.Checked) newHeight = value*newResolutionV;
				else newHeight = value*newResolutionV/2.54;
				if(chbPreserveAspect.Checked)newWidth = newHeight*oldSize.Width/oldSize.Height;
				UpdateSizeLabel();
			}
		}
		/// <summary>
		/// The getter rounds to whole DPI. The setter changes only the resolution, so the pixel
		/// size stays and the print size is what follows.
		/// </summary>
		private double ResolutionWidth {
			get {
				return Math.Round(newResolutionH);
			}
			set {
				newResolutionH = value;
			}
		}
		private double ResolutionHeight {
			get {
				return Math.Round(newResolutionV);
			}
			set {
				newResolutionV = value;
			}
		}

		/// <summary>
		/// The setup order matters: validators are attached before any text is written, saved
		/// settings set the radio buttons before the handlers are attached, and UpdateView runs
		/// last to match the enabled groups and unit labels to those states.
		/// </summary>
		public ResizeImageCommandDialog(CommandInterface.ImageCommand cmd) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this.cmd						= cmd;
			
			// FenviriaForm
			FenviriaForm df = new FenviriaForm(this, pOK, pCancel, pDefaults, null);
				
			// Button handling
			PushButton pbCommonSizes		= new PushButton("Common Sizes...");
			pbCommonSizes.Dock				= DockStyle.Fill;
			pbCommonSizes.Parent			= pCommonSizes;
			
			// Validation
			string validationRange	= " (0 - " + MAX_VALUE.ToString() + ")";
			string description		= MainClass.Language.Translate("Insert a valid number", Name) + validationRange;
			string errorMessage		= MainClass.Language.Translate("Invalid text, should be", Name) + validationRange;
			// One validator instance serves all six boxes. The change handlers cast each box's Tag
			// to NumberValidator, so they depend on this registration.
			NumberValidator validator = new NumberValidator(description, errorMessage);
			validator.Minimum = 0;
			validator.Maximum = MAX_VALUE;
			textBoxValidator = new TextBoxValidator();
			textBoxValidator.SetValidator(tbPixelWidth, validator);
			textBoxValidator.SetValidator(tbPixelHeight, validator);
			textBoxValidator.SetValidator(tbPrintWidth, validator);
			textBoxValidator.SetValidator(tbPrintHeight, validator);
			textBoxValidator.SetValidator(tbResolutionH, validator);
			textBoxValidator.SetValidator(tbResolutionV, validator);
			
			// Retrieve the last used settings or set some defaults
			bool pixelSize = (bool)MainClass.Settings.GetItemValue(Name, "PixelSize",			typeof(bool),	true);
			bool units_inch = (bool)MainClass.Settings.GetItemValue(Name, "UnitsInches",			typeof(bool),	false);
			bool preserveAspect = (bool)MainClass.Settings.GetItemValue(Name, "PreserveAspectRatio",typeof(bool),	true);
			bool canvas = (bool)MainClass.Settings.GetItemValue(Name, "Canvas",					typeof(bool),	false);
			Color canvasColor = (Color)MainClass.Settings.GetItemValue(Name, "CanvasColor",		typeof(Color),	Color.White);
			// The default filter index is the last item in cbFilter.
			int filter = (int)MainClass.Settings.GetItemValue(Name, "Filter",					typeof(int),	(int)(cbFilter.Items.Count-1));
			// The choice between pixels and percent comes from the command's own Percentage flag,
			// not from the saved settings.
			if(((ResizeImageCommand)cmd).Percentage) rbPercent.Checked = true; else rbPixels.Checked = true;
			if(pixelSize) rbPixelSize.Checked = true; else rbPrintSize.Checked = true;
			if(units_inch) rbInches.Checked = true; else rbCentimeters.Checked = true;
			chbPreserveAspect.Checked = preserveAspect;
			if(canvas) rbCanvas.Checked = true; else rbResample.Checked = true;
			pColor.BackColor = canvasColor;
			cbFilter.SelectedIndex = filter;
			
			// Translate the components
			MainClass.Language.Translate(this, Name);
			MainClass.Language.Translate(this, "ResamplingFilters");
								
			// Event Handling
			EventHandler updateView					= new EventHandler(UpdateView);
			rbPixelSize.Click						+= updateView;
			rbPixels.Click							+= updateView;
			rbPercent.Click							+= updateView;
			rbPrintSize.Click						+= updateView;
			rbInches.Click							+= updateView;
			rbCentimeters.Click						+= updateView;
			rbCanvas.Click							+= updateView;
			rbResample.Click						+= updateView;
			// Changing units only re-expresses the same stored size, so these buttons just rewrite
			// every box from the stored pixel and DPI values.
			EventHandler restoreTextBoxes			= new EventHandler(RadioButtonUnitsOnClick);
			rbPixels.Click							+= restoreTextBoxes;
			rbPercent.Click							+= restoreTextBoxes;
			rbInches.Click							+= restoreTextBoxes;
			rbCentimeters.Click						+= restoreTextBoxes;
			pbCommonSizes.Click						+= new EventHandler(ButtonCommonSizesOnClick);
			tbPixelWidth.TextChanged				+= new EventHandler(TextBoxPixelWidthOnTextChanged);
			tbPixelHeight.TextChanged				+= new EventHandler(TextBoxPixelHeightOnTextChanged);
			tbPrintWidth.TextChanged				+= new EventHandler(TextBoxPrintWidthOnTextChanged);
			tbPrintHeight.TextChanged				+= new EventHandler(TextBoxPrintHeightOnTextChanged);
			tbResolutionH.TextChanged				+= new EventHandler(TextBoxResolutionHorizontalOnTextChanged);
			tbResolutionV.TextChanged				+= new EventHandler(TextBoxResolutionVerticalOnTextChanged);
			chbPreserveAspect.Click					+= new EventHandler(CheckBoxPreserveAspectRatioOnClick);
			pColor.Click							+= new EventHandler(PanelColorOnClick);
			df.ButtonOK.Click						+= new EventHandler(ButtonOKOnClick);
			df.ButtonDefaults.Click					+= new EventHandler(ButtonDefaultsOnClick);
			
			// Update
			UpdateView(this, EventArgs.Empty);
		}
		
		#region IImageCommandControl Members
		public void UpdateView() {}
		#endregion

		#region IImageCommandControlPreview Members
		/// <summary>
		/// Resets all working values to the picture's pixel size and resolution, which drops any
		/// earlier edits, then fills the boxes and both size labels.
		/// </summary>
		public void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask) {
			oldSize			= picture.Bitmap.Size;
			oldResolution	= picture.Resolution;
			newWidth		= picture.Bitmap.Width;
			newHeight		= picture.Bitmap.Height;
			newResolutionH	= picture.Resolution.Width;
			newResolutionV	= picture.Resolution.Height;
			ResetTextBoxes();
			lInputSize.Text	= GetSizeString(oldSize.Width, oldSize.Height);
			UpdateSizeLabel();
		}
		#endregion

		/// <summary>
		/// Enables only the input group and method panel whose radio button is checked, and shows
		/// the unit suffix that matches the selected units.
		/// </summary>
		private void UpdateView(object obj, EventArgs ea) {
			gbPixelSize.Enabled	= rbPixelSize.Checked;
			if(rbPixels.Checked)	lPixelWidth.Text = lPixelHeight.Text = "px";
			else					lPixelWidth.Text = lPixelHeight.Text = "%";
			gbPrintSize.Enabled	= rbPrintSize.Checked;
			if(rbInches.Checked)	lPrintWidth.Text = lPrintHeight.Text = "in";
			else					lPrintWidth.Text = lPrintHeight.Text = "cm";
			pCanvas.Enabled		= rbCanvas.Checked;
			pResample.Enabled	= rbResample.Checked;
		}
		private void RadioButtonUnitsOnClick(object obj, EventArgs ea) {
			ResetTextBoxes();
		}
		/// <summary>
		/// Aspect preservation is switched off first because the chosen size may have a different
		/// ratio. CheckBoxPreserveAspectRatioOnClick is attached to Click, so unchecking the box
		/// here does not reset the size. An empty selected size leaves everything unchanged.
		/// </summary>
		private void ButtonCommonSizesOnClick(object obj, EventArgs ea) {
			CommonSizesDialog csd	= new CommonSizesDialog(oldSize);
			if(csd.ShowDialog() == DialogResult.OK) {
				Size size = csd.SelectedSize;
				if(!size.IsEmpty) {
					updating					= true;
					chbPreserveAspect.Checked	= false;
					newWidth					= csd.SelectedSize.Width;
					newHeight					= csd.SelectedSize.Height;
					ResetTextBoxes();
					updating					= false;
				}
			}
			csd.Dispose();
		}
		/// <summary>
		/// Parses the edited width through its validator and stores it through the property, which
		/// may also change the height. It then rewrites the other size boxes but not this one, so
		/// the user's typing is not replaced. The resolution boxes are left alone because the
		/// resolution did not change.
		/// </summary>
		private void TextBoxPixelWidthOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.PixelWidth								= n;
			tbPixelHeight.Text							= PixelHeight.ToString();
			tbPrintWidth.Text							= PrintWidth.ToString();
			tbPrintHeight.Text							= PrintHeight.ToString();
			updating									= false;
		}
		private void TextBoxPixelHeightOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.PixelHeight							= n;
			tbPixelWidth.Text							= PixelWidth.ToString();
			tbPrintWidth.Text							= PrintWidth.ToString();
			tbPrintHeight.Text							= PrintHeight.ToString();
			updating									= false;
		}
		/// <summary>
		/// A print width becomes pixels at the current horizontal DPI; with aspect kept, the pixel
		/// height follows and both pixel boxes and the print height are refreshed.
		/// </summary>
		private void TextBoxPrintWidthOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.PrintWidth								= n;
			tbPixelWidth.Text							= PixelWidth.ToString();
			tbPixelHeight.Text							= PixelHeight.ToString();
			tbPrintHeight.Text							= PrintHeight.ToString();
			updating									= false;
		}
		private void TextBoxPrintHeightOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.PrintHeight							= n;
			tbPixelWidth.Text							= PixelWidth.ToString();
			tbPixelHeight.Text							= PixelHeight.ToString();
			tbPrintWidth.Text							= PrintWidth.ToString();
			updating									= false;
		}
		/// <summary>
		/// Only the DPI changes, so the pixel boxes get their old values back while the print sizes
		/// are recalculated: 600 px going from 300 to 150 DPI turns 2 in into 4 in.
		/// </summary>
		private void TextBoxResolutionHorizontalOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.ResolutionWidth						= n;
			tbPixelWidth.Text							= PixelWidth.ToString();
			tbPixelHeight.Text							= PixelHeight.ToString();
			tbPrintWidth.Text							= PrintWidth.ToString();
			tbPrintHeight.Text							= PrintHeight.ToString();
			updating									= false;
		}
		private void TextBoxResolutionVerticalOnTextChanged(object obj, EventArgs ea) {
			if(updating) return;
			updating									= true;
			TextBox textBox								= (TextBox)obj;
			double n									= ((NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
			this.ResolutionHeight						= n;
			tbPixelWidth.Text							= PixelWidth.ToString();
			tbPixelHeight.Text							= PixelHeight.ToString();
			tbPrintWidth.Text							= PrintWidth.ToString();
			tbPrintHeight.Text							= PrintHeight.ToString();
			updating									= false;
		}
		/// <summary>
		/// Turning aspect preservation on resets the width to the full source width (100 or
		/// oldSize.Width). The setter then derives the matching height, so a 1200×800 source
		/// returns to 1200×800. Turning it off changes nothing.
		/// </summary>
		private void CheckBoxPreserveAspectRatioOnClick(object obj, EventArgs ea) {
			if(chbPreserveAspect.Checked) {
				updating								= true;
				PixelWidth								= rbPercent.Checked ? 100 : oldSize.Width;
				ResetTextBoxes();
				updating								= false;
			}
		}
		private void PanelColorOnClick(object obj, EventArgs ea) {
			ColorDialog cd			= new ColorDialog();
			cd.AllowFullOpen		= true;
			cd.AnyColor				= true;
			cd.Color				= pColor.BackColor;
			if(cd.ShowDialog() == DialogResult.OK)
				pColor.BackColor	= cd.Color;
			cd.Dispose();
		}
		/// <summary>
		/// Percent mode sends percentages with a floor of 1: a width of 6 px on a 1200 px source is
		/// 0.5% and becomes 1. Pixel mode sends whole pixels with no minimum. Resolutions are
		/// rounded to integers.
		/// </summary>
		private void ButtonOKOnClick(object obj, EventArgs ea) {
			// Calculate the new size
			double width	= -1;
			double height	= -1;
			if(rbPercent.Checked) {
				width	= Math.Max(newWidth*100/oldSize.Width, 1);
				height	= Math.Max(newHeight*100/oldSize.Height, 1);
			} else {
				width	= Math.Round(newWidth);
				height	= Math.Round(newHeight);
			}
			// Write the new values to the command
			ResizeImageCommand ric	= (ResizeImageCommand)(cmd);
			ric.Percentage			= rbPercent.Checked;
			ric.Width				= width;
			ric.Height				= height;
			ric.ResolutionH			= (int)Math.Round(newResolutionH);
			ric.ResolutionV			= (int)Math.Round(newResolutionV);
			ric.Canvas				= rbCanvas.Checked;
			ric.CanvasColor			= pColor.BackColor;
			// The combo index is cast directly, so the order of the cbFilter items must match the
			// order of the InterpolationFilter values.
			ric.Filter				= (InterpolationFilter)cbFilter.SelectedIndex;
		}
		/// <summary>
		/// Restores the source size and resolution only; the mode, units, aspect, method and filter
		/// choices are left as they are.
		/// </summary>
		private void ButtonDefaultsOnClick(object obj, EventArgs ea) {
			newWidth		= oldSize.Width;
			newHeight		= oldSize.Height;
			newResolutionH	= oldResolution.Width;
			newResolutionV	= oldResolution.Height;
			ResetTextBoxes();
		}
		/// <summary>
		/// Writes all six boxes under the updating flag, so no change handler recalculates in the
		/// middle. The flag is always false afterwards, even if a caller had set it before.
		/// </summary>
		private void ResetTextBoxes() {
			updating			= true;
			tbPixelWidth.Text	= PixelWidth.ToString();
			tbPixelHeight.Text	= PixelHeight.ToString();
			tbPrintWidth.Text	= PrintWidth.ToString();
			tbPrintHeight.Text	= PrintHeight.ToString();
			tbResolutionH.Text	= ResolutionWidth.ToString();
			tbResolutionV.Text	= ResolutionHeight.ToString();
			updating			= false;
		}
		/// <summary>
		/// Shows the target size rounded to whole pixels, the same rounding ButtonOKOnClick uses in
		/// pixel mode.
		/// </summary>
		private void UpdateSizeLabel() {
			lOutputSize.Text = this.GetSizeString((int)Math.Round(newWidth), (int)Math.Round(newHeight));
		}
		
		#region Helper Methods
		/// <summary>
		/// Fomats width and height in a localized fashion with units information.
		/// </summary>
		/// <param name="width">Width of the image.</param>
		/// <param name="height">Height of the image.</param>
		/// <returns>A string with localized numbers for width and height.</returns>
		private string GetSizeString(int width, int height) {
			return ViewerControls.NumberFormatter.Format(width.ToString()) + " × " + ViewerControls.NumberFormatter.Format(height.ToString()) + " px";
		}
		#endregion
		#region Event Handling
		/// <summary>
		/// Only a close with an OK result is validated. ValidateAll fills message with the problem,
		/// and cancelling the close keeps the dialog open so the user can correct the box.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs cea) {
			base.OnClosing (cea);
			string message = "";
			if(DialogResult == DialogResult.OK && !textBoxValidator.ValidateAll(this, ref message)) {
				MainClass.Msg.Show(this, message, MsgType.Warning);
				cea.Cancel = true;
			}
		}
		/// <summary>
		/// Saves the choices only when the dialog was accepted; the constructor reads these keys
		/// back the next time it opens.
		/// </summary>
		protected override void OnClosed(EventArgs ea) {
			if(DialogResult == DialogResult.OK) {
				MainClass.Settings.SetItemValue(Name, "PixelSize",				rbPixelSize.Checked);
				MainClass.Settings.SetItemValue(Name, "UnitsPixels",			rbPixels.Checked);
				MainClass.Settings.SetItemValue(Name, "UnitsInches",			rbInches.Checked);
				MainClass.Settings.SetItemValue(Name, "PreserveAspectRatio",	chbPreserveAspect.Checked);
				MainClass.Settings.SetItemValue(Name, "Canvas",					rbCanvas.Checked);
				MainClass.Settings.SetItemValue(Name, "CanvasColor",			pColor.BackColor);
				MainClass.Settings.SetItemValue(Name, "Filter",					cbFilter.SelectedIndex);
			}
			base.OnClosed(ea);
		}
		#endregion
		#region Dispose
		protected override void Dispose( bool disposing ) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// Designer layout. The order of the cbFilter items matters because the selected index is
		/// cast to InterpolationFilter and stored as the Filter setting.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chbPreserveAspect = new System.Windows.Forms.CheckBox();
			this.gbPrintSize = new System.Windows.Forms.GroupBox();
			this.label13 = new System.Windows.Forms.Label();
			this.tbResolutionV = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.tbResolutionH = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lPrintHeight = new System.Windows.Forms.Label();
			this.lPrintWidth = new System.Windows.Forms.Label();
			this.rbInches = new System.Windows.Forms.RadioButton();
			this.label6 = new System.Windows.Forms.Label();
			this.tbPrintWidth = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.rbCentimeters = new System.Windows.Forms.RadioButton();
			this.tbPrintHeight = new System.Windows.Forms.TextBox();
			this.rbPrintSize = new System.Windows.Forms.RadioButton();
			this.gbPixelSize = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.lPixelHeight = new System.Windows.Forms.Label();
			this.lPixelWidth = new System.Windows.Forms.Label();
			this.rbPixels = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.tbPixelWidth = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbPercent = new System.Windows.Forms.RadioButton();
			this.tbPixelHeight = new System.Windows.Forms.TextBox();
			this.pCommonSizes = new System.Windows.Forms.Panel();
			this.rbPixelSize = new System.Windows.Forms.RadioButton();
			this.gbMethod = new System.Windows.Forms.GroupBox();
			this.rbResample = new System.Windows.Forms.RadioButton();
			this.rbCanvas = new System.Windows.Forms.RadioButton();
			this.pCanvas = new System.Windows.Forms.Panel();
			this.pColor = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.pResample = new System.Windows.Forms.Panel();
			this.cbFilter = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lOutputSize = new System.Windows.Forms.Label();
			this.lInputSize = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox3.SuspendLayout();
			this.gbPrintSize.SuspendLayout();
			this.gbPixelSize.SuspendLayout();
			this.gbMethod.SuspendLayout();
			this.pCanvas.SuspendLayout();
			this.pResample.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chbPreserveAspect);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(8, 304);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(424, 56);
			this.groupBox3.TabIndex = 27;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Aspect ratio";
			// 
			// chbPreserveAspect
			// 
			this.chbPreserveAspect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbPreserveAspect.Location = new System.Drawing.Point(16, 24);
			this.chbPreserveAspect.Name = "chbPreserveAspect";
			this.chbPreserveAspect.Size = new System.Drawing.Size(400, 24);
			this.chbPreserveAspect.TabIndex = 18;
			this.chbPreserveAspect.Text = "preserve aspect ratio";
			// 
			// gbPrintSize
			// 
			this.gbPrintSize.Controls.Add(this.label13);
			this.gbPrintSize.Controls.Add(this.tbResolutionV);
			this.gbPrintSize.Controls.Add(this.label12);
			this.gbPrintSize.Controls.Add(this.tbResolutionH);
			this.gbPrintSize.Controls.Add(this.label11);
			this.gbPrintSize.Controls.Add(this.label3);
			this.gbPrintSize.Controls.Add(this.lPrintHeight);
			this.gbPrintSize.Controls.Add(this.lPrintWidth);
			this.gbPrintSize.Controls.Add(this.rbInches);
			this.gbPrintSize.Controls.Add(this.label6);
			this.gbPrintSize.Controls.Add(this.tbPrintWidth);
			this.gbPrintSize.Controls.Add(this.label10);
			this.gbPrintSize.Controls.Add(this.rbCentimeters);
			this.gbPrintSize.Controls.Add(this.tbPrintHeight);
			this.gbPrintSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbPrintSize.Location = new System.Drawing.Point(24, 184);
			this.gbPrintSize.Name = "gbPrintSize";
			this.gbPrintSize.Size = new System.Drawing.Size(408, 104);
			this.gbPrintSize.TabIndex = 26;
			this.gbPrintSize.TabStop = false;
			// 
			// label13
			// 
			this.label13.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label13.Location = new System.Drawing.Point(240, 72);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(32, 23);
			this.label13.TabIndex = 14;
			this.label13.Text = "DPI";
			// 
			// tbResolutionV
			// 
			this.tbResolutionV.Location = new System.Drawing.Point(176, 72);
			this.tbResolutionV.Name = "tbResolutionV";
			this.tbResolutionV.Size = new System.Drawing.Size(40, 20);
			this.tbResolutionV.TabIndex = 13;
			this.tbResolutionV.Text = "";
			// 
			// label12
			// 
			this.label12.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label12.Location = new System.Drawing.Point(160, 72);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(16, 23);
			this.label12.TabIndex = 12;
			this.label12.Text = "x";
			// 
			// tbResolutionH
			// 
			this.tbResolutionH.Location = new System.Drawing.Point(96, 72);
			this.tbResolutionH.Name = "tbResolutionH";
			this.tbResolutionH.Size = new System.Drawing.Size(40, 20);
			this.tbResolutionH.TabIndex = 11;
			this.tbResolutionH.Text = "";
			// 
			// label11
			// 
			this.label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label11.Location = new System.Drawing.Point(16, 72);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(80, 23);
			this.label11.TabIndex = 10;
			this.label11.Text = "Resolution:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(296, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 23);
			this.label3.TabIndex = 9;
			this.label3.Text = "Units:";
			// 
			// lPrintHeight
			// 
			this.lPrintHeight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lPrintHeight.Location = new System.Drawing.Point(176, 48);
			this.lPrintHeight.Name = "lPrintHeight";
			this.lPrintHeight.Size = new System.Drawing.Size(24, 23);
			this.lPrintHeight.TabIndex = 8;
			// 
			// lPrintWidth
			// 
			this.lPrintWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lPrintWidth.Location = new System.Drawing.Point(176, 24);
			this.lPrintWidth.Name = "lPrintWidth";
			this.lPrintWidth.Size = new System.Drawing.Size(24, 23);
			this.lPrintWidth.TabIndex = 7;
			// 
			// rbInches
			// 
			this.rbInches.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbInches.Location = new System.Drawing.Point(296, 48);
			this.rbInches.Name = "rbInches";
			this.rbInches.TabIndex = 5;
			this.rbInches.Text = "inches";
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(16, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 23);
			this.label6.TabIndex = 1;
			this.label6.Text = "Width:";
			// 
			// tbPrintWidth
			// 
			this.tbPrintWidth.Location = new System.Drawing.Point(96, 24);
			this.tbPrintWidth.Name = "tbPrintWidth";
			this.tbPrintWidth.Size = new System.Drawing.Size(56, 20);
			this.tbPrintWidth.TabIndex = 2;
			this.tbPrintWidth.Text = "";
			// 
			// label10
			// 
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Location = new System.Drawing.Point(16, 48);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(80, 23);
			this.label10.TabIndex = 3;
			this.label10.Text = "Height:";
			// 
			// rbCentimeters
			// 
			this.rbCentimeters.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCentimeters.Location = new System.Drawing.Point(296, 72);
			this.rbCentimeters.Name = "rbCentimeters";
			this.rbCentimeters.TabIndex = 6;
			this.rbCentimeters.Text = "centimeters";
			// 
			// tbPrintHeight
			// 
			this.tbPrintHeight.Location = new System.Drawing.Point(96, 48);
			this.tbPrintHeight.Name = "tbPrintHeight";
			this.tbPrintHeight.Size = new System.Drawing.Size(56, 20);
			this.tbPrintHeight.TabIndex = 4;
			this.tbPrintHeight.Text = "";
			// 
			// rbPrintSize
			// 
			this.rbPrintSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPrintSize.Location = new System.Drawing.Point(8, 160);
			this.rbPrintSize.Name = "rbPrintSize";
			this.rbPrintSize.Size = new System.Drawing.Size(424, 24);
			this.rbPrintSize.TabIndex = 25;
			this.rbPrintSize.Text = "Print size";
			// 
			// gbPixelSize
			// 
			this.gbPixelSize.Controls.Add(this.label9);
			this.gbPixelSize.Controls.Add(this.lPixelHeight);
			this.gbPixelSize.Controls.Add(this.lPixelWidth);
			this.gbPixelSize.Controls.Add(this.rbPixels);
			this.gbPixelSize.Controls.Add(this.label1);
			this.gbPixelSize.Controls.Add(this.tbPixelWidth);
			this.gbPixelSize.Controls.Add(this.label2);
			this.gbPixelSize.Controls.Add(this.rbPercent);
			this.gbPixelSize.Controls.Add(this.tbPixelHeight);
			this.gbPixelSize.Controls.Add(this.pCommonSizes);
			this.gbPixelSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbPixelSize.Location = new System.Drawing.Point(24, 32);
			this.gbPixelSize.Name = "gbPixelSize";
			this.gbPixelSize.Size = new System.Drawing.Size(408, 120);
			this.gbPixelSize.TabIndex = 24;
			this.gbPixelSize.TabStop = false;
			// 
			// label9
			// 
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Location = new System.Drawing.Point(296, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(104, 23);
			this.label9.TabIndex = 9;
			this.label9.Text = "Units:";
			// 
			// lPixelHeight
			// 
			this.lPixelHeight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lPixelHeight.Location = new System.Drawing.Point(168, 48);
			this.lPixelHeight.Name = "lPixelHeight";
			this.lPixelHeight.Size = new System.Drawing.Size(24, 23);
			this.lPixelHeight.TabIndex = 8;
			// 
			// lPixelWidth
			// 
			this.lPixelWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lPixelWidth.Location = new System.Drawing.Point(168, 24);
			this.lPixelWidth.Name = "lPixelWidth";
			this.lPixelWidth.Size = new System.Drawing.Size(24, 23);
			this.lPixelWidth.TabIndex = 7;
			// 
			// rbPixels
			// 
			this.rbPixels.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPixels.Location = new System.Drawing.Point(296, 48);
			this.rbPixels.Name = "rbPixels";
			this.rbPixels.TabIndex = 5;
			this.rbPixels.Text = "pixels";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Width:";
			// 
			// tbPixelWidth
			// 
			this.tbPixelWidth.Location = new System.Drawing.Point(88, 24);
			this.tbPixelWidth.Name = "tbPixelWidth";
			this.tbPixelWidth.Size = new System.Drawing.Size(56, 20);
			this.tbPixelWidth.TabIndex = 2;
			this.tbPixelWidth.Text = "";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Height:";
			// 
			// rbPercent
			// 
			this.rbPercent.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPercent.Location = new System.Drawing.Point(296, 72);
			this.rbPercent.Name = "rbPercent";
			this.rbPercent.TabIndex = 6;
			this.rbPercent.Text = "percent";
			// 
			// tbPixelHeight
			// 
			this.tbPixelHeight.Location = new System.Drawing.Point(88, 48);
			this.tbPixelHeight.Name = "tbPixelHeight";
			this.tbPixelHeight.Size = new System.Drawing.Size(56, 20);
			this.tbPixelHeight.TabIndex = 4;
			this.tbPixelHeight.Text = "";
			// 
			// pCommonSizes
			// 
			this.pCommonSizes.Location = new System.Drawing.Point(16, 80);
			this.pCommonSizes.Name = "pCommonSizes";
			this.pCommonSizes.Size = new System.Drawing.Size(128, 24);
			this.pCommonSizes.TabIndex = 28;
			// 
			// rbPixelSize
			// 
			this.rbPixelSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPixelSize.Location = new System.Drawing.Point(8, 8);
			this.rbPixelSize.Name = "rbPixelSize";
			this.rbPixelSize.Size = new System.Drawing.Size(424, 24);
			this.rbPixelSize.TabIndex = 23;
			this.rbPixelSize.Text = "Pixel size";
			// 
			// gbMethod
			// 
			this.gbMethod.Controls.Add(this.rbResample);
			this.gbMethod.Controls.Add(this.rbCanvas);
			this.gbMethod.Controls.Add(this.pCanvas);
			this.gbMethod.Controls.Add(this.pResample);
			this.gbMethod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbMethod.Location = new System.Drawing.Point(8, 368);
			this.gbMethod.Name = "gbMethod";
			this.gbMethod.Size = new System.Drawing.Size(288, 136);
			this.gbMethod.TabIndex = 28;
			this.gbMethod.TabStop = false;
			this.gbMethod.Text = "Method";
			// 
			// rbResample
			// 
			this.rbResample.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbResample.Location = new System.Drawing.Point(16, 80);
			this.rbResample.Name = "rbResample";
			this.rbResample.Size = new System.Drawing.Size(264, 24);
			this.rbResample.TabIndex = 1;
			this.rbResample.Text = "Resample";
			// 
			// rbCanvas
			// 
			this.rbCanvas.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCanvas.Location = new System.Drawing.Point(16, 24);
			this.rbCanvas.Name = "rbCanvas";
			this.rbCanvas.Size = new System.Drawing.Size(264, 24);
			this.rbCanvas.TabIndex = 0;
			this.rbCanvas.Text = "Place on canvas";
			// 
			// pCanvas
			// 
			this.pCanvas.Controls.Add(this.pColor);
			this.pCanvas.Controls.Add(this.label4);
			this.pCanvas.Location = new System.Drawing.Point(32, 48);
			this.pCanvas.Name = "pCanvas";
			this.pCanvas.Size = new System.Drawing.Size(192, 24);
			this.pCanvas.TabIndex = 32;
			// 
			// pColor
			// 
			this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pColor.Location = new System.Drawing.Point(96, 0);
			this.pColor.Name = "pColor";
			this.pColor.Size = new System.Drawing.Size(96, 24);
			this.pColor.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 23);
			this.label4.TabIndex = 2;
			this.label4.Text = "Canvas color:";
			// 
			// pResample
			// 
			this.pResample.Controls.Add(this.cbFilter);
			this.pResample.Controls.Add(this.label5);
			this.pResample.Location = new System.Drawing.Point(32, 104);
			this.pResample.Name = "pResample";
			this.pResample.Size = new System.Drawing.Size(248, 24);
			this.pResample.TabIndex = 32;
			// 
			// cbFilter
			// 
			this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFilter.Items.AddRange(new object[] {
														  "Nearest Neighbor",
														  "Low Quality",
														  "High Quality",
														  "Bilinear",
														  "High Quality Bilinear",
														  "Bicubic",
														  "High Quality Bicubic",
														  "Box",
														  "Triangle",
														  "Hermite",
														  "Bell",
														  "Cubic B-Spline",
														  "Lanczos3",
														  "Mitchell",
														  "Cosine",
														  "Catmull-Rom",
														  "Quadratic",
														  "Quadratic B-Spline",
														  "Cubic Convolution",
														  "Lanczos8"});
			this.cbFilter.Location = new System.Drawing.Point(96, 0);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(152, 21);
			this.cbFilter.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(0, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "Filter:";
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(200, 520);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 29;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(360, 520);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 30;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(280, 520);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 31;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lOutputSize);
			this.groupBox1.Controls.Add(this.lInputSize);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(304, 368);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(128, 136);
			this.groupBox1.TabIndex = 33;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Info";
			// 
			// lOutputSize
			// 
			this.lOutputSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lOutputSize.Location = new System.Drawing.Point(16, 104);
			this.lOutputSize.Name = "lOutputSize";
			this.lOutputSize.Size = new System.Drawing.Size(104, 23);
			this.lOutputSize.TabIndex = 3;
			// 
			// lInputSize
			// 
			this.lInputSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lInputSize.Location = new System.Drawing.Point(16, 48);
			this.lInputSize.Name = "lInputSize";
			this.lInputSize.Size = new System.Drawing.Size(104, 23);
			this.lInputSize.TabIndex = 2;
			// 
			// label8
			// 
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Location = new System.Drawing.Point(16, 80);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(104, 23);
			this.label8.TabIndex = 1;
			this.label8.Text = "Output size:";
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Location = new System.Drawing.Point(16, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(104, 23);
			this.label7.TabIndex = 0;
			this.label7.Text = "Input size:";
			// 
			// ResizeImageCommandDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(442, 552);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.gbMethod);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.gbPrintSize);
			this.Controls.Add(this.rbPrintSize);
			this.Controls.Add(this.gbPixelSize);
			this.Controls.Add(this.rbPixelSize);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ResizeImageCommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Resize";
			this.groupBox3.ResumeLayout(false);
			this.gbPrintSize.ResumeLayout(false);
			this.gbPixelSize.ResumeLayout(false);
			this.gbMethod.ResumeLayout(false);
			this.pCanvas.ResumeLayout(false);
			this.pResample.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
