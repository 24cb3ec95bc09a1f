/*
 * Paints thumbnail tiles on a diagonal gradient for a thumbnail control. Each Paint overload picks
 * a brush and pens from the selection, focus and mouse-over state, draws a button frame, then
 * centres a picture in the image box above the caption. CreateTools builds the pens and brushes
 * from the palette, mixing each half and quarter shade from the stronger one. Update rebuilds only
 * the gradient brush, because it spans the tile size. SetThumbnailSize calls Update again after
 * sizes change. Print and filter tiles paint as image tiles first and then add an overlay.
 */
namespace ImagingShop.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
	using System.Drawing.Text;
	using System.Windows.Forms;
	using Pictures;

	public sealed class GradientThumbnailPainter : ThumbnailPainter, IThumbnailPainterUpdate
	{
		public const string NAME = "GradientThumbnailPainter";
		public const string DISPLAYNAME = "Gradient";
		private const int MIN_THUMBNAIL_IMAGE_WIDTH = 56;
		public override string Name{ get{ return GradientThumbnailPainter.NAME; } }
		public override string DisplayName{ get{ return GradientThumbnailPainter.DISPLAYNAME; } }
		public override int MinThumbnailImageWidth{ get{ return GradientThumbnailPainter.MIN_THUMBNAIL_IMAGE_WIDTH; } }

		private const int SPACING = 6;
		/// <summary>
		/// The image box adds SPACING on both sides; a 100-pixel image width gives 112. Pictures
		/// are centred in this box.
		/// </summary>
		private int ImageBorderWidth{ get{ return GradientThumbnailPainter.SPACING + this.thumbImageWidth + GradientThumbnailPainter.SPACING; } }
		private int ImageBorderHeight{ get{ return GradientThumbnailPainter.SPACING + this.thumbImageHeight + GradientThumbnailPainter.SPACING; } }
		public GradientThumbnailPainter(ThumbnailPalette pal, int thumbImageWidth, ThumbnailControl thumbnailCtrl) : base(pal, thumbnailCtrl)
		{
			// Clamps the requested width to the range 56 to MAX_THUMBNAIL_IMAGE_WIDTH; a request
			// of 40 becomes 56.
			thumbImageWidth = Math.Min(Math.Max(thumbImageWidth, GradientThumbnailPainter.MIN_THUMBNAIL_IMAGE_WIDTH), GradientThumbnailPainter.MAX_THUMBNAIL_IMAGE_WIDTH);
			this.SetThumbnailImageWidth(thumbImageWidth, thumbnailCtrl);
		}
		public override void Update(ThumbnailControl thumbnailCtrl)
		{
			// The old brush is disposed before it is replaced, so repeated size changes do not
			// pile up GDI+ brushes.
			if(this.brushThumbnail != null)
				this.brushThumbnail.Dispose();
			// The gradient runs from Dark at the top left to Light at the bottom right across the
			// whole tile. It must be rebuilt whenever Thumbnail_Width or Thumbnail_Height changes.
			this.brushThumbnail = new LinearGradientBrush(new Rectangle(0, 0, thumbnailCtrl.Thumbnail_Width, thumbnailCtrl.Thumbnail_Height), this.pal.Dark, this.pal.Light, LinearGradientMode.ForwardDiagonal);
		}
		public override void Paint(ImageThumbnail thumbnail, Graphics grfx)
		{
			Rectangle irBounds = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			Rectangle irButton = new Rectangle(irBounds.X, irBounds.Y, irBounds.Width - 1, irBounds.Height - 1);
			Brush brushButton = null;
			Pen penButtonDarkDark = null;
			Pen penButtonDark = null;
			Pen penButtonLight = null;
			// Selected wins over mouse-over, which wins over plain. A focused control shows full
			// selection, an unfocused one shows half, and mouse-over shows quarter.
			if(thumbnail.Selected)
			{
				if(thumbnail.ThumbnailControl.Focused)
				{
					brushButton = this.brushSelection;
					penButtonDarkDark = this.penSelectionDarkDark;
					penButtonDark = this.penSelectionDark;
					penButtonLight = this.penSelectionLight;
				}
				else
				{
					brushButton = this.brushHalfSelection;
					penButtonDarkDark = this.penHalfSelectionDarkDark;
					penButtonDark = this.penHalfSelectionDark;
					penButtonLight = this.penHalfSelectionLight;
				}
			}
			else if(thumbnail.MouseOverEffect)
			{
				brushButton = this.brushQuarterSelection;
				penButtonDarkDark = this.penQuarterSelectionDarkDark;
				penButtonDark = this.penQuarterSelectionDark;
				penButtonLight = this.penQuarterSelectionLight;
			}
			else
			{
				brushButton = this.brushThumbnail;
				penButtonDarkDark = this.penThumbnailDarkDark;
				penButtonDark = this.penThumbnailDark;
				penButtonLight = this.penThumbnailLight;
			}
			WelmeRa.Controls.PushButton.DrawButton(grfx, irButton, false, brushButton, penButtonDarkDark, penButtonDark, penButtonLight);
			// Cut tiles get two 1-pixel dash patterns offset by one pixel, so the frame alternates
			// Background and DarkDark pixels.
			if(thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, irButton);
				grfx.DrawRectangle(this.penBorderDash2, irButton);
			}
			else
				grfx.DrawRectangle(penButtonDarkDark, irButton);

			Image image = null;
			// Any other state leaves image null, so only the button frame is drawn: no picture and
			// no caption.
			switch(thumbnail.State)
			{
				case ThumbnailState.None:
					image = thumbnail.ThumbnailControl.ImgThumbnailWait;
					break;
				case ThumbnailState.Loaded:
					if(thumbnail.Image == null)
						image = thumbnail.ThumbnailControl.ImgThumbnailPreloaded;
					else
						image = thumbnail.Image;
					break;
				case ThumbnailState.LoadedWrong:
					image = thumbnail.ThumbnailControl.ImgThumbnailNoImage;
					break;
			}
			if(image != null)
			{
				Size sizeTarget = Size.Empty;
				// A loaded image smaller than the box in both directions is shown at its recorded
				// ImageSize when that also fits. Otherwise it is sized by IsotropicSize against
				// the box. If the result is empty, the image's own size is used.
				if(thumbnail.State.Equals(ThumbnailState.Loaded))
				{
					if(image.Width < this.thumbImageWidth && image.Height < this.thumbImageHeight)
					{
						Size sizeOriginal = thumbnail.ImageSize;
						if(sizeOriginal.Width < this.thumbImageWidth && thumbnail.ImageSize.Height < this.thumbImageHeight)
							sizeTarget = thumbnail.ImageSize;
						else
							sizeTarget = IsotropicSize.GetIsotropicSize(image.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), true);
					}
					else
						sizeTarget = IsotropicSize.GetIsotropicSize(image.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
					if(sizeTarget.IsEmpty)
						sizeTarget = image.Size;
				}
				else
				{
					// Placeholder images are only shrunk, never enlarged.
					if(image.Width > this.thumbImageWidth || image.Height > this.thumbImageHeight)
						sizeTarget = IsotropicSize.GetIsotropicSize(image.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
					else
						sizeTarget = image.Size;
				}
				// Halving the leftover space centres the picture: a 112-pixel box and an 80-pixel
				// picture give an offset of (112 - 80) >> 1 = 16.
				Rectangle irImage = new Rectangle(
					(this.ImageBorderWidth - sizeTarget.Width) >> 1,
					(this.ImageBorderHeight - sizeTarget.Height) >> 1,
					sizeTarget.Width,
					sizeTarget.Height
				);
				Rectangle irVisualButton = new Rectangle(irImage.X, irImage.Y, irImage.Width - 1, irImage.Height - 1);

				ImageAttributes imageAttr = new ImageAttributes();
				// TileFlipXY mirrors edge pixels during bicubic scaling instead of blending them
				// with empty space, which avoids a faint border at the image edges.
				imageAttr.SetWrapMode(WrapMode.TileFlipXY);
				grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
				grfx.PixelOffsetMode = PixelOffsetMode.None;
				grfx.DrawImage(image, irImage, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
				imageAttr.Dispose();
				if(thumbnail.IsRaw)
				{
					// Four black copies around the offset (2, 2) form an outline, and the white
					// copy at (2, 2) is drawn on top of it.
					Font fntRaw = new Font(thumbnail.Font.FontFamily.Name, 16, FontStyle.Bold, GraphicsUnit.Pixel);
					grfx.TextRenderingHint = TextRenderingHint.AntiAlias;
					grfx.DrawString("RAW", fntRaw, Brushes.Black, irImage.X + 2, irImage.Y + 1);
					grfx.DrawString("RAW", fntRaw, Brushes.Black, irImage.X + 1, irImage.Y + 2);
					grfx.DrawString("RAW", fntRaw, Brushes.Black, irImage.X + 3, irImage.Y + 2);
					grfx.DrawString("RAW", fntRaw, Brushes.Black, irImage.X + 3, irImage.Y + 3);
					grfx.DrawString("RAW", fntRaw, Brushes.White, irImage.X + 2, irImage.Y + 2);
					fntRaw.Dispose();
				}
				// The dark frame is drawn one pixel outside the picture on every side.
				irVisualButton.X -= 1;
				irVisualButton.Y -= 1;
				irVisualButton.Width += 2;
				irVisualButton.Height += 2;
				grfx.DrawRectangle(penButtonDarkDark, irVisualButton);
				irVisualButton.X -= 2;
				irVisualButton.Y -= 2;
				irVisualButton.Width += 4;
				irVisualButton.Height += 4;

				// The caption is drawn only for image tiles that allow text and when the control
				// shows captions.
				if(thumbnail.DrawText && thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
					this.DrawText(thumbnail, grfx, thumbnail.GetLines());
			}
		}
		public override void Paint(DirectoryThumbnail thumbnail, Graphics grfx)
		{
			Rectangle irBounds = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			Rectangle irButton = new Rectangle(irBounds.X, irBounds.Y, irBounds.Width - 1, irBounds.Height - 1);
			Brush brushButton = null;
			Pen penButtonDarkDark = null;
			Pen penButtonDark = null;
			Pen penButtonLight = null;
			if(thumbnail.Selected)
			{
				if(thumbnail.ThumbnailControl.Focused)
				{
					brushButton = this.brushSelection;
					penButtonDarkDark = this.penSelectionDarkDark;
					penButtonDark = this.penSelectionDark;
					penButtonLight = this.penSelectionLight;
				}
				else
				{
					brushButton = this.brushHalfSelection;
					penButtonDarkDark = this.penHalfSelectionDarkDark;
					penButtonDark = this.penHalfSelectionDark;
					penButtonLight = this.penHalfSelectionLight;
				}
			}
			else if(thumbnail.MouseOverEffect)
			{
				brushButton = this.brushQuarterSelection;
				penButtonDarkDark = this.penQuarterSelectionDarkDark;
				penButtonDark = this.penQuarterSelectionDark;
				penButtonLight = this.penQuarterSelectionLight;
			}
			else
			{
				brushButton = this.brushThumbnail;
				penButtonDarkDark = this.penThumbnailDarkDark;
				penButtonDark = this.penThumbnailDark;
				penButtonLight = this.penThumbnailLight;
			}
			WelmeRa.Controls.PushButton.DrawButton(grfx, irButton, false, brushButton, penButtonDarkDark, penButtonDark, penButtonLight);

			if(thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, irButton);
				grfx.DrawRectangle(this.penBorderDash2, irButton);
			}

			// Albums and plain directories use different folder icons. The icon is fitted to the
			// image box and centred the same way as a picture.
			Image image = thumbnail.IsAlbum ? thumbnail.ThumbnailControl.ImgThumbnailAlbum : thumbnail.ThumbnailControl.ImgThumbnailDirectory;
			Size sizeFolder = IsotropicSize.GetIsotropicSize(image.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
			Rectangle irFolder = new Rectangle(
				(this.ImageBorderWidth - sizeFolder.Width) >> 1, 
				(this.ImageBorderHeight - sizeFolder.Height) >> 1, 
				sizeFolder.Width,
				sizeFolder.Height
			);
			grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
			grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
			ImageAttributes imageAttr = new ImageAttributes();
			imageAttr.SetWrapMode(WrapMode.TileFlipXY);
			if(image != null)
				grfx.DrawImage(image, irFolder, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);

			// Tiles that are not yet loaded show only the icon and the caption.
			image = thumbnail.State == ThumbnailState.Loaded ? thumbnail.Image : null;
			if(image != null)
			{
				// The preview rectangle is taken as fixed fractions of the icon. For a 128×96
				// icon, x grows by 128>>6 + 2 = 4 and y by (3·96)>>5 + 2 = 11. The width becomes
				// (128·123)>>7 − 4 = 119 and the height (96·23)>>5 − 4 = 65.
				Rectangle irImage = new Rectangle(
					irFolder.X + (irFolder.Width >> 6) + 2,
					irFolder.Y + ((3 * irFolder.Height) >> 5) + 2, 
					((irFolder.Width * 123) >> 7) - 4, 
					((irFolder.Height * 23) >> 5) - 4
				);
				grfx.DrawImage(image, irImage, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr);
				grfx.DrawRectangle(Pens.Black, irImage);
			}
			imageAttr.Dispose();
			if(thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
				this.DrawText(thumbnail, grfx, thumbnail.GetLines());
		}

		public override void Paint(FileThumbnail thumbnail, Graphics grfx)
		{
			Rectangle irBounds = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
			Rectangle irButton = new Rectangle(irBounds.X, irBounds.Y, irBounds.Width - 1, irBounds.Height - 1);
			Brush brushButton = null;
			Pen penButtonDarkDark = null;
			Pen penButtonDark = null;
			Pen penButtonLight = null;
			if(thumbnail.Selected)
			{
				if(thumbnail.ThumbnailControl.Focused)
				{
					brushButton = this.brushSelection;
					penButtonDarkDark = this.penSelectionDarkDark;
					penButtonDark = this.penSelectionDark;
					penButtonLight = this.penSelectionLight;
				}
				else
				{
					brushButton = this.brushHalfSelection;
					penButtonDarkDark = this.penHalfSelectionDarkDark;
					penButtonDark = this.penHalfSelectionDark;
					penButtonLight = this.penHalfSelectionLight;
				}
			}
			else if(thumbnail.MouseOverEffect)
			{
				brushButton = this.brushQuarterSelection;
				penButtonDarkDark = this.penQuarterSelectionDarkDark;
				penButtonDark = this.penQuarterSelectionDark;
				penButtonLight = this.penQuarterSelectionLight;
			}
			else
			{
				brushButton = this.brushThumbnail;
				penButtonDarkDark = this.penThumbnailDarkDark;
				penButtonDark = this.penThumbnailDark;
				penButtonLight = this.penThumbnailLight;
			}
			WelmeRa.Controls.PushButton.DrawButton(grfx, irButton, false, brushButton, penButtonDarkDark, penButtonDark, penButtonLight);

			if(thumbnail.IsCut)
			{
				grfx.DrawRectangle(this.penBorderDash1, irButton);
				grfx.DrawRectangle(this.penBorderDash2, irButton);
			}

			// File tiles always show the movie icon, fitted and centred in the image box.
			Image image = thumbnail.ThumbnailControl.ImgThumbnailMovie;
			Size sizeFolder = IsotropicSize.GetIsotropicSize(image.Size, new Size(this.thumbImageWidth, this.thumbImageHeight), false);
			Rectangle irFolder = new Rectangle(
				(this.ImageBorderWidth - sizeFolder.Width) >> 1, 
				(this.ImageBorderHeight - sizeFolder.Height) >> 1, 
				sizeFolder.Width,
				sizeFolder.Height
				);
			grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
			grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
			ImageAttributes imageAttr = new ImageAttributes();
			imageAttr.SetWrapMode(WrapMode.TileFlipXY);
			if(image != null)
				grfx.DrawImage(image, irFolder, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
			imageAttr.Dispose();
			if(thumbnail.ThumbnailControl.Thumbnail_ShowCaption)
				this.DrawText(thumbnail, grfx, thumbnail.GetLines());
		}
		
		public override void Paint(PrintThumbnail thumbnail, Graphics grfx)
		{
			// The cast selects the ImageThumbnail overload, so the picture, frame and caption are
			// drawn before the copy count.
			this.Paint((ImageThumbnail)thumbnail, grfx);
			if(thumbnail.FntCopy != null)
			{
				grfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				// The copy count, such as "3×", is centred in the tile area above the caption. A
				// black copy offset by +1 and a white copy offset by −1 give it a raised look.
				string strCopies = thumbnail.Copies.ToString() + "×";
				Size sizeString = Size.Ceiling(grfx.MeasureString(strCopies, thumbnail.FntCopy));
				int x = (thumbnail.ThumbnailControl.Thumbnail_Width - sizeString.Width) >> 1;
				int y = (thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - sizeString.Height) >> 1;
				grfx.DrawString(strCopies, thumbnail.FntCopy, Brushes.Black, x + 1, y + 1);
				grfx.DrawString(strCopies, thumbnail.FntCopy, Brushes.White, x - 1, y - 1);
			}
		}

		public override void Paint(FilterThumbnail thumbnail, Graphics grfx)
		{
			this.Paint((ImageThumbnail)thumbnail, grfx);
			// The plugin icon is centred over the area above the caption, on a small button of its
			// own.
			Icon icon = thumbnail.Plugin.Instance.Icon;
			if(icon != null)
			{
				Rectangle irIcon = new Rectangle(
					(thumbnail.ThumbnailControl.Thumbnail_Width - icon.Width) >> 1,
					(thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - icon.Height) >> 1,
					icon.Width, icon.Height
				);
				Brush brushButton = null;
				Pen penButtonDarkDark = null;
				Pen penButtonDark = null;
				Pen penButtonLight = null;
				bool mouseOver = thumbnail.MouseOverEffect;
				// For mouse-over and for tiles that are not loaded, the icon button uses
				// translucent shades (alpha 63 of 255). These tools are made for this call only,
				// so only they are disposed below and the shared tools are kept.
				bool ownTools = mouseOver || thumbnail.State != ThumbnailState.Loaded;
				if(ownTools)
				{
					brushButton = new SolidBrush(Color.FromArgb(63, this.penThumbnail.Color));
					penButtonDarkDark = new Pen(Color.FromArgb(63, this.penThumbnailDarkDark.Color));
					penButtonDark = new Pen(Color.FromArgb(63, this.penThumbnailDark.Color));
					penButtonLight = new Pen(Color.FromArgb(63, this.penThumbnailLight.Color));
				}
				else
				{
					brushButton = this.brushThumbnail;
					penButtonDarkDark = this.penThumbnailDarkDark;
					penButtonDark = this.penThumbnailDark;
					penButtonLight = this.penThumbnailLight;
				}
				// The button reaches 4 pixels beyond the icon on each side. A 32-pixel icon gets a
				// 39-pixel button starting 4 pixels left of it, because DrawButton is given a
				// right and bottom edge that are drawn inclusively.
				WelmeRa.Controls.PushButton.DrawButton(grfx, new Rectangle(irIcon.X - 4, irIcon.Y - 4, irIcon.Width + 7, irIcon.Height + 7), false, brushButton, penButtonDarkDark, penButtonDark, penButtonLight);
				if(ownTools)
				{
					brushButton.Dispose();
					penButtonDarkDark.Dispose();
					penButtonDark.Dispose();
					penButtonLight.Dispose();
				}
				grfx.DrawIconUnstretched(icon, irIcon);
			}
			// Filter tiles draw their caption whatever Thumbnail_ShowCaption says.
			this.DrawText(thumbnail, grfx, thumbnail.GetLines());
		}

		public override int GetImageWidth(int thumbWidth)
		{
			// This is the inverse of the tile width: a 112-pixel tile gives a 100-pixel image.
			return thumbWidth - (GradientThumbnailPainter.SPACING << 1);
		}

		protected override void CreateTools(ThumbnailControl thumbnailCtrl)
		{
			this.penBorderDash1 = new Pen(this.pal.Background, 1);
			// Both cut pens use one-on, one-off dashes. The offsets 0 and 1 make the two pens fill
			// each other's gaps.
			this.penBorderDash1.DashPattern = new float[]{1, 1};
			this.penBorderDash1.DashOffset = 0;
			this.penBorderDash2 = new Pen(this.pal.DarkDark, 1);
			this.penBorderDash2.DashPattern = new float[]{1, 1};
			this.penBorderDash2.DashOffset = 1;
			CommandInterface.ColorSpaceConverter conv = new CommandInterface.ColorSpaceConverter();
			// Update needs the control's tile size to build the gradient brush.
			this.Update(thumbnailCtrl);
			this.penThumbnail = new Pen(this.pal.Normal);
			this.penThumbnailLight = new Pen(this.pal.Light);
			this.penThumbnailDark = new Pen(this.pal.Dark);
			this.penThumbnailDarkDark = new Pen(this.pal.DarkDark);
			this.brushSelection = new SolidBrush(this.pal.Highlight);
			// The selection pens are derived from the Normal shade and each palette shade together
			// with Highlight, so the selected button keeps the light and dark edges of a normal
			// one.
			this.penSelectionLight = new Pen(conv.DeriveColor(this.pal.Normal, this.pal.Light, this.pal.Highlight));
			this.penSelectionDark = new Pen(conv.DeriveColor(this.pal.Normal, this.pal.Dark, this.pal.Highlight));
			this.penSelectionDarkDark = new Pen(conv.DeriveColor(this.pal.Normal, this.pal.DarkDark, this.pal.Highlight));
			// Half selection mixes the full selection colour with the matching palette colour.
			// Quarter selection mixes half selection with it again, giving three steps of
			// strength.
			this.brushHalfSelection = new SolidBrush(conv.MixColors(((SolidBrush)this.brushSelection).Color, this.pal.Normal));
			this.penHalfSelectionLight = new Pen(conv.MixColors(this.penSelectionLight.Color, this.pal.Light));
			this.penHalfSelectionDark = new Pen(conv.MixColors(this.penSelectionDark.Color, this.pal.Dark));
			this.penHalfSelectionDarkDark = new Pen(conv.MixColors(this.penSelectionDarkDark.Color, this.pal.DarkDark));
			this.brushQuarterSelection = new SolidBrush(conv.MixColors(((SolidBrush)this.brushHalfSelection).Color, this.pal.Normal));
			this.penQuarterSelectionLight = new Pen(conv.MixColors(this.penHalfSelectionLight.Color, this.pal.Light));
			this.penQuarterSelectionDark = new Pen(conv.MixColors(this.penHalfSelectionDark.Color, this.pal.Dark));
			this.penQuarterSelectionDarkDark = new Pen(conv.MixColors(this.penHalfSelectionDarkDark.Color, this.pal.DarkDark));
			this.brushText = new SolidBrush(this.pal.Text);
			this.brushTextSelected = new SolidBrush(this.pal.HighlightText);
			// The half-text brushes use alpha 127, about half opacity.
			this.brushHalfText = new SolidBrush(Color.FromArgb(127, this.pal.Text));
			this.brushHalfTextSelected = new SolidBrush(Color.FromArgb(127, this.pal.HighlightText));
		}
		protected override void SetThumbnailSize(ThumbnailControl thumbnailCtrl)
		{
			// The tile width equals ImageBorderWidth; GetImageWidth turns it back into the image
			// width.
			int tWidth = GradientThumbnailPainter.SPACING + this.thumbImageWidth + GradientThumbnailPainter.SPACING; //both sides
			int iWidth = this.thumbImageWidth + 4; //border
			int iHeight = GradientThumbnailPainter.SPACING + this.thumbImageHeight + GradientThumbnailPainter.SPACING;
			int lineCount = this.GetLineCount(thumbnailCtrl);
			// The tile height adds the caption lines and 4 pixels below the image. A 75-pixel
			// image with 2 lines of 12 pixels gives 6 + 75 + 24 + 4 + 6 = 115.
			int tHeight = GradientThumbnailPainter.SPACING + this.thumbImageHeight + (lineCount * thumbnailCtrl.CaptionFontSizePixels) + 4 + GradientThumbnailPainter.SPACING;
			thumbnailCtrl.SetThumbnailSizes(tWidth, iWidth, iHeight, tHeight, lineCount);
			// The gradient brush spans the tile, so it is rebuilt after the new sizes are set on
			// the control.
			this.Update(thumbnailCtrl);
		}
	}
}
