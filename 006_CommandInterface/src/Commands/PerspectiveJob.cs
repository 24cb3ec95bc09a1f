/*
 * Warps a bitmap so that four picked points land on an axis-aligned rectangle centred in the
 * image. Run sorts the points into corners by quadrant, gets the target rectangle from
 * EstimateRectange, and solves an 8x8 system for the eight coefficients of a projective mapping.
 * It then forward-maps the image corners to size the output. Each output pixel is mapped back
 * through the inverse mapping, precomputed per column and per row in C1–C6, and sampled with a
 * cubic kernel over a 4x4 neighbourhood. The samplers share state through fields: GetPointColor
 * writes R, G and B for its caller to read at once, and Run must set bdIn, vOffsetIn and hOffsetIn
 * before any sampling.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Languages;
using Mapack;

namespace CommandInterface.Commands
{
	/// <summary>
	/// The job of perspective tranformation
	/// </summary>
	public sealed class PerspectiveJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "PerspectiveJob";
		private const string MSG_FAIL = "Transformation cannot be computed.";

		private Language language;
		/// <summary>
		/// Upper limit for both output width and height; Run gives up with an error message beyond
		/// it.
		/// </summary>
		private int MAX_SIZE = 8192;
		// matrix coef
		private double a;
		/// <summary>
		/// Together with a, these are the mapping x' = (a x + b y + c) / (g x + h y + 1), y' = (d x
		/// + e y + f) / (g x + h y + 1), filled from the solved system in Run.
		/// </summary>
		private double b;
		private double c;
		private double d;
		private double e;
		private double f;
		private double g;
		private double h;
		// input image
		private BitmapData bdIn;
		private int[] vOffsetIn;
		private int[] hOffsetIn;
		private unsafe byte* pIn;
		// optimization, constants on determination
		private double[] C1;
		private double[] C2;
		private double[] C3;
		private double[] C4;
		private double[] C5;
		private double[] C6;
		// result pixel
		private byte R = 0;
		/// <summary>
		/// Last sampled colour, overwritten by every GetPointColor or Cubic call, so callers copy
		/// it right after each call.
		/// </summary>
		private byte G = 0;
		private byte B = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="language">The inerface language</param>
		public PerspectiveJob(Language language)
		{
			this.language = language;
		}

		/// <summary>
		/// Applies the command
		/// </summary>
		/// <param name="bitmap">The bitmap to transform</param>
		/// <param name="cmdImage">The source command</param>
		/// <param name="boundingBox">The bounding box</param>
		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is PerspectiveImageCommand))
				return;
			PerspectiveImageCommand command = (PerspectiveImageCommand)cmdImage;
			spea.Covered = 0;
			spea.Message = language.Translate("Transforming image...", CLASS_NAME);
			PerformShowProgress();
			// current rectangle
			int min_x = Math.Min(Math.Min(Math.Min(command.Points[0].X,
				command.Points[1].X), command.Points[2].X), command.Points[3].X);
			int max_x = Math.Max(Math.Max(Math.Max(command.Points[0].X,
				command.Points[1].X), command.Points[2].X), command.Points[3].X);
			int min_y = Math.Min(Math.Min(Math.Min(command.Points[0].Y,
				command.Points[1].Y), command.Points[2].Y), command.Points[3].Y);
			int max_y = Math.Max(Math.Max(Math.Max(command.Points[0].Y,
				command.Points[1].Y), command.Points[2].Y), command.Points[3].Y);
			// current corners
			int center_x = (min_x + max_x) >> 1;
			int center_y = (min_y + max_y) >> 1;
			Point[] pts_in = new Point[4] { Point.Empty, Point.Empty, Point.Empty, Point.Empty };
			// A point on either centre line matches no quadrant, and two points in one quadrant
			// overwrite each other, so either case leaves a slot empty. Example: (0,0), (10,0),
			// (0,10), (10,10) give centre (5,5) and fill slots 0 to 3 in order.
			foreach (Point pt in command.Points)
			{
				if (pt.X < center_x && pt.Y < center_y)
					pts_in[0] = pt;
				if (pt.X > center_x && pt.Y < center_y)
					pts_in[1] = pt;
				if (pt.X < center_x && pt.Y > center_y)
					pts_in[2] = pt;
				if (pt.X > center_x && pt.Y > center_y)
					pts_in[3] = pt;
			}
			// check
			if (pts_in[0].IsEmpty || pts_in[1].IsEmpty || pts_in[2].IsEmpty || pts_in[3].IsEmpty)
			{	
				// A corner exactly at (0,0) also reads as empty, because Point.Empty is (0,0), so
				// it is rejected too.
				ShowError();
				return;
			}
			// rectangle
			Point[] pts_out = EstimateRectange(pts_in, bitmap.Width, bitmap.Height);
			// solve matrix
			Matrix m1 = new Matrix(8, 8);
			Matrix m2 = new Matrix(8, 8);
			// Each correspondence gives two rows from x' (g x + h y + 1) = a x + b y + c and the
			// same for y'. The unknown columns are ordered a to h.
			for (int n = 0; n < 4; n++) 
			{
				int n2 = n * 2;
				m1[n2, 0] = pts_in[n].X;
				m1[n2, 1] = pts_in[n].Y;
				m1[n2, 2] = 1;
				m1[n2, 3] = 0;
				m1[n2, 4] = 0;
				m1[n2, 5] = 0;
				m1[n2, 6] = -pts_out[n].X * pts_in[n].X;
				m1[n2, 7] = -pts_out[n].X * pts_in[n].Y;
				m2[n2, 0] = pts_out[n].X;
				n2++;
				m1[n2, 0] = 0;
				m1[n2, 1] = 0;
				m1[n2, 2] = 0;
				m1[n2, 3] = pts_in[n].X;
				m1[n2, 4] = pts_in[n].Y;
				m1[n2, 5] = 1;
				m1[n2, 6] = -pts_out[n].Y * pts_in[n].X;
				m1[n2, 7] = -pts_out[n].Y * pts_in[n].Y;
				m2[n2, 0] = pts_out[n].Y;
			}
			// check
			if (m1.Determinant == 0)
			{
				// A singular system, for example one with three collinear corners, is rejected
				// before Solve is tried.
				ShowError();
				return;
			}
			Matrix res = null;
			try
			{
				res = m1.Solve(m2);
			}
			catch (Exception ex)
			{
				Msg msg = new Msg(language);
				msg.Show(this, language.Translate(MSG_FAIL, CLASS_NAME), ex);
				msg = null;
				return;
			}
			// The solution column follows the m1 column order, a to h.
			a = res[0, 0];
			b = res[1, 0];
			c = res[2, 0];
			d = res[3, 0];
			e = res[4, 0];
			f = res[5, 0];
			g = res[6, 0];
			h = res[7, 0];
			// new image
			Point topLeft = GetTransformedXYFwd(0, 0);
			// The warped source corners give the output extent. Output pixel (0,0) corresponds to
			// warped point (min_x, min_y), and the size is max minus min, without +1.
			Point topRight = GetTransformedXYFwd(bitmap.Width - 1, 0);
			Point bottomLeft = GetTransformedXYFwd(0, bitmap.Height - 1);
			Point bottomRight = GetTransformedXYFwd(bitmap.Width - 1, bitmap.Height - 1);
			min_x = Math.Min(Math.Min(Math.Min(topLeft.X, topRight.X), bottomLeft.X), bottomRight.X);
			max_x = Math.Max(Math.Max(Math.Max(topLeft.X, topRight.X), bottomLeft.X), bottomRight.X);
			min_y = Math.Min(Math.Min(Math.Min(topLeft.Y, topRight.Y), bottomLeft.Y), bottomRight.Y);
			max_y = Math.Max(Math.Max(Math.Max(topLeft.Y, topRight.Y), bottomLeft.Y), bottomRight.Y);
			Rectangle rectNew = new Rectangle(0, 0, max_x - min_x, max_y - min_y);
			// size too big
			if (rectNew.Width > MAX_SIZE || rectNew.Height > MAX_SIZE)
			{
				ShowError();
				return;
			}
			spea.Total = rectNew.Width * rectNew.Height;
			// The stop check and progress update run every 1/50 of the pixels. Math.Max keeps the
			// step at least 1 so the modulo never divides by zero: 100x100 gives 10000 pixels,
			// checked every 200.
			int source = Math.Max(1, spea.Total / 50);
			// optimization
			C1 = new double[rectNew.Width];
			C3 = new double[rectNew.Width];
			C5 = new double[rectNew.Width];
			// These are the negated cofactors of the 3x3 matrix [[a,b,c],[d,e,f],[g,h,1]], so
			// GetTransformedX and GetTransformedY return source coordinates for warped coordinates
			// i.
			for (int j = 0; j < rectNew.Width; j++)
			{
				int i = j + min_x;
				C1[j] = i * (f * h - e);
				C3[j] = i * (e * g - d * h);
				C5[j] = i * (f * g - d);
			}
			C2 = new double[rectNew.Height];
			C4 = new double[rectNew.Height];
			C6 = new double[rectNew.Height];
			for (int j = 0; j < rectNew.Height; j++)
			{
				int i = j + min_y;
				C2[j] = i * (b - c * h) + e * c - b * f;
				C4[j] = i * (a * h - b * g) + b * d - a * e;
				C6[j] = i * (a - c * g) + c * d - a * f;
			}
			// output image
			Bitmap bout = new Bitmap(rectNew.Width, rectNew.Height, PixelFormat.Format32bppPArgb);
			// input image
			bdIn = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
				ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			// output image
			BitmapData bdOut = bout.LockBits(rectNew, ImageLockMode.WriteOnly,
				PixelFormat.Format32bppPArgb);
			// Stride may exceed Width*4, and this padding is skipped at the end of each row.
			int outOffset = bdOut.Stride - bdOut.Width * 4;
			// offsets in input image
			vOffsetIn = null;
			hOffsetIn = null;
			// The filled arrays serve as row and column byte offsets in GetPointColor.
			ComputeOffsets(bdIn, ref hOffsetIn, ref vOffsetIn);
			// for each pixel
			byte* pOut = (byte*)bdOut.Scan0;
			bool stopped = false;
			for (int j = 0; j < bdOut.Height && !stopped; j++)
			{
				for (int i = 0; i < bdOut.Width; i++)
				{
					GetTransformedPointColorBicubic(i, j);
					// Alpha is forced opaque. Bytes are stored as B, G, R, A in memory for the
					// 32bpp format.
					pOut[3] = 255;
					pOut[2] = R;
					pOut[1] = G;
					pOut[0] = B;
					// next pixel
					spea.Covered++;
					if (spea.Covered % source == 0)
					{
						if (PerformCheckStop())
						{
							stopped = true;
							break;
						}
						PerformShowProgress();
					}
					pOut += 4;
				}
				// next line
				pOut += outOffset;
			}
			// transformation
			bitmap.UnlockBits(bdIn);
			bout.UnlockBits(bdOut);
			// On cancel the output is discarded and the caller's bitmap is left as it was.
			// Otherwise the reference is replaced and the old bitmap disposed.
			if (stopped)
			{
				bout.Dispose();
				return;
			}
			Bitmap tmp = bitmap;
			bitmap = bout;
			tmp.Dispose();
		}

		/// <summary>
		/// Estimates the output rectangle
		/// </summary>
		/// <param name="apt">The current rectangle</param>
		/// <param name="width">The image width</param>
		/// <param name="height">The image height</param>
		/// <returns>The output rectangle</returns>
		private Point[] EstimateRectange(Point[] apt, int width, int height)
		{
			int center_x = -1;
			int center_y = -1;
			// center
			center_x = width >> 1;
			center_y = height >> 1;
			// dx is half the mean of the top and bottom widths. Example: widths 100 and 80 give dx
			// 45, a 90-wide target centred on the image. Integer division truncates.
			int dx = (apt[1].X - apt[0].X + apt[3].X - apt[2].X) / 4;
			int dy = (apt[2].Y - apt[0].Y + apt[3].Y - apt[1].Y) / 4;
			// rectangle
			Point[] rect = new Point[4];
			rect[0] = new Point(center_x - dx, center_y - dy);
			rect[1] = new Point(center_x + dx, center_y - dy);
			rect[2] = new Point(center_x - dx, center_y + dy);
			rect[3] = new Point(center_x + dx, center_y + dy);
			return rect;
		}


		/// <summary>
		/// Nearest-sample counterpart of the bicubic sampler, flooring the inverse-mapped
		/// coordinates.
		/// </summary>
		private void GetTransformedPointColor(int x, int y)
		{
			int u = (int)Math.Floor(GetTransformedX(x, y));
			int v = (int)Math.Floor(GetTransformedY(x, y));
			GetPointColor(u, v);
		}

		private unsafe void GetPointColor(int x, int y)
		{
			// Samples outside the source read as black, which darkens edges near the border.
			if (x >= 0 && x < bdIn.Width && y >= 0 && y < bdIn.Height)
			{
				// offset in image
				pIn = (byte*)bdIn.Scan0 + vOffsetIn[y] + hOffsetIn[x];
				R = pIn[2];
				G = pIn[1];
				B = pIn[0];
			}
			else
				R = G = B = 0;
		}

		private Point GetTransformedXYFwd(int x, int y)
		{
			// Both coordinates share one denominator, and results are rounded to whole pixels.
			int xalt = (int)Math.Round((a * x + b * y + c) / (g * x + h * y + 1));
			int yalt = (int)Math.Round((d * x + e * y + f) / (g * x + h * y + 1));
			return new Point(xalt, yalt);
		}

		private double GetTransformedX(int x, int y)
		{
			return (C1[x] + C2[y]) / (C3[x] + C4[y]);
		}

		private double GetTransformedY(int x, int y)
		{
			// The numerator and denominator terms are negated cofactors, hence the minus signs
			// here and not in GetTransformedX.
			return (C5[x] + C6[y]) / (-C3[x] - C4[y]);
		}

		private void GetTransformedPointColorBicubic(int x, int y)
		{
			double u = GetTransformedX(x, y);
			double v = GetTransformedY(x, y);
			// Floor keeps negative coordinates correct: -0.3 gives i = -1 and offset 0.7.
			int i = (int)Math.Floor(u);
			int j = (int)Math.Floor(v);
			double offsetU = u - i;
			double offsetV = v - j;
			byte c10 = 0;
			byte c11 = 0;
			byte c12 = 0;
			byte c20 = 0;
			byte c21 = 0;
			byte c22 = 0;
			byte c30 = 0;
			byte c31 = 0;
			byte c32 = 0;
			byte c40 = 0;
			byte c41 = 0;
			byte c42 = 0;
			// Rows j-1 to j+2 are each interpolated across columns i-1 to i+2, then the four
			// results are interpolated vertically.
			GetCubicRow(i - 1, j - 1, offsetU, ref c10, ref c11, ref c12);
			GetCubicRow(i - 1, j, offsetU, ref c20, ref c21, ref c22);
			GetCubicRow(i - 1, j + 1, offsetU, ref c30, ref c31, ref c32);
			GetCubicRow(i - 1, j + 2, offsetU, ref c40, ref c41, ref c42);
			R = Cubic(offsetV, c10, c20, c30, c40);
			G = Cubic(offsetV, c11, c21, c31, c41);
			B = Cubic(offsetV, c12, c22, c32, c42);
		}

		private void GetCubicRow(int x, int y, double offset, ref byte r, ref byte g, ref byte b)
		{
			byte r0 = 0;
			byte g0 = 0;
			byte b0 = 0;
			byte r1 = 0;
			byte g1 = 0;
			byte b1 = 0;
			byte r2 = 0;
			byte g2 = 0;
			byte b2 = 0;
			byte r3 = 0;
			byte g3 = 0;
			byte b3 = 0;
			GetPointColor(x, y);
			r0 = R;
			g0 = G;
			b0 = B;
			GetPointColor(x + 1, y);
			r1 = R;
			g1 = G;
			b1 = B;
			GetPointColor(x + 2, y);
			r2 = R;
			g2 = G;
			b2 = B;
			GetPointColor(x + 3, y);
			r3 = R;
			g3 = G;
			b3 = B;
			r = Cubic(offset, r0, r1, r2, r3);
			g = Cubic(offset, g0, g1, g2, g3);
			b = Cubic(offset, b0, b1, b2, b3);
		}

		/// <summary>
		/// At offset 0 it yields (v0 + 16 v1 + v2) / 18 and at offset 1 (v1 + 16 v2 + v3) / 18, so
		/// flat input such as 100 stays 100. The result is clamped to 0..255.
		/// </summary>
		private byte Cubic(double offset, int v0, int v1, int v2, int v3)
		{
			return (byte)Math.Min(Math.Max((int)Math.Round(((((-7 * v0 +
				21 * v1 - 21 * v2 + 7 * v3) * offset + (15 * v0 -
				36 * v1 + 27 * v2 - 6 * v3)) * offset + (-9 * v0 +
				9 * v2)) * offset + (v0 + 16 * v1 + v2)) / 18), 0), 255);
		}

		/// <summary>
		/// Shown as an information message for every rejected geometry case. Only a Solve exception
		/// carries the exception details.
		/// </summary>
		private void ShowError()
		{
			Msg msg = new Msg(language);
			msg.Show(this, language.Translate(MSG_FAIL, CLASS_NAME), MsgType.Information);
			msg = null;
		}
	}
}
