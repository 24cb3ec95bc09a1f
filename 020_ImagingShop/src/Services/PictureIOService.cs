using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using CommandInterface;
using Pictures;

using ImagingShop.Commands;

using AppInfo;
using ViewerControls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Picture input and output.
	/// </summary>
	public sealed class PictureIOService
	{
		// class name
		private const string CLASS_NAME = "PictureIOService";

		// error messages
		private const string MSG_UNABLE_LOAD_IMAGE = "Unable to load image.";
		
		/// <summary>
		/// Load a picture safely, catching any exception.
		/// </summary>
		/// <returns>true if we were able to load the picture; false if any error occurs.</returns>
		/// <param name="path">File path.</param>
		/// <param name="picture">Returns the loaded picture.</param>
		/// <param name="message">Error message.</param>
		public bool LoadPictureSafe(string path, ref Picture picture, ref string message)
		{
			Bitmap bitmap = null;
			PropertyItem[] propertyItems = null;
			SizeF resolution = SizeF.Empty;

			try
			{
				// A null bitmap means the loader returned no image. It is reported with the
				// translated generic message, while exceptions report their own text.
				bitmap = LoadBitmap(path, ref propertyItems, ref resolution);
				if (bitmap == null)
				{
					message = MainClass.Language.Translate(MSG_UNABLE_LOAD_IMAGE, CLASS_NAME);
					return false;
				}

				// metadata
				MetadataCollection metadata = new MetadataCollection();
				MetadataLoader metadataLoader = new MetadataLoader();
				metadataLoader.SetImportantTags(metadata, path);
				// Only the path is passed to SetImportantTags, so it reads the tags from the file
				// itself rather than from the loaded bitmap.
				metadataLoader = null;
				// load other tags
				MetadataService.PropertyItemsToTags(propertyItems, bitmap, ref metadata);

				// put everything into a picture
				picture = new Picture();
				// The picture takes ownership of the converted bitmap; the decoded source image is
				// not kept.
				picture.Bitmap = bitmap;
				picture.PropertyItems = propertyItems;
				picture.Resolution = resolution;
				picture.Tag = metadata;
			}
			catch (Exception e)
			{
				message = e.Message;
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Load a bitmap while preserving property tags.
		/// </summary>
		/// <param name="path">Bitmap path.</param>
		/// <param name="propertyItems">Returns the property items, if any.</param>
		/// <param name="resolution">Returns the resolution information, if any.</param>
		/// <returns>A loaded bitmap.</returns>
		public Bitmap LoadBitmap(string path, ref PropertyItem[] propertyItems, ref SizeF resolution)
		{
			Bitmap bitmap = null;
			Image image = SafeLoader.LoadImage(path, true);
			try
			{
				GetBitmapWithTags(image, out bitmap, ref propertyItems, ref resolution);
			}
			finally
			{
				if (image != null)
					image.Dispose();
			}
			return bitmap;
		}

		/// <summary>
		/// Get the encoder info for encoders.
		/// </summary>
		/// <param name="mimeType">mime type.</param>
		/// <returns>The encoder info, null if no encoders found to match the type.</returns>
		public static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
			for (int i = 0; i < codecs.Length; i++)
			{
				if (codecs[i].MimeType == mimeType)
				{
					return codecs[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Save a picture with the path, calling performance changes if any.
		/// </summary>
		/// <param name="picture">The input picture.</param>
		/// <param name="path">Save path.</param>
		/// <param name="conversion">Is it a conversion?</param>
		/// <param name="conversionInfo">Parameters for this conversion. Only useful if conversion is set.</param>
		/// <param name="prompt">Should we show the color depth dialog for setting the color depth?</param>
		public bool SavePicture(Picture picture, string path, bool conversion, 
			ConversionInfo conversionInfo, bool prompt) 
		{
			// success flag
			bool ret = false;
			ImageCodecInfo encoderInfo = null;
			Encoder encoder = null;
			EncoderParameter parameter = null;
			EncoderParameters parameters = null;
			// In a conversion, the format comes from conversionInfo and the file extension is
			// ignored. When saving normally, the format comes from the path.
			ImageFormat outputFormat = conversion ? conversionInfo.Format : this.GetImageFormat(path);
			if (outputFormat == null)
				throw new	Exception("Unrecognized image format.");

			// usually we except the 24-bit output
			bool requireColorDepth = false, indexed = false;

			// output image with certain format
			if (outputFormat == ImageFormat.Jpeg)
			{
				// JPEG does not need the color-depth dialog
				encoderInfo = GetEncoderInfo("image/jpeg");
				parameters = new EncoderParameters(1);
				// A conversion uses its own JPEG quality, and a normal save uses the global
				// setting.
				long quality = conversion ? conversionInfo.JpegQuality : MainClass.CommonSettings.JpegQuality;
				encoder = Encoder.Quality;
				parameter = new EncoderParameter(encoder, quality);
				parameters.Param[0] = parameter;
			}
			else if (outputFormat == ImageFormat.Bmp) 
			{
				// encoder
				encoderInfo = GetEncoderInfo("image/bmp");
				// we need a color-depth dialog
				requireColorDepth = true;
			}
			else if (outputFormat == ImageFormat.Gif) 
			{
				// encoder
				encoderInfo = GetEncoderInfo("image/gif");
				// indexed image
				indexed = true;
			}
			else if (outputFormat == ImageFormat.Png)
			{
				// encoder
				encoderInfo = GetEncoderInfo("image/png");
				// we need a color-depth dialog
				requireColorDepth = true;
			}
			else if (outputFormat == ImageFormat.Tiff)
			{
				encoderInfo = GetEncoderInfo("image/tiff");
				// we need a color-depth dialog
				requireColorDepth = true;
			}
			else
			{
				// Other formats
				try
				{
					// Formats without a dedicated encoder branch, such as EMF or WMF, are saved
					// directly with no depth handling. Any failure there is swallowed and returns
					// false.
					picture.Bitmap.Save(path, outputFormat);
					// Will be overwritten as true if no exception is thrown
					ret = true;
				}
				catch
				{}
				goto jump;
			}

			// The format branch was known, but no installed GDI+ encoder matched its MIME type.
			if (encoderInfo == null)
				throw new Exception("Unsupported image format.");

			// default color depth
			ColorDepth colorDepth = ColorDepth.Depth24Bit;
			IndexedImageCommand imageCmd = null;
			if (prompt) 
			{
				if (requireColorDepth)
				{
					// Before we save the image to disk, we need to figure out the color 
					// depth the user wants to save in
					ColorDepthDialog dlg = new ColorDepthDialog(colorDepth);
					DialogResult result = dlg.ShowDialog();
					colorDepth = dlg.SelectedColorDepth;
					dlg.Dispose();

					// Cancelling the dialog aborts the save and writes nothing to disk.
					if (result != DialogResult.OK) 
					{
						ret = false;
						goto jump;
					}
					// Choosing 8-bit in the depth dialog sends BMP, PNG and TIFF down the indexed
					// path, the same as GIF.
					indexed = (colorDepth == ColorDepth.Depth8Bit);
				}

				if (indexed) 
				{
					// Assume indexed image uses 256 colors
					colorDepth = ColorDepth.Depth8Bit;
					// manually set the entry for indexed image
					ImageCommandEditor editor = new ImageCommandEditor();
					imageCmd = new IndexedImageCommand();
					// The editor works on a clone for its preview, so the user's picture is not
					// changed while the palette options are being edited.
					Picture clone = (Picture)picture.Clone();
					// edit the indexed image command here
					ret = editor.EditCommand(imageCmd, new Picture[] {clone}, null, Rectangle.Empty, null);
					if (clone != null)
						clone.Dispose();
					if (!ret)
					  goto jump;
				} 
			}
			else {
				// Auto convert to color depth suitable for the image type
				if (outputFormat == ImageFormat.Gif || (outputFormat != ImageFormat.Jpeg && conversionInfo.IndexedFormat)) 
				{
					colorDepth = ColorDepth.Depth8Bit;
					// convert to indexed image with last preset
					imageCmd = new IndexedImageCommand();
					imageCmd.LoadLastPreset();
				}
			}
			// out bitmap
			PixelFormat bitmapFormat = PixelFormat.Undefined;
			if (colorDepth.Equals(ColorDepth.Depth24Bit))
				bitmapFormat = PixelFormat.Format24bppRgb;
			else if (colorDepth.Equals(ColorDepth.Depth8Bit))
				bitmapFormat = PixelFormat.Format8bppIndexed;
			Bitmap outBitmap = null;
			// Any depth other than 24 or 8 bit leaves the format Undefined, and the save fails
			// without writing a file.
			if (bitmapFormat.Equals(PixelFormat.Undefined)) 
				ret = false;
			else  
			{
				// The indexed job writes the file itself, using the path, format, tags and
				// resolution set just above. That is why ret is set true without an explicit Save
				// here.
				if (bitmapFormat.Equals(PixelFormat.Format8bppIndexed) && imageCmd != null) 
				{
					// For indexed image, Create output indexed bitmap
					((IndexedImageCommand)imageCmd).SaveOutput = true;
					((IndexedImageCommand)imageCmd).OutputPath = path;
					((IndexedImageCommand)imageCmd).OutputFormat = outputFormat;
					((IndexedImageCommand)imageCmd).PropertyItems = (PropertyItem[])(picture.PropertyItems == null ? null : picture.PropertyItems.Clone());
					((IndexedImageCommand)imageCmd).Resolution = picture.Resolution;
					IndexedJob indexedJob =
						(IndexedJob)((IndexedImageCommand)imageCmd).CreateJob();
					outBitmap = (Bitmap)(picture.Bitmap.Clone());
					indexedJob.Run(ref outBitmap, ((IndexedImageCommand)imageCmd), Rectangle.Empty);
					// This also saves image to disk: so set ret as true
					ret = true;
				}
				else 
				{
					// For non-indexed image
					outBitmap = new Bitmap(picture.Bitmap.Width, picture.Bitmap.Height, bitmapFormat);
					Graphics gfx = Graphics.FromImage(outBitmap);
					// Drawing onto a 24-bit bitmap drops alpha. The bitmaps built by
					// GetBitmapWithTags already sit on white, so transparent areas come out white.
					gfx.DrawImage(picture.Bitmap, new Rectangle(0, 0, outBitmap.Width, outBitmap.Height), 0, 0, 
						outBitmap.Width, outBitmap.Height, GraphicsUnit.Pixel);
					gfx.Dispose();

					// Save thumbnail
					ThumbnailService svc = new ThumbnailService();
					// This is a no-op if we already have a thumbnail
					svc.SaveThumbnailInExif(picture.PropertyItems, picture.Resolution, outBitmap);
					svc = null;
					// Set resolution
					outBitmap.SetResolution(picture.Resolution.Width, picture.Resolution.Height);
					// Save to disk
					outBitmap.Save(path, encoderInfo, parameters);
					ret = true;
				}
				// Dispose graphics content
				if (outBitmap != null && outBitmap != picture.Bitmap)
					outBitmap.Dispose();
			}
			// Every exit after the encoder parameters are built passes through here, so those
			// parameters are always disposed, even on cancel.
			jump:
			if (parameter != null)
				parameter.Dispose();
			if (parameters != null)
				parameters.Dispose();

			return ret;
		}

		/// <summary>
		/// Save an image as a JPEG thumbnail into a stream.
		/// </summary>
		/// <param name="image"></param>
		/// <param name="stream"></param>
		public void SaveThumbnail(Image image, Stream stream) 
		{
			ImageCodecInfo encoderInfo = null;
			Encoder encoder = null;
			EncoderParameter parameter = null;
			EncoderParameters parameters = null;

			encoderInfo = GetEncoderInfo("image/jpeg");
			encoder = Encoder.Quality;
			parameters = new EncoderParameters(1);
			long quality = MainClass.CommonSettings.ThumbnailQuality;
			parameter = new EncoderParameter(encoder, quality);
			parameters.Param[0] = parameter;

			// This is checked after the parameters are built, so when no JPEG encoder exists,
			// those parameters are never disposed.
			if (encoderInfo == null)
				return;

			image.Save(stream, encoderInfo, parameters);
		}

		/// <summary>
		/// Get a bitmap from an image, preserving metatags.
		/// </summary>
		/// <param name="image">The input image.</param>
		/// <param name="bitmap">The created bitmap in PArgb format with the image's resolution and a white background.</param>
		/// <param name="propertyItems">The property tags if any.</param>
		/// <param name="resolution">The resolution info.</param>
		private void GetBitmapWithTags(Image image, out Bitmap bitmap, ref PropertyItem[] propertyItems, ref SizeF resolution) 
		{
			// The output bitmap
			bitmap = null;

			if (image == null)
				return;
			
			// manually fetch X and Y DPI
			float fDPIX = -1, fDPIY = -1;
			try 
			{
				// get any exif info
				if (image.PropertyItems != null && image.PropertyItems.Length > 0)
				{
					// The array is cloned so the returned items stay usable after the caller
					// disposes the source image.
					propertyItems = (PropertyItem[])image.PropertyItems.Clone();
					foreach (PropertyItem item in propertyItems) 
					{
						// 0x11A and 0x11B are the EXIF tags for X and Y resolution. Their rational
						// values override GDI+'s own resolution only when both are present.
						if (item.Id.Equals(0x11A)) 
							fDPIX = (float)ExifService.GetRational(item, false).ToDouble();
						if (item.Id.Equals(0x11B)) 
							fDPIY = (float)ExifService.GetRational(item, false).ToDouble();
					}
				}
			} 
			catch 
			{ 
				// If the tags cannot be read, no tags are returned, and the resolution falls back
				// to the one GDI+ reports.
				propertyItems = null; 
			}

			if (fDPIX != -1 && fDPIY != -1) 
				resolution = new SizeF(fDPIX, fDPIY);
			else
				resolution = new SizeF(image.HorizontalResolution, image.VerticalResolution);
			// libgdiplus reports 0 DPI for a JPEG without density units, where GDI+ reports 96.
			if (resolution.Width <= 0 || resolution.Height <= 0)
				resolution = new SizeF(96, 96);

			// Draw the image onto a 32-bpp bitmap with a white background
			Graphics gfx = null;
			bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppPArgb);
			gfx = Graphics.FromImage(bitmap);
			Rectangle rc = new Rectangle(0, 0, image.Width, image.Height);
			// The image is drawn over white, so transparent pixels become white in the 32-bit
			// result.
			gfx.Clear(Color.White);
			gfx.DrawImage(image, rc,rc, GraphicsUnit.Pixel);
			gfx.Dispose();
			
			bitmap.SetResolution(resolution.Width, resolution.Height);
		}

		/// <summary>
		/// Get the image format of an image.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <returns>The image format.</returns>
		private ImageFormat GetImageFormat(string path)
		{
			// Any format not listed here returns null, which SavePicture turns into an
			// unrecognized-format exception.
			switch (SafeLoader.GetImageFormat(path)) 
			{
				case SupportedImageFormat.BMP:
					return ImageFormat.Bmp;
				case SupportedImageFormat.GIF:
					return ImageFormat.Gif;
				case SupportedImageFormat.EMF:
					return ImageFormat.Emf;
				case SupportedImageFormat.JPEG:
					return ImageFormat.Jpeg;
				case SupportedImageFormat.PNG:
					return ImageFormat.Png;
				case SupportedImageFormat.TIFF:
					return ImageFormat.Tiff;
				case SupportedImageFormat.WMF:
					return ImageFormat.Wmf;
				default:
					return null;
			}
		}
	}
}
