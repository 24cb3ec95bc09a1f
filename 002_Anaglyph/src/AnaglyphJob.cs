/*
 * Combines two images into one anaglyph: the first input feeds the red channel and the second
 * feeds green and/or blue, with the mode from AnaglyphCommand choosing gray, colour or mixed
 * conversions. The second image is rescaled to the first one's size when needed. All three bitmaps
 * are then locked as 32-bit premultiplied ARGB and walked row by row with raw pointers, while
 * progress and stop requests go through the inherited spea state every few rows.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Anaglyph
{
	/// <summary>
	/// Summary description for AnaglyphJob.
	/// </summary>
	public sealed class AnaglyphJob : BitmapJobMultiInput
	{
		private const string CLASS_NAME = "AnaglyphJob";

		private Language language;

		public AnaglyphJob(Language language)
		{
			this.language = language;
		}

		public override unsafe void Run(Bitmap[] bmpInput, ref Bitmap bmpOutput, ImageCommandMultiInput cmdImage) 
		{
			// On missing inputs or a command of another type the job returns without creating
			// bmpOutput.
			if (bmpInput == null || cmdImage == null || !(cmdImage is AnaglyphCommand)) return;
			AnaglyphCommand cmd = (AnaglyphCommand) cmdImage;
			Rectangle rectWhole = new Rectangle(0, 0, bmpInput[0].Width, bmpInput[0].Height);

			// report progress
			spea.Covered = 0;
			spea.Total = rectWhole.Height;
			// Progress fires about 25 times per image: 1000 rows report every 40 rows, while a
			// height under 25 gives 0, raised to 1 so the modulo below never divides by zero.
			int showProgress = Math.Max(spea.Total / 25, 1);
			
			#region resize bitmap2 to bitmap1, using a graphics object
			// The pixel loops read both sources over the first image's rectangle, so the second
			// must match its size before it is locked.
			if (bmpInput[1].Width != rectWhole.Width || bmpInput[1].Height != rectWhole.Height)
			{
				spea.Message = language.Translate("Resizing second image...", CLASS_NAME);
				PerformShowProgress();

				Bitmap bmpTemp = new Bitmap(rectWhole.Width, rectWhole.Height, PixelFormat.Format32bppPArgb);
				Graphics graphics = Graphics.FromImage(bmpTemp);

				// set interpolation 
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			
				graphics.DrawImage(bmpInput[1], rectWhole, 0, 0, bmpInput[1].Width, bmpInput[1].Height, GraphicsUnit.Pixel); // copy image
				graphics.Dispose();
				
				// The resized copy replaces the second entry of the caller's array and the
				// original bitmap is disposed.
				Bitmap bmp = bmpInput[1];
				bmpInput[1] = bmpTemp;
				bmp.Dispose();
			}
			#endregion resize

			spea.Message = language.Translate("Creating anaglyph image...", CLASS_NAME);
			PerformShowProgress();

			bmpOutput = new Bitmap(rectWhole.Width, rectWhole.Height, PixelFormat.Format32bppPArgb);

			BitmapData dataSrc1 = bmpInput[0].LockBits(rectWhole, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData dataSrc2 = bmpInput[1].LockBits(rectWhole, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData data = bmpOutput.LockBits(rectWhole, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			// Bytes of row padding past the last pixel, added after each row so the pointers land
			// at the start of the next row.
			int offset = data.Stride - data.Width * 4;
			
			byte red = 0, green = 0;
			byte* s1 = (byte*) dataSrc1.Scan0;
			byte* s2 = (byte*) dataSrc2.Scan0;
			// Pixels are 4 bytes in memory order blue, green, red, alpha, which the indexes 0 to 3
			// below follow.
			byte* d = (byte*) data.Scan0;	

			switch (cmd.Type)
			{
				case 1: // Gray
					for (int y = 0; y < data.Height; y++)
					{
						for (int x = 0; x < data.Width; x++)
						{
							// left: red
							red = (byte) (0.299 * s1[2] + 0.587 * s1[1] + 0.114 * s1[0]); 
							
							// right: green + blue
							green = (byte) (0.299 * s2[2] + 0.587 * s2[1] + 0.114 * s2[0]);
							
							// final image
							d[3] = 255;		// alpha
							d[2] = red;		// red
							d[1] = green;	// green
							d[0] = green;	// blue
							
							// increase pointers
							s1 += 4; s2 += 4; d += 4;
						} // for x
			
						// report progress
						spea.Covered++;
						if (spea.Covered % showProgress == 0)
						{
							// Breaking here ends the row loop early, so rows not yet reached stay
							// unwritten, and the bitmaps are still unlocked after the switch.
							if (PerformCheckStop()) break; // stop
							PerformShowProgress();
						}

						s1 += offset; s2 += offset; d += offset;
					} // for y
					break;

                case 2: // Color
					for (int y = 0; y < data.Height; y++)
					{
						for (int x = 0; x < data.Width; x++)
						{
							// final image
							d[3] = 255;		// alpha
							// Keeps the left image's red and the right image's green and blue
							// unchanged.
							d[2] = s1[2];	// red
							d[1] = s2[1];	// green
							d[0] = s2[0];	// blue
							
							// increase pointers
							s1 += 4; s2 += 4; d += 4;
						} // for x
			
						// report progress
						spea.Covered++;
						if (spea.Covered % showProgress == 0)
						{
							if (PerformCheckStop()) break; // stop
							PerformShowProgress();
						}

						s1 += offset; s2 += offset; d += offset;
					} // for y
					break;
		
				case 3: // Ibrido
					for (int y = 0; y < data.Height; y++)
					{
						for (int x = 0; x < data.Width; x++)
						{
							// left: red
							red = (byte) (0.299 * s1[2] + 0.587 * s1[1] + 0.114 * s1[0]); 
							
							// final image
							d[3] = 255;		// alpha
							// The left image is turned to gray for red, while the right image's
							// green and blue are copied as they are.
							d[2] = red;		// red
							d[1] = s2[1];	// green
							d[0] = s2[0];	// blue
							
							// increase pointers
							s1 += 4; s2 += 4; d += 4;
						} // for x
			
						// report progress
						spea.Covered++;
						if (spea.Covered % showProgress == 0)
						{
							if (PerformCheckStop()) break; // stop
							PerformShowProgress();
						}

						s1 += offset; s2 += offset; d += offset;
					} // for y
			         break;
		
				case 4: // Ibrido-Armonico
					for (int y = 0; y < data.Height; y++)
					{
						for (int x = 0; x < data.Width; x++)
						{
							// left: red
							red = (byte) (0.7 * s1[1] + 0.3 * s1[0]); 
							
							// final image
							d[3] = 255;		// alpha
							d[2] = red;		// red
							d[1] = s2[1];	// green
							d[0] = s2[0];	// blue
							
							// increase pointers
							s1 += 4; s2 += 4; d += 4;
						} // for x
			
						// report progress
						spea.Covered++;
						if (spea.Covered % showProgress == 0)
						{
							if (PerformCheckStop()) break; // stop
							PerformShowProgress();
						}

						s1 += offset; s2 += offset; d += offset;
					} 
					break;

                // Any mode other than 1 to 4 lands here: gray left in red, gray right in blue, and
                // green cleared.
                default:
	            	for (int y = 0; y < data.Height; y++)
					{
						for (int x = 0; x < data.Width; x++)
						{
							// left: red
							red = (byte) (0.299 * s1[2] + 0.587 * s1[1] + 0.114 * s1[0]); 
							
							// right: blue
							green = (byte) (0.299 * s2[2] + 0.587 * s2[1] + 0.114 * s2[0]);
							
							// final image
							d[3] = 255;		// alpha
							d[2] = red;		// red
							d[1] = 0;		// green
							d[0] = green;	// blue
							
							// increase pointers
							s1 += 4; s2 += 4; d += 4;
						} // for x
			
						// report progress
						spea.Covered++;
						if (spea.Covered % showProgress == 0)
						{
							if (PerformCheckStop()) break; // stop
							PerformShowProgress();
						}

						s1 += offset; s2 += offset; d += offset;
					} // for y
			        break;
			} // switch

			bmpInput[0].UnlockBits(dataSrc1);
			bmpInput[1].UnlockBits(dataSrc2);	
			bmpOutput.UnlockBits(data);
		} // Run
	} // AnaglyphJob
}
