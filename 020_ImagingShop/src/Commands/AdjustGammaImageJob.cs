/*
 * Applies gamma correction in place to the pixels of a bitmap that lie inside a bounding box. A
 * 256-entry table is built from the command's Gamma, and the bitmap is locked as premultiplied
 * 32-bit ARGB. Each pixel's three color bytes are mapped through the table and alpha is set
 * opaque. Progress is shown about every tenth of the box, and stop requests are checked there and
 * after each row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImagingShop.Commands
{
	public sealed class AdjustGammaImageJob : CommandInterface.BitmapJobSingle
	{
		private const string CLASS_NAME = "AdjustGammaImageJob";

		public override unsafe void Run(ref Bitmap bitmap, 
			CommandInterface.ImageCommandSingle cmdImage, Rectangle boundingBox) {
			if (cmdImage == null || !(cmdImage is AdjustGammaImageCommand))
				return;
			AdjustGammaImageCommand cmd = (AdjustGammaImageCommand) cmdImage;

			// Calculate progress properties.
			string resAdjusting = MainClass.Language.Translate(
				"Adjusting image...", CLASS_NAME);
			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = resAdjusting;
			// Clamped to 1 so the modulo below never divides by zero: a 3x3 box gives 9 / 10 = 0,
			// which becomes 1.
			int oneTenth = Math.Max(spea.Total / 10, 1);
			PerformShowProgress();

			// Locks the bitmap data.
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, 
				bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, 
				PixelFormat.Format32bppPArgb);
			int[] _offsetX = null, _offsetY = null;
			ComputeOffsets(bitmapData, ref _offsetX, ref _offsetY);

			// Create lookup table.
			byte[] lut = new byte[byte.MaxValue + 1];
			// The cast truncates, so adding 0.5 rounds. Example with Gamma 2.0 and i = 64: 255 *
			// (64/255)^0.5 + 0.5 is about 128.25, stored as 128.
			for (int i = 0; i <= byte.MaxValue; i++)
				lut[i] = (byte) Math.Min((double) byte.MaxValue, 
					(double) byte.MaxValue * Math.Pow(i / (double) byte.MaxValue, 
					1.0 / cmd.Gamma) + 0.5);

			// All pixels of the alpha channel gets set to fully opaque.
			for (int y = boundingBox.Y; y < boundingBox.Bottom; y++) {
				for (int x = boundingBox.X; x < boundingBox.Right; x++) {
					// The offset tables are indexed by absolute x and y. In this pixel format,
					// bytes 0 to 2 hold blue, green and red and byte 3 holds alpha.
					byte* p = (byte*) bitmapData.Scan0 + _offsetY[y] + _offsetX[x];
					p[3] = byte.MaxValue;
					p[2] = lut[p[2]];
					p[1] = lut[p[1]];
					p[0] = lut[p[0]];
		
					if (spea.Covered % oneTenth == 0) {
						if (PerformCheckStop()) break;
						PerformShowProgress();
					}
					spea.Covered++;
				}
				if (PerformCheckStop()) break;
			}
			bitmap.UnlockBits(bitmapData);
		}
	}
}
