using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Fractal
{
	/// <summary>
	/// The fractal job.
	/// </summary>
	public sealed class FractalJob : BitmapJobSingle
	{
		/// <summary>
		/// One entry per range block: the best domain corner and the fitted scale s and offset o.
		/// </summary>
		private struct Range
		{
			public int ss;
			public ushort domX;
			public ushort domY;
			public double s;
			public double o;
		}

		public const int MAX_SIZE = 4194304; //4096x1024

		private const String CLASS_NAME = "FractalJob";
		private const int ITERATIONS = 10;

		private Language language;

		/// <summary>
		/// Scratch values for ComputeRMS, kept on the instance, so one instance must not run two
		/// jobs at once.
		/// </summary>
		private double dsum;
		private double dsum2;
		private double det;
		private double rdsum;
		private double rms;
		private double s;
		private double o;
		
		/// <summary>
		/// Constructs a new <code>FractalJob</code>.
		/// </summary>
		/// <param name="language">the language used</param>
		public FractalJob(Language language)
		{
			this.language = language;
		}
		
		/// <summary>
		/// Performs the fractal job.
		/// </summary>
		/// <param name="bitmap">the source image and output location of the new image</param>
		/// <param name="cmdImage">the command parameters</param>
		/// <param name="boundingBox">the bounding box</param>
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Check preliminary input errors
			if (bitmap == null || cmdImage == null || !(cmdImage is FractalCommand))
			{
				return;
			}

			// Perform fractal compression/decompression on image
			FractalCommand cmd = (FractalCommand)cmdImage; // Command parameter information
			int[,] clmp = null; // Integer clamp
			int ratio = 2 << cmd.Zoom; // Compression ratio
			int imgWidth = bitmap.Width * ratio; // Decompressed image width
			int imgHeight = bitmap.Height; // Decompressed image height
			int searchRegion = cmd.Quality; // Search range
			// Rounding down to even makes 2x2 blocks tile exactly: 101 becomes 100, and the last
			// column is dropped.
			int origWidth = bitmap.Width >> 1 << 1; // Original image width
			int origHeight = bitmap.Height >> 1 << 1; // Original image height
			// This equals Zoom + 1 doublings. Zoom = 1 gives ratio 4 and 2 doublings, so 100
			// pixels wide becomes 400.
			int decompressions = (int)Math.Max(Math.Ceiling(Math.Log((double)imgWidth / bitmap.Width, 2)), 1); // Number of iterations
			int wOut = origWidth << decompressions; // Output image width
			int hOut = origHeight << decompressions; // Output image heigth
			int widthRanges = wOut >> 1; // Ranges stored horizontally
			int heightRanges = hOut >> 1; // Ranges stored vertically
			Range[,,] ranges = new Range[2, widthRanges, heightRanges]; // Ranges stored by stepsize, then horizontally, then vertically
			short[][,] img = new short[2][,]; // Decompression image
			img[0] = new short[wOut, hOut];
			img[1] = new short[wOut, hOut];
			short[,] grayImg = img[0]; // Original image converted to grayscale
			Rectangle origRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height); // Original image rectangle
			Rectangle outRect = new Rectangle(0, 0, wOut, hOut); // Decompression output image rectangle
			short[,,] decomp = new short[3, wOut, hOut]; // Decompressed image
			BitmapData bd = null; // Image rectangle data
			int offset = 0; // Image row offset
			int x = 0; // Iterator variable
			int y = 0; // Iterator variable
			int k = 0; // Iterator variable
			int[,] mask = new int[4, 4] { { 0, 1, 1, 0 }, { 1, 2, 2, 1 }, { 1, 2, 2, 1 }, { 0, 1, 1, 0 } }; // Decompression mask

			// Initialize integer clamp
			clmp = new int[256, 256];
			for (k = 0; k < 256; k++)
			{
				for (y = 0; y < 256; y++)
				{
					// clmp[p, p] is p squared for p in 0..255; pixel values must be clamped to
					// that range before indexing.
					clmp[y, k] = y * k;
				}
			}

			// Create progress meter
			spea.Covered = 0;
			spea.Total = 0;
			spea.Message = language.Translate("Enhancing image resolution...", CLASS_NAME);
			int tmpWidth = 0;
			int tmpHeight = 0;
			int m = 0;
			for (m = 0; m < decompressions; m++)
			{
				tmpWidth = origWidth << m;
				tmpHeight = origHeight << m;
				widthRanges = tmpWidth >> 1;
				heightRanges = tmpHeight >> 1;
				spea.Total += 2 * (widthRanges * heightRanges + (widthRanges - 1) * (heightRanges - 1) + ITERATIONS * widthRanges * heightRanges);
			}
			spea.Total *= 3;
			// At least 1, so the modulo never divides by zero. Cancel is checked and progress
			// shown once per unit of work.
			int unit = Math.Max(spea.Total / 100, 1); // 100 units in progress meter
			int count = 0;
			int count2 = 0;
			int domIndex = 0;
			int ss = 0;
			Range newRange;

			// Compute grayscale image
			long[] a1 = new long[3];
			a1[0] = a1[1] = a1[2] = 0;
			double[,] a2 = new double[3, 256];
			double[] a3 = new double[1021];
			for (k = 0; k < 1021; k++)
			{
				a3[k] = k * 0.25;
			}
			for (int channel = 0; channel < 3; channel++) // Iterate over color channels (Y, Cb, Cr)
			{
				// Each channel locks and rereads the source. Bytes come in B, G, R, A order, so +2
				// is red.
				bd = bitmap.LockBits(origRect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
				offset = bd.Stride - bd.Width * 4;
				unsafe // Fast image row iteration using pointers
				{
					byte *bdp = (byte *)bd.Scan0.ToPointer(); // Image row iterator
					if (channel == 0) // Luma
					{
						for (k = 0; k < 256; k++)
						{
							a2[0, k] = .299 * k;
							a2[1, k] = .587 * k;
							a2[2, k] = .114 * k;
						}
						for (y = 0; y < bitmap.Height; y++) // Iterate over pixels
						{
							for (x = 0; x < bitmap.Width; x++) // Iterate over pixels
							{
								if (x < origWidth && y < origHeight) // Remove boundaries
								{
									grayImg[x, y] = ClampByte(a2[0, *(bdp + 2)] + a2[1, *(bdp + 1)] + a2[2, *(bdp + 0)]);
									// The B, G, R sums of the cropped original are collected once,
									// in the luma pass, for the colour balance below.
									a1[0] += bdp[0];
									a1[1] += bdp[1];
									a1[2] += bdp[2];
								}
								bdp += 4;
							}
							bdp += offset;
						}
					}
					else if (channel == 1)
					{
						for (k = 0; k < 256; k++)
						{
							a2[0, k] = -.1687 * k;
							a2[1, k] = -.3313 * k;
							// The +128 centres chroma in 0..255; the decoder subtracts it again.
							a2[2, k] = .5 * k + 128.0;
						}
						for (y = 0; y < bitmap.Height; y++) // Iterate over pixels
						{
							for (x = 0; x < bitmap.Width; x++) // Iterate over pixels
							{
								if (x < origWidth && y < origHeight) // Remove boundaries
								{
									grayImg[x, y] = ClampByte(a2[0, *(bdp + 2)] + a2[1, *(bdp + 1)] + a2[2, *(bdp + 0)]);
								}
								bdp += 4;
							}
							bdp += offset;
						}
					}
					else // Red-difference chroma
					{
						for (k = 0; k < 256; k++)
						{
							a2[0, k] = .5 * k;
							a2[1, k] = -.4187 * k;
							a2[2, k] = -.0813 * k + 128.0;
						}
						for (y = 0; y < bitmap.Height; y++) // Iterate over pixels
						{
							for (x = 0; x < bitmap.Width; x++) // Iterate over pixels
							{
								if (x < origWidth && y < origHeight) // Remove boundaries
								{
									grayImg[x, y] = ClampByte(a2[0, *(bdp + 2)] + a2[1, *(bdp + 1)] + a2[2, *(bdp + 0)]);
								}
								bdp += 4;
							}
							bdp += offset;
						}
					}
				}
				bitmap.UnlockBits(bd);
				
				// img[0] is grayImg, so each level's blended output becomes the source for the
				// next doubling.
				for (int o = 0; o < decompressions; o++) // Iterate over decompression steps (powers of 2)
				{
					tmpWidth = origWidth << o;
					tmpHeight = origHeight << o;
					widthRanges = tmpWidth >> 1;
					heightRanges = tmpHeight >> 1;

					for (int u = 0; u < 2; u++) // Compute domain blocks for block size 3x3 and 5x5
					{
						int x1 = tmpWidth - 3 - u;
						int y1 = tmpHeight - 3 - u;
						int x2 = x1 - 1;
						int y2 = y1 - 1;
						int p11 = 0;
						int p12 = 0;
						int p21 = 0;
						int p22 = 0;
						int sum = 0;
						int sum2 = 0;
						double q11 = 0;
						double q12 = 0;
						double q21 = 0;
						double q22 = 0;
						double rms_min = 0;
						ss = 0;
						count2 = 0;
						for (domIndex = u; count2 < heightRanges - u; domIndex += 2) // Iterate over top left corners of domain blocks (vertically)
						{
							count = 0;
							for (x = u; count < widthRanges - u; x += 2) // Iterate over top left corners of domain blocks (horizontally)
							{
								newRange.ss = 0;
								newRange.domX = 0;
								newRange.domY = 0;
								newRange.s = 0;
								newRange.o = 0;
								p11 = grayImg[x, domIndex]; // Bilinear averaged pixel
								p12 = grayImg[x + 1, domIndex]; // Bilinear averaged pixel
								p21 = grayImg[x, domIndex + 1]; // Bilinear averaged pixel
								p22 = grayImg[x + 1, domIndex + 1]; // Bilinear averaged pixel
								sum = p11 + p12 + p21 + p22;
								sum2 = clmp[p11, p11] + clmp[p12, p12] + clmp[p21, p21] + clmp[p22, p22];
								
								rms_min = 1000000;
								ss = 0;
								for (y = domIndex - 1 - searchRegion; y <= domIndex - 1 + searchRegion; y++) // Iterate over range/domain (starting upper left block)
								{
									for (k = x - 1 - searchRegion; k <= x - 1 + searchRegion; k++) // Iterate over range/domain (starting upper left block)
									{
										// k and y must stay at or above u and leave room for a 4x4
										// domain: x2 = tmpWidth - 4 - u, so k + 3 stays inside the
										// image.
										if (k < u || y < u || k > x2 || y > y2) // Out of bounds conditions
										{
											continue;
										}
										else
										{
											// a3[sum] = sum / 4 turns the sum of a 2x2 cell into
											// its average. For example, a sum of 400 gives 100.
											q11 = a3[grayImg[k, y] + grayImg[k + 1, y] + grayImg[k, y + 1] + grayImg[k + 1, y + 1]]; // Bilinear averaged pixel
											q12 = a3[grayImg[k + 2, y] + grayImg[k + 3, y] + grayImg[k + 2, y + 1] + grayImg[k + 3, y + 1]]; // Bilinear averaged pixel
											q21 = a3[grayImg[k, y + 2] + grayImg[k + 1, y + 2] + grayImg[k, y + 3] + grayImg[k + 1, y + 3]]; // Bilinear averaged pixel
											q22 = a3[grayImg[k + 2, y + 2] + grayImg[k + 3, y + 2] + grayImg[k + 2, y + 3] + grayImg[k + 3, y + 3]]; // Bilinear averaged pixel
											ComputeRMS(ref grayImg, ref p11, ref p12, ref p21, ref p22, ref q11, ref q12, ref q21, ref q22, ref x, ref domIndex, ref k, ref y, ref sum, ref sum2, ref rms_min, ref newRange, ref ss);
										}
									}
								}
								ranges[u, count, count2] = newRange;

								if (spea.Covered % unit == 0) // Update progress meter
								{
									if (PerformCheckStop())
									{
										return;
									}
									PerformShowProgress();
								}
								spea.Covered++;
								count++;
							}
							count2++;
						}
					}

					for (int w = 0; w < 2; w++) // Compute image using previously computed ranges for block sizes 3x3 and 5x5
					{
						int startX = 0;
						int startY = 0;
						int stepX = 0;
						int stepY = 0;
						for (int n = 0; n < ITERATIONS; n++) // Iterate for solution using 10 iterations (converges)
						{
							count2 = 0;
							// Grid 1 starts 2 pixels in, so its block edges fall between those of
							// grid 0.
							stepY = w << 1;
							for (domIndex = 0; domIndex < heightRanges - w; domIndex++) // Iterate over ranges (vertically)
							{
								count = 0;
								stepX = w << 1;
								for (x = 0; x < widthRanges - w; x++) // Iterate over ranges (horizontally)
								{
									newRange = ranges[w, x, domIndex];
									// Domain corners were found at the coarse size; doubling them
									// addresses the same area in the enlarged image, where the 4x4
									// domain is 8x8.
									startX = (ushort)(newRange.domX << 1);
									startY = (ushort)(newRange.domY << 1);
									for (y = stepY; y < stepY + 4; y++) // Vertical iteration (4x4 range block)
									{
										int srcX = startX;
										for (k = stepX; k < stepX + 4; k++) // Horizontal iteration (4x4 range block)
										{
											// Each target pixel is the average of a 2x2 source
											// cell, times s, plus o. The buffer is read and
											// written in place, so later blocks see values already
											// updated in the same pass.
											img[w][k, y] = (short)(((img[w][srcX, startY] + img[w][srcX + 1, startY] + img[w][srcX, startY + 1] + img[w][srcX + 1, startY + 1]) >> 2) * newRange.s + newRange.o); // Compute new pixel (range block equation)
											srcX += 2;
										}
										startY += 2;
									}

									if (spea.Covered % unit == 0) // Update progress meter
									{
										if (PerformCheckStop())
										{
											return;
										}
										PerformShowProgress();
									}
									spea.Covered++;
									count++;
									stepX += 4;
								}
								count2++;
								stepY += 4;
							}
						}
					}

					// This clamp must run before the mask step and before the next doubling: the
					// next level indexes clmp (0..255) and a3 (sums up to 1020) with these values.
					for (y = 0; y < (tmpHeight << 1); y++) // Clamp to eliminate overshoot
					{
						for (k = 0; k < (tmpWidth << 1); k++)
						{
							img[0][k, y] = ClampByte(img[0][k, y]);
							img[1][k, y] = ClampByte(img[1][k, y]);
						}
					}

					// The 2-pixel border is skipped because grid 1, offset by 2, does not cover
					// it.
					for (y = 2; y < (tmpHeight << 1) - 2; y++) // Decompression masks
					{
						for (k = 2; k < (tmpWidth << 1) - 2; k++)
						{
							// mask[k % 4, y % 4] is 0 at the corners of each grid-0 block, which
							// lie inside grid-1 blocks, so img[1] is used there. It is 1 on edges,
							// which average both grids, and 2 in the centre, which keeps img[0].
							// This hides block seams.
							switch(mask[k % 4, y % 4])
							{
								case 0:
								{
									img[0][k, y] = img[1][k, y];
									continue;
								}
								case 1:
								{
									img[0][k, y] = (short)((img[0][k, y] + img[1][k, y]) >> 1);
									continue;
								}
								default:
								{
									continue;
								}
							}
						}
					}
				}
			
				for (y = 0; y < hOut; y++)  // Copy image to new decompressed image
				{
					for (x = 0; x < wOut; x++)
					{
						decomp[channel, x, y] = ClampByte(grayImg[x, y]);
					}
				}
			}

			// Create output image
			Bitmap tmpOutput = new Bitmap(wOut, hOut, PixelFormat.Format32bppPArgb);
			bd = tmpOutput.LockBits(new Rectangle(0, 0, tmpOutput.Width, tmpOutput.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			offset = bd.Stride - bd.Width * 4;
			byte red = 0; // New image red value
			byte green = 0; // New image green value
			byte blue = 0; // New image blue value
			int[] shift = new int[3];
			int numPix = origWidth * origHeight;
			int outPix = outRect.Width * outRect.Height;

			// Compute original R, G, and B
			long[] a4 = new long[3];
			a4[0] = a4[1] = a4[2] = 0;
			double[,] a5 = new double[3, 256];
			double[] a6 = new double[256];
			for (k = 0; k < 256; k++)
			{
				a5[0, k] = 1.402 * (k - 128);
				a5[1, k] = -0.34414 * (k - 128);
				a5[2, k] = 1.772 * (k - 128);
				a6[k] = -0.71414 * (k - 128);
			}
			unsafe // Fast image row iteration using pointers
			{
				byte *bdp = (byte *)bd.Scan0.ToPointer(); // Image row iterator
				for (y = 0; y < outRect.Height; y++) // Iterate over pixels
				{
					for (x = 0; x < outRect.Width; x++) // Iterate over pixels
					{
						red = ClampByte(decomp[0, x, y] + a5[0, decomp[2, x, y]]);
						green = ClampByte(decomp[0, x, y] + a5[1, decomp[1, x, y]] + a6[decomp[2, x, y]]);
						blue = ClampByte(decomp[0, x, y] + a5[2, decomp[1, x, y]]);
						*(bdp + 2) = red;
						*(bdp + 1) = green;
						*(bdp + 0) = blue;
						a4[2] += red;
						a4[1] += green;
						a4[0] += blue;
						bdp += 4;
					}
					bdp += offset;
				}
			}

			// Integer mean of the original minus mean of the output. For example, a blue mean of
			// 120 against 117 adds 3 to every blue byte.
			shift[0] = (int)(a1[0] / numPix - a4[0] / outPix); // B shift
			shift[1] = (int)(a1[1] / numPix - a4[1] / outPix); // G shift
			shift[2] = (int)(a1[2] / numPix - a4[2] / outPix); // R shift

			unsafe // Fast image row iteration using pointers
			{
				byte *bdp = (byte *)bd.Scan0.ToPointer(); // Image row iterator
				for (y = 0; y < outRect.Height; y++) // Iterate over pixels
				{
					for (x = 0; x < outRect.Width; x++) // Iterate over pixels
					{
						*(sbyte *)(bdp + 3) = unchecked((sbyte)0xff);
						*(bdp + 2) = ClampByte(*(bdp + 2) + shift[2]);
						*(bdp + 1) = ClampByte(*(bdp + 1) + shift[1]);
						*(bdp + 0) = ClampByte(*(bdp + 0) + shift[0]);
						bdp += 4;
					}
					bdp += offset;
				}
			}
			tmpOutput.UnlockBits(bd);

			// Output
			Bitmap result = bitmap;
			// The caller's reference now points to the new bitmap, and the source is disposed. An
			// early cancel return leaves the source untouched.
			bitmap = tmpOutput;
			result.Dispose();

			// Free references
			ranges = null;
			grayImg = null;
		}
		
		/// <summary>
		/// Computes root mean square error.
		/// </summary>
		/// <param name="img">the current image</param>
		/// <param name="r1">a pixel value of the range region</param>
		/// <param name="rsum">the sum of the pixel values of the range region</param>
		/// <param name="rsum2">the sum of the squared pixel values of the range region</param>
		/// <param name="rms_min">the minimum root mean square error to pass</param>
		private void ComputeRMS(ref short[,] img, ref int r1, ref int r2, ref int r3, ref int r4, ref double q1, ref double q2, ref double q3, ref double q4, ref int x, ref int y, ref int dx, ref int dy, ref int rsum, ref int rsum2, ref double rms_min, ref Range range, ref int ss)
		{
			dsum = q1 + q2 + q3 + q4;
			dsum2 = q1 * q1 + q2 * q2 + q3 * q3 + q4 * q4;
			det = 4 * dsum2 - dsum * dsum;

			// A zero determinant means all four domain averages are equal, so no slope fits. The
			// block becomes flat at the range mean (s = 0).
			if (det == 0)
			{
				s = 0;
				o = rsum * 0.25;
				rms = Math.Sqrt(Math.Max((rsum2 + o * (o * 4 - (rsum << 1))) * 0.25, 0));
			}
			else
			{
				rdsum = img[x, y] * q1 + img[x + 1, y] * q2 + img[x, y + 1] * q3 + img[x + 1, y + 1] * q4;
				s = (rdsum * 4 - rsum * dsum) / det;
				// Scale is held in 0.2..0.8 so each block map shrinks contrast; the repeated
				// passes then settle instead of diverging. The offset on the next line is computed
				// after clamping, so it matches the clamped scale.
				if (s > 0.8) s = 0.8;
				if (s < 0.2) s = 0.2;
				o = (rsum - s * dsum) * 0.25;
				// This is the expanded mean of (s*q + o - r)^2 over four pixels. Max(..., 0) keeps
				// rounding from passing a negative value to Sqrt, which would give NaN.
				rms = Math.Sqrt(Math.Max((rsum2 + s * (s * dsum2 - rdsum * 2 + o * dsum * 2) + o * (o * 4 - (rsum << 1))) * 0.25, 0));
			}
			
			// Strict less-than keeps the first of equal candidates in scan order. rms_min starts
			// above any reachable error, so the first in-bounds candidate is always taken. With
			// none in bounds, the range keeps zero s, o and corner.
			if (rms < rms_min)
			{
				rms_min = rms;
				range.ss = ss;
				range.domX = (ushort)dx;
				range.domY = (ushort)dy;
				range.s = s;
				range.o = o;
			}
		}		

		/// <summary>
		/// Clamps out of bounds integers to acceptable byte boundaries.
		/// </summary>
		/// <param name="x">the integer to clamp</param>
		/// <returns>the clamp</returns>
		private byte ClampByte(int x)
		{
			if (x < 0) return 0;
			if (x > 255) return 255;
			return (byte)x;
		}
		
		/// <summary>
		/// Clamps out of bounds doubles to acceptable byte boundaries.
		/// </summary>
		/// <param name="x">the double to clamp</param>
		/// <returns>the clamp</returns>
		private byte ClampByte(double x)
		{
			if (x < 0) return 0;
			if (x > 255) return 255;
			return (byte)x;
		}
	}
}
