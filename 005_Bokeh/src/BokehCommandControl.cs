/*
 * Edits a BokehCommand's aperture shape and gamma with five sliders and shows two live previews.
 * The constructor places each slider in a designer panel, wires change handlers, then loads the
 * command's values through UpdateView. Each slider change repaints its preview, then
 * PerformValueChanged copies every slider value back into the command and raises ValueChanged. The
 * updating flag stops that write-back while several sliders are set at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using Languages;

namespace Bokeh {
	public sealed class BokehCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues {
		public ImageCommand Command {
			get { return cmd; }
		}

		/// <summary>
		/// Used only to draw the aperture preview.
		/// </summary>
		private BokehJob job = new BokehJob(null);
		private BokehCommand cmd;
		private TrackBoxText tbtPoints;
		private TrackBoxText tbtRadius;
		private TrackBoxText tbtAngle;
		private TrackBoxText tbtAberration;
		private TrackBoxText tbtGamma;
		/// <summary>
		/// While true, PerformValueChanged returns at once, so slider events fired during a bulk
		/// load don't write back into the command.
		/// </summary>
		private bool updating;
		private PictureBox pbAperture;
		private Label label1;
		private Panel pPoints;
		private Panel pRadius;
		private Label label2;
		private PictureBox pbGamma;
		private Panel pAngle;
		private Panel pAberration;
		private Panel pGamma;
		private System.ComponentModel.Container components = null;


		public BokehCommandControl(BokehCommand cmd, Language language) {
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;

			tbtPoints = new TrackBoxText("No. points", 3, 32);
			tbtPoints.Dock = DockStyle.Fill;
			tbtPoints.Parent = pPoints;
			tbtPoints.Round = 0;

			tbtRadius = new TrackBoxText("Radius", 1, 128);
			tbtRadius.Dock = DockStyle.Fill;
			tbtRadius.Parent = pRadius;
			tbtRadius.Round = 0;

			tbtAngle = new TrackBoxText("Angle", 0, 90);
			tbtAngle.Dock = DockStyle.Fill;
			tbtAngle.Parent = pAngle;
			tbtAngle.Round = 0;

			tbtAberration = new TrackBoxText("Aberration", -100, 100);
			tbtAberration.Dock = DockStyle.Fill;
			tbtAberration.Parent = pAberration;
			tbtAberration.Round = 0;

			tbtGamma = new TrackBoxText("Gamma", 0.2, 5);
			tbtGamma.Dock = DockStyle.Fill;
			tbtGamma.Parent = pGamma;
			tbtGamma.Round = 2;

			language.Translate(this, Name);

			EventHandler eh = ApertureControlOnValueChanged;
			tbtPoints.ValueChanged += eh;
			tbtRadius.ValueChanged += eh;
			tbtAngle.ValueChanged += eh;
			tbtAberration.ValueChanged += eh;
			tbtGamma.ValueChanged += GammaControlOnValueChanged;
			
			pbAperture.Paint += PictureBoxApertureOnPaint;
			pbGamma.Paint += PictureBoxGammaOnPaint;

			UpdateView();
		}

		public void UpdateView() {
			// Without the flag, setting Points would fire a change that copies the stale Radius,
			// Angle and other slider values over the command's real ones before they are loaded.
			updating = true;
			tbtPoints.Value = cmd.Points;
			tbtRadius.Value = cmd.Radius;
			tbtAngle.Value = cmd.Angle;
			tbtAberration.Value = cmd.Aberration;
			tbtGamma.Value = cmd.Gamma;
			updating = false;
		}

		public void RandomizeParams() {
			updating = true;
			Random rnd = new Random();
			// Random.Next excludes its upper bound, so Points falls in 3..31, Radius in 1..127,
			// Angle in 0..89 and Aberration in -100..99, while Gamma lies in 0.2 up to but not
			// including 5.0.
			tbtPoints.Value = rnd.Next(3, 32);
			tbtRadius.Value = rnd.Next(1, 128);
			tbtAngle.Value = rnd.Next(0, 90);
			tbtAberration.Value = rnd.Next(-100, 100);
			tbtGamma.Value = rnd.NextDouble() * 4.8 + 0.2;
			updating = false;
			// Called once after the flag is cleared, so the command is updated a single time with
			// the full new set.
			PerformValueChanged();
		}

		public void PerformValueChanged() {
			if (updating) return;
			// The casts drop any fraction; Round = 0 on these sliders keeps their values whole.
			cmd.Points = (byte)tbtPoints.Value;
			cmd.Radius = (ushort)tbtRadius.Value;
			cmd.Angle = (ushort)tbtAngle.Value;
			cmd.Aberration = (short)tbtAberration.Value;
			cmd.Gamma = tbtGamma.Value;
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}

		public event EventHandler ValueChanged;
		private void ApertureControlOnValueChanged(object obj, EventArgs ea) {
			pbAperture.Invalidate();
			pbAperture.Update();
			PerformValueChanged();
		}

		private void GammaControlOnValueChanged(object obj, EventArgs ea) {
			pbGamma.Invalidate();
			pbGamma.Update();
			PerformValueChanged();
		}

		private void PictureBoxApertureOnPaint(object obj, PaintEventArgs pea) {
			// Shifting right by one halves the client width and height, giving the centre point
			// for the shape.
			job.DrawShape(pea.Graphics, (int)tbtPoints.Value, (int)tbtRadius.Value, (ushort)tbtAngle.Value, (short)tbtAberration.Value, pbAperture.ClientSize.Width >> 1, pbAperture.ClientSize.Height >> 1, Color.DarkGray);
		}

		private void PictureBoxGammaOnPaint(object obj, PaintEventArgs pea) {
			Rectangle rc = pbAperture.ClientRectangle;
			PointF[] points = new PointF[rc.Width];
			double gamma = tbtGamma.Value;
			// Each column i maps to max * (i/max)^(1/gamma), measured up from the bottom edge.
			// With max 100 and gamma 2, i = 25 gives 100 * sqrt(0.25) = 50, half height. Gamma 1
			// gives a straight diagonal.
			int max = rc.Height - 1;
			for (int i = 0; i < points.Length; i++)
				points[i] = new PointF(rc.X + i, (float)(rc.Y + max - max * Math.Pow((double)i / max, 1 / gamma)));
			pea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			pea.Graphics.Clear(Color.DarkGray);
			// DrawCurve fits a smooth spline through the per-column points rather than joining
			// them with straight segments.
			pea.Graphics.DrawCurve(Pens.White, points);
		}


		protected override void Dispose(bool disposing) {
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.pbAperture = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pPoints = new System.Windows.Forms.Panel();
			this.pRadius = new System.Windows.Forms.Panel();
			this.pAngle = new System.Windows.Forms.Panel();
			this.pAberration = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.pbGamma = new System.Windows.Forms.PictureBox();
			this.pGamma = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pbAperture
			// 
			this.pbAperture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbAperture.Location = new System.Drawing.Point(8, 32);
			this.pbAperture.Name = "pbAperture";
			this.pbAperture.Size = new System.Drawing.Size(128, 128);
			this.pbAperture.TabIndex = 0;
			this.pbAperture.TabStop = false;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Aperture:";
			// 
			// pPoints
			// 
			this.pPoints.Location = new System.Drawing.Point(144, 32);
			this.pPoints.Name = "pPoints";
			this.pPoints.Size = new System.Drawing.Size(160, 20);
			this.pPoints.TabIndex = 2;
			// 
			// pRadius
			// 
			this.pRadius.Location = new System.Drawing.Point(144, 56);
			this.pRadius.Name = "pRadius";
			this.pRadius.Size = new System.Drawing.Size(160, 20);
			this.pRadius.TabIndex = 3;
			// 
			// pAngle
			// 
			this.pAngle.Location = new System.Drawing.Point(144, 80);
			this.pAngle.Name = "pAngle";
			this.pAngle.Size = new System.Drawing.Size(160, 20);
			this.pAngle.TabIndex = 4;
			// 
			// pAberration
			// 
			this.pAberration.Location = new System.Drawing.Point(144, 104);
			this.pAberration.Name = "pAberration";
			this.pAberration.Size = new System.Drawing.Size(160, 20);
			this.pAberration.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(320, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(296, 23);
			this.label2.TabIndex = 7;
			this.label2.Text = "Lightness adjustment:";
			// 
			// pbGamma
			// 
			this.pbGamma.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbGamma.Location = new System.Drawing.Point(320, 32);
			this.pbGamma.Name = "pbGamma";
			this.pbGamma.Size = new System.Drawing.Size(128, 128);
			this.pbGamma.TabIndex = 6;
			this.pbGamma.TabStop = false;
			// 
			// pGamma
			// 
			this.pGamma.Location = new System.Drawing.Point(456, 32);
			this.pGamma.Name = "pGamma";
			this.pGamma.Size = new System.Drawing.Size(160, 20);
			this.pGamma.TabIndex = 8;
			// 
			// BokehCommandControl
			// 
			this.Controls.Add(this.pGamma);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pbGamma);
			this.Controls.Add(this.pAberration);
			this.Controls.Add(this.pAngle);
			this.Controls.Add(this.pRadius);
			this.Controls.Add(this.pPoints);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pbAperture);
			this.Name = "BokehCommandControl";
			this.Size = new System.Drawing.Size(624, 168);
			this.ResumeLayout(false);

		}
	}
}
