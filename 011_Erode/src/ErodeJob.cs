/*
 * Replaces each pixel inside the bounding box with the per-channel minimum of its 3×3
 * neighbourhood, which grows dark areas and thins bright ones. Neighbours are read from the
 * original bitmap while results go to a 32-bit premultiplied ARGB clone, so pixels already
 * processed never feed later ones. At the end the caller's reference is switched to the clone and
 * the original is disposed. Progress and stop requests go through spea and the base class every
 * covStep pixels.
 */
using CommandInterface;
using Languages;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Erode {

  public sealed class ErodeJob : BitmapJobSingle {

    private const int SIZE = 3;
    private Language language;
    private const string CLASS_NAME = "ErodeJob";

    public ErodeJob(Language language) {
      this.language = language;
    }
    
    public unsafe override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox) {
      if (bitmap == null || cmdImage == null || !(cmdImage is ErodeCommand)) {
        return;
      }
      spea.Covered = 0;
      spea.Total = boundingBox.Width * boundingBox.Height;
      spea.Message = language.Translate("Eroding edges...", CLASS_NAME);
      // Progress is checked about 50 times per run: a 100×100 box gives Total 10000 and covStep
      // 200, while a box under 50 pixels would give 0, so it is raised to 1 to keep the modulo
      // valid.
      int covStep = Math.Max(spea.Total / 50, 1);
      base.PerformShowProgress();
      // erode
      Rectangle bitmapRect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
      PixelFormat pixFmt = PixelFormat.Format32bppPArgb;
      Bitmap newBitmap = bitmap.Clone(bitmapRect, pixFmt);
      BitmapData bitmapData = bitmap.LockBits(bitmapRect, ImageLockMode.ReadOnly, pixFmt);
      BitmapData newBitmapData = newBitmap.LockBits(bitmapRect, ImageLockMode.ReadWrite, pixFmt);
      int stride = bitmapData.Stride - bitmapData.Width * 4;
      int[] xOffset = null;
      int[] yOffset = null;
      // The offset tables are indexed by row and by column, and their sum is added to Scan0 to
      // reach a pixel's first byte.
      base.ComputeOffsets(bitmapData, ref xOffset, ref yOffset);
      byte[] intensity = new byte[3];
      int channel = 0;
      byte* src = (byte*) IntPtr.Zero;
      byte* dst = (byte*) IntPtr.Zero;
      int a0, b0, tx;
      // Windows starting before 0 or beyond these limits use the slower path below, which folds
      // coordinates back into the image.
      int max_x = bitmapData.Width - SIZE - 1;
      int max_y = bitmapData.Height - SIZE - 1;
      int halfX = 1;
      int halfY = 1;
      bool stopped = false;
      // Only the bounding box is processed; pixels outside it keep the copied source values.
      for (int y = boundingBox.Y; y < boundingBox.Bottom && !stopped; y++) {
        for (int x = boundingBox.X; x < boundingBox.Right; x++) {
          intensity[0] = intensity[1] = intensity[2] = 255;
          a0 = tx = x - halfX;
          b0 = y - halfY;
          // set minimum value of channel in the pixel(s)
          if (a0 < 0 || b0 < 0 || a0 > max_x || b0 > max_y) {
            for (int j = 0; j < SIZE; j++) {
              for (int i = 0; i < SIZE; i++) {
                // Each sampled coordinate is mirrored into the image: -1 becomes 1, and with width
                // 100 column 100 becomes 99.
                int pX = a0, pY = b0;
                // boundaries
                if (pX < 0) {
                  pX = -pX;
                }
                if (pY < 0) {
                  pY = -pY;
                }
                if (pX >= bitmapData.Width) {
                  pX = (bitmapData.Width << 1) - pX - 1;
                }
                if (pY >= bitmapData.Height) {
                  pY = (bitmapData.Height << 1) - pY - 1;
                }
                src = (byte*) bitmapData.Scan0 + yOffset[pY] + xOffset[pX];
                for (channel = 0; channel < 3; channel++) {
                  if (src[channel] < intensity[channel]) {
                    intensity[channel] = src[channel];
                  }
                }
                a0++;
              }
              a0 = tx;
              b0++;
            }
          } else {
            for (int j = 0; j < SIZE; j++) {
              for (int i = 0; i < SIZE; i++) {
                src = (byte*) bitmapData.Scan0 + yOffset[b0] + xOffset[a0];
                for (channel = 0; channel < 3; channel++) {
                  if (src[channel] < intensity[channel]) {
                    intensity[channel] = src[channel];
                  }
                }
                a0++;
              }
              a0 = tx;
              b0++;
            }
          }
          // set new value for the pixel
          dst = (byte*) newBitmapData.Scan0 + yOffset[y] + xOffset[x];
          dst[3] = (byte) 255;
          for (channel = 0; channel < 3; channel++) {
            dst[channel] = intensity[channel];
          }
          dst += 4;
          // covered
          if (spea.Covered % covStep == 0) {
            if (base.PerformCheckStop()) {
              stopped = true;
              break;
            }
            base.PerformShowProgress();
          }
          spea.Covered++;
        }
        if (!stopped) {
          dst += stride;
        }
      }
      bitmap.UnlockBits(bitmapData);
      newBitmap.UnlockBits(newBitmapData);
      // replace oldBitmap with newBitmap
      Bitmap oldBitmap = bitmap;
      bitmap = newBitmap;
      oldBitmap.Dispose();
    }

  }

}
