/*
 * Applies a curves adjustment to the pixels inside a bounding box of a bitmap. Four 256-entry
 * look-up tables are built from control points, one for all channels and one each for red, green
 * and blue. Each pixel channel goes first through its own table and then through the shared one.
 * Progress is reported about ten times over the box, and a stop request ends the pass early; the
 * bitmap is unlocked either way.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using CommandInterface;

#endregion

namespace ImagingShop.Commands
{
	/// <summary>
	/// Runs a curves command in place on one bitmap, using the progress and stop hooks of the base
	/// job.
	/// </summary>
	public sealed class CurvesJob : BitmapJobSingle
	{
		#region Constants

		/// <summary>
		/// Context key for translating this job's status text.
		/// </summary>
		const string CLASS_NAME = "CurvesJob";

		#endregion

		#region Properties

		#endregion

		#region Constructors/Destructor

		#endregion

		#region Public methods

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command type leaves the bitmap untouched.
			if (cmdImage == null || !(cmdImage is CurvesImageCommand))
			{
				return;
			}

			CurvesImageCommand cmd = (CurvesImageCommand)cmdImage;

			string status = MainClass.Language.Translate("Adjusting image...", CLASS_NAME);

			spea.Covered = 0;
			// Progress counts pixels of the box, not of the whole image.
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = status;
			// Progress is shown every tenth of the box, for example a 100x50 box gives 5000 pixels
			// and a step of 500; the floor of 1 keeps the modulo below from dividing by zero on
			// boxes under 10 pixels.
			int inc = Math.Max(spea.Total / 10, 1);
			base.PerformShowProgress();


			// Lock the source bitmap
			System.Drawing.Imaging.BitmapData data1 = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			// Pre-compute X and Y offsets
			int[] xOffset = null;
			int[] yOffset = null;

			// Filled by the base class with byte offsets per row and per column into the locked
			// data, so a pixel address is one addition each.
			base.ComputeOffsets(data1, ref xOffset, ref yOffset);

			// Generate look-up tables
			byte[] lutRgb = null;
			byte[] lutR = null;
			byte[] lutG = null;
			byte[] lutB = null;
			// A tension value is shared by all four curves; the arrays are allocated inside
			// because they start null.
			GenerateLut(cmd.AptRgb, cmd.Tension, ref lutRgb);
			GenerateLut(cmd.AptR, cmd.Tension, ref lutR);
			GenerateLut(cmd.AptG, cmd.Tension, ref lutG);
			GenerateLut(cmd.AptB, cmd.Tension, ref lutB);

			byte R=0, G=0, B=0;
			// For each line
			for (int j=boundingBox.Y; j<boundingBox.Bottom; j++)
			{
				for (int i=boundingBox.X; i<boundingBox.Right; i++)
				{
					// Alter pixel
					byte* pxl1 = (byte*)(void*)data1.Scan0 + yOffset[j] + xOffset[i];

					// With 32bpp ARGB in memory, byte 2 is red, 1 is green and 0 is blue; alpha at
					// byte 3 is never changed.
					R = lutRgb[lutR[pxl1[2]]];
					G = lutRgb[lutG[pxl1[1]]];
					B = lutRgb[lutB[pxl1[0]]];

					// All three channels are read before any is written, so each table gets the
					// pixel's original value.
					pxl1[2] = R;
					pxl1[1] = G;
					pxl1[0] = B;

					// Progress
					if (spea.Covered % inc == 0)
					{
						// A stop request leaves only this row's loop; the check after the row ends
						// the outer loop as well.
						if (base.PerformCheckStop())
						{
							break;
						}
						base.PerformShowProgress();
					}
					spea.Covered ++;

				}
				if (base.PerformCheckStop())
				{
					break;
				}
	
			}

			// Unlock the bitmap
			bitmap.UnlockBits(data1);

		}

		/// <summary>
		/// Fills lut so that lut[x] follows a spline through apt, treated as (input, output)
		/// points. Each X must lie in 0..255, since the values are used as indexes.
		/// </summary>
		public void GenerateLut(Point[] apt, double tension, ref byte[] lut)
		{
			// An existing 256-byte array is reused and overwritten.
			if (lut == null || lut.Length != 256 )
			{
				lut = new byte[256];
			}

			Point A=Point.Empty;
			Point B=Point.Empty;
			Point C=Point.Empty;
			Point D=Point.Empty;

			double ax; // t*(c.x-a.x)
			double ay; // t*(c.y-a.y)
			double bx; // t*(d.x-b.x)
			double by; // t*(d.y-b.y)
			double hx; // ax+bx+2*b.x-2*c.x
			double hy; // ay+by+2*b.y-2*c.y
			double ux; // -2*ax-bx-3*b.x+3*c.x
			double uy; // -2*ay-by-3*b.y+3*c.y
			double cx; // ax;
			double cy; // ay;
			double dx; // b.x;
			double dy; // b.y;
			double y;
			int i, j;

			int cur;
			int newVal;
			// Marks which inputs already have an output, so the first sample that lands on an
			// input wins.
			bool[] done = new bool[256];


			for (i=0; i<256; i++)
				done[i] = false;


			for (cur=0; cur<apt.Length-1; cur++)
			{
				// The end segments repeat their end point as the outer neighbour; with only two
				// points all four reference points come from those two.
				if (cur == 0)
				{
					A = apt[0];
					B = apt[0];
					C = apt[1];
					D = (apt.Length == 2) ? apt[1] : apt[2];
				}
				else if (cur == apt.Length-2)
				{
					A = apt[cur-1];
					B = apt[cur];
					C = apt[cur+1];
					D = apt[cur+1];
				}
				else
				{
					A = apt[cur-1];
					B = apt[cur];
					C = apt[cur+1];
					D = apt[cur+2];
				}
					

				// Tangents at B and at C are tension times the chord between their neighbours.
				ax = tension * (C.X - A.X);
				ay = tension * (C.Y - A.Y);
				bx = tension * (D.X - B.X);
				by = tension * (D.Y - B.Y);
				// These are cubic coefficients in Hermite form: at y=0 the sum is dx=B.X, and at
				// y=1 hx+ux+cx+dx reduces to C.X, so each segment runs from B to C.
				hx = ax + bx + 2 * B.X - 2 * C.X;
				hy = ay + by + 2 * B.Y - 2 * C.Y;
				ux = -2 * ax -bx - 3 * B.X + 3 * C.X;
				uy = -2 * ay -by - 3 * B.Y + 3 * C.Y;
				cx = ax;
				cy = ay;
				dx = B.X;
				dy = B.Y;

				for (int x=0; x<256; x++)
				{
					// y is the curve parameter from 0 to 1, sampled 256 times; the x it yields is
					// the table index and need not equal the loop counter.
					y = x / 255.0;
					newVal = (int)(hx * y * y * y + ux * y * y + cx * y + dx);
					if (newVal < 0) newVal = 0;
					if (newVal > 255) newVal = 255;

					// exceptions
					if (newVal < B.X) newVal = B.X;
					// Clamping x to the segment keeps overshoot near the ends from writing into a
					// neighbouring segment's range.
					if (newVal > C.X) newVal = C.X;

					if (done[newVal] == false)
					{
						// Mark as assigned
						done[newVal] = true;
	
						// The same parameter gives the output value, clamped to a byte.
						j = (int)(hy * y * y * y + uy * y * y + cy * y + dy);
						if (j < 0) j = 0;
						if (j > 255) j = 255;
						lut[newVal] = (byte)j;
					}
				}
			}

			// Assign the control points
			for (i = 0; i < apt.Length; i++)
			{
				// Control points are written last so the curve passes through them exactly.
				lut[apt[i].X] = (byte)apt[i].Y;
			}

			// Fill head
			for (i = 0; i < apt[0].X; i++)
			{
				// Inputs left of the first point take its output as a flat line.
				done[i] = true;
				lut[i] = (byte)apt[0].Y;

			}
			// Fill tail
			for (i = apt[apt.Length-1].X; i < 256; i++)
			{
				// Inputs from the last point on take its output.
				done[i] = true;
				lut[i] = (byte)(apt[apt.Length - 1].Y);

			}

			// Any input the sampling skipped copies the entry to its left, giving a stepwise fill.
			for (i=0; i<256; i++)
			{
				if (!done[i])
					lut[i] = lut[i-1];
			}
		}

		#endregion

	}
}
