/*
 * Performs grey-scale-style morphological dilation: each output pixel takes, per colour byte, the
 * maximum over the 3×3 neighbourhood of the source pixel. DilateCommand is the host-facing command
 * and has no presets or settings control. Its CreateJob hands the translator to a DilateJob. Run
 * locks the source and a new bitmap in 32bpp premultiplied ARGB and fills every pixel inside the
 * bounding box. It checks for a stop request at progress intervals, then replaces the caller's
 * bitmap with the new one and disposes the old.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Dilate
{
	public sealed class DilateJob		: BitmapJobSingle
	{
		public DilateJob(Language language) { this.language = language; }

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command type leaves the bitmap untouched.
			if (bitmap == null || cmdImage == null || !(cmdImage is DilateCommand)) return;

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Dilating edges...", CLASS_NAME);
			// Progress is reported and stop is checked about 25 times. For a 100×100 box, Total is
			// 10000 and the step is 400. Max keeps the step at 1 for boxes under 25 pixels, so the
			// modulo below never divides by zero.
			int progressionStep = Math.Max(spea.Total / 25, 1);
			PerformShowProgress();

			Rectangle fullBounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			PixelFormat format = PixelFormat.Format32bppPArgb;
			Bitmap newBmp = new Bitmap(fullBounds.Width, fullBounds.Height, format);
			BitmapData bmpDataSrc = bitmap.LockBits(fullBounds, ImageLockMode.ReadOnly, format);
			BitmapData bmpDataDest = newBmp.LockBits(fullBounds, ImageLockMode.WriteOnly, format);

			int[] xOffsets = null, yOffsets = null;
			// The two tables give byte offsets from Scan0 by row and by column. The same tables
			// are used for the destination, which shares size and format.
			ComputeOffsets(bmpDataSrc, ref xOffsets, ref yOffsets);

			int stride = bmpDataSrc.Stride - bmpDataSrc.Width * 4;

			byte[] bluePixel = new byte[SIZE];
			int colorChannel = 0;
			byte* pPixel, pDest = null;
			int coordX, coordY, x, y, rStartX, rStartY;
			// A 3×3 window starting at column coordX stays inside the image when coordX is no
			// greater than right. Windows starting beyond this take the mirrored path.
			int right = bmpDataSrc.Width - SIZE - 1, bottom = bmpDataSrc.Height - SIZE - 1;
			int xFrom = 1, yFrom = 1;
			bool stopped = false;
			for (y = boundingBox.Y; y < boundingBox.Bottom && !stopped; ++y)
			{
				for (x = boundingBox.X; x < boundingBox.Right; ++x)
				{
					// Only the first three bytes are accumulated. In this 32bpp layout they are
					// blue, green and red. Alpha is set separately.
					bluePixel[0] = bluePixel[1] = bluePixel[2] = 0;
					coordX = rStartX = x - xFrom;
					coordY = y - yFrom;

					// Near the edges, out-of-range coordinates are reflected back into the image.
					// x = 0 gives start column -1, which reads column 1.
					if (coordX < 0 || coordY < 0 || coordX > right || coordY > bottom)
					{
						for (int height = 0; height < SIZE; ++height)
						{
							for (int width = 0; width < SIZE; ++width)
							{
								int rX = coordX, rY = coordY;
									if (rX < 0) rX *= -1;
									if (rY < 0) rY *= -1;

									// Past the right edge the coordinate mirrors inward. With
									// Width 100, column 100 becomes 2*100-100-1 = 99.
									if (rX >= bmpDataSrc.Width) rX = bmpDataSrc.Width * 2 - rX - 1;
									if (rY >= bmpDataSrc.Height) rY = bmpDataSrc.Height * 2 - rY - 1;

								pPixel = (byte*)bmpDataSrc.Scan0 + yOffsets[rY] + xOffsets[rX];
								for (colorChannel = 0; colorChannel < SIZE; ++colorChannel)
								{
									// Keeps the largest value seen for each channel. This maximum
									// is what widens bright edges.
									if (pPixel[colorChannel] > bluePixel[colorChannel]) bluePixel[colorChannel] = pPixel[colorChannel];
								}
								++coordX;
							}
							coordX = rStartX;
							++coordY;
						}
					}
					else
					{
						for (int height = 0; height < SIZE; ++height)
						{
							for (int width = 0; width < SIZE; ++width)
							{
								pPixel = (byte*)bmpDataSrc.Scan0 + yOffsets[coordY] + xOffsets[coordX];
								for (colorChannel = 0; colorChannel < SIZE; ++colorChannel)
								{
									if (pPixel[colorChannel] > bluePixel[colorChannel]) bluePixel[colorChannel] = pPixel[colorChannel];
								}
								++coordX;
							}
							coordX = rStartX;
							++coordY;
						}
					}

					// Each destination pixel's address is recomputed from the tables, so the
					// output goes to (x, y) whatever the pointer held before.
					pDest = (byte*)bmpDataDest.Scan0 + yOffsets[y] + xOffsets[x];
					*(pDest + 3) = 255;
					for (colorChannel = 0; colorChannel < SIZE; ++colorChannel)
						pDest[colorChannel] = bluePixel[colorChannel];
					pDest += 4;

					if (spea.Covered % progressionStep == 0)
					{
						// A stop leaves the rest of the box unwritten in the new bitmap. The new
						// bitmap still replaces the original.
						if (PerformCheckStop()) { stopped = true; break; }
						PerformShowProgress();
					}

					++spea.Covered;
				}
				if (!stopped)
					pDest += stride;
			}
			// Both bitmaps must be unlocked before the new one is handed back and the old one
			// disposed.
			bitmap.UnlockBits(bmpDataSrc);
			newBmp.UnlockBits(bmpDataDest);
			Bitmap oldBmp = bitmap;
			bitmap = newBmp;
			oldBmp.Dispose();
		}

		const string CLASS_NAME = nameof(DilateJob);
		/// <summary>
		/// SIZE is used both as the window width and height and as the number of colour bytes
		/// compared.
		/// </summary>
		const int SIZE = 3;
		Language language;
	}

	public sealed class DilateCommand	: ImageCommandSingle
	{
		public const string NAME = "Dilate";
		public override string Name => NAME;
		public override string Text { get { return TranslateText(NAME); } }
		public override Preset DefaultPreset => null;
		public override Preset CurrentPreset => null;
		protected override bool RememberLastUsedPreset => true;

		public DilateCommand(Language language) : base(language, SelectionSupport.Optional)	{ }
		public override object Clone()
		{
			DilateCommand myClone = new DilateCommand(language);
			myClone.language = this.language;
			// SelectionInfo is cloned so the copy does not share the selection object with this
			// command.
			myClone.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();

			return myClone;
		}

		/// <summary>
		/// Returning false tells the host there is no settings control for this filter.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl) { return false; }
		public override BitmapJobSingle CreateJob() { return new DilateJob(language); }
		public override void SetValue(string name, string val) { }
	}
}
