/*
 * Draws the command's text once into the bitmap. It measures the text, turns the percentage
 * offsets into pixels, places the text by the alignment code, and paints it with a brush whose
 * alpha comes from the opacity percentage. A null bitmap, a command of another type or empty text
 * draws nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using CommandInterface;
using Languages;

namespace Watermark
{
    public sealed class WatermarkJob : BitmapJobSingle
    {
        // the name of the current class, necessary for internationalization
        private const String CLASS_NAME = "WatermarkJob";

        private Language language;

        #region Constructors

        public WatermarkJob(Language language)
        {
            this.language = language;
        }

        #endregion


        #region Methods

        public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
        {
            // A null argument or a command of another type leaves the bitmap untouched without
            // error.
            if (bitmap == null || cmdImage == null || !(cmdImage is WatermarkCommand))
            {
                return;
            }

			WatermarkCommand currentCommand = (WatermarkCommand)cmdImage;

			// if text is empty, return
			if (currentCommand.StrText == "")
			{
				return;
			}

            // report progress
            spea.Covered = 0;
            spea.Total = 1;
            spea.Message = language.Translate(
                "Watermarking image...", CLASS_NAME);
            PerformShowProgress();

			Font currentFont = new Font(currentCommand.FontFamily, currentCommand.FontSize, currentCommand.FontStyle);
			Graphics g = Graphics.FromImage(bitmap);
			if (currentCommand.AntiAlias)
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}
			else
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
			}
			// Size.Ceiling rounds up to whole pixels, e.g. 123.4 × 36.2 becomes 124 × 37.
			Size textSize = Size.Ceiling(g.MeasureString(currentCommand.StrText, currentFont));

			// Offsets are percentages of the image size: 10 on an 800-pixel width gives
			// Math.Round(800 * 10 * 0.01) = 80.
			Int32 hOffset = (Int32)Math.Round(bitmap.Width * currentCommand.HOffset * 0.01);
			Int32 vOffset = (Int32)Math.Round(bitmap.Height * currentCommand.VOffset * 0.01);

			// Alignment 1, 4 and 7 anchor left, 2, 5 and 8 centre, and any other value right; 1–3
			// anchor top, 4–6 middle, and any other value bottom. With width 800, text width 200
			// and offset 80, left gives 80, centre gives (800 - 200) / 2 + 80 = 380, and right
			// gives 800 - 200 - 80 = 520. Text wider than the image gives a negative centre or
			// right position.
			Int32 hLocation = 0;
			Int32 vLocation = 0;
			// setting horizontal
			if (currentCommand.Alignment == 1 || currentCommand.Alignment == 4 || currentCommand.Alignment == 7)
			{
				// left
				hLocation = hOffset;
			}
			else if (currentCommand.Alignment == 2 || currentCommand.Alignment == 5 || currentCommand.Alignment == 8)
			{
				// middle
				hLocation = (bitmap.Width - textSize.Width) / 2 + hOffset;
			}
			else
			{
				// right
				hLocation = bitmap.Width - textSize.Width - hOffset;
			}
			// setting vertical
			if (currentCommand.Alignment == 1 || currentCommand.Alignment == 2 || currentCommand.Alignment == 3)
			{
				// top
				vLocation = vOffset;
			}
			else if (currentCommand.Alignment == 4 || currentCommand.Alignment == 5 || currentCommand.Alignment == 6)
			{
				// middle
				vLocation = (bitmap.Height - textSize.Height) / 2 + vOffset;
			}
			else
			{
				// bottom
				vLocation = bitmap.Height - textSize.Height - vOffset;
			}

			// draw
			Brush blend = new SolidBrush(Color.FromArgb(((Int32)(currentCommand.Alpha * 255 / 100)), currentCommand.FontColor));
			// The opacity percentage scales to 0–255 in integer arithmetic, so 80 gives 80 * 255 /
			// 100 = 204; the brush keeps FontColor's RGB.
			g.DrawString(currentCommand.StrText, currentFont, blend, (Single)hLocation, (Single)vLocation);

			g.Dispose();
        }

        #endregion // Methods
    }
}
