/*
 * Represents a folder in the thumbnail view, reading album data such as caption, author, date and
 * mask settings, and builds a small mask image to draw with it. The path constructor reads the
 * album information at once. LoadThumbnail runs only from the unloaded state and rereads that
 * information when LoadInfo is set. It then either picks a preview image from the folder or loads
 * a named mask file, shrinking anything larger than MASK_WIDTH by MASK_HEIGHT. Any exception while
 * loading sets the LoadedWrong state, and painting is handed to the owning control's painter.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ViewerControls;
using Pictures;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Custom directory thumbnail for SmallImageControl
	/// </summary>
	public sealed class DirectoryThumbnail : Thumbnail
	{
		#region constants, variables

		/// <summary>
		/// Mask area in pixels. LoadThumbnail keeps mask images that already fit within MASK_WIDTH
		/// by MASK_HEIGHT and scales larger ones down.
		/// </summary>
		public const int MASK_X = 8;
		public const int MASK_Y = 13;
		public const int MASK_WIDTH = 119;
		public const int MASK_HEIGHT = 80;

		private bool isAlbum = false;
		private DateTime albumLastWriteTime = DateTime.MinValue;
		private string caption = "";
		private string author = "";
		private bool hasDateAlbum = false;
		private DateTime dateAlbum = DateTime.MinValue;
		private DateTime date = DateTime.MinValue;
		private string description = "";
		private MaskType maskType = MaskType.None;
		private string maskFile = "";
		private bool specificPreview = false;
		private string previewFile = "";
		private bool isEnlisted = false;
		/// <summary>
		/// When true, LoadThumbnail rereads the album information before loading the image, and a
		/// failed reread stops the load.
		/// </summary>
		private bool loadInfo = true;

		#endregion
		#region constructor

		/// <summary>
		/// Album information is read here already, so the LoadedWrong state can be set before
		/// LoadThumbnail is ever called.
		/// </summary>
		public DirectoryThumbnail( string path, bool mouseEffect ) : base( mouseEffect )
		{
			Path = path;
			LoadDirectoryAlbumInfo();
		}

		/// <summary>
		/// Leaves Path unset and reads nothing. Clone uses this constructor and copies the fields
		/// afterwards.
		/// </summary>
		public DirectoryThumbnail( bool mouseEffect ) : base( mouseEffect ) { }

		#endregion
		#region properties

		public bool IsAlbum
		{
			get
			{
				return isAlbum;
			}
			set
			{
				isAlbum = value;
			}
		}
		public DateTime AlbumLastWriteTime
		{
			get
			{
				return albumLastWriteTime;
			}
		}
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}
		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				author = value;
			}
		}
		public bool HasDateAlbum
		{
			get
			{
				return hasDateAlbum;
			}
			set
			{
				hasDateAlbum = value;
			}
		}
		public DateTime DateAlbum
        {
            get
            {
                return dateAlbum;
            }
			set
			{
				dateAlbum = value;
			}
		}
		public DateTime Date
        {
            get
            {
				return date;
            }
			set
			{
				date = value;
			}
        }
		public MaskType MaskType 
      	{
           	get
           	{
				return maskType;
           	}
			set
			{
				maskType = value;
			}
		}
		public string MaskFile
        {
           	get
           	{
				return maskFile;
           	}
			set
			{
				maskFile = value;
			}
		}
		public string PreviewFile
        {
           	get
           	{
				return previewFile;
           	}
			set
			{
				previewFile = value;
			}
		}
		public bool IsEnlisted
		{
			get
			{
				return isEnlisted;
			}
			set
			{
				isEnlisted = value;
			}
		}
		public bool LoadInfo
		{
			get
			{
				return loadInfo;
			}
			set
			{
				loadInfo = value;
			}
		}

		#endregion
		#region methods

		/// <summary>
		/// Get two text lines
		/// </summary>
		public string[] GetLines()
		{
			// lines
			string[] astrLines = new string[2];
			// file/directory name
			astrLines[0] = ( caption != "" )? caption : System.IO.Path.GetFileName( Path );
			// album/directory date
			astrLines[1] = ( hasDateAlbum )? dateAlbum.ToLongDateString() : date.ToLongDateString();
			// return
			return astrLines;
		}

		/// <summary>
		/// Load directory album info
		/// </summary>
		/// <returns>True, if successful loaded</returns>
		private bool LoadDirectoryAlbumInfo()
		{
			// default unknown info
			caption = "";
			// Each call first resets the album fields, so a folder whose album no longer loads
			// does not keep an old caption, mask or preview. The date field is overwritten just
			// below.
			author = "";
			hasDateAlbum = false;
			description = "";
			maskType = MaskType.None;
			maskFile = "";
			specificPreview = false;
			previewFile = "";
			isEnlisted = false;
			// load directory album info
			try
			{
				// individ information
				FileInfo _fi = new FileInfo( Path, true );
				date = _fi.CreationTime;
				isAlbum = _fi.IsAlbum;
				// album information
				if( isAlbum )
				{
					AlbumInfo _ai = new AlbumInfo( Path );
					// isAlbum is replaced by the load result. A folder flagged as an album whose
					// album data fails to load is then treated as a plain folder with the reset
					// defaults.
					isAlbum = _ai.Load();
					if( isAlbum )
					{
						// caption
						albumLastWriteTime = _ai.LastWriteTime;
						caption = _ai.Caption;
						author = _ai.Author;
						hasDateAlbum = _ai.HasDate;
						if( hasDateAlbum )
							dateAlbum = _ai.Date;
						description = _ai.Description;
						maskType = _ai.MaskType;
						maskFile = _ai.MaskFile;
						specificPreview = _ai.SpecificPreview;
						previewFile = _ai.PreviewFile;
					}
					else
					{
						caption = "";
						isEnlisted = false;
					}
				}
			}
			catch
			{
				// set unloaded wrong state
				State = ThumbnailState.LoadedWrong;
				// not successful
				return false;
			}
			// successful
			return true;
		}

		/// <summary>
		/// Load thumbnail
		/// </summary>
		public override void LoadThumbnail()
		{
			// only in default (unloaded) state
			if( State != ThumbnailState.None )
				return;
			// load directory album info
			if( loadInfo && !LoadDirectoryAlbumInfo() )
				return;
			// load thumbnail image
			try
			{
				// load mask image
				if( ( maskType != MaskType.None ) )
				{
					System.Drawing.Image _img = null;
					// Preview masks come from the folder's own images. If previewFile is null, the
					// code falls through to the named mask file branch instead.
					if( maskType == MaskType.Preview && ( previewFile != null ) )
					{
						// file to preview
						string _maskFile = null;
						// With a specific preview, an empty file name means no image. Otherwise
						// one image file from the folder is picked at random.
						if( specificPreview )
						{
							// preview file
							if( previewFile == "" )
								_maskFile = null; 
							else
								_maskFile = Path + "\\" + previewFile; 
						}
						else
						{
							// random image in album
							ImageFileService _ifs = new ImageFileService();
							// list all files
							string[] _astrFile = null;
							_ifs.GetImageFiles( Path, false, ref _astrFile );
							// A null or empty file list leaves no preview image.
							if( ( _astrFile == null ) || ( _astrFile.Length == 0 ) )
							{
								// any image file
								_maskFile = null;
							}
							else
							{
								// all wright
								_maskFile = _astrFile[new Random().Next( _astrFile.Length - 1 )];
							}
							// free service
							_ifs = null;
						}
						// thumbnail loading
						if( ( _maskFile != null ) && System.IO.File.Exists( _maskFile ) )
							ThumbnailService.LoadThumbnail( ref _img, _maskFile, new Size( MASK_WIDTH, MASK_HEIGHT ) );
					}
					else if( ( maskFile != null ) && ( maskFile != "" ) )
					{
						// Named masks are read from the Masks folder under the application's
						// startup directory.
						string _maskFile = System.Windows.Forms.Application.StartupPath + "\\Masks\\\\" + maskFile;
						_img = SafeLoader.LoadImage( _maskFile, true );
					}
					// error resize image, load fully image
					if( _img == null ) 
						image = null;
					else if( ( _img.Width <= MASK_WIDTH ) && ( _img.Height <= MASK_HEIGHT ) )
						image = _img;
					else
					{
						// Images larger than the mask area are redrawn at the size IsotropicSize
						// returns. A 100x80 image is kept as is, while a 240x80 image exceeds the
						// width and is redrawn.
						Size _size = IsotropicSize.GetIsotropicSize( _img.Size, new Size( MASK_WIDTH, MASK_HEIGHT ), false );
						image = new Bitmap( _size.Width, _size.Height );
						Graphics _gr = Graphics.FromImage( image );
						_gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
						_gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
						_gr.DrawImage( _img, new Rectangle( 0, 0, _size.Width, _size.Height ), 0, 0, _img.Width, _img.Height, GraphicsUnit.Pixel, ThumbnailControl.Attr );
						// The source image is disposed only in this branch. An image that already
						// fit becomes image itself and must stay alive.
						_img.Dispose();
						_gr.Dispose();
					}
				}
			}
			catch
			{
				// set unloaded wrong state
				State = ThumbnailState.LoadedWrong;
				// not successful
				return;
			}
			// set loaded state
			State = ThumbnailState.Loaded;
		}

		/// <summary>
		/// Clone yourself
		/// </summary>
		public override object Clone()
		{
			// Copies the base thumbnail state through Clone(Thumbnail) and then the album fields
			// listed below. The mask file, preview settings and albumLastWriteTime keep their
			// defaults in the copy.
			DirectoryThumbnail _dt = new DirectoryThumbnail( MouseEffect );
			Clone( (Thumbnail)_dt );
			_dt.isAlbum = isAlbum;
			_dt.caption = caption;
			_dt.author = author;
			_dt.hasDateAlbum = hasDateAlbum;
			_dt.dateAlbum = dateAlbum;
			_dt.date = date;
			_dt.description = description;
			_dt.maskType = maskType;
			_dt.isEnlisted = isEnlisted;
			_dt.loadInfo = loadInfo;
			return _dt;
		}

		#endregion
		#region painting

		/// <summary>
		/// Draws nothing until the thumbnail belongs to a control that has a painter.
		/// </summary>
		protected override void OnPaint( PaintEventArgs pea ) 
		{
			// no painter
			if( ( ThumbnailControl == null ) || ( ThumbnailControl.ThumbnailPainter == null ) )
				return;
			// use painter
			ThumbnailControl.ThumbnailPainter.Paint( this, pea.Graphics );
		}

		#endregion
	}
}
