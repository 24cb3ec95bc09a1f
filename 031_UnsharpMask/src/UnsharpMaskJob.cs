/*
 * Runs the unsharp mask in two passes over the bounding box. The first pass blurs a clone of the
 * bitmap with a Gaussian kernel through a LinearFilteringCommand job, forwarding that job's
 * progress and stop checks to this job. The second pass locks both bitmaps as 32-bit premultiplied
 * ARGB and, for each pixel, adds the amount-scaled difference between original and blurred to the
 * original when it exceeds the threshold. That difference is taken per channel, or with grays set
 * as one shared value from an averaged intensity. Progress counters live in the inherited spea
 * object and are reset between the passes.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using Languages;
using CommandInterface;

using FilteringService;

#endregion

namespace UnsharpMask {
    #region UnsharpMaskJob class

    public sealed unsafe class UnsharpMaskJob : BitmapJobSingle 
    {
        private const string CLASS_NAME = "UnsharpMaskJob";

		private Language language;

        public UnsharpMaskJob(Language language) : base() {
			this.language = language;
		}

        public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox) {
            // Returns without touching the image when an input is missing or the command belongs
            // to another filter.
            if (bitmap == null || cmdImage == null || !(cmdImage is UnsharpMaskCommand)) return;

            UnsharpMaskCommand cmd = (UnsharpMaskCommand)cmdImage;


            spea.Message = language.Translate("Sharpening image", CLASS_NAME) + " (1/2)...";
            PerformShowProgress();


            double[,] matrix = null;
            double constant = 0;

            // Kernel side length: radius 1 gives 3, and radius 2.3 rounds up to 3 and gives 7.
            int mDim = ((int)Math.Ceiling(cmd.Radius)) * 2 + 1;

            Kernels kernels = new Kernels();
            kernels.GetGaussian1D(cmd.Radius, ref matrix, ref constant);
            kernels = null;


            LinearFilteringCommand cmdLin = new LinearFilteringCommand(
                matrix, mDim, mDim, 
                constant, 0,
				cmd.Grays,
				true);

            BitmapJobSingle job = cmdLin.CreateJob();
            job.ShowProgress += new ShowProgressEventHandler(JobOnShowProgress);
            job.CheckStopEvent += new CheckStopDelegate(JobOnCheckStop);

            // The blur runs on a clone so the original pixels are still available for the
            // difference pass.
            Bitmap blurred = (Bitmap)bitmap.Clone();
            job.Run(ref blurred, cmdLin, boundingBox);


            spea.Covered = 0;
            spea.Total = boundingBox.Width * boundingBox.Height;
            spea.Message = language.Translate("Sharpening image", CLASS_NAME) + " (2/2)...";

            // Stop checks and progress reports happen every 1/25 of the box's pixels. A 100x100
            // box checks every 400 pixels, and Max keeps the step at least 1 so a box under 25
            // pixels does not take a modulo by zero.
            int detail = Math.Max(spea.Total / 25, 1);

            PerformShowProgress();


            // Only the bounding box is sharpened, as only it was blurred.
            Rectangle r = boundingBox;

            BitmapData dataBlurred = blurred.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
            BitmapData dataBitmap = bitmap.LockBits(r, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

            // Padding bytes at the end of each row. One value serves both pointers because both
            // bitmaps lock the same rectangle in the same format.
            int offset = dataBlurred.Stride - dataBlurred.Width * 4;

            // Indexed by difference + 255 over the range -255..255, each entry holds amount times
            // the difference, rounded. With amount 20 (0.2), a difference of 50 sits at index 305
            // and gives 10.
            int[] lut = new int[2 * 255 + 1];
            double amount = cmd.Amount / 100.0;
            for (int i = 0; i < lut.Length; i++) {
                lut[i] = (int)Math.Round(amount * (i - 255));
            }


            byte* pBlurred = (byte*)dataBlurred.Scan0.ToPointer();
            byte* pBitmap = (byte*)dataBitmap.Scan0.ToPointer();

			if (cmd.Grays) {
                // se inmultesc cu 0.5, se aduna si se truncheaza

                int ia, ib, iDif;
                
				// lutIJ[i, j] is the floor average of two bytes. In memory order B, G, R, the
				// nesting below gives ((R + G) / 2 + B) / 2, which weights red and green a quarter
				// each and blue a half. For example, R=200, G=100, B=50 gives (150 + 50) / 2 =
				// 100.
				int[,] lutIJ = new int[256, 256];
				for (int j = 0; j < 256; j++) {
					for (int i = 0; i < 256; i++) {
						lutIJ[i, j] = (i + j) >> 1;
					}
				}
				for (int y = 0; y < dataBitmap.Height; y++) {
					for (int x = 0; x < dataBitmap.Width; x++) {
                        ia = lutIJ[lutIJ[pBlurred[2], pBlurred[1]], pBlurred[0]];
                        ib = lutIJ[lutIJ[pBitmap[2], pBitmap[1]], pBitmap[0]];
                        // Both intensities lie in 0..255, so the index stays within 0..510.
                        iDif = lut[ib - ia + 255];

                        // Alpha is forced opaque on every pixel of the box, even when the threshold
                        // skips the colour change.
                        pBitmap[3] = (byte)255;
                        // The same shift goes to all three channels, each clamped to 0..255. The
                        // comparison is strict, so with threshold 16 a shift of exactly 16 leaves
                        // the colour unchanged.
                        if (Math.Abs(iDif) > cmd.Treshold) {
                            pBitmap[2] = (byte)Math.Min(Math.Max(pBitmap[2] + iDif, 0), 255);
                            pBitmap[1] = (byte)Math.Min(Math.Max(pBitmap[1] + iDif, 0), 255);
                            pBitmap[0] = (byte)Math.Min(Math.Max(pBitmap[0] + iDif, 0), 255);
						}


						spea.Covered++;

						if (spea.Covered % detail == 0) {
							// A stop request jumps to END, so the bitmaps are still unlocked and
							// the clone is still disposed.
							if (PerformCheckStop()) goto END;
							PerformShowProgress();
						}


						pBlurred += 4;
						pBitmap += 4;
					}
					pBlurred += offset;
					pBitmap += offset;
				}
            }
            else {
                int iaRed, iaGreen, iaBlue;

                int iaMax;

                for (int y = 0; y < dataBitmap.Height; y++) {
					for (int x = 0; x < dataBitmap.Width; x++) {
                        // Original minus blurred for each channel, scaled through the table. With
                        // amount 100 (1.0), an original of 180 and a blurred value of 150 give
                        // +30.
                        iaRed = lut[pBitmap[2] - pBlurred[2] + 255]; 
                        iaGreen = lut[pBitmap[1] - pBlurred[1] + 255]; 
                        iaBlue = lut[pBitmap[0] - pBlurred[0] + 255]; 


                        pBitmap[3] = (byte)255; 
                        // The largest absolute channel change decides for the whole pixel, so
                        // either all three channels shift or none does.
                        iaMax = Math.Max(Math.Max(Math.Abs(iaRed), Math.Abs(iaGreen)), Math.Abs(iaBlue));
                        if (iaMax > cmd.Treshold) {
                            pBitmap[2] = (byte)Math.Min(Math.Max(pBitmap[2] + iaRed, 0), 255);
                            pBitmap[1] = (byte)Math.Min(Math.Max(pBitmap[1] + iaGreen, 0), 255);
                            pBitmap[0] = (byte)Math.Min(Math.Max(pBitmap[0] + iaBlue, 0), 255);
                        }


						spea.Covered ++;

						if (spea.Covered % detail == 0) {
							if (PerformCheckStop()) goto END;
							PerformShowProgress();
						}


						pBlurred += 4;
						pBitmap += 4;
					}
					pBlurred += offset;
					pBitmap += offset;
				}
            }


            END:

            blurred.UnlockBits(dataBlurred);
			bitmap.UnlockBits(dataBitmap);

            blurred.Dispose();
        }

		/// <summary>
		/// Progress from the blur job replaces this job's counters and is raised again, so the host
		/// sees one progress stream; the second pass then resets Covered and Total.
		/// </summary>
		private void JobOnShowProgress(object obj, ShowProgressEventArgs spea) {
			this.spea.Covered = spea.Covered;
			this.spea.Total = spea.Total;

            PerformShowProgress();
		}
		
		private bool JobOnCheckStop() {
			return PerformCheckStop();
		}
   }

    #endregion
}
