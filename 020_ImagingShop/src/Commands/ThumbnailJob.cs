using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Scales the image down to a thumbnail. A fixed width or height sets that side and keeps the
	/// aspect ratio; with both fixed the image is fitted into the box and centred on the background
	/// colour. Smaller images are enlarged only when Upscale is set.
	/// </summary>
	public sealed class ThumbnailJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "ThumbnailJob";

		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is ThumbnailImageCommand))
				return;

			ThumbnailImageCommand cmd = (ThumbnailImageCommand)cmdImage;
			bool fixedWidth = cmd.FixedWidth && cmd.Width > 0;
			bool fixedHeight = cmd.FixedHeight && cmd.Height > 0;
			if (!fixedWidth && !fixedHeight)
				return;

			spea.Covered = 0;
			spea.Total = 1;
			spea.Message = MainClass.Language.Translate("Creating thumbnail...", CLASS_NAME);
			PerformShowProgress();

			double scaleX = (double)cmd.Width / bitmap.Width;
			double scaleY = (double)cmd.Height / bitmap.Height;
			double scale;
			if (fixedWidth && fixedHeight)
				scale = Math.Min(scaleX, scaleY);
			else
				scale = fixedWidth ? scaleX : scaleY;
			if (!cmd.Upscale)
				scale = Math.Min(scale, 1.0);

			int imageWidth = Math.Max((int)Math.Round(bitmap.Width * scale), 1);
			int imageHeight = Math.Max((int)Math.Round(bitmap.Height * scale), 1);
			int width = fixedWidth && fixedHeight ? (int)cmd.Width : imageWidth;
			int height = fixedWidth && fixedHeight ? (int)cmd.Height : imageHeight;

			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
			Graphics gr = Graphics.FromImage(result);
			gr.Clear(cmd.Background);
			gr.InterpolationMode = cmd.Filter;
			gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			gr.DrawImage(bitmap, new Rectangle((width - imageWidth) / 2, (height - imageHeight) / 2, imageWidth, imageHeight),
				0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
			gr.Dispose();

			Bitmap old = bitmap;
			bitmap = result;
			old.Dispose();

			spea.Covered = 1;
			PerformShowProgress();
		}
	}
}
