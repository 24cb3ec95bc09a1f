using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Adjusts brightness and contrast of the pixels inside the bounding box through one lookup
	/// table. Both values run from -100 to 100; 0 and 0 leave the image unchanged.
	/// </summary>
	public sealed class AdjustBrightnessContrastJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "AdjustBrightnessContrastJob";

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (cmdImage == null || !(cmdImage is AdjustBrightnessContrastImageCommand))
				return;

			AdjustBrightnessContrastImageCommand cmd = (AdjustBrightnessContrastImageCommand)cmdImage;

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = MainClass.Language.Translate("Adjusting image...", CLASS_NAME);
			int step = Math.Max(spea.Total / 10, 1);
			PerformShowProgress();

			// Brightness moves every level by up to a full 255; contrast scales the distance from
			// mid grey, from 0 (flat grey at -100) to 4 (at 100).
			double offset = cmd.Brightness * 255.0 / 100.0;
			double factor = Math.Pow((100.0 + cmd.Contrast) / 100.0, 2);
			byte[] lut = new byte[256];
			for (int i = 0; i < 256; i++)
				lut[i] = (byte)Math.Min(Math.Max(Math.Round((i + offset - 127.5) * factor + 127.5), 0), 255);

			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int[] columnOffset = null, rowOffset = null;
			ComputeOffsets(data, ref columnOffset, ref rowOffset);

			for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
			{
				for (int x = boundingBox.X; x < boundingBox.Right; x++)
				{
					byte* p = (byte*)data.Scan0 + rowOffset[y] + columnOffset[x];
					p[RP32bppPArgb.A] = 255;
					p[RP32bppPArgb.R] = lut[p[RP32bppPArgb.R]];
					p[RP32bppPArgb.G] = lut[p[RP32bppPArgb.G]];
					p[RP32bppPArgb.B] = lut[p[RP32bppPArgb.B]];

					if ((spea.Covered % step) == 0)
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

			bitmap.UnlockBits(data);
		}
	}
}
