/*
 * Applies grain to a bitmap in two passes. The first fills a small noise mask centred on 127 and,
 * when Size exceeds 1, stretches it to full size. The second adds the mask minus 127 to each
 * colour channel inside the bounding box, using a lookup table. Progress and cancellation are
 * shared across both passes, and a stop request jumps to the cleanup that unlocks and disposes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Languages;
using CommandInterface;

namespace Grain
{
	public sealed class GrainJob : BitmapJobSingle
	{
		const string CLASS_NAME = "GrainJob";
		Language language;

		public GrainJob(Language language)
		{
			this.language = language;
		}

		unsafe public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is GrainCommand))
				return;
			GrainCommand gc = (GrainCommand)cmdImage;

			Rectangle rectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			Bitmap bitmapD = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
			BitmapData bitmapDataD = bitmapD.LockBits(rectangle, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			BitmapData bitmapData = bitmap.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

			int[] offsetX = null, offsetY = null;
			ComputeOffsets(bitmapData, ref offsetX, ref offsetY);

			// The mask is the image divided by Size, at least 1 in each direction. A 1000×600
			// image with Size 5 gives a 200×120 mask.
			int x = 0, y = 0, width = Math.Max(bitmap.Width / gc.Size, 1), height = Math.Max(bitmap.Height / gc.Size, 1);

			Random r = new Random();

			spea.Covered = 0;
			// Progress counts mask pixels plus bounding-box pixels. With interval set to a tenth
			// of that total, stop checks and progress updates happen about ten times.
			spea.Total = width * height + boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Creating grain mask...", CLASS_NAME);
			int interval = Math.Max(spea.Total / 10, 1);
			PerformShowProgress();

			unsafe
			{
				byte* ptrD = (byte*)IntPtr.Zero;
				for (y = 0; y < height; y++)
					for (x = 0; x < width; x++)
					{
						ptrD = (byte*)bitmapDataD.Scan0 + offsetY[y] + offsetX[x];
						ptrD[3] = 255;
						if (gc.Lightness)
						{
							// Next excludes its upper bound, so values lie in
							// 127−Amount..126+Amount, for example 107..146 for Amount 20. One
							// value for all channels gives grey noise, while the else branch draws
							// each channel separately for coloured noise.
							byte rndL = (byte)r.Next(127 - gc.Amount, 127 + gc.Amount);
							ptrD[2] = rndL;
							ptrD[1] = rndL;
							ptrD[0] = rndL;
						}
						else
						{
							ptrD[2] = (byte)r.Next(127 - gc.Amount, 127 + gc.Amount);
							ptrD[1] = (byte)r.Next(127 - gc.Amount, 127 + gc.Amount);
							ptrD[0] = (byte)r.Next(127 - gc.Amount, 127 + gc.Amount);
						}
						if (spea.Covered % interval == 0)
						{
							if (PerformCheckStop())
								goto End;
							PerformShowProgress();
						}
						spea.Covered++;
					}
			}

			if (gc.Size > 1)
			{
				bitmapD.UnlockBits(bitmapDataD);
				Bitmap bitmapT = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
				ImageAttributes ia = new ImageAttributes();
				ia.SetWrapMode(WrapMode.TileFlipXY);
				Graphics g = Graphics.FromImage(bitmapT);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.Clear(Color.Gray);
				// Only the width×height corner that holds the mask is drawn, scaled over the whole
				// image, so each noise sample spreads over about Size pixels. TileFlipXY mirrors
				// the source at its edges during bicubic sampling.
				g.DrawImage(bitmapD, rectangle, 0, 0, width, height, GraphicsUnit.Pixel, ia);
				g.Dispose();
				ia.Dispose();
				bitmapD.Dispose();
				bitmapD = bitmapT;
				bitmapDataD = bitmapD.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			}

			spea.Message = language.Translate("Adding grain...", CLASS_NAME);
			int offset = 0;
			byte[,] mult = new byte[256, 256];
			int v1, v2;
			for (v1 = 0; v1 < 256; v1++)
			{
				for (v2 = 0; v2 < 256; v2++)
				{
					// Each entry is clamp(pixel + noise − 127, 0, 255), so noise 127 leaves a
					// channel unchanged. Pixel 200 with noise 140 gives 213, and pixel 250 with
					// noise 146 clamps to 255.
					mult[v2, v1] = (byte)Math.Min(Math.Max(v2 + v1 - 127, 0), 255);
				}
			}

			unsafe
			{
				byte* ptrD = (byte*)IntPtr.Zero;
				byte* ptr = (byte*)IntPtr.Zero;
				for (y = boundingBox.Y; y < boundingBox.Bottom; y++)
					for (x = boundingBox.X; x < boundingBox.Right; x++)
					{
						offset = offsetY[y] + offsetX[x];
						ptrD = (byte*)bitmapDataD.Scan0 + offset;
						ptr = (byte*)bitmapData.Scan0 + offset;
						ptr[3] = 255;
						ptr[2] = mult[*(ptr + 2), *(ptrD + 2)];
						ptr[1] = mult[*(ptr + 1), *(ptrD + 1)];
						ptr[0] = mult[*ptr, *ptrD];
						if (spea.Covered % interval == 0)
						{
							if (PerformCheckStop())
								goto End;
							PerformShowProgress();
						}
						spea.Covered++;
					}
			}

			End:
			bitmapD.UnlockBits(bitmapDataD);
			bitmap.UnlockBits(bitmapData);
			bitmapD.Dispose();
		}
	}
}
