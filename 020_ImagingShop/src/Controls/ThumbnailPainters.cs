/*
 * Paints the thumbnails of a thumbnail control (images, folders, files, print items and filter
 * previews) with GDI+ pens and brushes made from a ThumbnailPalette. An abstract painter owns the
 * shared drawing tools, clamps the image size and lays out the caption, and a concrete painter
 * chosen by name through FromString fills in the drawing. Construction runs in a fixed order: the
 * base constructor sets up the caption format, then SetPalette builds the tools and calls Update,
 * and only then does the derived constructor set the image width, which pushes the outer thumbnail
 * and caption sizes back into the control. Each Paint overload first picks a tool set from the
 * selection, focus and mouse-over state, then draws the frame, the picture and the caption lines.
 * Dispose releases the pens, brushes and string format held in fields.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ImagingShop.Services;
using ColorSpaceConverter = CommandInterface.ColorSpaceConverter;
using TextRenderingHint=System.Drawing.Text.TextRenderingHint; 
using GraphicsPath=System.Drawing.Drawing2D.GraphicsPath;

namespace ImagingShop.Controls
{
    #region ThumbnailPainter

    /// <summary>
    /// Base for all painters: holds the palette, the pens and brushes that CreateTools fills, and
    /// the current image box size, and provides the caption drawing shared by the Paint overloads.
    /// </summary>
    public abstract class ThumbnailPainter : IDisposable
    {
        /// <summary>
        /// Upper bound used by SetThumbnailImageWidth and the derived constructor when they clamp a
        /// requested width.
        /// </summary>
        public const int MAX_THUMBNAIL_IMAGE_WIDTH = 256;

        protected ThumbnailPalette pal;

        /// <summary>
        /// Two dotted pens drawn over the same rectangle for cut items; CreateTools gives them
        /// complementary dash offsets.
        /// </summary>
        protected Pen penBorderDash1;
        protected Pen penBorderDash2;

        protected Brush brushThumbnail;
        protected Pen penThumbnail;
        protected Pen penThumbnailLight;
        protected Pen penThumbnailDark;
        protected Pen penThumbnailDarkDark;

        /// <summary>
        /// Tool sets in three intensities: full selection (selected and focused), half (selected
        /// but unfocused) and quarter (mouse-over); each has a fill plus light, dark and dark-dark
        /// edge colours.
        /// </summary>
        protected Brush brushSelection;
        protected Pen penSelectionLight;
        protected Pen penSelectionDark;
        protected Pen penSelectionDarkDark;

        protected Pen penHalfSelection;
        protected Pen penHalfSelectionLight;
        protected Pen penHalfSelectionDark;
        protected Pen penHalfSelectionDarkDark;

        protected Pen penQuarterSelection;
        protected Pen penQuarterSelectionLight;
        protected Pen penQuarterSelectionDark;
        protected Pen penQuarterSelectionDarkDark;

        protected Brush brushHalfSelection;
        protected Brush brushHalfSelectionLight;
        protected Brush brushHalfSelectionDark;
        protected Brush brushHalfSelectionDarkDark;

        protected Brush brushQuarterSelection;
        protected Brush brushQuarterSelectionLight;
        protected Brush brushQuarterSelectionDark;
        protected Brush brushQuarterSelectionDarkDark;

        protected Brush brushText;
        protected Brush brushTextSelected;
        protected Brush brushHalfText;
        protected Brush brushHalfTextSelected;

        /// <summary>
        /// Stays at -1 until SetThumbnailImageWidth runs; CreateTools and Update are called from
        /// the base constructor while these are still -1, so they must not depend on the size.
        /// </summary>
        protected int thumbImageWidth = -1;
        protected int thumbImageHeight = -1;

        /// <summary>
        /// Shared by every caption line drawn through DrawText; its ellipsis trimming shortens
        /// lines that do not fit the text rectangle.
        /// </summary>
        private StringFormat strFmt;
        
        public abstract string Name { get; }
        public abstract string DisplayName { get; }

        public int ThumbnailImageWidth { get { return thumbImageWidth; } }
        public int ThumbnailImageHeight { get { return thumbImageHeight; } }
        public ThumbnailPalette Palette { get { return pal; } }

        public abstract int MinThumbnailImageWidth { get; }

        /// <summary>
        /// Creates the string format before SetPalette, because SetPalette runs the derived
        /// CreateTools and Update overrides before the derived constructor body.
        /// </summary>
        public ThumbnailPainter(ThumbnailPalette pal, ThumbnailControl thumbnailCtrl)
        {
            strFmt = new StringFormat();
            strFmt.Trimming = StringTrimming.EllipsisCharacter;
            SetPalette(pal, thumbnailCtrl);
        }

        /// <summary>
        /// Maps a stored painter name to an instance; any other string, null included, falls to the
        /// default branch and gives a DefaultThumbnailPainter.
        /// </summary>
        public static ThumbnailPainter FromString(string strThumbPainter, ThumbnailPalette pal, int thumbImageWidth, ThumbnailControl thumbnailCtrl)
        {
            switch (strThumbPainter)
            {
                case "SimpleThumbnailPainter":
                    return new SimpleThumbnailPainter(pal, thumbImageWidth, thumbnailCtrl);
                case "GradientThumbnailPainter":
                    return new GradientThumbnailPainter(pal, thumbImageWidth, thumbnailCtrl);
                case "DefaultThumbnailPainter":
                default:
                    return new DefaultThumbnailPainter(pal, thumbImageWidth, thumbnailCtrl);
            }
        }

        /// <summary>
        /// Clamps the requested width to MinThumbnailImageWidth..MAX_THUMBNAIL_IMAGE_WIDTH and
        /// derives a 4:3 height, then lets the painter recompute the outer thumbnail size in the
        /// control.
        /// </summary>
        public void SetThumbnailImageWidth (int thumbImageWidth, ThumbnailControl thumbnailCtrl)
        {
            this.thumbImageWidth = Math.Min(Math.Max(thumbImageWidth, MinThumbnailImageWidth), MAX_THUMBNAIL_IMAGE_WIDTH);
            // Integer arithmetic truncates: width 100 gives height 75, width 57 gives 171 / 4 =
            // 42, and a request of 300 is clamped to 256, giving 192.
            this.thumbImageHeight = this.thumbImageWidth * 3 / 4;
            SetThumbnailSize(thumbnailCtrl);
        }

        /// <summary>
        /// Replaces the palette and rebuilds all tools from it; Update runs after CreateTools so it
        /// sees the new tools.
        /// </summary>
        public void SetPalette(ThumbnailPalette palette, ThumbnailControl thumbnailCtrl)
        {
            this.pal = palette;
            CreateTools(thumbnailCtrl);
            Update(thumbnailCtrl);
        }

        public abstract void Paint(ImageThumbnail thumbnail, Graphics grfx);
        public abstract void Paint(DirectoryThumbnail thumbnail, Graphics grfx);
        public abstract void Paint(FileThumbnail thumbnail, Graphics grfx);
        public abstract void Paint(PrintThumbnail thumbnail, Graphics grfx);
        public abstract void Paint(FilterThumbnail thumbnail, Graphics grfx);
        public abstract int GetImageWidth(int thumbWidth);
        public abstract void Update(ThumbnailControl thumbnailCtrl);

        protected abstract void CreateTools(ThumbnailControl thumbnailCtrl);
        protected abstract void SetThumbnailSize(ThumbnailControl thumbnailCtrl);
        /// <summary>
        /// Fill for a thumbnail's selection state: full selection when the thumbnail is enabled and
        /// its control has focus, half selection when enabled without focus, and the plain
        /// thumbnail fill when disabled.
        /// </summary>
        protected Brush GetSelectionBrush(Thumbnail thumbnail)
        {
            if (thumbnail.Enabled)
            {
                if (thumbnail.ThumbnailControl.Focused)
                {
                    return brushSelection;
                }
                else
                {
                    return brushHalfSelection;
                }
            }
            else
            {
                return brushThumbnail;
            }
        }
        
        /// <summary>
        /// Counts caption lines by splitting the control's caption template on '\n'; a string with
        /// no newline, even an empty one, counts as one line.
        /// </summary>
        protected int GetLineCount(ThumbnailControl thumbnailCtrl)
        {
            string text = thumbnailCtrl.CaptionTextImage;
            return text.Split('\n').Length;
        }

        /// <summary>
        /// Draws at most Thumbnail_LineCount of the given lines, one font height apart, starting
        /// just below the picture area.
        /// </summary>
        protected void DrawText(Thumbnail thumbnail, Graphics grfx, string[] lines)
        {
            // CaptionAntiAliasing values 0 to 4 choose the hint; any other value leaves the
            // Graphics object's current hint unchanged.
            switch (thumbnail.ThumbnailControl.CaptionAntiAliasing)
            {
                case 0:
                    grfx.TextRenderingHint = TextRenderingHint.SystemDefault;
                    break;
                case 1:
                    grfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
                    break;
                case 2:
                    grfx.TextRenderingHint = TextRenderingHint.AntiAlias;
                    break;
                case 3:
                    grfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    break;
                case 4:
                    grfx.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    break;
            }

            // Subtraction binds tighter than >>, so X is (Thumbnail_Width - Thumbnail_TextWidth) /
            // 2: for a width of 112 and a text width of 104 the text box starts at 4 and is
            // centred; the box height is one line.
            RectangleF rctText = new RectangleF(
                thumbnail.ThumbnailControl.Thumbnail_Width - thumbnail.ThumbnailControl.Thumbnail_TextWidth >> 1,
                thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - 1,
                thumbnail.ThumbnailControl.Thumbnail_TextWidth,
                thumbnail.ThumbnailControl.CaptionFontSizePixels);

            // Extra lines beyond the count the control reserved space for are dropped, so a long
            // caption cannot spill past the thumbnail.
            int lineCount = Math.Min(lines.Length, thumbnail.ThumbnailControl.Thumbnail_LineCount);

            for (int i = 0; i < lineCount; i++)
            {
                // Selected text uses the highlight text colour only while the control has focus;
                // an unfocused selection keeps the normal text colour.
                grfx.DrawString(lines[i],
                    thumbnail.ThumbnailControl.CaptionFont,
                    (thumbnail.Selected && thumbnail.ThumbnailControl.Focused) ? brushTextSelected : brushText,
                    rctText, strFmt);
                // Moves the single rectangle down one line per iteration instead of building a new
                // one.
                rctText.Y += thumbnail.ThumbnailControl.CaptionFontSizePixels;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Null checks cover tools a painter's CreateTools does not create; the string format is
        /// disposed without a check because the base constructor always creates it.
        /// </summary>
        public void Dispose()
        {
            if (penBorderDash1 != null) penBorderDash1.Dispose();
            if (penBorderDash2 != null) penBorderDash2.Dispose();

            if (brushThumbnail != null) brushThumbnail.Dispose();
            if (penThumbnail != null) penThumbnail.Dispose();
            if (penThumbnailLight != null) penThumbnailLight.Dispose();
            if (penThumbnailDark != null) penThumbnailDark.Dispose();
            if (penThumbnailDarkDark != null) penThumbnailDarkDark.Dispose();

            if (brushSelection != null) brushSelection.Dispose();
            if (penSelectionLight != null) penSelectionLight.Dispose();
            if (penSelectionDark != null) penSelectionDark.Dispose();
            if (penSelectionDarkDark != null) penSelectionDarkDark.Dispose();

            if (penHalfSelection != null) penHalfSelection.Dispose();
            if (penHalfSelectionLight != null) penHalfSelectionLight.Dispose();
            if (penHalfSelectionDark != null) penHalfSelectionDark.Dispose();
            if (penHalfSelectionDarkDark != null) penHalfSelectionDarkDark.Dispose();

            if (penQuarterSelection != null) penQuarterSelection.Dispose();
            if (penQuarterSelectionLight != null) penQuarterSelectionLight.Dispose();
            if (penQuarterSelectionDark != null) penQuarterSelectionDark.Dispose();
            if (penQuarterSelectionDarkDark != null) penQuarterSelectionDarkDark.Dispose();

            if (brushHalfSelection != null) brushHalfSelection.Dispose();
            if (brushHalfSelectionLight != null) brushHalfSelectionLight.Dispose();
            if (brushHalfSelectionDark != null) brushHalfSelectionDark.Dispose();
            if (brushHalfSelectionDarkDark != null) brushHalfSelectionDarkDark.Dispose();

            if (brushText != null) brushText.Dispose();
            if (brushTextSelected != null) brushTextSelected.Dispose();
            if (brushHalfText != null) brushHalfText.Dispose();
            if (brushHalfTextSelected != null) brushHalfTextSelected.Dispose();

            strFmt.Dispose();
        }

        #endregion
    }
    #endregion

    #region DefaultThumbnailPainter

    /// <summary>
    /// Painter that draws each thumbnail as a raised button with the picture centred in a
    /// SPACING-wide margin and the caption below it.
    /// </summary>
    public sealed class DefaultThumbnailPainter : ThumbnailPainter
    {
        public const string NAME = "DefaultThumbnailPainter";

        public const string DISPLAYNAME = "Default";

        /// <summary>
        /// Smallest image width this painter accepts; requests below it are raised to 56.
        /// </summary>
        private const int MIN_THUMBNAIL_IMAGE_WIDTH = 56;

        /// <summary>
        /// Margin in pixels on each side of the image box, both horizontally and vertically.
        /// </summary>
        private const int SPACING = 6;

        public override string Name      { get { return NAME; } }
        public override string DisplayName { get { return DISPLAYNAME; } }

        public override int MinThumbnailImageWidth
        {
            get
            {
                return DefaultThumbnailPainter.MIN_THUMBNAIL_IMAGE_WIDTH;
            }
        }

        /// <summary>
        /// Full width of the picture area with margins, e.g. 6 + 100 + 6 = 112; used to centre
        /// pictures horizontally.
        /// </summary>
        private int ImageBorderWidth
        {
            get
            {
                return DefaultThumbnailPainter.SPACING + thumbImageWidth + DefaultThumbnailPainter.SPACING;
            }
        }
        /// <summary>
        /// Height of the picture area with margins, e.g. 6 + 75 + 6 = 87; matches heightNoCaption
        /// in SetThumbnailSize.
        /// </summary>
        private int ImageBorderHeight
        {
            get
            {
                return DefaultThumbnailPainter.SPACING + thumbImageHeight + DefaultThumbnailPainter.SPACING;
            }
        }

        public DefaultThumbnailPainter(ThumbnailPalette pal, int thumbImageWidth, ThumbnailControl thumbnailCtrl)
            : base(pal, thumbnailCtrl)
        {
            // Clamps with the same bounds that SetThumbnailImageWidth applies, since
            // MinThumbnailImageWidth returns the same constant.
            thumbImageWidth = Math.Min(Math.Max(thumbImageWidth, DefaultThumbnailPainter.MIN_THUMBNAIL_IMAGE_WIDTH), MAX_THUMBNAIL_IMAGE_WIDTH);
            SetThumbnailImageWidth(thumbImageWidth, thumbnailCtrl);
        }

        /// <summary>
        /// Draws the button background, an optional cut border, the picture or a state placeholder,
        /// a RAW label, a frame around the picture and the caption.
        /// </summary>
        public override void Paint(ImageThumbnail thumbnail, Graphics grfx)
        {
            Rectangle rctThumbnail = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
            // GDI+ outlines cover width + 1 by height + 1 pixels, so one pixel less keeps the
            // frame inside Thumbnail_Width by Thumbnail_Height.
            Rectangle rctThumbnailButton = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width - 1, thumbnail.ThumbnailControl.Thumbnail_Height - 1);

            Brush brush = null;
            Pen penDarkDark = null;
            Pen penDark = null;
            Pen penLight = null;
            // Selection wins over mouse-over: a selected thumbnail under the pointer still uses
            // the full or half selection tools.
            if (thumbnail.Selected)
            {
                if (thumbnail.ThumbnailControl.Focused)
                {
                    brush = brushSelection;
                    penDarkDark = penSelectionDarkDark;
                    penDark = penSelectionDark;
                    penLight = penSelectionLight;
                }
                else
                {
                    brush = brushHalfSelection;
                    penDarkDark = penHalfSelectionDarkDark;
                    penDark = penHalfSelectionDark;
                    penLight = penHalfSelectionLight;
                }
            }
            else if (thumbnail.MouseOverEffect)
            {
                brush = brushQuarterSelection;
                penDarkDark = penQuarterSelectionDarkDark;
                penDark = penQuarterSelectionDark;
                penLight = penQuarterSelectionLight;
            }
            else
            {
                brush = brushThumbnail;
                penDarkDark = penThumbnailDarkDark;
                penDark = penThumbnailDark;
                penLight = penThumbnailLight;
            }

            WelmeRa.Controls.PushButton.DrawButton(grfx, rctThumbnailButton, false, brush, penDarkDark, penDark, penLight);
            // Drawing both dotted pens on the same rectangle alternates background and dark-dark
            // pixels along the border.
            if (thumbnail.IsCut)
            {
                grfx.DrawRectangle(penBorderDash1, rctThumbnailButton);
                grfx.DrawRectangle(penBorderDash2, rctThumbnailButton);
            }
            Image image = null;
            // Placeholder choice: no state yet shows the wait image, loaded without a picture
            // shows the preloaded image, a failed load shows the no-image picture; any other state
            // leaves image null and nothing below is drawn, caption included.
            switch (thumbnail.State)
            {
                case ThumbnailState.None:
                    image = thumbnail.ThumbnailControl.ImgThumbnailWait;
                    break;
                case ThumbnailState.Loaded:
                    if (thumbnail.Image == null)
                    {
                        image = thumbnail.ThumbnailControl.ImgThumbnailPreloaded;
                    }
                    else
                    {
                        image = thumbnail.Image;
                    }
                    break;
                case ThumbnailState.LoadedWrong:
                    image = thumbnail.ThumbnailControl.ImgThumbnailNoImage;
                    break;
            }
            if (image != null)
            {
                Size imageSize = Size.Empty;
                if (thumbnail.State.Equals(ThumbnailState.Loaded))
                {
                    // A loaded picture smaller than the box in both directions keeps its recorded
                    // ImageSize when that also fits; otherwise the size comes from
                    // GetIsotropicSize, called with its last argument true for small pictures and
                    // false for larger ones.
                    if (image.Width < thumbImageWidth && image.Height < thumbImageHeight)
                    {
                        if (!thumbnail.ImageSize.IsEmpty && thumbnail.ImageSize.Width < thumbImageWidth && thumbnail.ImageSize.Height < thumbImageHeight)
                        {
                            imageSize = thumbnail.ImageSize;
                        }
                        else
                        {
                            imageSize = Pictures.IsotropicSize.GetIsotropicSize(image.Size, new Size(thumbImageWidth, thumbImageHeight), true);
                        }
                    }
                    else
                    {
                        imageSize = Pictures.IsotropicSize.GetIsotropicSize(image.Size, new Size(thumbImageWidth, thumbImageHeight), false);
                    }
                    // Falls back to the picture's own size when the computed size is empty.
                    if (imageSize.IsEmpty)
                    {
                        imageSize = image.Size;
                    }
                }
                else
                {
                    // Placeholder images are only shrunk when they exceed the box in either
                    // direction; smaller ones keep their natural size.
                    if (image.Width > thumbImageWidth || image.Height > thumbImageHeight)
                    {
                        imageSize = Pictures.IsotropicSize.GetIsotropicSize(image.Size, new Size(thumbImageWidth, thumbImageHeight), false);
                    }
                    else
                    {
                        imageSize = image.Size;
                    }
                }
                // Centres the picture in the margin box: with ImageBorderWidth 112 and a picture
                // 80 wide, X = (112 - 80) >> 1 = 16; with ImageBorderHeight 87 and height 60, Y =
                // 27 >> 1 = 13.
                Rectangle rctImage = new Rectangle(ImageBorderWidth - imageSize.Width >> 1, ImageBorderHeight - imageSize.Height >> 1, imageSize.Width, imageSize.Height);
                // One pixel smaller than the picture so that an outline drawn with it covers
                // exactly the picture's pixels.
                Rectangle rct = new Rectangle(rctImage.X, rctImage.Y, rctImage.Width - 1, rctImage.Height - 1);
                
                ImageAttributes imageAttributes = new ImageAttributes();
                // Tile-flip wrapping makes bicubic sampling at the picture edges read mirrored
                // pixels instead of transparent ones, so the scaled edges are not faded.
                imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                grfx.PixelOffsetMode = PixelOffsetMode.None;
                grfx.DrawImage(image, rctImage, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                
                imageAttributes.Dispose();
                if (thumbnail.IsRaw)
                {
                    // Temporary 16-pixel bold font in the thumbnail's font family, disposed right
                    // after the label is drawn.
                    Font fontRaw = new Font(thumbnail.Font.FontFamily.Name, 16, FontStyle.Bold, GraphicsUnit.Pixel);

                    grfx.TextRenderingHint = TextRenderingHint.AntiAlias;
                    // Four black copies around the position (x + 2, y + 2), then a white copy on
                    // top, give a white label with a dark outline readable over any picture.
                    grfx.DrawString("RAW", fontRaw, Brushes.Black, rctImage.X + 2, rctImage.Y + 1);
                    grfx.DrawString("RAW", fontRaw, Brushes.Black, rctImage.X + 1, rctImage.Y + 2);
                    grfx.DrawString("RAW", fontRaw, Brushes.Black, rctImage.X + 3, rctImage.Y + 2);
                    grfx.DrawString("RAW", fontRaw, Brushes.Black, rctImage.X + 3, rctImage.Y + 3);
                    grfx.DrawString("RAW", fontRaw, Brushes.White, rctImage.X + 2, rctImage.Y + 2);

                    fontRaw.Dispose();
                }
                // Grows the rectangle by one pixel on each side so the dark-dark frame sits just
                // outside the picture: for a picture at (16, 13) of 80 by 60, rct goes from (16,
                // 13, 79, 59) to (15, 12, 81, 61).
                rct.X -= 1;
                rct.Y -= 1;
                rct.Width += 2;
                rct.Height += 2;
                grfx.DrawRectangle(penDarkDark, rct);
                // Grows by two more pixels on each side, to (13, 10, 85, 65) in the example, for
                // the outer button frame drawn with its flag set to true and only the dark and
                // light pens.
                rct.X -= 2;
                rct.Y -= 2;
                rct.Width += 4;
                rct.Height += 4;
                WelmeRa.Controls.PushButton.DrawButton(grfx, rct, true, null, null, penDark, penLight);
                
                // The caption is drawn only when both the thumbnail and the control ask for it.
                if (thumbnail.DrawText && thumbnail.ThumbnailControl.Thumbnail_ShowCaption) 
                {
                    DrawText(thumbnail, grfx, thumbnail.GetLines());
                }
            }
        }

        /// <summary>
        /// Draws a folder or album icon scaled to the image box and, once the folder is loaded, its
        /// content picture inset into the icon.
        /// </summary>
        public override void Paint(DirectoryThumbnail thumbnail, Graphics grfx)
        {
            Rectangle rctThumbnail = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
            Rectangle rctThumbnailButton = new Rectangle(rctThumbnail.X, rctThumbnail.Y, rctThumbnail.Width - 1, rctThumbnail.Height - 1);

            Brush brush = null;
            Pen penDarkDark = null;
            Pen penDark = null;
            Pen penLight = null;
            if (thumbnail.Selected)
            {
                if (thumbnail.ThumbnailControl.Focused)
                {
                    brush = brushSelection;
                    penDarkDark = penSelectionDarkDark;
                    penDark = penSelectionDark;
                    penLight = penSelectionLight;
                }
                else
                {
                    brush = brushHalfSelection;
                    penDarkDark = penHalfSelectionDarkDark;
                    penDark = penHalfSelectionDark;
                    penLight = penHalfSelectionLight;
                }
            }
            else if (thumbnail.MouseOverEffect)
            {
                brush = brushQuarterSelection;
                penDarkDark = penQuarterSelectionDarkDark;
                penDark = penQuarterSelectionDark;
                penLight = penQuarterSelectionLight;
            }
            else
            {
                brush = brushThumbnail;
                penDarkDark = penThumbnailDarkDark;
                penDark = penThumbnailDark;
                penLight = penThumbnailLight;
            }

            WelmeRa.Controls.PushButton.DrawButton(grfx, rctThumbnailButton, false, brush, penDarkDark, penDark, penLight);
            if (thumbnail.IsCut)
            {
                grfx.DrawRectangle(penBorderDash1, rctThumbnailButton);
                grfx.DrawRectangle(penBorderDash2, rctThumbnailButton);
            }

            // Albums and plain folders use different icons from the control.
            Image image = thumbnail.IsAlbum ? thumbnail.ThumbnailControl.ImgThumbnailAlbum : thumbnail.ThumbnailControl.ImgThumbnailDirectory;
            // The icon is scaled with the same isotropic fitting used for large pictures, so it
            // fills the image box without distortion.
            Size imageSize = Pictures.IsotropicSize.GetIsotropicSize(image.Size, new Size(thumbImageWidth, thumbImageHeight), false);
            Rectangle rctImage = new Rectangle(ImageBorderWidth - imageSize.Width >> 1, ImageBorderHeight - imageSize.Height >> 1, imageSize.Width, imageSize.Height);
           
            grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
            
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
            if (image != null)
            {
                grfx.DrawImage(image,
                    rctImage,
                    0, 0, image.Width, image.Height,
                    GraphicsUnit.Pixel,
                    imageAttributes);
            }
            
            // Folders not yet loaded show only the icon and the caption.
            image = thumbnail.State == ThumbnailState.Loaded ? thumbnail.Image : null;
            if (image != null)
            {
                // Insets the content picture by fixed fractions of the icon rectangle: for an icon
                // of 128 by 96 at (x, y) it is placed at (x + 4, y + 11) with size 119 by 65,
                // integer division truncating each fraction.
                Rectangle rctContentImage = new Rectangle(
                    rctImage.X + rctImage.Width / 64 + 2,
                    rctImage.Y + 3 * rctImage.Height / 32 + 2,
                    123 * rctImage.Width / 128 - 4,
                    23 * rctImage.Height / 32 - 4);

                grfx.DrawImage(image,
                    rctContentImage,
                    0, 0, image.Width, image.Height,
                    GraphicsUnit.Pixel,
                    imageAttributes);
                // The black outline is drawn on the same rectangle as the picture, so it covers
                // its left and top pixels and lies one pixel past its right and bottom edges.
                grfx.DrawRectangle(Pens.Black, rctContentImage);
            }

            imageAttributes.Dispose();

            if (thumbnail.ThumbnailControl.Thumbnail_ShowCaption) {
                DrawText(thumbnail, grfx, thumbnail.GetLines());
            }
        }

        /// <summary>
        /// Draws the button background and the file's shell icon, centred in the image box,
        /// followed by the caption.
        /// </summary>
        public override void Paint(FileThumbnail thumbnail, Graphics grfx)
        {
            Rectangle rctThumbnail = new Rectangle(0, 0, thumbnail.ThumbnailControl.Thumbnail_Width, thumbnail.ThumbnailControl.Thumbnail_Height);
            Rectangle rctThumbnailButton = new Rectangle(rctThumbnail.X, rctThumbnail.Y, rctThumbnail.Width - 1, rctThumbnail.Height - 1);

            Brush brush = null;
            Pen penDarkDark = null;
            Pen penDark = null;
            Pen penLight = null;
            if (thumbnail.Selected)
            {
                if (thumbnail.ThumbnailControl.Focused)
                {
                    brush = brushSelection;
                    penDarkDark = penSelectionDarkDark;
                    penDark = penSelectionDark;
                    penLight = penSelectionLight;
                }
                else
                {
                    brush = brushHalfSelection;
                    penDarkDark = penHalfSelectionDarkDark;
                    penDark = penHalfSelectionDark;
                    penLight = penHalfSelectionLight;
                }
            }
            else if (thumbnail.MouseOverEffect)
            {
                brush = brushQuarterSelection;
                penDarkDark = penQuarterSelectionDarkDark;
                penDark = penQuarterSelectionDark;
                penLight = penQuarterSelectionLight;
            }
            else
            {
                brush = brushThumbnail;
                penDarkDark = penThumbnailDarkDark;
                penDark = penThumbnailDark;
                penLight = penThumbnailLight;
            }

            WelmeRa.Controls.PushButton.DrawButton(grfx, rctThumbnailButton, false, brush, penDarkDark, penDark, penLight);
            if (thumbnail.IsCut)
            {
                grfx.DrawRectangle(penBorderDash1, rctThumbnailButton);
                grfx.DrawRectangle(penBorderDash2, rctThumbnailButton);
            }

            // A 32 by 32 size is fitted into the image box only to find a centred position; the
            // icon service receives just the top-left corner.
            Size imageSize = Pictures.IsotropicSize.GetIsotropicSize(
                new Size(32, 32),
                new Size(thumbImageWidth, thumbImageHeight), false);
            Rectangle rctImage = new Rectangle(ImageBorderWidth - imageSize.Width >> 1, ImageBorderHeight - imageSize.Height >> 1, imageSize.Width, imageSize.Height);
           
            grfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            grfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
            
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
            // The icon service draws the icon for the file path at the computed position.
            FileIconService.DrawIcon(grfx, thumbnail.Path, rctImage.X, rctImage.Y);
            imageAttributes.Dispose();

            if (thumbnail.ThumbnailControl.Thumbnail_ShowCaption) {
                DrawText(thumbnail, grfx, thumbnail.GetLines());
            }
        }

        /// <summary>
        /// Draws the thumbnail as an image thumbnail, then centres a copy count such as "3×" over
        /// the picture area when a copy font is set.
        /// </summary>
        public override void Paint(PrintThumbnail thumbnail, Graphics grfx)
        {
            // The cast selects the ImageThumbnail overload; without it overload resolution would
            // pick this method again and recurse endlessly.
            Paint((ImageThumbnail)thumbnail, grfx);
            if (thumbnail.FntCopy == null)
            {
                return;
            }

            grfx.TextRenderingHint = TextRenderingHint.AntiAliasGridFit; 

            string strCopies = thumbnail.Copies.ToString() + "×";
            // Rounds the measured text size up to whole pixels so the centring works in integers.
            Size sizeCopies = Size.Ceiling(grfx.MeasureString(strCopies, thumbnail.FntCopy));
            // Centres horizontally in the thumbnail and vertically in the area above the caption:
            // for width 112 and a label 30 wide, x = 82 >> 1 = 41.
            int x = thumbnail.ThumbnailControl.Thumbnail_Width - sizeCopies.Width >> 1;
            int y = thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - sizeCopies.Height >> 1;
            // A black copy one pixel down and right with a white copy one pixel up and left gives
            // the count a drop shadow.
            grfx.DrawString(strCopies, thumbnail.FntCopy, Brushes.Black, x + 1, y + 1);
            grfx.DrawString(strCopies, thumbnail.FntCopy, Brushes.White, x - 1, y - 1);
        }

        /// <summary>
        /// Draws the thumbnail as an image thumbnail, then centres the plugin's icon on a small
        /// button over the picture and draws the caption.
        /// </summary>
        public override void Paint(FilterThumbnail thumbnail, Graphics grfx)
        {
            Paint((ImageThumbnail)thumbnail, grfx);

            Icon icon = thumbnail.Plugin.Instance.Icon;
            Pen penDarkDark;
            if (icon != null)
            {
                Rectangle rctIcon = new Rectangle(
                    thumbnail.ThumbnailControl.Thumbnail_Width - icon.Width >> 1,
                    thumbnail.ThumbnailControl.Thumbnail_HeightNoCaption - icon.Height >> 1,
                    icon.Width, icon.Height);

                Brush brush = null;
                Pen penDark = null;
                Pen penLight = null;
                bool mouseOverEffect = thumbnail.MouseOverEffect;
                // Translucent tools are used while the pointer is over the thumbnail or the
                // preview is not loaded; otherwise the shared palette tools are used.
                bool ownTools = mouseOverEffect || thumbnail.State != ThumbnailState.Loaded;
                if (ownTools)
                {
                    // Alpha 63 of 255 makes the button about one quarter opaque over the picture;
                    // these objects are created per call and disposed after drawing.
                    brush = new SolidBrush(Color.FromArgb(63, penThumbnail.Color));
                    penDarkDark = new Pen(Color.FromArgb(63, penThumbnailDarkDark.Color));
                    penDark = new Pen(Color.FromArgb(63, penThumbnailDark.Color));
                    penLight = new Pen(Color.FromArgb(63, penThumbnailLight.Color));
                }
                else
                {
                    brush = brushThumbnail;
                    penDarkDark = penThumbnailDarkDark;
                    penDark = penThumbnailDark;
                    penLight = penThumbnailLight;
                }
                // The button starts four pixels left of and above the icon and is seven pixels
                // larger than it in each direction, framing the icon on all sides.
                WelmeRa.Controls.PushButton.DrawButton(grfx, new Rectangle(rctIcon.X - 4, rctIcon.Y - 4, rctIcon.Width + 7, rctIcon.Height + 7), false, brush, penDarkDark, penDark, penLight);

                // Only the tools created in this call are disposed; the shared fields must stay
                // alive for later paints.
                if (ownTools)
                {
                    brush.Dispose();
                    penDarkDark.Dispose();
                    penDark.Dispose();
                    penLight.Dispose();
                }
                // Draws the icon at its own size, centred inside the button just drawn.
                grfx.DrawIconUnstretched(icon, rctIcon);
            }
            DrawText(thumbnail, grfx, thumbnail.GetLines());
        }
        /// <summary>
        /// Inverse of ImageBorderWidth: removes both margins, so a thumbnail width of 112 gives an
        /// image width of 100.
        /// </summary>
        public override int GetImageWidth(int thumbWidth)
        {
            return thumbWidth - SPACING * 2;
        }

        /// <summary>
        /// This painter keeps no state beyond its tools, so there is nothing to refresh when the
        /// palette changes.
        /// </summary>
        public override void Update(ThumbnailControl thumbnailCtrl)
        {
        }

        /// <summary>
        /// Builds every tool from the palette; the half-selection colours are mixed from the
        /// full-selection ones and the quarter colours from the half ones, so these steps must keep
        /// their order.
        /// </summary>
        protected override void CreateTools(ThumbnailControl thumbnailCtrl)
        {
            penBorderDash1 = new Pen(pal.Background, 1f);
            // Both pens use one-on, one-off dashes; offsets 0 and 1 put the second pen's dots in
            // the first pen's gaps.
            penBorderDash1.DashPattern = new float[2] { 1, 1 };
            penBorderDash1.DashOffset = 0;
            penBorderDash2 = new Pen(pal.DarkDark, 1f);
            penBorderDash2.DashPattern = new float[2] { 1, 1 };
            penBorderDash2.DashOffset = 1;

            ColorSpaceConverter cscvt = new ColorSpaceConverter();

            brushThumbnail = new SolidBrush(pal.Normal);
            penThumbnail = new Pen(pal.Normal);
            penThumbnailLight = new Pen(pal.Light);
            penThumbnailDark = new Pen(pal.Dark);
            penThumbnailDarkDark = new Pen(pal.DarkDark);

            brushSelection = new SolidBrush(pal.Highlight);
            // Selection edge colours come from the converter, using the Normal shade, the matching
            // palette shade and Highlight.
            penSelectionLight = new Pen(cscvt.DeriveColor(pal.Normal, pal.Light, pal.Highlight));
            penSelectionDark = new Pen(cscvt.DeriveColor(pal.Normal, pal.Dark, pal.Highlight));
            penSelectionDarkDark = new Pen(cscvt.DeriveColor(pal.Normal, pal.DarkDark, pal.Highlight));

            // The cast is valid because brushSelection was created as a SolidBrush just above; the
            // same holds for brushHalfSelection two steps further on.
            brushHalfSelection = new SolidBrush(cscvt.MixColors(((SolidBrush)brushSelection).Color, pal.Normal));
            penHalfSelectionLight = new Pen(cscvt.MixColors(penSelectionLight.Color, pal.Light));
            penHalfSelectionDark = new Pen(cscvt.MixColors(penSelectionDark.Color, pal.Dark));
            penHalfSelectionDarkDark = new Pen(cscvt.MixColors(penSelectionDarkDark.Color, pal.DarkDark));

            // Mixing the half-selection colour with the palette shade again gives the weaker
            // quarter tone used for mouse-over.
            brushQuarterSelection = new SolidBrush(cscvt.MixColors(((SolidBrush)brushHalfSelection).Color, pal.Normal));
            penQuarterSelectionLight = new Pen(cscvt.MixColors(penHalfSelectionLight.Color, pal.Light));
            penQuarterSelectionDark = new Pen(cscvt.MixColors(penHalfSelectionDark.Color, pal.Dark));
            penQuarterSelectionDarkDark = new Pen(cscvt.MixColors(penHalfSelectionDarkDark.Color, pal.DarkDark));

            brushText = new SolidBrush(pal.Text);
            brushTextSelected = new SolidBrush(pal.HighlightText);
            // Alpha 127 makes these text brushes about half transparent.
            brushHalfText = new SolidBrush(Color.FromArgb(127, pal.Text));
            brushHalfTextSelected = new SolidBrush(Color.FromArgb(127, pal.HighlightText));
        }

        /// <summary>
        /// Computes the outer thumbnail, caption and picture sizes from the image size and the
        /// caption line count and hands them to the control.
        /// </summary>
        protected override void SetThumbnailSize(ThumbnailControl thumbnailCtrl)
        {
            int width = DefaultThumbnailPainter.SPACING + thumbImageWidth + DefaultThumbnailPainter.SPACING;
            int textWidth = thumbImageWidth + 4;
            int heightNoCaption = DefaultThumbnailPainter.SPACING + thumbImageHeight + DefaultThumbnailPainter.SPACING;
            int lineCount = GetLineCount(thumbnailCtrl);
            // Adds one font height per caption line plus four pixels: with an image height of 75,
            // two lines and a 12-pixel font, height = 6 + 75 + 24 + 4 + 6 = 115.
            int height = DefaultThumbnailPainter.SPACING + thumbImageHeight +
                lineCount * thumbnailCtrl.CaptionFontSizePixels + 4 + DefaultThumbnailPainter.SPACING;

            // The text width is four pixels wider than the image, e.g. 104 for an image of 100
            // inside a thumbnail of 112, which DrawText centres at X = 4.
            thumbnailCtrl.SetThumbnailSizes(width, textWidth, heightNoCaption, height, lineCount);
        }
    }
    #endregion
}
