#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;


#endregion

namespace ImagingShop.Commands
{
	#region BitmapJob
	/// <summary>
	/// Displays a thread executing the converting.
	/// </summary>
	public sealed class AdjustRGBJob : BitmapJobSingle
	{
		#region Fields
		/// <summary>
		/// Used as the translation context for the progress message.
		/// </summary>
		private const string CLASS_NAME = "AdjustRGBJob";
		#endregion
		#region Run
		/// <summary>
		/// Run the conversion as a thread job.
		/// </summary>
		/// <param name="bitmap">Original image.</param>
		/// <param name="cmdImage">RGB adjustment information.</param>
		/// <param name="boundingBox">Portion of the bitmap concerned.</param>
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Checkups
			if((cmdImage == null) || (!(cmdImage is AdjustRGBImageCommand))) return;
			// Cast
			AdjustRGBImageCommand		adjustCmd = (AdjustRGBImageCommand)cmdImage;
			// Text
			string						strProgress = MainClass.Language.Translate("Adjusting image...", CLASS_NAME);
			// Progress information.
			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = strProgress;
			// Progress bar
			int							step = Math.Max(spea.Total / 10, 1);
			// Tells the number of processed pixels if available
			PerformShowProgress();
			// Lock the bits
			Rectangle		myRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// Format32bppPArgb stores each pixel as blue, green, red, alpha bytes.
			System.Drawing.Imaging.BitmapData	myBitmapData = bitmap.LockBits(myRectangle, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			// Memory computation
			int[]		pixelMemory = null;
			int[]		lineMemory = null;
			ComputeOffsets(myBitmapData, ref pixelMemory, ref lineMemory);
			// Color computation
			byte[]		gammaR = new byte[256];
			byte[]		gammaG = new byte[256];
			byte[]		gammaB = new byte[256];
			for(int i=0; i<256; i++)
			{
				// Lookup tables clamp the offset into 0 to 255: with R at 40, input 230 maps to
				// 255.
				gammaR[i] = (byte)Math.Min(Math.Max(i+adjustCmd.R,0),255);
				gammaG[i] = (byte)Math.Min(Math.Max(i+adjustCmd.G,0),255);
				gammaB[i] = (byte)Math.Min(Math.Max(i+adjustCmd.B,0),255);
			}
			// Pixel access
			unsafe
			{
				// Line pointer
				int				xLine=0;
				// Column pointer
				int				xColumn=0;
				// Pixel pointer
				byte			*pPixel=(byte *)0;
				// Now parse the bitmap
				for (xLine=boundingBox.Y; xLine < boundingBox.Bottom; xLine++) 
				{
					// Breaking out of the inner loop leads to the outer check, which stops again
					// since the stop request persists.
					for (xColumn=boundingBox.X; xColumn < boundingBox.Right;xColumn++) 
					{
					    // Offsets come from the bitmap origin, so the bounding box must lie inside
					    // the bitmap.
					    pPixel = (byte *)myBitmapData.Scan0+lineMemory[xLine]+pixelMemory[xColumn];
						// Remove transparency.
						*(pPixel+3) = 255;
						// The pixel we deal with
						*(pPixel+2) = gammaR[*(pPixel+2)];
						*(pPixel+1) = gammaG[*(pPixel+1)];
						*(pPixel+0) = gammaB[*pPixel];
						// The bar.
						if((spea.Covered % step) == 0)
						{
							// Can we continue
							if(PerformCheckStop()) break;
							// Tells of the progress
							PerformShowProgress();
						}
						// Count
						spea.Covered++;
					}
					// Can we continue
					if(PerformCheckStop()) break;
				}
			}
			// Release
			bitmap.UnlockBits(myBitmapData);
		}
		#endregion
	}
	#endregion
}
