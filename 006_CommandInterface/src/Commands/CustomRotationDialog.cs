/*
 * Dialog for editing a RotateFlipImageCommand's free-rotation settings (angle, background colour,
 * resampling filter, keep-original-size and crop) with a live thumbnail preview. The constructor
 * wires the controls and handlers, then UpdateView copies the command's values into the controls
 * while the updating flag makes the handlers ignore the change events this causes. Each handler
 * writes one setting back into cmd and calls UpdatePreview, which rotates the small bmpPreview
 * copy into bmpPreviewOutput through RotateFlipJob. The preview stays blank until SetPreview
 * supplies a picture, and presets are saved on close only when the result is OK.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using Languages;
using Pictures;
using WelmeRa;
using WelmeRa.Forms;
using WelmeRa.Controls;

namespace CommandInterface.Commands
{
	public sealed class CustomRotationDialog : Form, IImageCommandControl, IImageCommandControlPreview
	{
		#region Fields

		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox4;
		private Label label5;
		private PictureBox pbPreview;
		private ComboBox cbFilter;
		private CheckBox chbCrop;
		private Panel pCancel;
		private Panel pOK;
		private Panel pDefaults;
		private Panel pDegrees;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components;

		private Language language;
		private RotateFlipImageCommand cmd;
		private RotateFlipJob rotateFlipJob;
		private TrackBoxText tbtDegrees;
		private Label label1;
		private Panel pColor;
		private CheckBox chbKeepOriginalSize;
		/// <summary>
		/// Thumbnail of the source picture, scaled once in SetPreview; each redraw rotates from
		/// this copy, not from the previous output.
		/// </summary>
		private Bitmap bmpPreview;
		private Bitmap bmpPreviewOutput;
		/// <summary>
		/// True while UpdateView pushes command values into the controls, so the change handlers
		/// neither write those values back nor redraw once per control.
		/// </summary>
		private bool updating;

		#endregion

		#region Properties

		public ImageCommand Command
		{
			get
			{
				return cmd;
			}
		}

		public bool AllowPreview { get { return true; } }

		#endregion
		#region Constructors

		public CustomRotationDialog(Language language, RotateFlipImageCommand cmd, bool loadLastPreset)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.language = language;
			this.cmd = cmd;

			rotateFlipJob = new RotateFlipJob(language);

			// The last preset must be loaded before UpdateView runs at the end of the constructor,
			// so that the controls show it.
			if (loadLastPreset)
			{
				this.cmd.LoadLastPreset();
			}

			FenviriaForm fenviriaForm = new FenviriaForm(this, pOK, pCancel, pDefaults, null);

			// The angle range is -180 to 180 degrees; Round = 0 keeps the values whole numbers.
			tbtDegrees = new TrackBoxText("Degrees", -180, 180);
			tbtDegrees.Dock = DockStyle.Fill;
			tbtDegrees.Parent = pDegrees;
			tbtDegrees.Round = 0;

			language.Translate(this, this.Name);
			language.Translate(cbFilter, "ResamplingFilters");

			tbtDegrees.ValueChanged += new EventHandler(TrackBoxTextOnValueChanged);
			pColor.Click += new EventHandler(PanelColorOnClick);
			cbFilter.SelectedIndexChanged += new EventHandler(ComboBoxOnSelectedIndexChanged);
			chbKeepOriginalSize.Click += new EventHandler(CheckBoxKeepOriginalSizeOnClick);
			chbCrop.Click += new EventHandler(CheckBoxCropOnClick);
			fenviriaForm.ButtonOK.Click += new EventHandler(ButtonOKOnClick);
			fenviriaForm.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);

			UpdateView();
		}

		#endregion
		#region Methods
		public void UpdateView()
		{
			updating = true;

			tbtDegrees.Value = cmd.Angle;
			pColor.BackColor = cmd.ColBackground;

			// The index order here must match the item order in cbFilter and the reverse switch in
			// ComboBoxOnSelectedIndexChanged; any mode not listed leaves the selection as it was.
			switch (cmd.Interpolation)
			{
				case InterpolationMode.NearestNeighbor: cbFilter.SelectedIndex = 0; break;
				case InterpolationMode.Low: cbFilter.SelectedIndex = 1; break;
				case InterpolationMode.High: cbFilter.SelectedIndex = 2; break;
				case InterpolationMode.Bilinear: cbFilter.SelectedIndex = 3; break;
				case InterpolationMode.HighQualityBilinear: cbFilter.SelectedIndex = 4; break;
				case InterpolationMode.Bicubic: cbFilter.SelectedIndex = 5; break;
				case InterpolationMode.HighQualityBicubic: cbFilter.SelectedIndex = 6; break;
			}

			chbKeepOriginalSize.Checked = cmd.KeepOriginalSize;
			// Crop can only be changed while keep-original-size is checked.
			chbCrop.Enabled = chbKeepOriginalSize.Checked;
			chbCrop.Checked = cmd.Crop;

			UpdatePreview();

			updating = false;
		}

		public void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask)
		{
			Image bmp = picture.Bitmap;
			// Scales the picture into a thumbnail of the size IsotropicSize returns for a 128 by
			// 128 box, drawn with high-quality bicubic filtering.
			Size size = IsotropicSize.GetIsotropicSize(bmp.Size, new Size(128, 128), false);

			this.bmpPreview = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);

			Graphics grfx = Graphics.FromImage(bmpPreview);

			grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
			grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
			grfx.DrawImage(bmp, new Rectangle(0, 0, size.Width, size.Height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);

			grfx.Dispose();

			UpdatePreview();
		}
		#endregion
		#region Private Methods
		private void UpdatePreview()
		{
			if (bmpPreview == null)
				return;

			// The output bitmap is created once by cloning the thumbnail and is then passed by
			// reference, so FreeRotate may reuse or replace it on each redraw.
			if (bmpPreviewOutput == null)
			{
				this.bmpPreviewOutput = (Bitmap) bmpPreview.Clone();
			}

			rotateFlipJob.FreeRotate(bmpPreview, ref bmpPreviewOutput, cmd);

			pbPreview.Image = bmpPreviewOutput;
		}
		#endregion

		#region Events
		protected override void OnClosed(EventArgs ea)
		{
			// Settings become the stored presets only on OK; cancelling leaves them unsaved.
			if (DialogResult == DialogResult.OK)
			{
				cmd.SavePresets();
			}

			base.OnClosed(ea);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (bmpPreview != null)
				{
					bmpPreview.Dispose();
				}

				if (bmpPreviewOutput != null)
				{
					bmpPreviewOutput.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		
		//-------------------------------------------------

		private void TrackBoxTextOnValueChanged(Object obj, EventArgs ea)
		{
			if (updating) return;

			cmd.Angle = (float) tbtDegrees.Value;

			UpdatePreview();
		}

		private void PanelColorOnClick(Object obj, EventArgs ea)
		{
			ColorDialog colorDialog = new ColorDialog();

			colorDialog.AllowFullOpen = true;
			colorDialog.AnyColor = true;
			colorDialog.Color = pColor.BackColor;

			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				cmd.ColBackground = colorDialog.Color;

				pColor.BackColor = colorDialog.Color;

				UpdatePreview();
			}

			colorDialog.Dispose();
		}

		private void ComboBoxOnSelectedIndexChanged(Object obj, EventArgs ea)
		{
			if (updating) return;

			switch (cbFilter.SelectedIndex)
			{
				case 0: cmd.Interpolation = InterpolationMode.NearestNeighbor; break;
				case 1: cmd.Interpolation = InterpolationMode.Low; break;
				case 2: cmd.Interpolation = InterpolationMode.High; break;
				case 3: cmd.Interpolation = InterpolationMode.Bilinear; break;
				case 4: cmd.Interpolation = InterpolationMode.HighQualityBilinear; break;
				case 5: cmd.Interpolation = InterpolationMode.Bicubic; break;
				case 6: cmd.Interpolation = InterpolationMode.HighQualityBicubic; break;
			}

			UpdatePreview();
		}

		private void CheckBoxKeepOriginalSizeOnClick(Object obj, EventArgs ea)
		{
			if (updating) return;

			cmd.KeepOriginalSize = chbKeepOriginalSize.Checked;
			chbCrop.Enabled = chbKeepOriginalSize.Checked;

			UpdatePreview();
		}

		private void CheckBoxCropOnClick(Object obj, EventArgs ea)
		{
			if (updating) return;

			cmd.Crop = chbCrop.Checked;

			UpdatePreview();
		}

		private void ButtonOKOnClick(Object obj, EventArgs ea)
		{
			// A zero angle counts as no change: the result becomes Cancel, so OnClosed does not
			// save presets.
			if (cmd.Angle == 0)
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		private void ButtonDefaultsOnClick(Object obj, EventArgs ea)
		{
			// Resets cmd to its default preset, then UpdateView refreshes every control and the
			// preview.
			cmd.SetPreset(cmd.DefaultPreset);

			UpdateView();
		}

		#endregion
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pDegrees = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.chbKeepOriginalSize = new System.Windows.Forms.CheckBox();
			this.pColor = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.chbCrop = new System.Windows.Forms.CheckBox();
			this.cbFilter = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pDegrees);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 64);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Control";
			// 
			// pDegrees
			// 
			this.pDegrees.Location = new System.Drawing.Point(16, 24);
			this.pDegrees.Name = "pDegrees";
			this.pDegrees.Size = new System.Drawing.Size(368, 24);
			this.pDegrees.TabIndex = 7;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pbPreview);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 80);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(216, 224);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Preview";
			// 
			// pbPreview
			// 
			this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbPreview.Location = new System.Drawing.Point(16, 24);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(182, 182);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbPreview.TabIndex = 0;
			this.pbPreview.TabStop = false;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.chbKeepOriginalSize);
			this.groupBox4.Controls.Add(this.pColor);
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.chbCrop);
			this.groupBox4.Controls.Add(this.cbFilter);
			this.groupBox4.Controls.Add(this.label5);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Location = new System.Drawing.Point(232, 80);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(176, 224);
			this.groupBox4.TabIndex = 9;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Options";
			// 
			// chbKeepOriginalSize
			// 
			this.chbKeepOriginalSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbKeepOriginalSize.Location = new System.Drawing.Point(16, 112);
			this.chbKeepOriginalSize.Name = "chbKeepOriginalSize";
			this.chbKeepOriginalSize.Size = new System.Drawing.Size(144, 24);
			this.chbKeepOriginalSize.TabIndex = 11;
			this.chbKeepOriginalSize.Text = "keep original size";
			// 
			// pColor
			// 
			this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pColor.Location = new System.Drawing.Point(72, 24);
			this.pColor.Name = "pColor";
			this.pColor.Size = new System.Drawing.Size(88, 24);
			this.pColor.TabIndex = 10;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 9;
			this.label1.Text = "Color:";
			// 
			// chbCrop
			// 
			this.chbCrop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCrop.Location = new System.Drawing.Point(32, 136);
			this.chbCrop.Name = "chbCrop";
			this.chbCrop.Size = new System.Drawing.Size(128, 24);
			this.chbCrop.TabIndex = 8;
			this.chbCrop.Text = "crop";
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
														  "High Quality Bicubic"});
			this.cbFilter.Location = new System.Drawing.Point(16, 80);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(144, 21);
			this.cbFilter.TabIndex = 6;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(144, 23);
			this.label5.TabIndex = 5;
			this.label5.Text = "Filter:";
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(336, 320);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 10;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(256, 320);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 11;
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(176, 320);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 12;
			// 
			// CustomRotationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(418, 352);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomRotationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Custom Rotation";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
