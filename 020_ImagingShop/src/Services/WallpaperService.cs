/*
 * Renders one source image into a bitmap the size of the screen, in one of four layouts, and
 * installs it as the desktop wallpaper. The Image setter hands over the picture. CreateWallpaper
 * draws it over a solid color onto a bitmap sized to the primary screen. SetWallpaper saves that
 * bitmap as a BMP under the common application data folder, writes the desktop registry values and
 * asks Windows to apply it. The image, the rendered bitmap and the shared ImageAttributes stay in
 * fields until FinalizeService disposes them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Pictures;

namespace ImagingShop.Services
{
	/// <summary>
	/// How the picture fills the screen; the order is that of the style list in the export wizard.
	/// </summary>
	public enum WallpaperStyle
	{
		Centered,
		Tiled,
		Stretched,
		Fit
	}

	public sealed class WallpaperService
	{
		#region field variables
		private const string PATH_WALLPAPERS	= @"\ImagingShop\Wallpapers\";
		private const int SPI_SETDESKWALLPAPER	= 20; 
		private const int SPIF_SENDCHANGE		= 0x2;

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int SystemParametersInfo (int uAction,int uParam,string lpvParam,int fuWinIni);

		private Image image;
		private Bitmap wallpaper;
		private ImageAttributes attr;
		#endregion

		#region properties
		public Image Image
		{
			set
			{
				// The service owns the assigned image and disposes the previous one; the already
				// rendered Wallpaper stays as it is until CreateWallpaper runs again.
				if (image != null) image.Dispose();
				image = value;
			}
		}
		public Bitmap Wallpaper
		{
			get { return wallpaper; }
		}
		public InterpolationMode Interpolation
		{
			get { return InterpolationMode.HighQualityBicubic; }
		}
		public ImageAttributes Attr
		{
			get { return attr; }
		}
		#endregion

		#region methods
		public WallpaperService()
		{
			attr = new ImageAttributes();
			// TileFlipXY keeps bicubic scaling from blending the area outside the picture into its
			// edges.
			attr.SetWrapMode(WrapMode.TileFlipXY);
		}
		public void SetWallpaper(WallpaperStyle style, Color color, string filename)
		{
			if (image == null) return;
			// A bitmap that was already rendered is saved as it is, so style and color only take
			// effect when nothing has been rendered yet.
			if (wallpaper == null)
				CreateWallpaper(style, color);
			string dir = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + PATH_WALLPAPERS;
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			dir += filename + ".bmp";
			if (File.Exists(dir))
				File.Delete(dir);
			// Saved through a FileStream, which maps the backslash path on every system.
			using (FileStream stream = new FileStream(dir, FileMode.Create))
				wallpaper.Save(stream, ImageFormat.Bmp);
			// The layout is already drawn into the screen-sized bitmap, so the same desktop values
			// are written for every style.
			SetDesktopRegistryKey("TileWallpaper", "0");
			SetDesktopRegistryKey("WallpaperStyle", "1");
			SetDesktopRegistryKey("Wallpaper", dir);
			int fi=SystemParametersInfo (SPI_SETDESKWALLPAPER,1,dir,2);
			// A zero result from SystemParametersInfo means Windows did not apply the change.
			if (fi==0) throw new Exception("Could not change wallpaper.");
		}
		public void CreateWallpaper(WallpaperStyle style, Color color)
		{
			if (image == null) return;
			if (wallpaper != null) wallpaper.Dispose();
			// The bitmap has no alpha channel, so pixels the image does not cover keep the fill
			// color.
			Size size = Screen.PrimaryScreen.Bounds.Size;
			wallpaper = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(wallpaper);
			g.InterpolationMode = Interpolation;
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			g.FillRectangle(new SolidBrush(color), new Rectangle(0, 0, wallpaper.Width, wallpaper.Height));
			if (style == WallpaperStyle.Tiled)
			{
				// Tile counts round up, so the last row and column are clipped at the edge: a
				// 500-pixel-wide image on a 1920-pixel screen gives 3.84, so 4 columns.
				for (int j = 0; j < Math.Ceiling((double)wallpaper.Height / image.Height); j++)
					for (int i = 0; i < Math.Ceiling((double)wallpaper.Width / image.Width); i++)
						g.DrawImage(image, new Rectangle(i * rect.Width, j * rect.Height, rect.Width, rect.Height), 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, attr);
			}
			else
			{
				Rectangle r = Rectangle.Empty;
				switch (style)
				{
					case WallpaperStyle.Centered:
						// Halving by shift centers the image: 800x600 on 1920x1080 sits at (560,
						// 240). A larger image gets negative offsets and is cropped on both sides.
						r = new Rectangle((wallpaper.Width - image.Width) >> 1, (wallpaper.Height - image.Height) >> 1, image.Width, image.Height);
						break;
					case WallpaperStyle.Stretched:
						r = new Rectangle(0, 0, wallpaper.Width, wallpaper.Height);
						break;
					case WallpaperStyle.Fit:
						Size s = IsotropicSize.GetIsotropicSize(rect.Size, wallpaper.Size, true);
						r = new Rectangle((wallpaper.Width - s.Width) >> 1, (wallpaper.Height - s.Height) >> 1, s.Width, s.Height);
						break;
				}
				g.DrawImage(image, r, rect.X, rect.Y, rect.Width, rect.Height, GraphicsUnit.Pixel, attr);
			}
			g.Dispose();
		}
		/// <summary>
		/// After this call, image and wallpaper are null, so SetWallpaper and CreateWallpaper
		/// return early.
		/// </summary>
		public void FinalizeService()
		{
			attr.Dispose();
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
			if (wallpaper != null)
			{
				wallpaper.Dispose();
				wallpaper = null;
			}
		}
		private void SetDesktopRegistryKey(string keyName, string val)
		{
			// Created when missing, as in a registry that is not Windows' own (Mono's).
			Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop");
			rKey.SetValue(keyName, val);
			rKey = null;
		}
		#endregion
	}
}
