/*
 * Convolves a rectangle of a bitmap with the kernel held by a LinearFilteringCommand and replaces
 * the caller's bitmap with the filtered copy. Run first precomputes the product of every byte
 * value with every kernel weight, plus a table that turns raw sums into clamped bytes. It then
 * runs one of four loops: a full 2D window or two 1D passes (Linear), each applied either to the
 * three colour channels or to a single gray value whose change is added to all three. Windows that
 * cross the border read mirrored pixels. Reads come from the original bitmap and writes go to its
 * clone, with Linear mode copying the first pass back before the second.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace FilteringService
{
    public sealed class LinearFilteringJob: BitmapJobSingle
    {
        public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
        {
            // Anything other than a LinearFilteringCommand, a missing kernel, or an even width or
            // height leaves the bitmap untouched; an odd size gives the window a centre pixel.
            if (bitmap == null || cmdImage == null || !(cmdImage is LinearFilteringCommand))
                return;

            LinearFilteringCommand cmd = (LinearFilteringCommand)cmdImage;

            if (cmd.Kernel == null || cmd.Width % 2 == 0 || cmd.Height % 2 == 0)
                return;

            spea.Covered = 0;

            // Linear mode walks the box twice, once per pass, and each pixel visit increments
            // Covered, so the total doubles.
            spea.Total = cmd.Linear ? 2 * boundingBox.Width * boundingBox.Height : boundingBox.Width * boundingBox.Height;

            // This gives roughly fifty progress steps: a 100 by 100 box gives Total 10000 and a
            // check every 200 pixels, and very small boxes fall back to 1.
            int step = Math.Max(spea.Total / 50, 1);

            // map[v, kx, ky] holds v times Kernel[kx, ky] for every byte value v, so the inner
            // loops add table entries instead of multiplying.
            double[, ,] map = new double[256, cmd.Kernel.GetLength(0), cmd.Kernel.GetLength(1)];

            for (int ky = 0; ky < cmd.Kernel.GetLength(1); ky++)
                for (int kx = 0; kx < cmd.Kernel.GetLength(0); kx++)
                    for (int v = 0; v < 256; v++)
                        map[v, kx, ky] = v * cmd.Kernel[kx, ky];

            // These are half sizes: a width of 5 gives 2, so the window for column xi starts at xi
            // - 2.
            int radiusWidth = (cmd.Width - 1) >> 1;
            int radiusHeight = (cmd.Height - 1) >> 1;

            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);

            PixelFormat format = PixelFormat.Format32bppPArgb;

            // The clone, in premultiplied 32-bit ARGB, keeps pixels outside the box as they were.
            // Both bitmaps are locked in the same format, so one pair of offset tables fits both.
            Bitmap resultBitmap = bitmap.Clone(rect, format);

            // Reading from bitmap and writing to resultBitmap means every window within a pass
            // reads unfiltered input.
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, format);
            BitmapData resultBitmapData = resultBitmap.LockBits(rect, ImageLockMode.ReadWrite, format);

            byte* ptr = (byte*)bitmapData.Scan0;
            byte* resultPtr = (byte*)resultBitmapData.Scan0;

            int[] yOffs = null;
            int[] xOffs = null;

            // xOffs and yOffs give the byte offset of each column and row from Scan0 and are used
            // for both the source and the result.
            ComputeOffsets(resultBitmapData, ref xOffs, ref yOffs);

            int xi, yi, offi, fx, fy, ii;

            int px = 0;
            int py = 0;

            // A window starting at any x from 0 to xend ends no further right than column Width -
            // 2, so those pixels take the fast path without mirroring; yend does the same for
            // rows.
            int xend = bitmapData.Width - cmd.Width - 1;
            int yend = bitmapData.Height - cmd.Height - 1;

            double pmin = 0;
            double pmax = 0;

            // pmin and pmax are the lowest and highest raw sums the kernel can produce from bytes
            // 0 to 255: the negative weights times 255 and the positive weights times 255. In
            // Linear mode only row 0 is summed, since that is the row both passes read.
            for (fy = 0; fy < (cmd.Linear ? 1 : cmd.Height); fy++)
                for (fx = 0; fx < cmd.Width; fx++)
                    if (cmd.Kernel[fx, fy] != 0)
                        if (cmd.Kernel[fx, fy] < 0)
                            pmin += cmd.Kernel[fx, fy] * 255.0;
                        else
                            pmax += cmd.Kernel[fx, fy] * 255.0;

            // Ceiling rounds both bounds up, so -1020.0 stays -1020 and 12.3 becomes 13.
            int imin = (int)Math.Ceiling(pmin);
            int imax = (int)Math.Ceiling(pmax);

            byte[] result = null;

            // result maps a raw sum s to the byte at index s - imin, which is s times Factor plus
            // Bias, clamped to 0..255. For a 3x3 kernel with a centre weight of 5 and four -1
            // neighbours, imin is -1020 and imax is 1275, and a sum of 300 sits at index 1320.
            if (imax > imin)
            {
                result = new byte[(imax - imin) + 1];

                for (ii = 0; ii < result.Length; ii++)
                    result[ii] = (byte)Math.Min(Math.Max(((imin + ii) * cmd.Factor) + cmd.Bias, 0), 255);
            }
            else
                result = new byte[1];

            if (cmd.Linear)
            {
                if (cmd.Grays)
                {
                    // sum[a, b] is the integer mean of a and b, so sum[sum[r, g], b] below gives
                    // blue half the weight and red and green a quarter each. For example, r 100, g
                    // 200, b 50 gives 150 and then 100.
                    int[,] sum = new int[256, 256];

                    for (int v1 = 0; v1 < 256; v1++)
                        for (int v2 = 0; v2 < 256; v2++)
                            sum[v2, v1] = (v1 + v2) >> 1;

                    // Horizontal
                    for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        {
                            // In the horizontal pass, the gray values across the row window are
                            // weighted by Kernel[fx, 0].
                            double pixel = 0;

                            int x = xi - radiusWidth;

                            // Windows that touch either side of the image mirror their columns: -1
                            // reads column 1, and with a width of 100, column 100 reads 99 and 101
                            // reads 98.
                            if (x < 0 || x > xend)
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    px = x;

                                    if (px < 0)
                                        px = -px;

                                    if (px >= bitmapData.Width)
                                        px = (2 * bitmapData.Width) - px - 1;

                                    // Border reads use the mirrored column px, while the row stays
                                    // yi.
                                    byte* wptr = ptr + yOffs[yi] + xOffs[px];

                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fx, 0];
                                    x++;
                                }
                            else
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    byte* wptr = ptr + yOffs[yi] + xOffs[x];
                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fx, 0];
                                    x++;
                                }

                            // srcptr is the pixel being filtered, and its own gray is the baseline
                            // for the shift.
                            byte* srcptr = ptr + yOffs[yi] + xOffs[xi];

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            // The filtered gray comes from the table, and val is how far it moved
                            // from this pixel's own gray. Adding val to each channel shifts
                            // brightness while keeping the differences between channels, with each
                            // result clamped to 0..255.
                            int v1 = result[(int)pixel - imin];

                            int val = v1 - sum[sum[srcptr[2], srcptr[1]], srcptr[0]];

                            // Alpha is set to opaque in the result.
                            rptr[3] = 255;

                            rptr[2] = (byte)Math.Min(Math.Max((srcptr[2] + val), 0), 255);
                            rptr[1] = (byte)Math.Min(Math.Max((srcptr[1] + val), 0), 255);
                            rptr[0] = (byte)Math.Min(Math.Max((srcptr[0] + val), 0), 255);

                            spea.Covered++;

                            // Every step pixels, the job may stop, jumping past the remaining
                            // loops to the unlock and swap, so a stopped job still returns the
                            // partly filtered copy.
                            if ((spea.Covered % step) == 0)
                            {
                                if (PerformCheckStop())
                                    goto EndOfProcess;

                                PerformShowProgress();
                            }
                        }

                    // Copying the horizontal results back into the source lets the vertical pass
                    // read them. Only pixels inside the box, and only their colour bytes, are
                    // copied, so the source alpha stays as it was.
                    for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        {
                            byte* srcptr = ptr + yOffs[yi] + xOffs[xi];

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            srcptr[2] = rptr[2];
                            srcptr[1] = rptr[1];
                            srcptr[0] = rptr[0];
                        }

                    // Vertical
                    for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        {
                            // The vertical pass runs column by column and reads the same
                            // Kernel[fy, 0] entries as the horizontal pass, so one single-column
                            // kernel serves both directions.
                            double pixel = 0;

                            int y = yi - radiusHeight;

                            // Rows outside the image mirror the same way as columns, so -2 reads
                            // row 2.
                            if (y < 0 || y > yend)
                                for (fy = 0; fy < cmd.Height; fy++)
                                {
                                    py = y;

                                    if (py < 0)
                                        py = -py;

                                    if (py >= bitmapData.Height)
                                        py = (2 * bitmapData.Height) - py - 1;

                                    byte* wptr = ptr + yOffs[py] + xOffs[xi];
                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fy, 0];
                                    y++;
                                }
                            else
                            {
                                for (fy = 0; fy < cmd.Height; fy++)
                                {
                                    byte* wptr = ptr + yOffs[y] + xOffs[xi];
                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fy, 0];
                                    y++;
                                }
                            }

                            byte* srcptr = ptr + yOffs[yi] + xOffs[xi];

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            // This is the same gray-shift write as in the horizontal pass, but the
                            // source now holds the horizontal results.
                            int v1 = result[(int)pixel - imin];

                            int val = v1 - sum[sum[srcptr[2], srcptr[1]], srcptr[0]];

                            rptr[3] = 255;

                            rptr[2] = (byte)Math.Min(Math.Max((srcptr[2] + val), 0), 255);
                            rptr[1] = (byte)Math.Min(Math.Max((srcptr[1] + val), 0), 255);
                            rptr[0] = (byte)Math.Min(Math.Max((srcptr[0] + val), 0), 255);

                            spea.Covered++;

                            if ((spea.Covered % step) == 0)
                            {
                                if (PerformCheckStop())
                                    goto EndOfProcess;

                                PerformShowProgress();
                            }
                        }
                }
                else
                {
                    // Horizontal
                    for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        {
                            // In the colour horizontal pass, each channel is summed separately
                            // through map; with BGRA byte order, red is at offset 2 and blue at 0.
                            double vr = 0.0;
                            double vg = 0.0;
                            double vb = 0.0;

                            int x = xi - radiusWidth;

                            if (x < 0 || x > xend)
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    px = x;

                                    if (px < 0)
                                        px = -px;

                                    if (px >= bitmapData.Width)
                                        px = (2 * bitmapData.Width) - px - 1;

                                    byte* wptr = ptr + yOffs[yi] + xOffs[px];
                                    vr += map[wptr[2], fx, 0];
                                    vg += map[wptr[1], fx, 0];
                                    vb += map[wptr[0], fx, 0];
                                    x++;
                                }
                            else
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    byte* wptr = ptr + yOffs[yi] + xOffs[x];
                                    vr += map[wptr[2], fx, 0];
                                    vg += map[wptr[1], fx, 0];
                                    vb += map[wptr[0], fx, 0];
                                    x++;
                                }

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            rptr[3] = 255;
                            // Raw channel sums go straight through the table to the result, with
                            // no gray shift.
                            rptr[2] = result[(int)vr - imin];
                            rptr[1] = result[(int)vg - imin];
                            rptr[0] = result[(int)vb - imin];

                            spea.Covered++;

                            if ((spea.Covered % step) == 0)
                            {
                                if (PerformCheckStop())
                                    goto EndOfProcess;

                                PerformShowProgress();
                            }
                        }

                    // As in the gray case, the horizontal result becomes the source for the
                    // vertical pass.
                    for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        {
                            byte* srcptr = ptr + yOffs[yi] + xOffs[xi];

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            srcptr[2] = rptr[2];
                            srcptr[1] = rptr[1];
                            srcptr[0] = rptr[0];
                        }

                    // Vertical
                    for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                        for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                        {
                            // The vertical colour pass runs row by row over the box and again
                            // indexes the kernel's first dimension with fy.
                            double vr = 0.0;
                            double vg = 0.0;
                            double vb = 0.0;

                            int y = yi - radiusHeight;

                            if (y < 0 || y > yend)
                                for (fy = 0; fy < cmd.Height; fy++)
                                {
                                    py = y;

                                    if (py < 0)
                                        py = -py;

                                    if (py >= bitmapData.Height)
                                        py = (2 * bitmapData.Height) - py - 1;

                                    byte* wptr = ptr + yOffs[py] + xOffs[xi];
                                    vr += map[wptr[2], fy, 0];
                                    vg += map[wptr[1], fy, 0];
                                    vb += map[wptr[0], fy, 0];
                                    y++;
                                }
                            else
                                for (fy = 0; fy < cmd.Height; fy++)
                                {
                                    byte* wptr = ptr + yOffs[y] + xOffs[xi];
                                    vr += map[wptr[2], fy, 0];
                                    vg += map[wptr[1], fy, 0];
                                    vb += map[wptr[0], fy, 0];
                                    y++;
                                }

                            byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                            rptr[3] = 255;
                            rptr[2] = result[(int)vr - imin];
                            rptr[1] = result[(int)vg - imin];
                            rptr[0] = result[(int)vb - imin];

                            spea.Covered++;

                            if ((spea.Covered % step) == 0)
                            {
                                if (PerformCheckStop())
                                    goto EndOfProcess;

                                PerformShowProgress();
                            }
                        }
                }
            }
            else if (cmd.Grays)
            {
                // Full 2D gray convolution over the Width by Height window, using the same
                // averaging table as the Linear path.
                int[,] sum = new int[256, 256];

                for (int v1 = 0; v1 < 256; v1++)
                    for (int v2 = 0; v2 < 256; v2++)
                        sum[v2, v1] = (v1 + v2) >> 1;

                for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                    for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                    {
                        double pixel = 0;
                        
                        // offi keeps the window's left column so that x can be reset at the end of
                        // each kernel row.
                        int x = offi = xi - radiusWidth;
                        int y = yi - radiusHeight;
                        
                        // If any part of the window crosses an edge, the whole window goes through
                        // the mirroring loop; windows fully inside skip the checks.
                        if (x < 0 || y < 0 || x > xend || y > yend)
                        {
                            for (fy = 0; fy < cmd.Height; fy++)
                            {
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    px = x;
                                    py = y;

                                    if (px < 0)
                                        px = -px;

                                    if (py < 0)
                                        py = -py;

                                    if (px >= bitmapData.Width)
                                        px = (2 * bitmapData.Width) - px - 1;

                                    if (py >= bitmapData.Height)
                                        py = (2 * bitmapData.Height) - py - 1;

                                    byte* wptr = ptr + yOffs[py] + xOffs[px];
                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fx, fy];
                                    x++;
                                }

                                // Return to the left column and move on to the next kernel row.
                                x = offi;
                                y++;
                            }
                        }
                        else
                        {
                            for (fy = 0; fy < cmd.Height; fy++)
                            {
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    byte* wptr = ptr + yOffs[y] + xOffs[x];
                                    pixel += map[sum[sum[wptr[2], wptr[1]], wptr[0]], fx, fy];
                                    x++;
                                }

                                x = offi;
                                y++;
                            }
                        }

                        byte* srcptr = ptr + yOffs[yi] + xOffs[xi];
                        byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                        // The gray shift is applied as in the Linear gray path.
                        int v1 = result[(int)pixel - imin];

                        int val = v1 - sum[sum[srcptr[2], srcptr[1]], srcptr[0]];

                        rptr[3] = 255;
                        rptr[2] = (byte)Math.Min(Math.Max((srcptr[2] + val), 0), 255);
                        rptr[1] = (byte)Math.Min(Math.Max((srcptr[1] + val), 0), 255);
                        rptr[0] = (byte)Math.Min(Math.Max((srcptr[0] + val), 0), 255);

                        spea.Covered++;

                        if ((spea.Covered % step) == 0)
                        {
                            if (PerformCheckStop())
                                goto EndOfProcess;

                            PerformShowProgress();
                        }
                    }
            }
            else
                for (yi = boundingBox.Y; yi < boundingBox.Bottom; yi++)
                    for (xi = boundingBox.X; xi < boundingBox.Right; xi++)
                    {
                        // Full 2D colour convolution, in which each channel accumulates bytes
                        // weighted by Kernel[fx, fy] over the window.
                        double vr = 0.0;
                        double vg = 0.0;
                        double vb = 0.0;

                        int x = offi = xi - radiusWidth;
                        int y = yi - radiusHeight;

                        // This uses the same edge test and mirroring as the gray loop, applied per
                        // channel.
                        if (x < 0 || y < 0 || x > xend || y > yend)
                        {
                            for (fy = 0; fy < cmd.Height; fy++)
                            {
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    px = x;
                                    py = y;

                                    if (px < 0)
                                        px = -px;

                                    if (py < 0)
                                        py = -py;

                                    if (px >= bitmapData.Width)
                                        px = (2 * bitmapData.Width) - px - 1;

                                    if (py >= bitmapData.Height)
                                        py = (2 * bitmapData.Height) - py - 1;

                                    byte* wptr = ptr + yOffs[py] + xOffs[px];
                                    vr += map[wptr[2], fx, fy];
                                    vg += map[wptr[1], fx, fy];
                                    vb += map[wptr[0], fx, fy];
                                    x++;
                                }

                                x = offi;
                                y++;
                            }
                        }
                        else
                        {
                            for (fy = 0; fy < cmd.Height; fy++)
                            {
                                for (fx = 0; fx < cmd.Width; fx++)
                                {
                                    byte* wptr = ptr + yOffs[y] + xOffs[x];
                                    vr += map[wptr[2], fx, fy];
                                    vg += map[wptr[1], fx, fy];
                                    vb += map[wptr[0], fx, fy];
                                    x++;
                                }

                                x = offi;
                                y++;
                            }
                        }

                        byte* rptr = resultPtr + yOffs[yi] + xOffs[xi];

                        rptr[3] = 255;
                        // Each channel's raw sum becomes a clamped byte through the table.
                        rptr[2] = result[(int)vr - imin];
                        rptr[1] = result[(int)vg - imin];
                        rptr[0] = result[(int)vb - imin];

                        spea.Covered++;

                        if ((spea.Covered % step) == 0)
                        {
                            if (PerformCheckStop())
                                goto EndOfProcess;

                            PerformShowProgress();
                        }
                    }
        // This point is reached after the loops or on a stop request, and both bitmaps are
        // unlocked before the swap.
        EndOfProcess:

            bitmap.UnlockBits(bitmapData);
            resultBitmap.UnlockBits(resultBitmapData);

            // The caller's reference now points to the filtered copy and the original bitmap is
            // disposed, so any other reference to the original now points at a disposed bitmap.
            Bitmap dummy = bitmap;
            bitmap = resultBitmap;
            dummy.Dispose();
        }
    }
}
