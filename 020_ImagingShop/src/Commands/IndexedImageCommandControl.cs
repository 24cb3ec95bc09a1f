using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using ViewerControls;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits an IndexedImageCommand: number of colours, quantization, dithering and where the
	/// palette comes from. The palette box shows the palette the job last used; in Custom mode its
	/// colours can be edited and become the command's palette. Each edit is written back to the
	/// command before ValueChanged is raised.
	/// </summary>
	public sealed class IndexedImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel pColors;
		private System.Windows.Forms.ComboBox cbQuantization;
		private System.Windows.Forms.ComboBox cbDithering;
		private System.Windows.Forms.Panel pDitheringAmount;
		private System.Windows.Forms.CheckBox chbDitheringColor;
		private System.Windows.Forms.ComboBox cbPaletteMode;

		private System.ComponentModel.Container components = null;
		event EventHandler ev;

		private NumberBox nbColors;
		private TrackBoxText tbtDitheringAmount;
		private PaletteBox paletteBox;

		private IndexedImageCommand cmd;
		private IndexedJob job;

		/// <summary>
		/// Set while the controls are filled from the command, so their change events are not
		/// echoed back.
		/// </summary>
		private bool updating;

		public ImageCommand Command
		{
			get { return this.cmd; }
		}

		public event EventHandler ValueChanged
		{
			add { this.ev += value; }
			remove { this.ev -= value; }
		}

		public IndexedImageCommandControl(IndexedImageCommand cmd, IndexedJob job)
		{
			this.InitializeComponent();
			this.cmd = cmd;
			this.job = job;

			this.Text = cmd.Text;

			this.nbColors = new NumberBox();
			this.nbColors.Dock = DockStyle.Fill;
			this.nbColors.Minimum = 2;
			this.nbColors.Maximum = 256;
			this.nbColors.Parent = this.pColors;

			this.tbtDitheringAmount = new TrackBoxText("Dithering amount", 0, 100);
			this.tbtDitheringAmount.Round = 0;
			this.tbtDitheringAmount.Dock = DockStyle.Fill;
			this.tbtDitheringAmount.Parent = this.pDitheringAmount;

			this.paletteBox = new PaletteBox();
			this.paletteBox.Location = new Point(8, 200);
			this.paletteBox.Size = new Size(384, 96);
			this.paletteBox.Parent = this;

			// The items follow the order of the enumerations, so an index is a value.
			this.cbQuantization.Items.AddRange(Enum.GetNames(typeof(QuantizationMethod)));
			this.cbDithering.Items.AddRange(Enum.GetNames(typeof(DitheringMethod)));
			this.cbPaletteMode.Items.AddRange(Enum.GetNames(typeof(PaletteDetermination)));

			MainClass.Language.Translate(this, this.Name);

			EventHandler a = new EventHandler(this.ControlOnValueChanged);
			this.nbColors.ValueChanged += a;
			this.cbQuantization.SelectedIndexChanged += a;
			this.cbDithering.SelectedIndexChanged += a;
			this.tbtDitheringAmount.ValueChanged += a;
			this.chbDitheringColor.Click += a;
			this.cbPaletteMode.SelectedIndexChanged += a;
			this.paletteBox.PaletteChanged += new EventHandler(this.PaletteBoxOnPaletteChanged);
			this.job.PaletteChanged += new PaletteChangedDelegate(this.JobOnPaletteChanged);

			this.UpdateView();
		}

		public void UpdateView()
		{
			this.updating = true;

			this.nbColors.Value = cmd.Colors;
			this.cbQuantization.SelectedIndex = (int)cmd.Quantization;
			this.cbDithering.SelectedIndex = (int)cmd.Dithering;
			this.tbtDitheringAmount.Value = cmd.DitheringAmount;
			this.chbDitheringColor.Checked = cmd.DitheringColor;
			this.cbPaletteMode.SelectedIndex = (int)cmd.PaletteMode;
			if (cmd.Palette != null)
				this.paletteBox.Palette = (Color[])cmd.Palette.Clone();
			UpdateEnabled();

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			cmd.Colors = (ushort)rnd.Next(2, 257);
			cmd.Quantization = (QuantizationMethod)rnd.Next(this.cbQuantization.Items.Count);
			cmd.Dithering = (DitheringMethod)rnd.Next(this.cbDithering.Items.Count);
			cmd.DitheringAmount = (ushort)rnd.Next(0, 101);

			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			cmd.Colors = (ushort)this.nbColors.Value;
			cmd.Quantization = (QuantizationMethod)Math.Max(this.cbQuantization.SelectedIndex, 0);
			cmd.Dithering = (DitheringMethod)Math.Max(this.cbDithering.SelectedIndex, 0);
			cmd.DitheringAmount = (ushort)Math.Round(this.tbtDitheringAmount.Value);
			cmd.DitheringColor = this.chbDitheringColor.Checked;
			cmd.PaletteMode = (PaletteDetermination)Math.Max(this.cbPaletteMode.SelectedIndex, 0);
			if (cmd.PaletteMode == PaletteDetermination.Custom && this.paletteBox.Palette != null)
				cmd.Palette = (Color[])this.paletteBox.Palette.Clone();
			UpdateEnabled();

			if (this.ev != null)
				this.ev(this, EventArgs.Empty);
		}

		private void UpdateEnabled()
		{
			this.pColors.Enabled = cmd.PaletteMode != PaletteDetermination.Custom;
			this.cbQuantization.Enabled = cmd.PaletteMode == PaletteDetermination.Determine;
			this.pDitheringAmount.Enabled = cmd.Dithering != DitheringMethod.NearestNeighbor;
			this.paletteBox.Enabled = cmd.PaletteMode == PaletteDetermination.Custom;
		}

		private void ControlOnValueChanged(object obj, EventArgs ea)
		{
			if (this.updating)
				return;

			PerformValueChanged();
		}

		private void PaletteBoxOnPaletteChanged(object obj, EventArgs ea)
		{
			if (this.updating || cmd.PaletteMode != PaletteDetermination.Custom)
				return;

			PerformValueChanged();
		}

		/// <summary>
		/// The job reports the palette it used, possibly from its own thread.
		/// </summary>
		private void JobOnPaletteChanged(Color[] palette)
		{
			if (this.IsDisposed)
				return;

			if (this.InvokeRequired)
			{
				this.BeginInvoke(new PaletteChangedDelegate(this.JobOnPaletteChanged), new object[] {palette});
				return;
			}

			this.updating = true;
			this.paletteBox.Palette = palette;
			this.updating = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.job.PaletteChanged -= new PaletteChangedDelegate(this.JobOnPaletteChanged);
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pColors = new System.Windows.Forms.Panel();
			this.cbQuantization = new System.Windows.Forms.ComboBox();
			this.cbDithering = new System.Windows.Forms.ComboBox();
			this.pDitheringAmount = new System.Windows.Forms.Panel();
			this.chbDitheringColor = new System.Windows.Forms.CheckBox();
			this.cbPaletteMode = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Palette:";
			// 
			// cbPaletteMode
			// 
			this.cbPaletteMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPaletteMode.Location = new System.Drawing.Point(112, 8);
			this.cbPaletteMode.Name = "cbPaletteMode";
			this.cbPaletteMode.Size = new System.Drawing.Size(280, 21);
			this.cbPaletteMode.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Colors:";
			// 
			// pColors
			// 
			this.pColors.Location = new System.Drawing.Point(112, 40);
			this.pColors.Name = "pColors";
			this.pColors.Size = new System.Drawing.Size(80, 20);
			this.pColors.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Quantization:";
			// 
			// cbQuantization
			// 
			this.cbQuantization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuantization.Location = new System.Drawing.Point(112, 72);
			this.cbQuantization.Name = "cbQuantization";
			this.cbQuantization.Size = new System.Drawing.Size(280, 21);
			this.cbQuantization.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(8, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "Dithering:";
			// 
			// cbDithering
			// 
			this.cbDithering.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDithering.Location = new System.Drawing.Point(112, 104);
			this.cbDithering.Name = "cbDithering";
			this.cbDithering.Size = new System.Drawing.Size(280, 21);
			this.cbDithering.TabIndex = 7;
			// 
			// pDitheringAmount
			// 
			this.pDitheringAmount.Location = new System.Drawing.Point(8, 136);
			this.pDitheringAmount.Name = "pDitheringAmount";
			this.pDitheringAmount.Size = new System.Drawing.Size(384, 20);
			this.pDitheringAmount.TabIndex = 8;
			// 
			// chbDitheringColor
			// 
			this.chbDitheringColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDitheringColor.Location = new System.Drawing.Point(8, 164);
			this.chbDitheringColor.Name = "chbDitheringColor";
			this.chbDitheringColor.Size = new System.Drawing.Size(384, 24);
			this.chbDitheringColor.TabIndex = 9;
			this.chbDitheringColor.Text = "color dithering";
			// 
			// IndexedImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.chbDitheringColor,
					this.pDitheringAmount,
					this.cbDithering,
					this.label4,
					this.cbQuantization,
					this.label3,
					this.pColors,
					this.label2,
					this.cbPaletteMode,
					this.label1});
			this.Name = "IndexedImageCommandControl";
			this.Size = new System.Drawing.Size(400, 304);
			this.ResumeLayout(false);

		}
	}
}
