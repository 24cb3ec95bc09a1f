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
	/// Custom file thumbnail
	/// </summary>
	public sealed class FileThumbnail : Thumbnail 
	{
		#region variables

		/// <summary>
		/// Stays MinValue and -1 until LoadThumbnail succeeds.
		/// </summary>
		private DateTime fileDate = DateTime.MinValue;
		private long fileSize = -1;

		#endregion
		#region constructor

		public FileThumbnail( string path, bool mouseEffect ) : base( mouseEffect )
		{
			Path = path;
		}

		public FileThumbnail( bool mouseEffect ) : base( mouseEffect ) { }

		#endregion
		#region methods

		/// <summary>
		/// Get two text lines
		/// </summary>
		public string[] GetLines()
		{
			// lines
			string[] astrLines = new string[2];
			// file name
			astrLines[0] = System.IO.Path.GetFileNameWithoutExtension( Path );
			// file size
			astrLines[1] = RawSize.GetRawSize( fileSize );
			// return
			return astrLines;
		}

		/// <summary>
		/// Load thumbnail
		/// </summary>
		public override void LoadThumbnail()
		{
			// only in default (unloaded) state
			if( State != ThumbnailState.None )
				return;
			// load thumbnail image
			try
			{
				// information
				System.IO.FileInfo _fi = new System.IO.FileInfo( Path );
				fileDate = _fi.CreationTime;
				fileSize = _fi.Length;
				// icon
				FileIconService.EnumIcon( Path );
			}
			catch
			{
				// set unloaded wrong state
				State = ThumbnailState.LoadedWrong;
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
			FileThumbnail _ft = new FileThumbnail( MouseEffect );
			Clone( (Thumbnail)_ft );
			_ft.fileDate = fileDate;
			_ft.fileSize = fileSize;
			return _ft;
		}
		#endregion
		#region painting

		protected override void OnPaint( PaintEventArgs pea ) 
		{
			// no painter
			if( ( ThumbnailControl == null ) || ( ThumbnailControl.ThumbnailPainter == null ) )
				return;
			// use painter
			lock( ThumbnailControl.Thumbnails )
			{
				ThumbnailControl.ThumbnailPainter.Paint( this, pea.Graphics );
			}
		}

		#endregion
	}
}
