using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CommandInterface.Commands
{
	/// <summary>
	/// Blends the result of an image command back into the original image through the mask of
	/// the selection: inside the bounding box each pixel is result * m + original * (1 - m), with
	/// m the mask value / 255 (255 - value when the selection is inverse). Outside the bounding
	/// box the original is kept, or the result when the selection is inverse.
	/// </summary>
	public sealed class BlendJob : BitmapJob
	{
		/// <summary>
		/// Byte offsets of the bands in a 32-bit pixel (blue, green, red, alpha).
		/// </summary>
		public const int BAND_B = 0;
		public const int BAND_G = 1;
		public const int BAND_R = 2;
		public const int BAND_A = 3;

		/// <summary>
		/// Blends bmpOriginal into bmpResult (same size) through mask, indexed [x, y] within
		/// boundingBox. A null mask keeps the result inside the box.
		/// </summary>
		public unsafe void Run(Bitmap bmpOriginal, Bitmap bmpResult, Rectangle boundingBox, byte[,] mask, bool inverse)
		{
			if (bmpOriginal == null || bmpResult == null || bmpOriginal.Size != bmpResult.Size)
				return;
			Rectangle rect = new Rectangle(0, 0, bmpResult.Width, bmpResult.Height);
			BitmapData bdOrg = bmpOriginal.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bdRes = bmpResult.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int[] hOffset = null;
			int[] vOffset = null;
			ComputeOffsets(bdRes, ref hOffset, ref vOffset);
			int maskWidth = mask == null ? 0 : mask.GetLength(0);
			int maskHeight = mask == null ? 0 : mask.GetLength(1);
			spea.Covered = 0;
			spea.Total = rect.Height;
			byte* pOrg = (byte*)bdOrg.Scan0;
			byte* pRes = (byte*)bdRes.Scan0;
			for (int y = 0; y < rect.Height; y++)
			{
				for (int x = 0; x < rect.Width; x++)
				{
					int m;
					if (IsInBox(boundingBox, x, y))
					{
						int mx = x - boundingBox.X;
						int my = y - boundingBox.Y;
						m = mask == null ? 255 : (mx < maskWidth && my < maskHeight ? mask[mx, my] : 0);
					}
					else
					{
						m = 0;
					}
					if (inverse)
						m = 255 - m;
					if (m == 255)
						continue;
					byte* o = pOrg + vOffset[y] + hOffset[x];
					byte* r = pRes + vOffset[y] + hOffset[x];
					for (int band = 0; band < 4; band++)
						r[band] = (byte)((r[band] * m + o[band] * (255 - m) + 127) / 255);
				}
				spea.Covered = y + 1;
				if (PerformCheckStop())
					break;
			}
			bmpOriginal.UnlockBits(bdOrg);
			bmpResult.UnlockBits(bdRes);
			PerformShowProgress();
		}
	}
}
