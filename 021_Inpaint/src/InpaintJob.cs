/*
 * Fills the masked pixels of a selection by repeatedly blurring them from their neighbours, and
 * draws a preview that blacks out the pixels to be filled. Run first copies the bitmap. Each
 * iteration then runs a horizontal pass, which reads the bitmap and writes masked pixels into the
 * copy, followed by a vertical pass, which reads the copy and writes back into the bitmap; only
 * masked pixels ever change. Run indexes the mask relative to the bounding box, while
 * GeneratePreview indexes it by whole-image coordinates. Both methods share bdIn, bdOut and the
 * offset tables used by the pixel helpers, so one instance cannot serve both at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace Inpaint
{
	public sealed class InpaintJob : BitmapJobSingle, IBitmapJobMask
	{
		#region Fields (4) 

		private const string CLASS_NAME = "InpaintJob";
		private Languages.Language language;
		
		/// <summary>
		/// Values above 127 mark pixels to fill. Run reads entry [x - boundingBox.X, y -
		/// boundingBox.Y].
		/// </summary>
		private byte[,] mask;
		
		/// <summary>
		/// In Run this is the caller's bitmap; in GeneratePreview it is the input bitmap.
		/// </summary>
		private BitmapData bdIn;
		/// <summary>
		/// In Run this is the working copy; in GeneratePreview it is the output bitmap.
		/// </summary>
		private BitmapData bdOut;
		
		/// <summary>
		/// Byte offsets per column and per row, which the pixel helpers add to Scan0.
		/// </summary>
		private int[] hOffset;
		private int[] vOffset;
		
		public byte[,] Mask
		{
			set { mask = value; }
		}

		#endregion Fields 

		#region Constructors (1) 

		public InpaintJob(Language language)
		{
			this.language = language;
		}

		#endregion Constructors 


		#region Operations (2) 

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Without a mask, or with a command of another type, the bitmap is left unchanged.
			if(mask == null || bitmap == null || cmdImage == null || !(cmdImage is InpaintCommand))
				return;
			
			InpaintCommand cmd = (InpaintCommand)cmdImage;
			
			spea.Covered = 0;
			// Each of the two passes per iteration visits every box pixel once. For example, a
			// 100×50 box with 200 iterations gives 2,000,000 steps.
			spea.Total = 2 * boundingBox.Width * boundingBox.Height * cmd.Iterations;
			spea.Message = language.Translate("Initializing...", CLASS_NAME);
			
			// Progress and stop checks happen about 50 times in total. Math.Max keeps the divisor
			// at least 1 for tiny jobs.
			int refreshProgress = Math.Max(spea.Total / 50, 1);
			
			PerformShowProgress();
			
			// The copy starts out equal to the bitmap, so its unmasked pixels keep the original
			// colours that the vertical pass reads.
			Bitmap orig = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
			Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			Graphics g = Graphics.FromImage(orig);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.DrawImage(bitmap, rect, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
			g.Dispose();
			
			// Both bitmaps use 32bpp premultiplied ARGB, so bytes 0, 1 and 2 are blue, green and
			// red, as the loops assume.
			bdIn  = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
			bdOut = orig.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			
			hOffset = null;
			vOffset = null;
			ComputeOffsets(bdIn, ref hOffset, ref vOffset);
			
			int n = cmd.Radius;
			double sigma = n / 3.0;
			
			double[] kernel = new double[n + 1];
			int i = 0;
			double sum = 0;
			for(i = 1; i <= n; i++)
			{
				// Gaussian weights with sigma = radius/3. Index 0 stays unused, so a pixel never
				// contributes to itself, and dividing by twice the sum makes the 2n neighbour
				// weights add up to 1. For radius 3 the weights become about 0.403, 0.090 and
				// 0.007; for radius 1 each side gets 0.5.
				kernel[i] = Math.Exp(-(i * i) / (2 * sigma * sigma)) / (Math.Sqrt(2 * Math.PI) * sigma);
				sum += 2 * kernel[i];
			}
			sum = 1 / sum;
			for(i = 1; i < n + 1; i++)
				kernel[i] *= sum;
			
			// Precomputes weight × channel value for every byte value, so each sample is a table
			// lookup instead of a multiply.
			double[,] productKernel = new double[n + 1, 256];
			int xx;
			for(xx = 0; xx < 256; xx++)
				for(i = 1; i <= n; i++)
					productKernel[i, xx] = xx * kernel[i];
			
			byte* pIn, pOut;
			// coordinates
			int x = 0;
			int y = 0;
			int xm = 0;
			int ym = 0;
			
			// update mask
			if(cmd.ByColor)
			{
				spea.Message = language.Translate("Updating mask...", CLASS_NAME);
				
				// With tolerance 10 the allowed total is 30, so a pixel 12 off in red and exact
				// elsewhere still matches.
				int colorDist = cmd.Tolerance * 3;
				byte[,] tempMask = new byte[boundingBox.Width, boundingBox.Height];
				int w = 0;
				int h = 0;
				
				int smax = boundingBox.Width - 1;
				int tmax = boundingBox.Height - 1;
				
				// select mask by color
				
				y = boundingBox.Y;
				ym = 0;
				while(y < boundingBox.Bottom)
				{
					x = boundingBox.X;
					xm = 0;
					while(x < boundingBox.Right)
					{
						pIn = GetPixelIn(x, y);
						// Only clears entries for pixels too far from the colour. Pixels outside
						// the given mask stay 0, so colour selection narrows the mask and never
						// adds to it.
						if(Math.Abs(pIn[2] - cmd.Color.R) + Math.Abs(pIn [1] - cmd.Color.G) + Math.Abs(pIn [0] - cmd.Color.B) > colorDist)
						{
							mask[xm,ym] = 0;
						}
						x++;xm++;
					}
					y++;ym++;
				}
				
				ym = 0;
				for(ym = 0; ym < boundingBox.Height; ym++)
				{
					xm = 0;
					for(xm = 0; xm < boundingBox.Width; xm++)
					{
						tempMask[xm,ym] = 0;
					}
				}
				
				ym = 0;
				for(ym = 0; ym < boundingBox.Height; ym++)
				{
					xm = 0;
					for(xm = 0; xm < boundingBox.Width; xm++)
					{
						// Each remaining pixel paints a square of side 2×border+1 into tempMask,
						// clamped to the box. Writing into a separate array stops newly set pixels
						// from growing again within the same pass.
						if(mask[xm, ym] > 127)
						{
							h = Math.Max(ym - cmd.Border,0);
							while(h <= Math.Min(ym + cmd.Border, tmax))
							{
								w = Math.Max(xm - cmd.Border, 0);
								while(w <= Math.Min(xm + cmd.Border, smax))
								{
									tempMask[w,h] = 255;
									w++;
								}
								h++;
							}
						}
					}
				}
				
				ym = 0;
				for(ym = 0; ym < boundingBox.Height; ym++)
				{
					xm = 0;
					for(xm = 0; xm < boundingBox.Width; xm++)
					{
						mask[xm, ym] = tempMask[xm, ym];
					}
				}
			}
			
			spea.Message = language.Translate("Inpainting...", CLASS_NAME);
			PerformShowProgress();
			
			int w2 = bdIn.Width;
			int h2 = bdIn.Height;
			double red = 0;
			double green = 0;
			double blue = 0;
			
			// Each iteration spreads neighbour colours one radius further into the masked area, so
			// larger holes need more iterations before edge colours reach their centre.
			for(int pass = 0; pass < cmd.Iterations; pass++)
			{
				// horizontal filtering
				y = boundingBox.Y;
				ym = 0;
				while(y < boundingBox.Bottom)
				{
					x = boundingBox.X;
					xm = 0;
					while(x < boundingBox.Right)
					{
						if(mask[xm,ym] > 127)
						{
							red = 0;
							green = 0;
							blue = 0;
							
							for(i = 1; i <= n; i++)
							{
								// Samples along the row, and Clip mirrors positions that fall
								// outside the image. Unmasked neighbours give original colours,
								// and masked ones give the result of the previous iteration.
								pIn = GetPixelIn(Clip(x + i, w2), y);
								red  += productKernel[i, pIn[2]];
								green += productKernel[i, pIn[1]];
								blue += productKernel[i, pIn[0]];
									
								pIn = GetPixelIn(Clip(x - i, w2), y);
								red  += productKernel[i, pIn[2]];
								green += productKernel[i, pIn[1]];
								blue += productKernel[i, pIn[0]];
							}
							pOut = GetPixelOut(x, y);
							pOut[2] = (byte)Math.Min(Math.Max(red, 0), 255);
							pOut[1] = (byte)Math.Min(Math.Max(green, 0), 255);
							pOut[0] = (byte)Math.Min(Math.Max(blue, 0), 255);
						}
							
						// Every visited pixel is counted, masked or not, to match Total. A stop
						// request jumps to end, so the bits are still unlocked and the copy is
						// disposed.
						if(spea.Covered % refreshProgress == 0)
						{
							if(PerformCheckStop())
								goto end;
							PerformShowProgress();
						}
						spea.Covered++;
						x++;xm++;
					}
					y++;ym++;
				}

				// vertical filtering
				x = boundingBox.X;
				xm = 0;
				while(x < boundingBox.Right)
				{
					y = boundingBox.Y;
					ym = 0;
					while(y < boundingBox.Bottom)
					{
						if(mask[xm,ym] > 127)
						{
							pOut = GetPixelOut(x, y);
							pIn = GetPixelIn(x, y);
							
							red = 0;
							green = 0;
							blue = 0;
							for(i = 1; i <= n; i++)
							{
								pOut = GetPixelOut(x, Clip(y + i, h2));
								red  += productKernel[i, pOut[2]];
								green += productKernel[i, pOut[1]];
								blue += productKernel[i, pOut[0]];
									
								pOut = GetPixelOut(x, Clip(y - i, h2));
								red  += productKernel[i, pOut[2]];
								green += productKernel[i, pOut[1]];
								blue += productKernel[i, pOut[0]];
							}
							pIn = GetPixelIn(x, y);
							pIn[2] = (byte)Math.Min(Math.Max(red,0),255);
							pIn[1] = (byte)Math.Min(Math.Max(green,0),255);
							pIn[0] = (byte)Math.Min(Math.Max(blue,0),255);
							
						}
						
						if(spea.Covered % refreshProgress == 0)
						{
							if(PerformCheckStop())
								goto end;
							PerformShowProgress();
						}
						spea.Covered++;
						y++;ym++;
					}
					x++;xm++;
				}
			}
		// Reached both on completion and on a stop. After a stop the bitmap keeps whatever passes
		// had finished.
		end:
			bitmap.UnlockBits(bdIn);
			orig.UnlockBits(bdOut);
			orig.Dispose();
		}
		
		/// <summary>
		/// bmpOut is locked with bmpIn's rectangle, so it must be at least that size. The alpha of
		/// every output pixel is set to 255. A null mask counts as covering the whole image.
		/// </summary>
		public unsafe void GeneratePreview(Bitmap bmpIn, ref Bitmap bmpOut, byte[,] mask, bool byColor, Color color, int tolerance, int border)
		{
			Rectangle rect = new Rectangle(0, 0, bmpIn.Width, bmpIn.Height);
			
			bdIn  = bmpIn.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			bdOut = bmpOut.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			
			// coordinates
			int x = 0;
			int y = 0;
			
			hOffset = null;
			vOffset = null;
			ComputeOffsets(bdIn, ref hOffset, ref vOffset);
			
			byte* pIn, pOut;
			
			// create preview
			if(byColor)
			{
				int colorDist = tolerance * 3;
				
				int w = bdIn.Width - 1;
				int h = bdIn.Height - 1;
				
				int i = 0;
				int j = 0;
				
				for(y = 0; y <= h; y++)
				{
					for(x = 0; x <= w; x++)
					{
						pIn = GetPixelIn(x, y);
						pOut = GetPixelOut(x, y);
						
						// In colour mode the whole image is copied first, and matching areas are
						// blacked out afterwards.
						pOut[2] = pIn[2];
						pOut[1] = pIn[1];
						pOut[0] = pIn[0];
						pOut[3] = 255;
					}
				}
				
				for(y = 0; y <= h; y++)
				{
					for(x = 0; x <= w; x ++)
					{
						pIn = GetPixelIn(x, y);
						
						if(mask == null || (mask != null && mask[x, y] > 127))
						{
							if(Math.Abs(pIn[2] - color.R) + Math.Abs(pIn [1] - color.G) + Math.Abs(pIn [0] - color.B) <= colorDist)
							{
								// Blackens the border-grown square around each matching pixel,
								// clamped to the image. Writing straight to the output is fine
								// here because every test reads bmpIn.
								for(j = Math.Max(y - border, 0);j <= Math.Min(y + border, h); j ++)
								{
									for(i = Math.Max(x - border,0); i <= Math.Min(x + border, w); i ++)
									{
										pOut = GetPixelOut(i, j);
										pOut[2] = 0;
										pOut[1] = 0;
										pOut[0] = 0;
										pOut[3] = 255;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Without colour selection, the mask alone decides which pixels turn black.
				for(y = 0; y < bdIn.Height; y++)
				{
					for(x = 0; x < bdIn.Width; x ++)
					{
						pIn = GetPixelIn(x, y);
						pOut = GetPixelOut(x, y);
						pOut[3] = 255;
						if(mask == null || (mask != null && mask[x, y] > 127))
						{
							pOut[2] = 0;
							pOut[1] = 0;
							pOut[0] = 0;
						}
						else
						{
							pOut[2] = pIn[2];
							pOut[1] = pIn[1];
							pOut[0] = pIn[0];
						}
					}
				}
			}
			
			bmpIn.UnlockBits(bdIn);
			bmpOut.UnlockBits(bdOut);
		}

		/// <summary>
		/// Mirrors an index into the range 0..w-1. Negative values reflect about 0, and values past
		/// the end either reflect or wrap, depending on whether x/(w-1) is odd or even. For w=100:
		/// -3 gives 3, 100 gives 99 and 101 gives 98. w must be at least 2 because w-1 is a
		/// divisor.
		/// </summary>
		private int Clip(int x, int w)
		{
			if(x < 0)
				x = -x;
			if(x >= w)
				if((x / (w - 1)) % 2 != 0)
					return w - 1 - (x % w);
				else
					return x % w;
			return x;
		}
		
		private unsafe byte* GetPixelIn(int x, int y)
		{
			// There is no bounds check, so x and y must lie inside the locked area. The returned
			// pointer addresses the blue byte of a BGRA pixel.
			return (byte*)((byte*)bdIn.Scan0 + vOffset[y] + hOffset[x]);
		}
		
		private unsafe byte* GetPixelOut(int x, int y)
		{
			// Same addressing as GetPixelIn, but into bdOut, which must share the same layout
			// because it uses the same offset tables.
			return (byte*)((byte*)bdOut.Scan0 + vOffset[y] + hOffset[x]);
		}
		#endregion Operations 
	}
}
