/*
 * Converts the pixels inside a bounding box of a bitmap to grey in place, using the method chosen
 * on a GreyscaleImageCommand. The bitmap is locked as 32bpp premultiplied ARGB. ComputeOffsets
 * supplies byte offsets per row and per column to locate each pixel. Each branch computes one grey
 * value and writes it to the red and green bytes and to the byte at the pixel start, which the
 * code reads as blue. Progress is counted per pixel and reported about every tenth of the total. A
 * stop request is checked at those same points and again at the end of each row. The lock is
 * released once, after all branches.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Languages;
using CommandInterface;

namespace ImagingShop.Commands
{
	//Convert to grayscale
	
	public sealed class GreyscaleJob : BitmapJobSingle
	{
		const string CLASS_NAME = "GreyscaleJob";
		
		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command type makes the job return without touching the bitmap.
			if (cmdImage == null || !(cmdImage is GreyscaleImageCommand))
				return;
			
			GreyscaleImageCommand cmd = (GreyscaleImageCommand)cmdImage;

			string msg = MainClass.Language.Translate("Converting image to greyscale...", CLASS_NAME);
			
			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = msg;

			// With a 100×50 box, Total is 5000 and spe_mod is 500, so progress fires at pixels 0,
			// 500, 1000 and so on. Max keeps spe_mod at 1 or more for boxes under ten pixels, so
			// the modulo never divides by zero.
			int spe_mod = Math.Max(spea.Total / 10, 1);
			
			PerformShowProgress();

			// The whole bitmap is locked, not just the box, because the offset tables are indexed
			// by absolute x and y.
			BitmapData sourceData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			
			int[] columnOffset = null, rowOffset = null;
			
			ComputeOffsets(sourceData, ref columnOffset, ref rowOffset);

			//////////////////////////////////////////////////////////////////////
			//Source: 32bppPArgb
			if (cmd.Method == GreyscaleImageCommandMethod.WeightedAverageUser)
			{
				// User weights are percentages, so an R of 30 becomes 0.3.
				double r = cmd.R / 100.0;
				double g = cmd.G / 100.0;
				double b = cmd.B / 100.0;

				// Normalising scales the weights to sum to 1. For example, 30, 60, 10 stay 0.3,
				// 0.6, 0.1, while 50, 50, 50 become a third each.
				if (cmd.Normalize)
				{
					double t = r + g + b;

					r /= t;
					g /= t;
					b /= t;
				}
				
				// Each table stores weight × value, so a pixel needs only three lookups and two
				// additions.
				double[] rLut = new double[256];
				double[] gLut = new double[256];
				double[] bLut = new double[256];

				for (int i = 0; i < 256; i++)
				{
					rLut[i] = r * i;
					gLut[i] = g * i;
					bLut[i] = b * i;
				}

				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];
						
						// Without normalisation the sum can pass 255; weights of 100, 100, 100 on
						// white give 765. ClampByte brings it back into range.
						byte pix = ClampByte(rLut[pGet[RP32bppPArgb.R]] + gLut[pGet[RP32bppPArgb.G]] + bLut[*pGet]);

						pGet[RP32bppPArgb.R] = pix;
						pGet[RP32bppPArgb.G] = pix;
						*pGet = pix;

						// This break leaves only the current row. The check after the row is what
						// ends the outer loop.
						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else if (cmd.Method == GreyscaleImageCommandMethod.ColorDistance)
			{
				// Table indexed by the summed absolute channel difference, from 0 to 765. An index
				// of 0 maps to 255, so an exact match becomes white, and 765 maps to 0. For
				// example, 383 gives 255 - 97665/765 = 255 - 127 = 128.
				byte[] lut = new byte[255 * 3 + 1];
				
				for (int i = 0; i < 255 * 3 + 1; i++)
					lut[i] = (byte)(255 - (i * 255) / (255 * 3));

				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];
						
						// Here cmd.R, G and B form a reference colour that each pixel is compared
						// against.
						byte delta = lut[Math.Abs(cmd.R - pGet[RP32bppPArgb.R]) + Math.Abs(cmd.G - pGet[RP32bppPArgb.G]) + Math.Abs(cmd.B - *pGet)];
						
						pGet[RP32bppPArgb.R] = delta;
						pGet[RP32bppPArgb.G] = delta;
						*pGet = delta;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else if (cmd.Method == GreyscaleImageCommandMethod.WeightedAverage)
			{
				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];

						// Integer weights per thousand sum to 1000, so white stays 255:
						// (299+587+114)×255/1000 = 255.
						byte val = (byte)((299 * pGet[RP32bppPArgb.R] + 587 * pGet[RP32bppPArgb.G] + 114 * *pGet) / 1000);
						
						pGet[RP32bppPArgb.R] = val;
						pGet[RP32bppPArgb.G] = val;
						*pGet = val;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else if (cmd.Method == GreyscaleImageCommandMethod.Average)
			{
				// Table of halved pair sums, (i+j)>>1, for every pair of byte values.
				byte[,] lut = new byte[256, 256];
				
				for (int i = 0; i < 256; i++)
					for (int j = 0; j < 256; j++)
						lut[i, j] = (byte)((i + j) >> 1);

				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];
						
						// The nested lookup averages R with G, then averages that result with
						// blue. Blue therefore counts half and R and G a quarter each. For
						// example, R=100, G=200, B=40 gives (150+40)>>1 = 95.
						byte pix = lut[lut[pGet[RP32bppPArgb.R], pGet[RP32bppPArgb.G]], *pGet];
						
						pGet[RP32bppPArgb.R] = pix;
						pGet[RP32bppPArgb.G] = pix;
						*pGet = pix;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else if (cmd.Method == GreyscaleImageCommandMethod.Max)
			{
				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];

						byte max = Math.Max(Math.Max(pGet[RP32bppPArgb.R], pGet[RP32bppPArgb.G]), *pGet);

						pGet[RP32bppPArgb.R] = max;
						pGet[RP32bppPArgb.G] = max;
						*pGet = max;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else if (cmd.Method == GreyscaleImageCommandMethod.Min)
			{
				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];

						byte min = Math.Min(Math.Min(pGet[RP32bppPArgb.R], pGet[RP32bppPArgb.G]), *pGet);

						pGet[RP32bppPArgb.R] = min;
						pGet[RP32bppPArgb.G] = min;
						*pGet = min;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			else
			{
				// The remaining methods copy one channel. Red and Greeen pick their own channel,
				// and any other value falls back to blue.
				int color = 0;
				
				
				if (cmd.Method == GreyscaleImageCommandMethod.Red)
					color = RP32bppPArgb.R;
				else if (cmd.Method == GreyscaleImageCommandMethod.Greeen)
					color = RP32bppPArgb.G;
				else
					color = RP32bppPArgb.B;
				
				for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (int x = boundingBox.X; x < boundingBox.Right; x++)
					{
						byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];
						
						// color is a byte offset from the start of the pixel.
						byte pix = *(pGet + color);

						pGet[RP32bppPArgb.R] = pix;
						pGet[RP32bppPArgb.G] = pix;
						*pGet = pix;

						if ((spea.Covered % spe_mod) == 0)
						{
							if (PerformCheckStop())
								break;

							PerformShowProgress();
						}

						spea.Covered++;
					}

					if (PerformCheckStop())
						break;
				}
			}
			//////////////////////////////////////////////////////////////////////

			bitmap.UnlockBits(sourceData);
		}
		
		/// <summary>
		/// Values below 0 give 0 and values above 255 give 255. Anything in between is truncated by
		/// the cast, so 254.9 gives 254.
		/// </summary>
		private byte ClampByte(double val)
		{
			if (val < 0)
				return 0;

			if (val > 255)
				return 255;

			return (byte)val;
		}
	}
}
