/*
 * CropJob either cuts a given rectangle or, in auto mode, finds a tilted rectangle inside the
 * bitmap. For auto mode it shrinks a copy by four, measures Sobel edge strength, and votes those
 * strengths into a Hough table of 360 angles. It then picks the four sides 90 degrees apart with
 * the strongest combined peaks, straightens the bitmap by their tilt and cuts out the box their
 * corners span. ArithmeticJob combines two inputs channel by channel through a 256×256 table
 * chosen by the command's function, or, given a third input, blends the second over the first
 * using the third as a per-channel mask. Both jobs report progress through the shared spea fields
 * and poll PerformCheckStop to abort, and both hand back their image through a ref parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CommandInterface;
using CommandInterface.Commands;

namespace ImagingShop.Commands
{
	public sealed class CropJob : BitmapJobSingle
	{
		#region Fields

		private const string CLASS_NAME = "CropJob";
		/// <summary>
		/// A 1000×800 bitmap is analysed as 250×200, and the corners found there are multiplied by
		/// 4 again before cropping.
		/// </summary>
		private const int DOWNSCALING = 4;

		#endregion

		#region Public methods

		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (cmdImage == null || !(cmdImage is CropImageCommand))
				return;
			CropImageCommand cmdCrop = (CropImageCommand) cmdImage;

			if (cmdCrop.Auto)
			{
				string strPhase = MainClass.Language.Translate("Computing", CLASS_NAME) + " (";
				string strMid = ")...";

				// downscale for faster processing time
				int w = bitmap.Width / DOWNSCALING, h = bitmap.Height / DOWNSCALING;
				// A bitmap under 4 pixels wide or high shrinks to nothing, so auto crop leaves it
				// as it is.
				if (w == 0 || h == 0)
					return;
				Bitmap tmpImg = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
				Graphics tmpGr = Graphics.FromImage(tmpImg);
				tmpGr.InterpolationMode = InterpolationMode.Low;
				tmpGr.PixelOffsetMode = PixelOffsetMode.HighQuality;
				tmpGr.DrawImage(bitmap, new Rectangle(0, 0, w, h), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
				tmpGr.Dispose();

				// sobel edge detection
				spea.Covered = 0;
				spea.Total = w * h;
				spea.Message = strPhase + "1/4: " + MainClass.Language.Translate("detecting edges", CLASS_NAME) + strMid;
				// Progress is shown every tenth of the pixels. Math.Max keeps the divisor at least
				// 1 on tiny images, so the modulo never divides by zero.
				int iUpdate = Math.Max(spea.Total / 10, 1);
				PerformShowProgress();

				BitmapData bmd = tmpImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
				int strideImg = bmd.Stride, wImg = bmd.Width;
				int[] lut_hOffset = null, lut_vOffset = null;
				// GetPixel adds vOffset[y] and hOffset[x] to Scan0, so these tables hold each
				// row's and each column's byte offset.
				ComputeOffsets(bmd, ref lut_hOffset, ref lut_vOffset);

				int gx, gy, pixel;
				gx = gy = pixel = -1;
				// The loops below skip the outermost rows and columns, so those cells stay 0 and
				// the border of the shrunken copy casts no Hough votes.
				int[,] grad = new int[bmd.Width, bmd.Height];

				// precompute lut
				int[] lut_avg = new int[766];
				// Three 8-bit channels sum to at most 765, hence 766 entries. Dividing by 3 gives
				// the grey mean, e.g. 200+100+50 = 350 gives 116.
				for (int c = 0; c < lut_avg.Length; c++)
					lut_avg[c] = c / 3;
				
				// gx weighs the right column +1,+2,+1 against the left, and gy the top row against
				// the bottom. With the left and middle columns at 0 and the right at 100, gx = 400
				// and gy = 0, so |gx|+|gy| stores 400.
				for (int y = 1; y < bmd.Height - 1; y++)
					for (int x = 1; x < bmd.Width - 1; x++)
					{
						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x - 1, y - 1);
						gx = - pixel;
						gy = pixel;

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x, y - 1);
						gy += pixel << 1;

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x + 1, y - 1);
						gx +=  pixel;
						gy +=  pixel;

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x - 1, y);
						gx +=  - (pixel << 1);

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x + 1, y);
						gx += pixel << 1;

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x - 1, y + 1);
						gx +=  - pixel;
						gy +=  - pixel;

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x, y + 1);
						gy += - (pixel << 1);

						pixel = GetPixel(bmd, lut_hOffset, lut_vOffset, lut_avg, x + 1, y + 1);
						gx +=  pixel;
						gy += - pixel;

						grad[x, y] = ((gx < 0) ? -gx : gx) + ((gy < 0) ? -gy : gy);

						// A stop request here abandons auto crop before the bitmap has been
						// touched.
						if ((spea.Covered % iUpdate) == 0)
						{
							if (PerformCheckStop())
								return;
							PerformShowProgress();
						}
						spea.Covered++;
					}
				tmpImg.UnlockBits(bmd);

				// hough lines
				int iWidthRad = 360;
				// The half-diagonal is the largest distance any pixel has from the centre. For
				// 250×200 it is sqrt(125²+100²) ≈ 160.08, giving 161 distance bins.
				int iHeightRad = (int) Math.Ceiling(Math.Sqrt(Math.Pow(w / 2, 2) + Math.Pow(h / 2, 2)));
				spea.Covered = 0;
				spea.Message = strPhase + "2/4: " + MainClass.Language.Translate("transforming edge image", CLASS_NAME) + strMid;
				// spea.Total still holds w*h from the edge phase, and progress now updates every
				// 1/25 of the pixels.
				iUpdate = Math.Max(spea.Total / 25, 1);
				PerformShowProgress();

				// Index c stands for an angle of c degrees.
				double[] lut_cos = new double[iWidthRad], lut_sin = new double[iWidthRad];
				for (int c = 0; c < iWidthRad; c++) {
					lut_cos[c] = Math.Cos(c * 2 * Math.PI / iWidthRad);
					lut_sin[c] = Math.Sin(c * 2 * Math.PI / iWidthRad);						
				}

				int[,] houghArray = new int[iWidthRad, iHeightRad];
				// xx and yy run from minus half the size upwards, so each pixel is placed relative
				// to the centre (wh, hh2) and line distances are measured from the middle.
				int xx = -1, yy = -1, hh = -1, wh = w >> 1, hh2 = h >> 1;
				yy = -hh2;
				for (int y = 0; y < tmpImg.Height; y++)
				{
					xx = -wh;
					for (int x = 0; x < tmpImg.Width; x++)
					{
						for (int c = 0; c < iWidthRad; c++)
						{
							// Each pixel adds its edge strength to every line through it, rho =
							// x·cos + y·sin. Negative rho is dropped because angle c+180 yields
							// the same line with rho of the opposite sign.
							hh = (int) Math.Round(xx * lut_cos[c] + yy * lut_sin[c]);
							if (hh >= 0 && hh < iHeightRad)
								houghArray[c, hh] += grad[x, y];
						}

						if ((spea.Covered % iUpdate) == 0)
						{
							if (PerformCheckStop())
								return;
							PerformShowProgress();
						}
						spea.Covered++;

						xx++;
					}
					yy++;
				}

				// detect angle and image bounds
				spea.Covered = 0;
				spea.Message = strPhase + "3/4: " + MainClass.Language.Translate("detecting image bounds", CLASS_NAME) + strMid;

				int[] houghIndex = new int[4], houghValue = new int[4];
				int sum, maxSum = 0;
				Point[] points = new Point[4];
				for (int c = 0; c < points.Length; c++)
					points[c] = new Point(0, 0);

				// run sliding window through the rows to find the 4 axes with highest sum
				for (int y = 0; y < 90; y++)
				{
					for (int j = 0; j < 4; j++)
					{
						houghIndex[j] = 0;
						houghValue[j] = 0;
						hh = y + j * 90;
						for (int c = 0; c < iHeightRad; c++)
						{
							// Only a larger count replaces the peak, so ties keep the smaller
							// distance, and an all-zero column leaves index 0 with value 0.
							if (houghArray[hh, c] > houghValue[j])
							{
								houghIndex[j] = c;
								houghValue[j] = houghArray[hh, c];
							}
						}
					}

					sum = houghValue[0] + houghValue[1] + houghValue[2] + houghValue[3];

					// Only a strictly larger sum replaces the best set, so on ties the smallest
					// angle wins.
					if (sum > maxSum) {
						for (int c = 0; c < 4; c++) {
							// X is the side's angle in degrees and Y its distance from the centre
							// in shrunken pixels.
							points[c].X = c * 90 + y;
							points[c].Y = houghIndex[c];
						}
						maxSum = sum;
					}
				}

				spea.Covered = 0;
				spea.Total = 1;
				spea.Message = strPhase + "4/4: " + MainClass.Language.Translate("rotating and cropping image", CLASS_NAME) + strMid;
				PerformShowProgress();

				// rotate by most occured angle and crop
				RotateFlipImageCommand cmdRot = new RotateFlipImageCommand(MainClass.Language, true);
				// The sides' common tilt is read from the side whose angle X lies in 45..134 degrees,
				// so the turn stays within 45 degrees; e.g. X = 93 gives -3, X = 87 gives 3.
				cmdRot.Angle = 90 - points[points[0].X < 45 ? 1 : 0].X;
				cmdRot.ColBackground = Color.White;
				cmdRot.Crop = false;
				cmdRot.Interpolation = InterpolationMode.HighQualityBicubic;
				cmdRot.KeepOriginalSize = false;

				RotateFlipJob jobRot = new RotateFlipJob(MainClass.Language);
				jobRot.FreeRotate(bitmap, ref bitmap, cmdRot);
				jobRot = null;

				PointF[] ptf = new PointF[4];
				// Sides 0 and 2 (angles y and y+180) are each intersected with sides 1 and 3 (y+90
				// and y+270), giving the four corners, so parallel sides are never paired.
				ptf[0] = GetIntersection(lut_cos, lut_sin, points[0], points[1], wh, hh2);
				ptf[1] = GetIntersection(lut_cos, lut_sin, points[0], points[3], wh, hh2);
				ptf[2] = GetIntersection(lut_cos, lut_sin, points[2], points[1], wh, hh2);
				ptf[3] = GetIntersection(lut_cos, lut_sin, points[2], points[3], wh, hh2);

				// Corners move from shrunken, unrotated coordinates into the rotated bitmap: they
				// are scaled by 4, taken relative to the old centre (250×200 gives 125 → 500),
				// turned by the same angle and shifted to the new bitmap's centre.
				double angle = cmdRot.Angle * Math.PI / 180;
				wh *= DOWNSCALING;
				hh2 *= DOWNSCALING;
				for (int c = 0; c < ptf.Length; c++)
				{
					ptf[c].X *= DOWNSCALING;
					ptf[c].Y *= DOWNSCALING;
					float x = (float) ((ptf[c].X - wh) * Math.Cos(angle) - (ptf[c].Y - hh2) * Math.Sin(angle)) + (bitmap.Width >> 1);
					float y = (float) ((ptf[c].X - wh) * Math.Sin(angle) + (ptf[c].Y - hh2) * Math.Cos(angle)) + (bitmap.Height >> 1);
					ptf[c] = new PointF(x, y);
				}

				float minx = Math.Min(Math.Min(Math.Min(ptf[0].X, ptf[1].X), ptf[2].X), ptf[3].X);
				float maxx = Math.Max(Math.Max(Math.Max(ptf[0].X, ptf[1].X), ptf[2].X), ptf[3].X);
				float miny = Math.Min(Math.Min(Math.Min(ptf[0].Y, ptf[1].Y), ptf[2].Y), ptf[3].Y);
				float maxy = Math.Max(Math.Max(Math.Max(ptf[0].Y, ptf[1].Y), ptf[2].Y), ptf[3].Y);
				// The +1 and ceiling make the box cover both ends; a span from 10.2 to 20.7 gives
				// X 10 and width ceil(11.5) = 12.
				Rectangle r = new Rectangle((int) Math.Floor(minx), (int) Math.Floor(miny), (int) Math.Ceiling(maxx - minx + 1), (int) Math.Ceiling(maxy - miny + 1));

				// If the box reaches outside the rotated bitmap, the rotated bitmap is returned
				// uncropped.
				if (r.X >= 0 && r.Y >= 0 && r.Right <= bitmap.Width && r.Bottom <= bitmap.Height)
				{
					Bitmap bmpResult = new Bitmap(r.Width, r.Height, PixelFormat.Format32bppPArgb);
					tmpGr = Graphics.FromImage(bmpResult);
					tmpGr.DrawImage(bitmap, new Rectangle(0, 0, r.Width, r.Height), r.X, r.Y, r.Width, r.Height, GraphicsUnit.Pixel);
					tmpGr.Dispose();

					// The reference is swapped before the old bitmap is disposed, so the caller
					// receives the cropped copy.
					Bitmap bmpTmp = bitmap;
					bitmap = bmpResult;
					bmpTmp.Dispose();			
				}

				tmpImg.Dispose();
			}
			else
			{
				// handle manual crop
				if (!cmdCrop.BoundingBox.IsEmpty)
				{
					// A box equal to the whole image changes nothing, so no copy is made.
					if (cmdCrop.BoundingBox.X == 0 && cmdCrop.BoundingBox.Y == 0 && 
						cmdCrop.BoundingBox.Width == bitmap.Width && cmdCrop.BoundingBox.Height == bitmap.Height)
						return;

					Rectangle r = cmdCrop.BoundingBox;
					// Boxes with no area, or starting at or beyond the right or bottom edge, are
					// ignored.
					if (r.Width <= 0 || r.Height <= 0 || r.X >= bitmap.Width || r.Y >= bitmap.Height)
						return;

					// A negative X is cut off by shrinking the width, e.g. X = -20 and Width = 100
					// become X = 0 and Width = 80. A box that starts inside but runs past the
					// right edge is trimmed to end at it; Y is handled the same way.
					if (r.X < 0)
					{
						r.Width += r.X;
						r.X = 0;
					}
					else if (r.Right > bitmap.Width)
						r.Width = bitmap.Width - r.X;
					if (r.Y < 0)
					{
						r.Height += r.Y;
						r.Y = 0;
					}
					else if (r.Bottom > bitmap.Height)
						r.Height = bitmap.Height - r.Y;
					if (r.X < 0)
						r.X = 0;
					else if (r.X >= bitmap.Width)
						r.X = bitmap.Width - 1;
					
					Bitmap bmpResult = new Bitmap(r.Width, r.Height, PixelFormat.Format32bppPArgb);
					Graphics gr = Graphics.FromImage(bmpResult);
					// The source and target rectangles have the same size, so nearest-neighbour
					// copies the pixels one to one.
					gr.InterpolationMode = InterpolationMode.NearestNeighbor;
					gr.DrawImage(bitmap, new Rectangle(0, 0, r.Width, r.Height), r, GraphicsUnit.Pixel);
					gr.Dispose();

					Bitmap bmpTmp = bitmap;
					bitmap = bmpResult;
					bmpTmp.Dispose();			
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the grey mean of the B, G and R bytes at (x, y) through lut_avg; alpha is not
		/// read.
		/// </summary>
		private unsafe int GetPixel(BitmapData bd, int[] hOffset, int[] vOffset, int[] lut_avg, int x, int y)
		{
			byte* pPixel = (byte*) (void*) bd.Scan0 + vOffset[y] + hOffset[x];
			return lut_avg[pPixel[CommandInterface.Commands.BlendJob.BAND_B] + pPixel[CommandInterface.Commands.BlendJob.BAND_G] + pPixel[CommandInterface.Commands.BlendJob.BAND_R]];
		}

		/// <summary>
		/// Solves x·cos a1 + y·sin a1 = r1 together with x·cos a2 + y·sin a2 = r2 by Cramer's rule
		/// (d2 is -d1), then adds (wh, hh) to move from centre-relative to shrunken-image
		/// coordinates. Equal angles, or a determinant of exactly zero, return (0, 0).
		/// </summary>
		private PointF GetIntersection(double[] lut_cos, double[] lut_sin, Point pt1, Point pt2, int wh, int hh)
		{
			if (pt1.X == pt2.X)
				return (PointF) Point.Empty;
			double d1 = lut_cos[pt1.X] * lut_sin[pt2.X] - lut_sin[pt1.X] * lut_cos[pt2.X];
			double d2 = lut_sin[pt1.X] * lut_cos[pt2.X] - lut_cos[pt1.X] * lut_sin[pt2.X];
			if (d1 == 0 || d2 == 0)
				return (PointF) Point.Empty;
			double x = (pt1.Y * lut_sin[pt2.X] - pt2.Y * lut_sin[pt1.X]) / d1, y = (pt1.Y * lut_cos[pt2.X] - pt2.Y * lut_cos[pt1.X]) / d2;
			return new PointF((float) (x + wh), (float) (y + hh));
		}

		#endregion
	}

	public sealed class ArithmeticJob : BitmapJobMultiInput
	{
		#region Fields

		private const string CLASS_NAME = "ArithmeticJob";

		#endregion

		#region Public methods

		public override unsafe void Run(Bitmap[] bmpInput, ref Bitmap bmpOutput, ImageCommandMultiInput cmdImage)
		{
			if (bmpInput == null || bmpInput.Length == 0 || cmdImage == null || !(cmdImage is ArithmeticImageCommand))
				return;
			ArithmeticImageCommand cmdArith = (ArithmeticImageCommand) cmdImage;
			
			// get image dimensions
			Rectangle boundBit = new Rectangle(0, 0, bmpInput[0].Width, bmpInput[0].Height);
			spea.Covered = 0;
			spea.Total = bmpInput[0].Width * bmpInput[0].Height;
			spea.Message = MainClass.Language.Translate("Computing image...", CLASS_NAME);
			int iUpdate = Math.Max(spea.Total / 10, 1);
			base.PerformShowProgress();
			bmpOutput = new Bitmap(boundBit.Width, boundBit.Height, PixelFormat.Format32bppPArgb);

			// lock bitmaps
			BitmapData bmdSrc1 = bmpInput[0].LockBits(boundBit, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bmdSrc2 = bmpInput[1].LockBits(boundBit, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bmdSrc3 = null;
			BitmapData bmdDest = bmpOutput.LockBits(boundBit, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);

			// prepare pointers
			int offsetSrc = bmdDest.Stride - (bmdDest.Width << 2);
			int x = 0, y = 0;
			bool stopped = false;

			// process image

			// masking mode
			if (bmpInput.Length == 3)
			{
				bmdSrc3 = bmpInput[2].LockBits(boundBit, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);

				byte* pSrc1 = (byte*) (void*) bmdSrc1.Scan0;
				byte* pSrc2 = (byte*) (void*) bmdSrc2.Scan0;
				byte* pSrc3 = (byte*) (void*) bmdSrc3.Scan0;
				byte* pDest = (byte*) (void*) bmdDest.Scan0;

				for (y = 0; y < bmdDest.Height; y++)
				{
					for (x = 0; x < bmdDest.Width; x++)
					{
						pDest[BlendJob.BAND_A]	= 255;
						pDest[BlendJob.BAND_R]	= (byte) ((pSrc2[BlendJob.BAND_R] * (pSrc3[BlendJob.BAND_R] / 255.0)) + (pSrc1[BlendJob.BAND_R] * ((255 - pSrc3[BlendJob.BAND_R]) / 255.0)));
						pDest[BlendJob.BAND_G]	= (byte) ((pSrc2[BlendJob.BAND_G] * (pSrc3[BlendJob.BAND_G] / 255.0)) + (pSrc1[BlendJob.BAND_G] * ((255 - pSrc3[BlendJob.BAND_G]) / 255.0)));
						pDest[BlendJob.BAND_B]	= (byte) ((pSrc2[BlendJob.BAND_B] * (pSrc3[BlendJob.BAND_B] / 255.0)) + (pSrc1[BlendJob.BAND_B] * ((255 - pSrc3[BlendJob.BAND_B]) / 255.0)));

						// preview
						spea.Covered++;
						// Covered is counted before the check here, so the first check falls at
						// iUpdate rather than 0.
						if ((spea.Covered % iUpdate) == 0)
						{
							if (base.PerformCheckStop())
							{
								stopped = true;
								// The break leaves only the row loop; the stopped flag ends the
								// outer loop. The bitmaps are still unlocked below, and the output
								// is left partly filled.
								break;
							}
							base.PerformShowProgress();
						}

						pSrc1 += 4;
						pSrc2 += 4;
						pSrc3 += 4;
						pDest += 4;
					}
					if (stopped)
						break;
					pSrc1 += offsetSrc;
					pSrc2 += offsetSrc;
					pSrc3 += offsetSrc;
					pDest += offsetSrc;
				}
			}
			else
			{
				// case on function id
				byte[,] blend = new byte[256, 256];
				switch (cmdArith.Function)
				{
					case ImageFunction.Add:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) Math.Min((x + y), 255);
						}
						break;
					case ImageFunction.Subtract:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) Math.Max((x - y), 0);
						}
						break;
					case ImageFunction.Multiply:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) ((x / 255.0 * (y / 255.0)) * 255);
						}
						break;
					case ImageFunction.Average:
						{
							// Weight is a percentage of the second image: 0 yields the first image
							// and 100 the second. With Weight 25, 200 and 100 give 150 + 25 = 175.
							double invSlider = 1 - cmdArith.Weight / 100.0, slider = 1 - invSlider;
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) ((x * invSlider + y * slider));
						}
						break;
					case ImageFunction.AND:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) (x & y);
						}
						break;
					case ImageFunction.OR:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) (x | y);
						}
						break;
					case ImageFunction.XOR:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) (x ^ y);
						}
						break;
					case ImageFunction.Minimum:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) Math.Min(x, y);
						}
						break;
					case ImageFunction.Maximum:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) Math.Max(x, y);
						}
						break;
					case ImageFunction.Difference:
						{
							for (y = 0; y < 256; y++)
								for (x = 0; x < 256; x++)
									blend[x, y] = (byte) Math.Abs(x - y);
						}
						break;
				}

				byte* pSrc1 = (byte*) (void*) bmdSrc1.Scan0;
				byte* pSrc2 = (byte*) (void*) bmdSrc2.Scan0;
				byte* pDest = (byte*) (void*) bmdDest.Scan0;

				for (y = 0; y < bmdDest.Height; y++)
				{
					for (x = 0; x < bmdDest.Width; x++)
					{
						pDest[BlendJob.BAND_A]	= 255;
						// Because the first image picks the row, Subtract and Average depend on
						// input order.
						pDest[BlendJob.BAND_R]	= blend[pSrc1[BlendJob.BAND_R], pSrc2[BlendJob.BAND_R]];
						pDest[BlendJob.BAND_G]	= blend[pSrc1[BlendJob.BAND_G], pSrc2[BlendJob.BAND_G]];
						pDest[BlendJob.BAND_B]	= blend[pSrc1[BlendJob.BAND_B], pSrc2[BlendJob.BAND_B]];

						// preview
						spea.Covered++;
						if ((spea.Covered % iUpdate) == 0)
						{
							if (base.PerformCheckStop())
							{
								stopped = true;
								break;
							}
							base.PerformShowProgress();
						}

						pSrc1 += 4;
						pSrc2 += 4;
						pDest += 4;
					}
					if (stopped)
						break;
					pSrc1 += offsetSrc;
					pSrc2 += offsetSrc;
					pDest += offsetSrc;
				}
			}

			bmpInput[0].UnlockBits(bmdSrc1);
			bmpInput[1].UnlockBits(bmdSrc2);
			if (bmdSrc3 != null)
				bmpInput[2].UnlockBits(bmdSrc3);
			bmpOutput.UnlockBits(bmdDest);
		}

		#endregion
	}
}
