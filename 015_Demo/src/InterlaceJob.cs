/*
 * Builds an interlaced bitmap by copying even rows from the first input and odd rows from the
 * second into a new 32-bit output. If the second input differs in size, it is first scaled to the
 * first image's size and replaced in the input array. While pixels are copied, the job reports
 * progress and checks for stop requests through the base class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using CommandInterface;
using Languages;

namespace Demo
{
	public sealed class InterlaceJob : BitmapJobMultiInput
	{
		private const string CLASS_NAME="InterlaceJob";

		private Language language;

		public InterlaceJob(Language language) : base()
		{
			this.language=language;
		}

		public override unsafe void Run(Bitmap[] bmpInput, ref Bitmap bmpOutput, ImageCommandMultiInput cmdImage)
		{
			if (bmpInput==null || cmdImage==null || !(cmdImage is InterlaceCommand))
			{
				return;
			}

			InterlaceCommand cmd=(InterlaceCommand)cmdImage;
			
			// The first image fixes the size of the output, and all later steps work within this
			// rectangle.
			Rectangle rect=new Rectangle(0, 0, bmpInput[0].Width, bmpInput[0].Height);

			spea.Covered=0;
			spea.Total=rect.Width*rect.Height;
			// Progress is checked about every 1/25 of the pixels. A 100x100 image gives Total
			// 10000 and an interval of 400. For images with fewer than 25 pixels, Math.Max keeps
			// the interval at 1, so the modulo below never divides by zero.
			int interval=Math.Max(spea.Total/25, 1);

			Bitmap resized;
			Graphics g;
			Bitmap old;
			if (bmpInput[1].Width!=rect.Width || bmpInput[1].Height!=rect.Height)
			{
				// Resize second image to match first image if different size
				spea.Message=language.Translate("Resizing second image...", CLASS_NAME);
				base.PerformShowProgress();
				resized=new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppPArgb);
				g=Graphics.FromImage(resized);
				g.InterpolationMode=InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode=PixelOffsetMode.HighQuality;
				g.DrawImage(bmpInput[1], rect, 0, 0, bmpInput[1].Width, bmpInput[1].Height, GraphicsUnit.Pixel);
				g.Dispose();
				// The resized copy replaces the caller's second bitmap in the array and the old
				// bitmap is disposed, so the caller must not keep using its previous reference.
				old=bmpInput[1];
				bmpInput[1]=resized;
				old.Dispose();
			}

			spea.Message=language.Translate("Creating interlaced image...", CLASS_NAME);
			base.PerformShowProgress();

			bmpOutput=new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppPArgb);

			BitmapData bmpData0=bmpInput[0].LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bmpData1=bmpInput[1].LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bmpDataOut=bmpOutput.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);

			// This is the padding at the end of each output row. It is skipped after each row
			// because outPix moves forward without reset, while source rows are addressed from
			// Scan0 each time.
			int scanline=bmpDataOut.Stride-bmpDataOut.Width*4;
			byte* srcPix;
			byte* outPix=(byte*)(void*)bmpDataOut.Scan0;
			bool stop=false;
			for (int y=0;y<bmpDataOut.Height;y++)
			{
				// Row parity picks the source: row 0 comes from the first image, row 1 from the
				// second, row 2 from the first again, and so on.
				if (y%2==0)
				{
					srcPix=(byte*)(void*)bmpData0.Scan0+y*bmpData0.Stride;
				}
				else
				{
					srcPix=(byte*)(void*)bmpData1.Scan0+y*bmpData1.Stride;
				}
				for (int x=0;x<bmpDataOut.Width;x++)
				{
					// Alpha is set to fully opaque, and only the blue, green and red bytes are
					// copied from the source.
					outPix[3]=255;
					outPix[2]=srcPix[2];
					outPix[1]=srcPix[1];
					outPix[0]=srcPix[0];

					spea.Covered++;
					if (spea.Covered%interval==0)
					{
						// On a stop request both loops end early and the rest of the output stays
						// unwritten. The bits are still unlocked below on this path.
						if (base.PerformCheckStop())
						{
							stop=true;
							break;
						}
						else
						{
							base.PerformShowProgress();
						}
					}
					srcPix+=4;
					outPix+=4;
				}
				if (stop)
				{
					break;
				}
				outPix+=scanline;
			}

			bmpInput[0].UnlockBits(bmpData0);
			bmpInput[1].UnlockBits(bmpData1);
			bmpOutput.UnlockBits(bmpDataOut);
		}
	}
}
