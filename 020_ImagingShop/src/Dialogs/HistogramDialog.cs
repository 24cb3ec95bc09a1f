/*
 * Shows a precomputed histogram for one of five types picked in the combo box. Each of the 256
 * bins is drawn as one column of a 256x128 picture box, scaled by that type's peak, with the mean
 * and median of the bin counts shown beside it. The constructor stores the data, restores the
 * saved type and wires the events, then calls the combo handler itself so the labels and view are
 * filled before the form is first shown. Hovering or dragging over the picture sets start and end
 * columns, and UpdateView turns the counts below, inside and above that range into percentages of
 * pixels, then repaints. Closing the form saves the selected type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

namespace ImagingShop.Dialogs {
	public sealed class HistogramDialog : Form {
		private Label label1;
		private Label label4;
		private PictureBox pbHistogram;
		private Label lMean;
		private Label lMedian;
		private Label lAbove;
		private Label label8;
		private Label lInRange;
		private Label label10;
		private Label lValues;
		private Label label12;
		private Label lBelow;
		private Label label14;
		private Panel pOK;
		private Label label2;
		private ComboBox cbType;
		private Container components;

		/// <summary>
		/// Indexed as [type, value 0..255]; peaks[type] divides bar heights and pixels is the
		/// denominator for every percentage.
		/// </summary>
		private int[,] histogram;
		private int[] peaks;
		private int pixels;

		private bool tracking;
		/// <summary>
		/// -1 in start or end means no selection, so UpdateView shows "-".
		/// </summary>
		private int start = -1;
		private int end = -1;

		private Brush selectionBrush = new SolidBrush(Color.FromArgb(128, SystemColors.Highlight));

		public HistogramDialog(int[,] histogram, int[] peaks, int pixels) {
			InitializeComponent();

			this.histogram = histogram;
			this.peaks = peaks;
			this.pixels = pixels;

			FenviriaForm form = new FenviriaForm(this, pOK, null, null, null);
			this.CancelButton = form.ButtonOK;

			cbType.SelectedIndex = (int) MainClass.Settings.GetItemValue(this.Name, "HistogramType",
				typeof(int), 0);

			MainClass.Language.Translate(this, this.Name);

			cbType.SelectedIndexChanged += new EventHandler(this.ComboBoxTypeOnSelectedIndexChanged);
			pbHistogram.MouseDown += new MouseEventHandler(this.PictureBoxHistogramOnMouseDown);
			pbHistogram.MouseMove += new MouseEventHandler(this.PictureBoxHistogramOnMouseMove);
			pbHistogram.MouseUp += new MouseEventHandler(this.PictureBoxHistogramOnMouseUp);
			pbHistogram.Paint += new PaintEventHandler(this.PictureBoxHistogramOnPaint);

			this.ComboBoxTypeOnSelectedIndexChanged(this, EventArgs.Empty);
		}

		private void UpdateView() {
			if(start != -1 && end != -1) {
				int i = cbType.SelectedIndex;
				int below = 0, inrange = 0, above = 0;

				// Single value: for start = end = 100, below sums bins 0..99, in range is bin 100,
				// above sums 101..255.
				if(start == end) {
					lValues.Text = start.ToString();

					for(int j = 0; j < start; j++) below += histogram[i, j];

					inrange = histogram[i, start];

					for(int j = start + 1; j < 256; j++) above += histogram[i, j];
				}
				else {
					lValues.Text = start.ToString() + " - " + end.ToString();

					// The range is half-open, so the bin at e counts as above; dragging from 50
					// back to 40 gives s = 40, e = 50 and in range bins 40..49.
					int s = Math.Min(start, end);
					int e = Math.Max(start, end);

					for(int j = 0; j < s; j++) below += histogram[i, j];
					for(int j = s; j < e; j++) inrange += histogram[i, j];
					for(int j = e; j < 256; j++) above += histogram[i, j];
				}

				// For example, 5000 of 20000 pixels in range gives 25 %.
				lInRange.Text = Convert.ToString(Math.Round((double) inrange * 100 / (double) pixels, 2)) + " %";
				lBelow.Text = Convert.ToString(Math.Round((double) below * 100 / (double) pixels, 2)) + " %";
				lAbove.Text = Convert.ToString(Math.Round((double) above * 100 / (double) pixels, 2)) + " %";
			}
			else {
				lInRange.Text = "-";
				lBelow.Text = "-";
				lAbove.Text = "-";
			}

			pbHistogram.Refresh();
		}

		private void ComboBoxTypeOnSelectedIndexChanged(object obj, EventArgs ea) {
			int i = cbType.SelectedIndex;

			int[] sorted = new int[256];
			int mean = 0;

			for(int j = 0; j < 256; j++) {
				sorted[j] = histogram[i, j];
				mean += histogram[i, j];
			}

			Array.Sort(sorted);

			// This averages the bin counts, sum / 256, and not the pixel values; the median
			// averages the middle two of the 256 sorted counts.
			this.lMean.Text = Convert.ToString(Math.Round((double) mean / 256.0, 1));
			this.lMedian.Text = Convert.ToString(Math.Round((double) (sorted[127] + sorted[128]) / 2.0, 1));

			UpdateView();
		}

		private void PictureBoxHistogramOnMouseDown(object obj, MouseEventArgs mea) {
			tracking = true;
			start = end = mea.X;
		}

		private void PictureBoxHistogramOnMouseMove(object obj, MouseEventArgs mea) {
			// Columns outside 0..255 are ignored here so the histogram index stays in bounds.
			if(mea.X < 0 || mea.X > 255) return;

			// With no button held, hovering shows the statistics for the single value under the
			// cursor.
			if(!tracking) start = end = mea.X;
			else {
				end = mea.X;
			}

			this.UpdateView();
		}

		private void PictureBoxHistogramOnMouseUp(object obj, MouseEventArgs mea) {
			tracking = false;
			// Releasing the button clears the selection.
			start = end = -1;

			this.UpdateView();
		}

		private void PictureBoxHistogramOnPaint(object obj, PaintEventArgs pea) {
			if(histogram == null) return;

			int i = cbType.SelectedIndex;
			if(i < 0 || i >= 5) return;

			for(int j = 0; j < 256; j++)
				pea.Graphics.DrawLine(Pens.Black, j, 127, j, 127 - histogram[i, j] * 127 / peaks[i]);

			// Each column is first filled white, or highlight inside the range, and its bar is
			// then redrawn: black outside the range, white inside it.
			if(start != end) {
				int s = Math.Min(start, end);
				int e = Math.Max(start, end);

				for(int j = 0; j < s; j++) {
					pea.Graphics.DrawLine(Pens.White, j, 0, j, 127);
					pea.Graphics.DrawLine(Pens.Black, j, 127, j, 127 - histogram[i, j] * 127 / peaks[i]);
				}

				for(int j = s; j < e; j++) {
					pea.Graphics.DrawLine(SystemPens.Highlight, j, 0, j, 127);
					pea.Graphics.DrawLine(Pens.White, j, 127, j, 127 - histogram[i, j] * 127 / peaks[i]);
				}

				for(int j = e; j < 256; j++) {
					pea.Graphics.DrawLine(Pens.White, j, 0, j, 127);
					pea.Graphics.DrawLine(Pens.Black, j, 127, j, 127 - histogram[i, j] * 127 / peaks[i]);
				}
			}
			else {
				for(int j = 0; j < 256; j++) {
					pea.Graphics.DrawLine(Pens.White, j, 0, j, 127);
					pea.Graphics.DrawLine(Pens.Black, j, 127, j, 127 - histogram[i, j] * 127 / peaks[i]);
				}
			}
		}

		protected override void OnClosed(EventArgs ea) {
			// Saved under the form's name and read back by the constructor.
			MainClass.Settings.SetItemValue(this.Name, "HistogramType", cbType.SelectedIndex);

			base.OnClosed(ea);
		}

		protected override void Dispose(bool disposing) {
		   if(disposing && (components != null)) components.Dispose();

		   base.Dispose(disposing);
		}

		#region Visual Designer

		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent() {
			this.pbHistogram = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lMean = new System.Windows.Forms.Label();
			this.lMedian = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lAbove = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lInRange = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lValues = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.lBelow = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.pOK = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			//
			// pbHistogram
			//
			this.pbHistogram.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbHistogram.Location = new System.Drawing.Point(40, 48);
			this.pbHistogram.Name = "pbHistogram";
			this.pbHistogram.Size = new System.Drawing.Size(256, 128);
			this.pbHistogram.TabIndex = 0;
			this.pbHistogram.TabStop = false;
			//
			// label1
			//
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(24, 200);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Mean:";
			//
			// lMean
			//
			this.lMean.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lMean.Location = new System.Drawing.Point(120, 200);
			this.lMean.Name = "lMean";
			this.lMean.Size = new System.Drawing.Size(48, 23);
			this.lMean.TabIndex = 2;
			//
			// lMedian
			//
			this.lMedian.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lMedian.Location = new System.Drawing.Point(120, 224);
			this.lMedian.Name = "lMedian";
			this.lMedian.Size = new System.Drawing.Size(48, 23);
			this.lMedian.TabIndex = 4;
			//
			// label4
			//
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(24, 224);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Median:";
			//
			// lAbove
			//
			this.lAbove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lAbove.Location = new System.Drawing.Point(256, 248);
			this.lAbove.Name = "lAbove";
			this.lAbove.Size = new System.Drawing.Size(56, 23);
			this.lAbove.TabIndex = 12;
			//
			// label8
			//
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Location = new System.Drawing.Point(176, 248);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 23);
			this.label8.TabIndex = 11;
			this.label8.Text = "Above:";
			//
			// lInRange
			//
			this.lInRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lInRange.Location = new System.Drawing.Point(256, 224);
			this.lInRange.Name = "lInRange";
			this.lInRange.Size = new System.Drawing.Size(56, 23);
			this.lInRange.TabIndex = 10;
			//
			// label10
			//
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Location = new System.Drawing.Point(176, 224);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(72, 23);
			this.label10.TabIndex = 9;
			this.label10.Text = "In range:";
			//
			// lValues
			//
			this.lValues.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lValues.Location = new System.Drawing.Point(256, 200);
			this.lValues.Name = "lValues";
			this.lValues.Size = new System.Drawing.Size(56, 23);
			this.lValues.TabIndex = 8;
			//
			// label12
			//
			this.label12.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label12.Location = new System.Drawing.Point(176, 200);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(72, 23);
			this.label12.TabIndex = 7;
			this.label12.Text = "Value(s):";
			//
			// lBelow
			//
			this.lBelow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lBelow.Location = new System.Drawing.Point(256, 272);
			this.lBelow.Name = "lBelow";
			this.lBelow.Size = new System.Drawing.Size(56, 23);
			this.lBelow.TabIndex = 14;
			//
			// label14
			//
			this.label14.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label14.Location = new System.Drawing.Point(176, 272);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(72, 23);
			this.label14.TabIndex = 13;
			this.label14.Text = "Below:";
			//
			// pOK
			//
			this.pOK.Location = new System.Drawing.Point(256, 312);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 15;
			//
			// label2
			//
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 23);
			this.label2.TabIndex = 16;
			this.label2.Text = "Histogram type:";
			//
			// cbType
			//
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Items.AddRange(new object[] {
															"Lightness",
															"Red",
															"Green",
															"Blue",
															"Greyscale"});
			this.cbType.Location = new System.Drawing.Point(112, 8);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(216, 21);
			this.cbType.TabIndex = 17;
			//
			// HistogramDialog
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 344);
			this.Controls.Add(this.cbType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.lBelow);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.lAbove);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.lInRange);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.lValues);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.lMedian);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lMean);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pbHistogram);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HistogramDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Histogram";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
