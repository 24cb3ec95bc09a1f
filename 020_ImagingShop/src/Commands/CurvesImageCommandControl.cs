/*
 * Edits a tone curve for one of four channels in a 256×256 box, drawing the image histogram after
 * it has been remapped through the curve. The mouse handlers add, drag and remove control points
 * in the command's point arrays. Every edit goes through PerformValueChanged, which repaints at
 * once, copies the tension into the command and raises ValueChanged. The paint handler asks the
 * job for a new lookup table on each repaint. Stored point Y values are 255 minus the screen row,
 * because screen rows grow downward.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using CommandInterface;
using Pictures;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	public sealed class CurvesImageCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues, IImageCommandControlPreview
	{
		#region Events

		public event EventHandler ValueChanged;

		#endregion

		#region Declarations

		// constants
		private const int HISTOGRAM_STEP = 10;
		/// <summary>
		/// Half-size in pixels of a drawn point marker. It is also the hit-test tolerance in
		/// GetTrackPoint and the smallest X gap a dragged point must keep from its neighbours.
		/// </summary>
		private const int RADIUS = 3;

		// elements
		private Panel pOutput;
		private Panel pInput;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private Label label1;
		private ComboBox cbChannel;
		private Panel pTension;
		private Label label2;
		private Label lInput;
		private Label lOutput;
		private Label label5;
		private PictureBox pbCurve;

		// Designer
		private System.ComponentModel.Container components;

		// objects
		private CurvesImageCommand cmd;
		private CurvesJob job;

		// controls
		private TrackBoxText tbtTension;

		// variables
		private bool updating = false;
		/// <summary>
		/// Pixel counts indexed by channel (cbChannel.SelectedIndex) and intensity. SetPreview
		/// replaces the array, and until then every count is zero, so no bars are drawn.
		/// </summary>
		private Int32[,] hist = new Int32[5, 256];
		/// <summary>
		/// Scratch buffer reused on every paint to hold the counts after they pass through the
		/// lookup table.
		/// </summary>
		private Int32[] histNew = new Int32[256];
		/// <summary>
		/// Per-channel scale set in SetPreview so that a channel's peak count is drawn 255 pixels
		/// tall.
		/// </summary>
		private Double[] factor = new Double[5];
		/// <summary>
		/// Gradient strip for the input axis, dark on the left and light on the right, matching the
		/// curve's X direction.
		/// </summary>
		private LinearGradientBrush brushH = new LinearGradientBrush(new Rectangle(0, 0, 256, 8), Color.Black, Color.White, LinearGradientMode.Horizontal);
		/// <summary>
		/// Gradient strip for the output axis, light at the top, because high output values are
		/// drawn near row 0.
		/// </summary>
		private LinearGradientBrush brushV = new LinearGradientBrush(new Rectangle(0, 0, 8, 256), Color.White, Color.Black, LinearGradientMode.Vertical);
		/// <summary>
		/// Index into CurrentPoints of the point being dragged, or -1 when no drag is active.
		/// </summary>
		private Int32 trackPoint = -1;

		#endregion

		#region Properties

		public CommandInterface.ImageCommand Command
		{
			get {return cmd;}
		}

		/// <summary>
		/// Builds a new Pen on each call, so the caller disposes it, as the paint handler does. An
		/// index outside 0..3 leaves the colour empty.
		/// </summary>
		private Pen CurrentPen
		{
			get
			{
				Color color = Color.Empty;

				switch (cbChannel.SelectedIndex)
				{
					case 0: color = Color.Black;		break;
					case 1: color = Color.DarkRed;		break;
					case 2: color = Color.DarkGreen;	break;
					case 3: color = Color.DarkBlue;		break;
				}

				return new Pen(color);
			}
		}

		/// <summary>
		/// Picks the command's point array for the selected channel. Any index other than 0..2
		/// falls through to blue.
		/// </summary>
		private Point[] CurrentPoints
		{
			get
			{
				Point[] apt = null;
				switch (cbChannel.SelectedIndex)
				{
					case 0: apt = cmd.AptRgb; break;
					case 1: apt = cmd.AptR; break;
					case 2: apt = cmd.AptG; break;
					default: apt = cmd.AptB; break;
				}

				return apt;
			}
		}

		#endregion

		#region CTOR

		public CurvesImageCommandControl(CurvesImageCommand cmd)
		{
			// form
			InitializeComponent();

			// objects
			this.cmd = cmd;
			// The job is used here only to build lookup tables for drawing the curve and the
			// remapped histogram.
			this.job = (CurvesJob)cmd.CreateJob();

			// externals
			Text = cmd.Text;

			// controls
			this.tbtTension = new TrackBoxText("Tension", 0, 0.5F);
			tbtTension.Dock = DockStyle.Fill;
			tbtTension.Round = 2;
			tbtTension.Parent = pTension;

			// defaults
			cbChannel.SelectedIndex = 0;

			// export
			MainClass.Language.Translate(this, Name);

			// Listeners
			cbChannel.SelectedIndexChanged += new EventHandler(ComboBoxChannelOnSelectedIndexChanged);
			tbtTension.ValueChanged += new EventHandler(TrackBoxTextTensionOnValueChanged);
			pbCurve.MouseDown += new MouseEventHandler(PictureBoxCurveOnMouseDown);
			pbCurve.MouseMove += new MouseEventHandler(PictureBoxCurveOnMouseMove);
			pbCurve.MouseUp += new MouseEventHandler(PictureBoxCurveOnMouseUp);
			pbCurve.MouseLeave += new EventHandler(PictureBoxCurveOnMouseLeave);
			pInput.Paint += new PaintEventHandler(PanelInputOnPaint);
			pOutput.Paint += new PaintEventHandler(PanelOutputOnPaint);
			pbCurve.Paint += new PaintEventHandler(PictureBoxCurveOnPaint);

			// initialize values
			UpdateView();
		}

		#endregion

		#region IImageCommandControl Members

		/// <summary>
		/// The updating flag makes PerformValueChanged return early while the tension is loaded
		/// from the command. Without it, loading would write the value back and raise ValueChanged.
		/// </summary>
		public void UpdateView()
		{
			updating = true;
			tbtTension.Value = cmd.Tension;
			updating = false;
		}

		public void RandomizeParams()
		{
		}

		#endregion

		#region IImageCommandControlValues Members

		/// <summary>
		/// Invalidate followed by Update repaints at once rather than waiting for the message
		/// queue, so the curve follows the mouse while a point is dragged.
		/// </summary>
		public void PerformValueChanged()
		{
			if (updating) return;

			// update GUI
			pbCurve.Invalidate();
			pbCurve.Update();

			// update command
			cmd.Tension = tbtTension.Value;

			// raise events
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}

		#endregion

		#region IImageCommandControlPreview Members

		public void SetPreview(Picture picture, Rectangle boundingBox, Byte[,] mask)
		{
			HistogramCounterData data = new HistogramCounterData(picture.Bitmap, HISTOGRAM_STEP);
			HistogramCounter counter = new HistogramCounter();
			counter.Start(data);

			hist = data.Histogram;

			// For example, a peak of 510 gives a factor of 0.5, so a bin holding 510 pixels is
			// drawn at the full 255 rows.
			for (Int32 i=0; i<factor.Length; i++)
				factor[i] = 255D/data.Peaks[i];
		}

		#endregion

		#region Event stuff

		private void ComboBoxChannelOnSelectedIndexChanged(Object obj, EventArgs ea)
		{
			pbCurve.Invalidate();
			pbCurve.Update();
		}

		private void TrackBoxTextTensionOnValueChanged(Object obj, EventArgs ea)
		{
			PerformValueChanged();
		}

		/// <summary>
		/// A press on an existing point starts a drag. A press on empty space, with any button,
		/// inserts a new point ordered by X. A right press on a point removes it.
		/// </summary>
		private void PictureBoxCurveOnMouseDown(Object obj, MouseEventArgs mea)
		{
			trackPoint = GetTrackPoint(mea.X , mea.Y);

			// add point?
			if (trackPoint == -1)
			{
				// Trace with points at X 0, 128 and 255 and a click at X 64: the first loop copies
				// 0, the new point is added, then the second loop copies 128 and 255. A click at
				// an existing X replaces that point, because the first loop stops at it and the
				// second loop skips it.
				Point[] apt = CurrentPoints;
				ArrayList alist = new ArrayList();

				Int32 i;
				for (i=0; i<apt.Length; i++)
				{
					if (apt[i].X >= mea.X) break;
					alist.Add(apt[i]);
				}

				alist.Add(new Point(mea.X, 255 - mea.Y));

				for (Int32 j=0; j<apt.Length; j++)
				{
					if (apt[j].X <= mea.X) continue;
					alist.Add(apt[j]);
				}

				switch (cbChannel.SelectedIndex)
				{
					case 0: cmd.AptRgb = (Point[])alist.ToArray(typeof(Point)); break;
					case 1: cmd.AptR = (Point[])alist.ToArray(typeof(Point)); break;
					case 2: cmd.AptG = (Point[])alist.ToArray(typeof(Point)); break;
					default: cmd.AptB = (Point[])alist.ToArray(typeof(Point)); break;
				}

				// update
				trackPoint = GetTrackPoint(mea.X , mea.Y);
				PerformValueChanged();
				return;
			}

			// remove point?
			if (mea.Button == MouseButtons.Right)
			{
				// remove only if > 2
				Point[] apt = CurrentPoints;
				// At least two points are kept, so a curve can never lose its end points.
				if (apt.Length > 2)
				{
					ArrayList alist = new ArrayList();

					for (Int32 i=0; i<apt.Length; i++)
					{
						if (i == trackPoint) continue;
						alist.Add(apt[i]);
					}

					switch (cbChannel.SelectedIndex)
					{
						case 0: cmd.AptRgb = (Point[])alist.ToArray(typeof(Point)); break;
						case 1: cmd.AptR = (Point[])alist.ToArray(typeof(Point)); break;
						case 2: cmd.AptG = (Point[])alist.ToArray(typeof(Point)); break;
						default: cmd.AptB = (Point[])alist.ToArray(typeof(Point)); break;
					}

					PerformValueChanged();
				}

				// no Tracking
				trackPoint = -1;
			}
		}

		private void PictureBoxCurveOnMouseMove(Object obj, MouseEventArgs mea)
		{
			// display information
			if (mea.X >= 0 && mea.Y >= 0 && mea.X < 256 && mea.Y < 256)
			{
				lInput.Text = mea.X.ToString();
				lOutput.Text = Convert.ToString(255 - mea.Y);
			}
			else
			{
				lInput.Text = "-";
				lOutput.Text = "-";
				return;
			}

			// need to track?
			Point[] apt = CurrentPoints;
			// When nothing is dragged, the cursor only shows whether a point is under the mouse.
			if (trackPoint == -1)
			{
				pbCurve.Cursor = (GetTrackPoint(mea.X , mea.Y) == -1) ? Cursors.Default : Cursors.Hand;
				return;
			}

			// first?
			if (trackPoint == 0)
			{
				if (mea.X < 0 || apt[trackPoint + 1].X - mea.X <= RADIUS) return;
			}

			// last?
			if (trackPoint == apt.Length - 1)
			{
				if (mea.X > 255 || mea.X - apt[trackPoint - 1].X <= RADIUS) return;
			}

			// other
			if (trackPoint > 0 && trackPoint < apt.Length - 1)
			{
				if (mea.X - apt[trackPoint - 1].X <= RADIUS || apt[trackPoint + 1].X - mea.X <= RADIUS) return;
			}

			// may only invalidate
			apt[trackPoint].X = mea.X;
			apt[trackPoint].Y = (255 - mea.Y);
			PerformValueChanged();
		}

		/// <summary>
		/// Ends any drag, and repaints because the last move may have been rejected by the spacing
		/// rules.
		/// </summary>
		private void PictureBoxCurveOnMouseUp(Object obj, MouseEventArgs mea)
		{
			trackPoint = -1;
			pbCurve.Invalidate();
			pbCurve.Update();
		}

		private void PictureBoxCurveOnMouseLeave(Object obj, EventArgs ea)
		{
			pbCurve.Cursor = Cursors.Default;
			lInput.Text = "-";
			lOutput.Text = "-";
		}

		private void PanelInputOnPaint(Object obj, PaintEventArgs pea)
		{
			pea.Graphics.FillRectangle(brushH, brushH.Rectangle);
		}

		private void PanelOutputOnPaint(Object obj, PaintEventArgs pea)
		{
			pea.Graphics.FillRectangle(brushV, brushV.Rectangle);
		}

		private void PictureBoxCurveOnPaint(Object obj, PaintEventArgs pea)
		{
			pea.Graphics.Clear(Color.White);

			Byte[] lut = new Byte[256];
			job.GenerateLut(CurrentPoints, tbtTension.Value, ref lut);

			// Each input bin's count is added to the bin its lookup-table output maps to, so the
			// bars show the image after the curve. For example, if lut[10] and lut[11] are both
			// 20, bin 20 receives both counts.
			Int32 currentIndex = cbChannel.SelectedIndex;

			// clear
			for (Int32 i=0; i<256; i++) histNew[i] = 0;

			// draw histogram
			for (Int32 i=0; i<256; i++) histNew[lut[i]] += hist[currentIndex, i];
			Pen pen = CurrentPen;
			// Each bar rises from the bottom row, and its height is the remapped count times the
			// channel's factor.
			for (Int32 i=0; i<256; i++) pea.Graphics.DrawLine(pen, i, 255, i, (Int32)(255 - (histNew[i] * factor[currentIndex])));
			pen.Dispose();

			// draw curve
			for (Int32 i=0; i<255; i++) pea.Graphics.DrawLine(Pens.Gray, i, 255-lut[i], i+1, 255-lut[i+1]);

			// draw points
			foreach (Point pt in CurrentPoints)
			{
				// The square is centred on the point, and its Y is flipped back to screen rows.
				Rectangle rect = new Rectangle(pt.X-RADIUS, 255-pt.Y-RADIUS, RADIUS*2, RADIUS*2);
				pea.Graphics.FillEllipse(Brushes.Yellow, rect);
				pea.Graphics.DrawEllipse(Pens.Black, rect);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the first point whose marker square, within RADIUS on both axes, contains (x,
		/// y), comparing against screen rows. Returns -1 when there is none.
		/// </summary>
		private Int32 GetTrackPoint(Int32 x, Int32 y)
		{
			Point[] apt = CurrentPoints;
			for (Int32 i=0; i<apt.Length; i++)
			{
				if (Math.Abs(x - apt[i].X) <= RADIUS && Math.Abs(y - (255 - apt[i].Y)) <= RADIUS) return i;
			}

			return -1;
		}

		#endregion

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing) if (components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pOutput = new System.Windows.Forms.Panel();
			this.pInput = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pTension = new System.Windows.Forms.Panel();
			this.cbChannel = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lOutput = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lInput = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pbCurve = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// pOutput
			// 
			this.pOutput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pOutput.Location = new System.Drawing.Point(8, 8);
			this.pOutput.Name = "pOutput";
			this.pOutput.Size = new System.Drawing.Size(8, 256);
			this.pOutput.TabIndex = 0;
			// 
			// pInput
			// 
			this.pInput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pInput.Location = new System.Drawing.Point(24, 272);
			this.pInput.Name = "pInput";
			this.pInput.Size = new System.Drawing.Size(256, 8);
			this.pInput.TabIndex = 2;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pTension);
			this.groupBox1.Controls.Add(this.cbChannel);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(288, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(224, 88);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options";
			// 
			// pTension
			// 
			this.pTension.Location = new System.Drawing.Point(16, 56);
			this.pTension.Name = "pTension";
			this.pTension.Size = new System.Drawing.Size(192, 20);
			this.pTension.TabIndex = 3;
			// 
			// cbChannel
			// 
			this.cbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbChannel.Items.AddRange(new object[] {
														   "lightness",
														   "red",
														   "green",
														   "blue"});
			this.cbChannel.Location = new System.Drawing.Point(96, 24);
			this.cbChannel.Name = "cbChannel";
			this.cbChannel.Size = new System.Drawing.Size(112, 21);
			this.cbChannel.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Channel:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lOutput);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.lInput);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(288, 104);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 88);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Info";
			// 
			// lOutput
			// 
			this.lOutput.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lOutput.Location = new System.Drawing.Point(128, 56);
			this.lOutput.Name = "lOutput";
			this.lOutput.Size = new System.Drawing.Size(88, 23);
			this.lOutput.TabIndex = 3;
			this.lOutput.Text = "-";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 23);
			this.label5.TabIndex = 2;
			this.label5.Text = "Output intensity:";
			// 
			// lInput
			// 
			this.lInput.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lInput.Location = new System.Drawing.Point(128, 24);
			this.lInput.Name = "lInput";
			this.lInput.Size = new System.Drawing.Size(88, 23);
			this.lInput.TabIndex = 1;
			this.lInput.Text = "-";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Input intensity:";
			// 
			// pbCurve
			// 
			this.pbCurve.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbCurve.Location = new System.Drawing.Point(24, 8);
			this.pbCurve.Name = "pbCurve";
			this.pbCurve.Size = new System.Drawing.Size(256, 256);
			this.pbCurve.TabIndex = 5;
			this.pbCurve.TabStop = false;
			// 
			// CurvesImageCommandControl
			// 
			this.Controls.Add(this.pbCurve);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pInput);
			this.Controls.Add(this.pOutput);
			this.Name = "CurvesImageCommandControl";
			this.Size = new System.Drawing.Size(520, 288);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
