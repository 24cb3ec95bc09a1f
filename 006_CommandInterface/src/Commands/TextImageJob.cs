/*
 * Draws a text command's string onto a bitmap. Run translates a Graphics to the command's
 * position, rotates it by the command's angle, builds a font and passes the work to DrawText.
 * GetFont and DrawText are public and take a pixelSize scale, so TextTool reuses them to paint a
 * zoomed preview, while Run always passes 1.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Languages; 
using CommandInterface;

namespace CommandInterface.Commands
{
	/// <summary>
	/// Represents a toolbar job draw a text in bitmap.
	/// </summary>
	public sealed class TextImageJob : BitmapJobSingle
	{
		private Language language;
		
		public TextImageJob(Language language)
		{
			this.language = language;
		}

		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Leaves the bitmap unchanged if either argument is null or the command is not a
			// TextImageCommand.
			if(bitmap == null || cmdImage == null || !(cmdImage is TextImageCommand))
			{
				return;
			}
			TextImageCommand cmd = (TextImageCommand)cmdImage;

			Graphics grfx = Graphics.FromImage(bitmap);
			grfx.TranslateTransform(cmd.PositionX, cmd.PositionY);
			// The angle is stored in radians, but RotateTransform takes degrees, so π/2 becomes
			// 90. Rotating after translating turns the text about its position point.
			grfx.RotateTransform((float)(cmd.Angle* 180 / Math.PI));
			
			Font font = GetFont(cmd, 1);
			
			DrawText(grfx, cmd, cmd.TextValue, font, 1);
			
			grfx.Dispose();
		}
	
		public Font GetFont(TextImageCommand cmd, double pixelSize)
		{
			// The size is scaled by pixelSize and given in pixels, so size 20 at pixelSize 2 gives
			// 40-pixel text.
			return new Font(cmd.FontName, (float)(cmd.FontSize * pixelSize), (FontStyle)(int)cmd.FontStyle, GraphicsUnit.Pixel);
		}
		
		public void DrawText(Graphics grfx, TextImageCommand cmd, string strText, Font font, double pixelSize)
		{
			if(cmd.Antialiasing)
			{
				grfx.SmoothingMode = SmoothingMode.HighQuality;
				grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			}
			else
			{
				grfx.SmoothingMode = SmoothingMode.None;
				grfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
			}

			// Opacity becomes the alpha channel of the font colour.
			Color c = Color.FromArgb((int)cmd.Opacity, cmd.FontColor);
			Brush brush = null;
			if(cmd.Brush == 0) // solid
			{
				brush = new SolidBrush(c);
			}
			else // hatch
			{
				// Brush value 0 means solid; any other value n picks hatch style n-1 on a
				// transparent background.
				brush = new HatchBrush((HatchStyle)(cmd.Brush - 1), c, Color.Transparent);
			}
			
			if(cmd.UsePen == false)
			{
				grfx.DrawString(strText, font, brush, 0, 0);
			}
			else
			{
				GraphicsPath gp = new GraphicsPath();
				// Outlines the glyphs at the origin of the already translated and rotated
				// graphics, using the font's family, style and size.
				gp.AddString(strText, font.FontFamily, (int)font.Style, font.Size, new Point(0, 0), new StringFormat());
				Pen p = new Pen(brush, (float)(cmd.PenSize * pixelSize));
				p.DashStyle = (DashStyle)cmd.Pen;
				// Values 0, 1 and 2 map to Flat, Round and Triangle; any other value leaves the
				// pen's default cap.
				switch(cmd.PenDashCap)
				{
				case 0:
					p.DashCap = DashCap.Flat;
					break;

				case 1:
					p.DashCap = DashCap.Round;
					break;

				case 2:
					p.DashCap = DashCap.Triangle;
					break;

				}
				grfx.DrawPath(p, gp);
				p.Dispose();
				gp.Dispose();
			}
			
			brush.Dispose();
		}
	}
}
