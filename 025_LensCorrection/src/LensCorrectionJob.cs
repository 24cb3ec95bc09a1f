/*
 * Applies a radial lens correction to the pixels inside a bounding box and hands the caller a
 * corrected 32bpp premultiplied-ARGB copy in place of its bitmap. Run derives per-axis strengths
 * and a center, locks the source, and stores both in fields that the sampling helpers read. For
 * each output pixel it maps the position back into the source with GetTransformedXY, then samples
 * either the single pixel at the floored position or a 4x4 bicubic neighbourhood. The helpers
 * return colors through the shared R, G, B fields, so every call overwrites the last result and
 * callers must copy it out before sampling again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace LensCorrection
{
    public sealed class LensCorrectionJob : BitmapJobSingle
    {
        private const string CLASS_NAME = "LensCorrectionJob";

        #region Members

        private Language language;

		/// <summary>
		/// Kept in a field so GetPointColor can read it; it is only valid between LockBits and
		/// UnlockBits in Run.
		/// </summary>
		private BitmapData bdIn;		// Source (original) bitmap
		/// <summary>
		/// Filled by ComputeOffsets; Scan0 + vOffset[y] + hOffset[x] is the address of pixel (x, y)
		/// in both the source and output data.
		/// </summary>
		private int[] vOffset;			// Vertical offset of BitmapData
		private int[] hOffset;			// Horizontal offset
        private unsafe byte* pIn;

        /// <summary>
        /// Per-axis correction strengths, set in Run before any pixel is transformed.
        /// </summary>
        private double ax, ay;
        private int cx, cy; // center x and y
        /// <summary>
        /// Last sampled color, written by GetPointColor and the Cubic combinations and read by Run
        /// and GetCubicRow.
        /// </summary>
        private byte R, G, B;

        #endregion	// Members

        public LensCorrectionJob(Language language)
        {
            this.language = language;
        }

        #region Main Procedure

        public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
        {
            // A null argument or a command of another type leaves the bitmap untouched.
            if (bitmap == null || cmdImage == null || !(cmdImage is LensCorrectionCommand))
                return;

            LensCorrectionCommand cmd = (LensCorrectionCommand)cmdImage;

            this.spea.Covered = 0;
            this.spea.Total = boundingBox.Width * boundingBox.Height;
            this.spea.Message = this.language.Translate("Transforming image...", CLASS_NAME);
            // For a 200x100 box, Total is 20000 and reportInterval is 400, so progress and stop
            // checks happen about 50 times; the minimum of 1 keeps the modulo from dividing by
            // zero on boxes under 50 pixels.
            int reportInterval = Math.Max(this.spea.Total / 50, 1);
            base.PerformShowProgress();

            // calculate amount of correction
            double amt = (double)cmd.Amount / 1000.0;
            // amt is Amount/1000, so the default 25 gives 0.025; for a 400x200 box ax =
            // 0.025*200/400 = 0.0125 and ay = 0.025.
            this.ax = boundingBox.Width > boundingBox.Height ? (amt * boundingBox.Height / boundingBox.Width) : amt;
            this.ay = boundingBox.Width > boundingBox.Height ? amt : amt * boundingBox.Width / boundingBox.Height;

            // Center of the box rounded down: X=0, Right=400 gives (0+399)>>1 = 199.
            this.cx = (boundingBox.X + boundingBox.Right - 1) >> 1;
            this.cy = (boundingBox.Y + boundingBox.Bottom - 1) >> 1;

            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Output starts as a copy of the input; only pixels inside the bounding box are rewritten.
            Bitmap bitmapOut = bitmap.Clone(rect, PixelFormat.Format32bppPArgb);

            // Both bitmaps are locked with the same rectangle and pixel format, and the offsets
            // computed from bdIn are also used to address bdOut.
            this.bdIn = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            BitmapData bdOut = bitmapOut.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

            hOffset = null;
            vOffset = null;
            base.ComputeOffsets(bdIn, ref hOffset, ref vOffset);

            // note that "byte* pOut" is at the first index of entire picture
            // (not boundingBox.X, boundingBox.Y) (for GetTransformedXY)
            byte* pOut = (byte*)bdOut.Scan0;
            // Needed because break only leaves the inner x loop; the flag also ends the outer y
            // loop.
            bool stopped = false;

            // The two branches differ only in the sampler called for each pixel.
            if (cmd.HighQuality)
            {
                for (int y = boundingBox.Y; y < boundingBox.Bottom && !stopped; y++)
                {
                    for (int x = boundingBox.X; x < boundingBox.Right; x++)
                    {
                        this.GetTransformedPointColorBicubic(x, y);
                        pOut = ((byte*)bdOut.Scan0) + vOffset[y] + hOffset[x];
                        // Alpha is always written as 255, whatever the source alpha was.
                        pOut[3] = 255;
                        pOut[2] = this.R;
                        pOut[1] = this.G;
                        pOut[0] = this.B;

                        this.spea.Covered++;
                        if ((this.spea.Covered % reportInterval) == 0)
                        {
                            if (base.PerformCheckStop())
                            {
                                stopped = true;
                                break;
                            }
                            else
                                base.PerformShowProgress();
                        }
                    }
                }
            } // if (cmd.HighQuality)
            else
            {
                for (int y = boundingBox.Y; y < boundingBox.Bottom && !stopped; y++)
                {
                    for (int x = boundingBox.X; x < boundingBox.Right; x++)
                    {
                        this.GetTransformedPointColor(x, y);
                        pOut = ((byte*)bdOut.Scan0) + vOffset[y] + hOffset[x];
                        pOut[3] = 255;
                        pOut[2] = this.R;
                        pOut[1] = this.G;
                        pOut[0] = this.B;

                        this.spea.Covered++;
                        if ((this.spea.Covered % reportInterval) == 0)
                        {
                            if (base.PerformCheckStop())
                            {
                                stopped = true;
                                break;
                            }
                            else
                                base.PerformShowProgress();
                        }
                    }
                }
            } // if (cmd.HighQuality) else

            // Both bitmaps are unlocked before the swap; after a stop the partly processed output
            // is still returned, with unvisited pixels keeping their cloned original values.
            bitmap.UnlockBits(this.bdIn);
            bitmapOut.UnlockBits(bdOut);

            Bitmap tmpBitmap = bitmap;
            bitmap = bitmapOut;
            tmpBitmap.Dispose();
        }

        /// <summary>
        /// Nearest-style sampling: takes the pixel at the floored mapped position with no blending.
        /// </summary>
        private void GetTransformedPointColor(int x, int y)
        {
            double ttx = -1.0, tty = -1.0;
            this.GetTransformedXY(x, y, ref ttx, ref tty);
            int tx = (int)Math.Floor(ttx);
            int ty = (int)Math.Floor(tty);

            this.GetPointColor(tx, ty);
        }

        private unsafe void GetPointColor(int x, int y)
        {
            // Positions outside the image read as black, which fills corners pulled in from beyond
            // the edge.
            if (x < 0 || x >= this.bdIn.Width || y < 0 || y >= this.bdIn.Height)
                this.R = this.G = this.B = 0;
            else
            {
                pIn = ((byte*)this.bdIn.Scan0) + vOffset[y] + hOffset[x];
                this.R = pIn[2];
                this.G = pIn[1];
                this.B = pIn[0];
            }
        }

        /// <summary>
        /// Normalizes around the center, scales the radius by 1 - a*r^2 and maps back; with amount
        /// 0 this returns x itself. With cx=199, ax=0.0125, x=398, y=cy: nx=1, tx=0.9875,
        /// ttx=395.5, so edge pixels sample from nearer the center.
        /// </summary>
        private void GetTransformedXY(int x, int y, ref double ttx, ref double tty)
        {
            double nx = (double)(x - cx) / (double)cx;
            double ny = (double)(y - cy) / (double)cy;

            double tx = nx * (1.0 - this.ax * (nx * nx + ny * ny));
            double ty = ny * (1.0 - this.ay * (nx * nx + ny * ny));

            ttx = (tx + 1.0) * cx;
            tty = (ty + 1.0) * cy;
        }

        /// <summary>
        /// dx and dy are the fractional parts in [0,1); four rows at ty-1..ty+2, each spanning
        /// tx-1..tx+2, are interpolated horizontally and then combined vertically by dy.
        /// </summary>
        private void GetTransformedPointColorBicubic(int x, int y)
        {
            double ttx = -1.0, tty = -1.0;
            this.GetTransformedXY(x, y, ref ttx, ref tty);
            int tx = (int)Math.Floor(ttx);
            int ty = (int)Math.Floor(tty);
            double dx = ttx - tx;
            double dy = tty - ty;

            byte cur_R00 = 0, cur_G00 = 0, cur_B00 = 0;
            byte cur_R10 = 0, cur_G10 = 0, cur_B10 = 0;
            byte cur_R20 = 0, cur_G20 = 0, cur_B20 = 0;
            byte cur_R30 = 0, cur_G30 = 0, cur_B30 = 0;

            // row 0
            this.GetCubicRow(tx - 1, ty - 1, dx, ref cur_R00, ref cur_G00, ref cur_B00);

            // row 1
            this.GetCubicRow(tx - 1, ty, dx, ref cur_R10, ref cur_G10, ref cur_B10);

            // row 2
            this.GetCubicRow(tx - 1, ty + 1, dx, ref cur_R20, ref cur_G20, ref cur_B20);

            // row 3
            this.GetCubicRow(tx - 1, ty + 2, dx, ref cur_R30, ref cur_G30, ref cur_B30);

            this.R = Cubic(dy, cur_R00, cur_R10, cur_R20, cur_R30);
            this.G = Cubic(dy, cur_G00, cur_G10, cur_G20, cur_G30);
            this.B = Cubic(dy, cur_B00, cur_B10, cur_B20, cur_B30);
        }

        /// <summary>
        /// Each GetPointColor call overwrites R, G, B, so the four samples are copied into locals
        /// before the next read.
        /// </summary>
        private void GetCubicRow(int x, int y, double offset, ref byte r, ref byte g, ref byte b)
        {
            byte R0 = 0, G0 = 0, B0 = 0;
            byte R1 = 0, G1 = 0, B1 = 0;
            byte R2 = 0, G2 = 0, B2 = 0;
            byte R3 = 0, G3 = 0, B3 = 0;

            this.GetPointColor(x, y);
            R0 = this.R; G0 = this.G; B0 = this.B;
            this.GetPointColor(x + 1, y);
            R1 = this.R; G1 = this.G; B1 = this.B;
            this.GetPointColor(x + 2, y);
            R2 = this.R; G2 = this.G; B2 = this.B;
            this.GetPointColor(x + 3, y);
            R3 = this.R; G3 = this.G; B3 = this.B;

            r = Cubic(offset, R0, R1, R2, R3);
            g = Cubic(offset, G0, G1, G2, G3);
            b = Cubic(offset, B0, B1, B2, B3);
        }

        /// <summary>
        /// Cubic curve-fitting with particular constraints
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <returns></returns>
        private byte Cubic(double offset, int v0, int v1, int v2, int v3)
        {
            // At offset 0 this gives (v0+16*v1+v2)/18 and at offset 1 (v1+16*v2+v3)/18, so equal
            // inputs of 100 return 100; the result is rounded and clamped to 0..255 because the
            // curve can overshoot.
            return (byte)Math.Min
            (
                Math.Max
                (
                    (int)Math.Round
                    (
                        (offset * (offset * (offset * (-7 * v0 + 21 * v1 - 21 * v2 + 7 * v3) + (15 * v0 - 36 * v1 + 27 * v2 - 6 * v3)) + (-9 * v0 + 9 * v2)) + (v0 + 16 * v1 + v2)) / 18.0
                    ),
                    0
                ),
                255
            );
        }

        #endregion	// Main Procedure
    }
}
