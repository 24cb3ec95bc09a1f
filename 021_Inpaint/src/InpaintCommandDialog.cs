/*
 * Holds the settings dialog for an inpaint command. The constructor builds the custom sliders,
 * buttons and image box inside placeholder panels, wires the events, and loads the command's
 * values through UpdateView. SetPreview supplies the input picture and the mask. It has to be
 * called before Generate Preview is clicked, because that handler reads both. The preview button
 * runs an InpaintJob on that input, and the dropper and color dialog set the target color. The
 * command's values change only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using CommandInterface.Tools;
using WelmeRa.Controls;
using WelmeRa.Forms;
using Languages;
using Pictures;
using ViewerControls;

namespace Inpaint {
	public sealed class InpaintCommandDialog : Form, IImageCommandControl, IImageCommandControlPreview {
		private Panel pOK;
		private Panel pCancel;
		private Panel pPreview;
		private Panel pGeneratePreview;
		private CheckBox chbDominantColor;
		private Panel pTolerance;
		private Panel pColor;

		private Panel pRadius;
		private Panel pIterations;
		private Panel pOptions;
		private Label lNote;
		private Panel pPickColor;
		private Label lBorder;
		private Panel pBorder;
		private System.ComponentModel.Container components;

		private InpaintCommand cmd;
		private Language language;

		private ImageBox imageBox;
		private TrackBoxText tbtRadius;
		private TrackBoxText tbtIterations;
		private PushButton bPickColor;
		private TrackBoxText tbtTolerance;
		private NumberBox nbBorder;
		private Picture picInput;

		/// <summary>
		/// The mask from SetPreview, stored as given and passed unchanged to every preview job.
		/// </summary>
		private byte[,] mask;

		/// <summary>
		/// Created on the first preview and reused afterwards, so later previews write into the
		/// same bitmap.
		/// </summary>
		private Picture picPreview;

		public ImageCommand Command {
			get {
				return cmd;
			}
		}

		private PanTool panTool = new PanTool();
		private DropperTool dropperTool = new DropperTool();

		public InpaintCommandDialog(InpaintCommand cmd, Language language) {
			InitializeComponent();

			this.cmd = cmd;
			this.language = language;

			Icon = new Icon( Assembly.GetExecutingAssembly().GetManifestResourceStream("Inpaint.Icon.ico"));

			Text = cmd.Text;

			FenviriaForm fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			imageBox = new ImageBox();
			imageBox.CurrentTool = panTool;
			imageBox.Dock = DockStyle.Fill;
			imageBox.Parent = pPreview;

			PushButton button = new PushButton("Generate Preview");
			button.Dock = DockStyle.Fill;
			button.Parent = pGeneratePreview;

			// Round = 0 keeps whole numbers, so the UInt16 casts in OnClosed lose nothing. Radius
			// runs from 1 to 15.
			tbtRadius = new TrackBoxText("Radius", 1, 15);
			tbtRadius.Dock = DockStyle.Fill;
			tbtRadius.Parent = pRadius;
			tbtRadius.Round = 0;

			tbtIterations = new TrackBoxText("Iterations", 1, 1000);
			tbtIterations.Dock = DockStyle.Fill;
			tbtIterations.Parent = pIterations;
			tbtIterations.Round = 0;

			PreviewImageList listAttributes = new PreviewImageList();
			bPickColor = new PushButton("", listAttributes.ImageList, listAttributes.ImageListDisabled, 7, true);
			bPickColor.Dock = DockStyle.Fill;
			bPickColor.Parent = pPickColor;

			// Tolerance runs from 0 to 254, so it fits the UInt16 written back on OK.
			tbtTolerance = new TrackBoxText("Tolerance", 0, 254);
			tbtTolerance.Dock = DockStyle.Fill;
			tbtTolerance.Parent = pTolerance;
			tbtTolerance.Round = 0;

			nbBorder = new NumberBox();
			nbBorder.Dock = DockStyle.Fill;
			nbBorder.Minimum = 0;
			nbBorder.Maximum = 10;
			nbBorder.Parent = pBorder;

			language.Translate(this, this.Name);

			dropperTool.ColorPicked += DropperToolOnColorPicked;
			button.Click += ButtonGeneratePreviewOnClick;
			chbDominantColor.Click += CheckBoxDominantColorOnClick;
			bPickColor.Click += ButtonPickColorOnClick;
			pColor.Click += PanelColorOnClick;

			// Loads the command's current values and sets which color controls are enabled.
			UpdateView();
		}

		public void UpdateView() {
			tbtRadius.Value = cmd.Radius;
			tbtIterations.Value = cmd.Iterations;
			chbDominantColor.Checked = cmd.ByColor;
			pColor.BackColor = cmd.Color;
			tbtTolerance.Value = cmd.Tolerance;
			nbBorder.Value = cmd.Border ;
			UpdateStats();
		}

		/// <summary>
		/// An empty box uses the picture as it is. Otherwise the box is copied 1:1 with
		/// nearest-neighbour sampling, so pixels are not blended. For example, a box (10, 20, 50,
		/// 40) gives a 50×40 bitmap whose origin is source pixel (10, 20). The mask is kept as
		/// given and is not cropped.
		/// </summary>
		public void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask) {
			if (boundingBox.IsEmpty) {
				picInput = picture;
			} else {
				Bitmap bitmap = new Bitmap(boundingBox.Width, boundingBox.Height, PixelFormat.Format32bppPArgb);
				Graphics graph = Graphics.FromImage(bitmap);
				graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				graph.DrawImage(picture.Bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), boundingBox.X, boundingBox.Y, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
				graph.Dispose();
				picInput = new Picture();
				picInput.Bitmap = bitmap;
			}

			this.mask = mask;

			imageBox.Picture = picInput;
		}

		/// <summary>
		/// The color, tolerance and border controls are usable only while the dominant-color option
		/// is checked.
		/// </summary>
		private void UpdateStats() {
			bPickColor.Enabled = chbDominantColor.Checked;
			pColor.Enabled = chbDominantColor.Checked;
			tbtTolerance.Enabled = chbDominantColor.Checked;
			lBorder.Enabled = chbDominantColor.Checked;
			pBorder.Enabled = chbDominantColor.Checked;
		}

		#region Event Handling

		/// <summary>
		/// Releases the pick button and goes back to panning, so each press of the button picks one
		/// color.
		/// </summary>
		private void DropperToolOnColorPicked(Color color) {
			pColor.BackColor = color;
			bPickColor.Pushed = false;
			imageBox.CurrentTool = panTool;
		}

		/// <summary>
		/// Only the color, tolerance and border settings reach the preview job. Radius and
		/// iterations are not passed.
		/// </summary>
		private void ButtonGeneratePreviewOnClick(object obj, EventArgs ea) {
			imageBox.Picture = null;

			Bitmap bitmap = null;

			if (picPreview == null) {
				// The first preview allocates an output the same size as the input.
				bitmap = new Bitmap(picInput.Bitmap.Width, picInput.Bitmap.Height , PixelFormat.Format32bppPArgb);
			} else {
				bitmap = picPreview.Bitmap;
			}

			InpaintJob inpaintJob = new InpaintJob(language);
			// The bitmap is passed by ref, so the job works on the caller's bitmap variable.
			inpaintJob.GeneratePreview(picInput.Bitmap, ref bitmap, mask, chbDominantColor.Checked, pColor.BackColor, (int)tbtTolerance.Value, nbBorder.Value);
			inpaintJob = null;

			if (picPreview == null) {
				picPreview = new Picture();
				picPreview.Bitmap = bitmap;
			}

			imageBox.Picture = picPreview;
			// Shown once a preview exists, to explain that its black areas are the ones to be
			// inpainted.
			lNote.Visible = true;
		}

		private void CheckBoxDominantColorOnClick(object obj, EventArgs ea) {
			UpdateStats();
		}

		/// <summary>
		/// The button's pushed state chooses between the dropper and the pan tool.
		/// </summary>
		private void ButtonPickColorOnClick(object obj, EventArgs ea) {
			if (bPickColor.Pushed) {
				imageBox.CurrentTool = dropperTool;
			} else {
				imageBox.CurrentTool = panTool;
			}
		}

		/// <summary>
		/// Opens a color dialog that starts at the current color. Only OK replaces the color, and
		/// the dialog is disposed either way.
		/// </summary>
		private void PanelColorOnClick(object obj, EventArgs ea) {
			ColorDialog dialog = new ColorDialog();
			dialog.AllowFullOpen = true;
			dialog.AnyColor = true;
			dialog.Color = pColor.BackColor;
			dialog.FullOpen = true;
			dialog.SolidColorOnly = false;
			if (dialog.ShowDialog().Equals(DialogResult.OK)) {
				pColor.BackColor = dialog.Color;
			}
			dialog.Dispose();
		}

		#endregion

		protected override void OnResize(EventArgs ea) {
			base.OnResize(ea);

			// Centers the options horizontally and keeps them 48 pixels above the bottom edge. At
			// 272×454 with a 256×136 panel, this gives (8, 270).
			pOptions.Location = new Point((ClientSize.Width - pOptions.Width) >> 1, ClientSize.Height - pOptions.Height - 48);
		}

		protected override void OnClosed(EventArgs ea) {
			// Cancel leaves the command untouched. OK copies every control back, cast to UInt16.
			if (DialogResult.Equals(DialogResult.OK)) {
				cmd.Radius = (UInt16)tbtRadius.Value;
				cmd.Iterations = (UInt16)tbtIterations.Value;
				cmd.ByColor = chbDominantColor.Checked;
				cmd.Color = pColor.BackColor;
				cmd.Tolerance = (UInt16)tbtTolerance.Value;
				cmd.Border = (UInt16)nbBorder.Value;
			}

			base.OnClosed(ea);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the placeholder panels that the constructor fills with controls, then sets the
		/// form size and its minimum size.
		/// </summary>
		private void InitializeComponent() {
			pOK = new System.Windows.Forms.Panel();
			pCancel = new System.Windows.Forms.Panel();
			pPreview = new System.Windows.Forms.Panel();
			pGeneratePreview = new System.Windows.Forms.Panel();
			pOptions = new System.Windows.Forms.Panel();
			pPickColor = new System.Windows.Forms.Panel();
			pTolerance = new System.Windows.Forms.Panel();
			pRadius = new System.Windows.Forms.Panel();
			chbDominantColor = new System.Windows.Forms.CheckBox();
			pIterations = new System.Windows.Forms.Panel();
			pColor = new System.Windows.Forms.Panel();
			lNote = new System.Windows.Forms.Label();
			lBorder = new System.Windows.Forms.Label();
			pBorder = new System.Windows.Forms.Panel();
			this.pOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pOK.Location = new System.Drawing.Point(112, 422);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 2;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pCancel.Location = new System.Drawing.Point(192, 422);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 3;
			// 
			// pPreview
			// 
			this.pPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pPreview.Location = new System.Drawing.Point(8, 8);
			this.pPreview.Name = "pPreview";
			this.pPreview.Size = new System.Drawing.Size(256, 192);
			this.pPreview.TabIndex = 7;
			// 
			// pGeneratePreview
			// 
			this.pGeneratePreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pGeneratePreview.Location = new System.Drawing.Point(120, 208);
			this.pGeneratePreview.Name = "pGeneratePreview";
			this.pGeneratePreview.Size = new System.Drawing.Size(144, 24);
			this.pGeneratePreview.TabIndex = 8;
			// 
			// pOptions
			// 
			this.pOptions.Controls.Add(this.pBorder);
			this.pOptions.Controls.Add(this.lBorder);
			this.pOptions.Controls.Add(this.pPickColor);
			this.pOptions.Controls.Add(this.pTolerance);
			this.pOptions.Controls.Add(this.pRadius);
			this.pOptions.Controls.Add(this.chbDominantColor);
			this.pOptions.Controls.Add(this.pIterations);
			this.pOptions.Controls.Add(this.pColor);
			this.pOptions.Location = new System.Drawing.Point(8, 272);
			this.pOptions.Name = "pOptions";
			this.pOptions.Size = new System.Drawing.Size(256, 136);
			this.pOptions.TabIndex = 9;
			// 
			// pPickColor
			// 
			this.pPickColor.Location = new System.Drawing.Point(184, 56);
			this.pPickColor.Name = "pPickColor";
			this.pPickColor.Size = new System.Drawing.Size(22, 22);
			this.pPickColor.TabIndex = 7;
			// 
			// pTolerance
			// 
			this.pTolerance.Location = new System.Drawing.Point(0, 88);
			this.pTolerance.Name = "pTolerance";
			this.pTolerance.Size = new System.Drawing.Size(256, 20);
			this.pTolerance.TabIndex = 5;
			// 
			// pRadius
			// 
			this.pRadius.Location = new System.Drawing.Point(0, 0);
			this.pRadius.Name = "pRadius";
			this.pRadius.Size = new System.Drawing.Size(256, 20);
			this.pRadius.TabIndex = 0;
			// 
			// chbDominantColor
			// 
			this.chbDominantColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDominantColor.Location = new System.Drawing.Point(0, 56);
			this.chbDominantColor.Name = "chbDominantColor";
			this.chbDominantColor.Size = new System.Drawing.Size(184, 24);
			this.chbDominantColor.TabIndex = 4;
			this.chbDominantColor.Text = "apply to dominant color";
			// 
			// pIterations
			// 
			this.pIterations.Location = new System.Drawing.Point(0, 24);
			this.pIterations.Name = "pIterations";
			this.pIterations.Size = new System.Drawing.Size(256, 20);
			this.pIterations.TabIndex = 1;
			// 
			// pColor
			// 
			this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pColor.Location = new System.Drawing.Point(208, 56);
			this.pColor.Name = "pColor";
			this.pColor.Size = new System.Drawing.Size(48, 24);
			this.pColor.TabIndex = 6;
			// 
			// lNote
			// 
			this.lNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lNote.Location = new System.Drawing.Point(8, 240);
			this.lNote.Name = "lNote";
			this.lNote.Size = new System.Drawing.Size(256, 23);
			this.lNote.TabIndex = 10;
			this.lNote.Text = "Note: Black areas will be inpainted.";
			this.lNote.Visible = false;
			// 
			// lBorder
			// 
			this.lBorder.Location = new System.Drawing.Point(0, 112);
			this.lBorder.Name = "lBorder";
			this.lBorder.Size = new System.Drawing.Size(128, 23);
			this.lBorder.TabIndex = 8;
			this.lBorder.Text = "additional border:";
			// 
			// pBorder
			// 
			this.pBorder.Location = new System.Drawing.Point(136, 112);
			this.pBorder.Name = "pBorder";
			this.pBorder.Size = new System.Drawing.Size(60, 24);
			this.pBorder.TabIndex = 9;
			// 
			// InpaintCommandDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 454);
			this.Controls.Add(this.lNote);
			this.Controls.Add(this.pOptions);
			this.Controls.Add(this.pGeneratePreview);
			this.Controls.Add(this.pPreview);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(280, 434);
			this.Name = "InpaintCommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InpaintCommandDialog";
			this.pOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
