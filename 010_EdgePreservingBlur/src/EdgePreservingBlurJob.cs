using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace EdgePreservingBlur
{
	/// <summary>
	/// Bitmap job that applies the edge preserving blur to a bitmap.
	/// </summary>
	public sealed class EdgePreservingBlurJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "EdgePreservingBlurJob";
		private Language language;
		
		public EdgePreservingBlurJob(Language language)
		{
			this.language = language;
		}

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null)
				return;

			if(!(cmdImage is EdgePreservingBlurCommand))
				return;

			EdgePreservingBlurCommand edgePreservingBlurCommand = ((EdgePreservingBlurCommand)cmdImage);

			// Progress counts one step per pixel inside the bounding box; checks run about 50
			// times per run, for example every 2000 pixels when the box holds 100000.
			spea.Covered = 0;
			spea.Total	= boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Filtering image...", CLASS_NAME);
			int steps		= Math.Max(spea.Total / 50, 1);

			PerformShowProgress();
			
			// create gaussian filter
			double[,] filter = null;
			double g = 0;
			FilteringService.Kernels k = new FilteringService.Kernels();
			// The kernel weights come back in filter, and g is applied to the weighted sums as a
			// scale factor.
			k.GetGaussian2D(edgePreservingBlurCommand.Radius, ref filter, ref g);
			k = null;

			// A fractional radius is rounded up for the window size; radius 4.5 gives radiusInt 5
			// and a 11x11 window.
			int radiusInt	= (int)Math.Ceiling(edgePreservingBlurCommand.Radius);
			int filterSize = (radiusInt * 2) + 1;

			Rectangle	rectangle		= new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// Both bitmaps are locked as 32bpp premultiplied BGRA, so byte offsets 0, 1, 2 and 3
			// are blue, green, red and alpha.
			PixelFormat	format			= PixelFormat.Format32bppPArgb;
			Bitmap		filteredBitmap	= bitmap.Clone(rectangle, format);

			BitmapData	bitDataIn	= bitmap.LockBits(rectangle, ImageLockMode.ReadOnly, format);
			BitmapData	bitDataOut	= filteredBitmap.LockBits(rectangle, ImageLockMode.ReadWrite, format);

			int strideIn	= bitDataIn.Stride;
			int widthIn	= bitDataIn.Width;

			int[] offsetsX = null;
			int[] offsetsY = null;
			ComputeOffsets(bitDataIn, ref offsetsX, ref offsetsY);

			int	x				= 0;
			int y				= 0;
			int imgX			= 0;
			int imgY			= 0;
			int imgX2			= 0;
			int mirrorX			= 0;
			int mirrorY			= 0;
			// Windows starting beyond endX or endY take the slow path; the extra minus one only
			// sends a few more windows down the mirrored path.
			int	endX			= bitDataIn.Width - filterSize - 1;
			int endY			= bitDataIn.Height - filterSize - 1;
			int xx				= 0;
			int yy				= 0;
			double	sumBlue		= 0.0;	// sum of filtered pixels
			double	sumGreen	= 0.0;
			double	sumRed		= 0.0;
			double	sumRedWeight;
			double	sumGreenWeight;
			double	sumBlueWeight;
			byte	valBlue;
			byte	valGreen;
			byte	valRed;
			bool	stopped		= false;

			byte*	pIn;
			byte*	result = (byte*)IntPtr.Zero;
						
			// PROCESS PIXELS (X AND Y CAN BE SEEN AS THE RESULT PIXEL COORDINATES)
			for (y = boundingBox.Y; y < boundingBox.Bottom && !stopped; y++)
			{
				for (x = boundingBox.X; x < boundingBox.Right; x++)
				{
					// GET AREA ON TOPLEFT OF RESULTPIXEL
					imgX = imgX2 = x - radiusInt;
					imgY = y - radiusInt;

					// reset sums
					sumBlue	= sumGreen = sumRed	= 0;

					// First pass: a plain Gaussian average that gives the reference colour used to
					// decide which neighbours belong to the same side of an edge.
					if ((imgX < 0) || (imgY < 0) || (imgX > endX) || (imgY > endY))
					{
						// SLOWLOOP, ACROSS BOUNDARIES
						for (yy = 0; yy < filterSize; yy++)
						{
							for (xx = 0; xx < filterSize; xx++)
							{
								mirrorX = imgX;
								mirrorY = imgY;

								// Edges are mirrored, so -2 reads 2 and Width reads Width - 1; when
								// the radius exceeds the image, the reflected index is clamped.
								if (mirrorX < 0)
									mirrorX = -mirrorX;
								if (mirrorY < 0)
									mirrorY = -mirrorY;
								if (mirrorX >= bitDataIn.Width)
									mirrorX = (2 * bitDataIn.Width) - mirrorX - 1;
								if (mirrorY >= bitDataIn.Height)
									mirrorY = (2 * bitDataIn.Height) - mirrorY - 1;
								mirrorX = Math.Min(Math.Max(mirrorX, 0), bitDataIn.Width - 1);
								mirrorY = Math.Min(Math.Max(mirrorY, 0), bitDataIn.Height - 1);

								pIn = (byte*)(bitDataIn.Scan0) + offsetsY[mirrorY] + offsetsX[mirrorX];
								sumRed		+= *(pIn + 2) * filter[xx, yy];
								sumGreen	+= *(pIn + 1) * filter[xx, yy];
								sumBlue		+= *(pIn) * filter[xx, yy];
								
								imgX++;
							}	// endfor (xx)

							imgX = imgX2;
							imgY++;
						}	// endfor (yy)
					}	// endif
					else
					{	// FASTLOOP, WELL WITHIN BOUNDARIES, CHEAPER TO WRITE BUT HARDER TO READ
						for (yy = 0; yy < filterSize; yy++)
						{
							for (xx = 0; xx < filterSize; xx++)
							{
								pIn = (byte*)(bitDataIn.Scan0) + offsetsY[imgY] + offsetsX[imgX];
								sumRed		+= *(pIn + 2) * filter[xx, yy];
								sumGreen	+= *(pIn + 1) * filter[xx, yy];
								sumBlue		+= *(pIn) * filter[xx, yy];
								imgX++;
							}	// endfor (xx)

							imgX = imgX2;
							imgY++;
						}	// endfor (yy)
					}	// endelse

					// The result is clamped to 0..255 before narrowing, since the cast alone would
					// not saturate.
					valRed		= (byte)Math.Min(Math.Max(sumRed * g, byte.MinValue), byte.MaxValue);
					valGreen	= (byte)Math.Min(Math.Max(sumGreen * g, byte.MinValue), byte.MaxValue);
					valBlue		= (byte)Math.Min(Math.Max(sumBlue * g, byte.MinValue), byte.MaxValue);

					imgX = imgX2 = x - radiusInt;
					imgY = y - radiusInt;

					// reset sums
					sumRed = sumGreen = sumBlue = 0;
					sumRedWeight = sumGreenWeight = sumBlueWeight = 0;

					// Second pass: only neighbours whose channel differs from the reference by
					// less than Treshold add to the sum, so pixels across an edge are left out.
					if ((imgX < 0) || (imgY < 0) || (imgX > endX) || (imgY > endY))
					{
						// SLOWLOOP, ACROSS BOUNDARIES
						for (yy = 0; yy < filterSize; yy++)
						{
							for (xx = 0; xx < filterSize; xx++)
							{
								mirrorX = imgX;
								mirrorY = imgY;
								
								if (mirrorX < 0)
									mirrorX = -mirrorX;
								if (mirrorY < 0)
									mirrorY = -mirrorY;
								if (mirrorX >= bitDataIn.Width)
									mirrorX = (2 * bitDataIn.Width) - mirrorX - 1;
								if (mirrorY >= bitDataIn.Height)
									mirrorY = (2 * bitDataIn.Height) - mirrorY - 1;
								mirrorX = Math.Min(Math.Max(mirrorX, 0), bitDataIn.Width - 1);
								mirrorY = Math.Min(Math.Max(mirrorY, 0), bitDataIn.Height - 1);

								pIn = (byte*)bitDataIn.Scan0 + offsetsY[mirrorY] + offsetsX[mirrorX];

								// The comparison is strict, so a Treshold of 0 never includes any
								// neighbour, and every channel falls back to the plain Gaussian
								// value.
								if (Math.Abs(*(pIn + 2) - valRed) < edgePreservingBlurCommand.Treshold)
								{
									sumRed += *(pIn + 2) * filter[xx, yy];
									sumRedWeight += filter[xx, yy];
								}
								if (Math.Abs(*(pIn + 1) - valGreen) < edgePreservingBlurCommand.Treshold)
								{
									sumGreen		+= *(pIn + 1) * filter[xx, yy];
									sumGreenWeight	+= filter[xx, yy];
								}
								if (Math.Abs(*pIn - valBlue) < edgePreservingBlurCommand.Treshold)
								{
									sumBlue			+= *pIn * filter[xx, yy];
									sumBlueWeight	+= filter[xx, yy];
								}

								imgX++;
							}	// endfor (xx)

							imgX = imgX2;
							imgY++;
						}	// endfor (yy)
					}	// endif
					else
					{	// FASTLOOP, WELL WITHIN BOUNDARIES, CHEAPER TO WRITE BUT HARDER TO READ
						for (yy = 0; yy < filterSize; yy++)
						{
							for (xx = 0; xx < filterSize; xx++)
							{
								pIn = (byte*)bitDataIn.Scan0 + offsetsY[imgY] + offsetsX[imgX];

								if (Math.Abs(*(pIn + 2) - valRed) < edgePreservingBlurCommand.Treshold)
								{
									sumRed			+= *(pIn + 2) * filter[xx, yy];
									sumRedWeight	+= filter[xx, yy];
								}
								if (Math.Abs(*(pIn + 1) - valGreen) < edgePreservingBlurCommand.Treshold)
								{
									sumGreen		+= *(pIn + 1) * filter[xx, yy];
									sumGreenWeight	+= filter[xx, yy];
								}
								if (Math.Abs(*pIn - valBlue) < edgePreservingBlurCommand.Treshold)
								{
									sumBlue			+= *pIn * filter[xx, yy];
									sumBlueWeight	+= filter[xx, yy];
								}

								imgX++;
							}	// endfor (xx)

							imgX = imgX2;
							imgY++;
						}	// endfor (yy)
					}	// endelse

					// Only pixels inside the bounding box are written; the rest of the new bitmap
					// keeps whatever the bitmap constructor left there.
					result = (byte*)bitDataOut.Scan0 + offsetsY[y] + offsetsX[x];
					*((sbyte*)result+3)		= -1;	// high alpha
					*(result+2)		= (byte)(sumRedWeight == 0 ? valRed : (byte)(sumRed / sumRedWeight));
					*(result+1)		= (byte)(sumGreenWeight == 0 ? valGreen : (byte)(sumGreen / sumGreenWeight));
					*(result)		= (byte)(sumBlueWeight == 0 ? valBlue : (byte)(sumBlue / sumBlueWeight));
					
					// Every pixel in the box counts, so Covered % steps lines up with about 50
					// checks per run.
					if (spea.Covered % steps == 0)
					{
						if (PerformCheckStop())
						{
							stopped = true;
							// The break leaves the row and the outer condition stops the rest; the
							// bitmaps are still unlocked and swapped, so a cancelled run returns a
							// partly filtered image.
							break;
						}
						PerformShowProgress();
					}
					spea.Covered++;
				}	// endfor (x)
			}	// endfor (y)

			// Both locks must be released before the source is disposed and the new bitmap handed
			// back.
			bitmap.UnlockBits(bitDataIn);
			filteredBitmap.UnlockBits(bitDataOut);

			// dispose of the previous bitmap data
			Bitmap swap = bitmap;
			// The caller receives the new bitmap through the ref parameter, and the bitmap it
			// passed in is disposed.
			bitmap = filteredBitmap;
			swap.Dispose();
		}
	
		/// <summary>
		/// Passes on the bitmap jobs progress event to abstract class so it's also available to this command
		/// </summary>
		/// <param name="obj">Object from which the event is sent (unused).</param>
		/// <param name="spea">Arguments about the state of progress.</param>
		void JobOnShowProgress(Object obj, ShowProgressEventArgs spea) 
		{
			this.spea.Covered = spea.Covered;
			this.spea.Total = spea.Total;
			PerformShowProgress();
		}

		/// <summary>
		/// Handles the event of the bitmap job calling for a check if it should halt or not.
		/// </summary>
		/// <returns>Returns true if the process should be stopped, false otherwise.</returns>
		bool JobOnCheckStop() 
		{
			return PerformCheckStop();
		}
	}

}
