/*
 * Blurs a bitmap with a box filter 2 × radius + 1 pixels wide, applied as a horizontal pass and
 * then a vertical pass, with the pair repeated Iterations times. Each pass keeps a running sum of
 * red, green and blue. It drops the pixel that leaves the window and adds the one that enters, so
 * the work per pixel does not grow with the radius. Pixels are read from the locked source and
 * written to a second 32bpp PArgb bitmap, with the results copied back between passes. Edge
 * indices are reflected into the image by Clip, and the output bitmap replaces the caller's.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Average
{
	/// <summary>
	/// Job to blur image with averaging.
	/// </summary>
	public sealed class AverageJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "AverageJob";
		
		private const int OFFSET_B = 0;
		private const int OFFSET_G = 1;
		private const int OFFSET_R = 2;
		private const int OFFSET_A = 3;
		
		private Language language;
		
		public AverageJob(Language language)
		{
			this.language = language;
		}

		
		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is AverageCommand))
				return;
			
			AverageCommand cmd = (AverageCommand)cmdImage;
			
			// initialize status proseccing event arguments
			spea.Covered = 0;
			// Each iteration runs two passes that each visit every pixel once, which matches the
			// Covered increments below.
			spea.Total = bitmap.Width * bitmap.Height * 2 * cmd.Iterations;
			spea.Message = language.Translate("Blurring image...", CLASS_NAME);
			// Stop checks and progress updates run every stepShow pixels, about 25 times in all.
			// The floor of 1 avoids a modulo by zero on tiny images.
			int stepShow = Math.Max(spea.Total / 25, 1);
			
			Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
			
			// lock bits
			Rectangle boundingBox2 = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData bitmapData = bitmap.LockBits(boundingBox2, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			BitmapData copyData = copy.LockBits(boundingBox2, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			// These are the padding bytes at the end of each row, which the sequential copy loops
			// skip after every row.
			int offset = bitmapData.Stride - bitmapData.Width * 4;
			
			int[] xArray = null;
			int[] yArray = null;
			// Fills the column and row byte offsets that are added to Scan0 below to address pixel
			// (x, y).
			ComputeOffsets(bitmapData, ref xArray, ref yArray);
			
			int x = 0, y = 0, xx = 0, R = 0, G = 0, B = 0, window;
			// This is the divisor of the box sum, so radius 5 gives 11 pixels.
			window = cmd.Radius * 2 + 1;
			byte* src = (byte*)IntPtr.Zero;
			byte* dst = (byte*)IntPtr.Zero;
			bool stopped = false;
			
			for (int it = 0; it < cmd.Iterations && !stopped; it++)
			{
				y = 0;
				while (y < bitmapData.Height && !stopped)
				{
					x = 0;
					while (x < bitmapData.Width)
					{
						if (x == 0)
						{
							// At the start of each row the whole window is summed. With radius 2
							// this reads columns -2 to 2, which Clip maps to 2, 1, 0, 1, 2.
							R = G = B = 0;
							for (xx = x - cmd.Radius; xx <= x + cmd.Radius; xx++)
							{
								src = (byte*)bitmapData.Scan0 + yArray[y] + xArray[Clip(xx, bitmapData.Width)];
								R += *(src + OFFSET_R);
								G += *(src + OFFSET_G);
								B += *(src + OFFSET_B);
							}
						}
						else
						{
							// Slides the window right by one pixel. For radius 2 at x = 5, column
							// 2 leaves the sum and column 7 enters it.
							src = (byte*)bitmapData.Scan0 + yArray[y] + xArray[Clip(x - 1 - cmd.Radius, bitmapData.Width)];
							R -= *(src + OFFSET_R);
							G -= *(src + OFFSET_G);
							B -= *(src + OFFSET_B);
							
							src = (byte*)bitmapData.Scan0 + yArray[y] + xArray[Clip(x + cmd.Radius, bitmapData.Width)];
							R += *(src + OFFSET_R);
							G += *(src + OFFSET_G);
							B += *(src + OFFSET_B);
						}
						
						dst = (byte*)copyData.Scan0 + yArray[y] + xArray[x];
						*(dst + OFFSET_R) = (byte)(R / window);
						*(dst + OFFSET_G) = (byte)(G / window);
						*(dst + OFFSET_B) = (byte)(B / window);
						
						if (spea.Covered % stepShow == 0)
						{
							if (PerformCheckStop())
							{
								stopped = true;
								break;
							}
							PerformShowProgress();
						}
						
						spea.Covered++;
						x++;
					}
					y++;
				}
				
				if (stopped)
					break;
				
				// The vertical pass reads from bitmapData, so the horizontal result is copied back
				// first. Only the colour bytes are copied and alpha is left as it is.
				src = (byte*)bitmapData.Scan0;
				dst = (byte*)copyData.Scan0;
				y = 0;
				while (y < bitmapData.Height)
				{
					x = 0;
					while (x < bitmapData.Width)
					{
						*(src + OFFSET_R) = *(dst + OFFSET_R);
						*(src + OFFSET_G) = *(dst + OFFSET_G);
						*(src + OFFSET_B) = *(dst + OFFSET_B);

						src += 4;
						dst += 4;
						x++;
					}
					src += offset;
					dst += offset;
					y++;
				}
				
				x = 0;
				while (x < bitmapData.Width && !stopped)
				{
					y = 0;
					while (y < bitmapData.Height)
					{
						if (y == 0)
						{
							R = G = B = 0;
							for (xx = y - cmd.Radius; xx <= y + cmd.Radius; xx++)
							{
								src = (byte*)bitmapData.Scan0 + yArray[Clip(xx, bitmapData.Height)] + xArray[x];
								R += *(src + OFFSET_R);
								G += *(src + OFFSET_G);
								B += *(src + OFFSET_B);
							}
						}
						else
						{
							src = (byte*)bitmapData.Scan0 + yArray[Clip(y - 1 - cmd.Radius, bitmapData.Height)] + xArray[x];
							R -= *(src + OFFSET_R);
							G -= *(src + OFFSET_G);
							B -= *(src + OFFSET_B);
							
							src = (byte*)bitmapData.Scan0 + yArray[Clip(y + cmd.Radius, bitmapData.Height)] + xArray[x];
							R += *(src + OFFSET_R);
							G += *(src + OFFSET_G);
							B += *(src + OFFSET_B);
						}
						
						dst = (byte*)copyData.Scan0 + yArray[y] + xArray[x];
						*(dst + OFFSET_A) = 0xFF;
						*(dst + OFFSET_R) = (byte)(R / window);
						*(dst + OFFSET_G) = (byte)(G / window);
						*(dst + OFFSET_B) = (byte)(B / window);
						
						if (spea.Covered % stepShow == 0)
						{
							if (PerformCheckStop())
							{
								stopped = true;
								break;
							}
							PerformShowProgress();
						}

						spea.Covered++;
						y++;
					}
					x++;
				}
				
				if (stopped)
					break;
				
				// On the last iteration the result stays in copy, which becomes the output bitmap.
				if (it < cmd.Iterations - 1)
				{
					src = (byte*)bitmapData.Scan0;
					dst = (byte*)copyData.Scan0;
					y = 0;
					while (y < bitmapData.Height)
					{
						x = 0;
						while (x < bitmapData.Width)
						{
							*(src + OFFSET_R) = *(dst + OFFSET_R);
							*(src + OFFSET_G) = *(dst + OFFSET_G);
							*(src + OFFSET_B) = *(dst + OFFSET_B);

							src += 4;
							dst += 4;
							x++;
						}
						src += offset;
						dst += offset;
						y++;
					}
				}
			}

			bitmap.UnlockBits(bitmapData);
			copy.UnlockBits(copyData);
			
			// The caller's bitmap is replaced by copy and then disposed, so any other reference to
			// it points to a disposed bitmap.
			Bitmap temp = bitmap;
			bitmap = copy;
			temp.Dispose();
		}
		
		private int Clip(int x, int w)
		{
			// Mirrors an index into 0..w-1. Negative values are reflected about 0, and for w = 10,
			// index 10 maps to 9 and 11 maps to 8.
			if (w <= 1)
				return 0;
			if (x < 0)
				x = -x;
			if (x >= w)
			{
				if (x / (w - 1) % 2 != 0)
					return w - 1 - (x % w);
				return x % w;
			}
			return x;
		}
	}
}
