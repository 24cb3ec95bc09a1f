/*
 * Resizes a bitmap in place for a ResizeImageCommand, in one of three ways: adding or trimming
 * borders on a filled canvas, placing the unscaled image centered on a canvas of the new size, or
 * scaling it. Scaling uses GDI+ interpolation for filters whose enum value is below Box. Other
 * filters go through a two-pass separable resampler that filters rows into a temporary bitmap and
 * then columns into the result, using one of the nested ResamplingFilter kernels. Progress and
 * stopping go through spea, PerformShowProgress and PerformCheckStop. A stopped run leaves the
 * caller's bitmap unchanged, and a finished one disposes it and sets the ref argument to the new
 * bitmap.
 */
#region Usings

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using CommandInterface;

#endregion

namespace ImagingShop.Commands
{
	/// <summary>
	/// Summary description for ResizeImageJob.
	/// </summary>
	public sealed class ResizeImageJob : BitmapJobSingle
	{
		#region Constants

		private const string CLASS_NAME = "ResizeImageJob";

		#endregion

		#region Performing the Action

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			int i, j, k, left, right;
			double weight;
			double red, green, blue;

			Bitmap originalBitmap = null;
			Size newSize;
			Graphics graphics;
			Brush brush;

			// Only a ResizeImageCommand carries the size and filter settings, so any other command
			// leaves the bitmap as it is.
			if (cmdImage == null || ! ( cmdImage is ResizeImageCommand ))
			{
				return;
			}

			ResizeImageCommand cropImage = (ResizeImageCommand) cmdImage;

			// A 100 by 100 percent request, or an absolute size equal to the bitmap's, returns at
			// once; this check comes before AddRemoveBorders and Canvas are read, so those
			// settings are skipped too.
			if (cropImage.Percentage && cropImage.Width == 100 && cropImage.Height == 100)
			{
				return;
			}

			if (!cropImage.Percentage && cropImage.Width == bitmap.Width && cropImage.Height == bitmap.Height)
			{
				return;
			}

			spea.Message = MainClass.Language.Translate("Resizing image...", CLASS_NAME);
			PerformShowProgress();

			// Create the new working bitmap
			if (cropImage.AddRemoveBorders)
			{
				// Left, Top, Right and Bottom are added to the sides, so negative values trim: a
				// 100 by 80 image with Left 10, Right 10, Top 0 and Bottom -20 becomes 120 by 60.
				newSize = new Size(bitmap.Width + cropImage.Left + cropImage.Right, bitmap.Height + cropImage.Top + cropImage.Bottom);
				
				// The bitmap is only built when both sides stay positive.
				if (newSize.Width > 0 && newSize.Height > 0)
				{
					originalBitmap = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format32bppPArgb);
					graphics = Graphics.FromImage(originalBitmap);
					// Nearest-neighbour is enough here because the source is drawn at its own
					// size, with no scaling.
					graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

					brush = new SolidBrush(cropImage.CanvasColor);
					graphics.FillRectangle(brush, 0, 0, originalBitmap.Width, originalBitmap.Height);

					// The original is drawn unscaled at (Left, Top) over the canvas colour, so a
					// negative Left or Top cuts pixels off that side; when no bitmap was built,
					// the final swap below is skipped.
					graphics.DrawImage(bitmap, new Rectangle(cropImage.Left, cropImage.Top, (int) bitmap.Width, (int) bitmap.Height),
					                   0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
					brush.Dispose();
					graphics.Dispose();
				}
			}
			else
			{
				int width = -1, height = -1;

				if (cropImage.Percentage)
				{
					// Percent sizes scale from the current size and are truncated, with 1 as the
					// floor: 640 at 50 percent gives 320, and 3 at 10 percent gives 0.3, which
					// truncates to 0 and is raised to 1.
					width  = Math.Max((int) (bitmap.Width * cropImage.Width / 100), 1);
					height = Math.Max((int) (bitmap.Height * cropImage.Height / 100), 1);
				}
				else
				{
					// Absolute sizes are rounded to the nearest pixel and kept at least 1.
					width  = Math.Max((int) Math.Round(cropImage.Width), 1);
					height = Math.Max((int) Math.Round(cropImage.Height), 1);
				}

				// Target for the canvas and GDI+ paths; the resampler path allocates a fresh
				// bitmap of the same size later.
				originalBitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
				
				if (cropImage.Canvas)
				{
					graphics = Graphics.FromImage(originalBitmap);
					// As with borders, the image is drawn 1:1, so nearest-neighbour loses nothing.
					graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
					
					brush = new SolidBrush(cropImage.CanvasColor);
					graphics.FillRectangle(brush, 0, 0, width, height);

					// The unscaled image is centered: an 800 wide canvas around a 600 wide image
					// puts it at x = 100, and a smaller canvas gives a negative offset, so both
					// edges are cut off.
					graphics.DrawImage(bitmap, new Rectangle((width - (int) bitmap.Width) >> 1, (height - (int) bitmap.Height) >> 1, (int) bitmap.Width, (int) bitmap.Height),
					                   0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
					brush.Dispose();
					graphics.Dispose();
				}
				else
				{
					// Filters with an enum value below Box map straight onto GDI+ interpolation
					// modes; Box and later values use the resampler below.
					if ((int) cropImage.Filter < (int) InterpolationFilter.Box)
					{
						InterpolationMode imode = InterpolationMode.Invalid;
						switch (cropImage.Filter)
						{
							case InterpolationFilter.NearestNeighbor:
								imode = InterpolationMode.NearestNeighbor;
								break;

							case InterpolationFilter.LowQuality:
								imode = InterpolationMode.Low;
								break;

							case InterpolationFilter.HighQuality:
								imode = InterpolationMode.High;
								break;

							case InterpolationFilter.Bilinear:
								imode = InterpolationMode.Bilinear;
								break;

							case InterpolationFilter.HighQualityBilinear:
								imode = InterpolationMode.HighQualityBilinear;
								break;

							case InterpolationFilter.Bicubic:
								imode = InterpolationMode.Bicubic;
								break;

							case InterpolationFilter.HighQualityBicubic:
								imode = InterpolationMode.HighQualityBicubic;
								break;
						}

						graphics = Graphics.FromImage(originalBitmap);
						graphics.InterpolationMode = imode;
						graphics.PixelOffsetMode = PixelOffsetMode.None;

						ImageAttributes imgAttr = new ImageAttributes();
						// Mirroring the source at its edges makes samples taken just outside the
						// image come from reflected pixels rather than empty background, which
						// keeps the borders from fading.
						imgAttr.SetWrapMode(WrapMode.TileFlipXY);

						graphics.DrawImage(bitmap, new Rectangle(0, 0, width, height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imgAttr);
						
						imgAttr.Dispose();
						graphics.Dispose();
					}
					else
					{
						// Box, and any value without a case here, falls to the default BoxFilter.
						ResamplingFilter resampleFilter = null;

						switch (cropImage.Filter)
						{
							case InterpolationFilter.Triangle:
								resampleFilter = new TriangleFilter();
								break;

							case InterpolationFilter.Hermite:
								resampleFilter = new HermiteFilter();
								break;

							case InterpolationFilter.Bell:
								resampleFilter = new BellFilter();
								break;

							case InterpolationFilter.CubicBSpline:
								resampleFilter = new CubicBSplineFilter();
								break;

							case InterpolationFilter.Lanczos3:
								resampleFilter = new Lanczos3Filter();
								break;

							case InterpolationFilter.Mitchell:
								resampleFilter = new MitchellFilter();
								break;

							case InterpolationFilter.Cosine:
								resampleFilter = new CosineFilter();
								break;

							case InterpolationFilter.CatmullRom:
								resampleFilter = new CatmullRomFilter();
								break;

							case InterpolationFilter.Quadratic:
								resampleFilter = new QuadraticFilter();
								break;

							case InterpolationFilter.QuadraticBSpline:
								resampleFilter = new QuadraticBSplineFilter();
								break;

							case InterpolationFilter.CubicConvolution:
								resampleFilter = new CubicConvolutionFilter();
								break;

							case InterpolationFilter.Lanczos8:
								resampleFilter = new Lanczos8Filter();
								break;

							default:
								resampleFilter = new BoxFilter();
								break;
						}

						spea.Covered = 0;
						// One progress unit per source row in the horizontal pass plus one per
						// output column in the vertical pass; for 480 rows and 320 columns Total
						// is 800, and checkSize 80 makes progress and stop checks run about ten
						// times.
						spea.Total = bitmap.Height + width;

						int checkSize = Math.Max(spea.Total / 10, 1);

						// Row operations.
						Bitmap img1 = new Bitmap(width, (int) bitmap.Height, PixelFormat.Format32bppPArgb);
						
						// The scaled image is built in two passes: rows are resampled into img1,
						// which has the new width but the source height, and img1's columns then
						// go into the final bitmap. Both are locked as 32bpp premultiplied ARGB,
						// so each pixel is four bytes in blue, green, red, alpha order.
						BitmapData imgData1 = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
						                                      ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
						BitmapData imgData2 = img1.LockBits(new Rectangle(0, 0, width, (int) bitmap.Height),
						                                    ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
						
						int pixelSize  = 4;
						// A factor above 1 means enlarging along that axis, and a factor below 1
						// means shrinking.
						double scale_x = (double) width / (double) bitmap.Width; 
						double scale_y = (double) height / (double) bitmap.Height;
						
						// contrib[i] lists, for output column i, the source columns that feed it,
						// their weights and the sum of those weights.
						ContributorEntry[] contrib = new ContributorEntry[width];
						double width_d  = resampleFilter.DefaultFilterRadius;
						double center_x, center;
						int l, r;

						// Pre-calculate filter contributions, horizontal sampling for image zooming
						if (scale_x < 1.0)
						{
							// When shrinking, the kernel is widened by 1/scale and its argument
							// multiplied by scale, so each output pixel averages every source
							// pixel it covers. Triangle (radius 1) from 200 to 100 columns: scale
							// 0.5, width_d 2, array size 5; for i = 0 center_x is 1.0, left -1,
							// right 3, and columns 0, 1, 2 get 0.75, 0.75, 0.25, while -1 lies
							// outside and 3 weighs 0, so wsum is 1.75.
							width_d = resampleFilter.DefaultFilterRadius / scale_x;

							for (i = 0; i < width; i++)
							{
								contrib[i].n      = 0;
								contrib[i].p      = new Contributor[(int) Math.Floor(2.0 * width_d + 1)];
								contrib[i].wsum   = 0.0;
								// Output pixel i covers the source span from i/scale to
								// (i+1)/scale, and its center maps to (i + 0.5)/scale.
								center_x = ((double) i + 0.5) / scale_x;
								left  = (int) (center_x - width_d);
								right = (int) (center_x + width_d);

								for (l = left; l <= right; l++)
								{
									// The -0.5 places source pixel l at its center, l + 0.5.
									weight = resampleFilter.GetValue((center_x - (double) l - 0.5) * scale_x);

									// Only nonzero weights of pixels inside the source are stored,
									// and n counts them, so pixels at the edge get fewer
									// contributors.
									if (weight != 0 && l >= 0 && l < bitmap.Width)
									{
										contrib[i].p[contrib[i].n].pixel  = l;
										contrib[i].p[contrib[i].n].weight = weight;
										contrib[i].wsum += weight;
										contrib[i].n    += 1;
									}
								}

								// A stop during this step unlocks both bitmaps, drops the target
								// and jumps to ResampleExit, so the input bitmap is kept.
								if (PerformCheckStop())
								{
									bitmap.UnlockBits(imgData1);
									img1.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}
							}
						}
						else
						{
							// When enlarging, the kernel keeps its own radius and is evaluated in
							// source pixel units; floor and ceiling widen the scanned range so
							// that contributors at the boundary are not missed.
							for (i = 0; i < width; i++)
							{
								contrib[i].n      = 0;
								contrib[i].p      = new Contributor[(int) Math.Floor(2.0 * resampleFilter.DefaultFilterRadius + 1)];
								contrib[i].wsum   = 0.0;
								center_x = ((double) i + 0.5) / scale_x;
								left  = (int) Math.Floor(center_x - resampleFilter.DefaultFilterRadius);
								right = (int) Math.Ceiling(center_x + resampleFilter.DefaultFilterRadius);

								for (l = left; l <= right; l++)
								{
									weight = resampleFilter.GetValue(center_x - (double) l - 0.5);

									if (weight != 0 && l >= 0 && l < bitmap.Width)
									{
										contrib[i].p[contrib[i].n].pixel  = l;
										contrib[i].p[contrib[i].n].weight = weight;
										contrib[i].wsum += weight;
										contrib[i].n    += 1;
									}
								}

								if (PerformCheckStop())
								{
									bitmap.UnlockBits(imgData1);
									img1.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}
							}
						}

						// Apply filter to sample horizontally from Src to Tmp.
						byte* pSrc, pDst;
						pSrc = (byte*) (void*) IntPtr.Zero;
						pDst = (byte*) (void*) IntPtr.Zero;

						for (j = 0; j < bitmap.Height; j++)
						{
							// Row j of the source and of img1 is found through Stride, the byte
							// length of one locked row.
							pSrc = (byte*) ( (byte*) (void*) imgData1.Scan0 + j * imgData1.Stride );
							pDst = (byte*) ( (byte*) (void*) imgData2.Scan0 + j * imgData2.Stride );

							for (i = 0; i < width; i++)
							{
								red   = 0.0;
								green = 0.0;
								blue  = 0.0;

								for (k = 0; k < contrib[i].n; k++)
								{
									// right is reused here as the byte offset of the contributing
									// pixel within the row.
									right  = contrib[i].p[k].pixel * pixelSize;
									weight = contrib[i].p[k].weight;

									if (weight != 0)
									{
										red   += pSrc[right + 2] * weight;
										green += pSrc[right + 1] * weight;
										blue  += pSrc[right + 0] * weight;
									}
								}

								// Dividing by wsum makes the weights sum to one, so pixels near
								// the edge, which lose some contributors, keep their brightness.
								red   = red / contrib[i].wsum;
								green = green / contrib[i].wsum;
								blue  = blue / contrib[i].wsum;

								// Kernels with negative lobes, such as Lanczos or Catmull-Rom, can
								// overshoot, so each channel is clamped to 0..255 before it is
								// truncated to a byte.
								if (red > 255)
								{
									pDst[2] = (byte) 255;
								}
								else if (red < 0)
								{
									pDst[2] = 0;
								}
								else
								{
									pDst[2] = (byte) red;
								}

								if (green > 255)
								{
									pDst[1] = (byte) 255;
								}
								else if (green < 0)
								{
									pDst[1] = 0;
								}
								else
								{
									pDst[1] = (byte) green;
								}

								if (blue > 255)
								{
									pDst[0] = (byte) 255;
								}
								else if (blue < 0)
								{
									pDst[0] = 0;
								}
								else
								{
									pDst[0] = (byte) blue;
								}

								pDst += pixelSize;
							}

							// Progress and stop checks run only on every checkSize-th unit.
							if (spea.Covered % checkSize == 0)
							{
								if (PerformCheckStop())
								{
									bitmap.UnlockBits(imgData1);
									img1.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}

								PerformShowProgress();
							}

							spea.Covered++;
						}

						// Free source image data, and turn Tmp into Src
						originalBitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
						bitmap.UnlockBits(imgData1);

						imgData1 = imgData2;
						imgData2 = originalBitmap.LockBits(new Rectangle(0, 0, width, height),
						                                   ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);

						// "Column" operations -- now each row is an independent pixelSize*width 1D array

						contrib = new ContributorEntry[height];

						// Pre-calculate filter contributions, vertical sampling for image zooming
						if (scale_y < 1.0)
						{
							// Same contributor scheme as the horizontal pass, now mapping output
							// rows onto rows of img1, which still has the source height, hence the
							// bitmap.Height bound.
							width_d = resampleFilter.DefaultFilterRadius / scale_y;

							for (i = 0; i < height; i++)
							{
								contrib[i].n      = 0;
								contrib[i].p      = new Contributor[(int) Math.Floor(2.0 * width_d + 1)];
								contrib[i].wsum   = 0;
								center = ((double) i + 0.5) / scale_y;
								left   = (int) (center - width_d);
								right  = (int) (center + width_d);

								for (l = left; l <= right; l++)
								{
									weight = resampleFilter.GetValue((center - (double) l - 0.5) * scale_y);

									if (weight != 0 && l >= 0 && l < bitmap.Height)
									{
										contrib[i].p[contrib[i].n].pixel  = l;
										contrib[i].p[contrib[i].n].weight = weight;
										contrib[i].wsum += weight;
										contrib[i].n    += 1;
									}
								}

								if (PerformCheckStop())
								{
									img1.UnlockBits(imgData1);
									originalBitmap.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}
							}
						}
						else
						{
							for (i = 0; i < height; i++)
							{
								contrib[i].n      = 0;
								contrib[i].p      = new Contributor[(int) Math.Floor(2.0 * resampleFilter.DefaultFilterRadius + 1)];
								contrib[i].wsum   = 0;
								center = ((double) i + 0.5) / scale_y;
								left   = (int) (center - resampleFilter.DefaultFilterRadius);
								right  = (int) (center + resampleFilter.DefaultFilterRadius);

								for (l = left; l <= right; l++)
								{
									weight = resampleFilter.GetValue(center - (double) l - 0.5);

									if (weight != 0 && l >= 0 && l < bitmap.Height)
									{
										contrib[i].p[contrib[i].n].pixel  = l;
										contrib[i].p[contrib[i].n].weight = weight;
										contrib[i].wsum += weight;
										contrib[i].n    += 1;
									}
								}

								if (PerformCheckStop())
								{
									img1.UnlockBits(imgData1);
									originalBitmap.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}
							}
						}

						// Apply filter to sample vertically from Tmp to Dst
						byte* pSrc1, pDst1;
						pSrc1 = (byte*) (void*) IntPtr.Zero;
						pDst1 = (byte*) (void*) IntPtr.Zero;

						// Column-major walk: for each output column j, every output row i sums the
						// weighted pixels of column j taken from the contributing rows of img1.
						for (j = 0; j < width; j++)
						{
							for (i = 0; i < height; i++)
							{
								red   = 0.0;
								green = 0.0;
								blue  = 0.0;

								for (k = 0; k < contrib[i].n; k++)
								{
									// Each contributor is addressed anew because the rows it names
									// are not adjacent in memory.
									pSrc1  = (byte*) ( (byte*) (void*) imgData1.Scan0 + contrib[i].p[k].pixel * imgData1.Stride + j * 4 );
									weight = contrib[i].p[k].weight;
									
									if (weight != 0)
									{
										red   += pSrc1[2] * weight;
										green += pSrc1[1] * weight;
										blue  += pSrc1[0] * weight;
									}
								}

								pDst1 = (byte*) ( (byte*) (void*) imgData2.Scan0 + i * imgData2.Stride + j * 4 );

								red   /= contrib[i].wsum;
								green /= contrib[i].wsum;
								blue  /= contrib[i].wsum;

								// Alpha is written as 255 for every pixel, so the result is opaque
								// whatever the source alpha was.
								pDst1[3] = (byte) 255;

								if (red > 255)
								{
									pDst1[2] = (byte) 255;
								}
								else if (red < 0)
								{
									pDst1[2] = 0;
								}
								else
								{
									pDst1[2] = (byte) red;
								}

								if (green > 255)
								{
									pDst1[1] = (byte) 255;
								}
								else if (green < 0)
								{
									pDst1[1] = 0;
								}
								else
								{
									pDst1[1] = (byte) green;
								}

								if (blue > 255)
								{
									pDst1[0] = (byte) 255;
								}
								else if (blue < 0)
								{
									pDst1[0] = 0;
								}
								else
								{
									pDst1[0] = (byte) blue;
								}
							}

							if (spea.Covered % checkSize == 0)
							{
								if (PerformCheckStop())
								{
									img1.UnlockBits(imgData1);
									originalBitmap.UnlockBits(imgData2);
									originalBitmap.Dispose();
									originalBitmap = null;
									goto ResampleExit;
								}

								PerformShowProgress();
							}

							spea.Covered++;
						}

						img1.UnlockBits(imgData1);
						originalBitmap.UnlockBits(imgData2);

						// Every cancel path jumps here after unlocking both bitmaps and dropping
						// the blank or partly filled result, so the source is kept below.
						ResampleExit:
							resampleFilter = null;
					}
				}
			}

			// Free the unneeded.
			if (originalBitmap != null)
			{
				// On success the caller's reference moves to the new bitmap and the old one is
				// disposed; after a stop or a non-positive border size originalBitmap is null and
				// the input stays.
				Bitmap tmp = bitmap;
				bitmap = originalBitmap;
				tmp.Dispose();
			}
		}

		#endregion

		#region Resampling Filter Functions

		/// <summary>
		/// Base for the separable kernels: DefaultFilterRadius is the distance beyond which
		/// GetValue gives 0, and it sets how many source pixels the resampler scans on each side.
		/// In every subclass GetValue depends only on the absolute value of x.
		/// </summary>
		private abstract class ResamplingFilter
		{
			private double defaultFilterRadius;

			public double DefaultFilterRadius
			{
				get
				{
					return defaultFilterRadius;
				}
			}

			public ResamplingFilter(double defaultFilterRadius)
			{
				this.defaultFilterRadius = defaultFilterRadius;
			}
			
			public abstract double GetValue(double x);
		}

		private class HermiteFilter : ResamplingFilter 
		{
			public HermiteFilter() : base(1.0)
			{
			}
			/// <summary>
			/// x = 0 gives 1, x = 0.5 gives 0.5 and x = 1 gives 0, with zero slope at both ends.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = 2|t|^3 - 3|t|^2 + 1, -1 <= t <= 1
				if (x < 0.0)
				{
					x = -x;
				}

				if (x < 1.0)
				{
					return (2.0 * x - 3.0) * x * x + 1.0;
				}

				return 0.0;
			}
		}

		private class BoxFilter : ResamplingFilter
		{
			public BoxFilter() : base(0.5)
			{
			}

			/// <summary>
			/// Both plus and minus 0.5 return 1, since the test after taking the absolute value is
			/// x &lt;= 0.5.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = 1,  where -1/2 < t <= 1/2
				if (x < 0.0)
				{
					x = -x;
				}

				if (x <= 0.5)
				{
					return 1.0;
				}

				return 0.0;
			}
		}

		private class TriangleFilter : ResamplingFilter
		{
			public TriangleFilter() : base(1.0)
			{
			}

			/// <summary>
			/// When enlarging, this gives linear interpolation between the two nearest source
			/// pixels.
			/// </summary>
			public override double GetValue(double x)
			{ 
				// f(t) = 1 - |t|,  where -1 < t <= 1
				if (x < 0.0)
				{
					x = -x;
				}

				if (x < 1.0)
				{
					return 1.0 - x;
				}

				return 0.0;
			}
		}

		private class BellFilter : ResamplingFilter
		{
			public BellFilter() : base(1.5)
			{
			}

			/// <summary>
			/// Both pieces give 0.5 at x = 0.5, and the outer piece reaches 0 at 1.5, the filter
			/// radius.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = 
				//	  3/4-(t^2)  where  (0<= t <1/2)
				//    1/2(t-3/2)^2 where (1/2 <= t <3/2)
				//	  0   otherwise		

				if (x < 0.0)
				{
					x = -x;
				}

				if (x < 0.5)
				{
					return 0.75 - x * x;
				}

				if (x < 1.5)
				{
					return 0.5 * Math.Pow(x - 1.5, 2);
				}

				return 0;
			}
		}

		private class CubicBSplineFilter : ResamplingFilter
		{
			/// <summary>
			/// Scratch value kept between calls, so one instance must not be evaluated from two
			/// threads at once.
			/// </summary>
			private double temp;

			public CubicBSplineFilter() : base(2.0)
			{
			}

			/// <summary>
			/// x = 0 gives 2/3, and both pieces give 1/6 at x = 1; the weight is never negative.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = 
				//	  1/2|t|^3-|t|^2+2/3    where 0<=|t|<1
				//    (2-|t|)^3/6		  where 1<=|t|<2
				//    0						otherwise 

				if (x < 0.0)
				{
					x = -x;
				}

				if (x < 1.0)
				{
					temp = x * x;
					return 0.5f * temp * x - temp + 2.0 / 3.0;
				}
				else if (x < 2.0)
				{
					x = 2 - x;
					return Math.Pow(x, 3.0) / 6.0;
				}
				else
				{
					return 0;
				}
			}
		}

		private class Lanczos3Filter : ResamplingFilter
		{
			public Lanczos3Filter() : base(3.0)
			{
			}

			/// <summary>
			/// For nonzero whole x, sin(x*pi) is zero up to rounding, so the kernel almost vanishes
			/// at whole-pixel distances.
			/// </summary>
			private double SinC(double x) 
			{
				// if 0 < |x| < 1 then sinc(x) = sin(x*PI)/(x*PI)
				// if x = 0 then sinc(x) = 1
				if (x != 0)
				{
					x *= Math.PI;
					return Math.Sin(x) / x;
				} 

				return 1;
			}

			/// <summary>
			/// The window sinc(x/3) tapers the sinc to zero at the radius; for x between 1 and 2
			/// the product is negative.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = sinc(t)*sinc(t/a), -a < t < a
				if (x < 0.0)
				{
					x = -x;
				}
				
				if (x < 3.0)
				{
					return SinC(x) * SinC(x / 3.0);
				}

				return 0.0;
			}
		}

		private class MitchellFilter : ResamplingFilter
		{
			private const double C = 0.0/3.0;
			private double temp;

			public MitchellFilter() : base(2.0)
			{
			}

			public override double GetValue(double x)
			{
				if (x < 0.0)
				{
					x = -x;
				}

				temp = x * x;

				if (x < 1)
				{
					x = ((12.0 - 9.0 * C) * (x * temp) +
					     (-18.0 + 12.0 * C) * temp +
					     (6.0 - 2.0 * C));
					return x / 6.0;
				}
				else if (x < 2)
				{
					x = ((-C - 6.0 * C) * (x * temp) +
					     (6.0 * C + 30.0 * C) * temp +
					     (-12.0 * C - 48.0 * C) * x +
					     8.0 * C + 24.0 * C);
					return x / 6.0;
				}

				return 0.0;
			}
		}
		
		private class CosineFilter : ResamplingFilter
		{
			public CosineFilter() : base(1.0)
			{
			}

			/// <summary>
			/// Instead of taking the absolute value, the range is checked directly; cos is even, so
			/// the result is still symmetric: x = 0 gives 1, x = 0.5 gives 0.5 and x = 1 gives 0.
			/// </summary>
			public override double GetValue(double x)
			{
				if (x >= -1.0 && x <= 1.0)
				{
					return ((Math.Cos(x * Math.PI) + 1.0) / 2.0);
				}
				
				return 0.0;
			}
		}

		private class CatmullRomFilter : ResamplingFilter
		{
			private const double C = 0.0;
			private double temp;

			public CatmullRomFilter() : base(2)
			{
			}

			/// <summary>
			/// x = 0 gives 1, both pieces give 0 at x = 1, and the outer one gives 0 at x = 2;
			/// between 1 and 2 the weight is negative, for example -0.0625 at x = 1.5.
			/// </summary>
			public override double GetValue(double x)
			{
				if (x < 0.0)
				{
					x = -x;
				}

				temp = x * x;

				if (x <= 1.0)
				{
					return 1.5f * temp * x - 2.5f * temp + 1;
				}
				else if (x <= 2.0)
				{
					return -0.5f * temp * x + 2.5f * temp - 4.0f * x + 2.0;
				}

				return 0.0;
			}
		}

		private class QuadraticFilter : ResamplingFilter
		{
			public QuadraticFilter() : base(1.5)
			{
			}

			/// <summary>
			/// Both pieces give 0.5 at x = 0.5, and the outer one reaches 0 at 1.5, dipping to
			/// -0.0625 at x = 1.25.
			/// </summary>
			public override double GetValue(double x)
			{
				// f(t) = 
				//	  -2(t^2)+1			where   (0<=t<=1/2)
				//    (t^2)-(5/2*t)+3/2	where   |t-1|<=1/2
				//    0					otherwise

				if (x < 0.0)
				{
					x = -x;
				}

				if (x <= 0.5)
				{
					return -2 * x * x + 1;
				}
				
				if (x <= 1.5)
				{
					return x * x + -2.5f * x + 1.5f;
				}

				return 0;
			}
		}

		private class QuadraticBSplineFilter : ResamplingFilter
		{
			public QuadraticBSplineFilter() : base(1.5)
			{
			}

			public override double GetValue(double x)
			{
				//Quadratic B-Spline
				//f(t) = 
				//	 -|t|^2 + 3/4		for 0<=|t|<1/2
				//	 (|t|-3/2)^2/2		for 1/2<=|t|<3/2
				//	 0					elsewhere  

				if (x < 0.0)
				{
					x = -x;
				}

				if (x <= 0.5)
				{
					return -x * x + 0.75;
				}
				else if (x <= 1.5)
				{
					// 0.5x^2 - 1.5x + 1.125 is the expanded form of (x - 1.5)^2 / 2.
					return 0.5 * x * x + - 1.5f * x + 1.125;
				}
				else
				{
					return 0;
				}
			}
		}

		private class CubicConvolutionFilter : ResamplingFilter
		{
			private double temp;

			public CubicConvolutionFilter() : base(3.0)
			{
			}

			/// <summary>
			/// The decimal constants are the fractions 4/3, -7/3, -7/12, 59/12, 1/12 and -2/3 from
			/// the comment above; x = 0 gives 1, and x = 1 gives 0 from both sides.
			/// </summary>
			public override double GetValue(double x)
			{
				//f(t) = 
				//	  (4/3)|t|^3-(7/3)|t|^2+1				 for 0<=|t|<1
				//	 -(7/12)|t|^3+3|t|^2-(59/12)|t|+5/2		 for 1<=|t|<2
				//	 (1/12)|t|^3-(2/3)|t|^2+(7/4)|t|-3/2	 for 2<=|t|<3
				//	 0										 elsewhere    

				if (x < 0.0)
				{
					x = -x;
				}

				temp = x * x;

				if (x <= 1.0)
				{
					return 1.3333333333333333 * temp * x +
						   -2.3333333333333335 * temp + 1;
				}
				else if (x <= 2.0)
				{
					return -0.5833333333333334 * temp * x +
						   3 * temp -
						   4.916666666666667 * x + 2.5;
				}
				else if (x <= 3.0)
				{
					return 0.08333333333333333 * temp * x -
						  0.6666666666666666 * temp +
						  1.75f * x - 1.5f;
				}
				else
				{
					return 0;
				}
			}
		}
		
		private class Lanczos8Filter : ResamplingFilter
		{
			public Lanczos8Filter() : base(8.0)
			{
			}

			private double SinC(double x) 
			{
				//if 0 < |x| < 1 then sinc(x) = sin(x*PI)/(x*PI)
				//if x = 0 then sinc(x) = 1
				if (x != 0)
				{
					x *= Math.PI;
					return Math.Sin(x) / x;
				}
				
				return 1;
			}

			/// <summary>
			/// Same form as the three-lobe kernel with a = 8; the radius of 8 gives contributor
			/// arrays of 17 entries when enlarging.
			/// </summary>
			public override double GetValue(double x)
			{
				//f(t) = 
				//	 sinc(t)*sinc(t/a)	-a < t < a 
				//	 0					otherwise   

				if (x < 0.0)
				{
					x = -x;
				}
				
				if (x < 8.0)
				{
					return SinC(x) * SinC(x / (8.0));
				}

				return 0;
			}
		}

		/// <summary>
		/// One source pixel index together with its kernel weight.
		/// </summary>
		private struct Contributor
		{
			public int	pixel;
			public double	weight;
		}
		
		/// <summary>
		/// Contributors of one output pixel: p is sized for the widest kernel footprint, n counts
		/// the filled entries, and wsum is their weight sum, used to normalise.
		/// </summary>
		private struct ContributorEntry
		{
			public int			n;
			public Contributor[] p;
			public double		wsum;
		}
		
		#endregion
	}
}
