/*
 * Run locks the whole bitmap as 32-bit premultiplied ARGB but walks only the bounding box, row by
 * row. It replaces each pixel's colour channels with fixed weighted sums and sets alpha to 255.
 * Progress is set up before the lock and reported about every tenth of the pixels. A stop request
 * ends the walk early and leaves the remaining pixels as they were. The bits are unlocked after
 * the loops end, whether they finished or stopped.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Tones the pixels inside the bounding box in sepia: each output channel is a weighted sum of
	/// the input channels, clamped to 255.
	/// </summary>
	public sealed class AdjustSepiaJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "AdjustSepiaJob";

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command leaves the bitmap untouched and reports no progress.
			if (cmdImage == null || !(cmdImage is AdjustSepiaImageCommand))
				return;

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = MainClass.Language.Translate("Toning image...", CLASS_NAME);
			// The step is at least 1, so the modulo below never divides by zero. A box of 5 pixels
			// gives 5 / 10 = 0, which is raised to 1, and 25 pixels give a step of 2.
			int step = Math.Max(spea.Total / 10, 1);
			PerformShowProgress();

			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int[] columnOffset = null, rowOffset = null;
			ComputeOffsets(data, ref columnOffset, ref rowOffset);

			for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
			{
				for (int x = boundingBox.X; x < boundingBox.Right; x++)
				{
					byte* p = (byte*)data.Scan0 + rowOffset[y] + columnOffset[x];
					// The channels are read into locals first because every output channel uses
					// all three original values.
					int r = p[RP32bppPArgb.R];
					int g = p[RP32bppPArgb.G];
					int b = p[RP32bppPArgb.B];

					p[RP32bppPArgb.A] = 255;
					// For white, the weights give 344.5 for red and 306.8 for green, both clamped
					// to 255, and 238.9 for blue, which the byte cast truncates to 238. The
					// weights are positive, so no lower clamp is needed.
					p[RP32bppPArgb.R] = (byte)Math.Min(0.393 * r + 0.769 * g + 0.189 * b, 255);
					p[RP32bppPArgb.G] = (byte)Math.Min(0.349 * r + 0.686 * g + 0.168 * b, 255);
					p[RP32bppPArgb.B] = (byte)Math.Min(0.272 * r + 0.534 * g + 0.131 * b, 255);

					if ((spea.Covered % step) == 0)
					{
						// The break leaves only the inner loop. The check after it ends the outer
						// loop.
						if (PerformCheckStop())
							break;
						PerformShowProgress();
					}
					spea.Covered++;
				}
				if (PerformCheckStop())
					break;
			}

			bitmap.UnlockBits(data);
		}
	}
}
