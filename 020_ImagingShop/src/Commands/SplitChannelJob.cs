using System;
using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;

namespace ImagingShop.Commands 
{
	/// <summary>
	/// Encapsulate the split channel job.
	/// </summary>
	public sealed class SplitChannelJob : BitmapJobMultiOutput 
	{
		// class name
		private const string CLASS_NAME = "SplitChannelJob";

		/// <summary>
		/// Process the split channel command.
		/// 
		/// Parameters:
		///   bmpInput  The input bitmap in ARGB format.
		///   bmpOutput An empty array of Bitmap.
		/// </summary>
		public unsafe override void Run(Bitmap bmpInput, ref Bitmap[] bmpOutput, ImageCommandMultiOutput cmdImage) 
		{
			// Any other command type, or a null input, returns without touching bmpOutput, so the
			// caller keeps whatever array it passed in.
			if (bmpInput == null || cmdImage == null || !(cmdImage is SplitChannelImageCommand))
				return;

			// init
			// covered +1 after one pixel is processed.
			// never reset it!
			spea.Covered = 0;
			spea.Message = MainClass.Language.Translate("Splitting channel...", CLASS_NAME);
			// Total is one unit per pixel, so progress reaches Total only when every pixel of
			// every row has been visited.
			spea.Total = bmpInput.Width * bmpInput.Height;

			// The update event is fired about once every 4% of the way through
			int frequency = Math.Max(spea.Total / 25, 1);
			
			// The first report goes out before any locking, so the dialog shows zero progress
			// while the output bitmaps are being created.
			PerformShowProgress();

			
			// split channel
			SplitChannelImageCommand cmd = (SplitChannelImageCommand)cmdImage;
			Rectangle rect = new Rectangle(0, 0, bmpInput.Width, bmpInput.Height);
			// Locking as premultiplied ARGB gives four bytes per pixel in B, G, R, A order
			// whatever the source format, which is why every index below is 0 for blue, 1 for
			// green and 2 for red.
			BitmapData dataInput = bmpInput.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			// CMYK is the only model with four outputs; every other model fills exactly three
			// bitmaps.
			int channelCount = cmd.Space == ColorSpace.CMYK ? 4 : 3;
			bmpOutput = new Bitmap[channelCount];
			BitmapData[] dataOutput = new BitmapData[channelCount];
			
			// skip is in bytes
			int skip = dataInput.Stride - dataInput.Width * 4;
			int i, x, y;
			for (i = 0; i < channelCount; i++) 
			{
				bmpOutput[i] = new Bitmap(bmpInput.Width, bmpInput.Height, PixelFormat.Format32bppPArgb);
				dataOutput[i] = bmpOutput[i].LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			}

			// converter
			ColorSpaceConverter conv = (cmd.Space != ColorSpace.RGB) ? new ColorSpaceConverter() : null;

			// input pixel pointer
			byte* pIN  = (byte*)(void*)dataInput.Scan0;
			// output pixel pointers
			byte* p1 = (byte*)(void*)dataOutput[0].Scan0;
			byte* p2 = (byte*)(void*)dataOutput[1].Scan0;
			byte* p3 = (byte*)(void*)dataOutput[2].Scan0;
			// p4 stays a null pointer unless CMYK is chosen, and only the CMYK branch writes
			// through it.
			byte* p4 = (byte*)(void*)((channelCount == 4) ? dataOutput[3].Scan0 : IntPtr.Zero);

			// buffer
			double first = 0.0, second = 0.0, third = 0.0, fourth = 0.0;
			double lumi;
			switch (cmd.Space) 
			{
				case ColorSpace.RGB:
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							// Every output is written fully opaque, so transparency in the source
							// does not carry into any channel.
							p1[3] = 255;	//not dataInput, spliting channel dont impact image alpha
							p2[3] = 255;
							p3[3] = 255;
							// In colour mode each output keeps only its own byte and zeroes the
							// other two, giving a tinted image; otherwise the value is copied into
							// all three bytes, giving grey.
							if (cmd.Color) 
							{
								// Red channel
								p1[2] = pIN[2];
								p1[1] = p1[0] = 0;

								// Green channel
								p2[1] = pIN[1];
								p2[2] = p2[0] = 0;

								// Blue channel
								p3[0] = pIN[0];
								p3[2] = p3[1] = 0;						// blank the red and green
							} 
							else 
							{
								p1[2] = p1[1] = p1[0] = pIN[2];	// Red channel
								p2[2] = p2[1] = p2[0] = pIN[1];	// Green channel
								p3[2] = p3[1] = p3[0] = pIN[0];	// Blue channel
							}
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							// Checking only every frequency pixels keeps the cancel test and the
							// progress report out of most iterations. For example, a 100 by 100
							// image has a Total of 10000 and a frequency of 400, so there are 25
							// checks.
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}							
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
				case ColorSpace.CMY:
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToCMY(pIN[2], pIN[1], pIN[0], ref first, ref second, ref third);
							p1[3] = 255;
							p2[3] = 255;
							p3[3] = 255;
							if (cmd.Color) 
							{
								// Cyan channel
								p1[2] = ClampByte(255.0d - first);
								p1[1] = p1[0] = 255;		// blank the Magenta and Yellow

								// Magenta channel
								p2[1] = ClampByte(255.0d - second);
								p2[2] = p2[0] = 255;	// Cyan and Yellow

								// Yellow channel
								p3[0] = ClampByte(255.0d - third);
								p3[2] = p3[1] = 255;	// blank the Cyan and Magenta
							} 
							else 
							{
								// A grayscale rendition of the Cyan channel
								p1[2] = p1[1] = p1[0] = ClampByte(first);
								// A grayscale rendition of the Magenta channel
								p2[2] = p2[1] = p2[0] = ClampByte(second);
								// A grayscale rendition of the Yellow channel
								p3[2] = p3[1] = p3[0] = ClampByte(third);
							}
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
				case ColorSpace.CMYK:
					double black = 0.0;
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToCMYK(pIN[2], pIN[1], pIN[0], ref first, ref second, ref third, ref black);
							p1[3] = 255;
							p2[3] = 255;
							p3[3] = 255;
							p4[3] = 255;
							if (cmd.Color) 
							{
								// Cyan channel
								p1[2] = ClampByte(255.0d - first);
								p1[1] = p1[0] = 255;		// blank the Magenta and Yellow

								// Magenta channel
								p2[1] = ClampByte(255.0d - second);
								p2[2] = p2[0] = 255;	// Cyan and Yellow

								// Yellow channel
								p3[0] = ClampByte(255.0d - third);
								p3[2] = p3[1] = 255;	// blank the Cyan and Magenta

								// Black channel
								p4[2] = p4[1] = p4[0] = ClampByte(255.0d - black);
							} 
							else 
							{
								// A grayscale rendition of the Cyan channel
								p1[2] = p1[1] = p1[0] = ClampByte(first);
								// A grayscale rendition of the Magenta channel
								p2[2] = p2[1] = p2[0] = ClampByte(second);
								// A grayscale rendition of the Yellow channel
								p3[2] = p3[1] = p3[0] = ClampByte(third);
								// A grayscale rendition of the Black channel
								p4[2] = p4[1] = p4[0] = ClampByte(black);
							}
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}							
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
							p4 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
						p4 += skip;
					}
					break;
				case ColorSpace.HSL:
					lumi = 0;
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToHSL(pIN[2], pIN[1], pIN[0], ref first, ref second, ref lumi);
							p1[3] = 255;
							// The HSL components are scaled by 255 to fill the byte range;
							// ClampByte keeps anything outside 0 to 255 within it.
							p1[2] = p1[1] = p1[0] = ClampByte(first * 255.0d);
							p2[3] = 255;
							p2[2] = p2[1] = p2[0] = ClampByte(second * 255.0d);
							p3[3] = 255;
							p3[2] = p3[1] = p3[0] = ClampByte(lumi * 255.0d);
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}							
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
				case ColorSpace.YCbCr:
					double blue = 0.0, red = 0.0;
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToYCbCr(pIN[2], pIN[1], pIN[0], ref first, ref blue, ref red);
							p1[3] = 255;
							p1[2] = p1[1] = p1[0] = ClampByte(first);
							p2[3] = 255;
							// Cb and Cr go through ClampByte without an offset, so any value
							// outside 0 to 255 ends up at 0 or 255.
							p2[2] = p2[1] = p2[0] = ClampByte(blue);
							p3[3] = 255;
							p3[2] = p3[1] = p3[0] = ClampByte(red);
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}							
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
				case ColorSpace.YIQ:
					double inPhase = 0.0, quadrature = 0.0;
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToYIQ(pIN[2], pIN[1], pIN[0], ref first, ref inPhase, ref quadrature);
							p1[3] = 255;
							p1[2] = p1[1] = p1[0] = ClampByte(first);
							p2[3] = 255;
							p2[2] = p2[1] = p2[0] = ClampByte(inPhase);
							p3[3] = 255;
							p3[2] = p3[1] = p3[0] = ClampByte(quadrature);
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}							
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
				case ColorSpace.XYZ:
					double x1 = 0.0, z = 0.0;
					for (y = 0; y < dataInput.Height; y++) 
					{
						for (x = 0; x < dataInput.Width; x++) 
						{
							conv.RGBToXYZ(pIN[2], pIN[1], pIN[0], ref x1, ref second, ref z);
							p1[3] = 255;
							// X and Z are scaled by different factors, 95.047 and 108.883, while Y
							// is scaled by 100. Each value is then clamped to the byte range.
							p1[2] = p1[1] = p1[0] = ClampByte(x1 * 95.047d);
							p2[3] = 255;
							p2[2] = p2[1] = p2[0] = ClampByte(second * 100d);
							p3[3] = 255;
							p3[2] = p3[1] = p3[0] = ClampByte(z * 108.883d);
							// Notify the ProgressDialog that 1 unit of work has been done
							spea.Covered++;
							if (spea.Covered % frequency == 0) 
							{
								// Check for cancellation
								if (PerformCheckStop())
									goto end;

								PerformShowProgress();
							}	
							pIN += 4;
							p1 += 4;
							p2 += 4;
							p3 += 4;
						}
						pIN += skip;
						p1 += skip;
						p2 += skip;
						p3 += skip;
					}
					break;
			}
			
			// This is reached both after normal completion and after a cancel, so the bitmaps are
			// unlocked on either path. An exception thrown in the loops skips it.
			end:
			bmpInput.UnlockBits(dataInput);
			for (i = 0; i < channelCount; i++)
				bmpOutput[i].UnlockBits(dataOutput[i]);
		}

		/// <summary>
		/// Coerce a double to a legal pixel value (0-255).
		/// </summary>
		/// <param name="val">The value to coerce.</param>
		/// <returns>A legal pixel value in the range of 0-255.</returns>
		private byte ClampByte(double val) 
		{
			// round up the values
			val = Math.Round(val);
			
			// Rounding comes first, so 255.4 becomes 255 and is kept, while -0.4 rounds to 0 and
			// passes the lower bound test.
			if (val < 0.0d)
				return 0;
			
			if (val > 255.0d)
				return 255;
			
			return (byte)val;
		}



	}
}
