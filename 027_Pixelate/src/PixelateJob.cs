/*
 * Gives the selected area a pixelated look by averaging the color channels over a grid of Width by
 * Height blocks aligned to the image origin. Run widens the bounding box to whole blocks and locks
 * the bitmap as 32-bit premultiplied ARGB. It then averages each row in runs of Width pixels, and
 * then each column of that result in runs of Height pixels, so each block gets one color. Both
 * passes share one progress counter and cancellation check.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Pixelate
{
  /// <summary>
  /// Job for pixelate command.
  /// </summary>
  public sealed class PixelateJob : BitmapJobSingle
  {
    /// <summary>
    /// Passed as the context of the progress message to language.Translate.
    /// </summary>
    private const string CLASS_NAME = "PixelateJob";
    Language language;

    /// <summary>
    /// Initializes a new instance
    /// </summary>
    /// <param name="language">The language.</param>
    public PixelateJob (Language language) : base()
    {
      this.language = language;
    }

    /// <summary>
    /// Execute the effect on the bitmap.
    /// </summary>
    /// <param name="bitmap">The <see cref="Bitmap"/></param>
    /// <param name="cmdImage">The <see cref="ImageCommandSingle"/></param>
    /// <param name="boundingBox">The area to pixelate.</param>
    public override unsafe void Run (ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
    {
      // Anything other than a PixelateCommand leaves the bitmap untouched.
      if (bitmap == null || cmdImage == null || !(cmdImage is PixelateCommand))
        return;

      PixelateCommand cmdPixelate = (PixelateCommand)cmdImage;

      // Expand bounding box to exact rectangles of pixels
      int minX = Math.Max (boundingBox.X - boundingBox.X % cmdPixelate.Width, 0);
      // Edges snap outward to block multiples, e.g. X 7, Right 13, Width 5 give minX 7 - 2 = 5 and
      // maxX 13 + (4 - 12 % 5) = 15, then clipped to the bitmap, so a short block can only lie at
      // the right or bottom edge.
      int maxX = Math.Min (boundingBox.Right + (cmdPixelate.Width - 1 - (boundingBox.Right - 1) % cmdPixelate.Width), bitmap.Width);
      int minY = Math.Max (boundingBox.Y - boundingBox.Y % cmdPixelate.Height, 0);
      int maxY = Math.Min (boundingBox.Bottom + (cmdPixelate.Height - 1 - (boundingBox.Bottom - 1) % cmdPixelate.Height), bitmap.Height);

      int x = 0;
      int y = 0;
      spea.Covered = 0;
      // The factor 2 covers one count per pixel in each pass.
      spea.Total = 2 * (maxX - minX + 1) * (maxY - minY + 1);
      spea.Message = language.Translate ("Pixelating...", CLASS_NAME);
      int showProgressEvery = Math.Max (spea.Total / 10, 1);
      PerformShowProgress ();

      // format info
      Rectangle rectArea = new Rectangle (0, 0, bitmap.Width, bitmap.Height);
      // In this format each pixel is four bytes in the order blue, green, red, alpha, which the
      // offsets +0 to +3 below rely on.
      BitmapData bitmapData = bitmap.LockBits (rectArea, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

      int[] offsetX = null;
      int[] offsetY = null;
      // The arrays are indexed by y and x and added to Scan0 to address a pixel.
      ComputeOffsets (bitmapData, ref offsetX, ref offsetY);

      // Tables for remainder rectangles
      int remainderWidth = bitmap.Width % cmdPixelate.Width;
      int remainderHeight = bitmap.Height % cmdPixelate.Height;
      // table1[s] is s divided by Width, so a channel sum over a block (at most 255 * Width) maps
      // straight to its truncated mean.
      byte[] table1 = new byte[256 * cmdPixelate.Width];
      byte[] table2 = new byte[256 * cmdPixelate.Height];
      // These divide by the size of the cut-off last block, e.g. image width 12 and Width 5 give
      // 2, so x 10..11 is divided by 2; when the size divides evenly they are empty and the full
      // tables apply.
      byte[] table1r = new byte[256 * remainderWidth];
      byte[] table2r = new byte[256 * remainderHeight];
      
      for (int i = 0; i < table1.Length; i++) {
        table1[i] = (byte)(i / cmdPixelate.Width);
      }
      for (int i = 0; i < table2.Length; i++) {
        table2[i] = (byte)(i / cmdPixelate.Height);
      }
      for (int i = 0; i < table1r.Length; i++) {
        table1r[i] = (byte)(i / remainderWidth);
      }
      for (int i = 0; i < table2r.Length; i++) {
        table2r[i] = (byte)(i / remainderHeight);
      }

      int rVal = 0;
      int gVal = 0;
      int bVal = 0;
      byte mVal = 0;
      byte gmVal = 0;
      byte mmVal = 0;
      int r = 0;
      byte* ptr = (byte*)((void*)IntPtr.Zero);

      // Horizontal pass
      for (y = minY; y < maxY; y++) {
        for (x = minX; x < maxX; x += cmdPixelate.Width) {// Don't need to set x for each inner loop

          ptr = (byte*)((void*)bitmapData.Scan0) + offsetY[y] + offsetX[x];

          rVal = gVal = bVal = 0;
          for (r = x; r < Math.Min (x + cmdPixelate.Width, maxX); r++) {
            rVal += *(ptr + 2);
            gVal += *(ptr + 1);
            bVal += *(ptr + 0);
            ptr += 4;
          }

          ptr = (byte*)((void*)bitmapData.Scan0) + offsetY[y] + offsetX[x];
          // r reaches the bitmap width only when the run stopped at the image edge, where the
          // short block lies.
          if (r == bitmapData.Width && table1r.Length > 0) {
            mmVal = table1r[rVal];
            gmVal = table1r[gVal];
            mVal = table1r[bVal];
          }
          else {
            mmVal = table1[rVal];
            gmVal = table1[gVal];
            mVal = table1[bVal];
          }

          for (r = x; r < Math.Min (x + cmdPixelate.Width, maxX); r++) {
            *(ptr + 2) = mmVal;
            *(ptr + 1) = gmVal;
            *(ptr + 0) = mVal;
            ptr += 4;

            // A stop request jumps straight to the unlock, leaving already processed pixels
            // changed.
            if (spea.Covered % showProgressEvery == 0) {
              if (PerformCheckStop ())
                goto CANCELED;
              PerformShowProgress ();
            }
            spea.Covered += 1;
          }
        }
      }

      // Vertical pass
      for (x = minX; x < maxX; x++) {
        // Reads the row averages from the first pass, stepping one stride per pixel down each
        // column.
        for (y = minY; y < maxY; y += cmdPixelate.Height) {// Don't need to set y for each inner loop

          ptr = (byte*)((void*)bitmapData.Scan0) + offsetY[y] + offsetX[x];

          rVal = gVal = bVal = 0;
          for (r = y; r < Math.Min (y + cmdPixelate.Height, maxY); r++) {
            rVal += *(ptr + 2);
            gVal += *(ptr + 1);
            bVal += *(ptr + 0);
            ptr += bitmapData.Stride;
          }

          ptr = (byte*)((void*)bitmapData.Scan0) + offsetY[y] + offsetX[x];
          if (r == bitmapData.Height && table2r.Length > 0) {
            mmVal = table2r[rVal];
            gmVal = table2r[gVal];
            mVal = table2r[bVal];
          }
          else {
            mmVal = table2[rVal];
            gmVal = table2[gVal];
            mVal = table2[bVal];
          }

          // Besides the averaged colors, alpha is set to 255 here.
          for (r = y; r < Math.Min (y + cmdPixelate.Height, maxY); r++) {
            *(ptr + 3) = 255;
            *(ptr + 2) = mmVal;
            *(ptr + 1) = gmVal;
            *(ptr + 0) = mVal;
            ptr += bitmapData.Stride;

            if (spea.Covered % showProgressEvery == 0) {
              if (PerformCheckStop ())
                goto CANCELED;
              PerformShowProgress ();
            }
            spea.Covered += 1;
          }
        }
      }

    // Reached on completion and on cancel alike, so the locked bits are always released.
    CANCELED:
      // Unlock the bits.
      bitmap.UnlockBits (bitmapData);
    }
  }
}
