/*
 * Rotates or flips a bitmap according to a RotateFlipImageCommand, after showing a progress
 * message. Run picks a translated message, resets the shared progress fields and raises the
 * progress display. It then either calls Bitmap.RotateFlip in place for the fixed types, or calls
 * FreeRotate for an arbitrary angle. FreeRotate draws into a new bitmap, can fit that bitmap back
 * onto a canvas of the original size, and swaps the result into the caller's reference.
 */
namespace CommandInterface.Commands
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using Pictures;
	using Languages;
	/// <summary>
	/// This class provide method to rotate and flip an image.
	/// </summary>
	public sealed class RotateFlipJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "RotateFlipJob";
		private Language language;

		public RotateFlipJob(Language language)
		{
			this.language = language;
		}

		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (cmdImage == null || !(cmdImage is RotateFlipImageCommand)) return;
			RotateFlipImageCommand cmd = (RotateFlipImageCommand) cmdImage;
			string message = "";
			// Only free rotation and the plain 90 and 270 turns count as rotating. Every other
			// RotateFlipType, including Rotate180FlipNone and the flips, shows the flipping
			// message.
			if (cmd.FreeRotate || cmd.RotateFlipType == RotateFlipType.Rotate90FlipNone || cmd.RotateFlipType == RotateFlipType.Rotate270FlipNone)
			{
				message = this.language.Translate("Rotating image...", RotateFlipJob.CLASS_NAME);
			}
			else
			{
				message = this.language.Translate("Flipping image...", RotateFlipJob.CLASS_NAME);
			}
			this.spea.Covered = 0;
			this.spea.Total = 0;
			this.spea.Message = message;
			this.PerformShowProgress();
			if (cmd.FreeRotate)
			{
				// The input argument keeps the original reference, while the ref parameter lets
				// FreeRotate replace the caller's bitmap with the new one.
				this.FreeRotate(bitmap, ref bitmap, cmd);
			}
			else
			{
				bitmap.RotateFlip(cmd.RotateFlipType);
			}
		}

		public void FreeRotate(Bitmap input, ref Bitmap output, RotateFlipImageCommand cmd)
		{
			Point[] points = new Point[4];
			points[0] = new Point(0, 0);
			points[1] = new Point(input.Width - 1, 0);
			points[2] = new Point(0, input.Height - 1);
			points[3] = new Point(input.Width - 1, input.Height - 1);
			Matrix matrix = new Matrix();
			matrix.Reset();
			matrix.Rotate(cmd.Angle);
			// Rotating about the origin can move corners to negative coordinates. For a 100x50
			// image at 90 degrees, (99,0), (0,49) and (99,49) map to (0,99), (-49,0) and (-49,99),
			// so after shifting by the minimum the canvas is 49x99.
			matrix.TransformPoints(points);
			// Normalize to (0,0)
			int nx = Math.Min(Math.Min(Math.Min(points[0].X, points[1].X), points[2].X), points[3].X);
			int ny = Math.Min(Math.Min(Math.Min(points[0].Y, points[1].Y), points[2].Y), points[3].Y);
			for (int i=0;i<4;i++)
			{
				points[i].X -= nx;
				points[i].Y -= ny;
			}
			int nw = Math.Max(Math.Max(Math.Max(points[0].X, points[1].X), points[2].X), points[3].X);
			int nh = Math.Max(Math.Max(Math.Max(points[0].Y, points[1].Y), points[2].Y), points[3].Y);
			Bitmap bmpResult = new Bitmap(nw, nh, PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(bmpResult);
			g.InterpolationMode = cmd.Interpolation;
			g.Clear(cmd.ColBackground);
			g.DrawImage(input, new Point[] {
				points[0], points[1], points[2]});
			g.Dispose();
			if (cmd.KeepOriginalSize)
			{
				Bitmap temp = new Bitmap(input.Width, input.Height, PixelFormat.Format32bppPArgb);

				g = Graphics.FromImage(temp);
				g.InterpolationMode = cmd.Interpolation;
				Rectangle inputRect = new Rectangle(0, 0, bmpResult.Width, bmpResult.Height);
				Point pos = Point.Empty;
				Size imageSize = Size.Empty;
				if (cmd.Crop)
				{
					// The result is centred at its natural size, and the offset can be negative: a
					// 99 pixel tall result on a 50 pixel canvas gets y = -25, so the overflow is
					// clipped.
					pos = new Point((temp.Width - bmpResult.Width) >> 1, (temp.Height - bmpResult.Height) >> 1);
					imageSize = bmpResult.Size;
				}
				else
				{
					imageSize = IsotropicSize.GetIsotropicSize(bmpResult.Size, temp.Size, false);
					pos = new Point((temp.Width - imageSize.Width) >> 1, (temp.Height - imageSize.Height) >> 1);
				}

				Brush bgBrush = new SolidBrush(cmd.ColBackground);

				g.FillRectangle(bgBrush, 0, 0, output.Width, output.Height);
				g.DrawImage(bmpResult, new Rectangle(pos, imageSize), inputRect, GraphicsUnit.Pixel);

				bgBrush.Dispose();

				g.Dispose();
				bmpResult.Dispose();
				output = temp;
			}
			else
			{
				output = bmpResult;
			}
		}
	}
}
