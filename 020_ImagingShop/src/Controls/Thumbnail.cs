using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	/// <summary>
	/// One tile of the ThumbnailControl: a file system item (directory, image or other file)
	/// painted by the control's ThumbnailPainter. The mouse and drag events of the tile are
	/// handed on to the ThumbnailControl, which keeps the selection.
	/// </summary>
	public abstract class Thumbnail : Control, ICloneable
	{
		#region variables

		private string path = "";
		private bool mouseEffect;
		private bool mouseOverEffect = false;
		private bool selected = false;
		private bool isCut = false;
		private ThumbnailState state = ThumbnailState.None;
		private ThumbnailControl thumbnailControl = null;

		/// <summary>
		/// The loaded thumbnail image; null until LoadThumbnail sets it.
		/// </summary>
		protected Image image = null;

		#endregion
		#region constructor

		protected Thumbnail( bool mouseEffect )
		{
			this.mouseEffect = mouseEffect;
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true );
			// the control keeps the focus, so the painters can show its focused selection
			SetStyle( ControlStyles.Selectable, false );
			TabStop = false;
			AllowDrop = true;
		}

		#endregion
		#region properties

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}
		public bool MouseEffect
		{
			get
			{
				return mouseEffect;
			}
		}
		/// <summary>
		/// True while the mouse is over a thumbnail made with mouse effect.
		/// </summary>
		public bool MouseOverEffect
		{
			get
			{
				return mouseOverEffect;
			}
		}
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				if( selected == value )
					return;
				selected = value;
				Invalidate();
			}
		}
		public bool IsCut
		{
			get
			{
				return isCut;
			}
			set
			{
				if( isCut == value )
					return;
				isCut = value;
				Invalidate();
			}
		}
		public ThumbnailState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}
		public Image Image
		{
			get
			{
				return image;
			}
		}
		public ThumbnailControl ThumbnailControl
		{
			get
			{
				return thumbnailControl;
			}
			set
			{
				thumbnailControl = value;
			}
		}

		#endregion
		#region methods

		/// <summary>
		/// Load the thumbnail image and information; runs in the loader thread of the control.
		/// </summary>
		public abstract void LoadThumbnail();

		/// <summary>
		/// Drops the loaded image, so that the next updating loads the thumbnail again.
		/// </summary>
		public virtual void RefreshThumbnail()
		{
			Image _img = image;
			image = null;
			state = ThumbnailState.None;
			if( _img != null )
				_img.Dispose();
		}

		public abstract object Clone();

		/// <summary>
		/// Copy the base values into the given clone.
		/// </summary>
		protected void Clone( Thumbnail thumbnail )
		{
			thumbnail.path = path;
			thumbnail.state = state;
			thumbnail.isCut = isCut;
			thumbnail.image = ( image == null )? null : (Image)image.Clone();
			thumbnail.Size = Size;
		}

		public override string ToString()
		{
			return System.IO.Path.GetFileName( path );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && image != null )
			{
				image.Dispose();
				image = null;
			}
			base.Dispose( disposing );
		}

		#endregion
		#region events handed on to the control

		protected override void OnMouseEnter( EventArgs ea )
		{
			base.OnMouseEnter( ea );
			if( mouseEffect )
			{
				mouseOverEffect = true;
				Invalidate();
			}
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnMouseEnter( this );
		}

		protected override void OnMouseLeave( EventArgs ea )
		{
			base.OnMouseLeave( ea );
			if( mouseOverEffect )
			{
				mouseOverEffect = false;
				Invalidate();
			}
		}

		protected override void OnMouseDown( MouseEventArgs mea )
		{
			base.OnMouseDown( mea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnMouseDown( this, mea );
		}

		protected override void OnMouseMove( MouseEventArgs mea )
		{
			base.OnMouseMove( mea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnMouseMove( this, mea );
		}

		protected override void OnMouseUp( MouseEventArgs mea )
		{
			base.OnMouseUp( mea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnMouseUp( this, mea );
		}

		protected override void OnDoubleClick( EventArgs ea )
		{
			base.OnDoubleClick( ea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnDoubleClick( this );
		}

		protected override void OnDragOver( DragEventArgs dea )
		{
			base.OnDragOver( dea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnDragOver( this, dea );
		}

		protected override void OnDragDrop( DragEventArgs dea )
		{
			base.OnDragDrop( dea );
			if( thumbnailControl != null )
				thumbnailControl.ThumbnailOnDragDrop( this, dea );
		}

		#endregion
	}
}
