using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Image thumbnail of the print selection: the number of copies to print and the turn of the
	/// picture on the page.
	/// </summary>
	public sealed class PrintThumbnail : ImageThumbnail
	{
		#region variables

		private int copies = 1;
		private int rotation = 0;
		private Font fntCopy = null;

		#endregion
		#region constructor

		public PrintThumbnail( string path, bool mouseEffect ) : base( path, mouseEffect ) { }

		public PrintThumbnail( bool mouseEffect ) : base( mouseEffect ) { }

		#endregion
		#region properties

		/// <summary>
		/// Copies to print; never below zero.
		/// </summary>
		public int Copies
		{
			get
			{
				return copies;
			}
			set
			{
				copies = Math.Max( 0, value );
				Invalidate();
			}
		}
		/// <summary>
		/// Font of the copies count drawn over the picture.
		/// </summary>
		public Font FntCopy
		{
			get
			{
				return fntCopy;
			}
			set
			{
				fntCopy = value;
			}
		}
		/// <summary>
		/// Clockwise quarter turns of the picture (0-3).
		/// </summary>
		public int Rotation
		{
			get
			{
				return rotation;
			}
		}

		#endregion
		#region methods

		/// <summary>
		/// Turns the picture by 90 degrees clockwise.
		/// </summary>
		public void Rotate()
		{
			rotation = ( rotation + 1 ) % 4;
			if( Image != null )
			{
				Image _img = (Image)Image.Clone();
				_img.RotateFlip( RotateFlipType.Rotate90FlipNone );
				SetImage( _img, ImageSize.IsEmpty? Size.Empty : new Size( ImageSize.Height, ImageSize.Width ) );
			}
			Invalidate();
		}

		public override void LoadThumbnail()
		{
			if( State != ThumbnailState.None )
				return;
			base.LoadThumbnail();
			// a reloaded picture keeps the chosen turn
			if( Image != null )
			{
				for( int i = 0; i < rotation; i++ )
				{
					Image.RotateFlip( RotateFlipType.Rotate90FlipNone );
				}
				if( rotation % 2 == 1 && !ImageSize.IsEmpty )
					SetImage( Image, new Size( ImageSize.Height, ImageSize.Width ) );
			}
		}

		public override object Clone()
		{
			PrintThumbnail _pt = new PrintThumbnail( MouseEffect );
			Clone( (ImageThumbnail)_pt );
			_pt.copies = copies;
			_pt.rotation = rotation;
			_pt.fntCopy = fntCopy;
			return _pt;
		}

		#endregion
		#region painting

		protected override void OnPaint( PaintEventArgs pea )
		{
			if( ( ThumbnailControl == null ) || ( ThumbnailControl.ThumbnailPainter == null ) )
				return;
			ThumbnailControl.ThumbnailPainter.Paint( this, pea.Graphics );
		}

		#endregion
	}
}
