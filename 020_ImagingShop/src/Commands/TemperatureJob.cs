#region Using directives

using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using CommandInterface;

using ImagingShop.Services;

#endregion

namespace ImagingShop.Commands
{
	#region BitmapJob
	/// <summary>
	/// Displays a thread executing the converting.
	/// </summary>
	public sealed class TemperatureJob : BitmapJobSingle
	{
		#region Fields
		/// <summary>
		/// Used as the translation context for the progress message.
		/// </summary>
		private const string CLASS_NAME = "TemperatureJob";
		#endregion
		#region Run
		/// <summary>
		/// Run the conversion as a thread job.
		/// </summary>
		/// <param name="bitmap">Original image.</param>
		/// <param name="cmdImage">Tone adjustment command information.</param>
		/// <param name="boundingBox">Portion of the bitmap concerned.</param>
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Checkups
			if((bitmap == null) || (cmdImage == null) || (!(cmdImage is TemperatureImageCommand))) return;
			// Cast
			TemperatureImageCommand			tdCmd = (TemperatureImageCommand)cmdImage;
			// Lock the bits
			Rectangle		myRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// The whole bitmap is locked even though only the bounding box is read, because the
			// offset tables index from the bitmap origin.
			System.Drawing.Imaging.BitmapData	myBitmapData = bitmap.LockBits(myRectangle, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			// Progress information.
			spea.Covered = 0;
			// Each pixel is analysed twice.
			spea.Total = 2 * boundingBox.Width * boundingBox.Height;
			// Total counts two passes, the average pass and the correction pass, so progress
			// reaches Total only after both.
			spea.Message = MainClass.Language.Translate("Adjusting color temperature...", CLASS_NAME);
			// Progress bar
			int			step = Math.Max(spea.Total / 25, 1);
			// Memory computation
			int[]		pixelMemory = null;
			int[]		lineMemory = null;
			// The offset tables map a row or column to its byte offset, so the bounding box must
			// lie inside the bitmap.
			ComputeOffsets(myBitmapData, ref pixelMemory, ref lineMemory);
			// Color conversion class
			ColorSpaceConverter			converter = new ColorSpaceConverter();
			// The finally block unlocks the bits on every exit, including an early return after a
			// stop request.
			try
			{
				// Pixel access
				unsafe
				{
					// Source values
					double	R = 0, G = 0, B = 0;
					// Line pointer
					int		xLine=0;
					// Column pointer
					int		xColumn=0;
					// Pixel pointer
					byte	*pPixel=(byte *)IntPtr.Zero;
					// To find temperature bias
					double	L = 0, A = 0, B2 = 0;
					// These sums cover every pixel in the box, so the averages below divide by the
					// box area; an empty box divides by zero.
					double	averageA = 0, averageB = 0;
					// Find average value.
					for (xLine=boundingBox.Y; xLine < boundingBox.Bottom; xLine++) 
					{
						for (xColumn=boundingBox.X; xColumn < boundingBox.Right;xColumn++) 
						{
						    // Format32bppPArgb stores bytes as blue, green, red, alpha, hence the
						    // reversed order passed to RGBToLab.
						    pPixel = (byte *)myBitmapData.Scan0+lineMemory[xLine]+pixelMemory[xColumn];
							// Convert
							converter.RGBToLab(*(pPixel+2), *(pPixel+1), *pPixel, ref L, ref A, ref B2);
							// Increment
							averageA += A;
							averageB += B2;
							// Count
							spea.Covered++;
							// The bar.
							if ((spea.Covered % step) == 0)
							{
								// Returning here leaves the pixels untouched, since the first pass
								// only reads.
								if (PerformCheckStop()) return;
								PerformShowProgress();
							}
						}
					}
					// Compute integral bias of both B and A base on the whole picture
					averageA = (averageA / (boundingBox.Width * boundingBox.Height)) * (tdCmd.Amount / 100d);
					// Amount is a percentage: with an average b of 20 and Amount 50 the bias is
					// 10.
					averageB = (averageB / (boundingBox.Width * boundingBox.Height)) * (tdCmd.Amount / 100d);
					// Remove the bias we just computed on a pixel brightness base
					for (xLine=boundingBox.Y; xLine < boundingBox.Bottom; xLine++) 
					{
						for (xColumn=boundingBox.X; xColumn < boundingBox.Right;xColumn++) 
						{
						    pPixel = (byte *)myBitmapData.Scan0+lineMemory[xLine]+pixelMemory[xColumn];
							// Convert. We do not need to repeat just to compare the brightness.
							converter.RGBToLab(*(pPixel+2), *(pPixel+1), *pPixel, ref L, ref A, ref B2);
							// Reduce temperature adjustment for dark pixels.
							A -= averageA * (L / 100d) * 1.1;
							// The correction scales with lightness: at L 50 a bias of 10 removes
							// 10 * 0.5 * 1.1 = 5.5 from b.
							B2 -= averageB * (L / 100d) * 1.1;
							// Convert back to RGB.
							converter.LabToRGB(L, A, B2, ref R, ref G, ref B);
							// Remove transparency.
							*(pPixel+3) = 255;
							// Store
							*(pPixel+2) = (byte)Math.Min(Math.Max(R, 0d), 255d);
							*(pPixel+1) = (byte)Math.Min(Math.Max(G, 0d), 255d);
							*(pPixel+0) = (byte)Math.Min(Math.Max(B, 0d), 255d);
							// Count
							spea.Covered++;
							// The bar.
							if ((spea.Covered % step) == 0)
							{
								// Stopping in the second pass leaves the image partly corrected
								// above the current pixel.
								if (PerformCheckStop()) return;
								PerformShowProgress();
							}
						}
					}
				}
			}
			finally
			{
				// Release bitmap back
				bitmap.UnlockBits(myBitmapData);
			}
		}
		#endregion
	}
	#endregion
}
