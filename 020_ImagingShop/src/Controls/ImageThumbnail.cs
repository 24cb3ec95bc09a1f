using System;
using System.Drawing;
using System.Windows.Forms;

using AppInfo;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Image file thumbnail. Loading it stores the file's metadata (with the thumbnail) in the
	/// catalogue when the metadata are new or changed.
	/// </summary>
	public class ImageThumbnail : Thumbnail
	{
		#region constants, variables

		/// <summary>
		/// Tags of the real image size: image width/height and EXIF pixel dimensions.
		/// </summary>
		private const int TAG_IMAGE_WIDTH = 0x100;
		private const int TAG_IMAGE_HEIGHT = 0x101;
		private const int TAG_EXIF_IMAGE_WIDTH = 0xA002;
		private const int TAG_EXIF_IMAGE_HEIGHT = 0xA003;

		private MetadataCollection metadata = null;
		private Size imageSize = Size.Empty;
		private bool drawText = true;

		#endregion
		#region constructor

		public ImageThumbnail( string path, bool mouseEffect ) : base( mouseEffect )
		{
			Path = path;
		}

		public ImageThumbnail( bool mouseEffect ) : base( mouseEffect ) { }

		#endregion
		#region properties

		/// <summary>
		/// Metadata of the file; loaded by LoadThumbnail when not given.
		/// </summary>
		public MetadataCollection Metadata
		{
			get
			{
				return metadata;
			}
			set
			{
				metadata = value;
			}
		}
		/// <summary>
		/// Size of the real image, empty while unknown.
		/// </summary>
		public Size ImageSize
		{
			get
			{
				return imageSize;
			}
		}
		public bool IsRaw
		{
			get
			{
				return RawService.IsRaw( Path );
			}
		}
		/// <summary>
		/// False when the painter must not draw the caption of the image part.
		/// </summary>
		public bool DrawText
		{
			get
			{
				return drawText;
			}
			set
			{
				drawText = value;
			}
		}

		#endregion
		#region methods

		/// <summary>
		/// Caption lines by the control's caption format.
		/// </summary>
		public virtual string[] GetLines()
		{
			return GetLines( ( ThumbnailControl != null )? ThumbnailControl.CaptionTextImage : BrowserControl.DEFAULT_CAPTION_TEXT_IMAGE );
		}

		/// <summary>
		/// Text lines of the metadata formatted by strfmt (see MetadataCollection.ToString).
		/// </summary>
		public string[] GetLines( string strfmt )
		{
			if( strfmt == null )
				return null;
			string text = ( metadata == null )? System.IO.Path.GetFileName( Path ) : metadata.ToString( strfmt );
			return text.Split( new string[] { "\r\n", "\n" }, StringSplitOptions.None );
		}

		/// <summary>
		/// Load thumbnail and store new or changed metadata in the catalogue.
		/// </summary>
		public override void LoadThumbnail()
		{
			// only in default (unloaded) state
			if( State != ThumbnailState.None )
				return;
			Image _img = null;
			try
			{
				// metadata of a file the loader has not read
				if( metadata == null )
				{
					MetadataCollection _tags = MetadataService.LoadMetadata( Path );
					new MetadataLoader().SetImportantTags( _tags, Path );
					_tags.Action = MetadataCollectionAction.Add;
					metadata = _tags;
				}
				Size _size = new Size( 128, 96 );
				if( ThumbnailControl != null && ThumbnailControl.ThumbnailPainter != null )
					_size = new Size( ThumbnailControl.ThumbnailPainter.ThumbnailImageWidth, ThumbnailControl.ThumbnailPainter.ThumbnailImageHeight );
				ThumbnailService.LoadThumbnail( ref _img, Path, metadata, _size );
				imageSize = GetImageSize( metadata );
				if( imageSize.IsEmpty && _img != null && _img.Width < _size.Width && _img.Height < _size.Height )
					imageSize = _img.Size;
				// the catalogue gets new and changed rows here
				if( metadata.Action != MetadataCollectionAction.None && MainClass.DBService != null )
					MainClass.DBService.UpdateMetadata( metadata );
			}
			catch
			{
				if( _img != null )
					_img.Dispose();
				State = ThumbnailState.LoadedWrong;
				return;
			}
			image = _img;
			State = ( _img == null )? ThumbnailState.LoadedWrong : ThumbnailState.Loaded;
		}

		private static Size GetImageSize( MetadataCollection tags )
		{
			MetadataTag w = tags.GetTag( (TagKey)TAG_IMAGE_WIDTH );
			MetadataTag h = tags.GetTag( (TagKey)TAG_IMAGE_HEIGHT );
			if( w == null || h == null )
			{
				w = tags.GetTag( (TagKey)TAG_EXIF_IMAGE_WIDTH );
				h = tags.GetTag( (TagKey)TAG_EXIF_IMAGE_HEIGHT );
			}
			if( w == null || h == null )
				return Size.Empty;
			try
			{
				return new Size( Convert.ToInt32( w.Data ), Convert.ToInt32( h.Data ) );
			}
			catch
			{
				return Size.Empty;
			}
		}

		/// <summary>
		/// Sets the image of a thumbnail made from a bitmap (not from a file).
		/// </summary>
		protected void SetImage( Image img, Size realSize )
		{
			Image _old = image;
			image = img;
			imageSize = realSize;
			if( _old != null && _old != img )
				_old.Dispose();
		}

		/// <summary>
		/// Copies the values of this thumbnail into the given clone.
		/// </summary>
		protected void Clone( ImageThumbnail thumbnail )
		{
			Clone( (Thumbnail)thumbnail );
			thumbnail.metadata = ( metadata == null )? null : (MetadataCollection)metadata.Clone();
			if( metadata != null )
				thumbnail.metadata.Action = metadata.Action;
			thumbnail.imageSize = imageSize;
			thumbnail.drawText = drawText;
		}

		/// <summary>
		/// Clone yourself
		/// </summary>
		public override object Clone()
		{
			ImageThumbnail _it = new ImageThumbnail( MouseEffect );
			Clone( _it );
			return _it;
		}

		#endregion
		#region painting

		protected override void OnPaint( PaintEventArgs pea )
		{
			// no painter
			if( ( ThumbnailControl == null ) || ( ThumbnailControl.ThumbnailPainter == null ) )
				return;
			ThumbnailControl.ThumbnailPainter.Paint( this, pea.Graphics );
		}

		#endregion
	}
}
