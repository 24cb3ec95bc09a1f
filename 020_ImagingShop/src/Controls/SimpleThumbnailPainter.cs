/*
 * Draws thumbnail cells in a plain style. Each Paint overload picks a background brush and border
 * pen from the selection, focus and hover state. It then centres an image in the area formed by
 * the thumbnail image size plus a 6-pixel margin on every side, and draws the caption through
 * DrawText when the control allows it. CreateTools builds every brush and pen from the palette,
 * and each weaker selection tier is mixed from the tier above it. SetThumbnailSize reports the
 * resulting cell dimensions to the control. Print and filter thumbnails are first painted as image
 * thumbnails, then overlaid with a copy count or a plugin icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using CommandInterface;
using Pictures;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Sealed painter; apart from the constants, all of its state (palette, tools, image width and
	/// height) comes from the base class.
	/// </summary>
	public sealed class SimpleThumbnailPainter : ThumbnailPainter
	{
		public const string NAME = "SimpleThumbnailPainter";
		public const string DISPLAYNAME = "Simple";

		/// <summary>
		/// Lower bound for the image width: the constructor raises smaller requests to this value,
		/// and MinThumbnailImageWidth reports it.
		/// </summary>
		private const int MIN_THUMBNAIL_IMAGE_WIDTH = 56;
		private const int SPACING = 6;

		#region Properties (5)

		/// <summary>
		/// Width of the image area with its 6-pixel margin on both sides, e.g. an image width of
		/// 100 gives 112; it is used to centre images and as the cell width.
		/// </summary>
		private int ImageBorderWidth { get { return 6 + this.thumbImageWidth + 6; } }
		/// <summary>
		/// Same as ImageBorderWidth for the height, so it is always 12 more than thumbImageHeight.
		/// </summary>
		private int ImageBorderHeight { get { return 6 + this.thumbImageHeight + 6; } }

		public override string Name { get { return NAME; } }
		public override string DisplayName { get { return DISPLAYNAME; } }

		public override int MinThumbnailImageWidth { get { return MIN_THUMBNAIL_IMAGE_WIDTH; } }

		#endregion Properties

		#region Constructors (1)

		public SimpleThumbnailPainter(ThumbnailPalette pal, int thumbImageWidth, ThumbnailControl thumbnailCtrl) : base(pal, thumbnailCtrl)
		{
            // Clamps the request before the base class stores it, e.g. 40 becomes 56 and anything
            // above MAX_THUMBNAIL_IMAGE_WIDTH is lowered to that limit.
            thumbImageWidth = Math.Min(Math.Max(thumbImageWidth, MIN_THUMBNAIL_IMAGE_WIDTH), MAX_THUMBNAIL_IMAGE_WIDTH);
			SetThumbnailImageWidth(thumbImageWidth, thumbnailCtrl);
		}

		#endregion Constructors

		#region Methods (9)

		// Public Methods (9) 

		public override void Paint(ImageThumbnail thumbnail, Graphics grfx)
		{
			Rectangle rect = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			// One pixel narrower and shorter than the cell, because GDI+ DrawRectangle covers
			// width + 1 pixels; this keeps the outline inside the cell.
			Rectangle rect2 = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width-1, thumbnail.ThumbnailControl.Thumbnail_Height-1);

			Brush backBrush = null;
			Pen penDarkDark = null;
			Pen penDark = null;
			Pen penLight = null;
			// Colour tier: a selected cell uses full selection colours when the control has focus
			// and half selection colours when it does not; a hovered, unselected cell uses quarter
			// selection colours, and anything else uses the plain thumbnail colours.
			if (thumbnail.Selected)
			{
				if (thumbnail.ThumbnailControl.Focused)
				{
					backBrush = this.brushSelection;
					penDarkDark = this.penSelectionDarkDark;
					penDark = this.penSelectionDark;
					penLight = this.penSelectionLight;
					
				}
				else
				{
					backBrush = this.brushHalfSelection;
					penDarkDark = this.penHalfSelectionDarkDark;
					penDark = this.penHalfSelectionDark;
					penLight = this.penHalfSelectionLight;
				}
			}
			else if (thumbnail.MouseOverEffect)
			{
				backBrush = this.brushQuarterSelection;
				penDarkDark = this.penQuarterSelectionDarkDark;
				penDark = this.penQuarterSelectionDark;
				penLight = this.penQuarterSelectionLight;
			}
			else
			{
				backBrush = this.brushThumbnail;
				penDarkDark = this.penThumbnailDarkDark;
				penDark = this.penThumbnailDark;
				penLight = this.penThumbnailLight;
			}

			// background:
			grfx.FillRectangle(backBrush, rect);

			// border:
			if (thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, rect2);
				grfx.DrawRectangle(this.penBorderDash2, rect2);
			}
			else if (thumbnail.Selected || thumbnail.MouseOverEffect)
			{
				grfx.DrawRectangle(penDark, rect2);
			}


			Image img = null;

			// Chooses what to show: a wait image before loading, the loaded image or a preloaded
			// placeholder if it is null, and a no-image placeholder when loading failed; any other
			// state leaves img null, so no image, border or caption is drawn.
			switch (thumbnail.State)
			{
				case ThumbnailState.None:
					img = thumbnail.ThumbnailControl.ImgThumbnailWait;
					break;
				case ThumbnailState.Loaded:
					if (thumbnail.Image == null)
					{
						img = thumbnail.ThumbnailControl.ImgThumbnailPreloaded;
					}
					else
					{
						img = thumbnail.Image;
					}
					break;
				case ThumbnailState.LoadedWrong:
					img = thumbnail.ThumbnailControl.ImgThumbnailNoImage;
					break;
			}

			if (img != null)
			{
				Size imgSize = Size.Empty;
				// For a loaded image smaller than the area in both dimensions, thumbnail.ImageSize
				// is used when it also fits; otherwise GetIsotropicSize is called with true, and
				// larger images go through GetIsotropicSize with false; an empty result falls back
				// to the image's own size.
				if (thumbnail.State.Equals(ThumbnailState.Loaded))
				{
					if (img.Width < this.thumbImageWidth && img.Height < this.thumbImageHeight)
					{
						if (thumbnail.ImageSize.Width < this.thumbImageWidth && thumbnail.ImageSize.Height < this.thumbImageHeight)
						{
							imgSize = thumbnail.ImageSize;
						}
						else 
							imgSize = IsotropicSize.GetIsotropicSize(img.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), true);
					}
					else 
						imgSize = IsotropicSize.GetIsotropicSize(img.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
					
					if(imgSize.IsEmpty)
						imgSize = img.Size;
				}
				else
				{
					// Placeholders are only scaled down when they exceed the area in width or
					// height; smaller ones keep their native size.
					if (img.Width > this.thumbImageWidth || img.Height > this.thumbImageHeight)
					{
						imgSize = IsotropicSize.GetIsotropicSize(img.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
					}
					else 
						imgSize = img.Size;
				}

				// Centres the image in the bordered area; halving by shift truncates, e.g. (112 -
				// 80) >> 1 = 16 for an 80-pixel-wide image in a 112-pixel area.
				Rectangle imgRect = new Rectangle((this.ImageBorderWidth - imgSize.Width) >> 1, (this.ImageBorderHeight - imgSize.Height) >> 1, imgSize.Width, imgSize.Height);
				Rectangle imgRect2 = new Rectangle(imgRect.X, imgRect.Y, imgRect.Width - 1, imgRect.Height - 1);

				ImageAttributes attr = new ImageAttributes();
				// TileFlipXY mirrors the source at its edges, so bicubic sampling along the image
				// border reads image pixels instead of blending in a transparent surround.
				attr.SetWrapMode(WrapMode.TileFlipXY);

				// draw thumbnail
				grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
       			grfx.PixelOffsetMode = PixelOffsetMode.None;
				grfx.DrawImage(img, imgRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);

				attr.Dispose();

				// Draw Raw-Warning
				if (thumbnail.IsRaw)
				{
					// The RAW label uses a 16-pixel bold face of the caption font, created and
					// disposed on each paint; four black copies around the white text's offset of
					// (2,2) form a shadow, so the white copy must be drawn last.
					Font warningFont = new Font(thumbnail.Font.FontFamily.Name, 16.0F, FontStyle.Bold, GraphicsUnit.Pixel);
					grfx.TextRenderingHint = TextRenderingHint.AntiAlias;
					// shadow
					grfx.DrawString("RAW", warningFont, Brushes.Black, imgRect.X + 2, imgRect.Y + 1);
					grfx.DrawString("RAW", warningFont, Brushes.Black, imgRect.X + 1, imgRect.Y + 2);
					grfx.DrawString("RAW", warningFont, Brushes.Black, imgRect.X + 3, imgRect.Y + 2);
					grfx.DrawString("RAW", warningFont, Brushes.Black, imgRect.X + 3, imgRect.Y + 3);
					// foreground
					grfx.DrawString("RAW", warningFont, Brushes.White, imgRect.X + 2, imgRect.Y + 2);

					warningFont.Dispose();
				}


				// img border:
				if (thumbnail.Selected || thumbnail.MouseOverEffect)
				{
					imgRect2.X -= 1;
					imgRect2.Y -= 1;
					imgRect2.Width += 2;
					imgRect2.Height += 2;
					grfx.DrawRectangle(this.penThumbnail, imgRect2);
					imgRect2.X -= 1;
					imgRect2.Y -= 1;
					imgRect2.Width += 2;
					imgRect2.Height += 2;
				}
				else
				{
					imgRect2.X -= 2;
					imgRect2.Y -= 2;
					imgRect2.Width += 4;
					imgRect2.Height += 4;
				}
				
				grfx.DrawRectangle(penDark, imgRect2);
				
				imgRect2.X -= 2;
				imgRect2.Y -= 2;
				imgRect2.Width += 4;
				imgRect2.Height += 4;

				// draw text
				if (thumbnail.DrawText && thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
                {
                    DrawText(thumbnail, grfx, thumbnail.GetLines());
                }
			}
		}

		/// <summary>
		/// Draws a folder or album icon scaled to the image area and, once loaded, a preview of the
		/// contained image inset over that icon.
		/// </summary>
		public override void Paint(DirectoryThumbnail thumbnail, Graphics grfx)
		{
			Rectangle rect = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			Rectangle rect2 = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);

			Brush backBrush = null;
			Pen penDarkDark = null;
			Pen penDark = null;
			Pen penLight = null;
			if (thumbnail.Selected)
			{
				if (thumbnail.ThumbnailControl.Focused)
				{
					backBrush = this.brushSelection;
					penDarkDark = this.penSelectionDarkDark;
					penDark = this.penSelectionDark;
					penLight = this.penSelectionLight;
					
				}
				else
				{
					backBrush = this.brushHalfSelection;
					penDarkDark = this.penHalfSelectionDarkDark;
					penDark = this.penHalfSelectionDark;
					penLight = this.penHalfSelectionLight;
				}
			}
			else if (thumbnail.MouseOverEffect)
			{
				backBrush = this.brushQuarterSelection;
				penDarkDark = this.penQuarterSelectionDarkDark;
				penDark = this.penQuarterSelectionDark;
				penLight = this.penQuarterSelectionLight;
			}
			else
			{
				backBrush = this.brushThumbnail;
				penDarkDark = this.penThumbnailDarkDark;
				penDark = this.penThumbnailDark;
				penLight = this.penThumbnailLight;
			}

			// background:
			grfx.FillRectangle(backBrush, rect);

			// border:
			if (thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, rect2);
				grfx.DrawRectangle(this.penBorderDash2, rect2);
			}
			else if (thumbnail.Selected || thumbnail.MouseOverEffect)
			{
				grfx.DrawRectangle(penDark, rect2);
			}

			Image img = thumbnail.IsAlbum ? thumbnail.ThumbnailControl.ImgThumbnailAlbum : thumbnail.ThumbnailControl.ImgThumbnailDirectory;

			// Unlike loaded images, the folder icon is always passed through GetIsotropicSize with
			// false, whatever its size.
			Size imgSize = IsotropicSize.GetIsotropicSize(img.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);

			Rectangle imgRect = new Rectangle((this.ImageBorderWidth - imgSize.Width) >> 1, (this.ImageBorderHeight - imgSize.Height) >> 1, imgSize.Width, imgSize.Height);

			// draw thumbnail
			grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
       		grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
			ImageAttributes attr = new ImageAttributes();
			attr.SetWrapMode(WrapMode.TileFlipXY);
			if (img != null)
				grfx.DrawImage(img, imgRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);

			// draw preview child-thumbnail
			img = thumbnail.State == ThumbnailState.Loaded ? thumbnail.Image : null;

			const int fx = 123;
			const int fx2 = 128;

			if (img != null)
			{
				// The preview rectangle is taken as fractions of the icon rectangle with integer
				// division; for a 128 x 128 icon it starts 4 pixels right and 14 down and is 119 x
				// 88 pixels.
				Rectangle imgPrevRect = new Rectangle(imgRect.X + (imgRect.Width / 64) + 2, imgRect.Y + (3 * imgRect.Height / 32) + 2, (fx * imgRect.Width / fx2) - 4, (23 * imgRect.Height / 32) - 4);
				
				grfx.DrawImage(img, imgPrevRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attr);

			 	// The black outline is drawn after the image so it covers the preview's edge
			 	// pixels.
			 	grfx.DrawRectangle(Pens.Black, imgPrevRect);
			}

			attr.Dispose();

			// draw text
			if (thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
                DrawText(thumbnail, grfx, thumbnail.GetLines());
		}

		/// <summary>
		/// Draws the movie placeholder image centred in the image area, followed by the caption.
		/// </summary>
		public override void Paint(FileThumbnail thumbnail, Graphics grfx)
		{
			Rectangle rect = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			Rectangle rect2 = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);

			Brush backBrush = null;
			Pen penDarkDark = null;
			Pen penDark = null;
			Pen penLight = null;
			if (thumbnail.Selected)
			{
				if (thumbnail.ThumbnailControl.Focused)
				{
					backBrush = this.brushSelection;
					penDarkDark = this.penSelectionDarkDark;
					penDark = this.penSelectionDark;
					penLight = this.penSelectionLight;
					
				}
				else
				{
					backBrush = this.brushHalfSelection;
					penDarkDark = this.penHalfSelectionDarkDark;
					penDark = this.penHalfSelectionDark;
					penLight = this.penHalfSelectionLight;
				}
			}
			else if (thumbnail.MouseOverEffect)
			{
				backBrush = this.brushQuarterSelection;
				penDarkDark = this.penQuarterSelectionDarkDark;
				penDark = this.penQuarterSelectionDark;
				penLight = this.penQuarterSelectionLight;
			}
			else
			{
				backBrush = this.brushThumbnail;
				penDarkDark = this.penThumbnailDarkDark;
				penDark = this.penThumbnailDark;
				penLight = this.penThumbnailLight;
			}

			// background:
			grfx.FillRectangle(backBrush, rect);

			// border:
			if (thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, rect2);
				grfx.DrawRectangle(this.penBorderDash2, rect2);
			}
			else if (thumbnail.Selected || thumbnail.MouseOverEffect)
			{
				grfx.DrawRectangle(penDark, rect2);
			}

			Image img = thumbnail.ThumbnailControl.ImgThumbnailMovie;

			// The placeholder always goes through GetIsotropicSize with false, the same as the
			// folder icon.
			Size imgSize = IsotropicSize.GetIsotropicSize(img.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);

			Rectangle imgRect = new Rectangle((this.ImageBorderWidth - imgSize.Width) >> 1, (this.ImageBorderHeight - imgSize.Height) >> 1, imgSize.Width, imgSize.Height);

			// draw thumbnail
			grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
       		grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
			ImageAttributes attr = new ImageAttributes();
			attr.SetWrapMode(WrapMode.TileFlipXY);
			if (img != null)
				grfx.DrawImage(img, imgRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);

			attr.Dispose();

			// draw text
			if (thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
				DrawText(thumbnail, grfx, thumbnail.GetLines());
		}

		/// <summary>
		/// Paints the underlying image thumbnail first, then overlays the copy count, e.g. "3×",
		/// centred over the image area, which excludes the caption.
		/// </summary>
		public override void Paint(PrintThumbnail thumbnail, Graphics grfx)
		{
			Paint((ImageThumbnail)thumbnail, grfx);

			// Without a copy font nothing is overlaid, and the image painting above still stands.
			if (thumbnail.FntCopy == null)
				return;

			grfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			string text = thumbnail.Copies.ToString() + "×";
			Size size = Size.Ceiling(grfx.MeasureString(text, thumbnail.FntCopy));
			// Centring uses the measured size rounded up, e.g. a 30-pixel-wide text in a 112-pixel
			// cell starts at x = 41.
			int x = (thumbnail.ThumbnailControl.Thumbnail_Width - size.Width) >> 1;
			int y = (thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - size.Height) >> 1;
			// A black copy offset down-right and a white copy offset up-left give the number a
			// raised look; the white one is drawn last so it stays on top.
			grfx.DrawString(text, thumbnail.FntCopy, Brushes.Black, x + 1, y + 1);
			grfx.DrawString(text, thumbnail.FntCopy, Brushes.White, x - 1, y - 1);
		}

		/// <summary>
		/// Paints the filter's preview as an image thumbnail, then puts the plugin icon on a button
		/// frame centred over the image area.
		/// </summary>
		public override void Paint(FilterThumbnail thumbnail, Graphics grfx)
		{
			Paint((ImageThumbnail)thumbnail, grfx);

			System.Drawing.Icon icon = thumbnail.Plugin.Instance.Icon;
			if (icon != null)
			{
				Rectangle rect = new Rectangle((thumbnail.ThumbnailControl.Thumbnail_Width - icon.Width) >> 1, (thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - icon.Height) >> 1, icon.Width, icon.Height); 

				Brush brush;
				Pen penDarkDark;
				Pen penDark;
				Pen penLight;
				bool movOver = thumbnail.MouseOverEffect;
				// When hovered or not yet loaded, the button is drawn with new translucent (alpha
				// 63) copies of the plain thumbnail colours, which are disposed right after use;
				// otherwise the shared plain tools are used and must not be disposed.
				bool ownTools = movOver || thumbnail.State != ThumbnailState.Loaded;
				if (ownTools)
				{
					brush = new SolidBrush(System.Drawing.Color.FromArgb(63, this.penThumbnail.Color));
					penDarkDark = new Pen(System.Drawing.Color.FromArgb(63, this.penThumbnailDarkDark.Color));
					penDark = new Pen(System.Drawing.Color.FromArgb(63, this.penThumbnailDark.Color));
					penLight = new Pen(System.Drawing.Color.FromArgb(63, this.penThumbnailLight.Color));
				}
				else
				{
					brush = this.brushThumbnail;
					penDarkDark = this.penThumbnailDarkDark;
					penDark = this.penThumbnailDark;
					penLight = this.penThumbnailLight;
				}

				// The frame extends 4 pixels beyond the icon on the top and left and 3 on the
				// bottom and right, since the width and height grow by 7.
				WelmeRa.Controls.PushButton.DrawButton(grfx, new Rectangle(rect.X - 4, rect.Y - 4, rect.Width + 7, rect.Height + 7), false, brush, penDarkDark, penDark, penLight);

				if (ownTools)
				{
					brush.Dispose();
					penDarkDark.Dispose();
					penDark.Dispose();
					penLight.Dispose();
				}
				// The icon is drawn after the button so it sits on top of the frame, at its native
				// size.
				grfx.DrawIconUnstretched(icon, rect);
			}

			this.DrawText(thumbnail, grfx, thumbnail.GetLines());
		}

		public override int GetImageWidth(int thumbWidth)
		{
			// Inverse of ImageBorderWidth: removes the two 6-pixel margins, e.g. a 112-pixel cell
			// leaves 100 for the image.
			return thumbWidth - 12;
		}

		/// <summary>
		/// This style has nothing to recompute when the control changes.
		/// </summary>
		public override void Update(ThumbnailControl thumbnailCtrl)
		{
		}

		#endregion Methods

		#region PrivateMethods (2)

		/// <summary>
		/// Builds every tool from the palette. The order matters, because the half tier mixes the
		/// selection colours and the quarter tier mixes the half colours, each with the matching
		/// palette colour. The selection pens come from DeriveColor applied to the background, the
		/// palette shade and the highlight.
		/// </summary>
		protected override void CreateTools(ThumbnailControl thumbnailCtrl)
		{
			// The two dashed pens alternate with offsets 0 and 1, so together they fill every
			// border pixel in alternating colours.
			this.penBorderDash1 = new Pen(this.pal.Background);
			this.penBorderDash1.DashPattern = new float[] { 1, 1 };
			this.penBorderDash1.DashOffset = 0;

			this.penBorderDash2 = new Pen(this.pal.Light);
			this.penBorderDash2.DashPattern = new float[] { 1, 1 };
			this.penBorderDash2.DashOffset = 1;

            ColorSpaceConverter converter = new ColorSpaceConverter();

			this.brushThumbnail = new SolidBrush(this.pal.Background);
			this.penThumbnail = new Pen(this.pal.Background);
			this.penThumbnailLight = new Pen(this.pal.Light);
			this.penThumbnailDark = new Pen(this.pal.Dark);
			this.penThumbnailDarkDark = new Pen(this.pal.DarkDark);

			this.brushSelection = new SolidBrush(this.pal.Highlight);
			this.penSelectionLight = new Pen(converter.DeriveColor(this.pal.Background, this.pal.Light, this.pal.Highlight));
			this.penSelectionDark = new Pen(converter.DeriveColor(this.pal.Background, this.pal.Dark, this.pal.Highlight));
			this.penSelectionDarkDark = new Pen(converter.DeriveColor(this.pal.Background, this.pal.DarkDark, this.pal.Highlight));

			this.brushHalfSelection = new SolidBrush(converter.MixColors(((SolidBrush)this.brushSelection).Color, this.pal.Background));
			this.penHalfSelectionLight = new Pen(converter.MixColors(this.penSelectionLight.Color, this.pal.Light));
			this.penHalfSelectionDark = new Pen(converter.MixColors(this.penSelectionDark.Color, this.pal.Dark));
			this.penHalfSelectionDarkDark = new Pen(converter.MixColors(this.penSelectionDarkDark.Color, this.pal.DarkDark));

			this.brushQuarterSelection = new SolidBrush(converter.MixColors(((SolidBrush)this.brushHalfSelection).Color, this.pal.Background));
			this.penQuarterSelectionLight = new Pen(converter.MixColors(this.penHalfSelectionLight.Color, this.pal.Light));
			this.penQuarterSelectionDark = new Pen(converter.MixColors(this.penHalfSelectionDark.Color, this.pal.Dark));
			this.penQuarterSelectionDarkDark = new Pen(converter.MixColors(this.penHalfSelectionDarkDark.Color, this.pal.DarkDark));

			this.brushText = new SolidBrush(this.pal.Text);
			this.brushTextSelected = new SolidBrush(this.pal.HighlightText);
			// The half-text brushes use alpha 127 over the normal and highlighted text colours.
			this.brushHalfText = new SolidBrush(System.Drawing.Color.FromArgb(127, this.pal.Text));
			this.brushHalfTextSelected = new SolidBrush(System.Drawing.Color.FromArgb(127, this.pal.HighlightText));
		}

		protected override void SetThumbnailSize(ThumbnailControl thumbnailCtrl)
		{
			int width = this.ImageBorderWidth;
			int width2 = thumbImageWidth + 4;
			int heightNoCaption = this.ImageBorderHeight;
			int lineCount = this.GetLineCount(thumbnailCtrl);

			// Adds the top margin, the image, one caption font height per line, a 4-pixel gap and
			// the bottom margin, e.g. 6 + 100 + 2 × 12 + 4 + 6 = 140 for two 12-pixel lines.
			int heightTotal = 6 + thumbImageHeight + (lineCount * thumbnailCtrl.CaptionFontSizePixels) + 4 + 6;

			thumbnailCtrl.SetThumbnailSizes(width, width2, heightNoCaption, heightTotal, lineCount);
		}

		#endregion PrivateMethods

	}
}
