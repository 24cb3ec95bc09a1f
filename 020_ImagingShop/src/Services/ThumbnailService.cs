namespace ImagingShop.Services
{
	using System;
	using Pictures;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using AppInfo;
	using ViewerControls;
	using System.Reflection;

	/// <summary>
	///		This service allows to set thumbnail for the current image.
	/// </summary>
	public sealed class ThumbnailService
	{
		#region Consts

		public const int				TAG_IMAGE_XRESOLUTION		= 0x11A;		// EXIF Tag for horizontal resolution
		public const int				TAG_IMAGE_YRESOLUTION		= 0x11B;		// EXIF Tag for vertical resolution
		public const int				TAG_THUMBNAIL_DATA			= 0x501B;		// EXIF Tag for thumbnail bytes array
		private const int				TAG_THUMBNAIL_COMPRESSION	= 0x5023;		// EXIF Tag for thumbnail compression
		private const int				TAG_SOFTWARE				= 0x131;		// EXIF Tag extra software used
		private const int				TAG_IMAGE_WIDTH				= 0x100;		// Tag for image width
		private const int				TAG_IMAGE_HEIGHT			= 0x101;		// Tag for image height
		private const int				TAG_ROW_SIZE				= 0xB010;		// Tag for metadata row size
		private const string			SOFTWARE_USED				= "Fenviria ImagingShop";					// Extra Software used in EXIF tags

		#endregion

		#region Metadata saving methods

		/// <summary>
		///		Saves a thumbnail data in the input image EXIF tags.
		/// </summary>
		/// <param name="input"></param>
		public void SaveThumbnailInExif(PropertyItem[] propertyItems, SizeF resolution, Image input)
		{
			// A GDI+ that keeps no property items on a new bitmap (libgdiplus) saves the picture
			// without them.
			try
			{
			// Save the original EXIF
			if(propertyItems != null && propertyItems.Length != 0)
				foreach(PropertyItem fileProperty in propertyItems)
					input.SetPropertyItem(fileProperty);

			// Fits the thumbnail into 128 by 96 keeping the aspect ratio.
			Size					size						= IsotropicSize.GetIsotropicSize(input.Size, new Size(128, 96), false);
			Bitmap					tn							= new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
			Graphics				g							= Graphics.FromImage(tn);
			g.InterpolationMode									= InterpolationMode.HighQualityBicubic;
			g.PixelOffsetMode									= PixelOffsetMode.HighQuality;
			g.DrawImage(input, new Rectangle(0,0,size.Width,size.Height), 0,0, input.Width,input.Height, GraphicsUnit.Pixel);
			g.Dispose();

			// The embedded JPEG serves as a source of ready-made property items, since a
			// PropertyItem cannot be constructed directly; each one is reused and its value
			// replaced.
			Stream					st							= Assembly.GetAssembly(typeof(LosslessRewriter)).GetManifestResourceStream("ViewerControls.Resources.Decoy.jpg");
			Image					img							= Image.FromStream(st);
			// libgdiplus reads no property items from a stream: without the decoy's, no thumbnail.
			if(img.PropertyIdList.Length == 0)
			{
				img.Dispose();
				tn.Dispose();
				return;
			}

			PropertyItem			item						= img.GetPropertyItem(TAG_THUMBNAIL_COMPRESSION);
			input.SetPropertyItem(item);

			item										= img.GetPropertyItem(TAG_THUMBNAIL_DATA);
			using(MemoryStream		ms							= new MemoryStream())
			{
				tn.Save(ms, ImageFormat.Jpeg);
				// Len must match the new byte count, or the stored tag would not match its data.
				item.Len								= (int)ms.Length;
				item.Value								= ms.ToArray();
				ms.Close();
			}
			input.SetPropertyItem(item);

			// An empty resolution keeps whatever resolution tags were copied from propertyItems.
			if(!resolution.IsEmpty)
			{
				item										= img.GetPropertyItem(TAG_IMAGE_XRESOLUTION);
				ExifService.SetRational(resolution.Width, item);
				input.SetPropertyItem(item);

				item										= img.GetPropertyItem(TAG_IMAGE_YRESOLUTION);
				ExifService.SetRational(resolution.Height, item);
				input.SetPropertyItem(item);
			}


			item										= img.GetPropertyItem(TAG_SOFTWARE);
			string					strTag						= SOFTWARE_USED + " 1.32";
			// ASCII gives one byte per character, so the length equals the string length, with no
			// terminating zero written.
			item.Len									= System.Text.Encoding.ASCII.GetByteCount(strTag);
			item.Value									= new byte[item.Len];
			System.Text.Encoding.ASCII.GetEncoder().GetBytes(strTag.ToCharArray(), 0, strTag.Length, item.Value, 0, true);
			input.SetPropertyItem(item);

			img.Dispose();
			tn.Dispose();
			}
			catch(NotSupportedException)
			{
			}
		}

		/// <summary>
		///		Loads the thumbnail into the input image from the path.
		/// </summary>
		/// <param name="image"></param>
		/// <param name="path"></param>
		/// <param name="thumbSize"></param>
		public static void LoadThumbnail(ref Image image, string path, Size thumbSize)
		{
			MetadataCollection		tags						= MetadataService.LoadMetadata(path);
			LoadThumbnail(ref image, path, tags, thumbSize);
		}
				
		/// <summary>
		///		Loads the thumbnail into the input image from the path.
		/// </summary>
		/// <param name="image"></param>
		/// <param name="path"></param>
		/// <param name="thumbSize"></param>
		public static void LoadThumbnail(ref Image image, string path, MetadataCollection tags, Size thumbSize)
		{
			if(tags == null)
				return;

			Bitmap					bmp							= null;
			Size					realSize					= Size.Empty;

			// Create from Thumbnail
			if(tags.ContainsTag((TagKey)TAG_THUMBNAIL_DATA))
			{
				int					width, height;

				if(tags.ContainsTag((TagKey)TAG_IMAGE_WIDTH) && tags.ContainsTag((TagKey)TAG_IMAGE_HEIGHT))
				{
					width										= Convert.ToInt32(tags.GetTag((TagKey)TAG_IMAGE_WIDTH).Data);
					height										= Convert.ToInt32(tags.GetTag((TagKey)TAG_IMAGE_HEIGHT).Data);
					realSize									= new Size(width, height);
				}

				MetadataTag			tag							= tags.GetTag((TagKey)TAG_THUMBNAIL_DATA);
				MemoryStream		st							= null;
				
				try
				{
					st											= new MemoryStream((byte[])tag.Data);

					bmp											= (Bitmap)Bitmap.FromStream(st, false, false);
					// A stored thumbnail smaller than the requested size in both directions is
					// discarded and rebuilt, unless the real image is known to be no larger, in
					// which case the small one is already full size.
					if(bmp.Width < thumbSize.Width && bmp.Height < thumbSize.Height &&
						(realSize.IsEmpty || (!realSize.IsEmpty && (realSize.Width > bmp.Width || realSize.Height > bmp.Height))))
					{
						bmp.Dispose();
						bmp										= null;
						// Removing the tag makes the later step store the rebuilt thumbnail.
						tags.RemoveTag((TagKey)TAG_THUMBNAIL_DATA);
					}
					else
					{
						bmp.Dispose();

						// The first decode skipped validation only to read the size; the stream is
						// rewound, decoded again and copied into the image returned.
						st.Seek(0, SeekOrigin.Begin);
						using(Image		decoded						= Bitmap.FromStream(st))
							image								= new Bitmap(decoded);
					}
				}																			// try
				catch
				{
					if(bmp != null)
						bmp.Dispose();
					bmp											= null;
				}																			// catch
				finally
				{
					if(st != null)
						st.Close();

				}																			// finally
			}																				// if

			// Neither other options nor regular TN
			if(bmp == null)																	// load image from the file path and then crate TN
			{
				try
				{

					if(RawService.IsRaw(path))
					{
						RawService			raw					= new RawService();
						string				tiffPath			= "";
						// Raw files are first converted to a temporary TIFF, which is deleted once
						// loaded.
						if(raw.CreateThumbnail(path, ref tiffPath))
						{
							bmp									= (Bitmap)SafeLoader.LoadImage(tiffPath, true);
							File.Delete(tiffPath);
						}
					}
					else
						bmp										= (Bitmap)SafeLoader.LoadImage(path, true);
				}																			//try
				catch
				{
					if(bmp != null)
						bmp.Dispose();
					bmp											= null;
				}

				if(bmp == null)
					image										= null;
				else if(bmp.Width <= thumbSize.Width && bmp.Height <= thumbSize.Height)
					image										= bmp;
				else
				{
					Size				size					= IsotropicSize.GetIsotropicSize(bmp.Size, thumbSize, false);
					// Very narrow or flat images can round a side down to zero, which Bitmap
					// rejects, so each side is kept at least 1.
					if(size.Width == 0)
						size.Width								= 1;
					if(size.Height == 0)
						size.Height								= 1;
					image										= new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
					Graphics			g						= Graphics.FromImage(image);
					g.InterpolationMode							= InterpolationMode.HighQualityBicubic;
					g.PixelOffsetMode							= PixelOffsetMode.HighQuality;
					g.DrawImage(bmp, new Rectangle(new Point(0,0), size), 0,0, bmp.Width,bmp.Height, GraphicsUnit.Pixel);
					g.Dispose();
					bmp.Dispose();
				}
			}																				// if

			// Update the file with thumbnail if inserted
			if(image != null && !tags.ContainsTag((TagKey)TAG_THUMBNAIL_DATA))
			{
				MemoryStream			st						= new MemoryStream();
				PictureIOService		ioService				= new PictureIOService();

				ioService.SaveThumbnail(image, st);
				ioService										= null;
				tags.SetTag((TagKey)TAG_THUMBNAIL_DATA, TagDBType.BLOB, st.ToArray());
				// The row size is recomputed after the blob is added, since it depends on the tags
				// now present.
				tags.SetTag((TagKey)TAG_ROW_SIZE, TagDBType.INTEGER, MetadataService.GetRowSize(tags));
				st.Close();
				tags.Action										= MetadataCollectionAction.Update;				
			}																				// if

			// The real size is only known when a stored thumbnail was examined; this adds it to
			// the tags when missing.
			if(!realSize.IsEmpty)
				if(!tags.ContainsTag((TagKey)TAG_IMAGE_WIDTH) || !tags.ContainsTag((TagKey)TAG_IMAGE_HEIGHT))
				{
					tags.SetTag((TagKey)TAG_IMAGE_WIDTH, TagDBType.INTEGER, realSize.Width);
					tags.SetTag((TagKey)TAG_IMAGE_HEIGHT, TagDBType.INTEGER, realSize.Height);
					tags.Action										= MetadataCollectionAction.Update;
				}
		}

		#endregion
	}
}
