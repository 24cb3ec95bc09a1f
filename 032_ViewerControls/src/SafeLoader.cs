using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AppInfo;
using FreeImageAPI;

namespace ViewerControls
{
	/// <summary>
	/// Loads images, icons and image strips without keeping their files open. Anything that is
	/// missing or cannot be read gives null, so callers test for null.
	/// </summary>
	public sealed class SafeLoader
	{
		/// <summary>
		/// Loads an image into memory; the file is not kept open. GDI+ formats keep their property
		/// items. With useFreeImage, formats GDI+ cannot read are loaded through FreeImage.
		/// </summary>
		public static Image LoadImage(string path, bool useFreeImage)
		{
			if (path == null || path == "" || !File.Exists(path))
				return null;

			SupportedImageFormat format = GetImageFormat(path);
			if (IsLoadableByGdiPlus(format))
				{
				try
					{
					// The stream must live as long as the image, so it is handed over and not closed.
					// libgdiplus keeps the property items of a small JPEG only when it opens the file
					// by name (with this system's separators).
					byte[] bytes = File.ReadAllBytes(path);
					Image image = (Path.DirectorySeparatorChar == '\\') ? Image.FromStream(new MemoryStream(bytes), false, true) : Image.FromFile(FullPath(path));
					if (image is Metafile)
						{
						Bitmap bmp = new Bitmap(image.Width, image.Height);
						using (Graphics g = Graphics.FromImage(bmp))
							{
							g.Clear(Color.White);
							g.DrawImage(image, 0, 0, image.Width, image.Height);
							}
						image.Dispose();
						return bmp;
						}
					ToLittleEndian(image, bytes);
					return image;
					}
				catch
					{
					if (!useFreeImage)
						return null;
					}
				}

			if (!useFreeImage)
				return null;

			return LoadFreeImage(path);
		}

		/// <summary>
		/// libgdiplus hands the Exif values of a Motorola-order (MM) JPEG over in that byte order;
		/// they are put little-endian, as GDI+ gives them.
		/// </summary>
		private static void ToLittleEndian(Image image, byte[] bytes)
		{
			string head = System.Text.Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 0x10000));
			if (Path.DirectorySeparatorChar == '\\' || head.IndexOf("Exif\0\0MM", StringComparison.Ordinal) < 0)
				return;
			foreach (PropertyItem item in image.PropertyItems)
				{
				// SHORT 2 bytes; LONG, SLONG and each half of a (S)RATIONAL 4; bytes and text stay.
				int size = item.Type == 3 ? 2 : (item.Type == 4 || item.Type == 5 || item.Type == 9 || item.Type == 10) ? 4 : 1;
				for (int i = 0; i + size <= item.Value.Length; i += size)
					Array.Reverse(item.Value, i, size);
				image.SetPropertyItem(item);
				}
		}

		/// <summary>
		/// Loads any format FreeImage reads into a 32 bpp bitmap.
		/// </summary>
		private static Bitmap LoadFreeImage(string path)
		{
			try
				{
				FREE_IMAGE_FORMAT fif = GetFreeImageFormat(path);
				if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN || !FreeImage.FIFSupportsReading(fif))
					return null;

				uint dib = FreeImage.Load(fif, FullPath(path), 0);
				if (dib == 0)
					return null;
				uint dib32 = FreeImage.ConvertTo32Bits(dib);
				FreeImage.Unload(dib);
				if (dib32 == 0)
					return null;

				int width = (int)FreeImage.GetWidth(dib32);
				int height = (int)FreeImage.GetHeight(dib32);
				Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				FreeImage.ConvertToRawBits(data.Scan0, dib32, data.Stride, 32, 0x00FF0000, 0x0000FF00, 0x000000FF, true);
				bmp.UnlockBits(data);
				FreeImage.Unload(dib32);
				return bmp;
				}
			catch
				{
				return null;
				}
		}

		/// <summary>
		/// The format by content; by file name when the content says nothing.
		/// </summary>
		public static FREE_IMAGE_FORMAT GetFreeImageFormat(string path)
		{
			if (path == null || !File.Exists(path))
				return FREE_IMAGE_FORMAT.FIF_UNKNOWN;

			string fullPath = FullPath(path);
			FREE_IMAGE_FORMAT fif = FreeImage.GetFileType(fullPath, 0);
			if (fif == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
				fif = FreeImage.GetFIFFromFilename(fullPath);
			return fif;
		}

		/// <summary>
		/// The format of an image file by content; metafiles and unknown contents by extension.
		/// </summary>
		public static SupportedImageFormat GetImageFormat(string path)
		{
			switch (GetFreeImageFormat(path))
			{
			case FREE_IMAGE_FORMAT.FIF_BMP: return SupportedImageFormat.BMP;
			case FREE_IMAGE_FORMAT.FIF_CUT: return SupportedImageFormat.CUT;
			case FREE_IMAGE_FORMAT.FIF_DDS: return SupportedImageFormat.DDS;
			case FREE_IMAGE_FORMAT.FIF_FAXG3: return SupportedImageFormat.G3;
			case FREE_IMAGE_FORMAT.FIF_GIF: return SupportedImageFormat.GIF;
			case FREE_IMAGE_FORMAT.FIF_HDR: return SupportedImageFormat.HDR;
			case FREE_IMAGE_FORMAT.FIF_ICO: return SupportedImageFormat.ICO;
			case FREE_IMAGE_FORMAT.FIF_LBM: return SupportedImageFormat.IFF;
			case FREE_IMAGE_FORMAT.FIF_JNG: return SupportedImageFormat.JNG;
			case FREE_IMAGE_FORMAT.FIF_JPEG: return SupportedImageFormat.JPEG;
			case FREE_IMAGE_FORMAT.FIF_KOALA: return SupportedImageFormat.KOALA;
			case FREE_IMAGE_FORMAT.FIF_MNG: return SupportedImageFormat.MNG;
			case FREE_IMAGE_FORMAT.FIF_PBM:
			case FREE_IMAGE_FORMAT.FIF_PBMRAW: return SupportedImageFormat.PBM;
			case FREE_IMAGE_FORMAT.FIF_PCD: return SupportedImageFormat.PCD;
			case FREE_IMAGE_FORMAT.FIF_PCX: return SupportedImageFormat.PCX;
			case FREE_IMAGE_FORMAT.FIF_PGM:
			case FREE_IMAGE_FORMAT.FIF_PGMRAW: return SupportedImageFormat.PGM;
			case FREE_IMAGE_FORMAT.FIF_PNG: return SupportedImageFormat.PNG;
			case FREE_IMAGE_FORMAT.FIF_PPM:
			case FREE_IMAGE_FORMAT.FIF_PPMRAW: return SupportedImageFormat.PPM;
			case FREE_IMAGE_FORMAT.FIF_PSD: return SupportedImageFormat.PSD;
			case FREE_IMAGE_FORMAT.FIF_RAS: return SupportedImageFormat.RAS;
			case FREE_IMAGE_FORMAT.FIF_SGI: return SupportedImageFormat.SGI;
			case FREE_IMAGE_FORMAT.FIF_TARGA: return SupportedImageFormat.TARGA;
			case FREE_IMAGE_FORMAT.FIF_TIFF: return SupportedImageFormat.TIFF;
			case FREE_IMAGE_FORMAT.FIF_WBMP: return SupportedImageFormat.WBMP;
			case FREE_IMAGE_FORMAT.FIF_XBM: return SupportedImageFormat.XBM;
			case FREE_IMAGE_FORMAT.FIF_XPM: return SupportedImageFormat.XPM;
			}

			if (path == null)
				return SupportedImageFormat.Unknown;
			string extension = Path.GetExtension(path).ToLower();
			foreach (ExtensionItem item in new AppInfo.AppInfo().ExtensionItems)
				{
				foreach (string ext in item.Extensions)
					{
					if (ext == extension)
						return item.Format;
					}
				}
			return SupportedImageFormat.Unknown;
		}

		/// <summary>
		/// True for the formats GDI+ decodes itself.
		/// </summary>
		public static bool IsLoadableByGdiPlus(SupportedImageFormat format)
		{
			switch (format)
			{
			case SupportedImageFormat.BMP:
			case SupportedImageFormat.EMF:
			case SupportedImageFormat.GIF:
			case SupportedImageFormat.ICO:
			case SupportedImageFormat.JPEG:
			case SupportedImageFormat.PNG:
			case SupportedImageFormat.TIFF:
			case SupportedImageFormat.WMF:
				return true;
			default:
				return false;
			}
		}

		public Icon LoadIcon(string path)
		{
			try
				{
				if (!File.Exists(path))
					return null;
				using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
					return new Icon(ms);
				}
			catch
				{
				return null;
				}
		}

		/// <summary>
		/// Cuts a strip of square images, e.g. 14 icons of 24 pixels in a 336 x 24 picture.
		/// </summary>
		public ImageList LoadImageList(string path, int size)
		{
			return LoadImageList(path, size, size);
		}

		public ImageList LoadImageList(string path, int width, int height)
		{
			return CreateImageList(LoadImage(path, false), width, height);
		}

		/// <summary>
		/// Cuts a strip embedded in assembly under resourceName.
		/// </summary>
		public ImageList LoadImageList(string resourceName, int size, Assembly assembly)
		{
			try
				{
				Stream stream = assembly.GetManifestResourceStream(resourceName);
				if (stream == null)
					return null;
				return CreateImageList(Image.FromStream(stream), size, size);
				}
			catch
				{
				return null;
				}
		}

		private ImageList CreateImageList(Image strip, int width, int height)
		{
			if (strip == null)
				return null;

			ImageList imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(width, height);
			for (int x = 0; x + width <= strip.Width; x += width)
				{
				Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(bmp))
					g.DrawImage(strip, new Rectangle(0, 0, width, height), new Rectangle(x, 0, width, height), GraphicsUnit.Pixel);
				imageList.Images.Add(bmp);
				}
			strip.Dispose();
			return imageList;
		}

		/// <summary>
		/// Native code gets the path with the separators of this system (the code joins with backslashes).
		/// </summary>
		private static string FullPath(string path)
		{
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}
