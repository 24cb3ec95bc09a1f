/*
 * Reduces red eye inside a bounding box of a bitmap: each pixel whose red clearly outweighs green
 * and blue is desaturated, darkened and written back as gray. Run locks the whole bitmap as 32-bit
 * premultiplied ARGB and visits only the box through per-row and per-column byte offsets. Progress
 * counters in spea are reset first, then reported about every tenth of the work, and
 * PerformCheckStop can end the loop early.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;
using ViewerControls;

namespace ImagingShop.Commands
{
	public sealed class RedEyeJob : BitmapJobSingle
	{
		private const string	CLASS_NAME = "RedEyeJob";

		
		/// <summary>
		/// Returns without touching the bitmap unless both arguments are set and the command is a
		/// RedEyeImageCommand.
		/// </summary>
		public unsafe override void	Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is RedEyeImageCommand))
				return;

			RedEyeImageCommand	cmd = (RedEyeImageCommand) cmdImage;

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = MainClass.Language.Translate("Reducing red eye...", CLASS_NAME);
			// Progress is reported every tenth of the box, so a 95-pixel box reports every 9
			// pixels; the floor of 1 keeps the modulo below from dividing by zero on boxes under
			// 10 pixels.
			int			interval = Math.Max(spea.Total / 10, 1);
			
			PerformShowProgress();

			// In this format each pixel is four bytes in blue, green, red, alpha order, which is
			// why pb[0] is blue and pb[2] is red.
			BitmapData	data = bitmap.LockBits( new Rectangle( 0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int[]		XOffsets = null;
			int[]		YOffsets = null;
			int			X, Y;
			ComputeOffsets(data, ref XOffsets, ref YOffsets);

			ColorSpaceConverter	pixelConv = new ColorSpaceConverter();
			double	r1, g1, b1;		// pixel components
			double	r2, g2, b2;		// component square
			double	tmp;
			double	saturation;
			double	Y1 = 0, Cb1 = 0, Cr1 = 0;
			double	Cb2, Cr2;
			double	lum = 0;
			byte	gray;
			bool	stop = false;
			
			byte*	pb = (byte*) IntPtr.Zero;

			for (Y = boundingBox.Top; Y < boundingBox.Bottom && !stop; Y++)
			{
				for (X = boundingBox.Left; X < boundingBox.Right; X++)
				{
					pb = (byte*) ((byte*) data.Scan0 + YOffsets[Y] + XOffsets[X]);
					// Alpha is set before the red test, so every pixel in the box ends up opaque,
					// changed or not.
					pb[3] = 255;	// pixel.A = 255
					b1 = pb[0];		// pixel blue
					g1 = pb[1];		// pixel green
					r1 = pb[2];		// pixel red
					r2 = r1 * r1;
					g2 = g1 * g1;
					b2 = b1 * b1;

					// if red domination... proceed...
					tmp = g2 + b2;
					// Dominance is red squared over green squared plus blue squared: r=200, g=b=50
					// gives 40000 / 5000 = 8. With no green or blue the ratio falls back to r
					// squared.
					if (tmp == 0)
						tmp = r2;
					else
						tmp = r2 / tmp;
					if (tmp < cmd.Treshold)
						continue;

					// compute inverse saturation
					saturation = 1 - Color.FromArgb((int) r1, (int) g1, (int) b1).GetSaturation();

					// RGB to YCbCr conversion
					pixelConv.RGBToYCbCr(r1, g1, b1,
										 ref Y1, ref Cb1, ref Cr1);

					// pixel manipulation
					Y1 *= cmd.Darken;
					// Chroma is mirrored around 127 and scaled by inverse saturation, so strongly
					// saturated red moves toward neutral: Cb 100 with saturation 0.8 gives 127 +
					// 27 * 0.2 = 132.4.
					Cb2 = 127 + (127 - Cb1) * saturation;
					Cr2 = 127 + (127 - Cr1) * saturation;
			
					// YCbCr to RGB conversion
					pixelConv.YCbCrToRGB(Y1, Cb2, Cr2,
										 ref r1, ref g1, ref b1);

					// pixel to gray scale
					pixelConv.RGBToGray(r1, g1, b1, ref lum);
					gray = pixelConv.ClampByte(lum);
				  
					// write pixel
					pb[2] = gray;
					pb[1] = gray;
					pb[0] = gray;

					// update progress
					spea.Covered++;
					// Covered counts only pixels that passed the threshold; the inner break plus
					// the stop flag end both loops.
					if ((spea.Covered % interval) == 0)
					{
						if (PerformCheckStop())
						{
							stop = true;
							break;
						}
				
						PerformShowProgress();
					}
				}
			}

			bitmap.UnlockBits(data);
		}
	}
}
