using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelmeRa.Controls {
	/// <summary>
	/// A dial to pick a direction: a circle with a line from its centre. Clicking or dragging with
	/// the left button points the line at the mouse. Angle is in radians, measured like the image
	/// offsets it drives (x to the right, y downwards), in (-PI, PI].
	/// </summary>
	public sealed class AngleControl: System.Windows.Forms.Control {
		private double angle = 0;

		public event EventHandler AngleChanged;

		public double Angle {
			get {
				return angle;
			}
			set {
				if(angle != value) {
					angle = value;
					Invalidate();
					if(AngleChanged != null) {
						AngleChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public double AngleDegrees {
			get {
				return angle * 180 / Math.PI;
			}
		}

		public AngleControl() {
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			ResizeRedraw = true;
		}

		private Rectangle Dial {
			get {
				int size = Math.Max(Math.Min(Width, Height) - 3, 1);
				return new Rectangle((Width - size) >> 1, (Height - size) >> 1, size, size);
			}
		}

		private void SetAngleFrom(int x, int y) {
			Rectangle dial = Dial;
			double dx = x - (dial.X + dial.Width / 2.0);
			double dy = y - (dial.Y + dial.Height / 2.0);
			if(dx != 0 || dy != 0) {
				Angle = Math.Atan2(dy, dx);
			}
		}

		protected override void OnMouseDown(MouseEventArgs mea) {
			base.OnMouseDown(mea);
			if(Enabled && mea.Button == MouseButtons.Left) {
				Focus();
				SetAngleFrom(mea.X, mea.Y);
			}
		}

		protected override void OnMouseMove(MouseEventArgs mea) {
			base.OnMouseMove(mea);
			if(Enabled && mea.Button == MouseButtons.Left) {
				SetAngleFrom(mea.X, mea.Y);
			}
		}

		protected override void OnPaint(PaintEventArgs pea) {
			Graphics g = pea.Graphics;
			g.Clear(BackColor);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			Rectangle dial = Dial;
			float cx = dial.X + dial.Width / 2f;
			float cy = dial.Y + dial.Height / 2f;
			float r = dial.Width / 2f;
			g.FillEllipse(Enabled ? SystemBrushes.Window : SystemBrushes.Control, dial);
			g.DrawEllipse(SystemPens.ControlDark, dial);
			Pen pen = new Pen(Enabled ? SystemColors.Highlight : SystemColors.ControlDark, 2);
			g.DrawLine(pen, cx, cy, cx + (float)(r * Math.Cos(angle)), cy + (float)(r * Math.Sin(angle)));
			pen.Dispose();
			g.FillEllipse(SystemBrushes.ControlDarkDark, cx - 2, cy - 2, 4, 4);
		}
	}
}
