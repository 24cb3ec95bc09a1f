/*
 * Applies a median filter to each pixel in the bounding box. For each pixel it gathers the blue,
 * green and red bytes of the square window centred on it, comb-sorts each channel and writes the
 * middle value into a 32-bit copy of the image. Window pixels outside the image are mirrored back
 * inside. Progress and stop requests are handled about every tenth of the box, and at the end the
 * filtered copy replaces the caller's bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using Languages;
using CommandInterface;

namespace PluginPrototype
{
	public sealed class MedianJob: BitmapJobSingle
	{
		private const string NAME = "MedianJob";


		// Language
		private Language language;
		
		// Constructor
		public MedianJob(Language language)
		{
			this.language = language;
		}

        public unsafe override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
        {
            if (bitmap == null || !(cmdImage is MedianCommand)) return;
            MedianCommand command = (MedianCommand) cmdImage;
            int i, j;
            int imageX, imageY;
            Rectangle source = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            PixelFormat format = PixelFormat.Format32bppPArgb;
            // The output starts as a full copy, so pixels outside the bounding box keep their
            // original values.
            Bitmap output = bitmap.Clone(source, format);
            BitmapData inputData = bitmap.LockBits(source, ImageLockMode.ReadOnly, format);
            BitmapData outputData = output.LockBits(source, ImageLockMode.ReadWrite, format);
            int offset = inputData.Stride - inputData.Width * 4;
            int[] xAdd = null, yAdd = null;
            // xAdd and yAdd are then used as byte offsets of each column and row from Scan0.
            base.ComputeOffsets(inputData, ref xAdd, ref yAdd);

            spea.Covered = 0;
            spea.Total = boundingBox.Width * boundingBox.Height;
            spea.Message = language.Translate("Filtering...", NAME);
            // With a 200 by 100 box Total is 20000 and the check runs every 2000 pixels; boxes
            // under ten pixels check on every pixel.
            int stopFrequency = spea.Total / 10;
            if (stopFrequency < 1) stopFrequency = 1;
            int matrixSize = command.Size * command.Size;
            int pixelsCount = 0;
            int lastIndex = matrixSize;
            int[][] lists = new int[3][];
            for (pixelsCount = 0; pixelsCount < 3; pixelsCount++) lists[pixelsCount] = new int[lastIndex];
            lastIndex--;
            int index = 0;
            // Middle index of the sorted window: size 3 gives 9 values and index 4.
            int center = matrixSize - 1 >> 1;
            bool stopped = false;

            byte* p0 = null, p;
            int w = inputData.Width - command.Size - 1, h = inputData.Height - command.Size - 1;
            // Distance from the window's top-left to its centre; size 3 gives 1, so the window
            // spans j-1 to j+1 and i-1 to i+1.
            int cx = command.Size - 1 >> 1, cy = command.Size - 1 >> 1;
            for (i = boundingBox.Y; i < boundingBox.Bottom && !stopped; i++)
            {
                for (j = boundingBox.X; j < boundingBox.Right; j++)
                {
                    index = 0;
                    // top left of the matrix
                    imageX = j - cx;
                    imageY = i - cy;

                    // if the matrix exceeds image limits, we have to handle it
                    if (imageX < 0 || imageY < 0 || imageX > w || imageY > h)
                    {
                        for (pixelsCount = 0; pixelsCount < command.Size; pixelsCount++)
                        {
                            for (imageX = j - cx; imageX < j - cx + command.Size; imageX++)
                            {
                                // mirror around
                                int tempX = imageX;
                                int tempY = imageY;
                                // Negative coordinates reflect about zero, so -1 reads column 1.
                                if (tempX < 0) tempX = -tempX;
                                if (tempY < 0) tempY = -tempY;
                                // Coordinates past the far edge reflect back, so with width 100
                                // column 100 reads 99 and 101 reads 98.
                                if (tempX >= inputData.Width) tempX = (inputData.Width << 1) - tempX - 1;
                                if (tempY >= inputData.Height) tempY = (inputData.Height << 1) - tempY - 1;
                                // set values
                                p = (byte*) inputData.Scan0 + yAdd[tempY] + xAdd[tempX];
                                // In this pixel format the bytes in memory are blue, green, red,
                                // then alpha, so only the first three are collected.
                                lists[0][index] = (int) *p;
                                lists[1][index] = (int) *(p + 1);
                                lists[2][index] = (int) *(p + 2);
                                index++;
                            }
                            imageY++;
                        }
                    }
                    else
                    {
                        for (pixelsCount = 0; pixelsCount < command.Size; pixelsCount++)
                        {
                            for (imageX = j - cx; imageX < j - cx + command.Size; imageX++)
                            {
                                p = (byte*) inputData.Scan0 + yAdd[imageY] + xAdd[imageX];
                                lists[0][index] = (int) *p;
                                lists[1][index] = (int) *(p + 1);
                                lists[2][index] = (int) *(p + 2);
                                index++;
                            }
                            imageY++;
                        }
                    }

                    // set the Alpha-Byte
                    p0 = p = (byte*) outputData.Scan0 + yAdd[i] + xAdd[j];
                    *(p + 3) = (byte) 255;
                    // sort the lists
                    for (pixelsCount = 0; pixelsCount < 3; pixelsCount++)
                    {
                        // Each channel is sorted separately, so the written pixel can combine
                        // medians taken from different window pixels; alpha was set to fully
                        // opaque above.
                        CombSort(lists[pixelsCount], matrixSize);
                        // set the values
                        *p++ = (byte) lists[pixelsCount][center];
                    }

                    if (spea.Covered % stopFrequency == 0)
                    {
                        if (base.PerformCheckStop())
                        {
                            stopped = true;
                            // Stopping ends the inner loop, and the stopped flag ends the outer
                            // one; the partly filtered copy still replaces the input.
                            break;
                        }

                        base.PerformShowProgress();
                    }
                    spea.Covered += 1;
                    p0 += 4;
                }
                p0 += offset;
            }
            bitmap.UnlockBits(inputData);
            output.UnlockBits(outputData);

            Bitmap prev = bitmap;
            bitmap = output;
            prev.Dispose();
        }

        /// <summary>
        /// CombSort.
        /// </summary>
        /// <param name="a">Array to sort</param>
        /// <param name="amount">Amount of elements</param>
        private void CombSort(int[] a, int amount)
        {
            // Each pass compares elements a gap apart and shrinks the gap by about 1.3, until the
            // gap is 1 and a pass makes no swap.
            int gap = amount;
            bool swapped = false;
            while (gap > 1 || swapped)
            {
                gap = gap * 10 / 13;
                // Gaps of 9 or 10 are raised to 11; for 9 elements the gaps run 6, 4, 3, 2, 1.
                if (gap == 9 || gap == 10) gap = 11;
                if (gap < 1) gap = 1;
                swapped = false;
                for (int i = 0; i < amount - gap; i++)
                {
                    int j = i + gap;
                    if (a[i] > a[j])
                    {
                        a[i] += a[j];
                        a[j] = a[i] - a[j];
                        a[i] -= a[j];
                        swapped = true;
                    }
                }
            }
        }
    }
}
