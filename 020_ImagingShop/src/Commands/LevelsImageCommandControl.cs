/*
 * Keeps one LevelsImageCommand's per-channel levels in sync with two TapControl strips, and draws
 * a histogram of the previewed picture. The channel combo picks which four values GetLevels and
 * SetLevels read and write. UpdateView copies the command into the markers and labels while the
 * updating flag is set. Marker edits go through PerformValueChanged, which writes the markers back
 * before notifying listeners. SetPreview replaces the histogram counts and peaks from the preview
 * bitmap and repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Pictures;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits the input and output levels of a LevelsImageCommand per channel (RGB, red, green,
	/// blue) with two marker strips below the channel's histogram. Each edit is written back to
	/// the command before ValueChanged is raised.
	/// </summary>
	public sealed class LevelsImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues, IImageCommandControlPreview
	{
		/// <summary>
		/// Passed with the preview bitmap to HistogramCounterData in SetPreview.
		/// </summary>
		private const int HISTOGRAM_STEP = 10;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbChannel;
		private System.Windows.Forms.PictureBox pbHistogram;
		private System.Windows.Forms.Label lInput;
		private System.Windows.Forms.Label lOutput;

		private System.ComponentModel.Container components = null;
		event EventHandler ev;

		private TapControl tapInput;
		private TapControl tapOutput;

		/// <summary>
		/// Owned by the caller; edits are written into it directly, so the command itself holds the
		/// state.
		/// </summary>
		private LevelsImageCommand cmd;

		/// <summary>
		/// Rows follow the channel combo (RGB, red, green, blue), as HistogramCounter counts them.
		/// </summary>
		private int[,] hist = new int[5, 256];
		/// <summary>
		/// Starting at 1 keeps the divisor in the paint handler nonzero before any preview arrives;
		/// hist is all zero then, so no bar is drawn.
		/// </summary>
		private int[] peaks = new int[] {1, 1, 1, 1, 1};

		/// <summary>
		/// Set while the markers are filled from the command, so their change events are not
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

		public LevelsImageCommandControl(LevelsImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			// Each strip sits just above its label: input at y 144 over lInput at 156, output at
			// 192 over lOutput at 204.
			this.tapInput = new TapControl(false);
			this.tapInput.Location = new Point(4, 144);
			this.tapInput.Parent = this;
			this.tapOutput = new TapControl(false);
			this.tapOutput.Location = new Point(4, 192);
			this.tapOutput.Parent = this;

			this.cbChannel.Items.AddRange(new object[] {"RGB", "Red", "Green", "Blue"});
			// The combo handler is attached only further down, so this does not run UpdateView;
			// the constructor calls it explicitly at the end.
			this.cbChannel.SelectedIndex = 0;

			MainClass.Language.Translate(this, this.Name);

			// One handler serves both strips; it repaints whichever strip sent the event.
			EventHandler a = new EventHandler(this.TapOnValueChanged);
			this.tapInput.ValueChanged += a;
			this.tapOutput.ValueChanged += a;
			this.cbChannel.SelectedIndexChanged += new EventHandler(this.ComboBoxChannelOnSelectedIndexChanged);
			this.pbHistogram.Paint += new PaintEventHandler(this.PictureBoxHistogramOnPaint);

			this.UpdateView();
		}

		public void UpdateView()
		{
			// Any ValueChanged the tap assignments below raise returns early in TapOnValueChanged,
			// so loading values is not written back or reported as an edit.
			this.updating = true;

			int in1, in2, out1, out2;
			GetLevels(out in1, out in2, out out1, out out2);
			this.tapInput.TapLeft = in1;
			this.tapInput.TapRight = in2;
			this.tapOutput.TapLeft = out1;
			this.tapOutput.TapRight = out2;
			this.lInput.Text = in1.ToString() + " - " + in2.ToString();
			this.lOutput.Text = out1.ToString() + " - " + out2.ToString();
			this.tapInput.Invalidate();
			this.tapOutput.Invalidate();
			this.pbHistogram.Invalidate();

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// Next excludes its upper bound, so left values fall in 0..127 and right values in
			// 128..255, and left always stays below right.
			int in1 = rnd.Next(0, 128), in2 = rnd.Next(128, 256);
			int out1 = rnd.Next(0, 128), out2 = rnd.Next(128, 256);
			// Only the channel selected in the combo is changed.
			SetLevels(in1, in2, out1, out2);

			// Loads the new values into the markers; PerformValueChanged then writes the same
			// values back and raises the event.
			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// The command is updated before the event, so listeners see the new levels.
			SetLevels(this.tapInput.TapLeft, this.tapInput.TapRight, this.tapOutput.TapLeft, this.tapOutput.TapRight);
			this.lInput.Text = this.tapInput.TapLeft.ToString() + " - " + this.tapInput.TapRight.ToString();
			this.lOutput.Text = this.tapOutput.TapLeft.ToString() + " - " + this.tapOutput.TapRight.ToString();

			if (this.ev != null)
				this.ev(this, EventArgs.Empty);
		}

		public void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask)
		{
			if (picture == null || picture.Bitmap == null)
				return;

			// The histogram is counted from the whole bitmap.
			HistogramCounterData data = new HistogramCounterData(picture.Bitmap, HISTOGRAM_STEP);
			HistogramCounter counter = new HistogramCounter();
			counter.Start(data);

			hist = data.Histogram;
			peaks = data.Peaks;
			this.pbHistogram.Invalidate();
		}

		/// <summary>
		/// The default branch also covers a SelectedIndex of -1 and reads the RGB values.
		/// </summary>
		private void GetLevels(out int in1, out int in2, out int out1, out int out2)
		{
			switch (this.cbChannel.SelectedIndex)
			{
				case 1: in1 = cmd.RIn1; in2 = cmd.RIn2; out1 = cmd.ROut1; out2 = cmd.ROut2; break;
				case 2: in1 = cmd.GIn1; in2 = cmd.GIn2; out1 = cmd.GOut1; out2 = cmd.GOut2; break;
				case 3: in1 = cmd.BIn1; in2 = cmd.BIn2; out1 = cmd.BOut1; out2 = cmd.BOut2; break;
				default: in1 = cmd.RgbIn1; in2 = cmd.RgbIn2; out1 = cmd.RgbOut1; out2 = cmd.RgbOut2; break;
			}
		}

		private void SetLevels(int in1, int in2, int out1, int out2)
		{
			switch (this.cbChannel.SelectedIndex)
			{
				case 1: cmd.RIn1 = in1; cmd.RIn2 = in2; cmd.ROut1 = out1; cmd.ROut2 = out2; break;
				case 2: cmd.GIn1 = in1; cmd.GIn2 = in2; cmd.GOut1 = out1; cmd.GOut2 = out2; break;
				case 3: cmd.BIn1 = in1; cmd.BIn2 = in2; cmd.BOut1 = out1; cmd.BOut2 = out2; break;
				default: cmd.RgbIn1 = in1; cmd.RgbIn2 = in2; cmd.RgbOut1 = out1; cmd.RgbOut2 = out2; break;
			}
		}

		private void TapOnValueChanged(object obj, EventArgs ea)
		{
			if (this.updating)
				return;

			((Control)obj).Invalidate();
			PerformValueChanged();
		}

		private void ComboBoxChannelOnSelectedIndexChanged(object obj, EventArgs ea)
		{
			UpdateView();
		}

		private void PictureBoxHistogramOnPaint(object obj, PaintEventArgs pea)
		{
			// Guards a SelectedIndex of -1, which would index below zero in colors and hist.
			int channel = Math.Max(this.cbChannel.SelectedIndex, 0);
			int height = this.pbHistogram.ClientSize.Height;
			Color[] colors = new Color[] {Color.Black, Color.DarkRed, Color.DarkGreen, Color.DarkBlue};
			Pen pen = new Pen(colors[channel]);

			pea.Graphics.Clear(SystemColors.Window);
			for (int x = 0; x < 256; x++)
			{
				// Scales the count against the channel's peak, widened to long so count times
				// height cannot overflow int. Example: count 500, peak 1000, height 100 gives 50,
				// a line from row 99 up to row 50; the peak column fills the whole height.
				int h = (int)((long)hist[channel, x] * height / peaks[channel]);
				if (h > 0)
					pea.Graphics.DrawLine(pen, x, height - 1, x, height - h);
			}
			pen.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cbChannel = new System.Windows.Forms.ComboBox();
			this.pbHistogram = new System.Windows.Forms.PictureBox();
			this.lInput = new System.Windows.Forms.Label();
			this.lOutput = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Channel:";
			// 
			// cbChannel
			// 
			this.cbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbChannel.Location = new System.Drawing.Point(80, 8);
			this.cbChannel.Name = "cbChannel";
			this.cbChannel.Size = new System.Drawing.Size(184, 21);
			this.cbChannel.TabIndex = 1;
			// 
			// pbHistogram
			// 
			this.pbHistogram.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pbHistogram.Location = new System.Drawing.Point(8, 40);
			this.pbHistogram.Name = "pbHistogram";
			this.pbHistogram.Size = new System.Drawing.Size(256, 100);
			this.pbHistogram.TabIndex = 2;
			this.pbHistogram.TabStop = false;
			// 
			// lInput
			// 
			this.lInput.Location = new System.Drawing.Point(8, 156);
			this.lInput.Name = "lInput";
			this.lInput.Size = new System.Drawing.Size(256, 20);
			this.lInput.TabIndex = 3;
			this.lInput.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lOutput
			// 
			this.lOutput.Location = new System.Drawing.Point(8, 204);
			this.lOutput.Name = "lOutput";
			this.lOutput.Size = new System.Drawing.Size(256, 20);
			this.lOutput.TabIndex = 4;
			this.lOutput.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LevelsImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.lOutput,
					this.lInput,
					this.pbHistogram,
					this.cbChannel,
					this.label1});
			this.Name = "LevelsImageCommandControl";
			this.Size = new System.Drawing.Size(272, 232);
			this.ResumeLayout(false);

		}
	}
}
