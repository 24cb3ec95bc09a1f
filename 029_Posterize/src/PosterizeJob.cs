using System;
using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;
using Languages;

namespace Posterize
{
	/// <summary>
	/// Job for Posterize command.
	/// </summary>
	public sealed class PosterizeJob : BitmapJobSingle
	{
		// Constants.
		private const string CLASS_NAME = "PosterizeJob";

		// Fields.
		private Language language;
		// ***

		/// <summary>
		/// Instantiates.
		/// </summary>
		public PosterizeJob(Language language)
		{
			this.language = language;
		}

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command type leaves the bitmap untouched.
			if (bitmap == null || cmdImage == null || !(cmdImage is PosterizeCommand))
				return;
			PosterizeCommand cmdPosterize = (PosterizeCommand)cmdImage;
			Rectangle rectAll = new Rectangle(0,0,bitmap.Width,bitmap.Height);
			// The whole bitmap is locked as 32-bit premultiplied ARGB, so every pixel is four
			// bytes in blue, green, red, alpha order.
			BitmapData bitmapData = bitmap.LockBits(rectAll, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			
			try
			{
				// Bytes from the end of the area's row to its start on the next row.
				int offset = bitmapData.Stride - boundingBox.Width * 4;

				// Update state.
				spea.Covered = 0;
				spea.Total = boundingBox.Width * boundingBox.Height;
				spea.Message = language.Translate("Adjusting image...", CLASS_NAME);

				// Prepare for updating the progress state only after some pixels have been processed.
				int updateInterval = Math.Max(spea.Total / 10, 1);
				int x = 0;
				int y = 0;

				// Create the lookup table for the posterizing.
				byte[] lookupTable = new byte[256];
				// Each channel value is rounded down to a multiple of step. With 4 levels, step is
				// 63 and 200 becomes 189. With 128 levels, step is 1 and nothing changes.
				int step = 255 / cmdPosterize.Levels;
				for (int i = 0; i < 256; i++)
					lookupTable[i] = (byte)(i - i % step);

				// Posterize the specified region.
				byte* pBitmapData = (byte*)(void*)bitmapData.Scan0 + boundingBox.Y * bitmapData.Stride + boundingBox.X * 4;
				
				// The stop check and progress fire on the first pixel, because Covered starts at
				// 0, and then every tenth of the area.
				for (y = boundingBox.Y; y < boundingBox.Bottom; y++)
				{
					for (x = boundingBox.X; x < boundingBox.Right; x++)
					{
						// Alpha
						*(sbyte*)(pBitmapData + 3) = unchecked ((sbyte)255);
						// Red
						*(pBitmapData + 2) = lookupTable[*(pBitmapData + 2)];
						// Green
						*(pBitmapData + 1) = lookupTable[*(pBitmapData + 1)];
						// Blue
						*pBitmapData = lookupTable[*pBitmapData];

						// Here we are done with the current pixel.
						pBitmapData += 4;

						// Is it time to show the progress state already?
						if (spea.Covered % updateInterval == 0)
						{
							// Must the transformation be stopped?
							if (PerformCheckStop())
								return;

							// Time to show the progress state!
							PerformShowProgress();
						}

						// Update the number of processed pixels.
						spea.Covered++;
					}
					// A stop request returns from inside the loop, and the finally block still
					// unlocks the bits.
					pBitmapData += offset;
				}
			}
			finally
			{
				// Posterization is finished.
				bitmap.UnlockBits(bitmapData);
			}
		}
	}
}
