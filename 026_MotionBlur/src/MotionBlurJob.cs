/*
 * Run blurs the bounding box of a bitmap by reading through a locked source buffer and writing
 * averages into a 32bpp premultiplied copy. That copy is then returned through the ref parameter.
 * Each pixel becomes the mean of samples along a line through it. Linear mode uses fixed offsets,
 * while in spiral mode the offsets grow with distance from the box center. ClampVal mirrors
 * samples that fall outside the image back inside it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;
using Languages;

namespace MotionBlur
{
	public sealed class MotionBlurJob : BitmapJobSingle
	{
		const string CLASS_NAME = "MotionBlurJob";
		Language		language;

		public MotionBlurJob(Language language)
		{
			this.language = language;
		}

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if(bitmap==null || cmdImage==null || !(cmdImage is MotionBlurCommand))
				return;

			MotionBlurCommand cmd = (MotionBlurCommand)cmdImage;

			spea.Covered	= 0;
			spea.Total		= boundingBox.Width*boundingBox.Height;
			spea.Message	= language.Translate("Blurring image...", CLASS_NAME);
			// Progress is reported and the stop flag checked about every hundredth pixel; a box of
			// 50 pixels gives notifyFreq 1, so the check runs at every pixel.
			int notifyFreq		= Math.Max(spea.Total/100, 1);

			PerformShowProgress();

			Rectangle					rect		= new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// The new bitmap starts as a copy of the source, so pixels outside the processed area
			// keep their content.
			Bitmap						newBmp		= bitmap.Clone(rect, PixelFormat.Format32bppPArgb);
			BitmapData					bmpData		= bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData					newBmpData	= newBmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			int[]						offsetsX	= null, offsetsY = null;
			ComputeOffsets(bmpData, ref offsetsX, ref offsetsY);
			byte*						pSrc;
			byte*						pDst		= (byte*)newBmpData.Scan0;
			int[]						avg			= new int[4];
			double						step		= -1.0;
			int							x1	= -1, y1 = -1, x2 = -1, y2 = -1;

			if(cmd.Type==0)		// linear
			{
				// Offset i is Radius*cos(Angle)*i/Radius, which is about i*cos(Angle). For
				// example, Radius 5 at angle PI/2 gives offY 0,1,2,3,4 and offX 0. Because offset
				// 0 comes first, the center pixel is summed again. With Radius 0 the arrays are
				// empty and the pixel is only copied with full alpha.
				int[]		offX	= new int[cmd.Radius], offY = new int[cmd.Radius];
				int			i;
				double		frac;

				step = 1.0/cmd.Radius;

				for(i=0;i<cmd.Radius;i++)
				{
					frac	= i*step;

					offX[i]	= (int)Math.Round(cmd.Radius*Math.Cos(cmd.Angle)*frac);
					offY[i]	= (int)Math.Round(cmd.Radius*Math.Sin(cmd.Angle)*frac);
				}

				avg		= new int[3];

				for(int y=boundingBox.Y;y<boundingBox.Bottom;y++)
				{
					for(int x=boundingBox.X;x<boundingBox.Right;x++)
					{
						// first pixel
						pSrc	= (byte*)bmpData.Scan0 + offsetsX[x] + offsetsY[y];
						avg[2]	= *(pSrc+2);
						avg[1]	= *(pSrc+1);
						avg[0]	= *(pSrc+0);

						int		num		= 1;
	
						for(int j=0;j<cmd.Radius;j++)
						{
							x1	= ClampVal(x+offX[j], bmpData.Width);
							y1	= ClampVal(y+offY[j], bmpData.Height);

							pSrc	= (byte*)bmpData.Scan0 + offsetsX[x1] + offsetsY[y1];
							avg[2]	+= *(pSrc+2);
							avg[1]	+= *(pSrc+1);
							avg[0]	+= *(pSrc+0);

							num++;

							// Two-way sampling adds each offset's mirror too, so Radius 5 averages
							// 11 samples instead of 6.
							if(!cmd.OneWay)
							{
								x2		= ClampVal(x-offX[j], bmpData.Width);
								y2		= ClampVal(y-offY[j], bmpData.Height);

								pSrc	= (byte*)bmpData.Scan0 + offsetsX[x2] + offsetsY[y2];
								avg[2]	+= *(pSrc+2);
								avg[1]	+= *(pSrc+1);
								avg[0]	+= *(pSrc+0);

								num++;
							}
						}
	
						pDst		= (byte*)newBmpData.Scan0 + offsetsX[x] + offsetsY[y];
						*(pDst+3)	= 0xff;
						*(pDst+2)	= (byte)(avg[2]/num);
						*(pDst+1)	= (byte)(avg[1]/num);
						*(pDst+0)	= (byte)(avg[0]/num);

						if(spea.Covered%notifyFreq==0)
						{
							// Stopping jumps to END, which still unlocks both bitmaps and hands
							// the caller the partly blurred copy.
							if(PerformCheckStop())
								goto END;

							PerformShowProgress();
						}

						spea.Covered++;
					}
				}
			}
			else				// spiral
			{
				int			halfWidth	= boundingBox.Width>>1, halfHeight = boundingBox.Height>>1;
				int			rMax		= (int)Math.Max(Math.Max(cmd.MaxRadius, cmd.MinRadius), 1);
				int			rMin		= (int)Math.Max(Math.Min(cmd.MaxRadius, cmd.MinRadius), 1);
				// The radius grows linearly from rMin at the box center to rMax at its corners.
				// For example, a 200x100 box with radii 5 and 10 has a corner distance of about
				// 111.8, so slope is about 0.045 and a corner pixel gets r = ceil(5+5) = 10.
				double		slope		= (rMax-rMin)/Math.Sqrt(halfWidth*halfWidth+halfHeight*halfHeight);
			
				halfWidth	+= boundingBox.X;
				halfHeight	+= boundingBox.Y;
				avg			= new int[3];

				double		a2		= cmd.Angle;

				for(int y=boundingBox.Y;y<boundingBox.Bottom;y++)
				{
					for(int x=boundingBox.X;x<boundingBox.Right;x++)
					{
						// first pixel
						pSrc	= (byte*)bmpData.Scan0 + offsetsX[x] + offsetsY[y];
						avg[2]	= *(pSrc+2);
						avg[1]	= *(pSrc+1);
						avg[0]	= *(pSrc+0);

						int		num		= 1;
						double	dist	= Math.Sqrt((x-halfWidth)*(x-halfWidth)+(y-halfHeight)*(y-halfHeight));
						// The line's direction is the pixel's angle from the center plus Angle, so
						// 0 blurs outward along radii and PI/2 blurs along circles; both ways are
						// always sampled, ignoring OneWay.
						double	angle	= Math.Atan2(y-halfHeight, x-halfWidth)+a2;
						int		r		= (int)Math.Ceiling(dist*slope+rMin);
						double	offX	= r*Math.Cos(angle);
						double	offY	= r*Math.Sin(angle);
						step			= 1.0/r;

						for(int i=0;i<r;i++)
						{
							double	frac	= i*step;
							int		dX		= (int)Math.Round(offX*frac);
							int		dY		= (int)Math.Round(offY*frac);

							x1	= ClampVal(x+dX, bmpData.Width);
							y1	= ClampVal(y+dY, bmpData.Height);

							pSrc	= (byte*)bmpData.Scan0 + offsetsX[x1] + offsetsY[y1];
							avg[2]	+= *(pSrc+2);
							avg[1]	+= *(pSrc+1);
							avg[0]	+= *(pSrc+0);

							x2		= ClampVal(x-dX, bmpData.Width);
							y2		= ClampVal(y-dY, bmpData.Height);

							pSrc	= (byte*)bmpData.Scan0 + offsetsX[x2] + offsetsY[y2];
							avg[2]	+= *(pSrc+2);
							avg[1]	+= *(pSrc+1);
							avg[0]	+= *(pSrc+0);

							num		+= 2;
						}
	
						pDst		= (byte*)newBmpData.Scan0 + offsetsX[x] + offsetsY[y];
						*(pDst+3)	= 0xff;
						*(pDst+2)	= (byte)(avg[2]/num);
						*(pDst+1)	= (byte)(avg[1]/num);
						*(pDst+0)	= (byte)(avg[0]/num);

						if(spea.Covered%notifyFreq==0)
						{
							if(PerformCheckStop())
								goto END;

							PerformShowProgress();
						}

						spea.Covered++;
					}
				}
			}

			END:

			bitmap.UnlockBits(bmpData);
			newBmp.UnlockBits(newBmpData);

			// The source is disposed here, so callers must continue with the bitmap returned
			// through the ref parameter.
			bitmap.Dispose();
			bitmap	= newBmp;
		}

		/// <summary>
		/// Reflects an index into 0..max-1 by repeating until it lands in range; with max 10, -3
		/// becomes 3, 10 becomes 9 and 12 becomes 7.
		/// </summary>
		int ClampVal(int val, int max)
		{
			while(true)
			{
				if(val<0)
					val	= unchecked(-val%max);

				if(val<max)
					break;

				val	= (max<<1)-val-1;
			}

			return val;
		}
	}
}
