/*
 * Deinterlaces a bitmap region. Run checks the command, clones the whole bitmap as 32bpp
 * premultiplied ARGB, and writes the processed box rows into the clone while it reads the
 * unchanged source. It then swaps the clone into the ref parameter and disposes of the original.
 * Method picks one of four row schemes, and three of them handle the box's first and last rows
 * separately because those rows lack a neighbour on one side. Progress and stop checks go through
 * the base class's spea counters, PerformShowProgress and PerformCheckStop, at a fixed pixel
 * interval.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;
using Languages;

namespace Deinterlace
{
	public sealed class DeinterlaceJob : BitmapJobSingle
	{
		#region Fields

		private const string CLASS_NAME = "DeinterlaceJob";

		/// <summary>
		/// Used only to translate the progress message.
		/// </summary>
		private Language language;

		#endregion

		#region Constructors

		public DeinterlaceJob(Language language)
		{
			this.language = language;
		}

		#endregion

		#region Public methods

		public unsafe override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Null inputs, or a command of another type, return without touching the bitmap.
			if (bitmap == null || cmdImage == null || !(cmdImage is DeinterlaceCommand))
			{
				return;
			}
			DeinterlaceCommand cmdInter = (DeinterlaceCommand)cmdImage;

			#region Progress initialization

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Merging interlaced fields...", CLASS_NAME);

			// Counts one unit per box pixel and checks when Covered is a multiple of this value,
			// which is about five times per run. For example, a 100x50 box gives Total 5000 and an
			// interval of 1000, so checks run at 0, 1000, … 4000. Max keeps the value at least 1,
			// so tiny boxes never cause a modulo by zero.
			int latencyIndex = Math.Max(spea.Total / 5, 1);
			PerformShowProgress();

			#endregion

			Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// Results go to a separate bitmap so every row is computed from unmodified source
			// rows. It starts as a copy, so pixels outside the bounding box keep their content.
			Bitmap bitmapCopy = bitmap.Clone(rect, PixelFormat.Format32bppPArgb);

			// Both bitmaps are locked in the same format, so each pixel is 4 bytes ordered blue,
			// green, red, alpha. That is why indices 0..2 are copied and index 3 is set to 255.
			BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bitmapCopyData = bitmapCopy.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

			//Pointer to the first pixel
			byte* ptrRS = (byte*)bitmapData.Scan0;
			byte* ptrRSH1 = null;
			byte* ptrRSH2 = null;

			byte* ptrRD = (byte*)bitmapCopyData.Scan0;
			byte* ptrRDH2 = null;

			int stride = bitmapData.Stride;
			// Bytes left in a row after its pixel data; only the Bob branch uses it.
			int stride4 = stride - bitmapData.Width * 4;

			int x, i = -1;

			switch (cmdInter.Method)
			{
				case 1: //Blend both fields as one
					// Lookup of the rounded-down mean of two bytes. Because + binds tighter than
					// >>, each entry is (n + n2) / 2; for example, 200 and 101 give 150.
					byte[,] tableBlend = new byte[256, 256];
					for (int n2 = 0; n2 < 256; ++n2)
					{
						for (int n = 0; n < 256; ++n)
						{
							tableBlend[n, n2] = (byte)(n + n2 >> 1);
						}
					}

					// Rows whose parity equals this value are kept as they are; the other rows are
					// rebuilt from them.
					int oldIndex = cmdInter.Odd ? 1 : 0;

					//First line
					if (boundingBox.Y % 2 != oldIndex)
					{
						// The top row has no row above to blend with, so when it belongs to the
						// rebuilt field it copies the kept row below instead.
						ptrRS = (byte*)bitmapData.Scan0 + (boundingBox.Y + 1) * stride + boundingBox.X * 4;
					}
					else
					{
						ptrRS = (byte*)bitmapData.Scan0 + boundingBox.Y * stride + boundingBox.X * 4;
					}
					ptrRD = (byte*)bitmapCopyData.Scan0 + boundingBox.Y * bitmapCopyData.Stride + boundingBox.X * 4;
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = ptrRS[2];
						ptrRD[1] = ptrRS[1];
						ptrRD[0] = ptrRS[0];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							if (PerformCheckStop()) goto endProgress;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRS += 4;
						ptrRD += 4;
					}

					// Inner rows: kept rows are copied, and rebuilt rows average the rows directly
					// above and below. For example, with Odd false and rows 0..4, row 1 becomes
					// the mean of rows 0 and 2.
					for (i = boundingBox.Y + 1; i < boundingBox.Bottom - 1; ++i)
					{
						//Destination line
						ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;

						if (i % 2 == oldIndex)
						{
							//Old lines
							ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
							for (x = boundingBox.X; x < boundingBox.Right; ++x)
							{
								ptrRD[3] = 255;

								ptrRD[2] = ptrRS[2];
								ptrRD[1] = ptrRS[1];
								ptrRD[0] = ptrRS[0];

								if (spea.Covered % latencyIndex == 0) //Minimize latency
								{
									if (PerformCheckStop()) goto endProgress;
									PerformShowProgress();
								}
								++spea.Covered;

								ptrRS += 4;
								ptrRD += 4;
							}
						}
						else
						{
							//New lines
							ptrRSH1 = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
							ptrRSH2 = (byte*)bitmapData.Scan0 + (i + 1) * bitmapData.Stride + boundingBox.X * 4;
							for (x = boundingBox.X; x < boundingBox.Right; ++x)
							{
								ptrRD[3] = 255;

								ptrRD[2] = tableBlend[ptrRSH1[2], ptrRSH2[2]];
								ptrRD[1] = tableBlend[ptrRSH1[1], ptrRSH2[1]];
								ptrRD[0] = tableBlend[ptrRSH1[0], ptrRSH2[0]];

								if (spea.Covered % latencyIndex == 0) //Minimize latency
								{
									if (PerformCheckStop()) goto endProgress;
									PerformShowProgress();
								}
								++spea.Covered;

								ptrRSH1 += 4;
								ptrRSH2 += 4;
								ptrRD += 4;
							}
						}
					}

					//Last line
					i = boundingBox.Bottom - 1;
					ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;

					// The bottom row has no row below, so a rebuilt bottom row copies the kept row
					// above it.
					if (i % 2 == oldIndex)
					{
						ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
					}
					else
					{
						ptrRS = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
					}
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = ptrRS[2];
						ptrRD[1] = ptrRS[1];
						ptrRD[0] = ptrRS[0];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							if (PerformCheckStop()) goto endProgress;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRS += 4;
						ptrRD += 4;
					}
					break;

				case 2: //Double the lines of one field
					//First line
					if (boundingBox.Y % 2 != (cmdInter.Odd ? 1 : 0))
					{
						// As in method 1, a top row outside the kept field takes the row below.
						ptrRS = (byte*)bitmapData.Scan0 + (boundingBox.Y + 1) * stride + boundingBox.X * 4;
					}
					else
					{
						ptrRS = (byte*)bitmapData.Scan0 + boundingBox.Y * stride + boundingBox.X * 4;
					}
					ptrRD = (byte*)bitmapCopyData.Scan0 + boundingBox.Y * bitmapCopyData.Stride + boundingBox.X * 4;
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = ptrRS[2];
						ptrRD[1] = ptrRS[1];
						ptrRD[0] = ptrRS[0];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							if (PerformCheckStop()) goto endProgress;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRS += 4;
						ptrRD += 4;
					}

					for (i = boundingBox.Y + 1; i < boundingBox.Bottom - 1; ++i)
					{
						//Destination line
						ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;

						// Each row takes the kept-field row of its even/odd pair. With Odd true,
						// rows 2 and 3 both receive row 3; with Odd false, both receive row 2.
						if (i % 2 == 0)
						{
							if (cmdInter.Odd)
							{
								ptrRS = (byte*)bitmapData.Scan0 + (i + 1) * bitmapData.Stride + boundingBox.X * 4;
							}
							else
							{
								ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
							}
						}
						else if (cmdInter.Odd)
						{
							ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
						}
						else
						{
							ptrRS = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
						}

						for (x = boundingBox.X; x < boundingBox.Right; ++x)
						{
							ptrRD[3] = 255;

							ptrRD[2] = ptrRS[2];
							ptrRD[1] = ptrRS[1];
							ptrRD[0] = ptrRS[0];

							if (spea.Covered % latencyIndex == 0) //Minimize latency
							{
								if (PerformCheckStop()) goto endProgress;
								PerformShowProgress();
							}
							++spea.Covered;

							ptrRS += 4;
							ptrRD += 4;
						}
					}

					//Last line
					i = boundingBox.Bottom - 1;
					int fieldIndex = cmdInter.Odd ? 1 : 0;

					// A bottom row outside the kept field copies the row above, because there is
					// no row below.
					if (i % 2 == fieldIndex)
					{
						ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
					}
					else
					{
						ptrRS = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
					}
					ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = ptrRS[2];
						ptrRD[1] = ptrRS[1];
						ptrRD[0] = ptrRS[0];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							if (PerformCheckStop()) goto endProgress;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRS += 4;
						ptrRD += 4;
					}
					break;

				case 3: //Bob
					// Walks rows two at a time up to Bottom rounded down to even, and swaps each
					// pair: row i receives source row i+1, and row i+1 receives source row i. For
					// example, Y 0 and Bottom 7 give a limit of 6, so rows 0..5 are swapped and
					// row 6 is left to the step below.
					for (i = boundingBox.Y; i < (boundingBox.Bottom >> 1) << 1; i += 2)
					{
						ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
						ptrRSH1 = ptrRS + bitmapData.Stride;

						ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;
						ptrRDH2 = ptrRD + bitmapCopyData.Stride;

						for (x = boundingBox.X; x < boundingBox.Right; ++x)
						{
							ptrRD[3] = 255;
							ptrRD[2] = ptrRSH1[2];
							ptrRD[1] = ptrRSH1[1];
							ptrRD[0] = ptrRSH1[0];

							ptrRDH2[3] = 255;
							ptrRDH2[2] = ptrRS[2];
							ptrRDH2[1] = ptrRS[1];
							ptrRDH2[0] = ptrRS[0];

							ptrRS += 4;
							ptrRSH1 += 4;
							ptrRD += 4;
							ptrRDH2 += 4;

							if (spea.Covered % latencyIndex == 0) //Minimize latency
							{
								if (PerformCheckStop()) goto endProgress;
								PerformShowProgress();
							}
							++spea.Covered;
						}

						ptrRSH1 += stride4;
						ptrRDH2 += stride4;
					}

					// With an odd Bottom, the last row has no partner, so it is copied unchanged
					// with opaque alpha and without a progress or stop check.
					if (boundingBox.Bottom % 2 == 1)
					{
						ptrRS = (byte*)bitmapData.Scan0 + (boundingBox.Bottom - 1) * bitmapData.Stride + boundingBox.X * 4;
						ptrRD = (byte*)bitmapCopyData.Scan0 + (boundingBox.Bottom - 1) * bitmapCopyData.Stride + boundingBox.X * 4;
						for (x = boundingBox.X; x < boundingBox.Right; ++x)
						{
							ptrRD[3] = 255;

							ptrRD[2] = ptrRS[2];
							ptrRD[1] = ptrRS[1];
							ptrRD[0] = ptrRS[0];

							ptrRS += 4;
							ptrRD += 4;
						}
					}
					break;

				default: //Blend two fields with next ones
					// Same mean table as in method 1; this branch also serves method 0 and every
					// value not handled above.
					byte[,] tableBlend2 = new byte[256, 256];
					for (int n2 = 0; n2 < 256; ++n2)
					{
						for (int n = 0; n < 256; ++n)
						{
							tableBlend2[n, n2] = (byte)(n + n2 >> 1);
						}
					}

					//First line
					ptrRSH1 = (byte*)bitmapData.Scan0 + boundingBox.Y * bitmapData.Stride + boundingBox.X * 4;
					// The top row has no row above, so it becomes the plain mean of itself and the
					// row below.
					ptrRSH2 = (byte*)bitmapData.Scan0 + (boundingBox.Y + 1) * bitmapData.Stride + boundingBox.X * 4;
					ptrRD = (byte*)bitmapCopyData.Scan0 + boundingBox.Y * bitmapCopyData.Stride + boundingBox.X * 4;
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = tableBlend2[ptrRSH1[2], ptrRSH2[2]];
						ptrRD[1] = tableBlend2[ptrRSH1[1], ptrRSH2[1]];
						ptrRD[0] = tableBlend2[ptrRSH1[0], ptrRSH2[0]];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							if (PerformCheckStop()) goto endProgress;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRSH1 += 4;
						ptrRSH2 += 4;
						ptrRD += 4;
					}

					for (i = boundingBox.Y + 1; i < boundingBox.Bottom - 1; ++i)
					{
						ptrRS = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
						ptrRSH1 = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
						ptrRSH2 = (byte*)bitmapData.Scan0 + (i + 1) * bitmapData.Stride + boundingBox.X * 4;

						ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;
						for (x = boundingBox.X; x < boundingBox.Right; ++x)
						{
							ptrRD[3] = 255;

							// Weights are 1/2 for the row itself and 1/4 for each neighbour,
							// rounded down at each step. For example, self 100, above 40 and below
							// 60 give mean(100, 50) = 75.
							ptrRD[2] = tableBlend2[ptrRS[2], tableBlend2[ptrRSH1[2], ptrRSH2[2]]];
							ptrRD[1] = tableBlend2[ptrRS[1], tableBlend2[ptrRSH1[1], ptrRSH2[1]]];
							ptrRD[0] = tableBlend2[ptrRS[0], tableBlend2[ptrRSH1[0], ptrRSH2[0]]];

							if (spea.Covered % latencyIndex == 0) //Minimize latency
							{
								if (PerformCheckStop()) goto endProgress;
								PerformShowProgress();
							}
							++spea.Covered;

							ptrRS += 4;
							ptrRSH1 += 4;
							ptrRSH2 += 4;
							ptrRD += 4;
						}
					}

					//Last line
					i = boundingBox.Bottom - 1;
					// The bottom row averages the row above with itself.
					ptrRSH1 = (byte*)bitmapData.Scan0 + (i - 1) * bitmapData.Stride + boundingBox.X * 4;
					ptrRSH2 = (byte*)bitmapData.Scan0 + i * bitmapData.Stride + boundingBox.X * 4;
					ptrRD = (byte*)bitmapCopyData.Scan0 + i * bitmapCopyData.Stride + boundingBox.X * 4;
					for (x = boundingBox.X; x < boundingBox.Right; ++x)
					{
						ptrRD[3] = 255;

						ptrRD[2] = tableBlend2[ptrRSH1[2], ptrRSH2[2]];
						ptrRD[1] = tableBlend2[ptrRSH1[1], ptrRSH2[1]];
						ptrRD[0] = tableBlend2[ptrRSH1[0], ptrRSH2[0]];

						if (spea.Covered % latencyIndex == 0) //Minimize latency
						{
							// Here a stop leaves only the pixel loop, but the switch ends right
							// after it, so the same cleanup runs.
							if (PerformCheckStop()) break;
							PerformShowProgress();
						}
						++spea.Covered;

						ptrRSH1 += 4;
						ptrRSH2 += 4;
						ptrRD += 4;
					}
					break;
			}

		// Reached either normally or after a stop. After a stop, the caller still receives the
		// clone, with the rows finished so far processed and the rest holding the original pixels.
		endProgress:;

			// Both locks are released before the bitmaps are swapped and the original is disposed.
			bitmap.UnlockBits(bitmapData);
			bitmapCopy.UnlockBits(bitmapCopyData);

			Bitmap oldBitmap = bitmap;
			// The ref parameter now points at the result. The source bitmap is disposed, so any
			// other reference to it sees a disposed object.
			bitmap = bitmapCopy;
			oldBitmap.Dispose();
		}

		#endregion
	}
}
