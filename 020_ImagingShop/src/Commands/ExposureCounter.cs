using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Pictures;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Input and result of an ExposureCounter run: Picture is a copy of the bitmap with the
	/// underexposed pixels painted blue and the overexposed ones red.
	/// </summary>
	public sealed class ExposureCounterData
	{
		private Bitmap bitmap;
		private Picture picture;
		private int underexposedPixels;
		private int overexposedPixels;

		public Bitmap Bitmap
		{
			get { return bitmap; }
		}

		public Picture Picture
		{
			get { return picture; }
			set { picture = value; }
		}

		public int UnderexposedPixels
		{
			get { return underexposedPixels; }
			set { underexposedPixels = value; }
		}

		public int OverexposedPixels
		{
			get { return overexposedPixels; }
			set { overexposedPixels = value; }
		}

		public ExposureCounterData(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}
	}

	/// <summary>
	/// Finds the clipped shadows (every channel at most UNDER) and highlights (every channel at
	/// least OVER) of a bitmap (Show Exposure).
	/// </summary>
	public sealed class ExposureCounter : Job
	{
		private const string CLASS_NAME = "ExposureCounter";
		public const int UNDER = 4;
		public const int OVER = 251;

		protected override unsafe void Run()
		{
			if (spea.Data == null || !(spea.Data is ExposureCounterData))
			{
				PerformFinish(false);
				return;
			}

			ExposureCounterData data = (ExposureCounterData)spea.Data;
			Bitmap map = new Bitmap(data.Bitmap.Width, data.Bitmap.Height, PixelFormat.Format32bppArgb);
			Graphics gr = Graphics.FromImage(map);
			gr.DrawImage(data.Bitmap, new Rectangle(0, 0, map.Width, map.Height), 0, 0, data.Bitmap.Width, data.Bitmap.Height, GraphicsUnit.Pixel);
			gr.Dispose();

			string text = MainClass.Language.Translate("Checking exposure...", CLASS_NAME);
			PerformShowProgress(0, map.Height, text);

			int under = 0, over = 0;
			bool stopped = false;
			BitmapData bd = map.LockBits(new Rectangle(0, 0, map.Width, map.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			for (int y = 0; y < bd.Height && !stopped; y++)
			{
				byte* p = (byte*)bd.Scan0 + y * bd.Stride;
				for (int x = 0; x < bd.Width; x++, p += 4)
				{
					int max = Math.Max(p[2], Math.Max(p[1], p[0]));
					int min = Math.Min(p[2], Math.Min(p[1], p[0]));
					if (max <= UNDER)
					{
						under++;
						p[0] = 255; p[1] = 0; p[2] = 0; p[3] = 255;
					}
					else if (min >= OVER)
					{
						over++;
						p[0] = 0; p[1] = 0; p[2] = 255; p[3] = 255;
					}
				}
				if ((y & 63) == 0)
				{
					stopped = CheckStop();
					PerformShowProgress(y, bd.Height, text);
				}
			}
			map.UnlockBits(bd);

			data.UnderexposedPixels = under;
			data.OverexposedPixels = over;
			Picture picture = new Picture();
			picture.Bitmap = map;
			data.Picture = picture;

			PerformFinish(!stopped);
		}
	}
}
