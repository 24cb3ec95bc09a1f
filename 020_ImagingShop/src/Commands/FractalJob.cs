/*
 * Enlarges an image with fractal block coding: the bitmap is converted to Y, Cb and Cr planes, and
 * each plane is rebuilt at twice its size one or more times, then resized to the requested size
 * with bicubic filtering and converted back to RGB. Each doubling fits each 2x2 block to a nearby
 * 4x4 block shrunk to 2x2, on two grids one pixel apart. It then decodes those fits at double
 * scale and blends the two grids. Run drives the whole job and calls ComputeRMS, which passes its
 * fit back through the Range argument.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using CommandInterface;
using ImagingShop.Controls;
using System;

namespace ImagingShop.Commands
{
	public sealed class FractalJob : BitmapJobSingle
	{
		/// <summary>
		/// Best match for one 2x2 range block: top-left of the chosen 4x4 domain at the current
		/// scale, plus contrast s and offset o, so that pixel ≈ s * domain average + o.
		/// </summary>
		private struct Range
		{
			public int ss;
			public ushort domX;
			public ushort domY;
			public double s;
			public double o;
		}
		
		/// <summary>
		/// Working values overwritten on every ComputeRMS call; only the Range argument carries a
		/// result out.
		/// </summary>
		private double dsum = 0;
		private double dsum2 = 0;
		private double det = 0;
		private double rdsum = 0;
		private double rms = 0;
		private double s = 0;
		private double o = 0;
		
		const string CLASS_NAME = "FractalJob";
		const int MAX_SIZE = 4194304; // = 2048x2048
		/// <summary>
		/// Domain search half-width: 7x7 = 49 candidate positions per range block.
		/// </summary>
		const int RADIUS = 3;
		/// <summary>
		/// Decode passes per grid; each pass scales differences by at most the 0.8 contrast cap, so
		/// repeated passes settle toward a fixed image.
		/// </summary>
		const int ITERATIONS = 10;
		
		/// <summary>
		/// Applies job to the given bitmap.
		/// </summary>
		/// <param name="bitmap">bitmap</param>
		/// <param name="cmdImage">Image job that uses this job</param>
		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage,
			Rectangle boundingBox)
		{						
			if (cmdImage==null || !(cmdImage is FractalImageCommand))
				return;
			
			FractalImageCommand cmd = (FractalImageCommand)cmdImage;
			// Only a fixed size equal to the current size returns early; 100 percent still runs
			// the full double-and-resize path.
			if (!cmd.Percentage && cmd.Width ==bitmap.Width &&
				cmd.Height == bitmap.Height) {
				return;
			}
			//test for size
			int outputWidth = -1;
			int outputHeight = -1;
			if (cmd.Percentage) {
				// percentage resize
				outputWidth = Math.Max((int)((double)bitmap.Width * cmd.Width / 100), 1);
				outputHeight = Math.Max((int)((double)bitmap.Height * cmd.Height / 100), 1);
			} else {
				// fixed value resize
				outputWidth = Math.Max((int)Math.Round(cmd.Width), 1);
				outputHeight = Math.Max((int)Math.Round(cmd.Height), 1);
			}
			String message;
			// 4194304 is 2048x2048; above it the user may answer No, which leaves the bitmap
			// unchanged.
			if (outputWidth * outputHeight > MAX_SIZE) {
				message = MainClass.Language.Translate("Size of the output image exceeds 4.1 megapixels.", CLASS_NAME) + "\n"
					+ MainClass.Language.Translate("This operation may reuqire more than available system resources.", CLASS_NAME) + "\n"
					+ MainClass.Language.Translate("Continue anyway?", CLASS_NAME);
				if (MainClass.Msg.Show(this, message, MsgType.YesNo)
					== System.Windows.Forms.DialogResult.No) {
					return;
				}
			}

			//source image
			int width_s = (bitmap.Width >> 1) << 1;
			// Width and height are rounded down to even numbers so the image splits into whole 2x2
			// blocks, e.g. 641 becomes 640.
			int height_s = (bitmap.Height >> 1) << 1;
			
			//calculate number of scale
			int last_spe = (int)Math.Max(Math.Ceiling(Math.Log((double)outputWidth/bitmap.Width, 2)), 1);
			// Number of doublings, at least one. Example: 640 to 960 gives log2(1.5) ≈ 0.58, so 1
			// doubling to 1280; 300 percent gives log2(3) ≈ 1.58, so 2. Shrinking still doubles
			// once.
			int width_dest = width_s << last_spe;
			int height_dest = height_s << last_spe;
			
			int d_limit_x = width_dest >> 1;
			int d_limit_y = height_dest >> 1;
			// Sized for the final scale, so the block table fits every doubling step.
			Range[,,] loop_x = new Range[2, d_limit_x, d_limit_y];
			
			// img[0] holds the grid aligned at 0 and img[1] the grid shifted by one pixel; layer
			// is the same array as img[0], so writes through either are shared.
			short[][,] img = new short[2][,];
			
			//current layer
			img[0] = new short[width_dest, height_dest];
			img[1] = new short[width_dest, height_dest];
			
			short[,] layer = img[0];
			
			//---For color image
			//sums of the source colors (B, G, R)
			long[] mean = new long[3];
			
			///source image
			Rectangle source_rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			
			///destination (output) image
			Rectangle dest_rect = new Rectangle(0, 0, width_dest, height_dest);
			Bitmap yCrCbImg = new Bitmap(width_dest, height_dest, PixelFormat.Format24bppRgb);
			
			BitmapData bmData = null;
			
			int i = 0, j = 0, ii = 0;
			int[,] matrix_order = new int[4, 4]	{{0, 1, 1, 0},{1, 2, 2, 1},{1, 2, 2, 1},{0, 1, 1, 0}};//array for matrix order
			// Table of products, indexed by byte values 0..255; used for squares.
			int[,] mathCache = new int[256, 256];
			
			for(j=0; j<256; j++)
				for(ii=0; ii<256; ii++)
					mathCache[ii, j] = ii * j;
			
			spea.Covered = 0;
			spea.Total = 0;
			spea.Message = MainClass.Language.Translate("Enhancing image resolution...", CLASS_NAME);
			
			int width_r2;
			int height_r2;
			for(i=0; i<last_spe; ++i)
			{
				width_r2=(width_s << i);
				height_r2=(height_s << i);
				d_limit_x = (width_r2 >> 1);
				d_limit_y = (height_r2 >> 1);
				
				// Estimated block steps per scale for matching and decoding; times three channels
				// below. progressStep makes the stop check and progress update run about every 1
				// percent.
				spea.Total += (2 * (d_limit_x * d_limit_y + (d_limit_x - 1) * (d_limit_y - 1)
					+ d_limit_x * d_limit_y * ITERATIONS));
			}
			spea.Total *= 3;
			int progressStep = spea.Total / 100;
			
			//color conversion table
			double[,] convTable = new double[3, 256];
			//average of four pixels, indexed by their sum
			double[] quarter = new double[1021];
			// Sums of four bytes reach at most 1020, hence 1021 entries.
			for(i = 0; i < 1021; i++)
				quarter[i] = i * 0.25;
			
			int q;
			int tempx, tempy, sx, sy;
			int k, x, y, xi, yi;
			for(int color=0; color<3; color++)
			{
				// Locked again for each channel because it is unlocked after each read pass.
				bmData = bitmap.LockBits(source_rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				int sWidth = bmData.Stride - bmData.Width * 3;
				byte * src = (byte *)(void*)bmData.Scan0;
				
				// JPEG-style YCbCr weights per channel; column 0 multiplies red, 1 green, 2 blue,
				// and the +128 offset sits in the blue column so it is added once.
				switch(color)
				{
					case 0: //Y Color
						for(i = 0; i < 256; ++i)
						{
							convTable[0, i] = 0.299 * i;
							convTable[1, i] = 0.587 * i;
							convTable[2, i] = 0.114 * i;
						}
						
						break;
					case 1: //Cb Color
						for( i = 0; i < 256; i++)
						{
							convTable[0, i] = -0.1687 * i;
							convTable[1, i] = -0.3313 * i;
							convTable[2, i] = 0.5 * i + 128;
						}

						break;
						
					case 2: //Cr Color
						for(i = 0; i < 256; i++)
						{
							convTable[0, i] = 0.5 * i;
							convTable[1, i] = -0.4187 * i;
							convTable[2, i] = -0.0813 * i + 128;
						}
						break;
				}
				
				///***First step: convert the source image into the current channel***
				for(j = 0; j < bitmap.Height; j++)
				{
					for(i = 0; i < bitmap.Width; i++)
					{
						// The odd last column or row is skipped, but src still advances below to
						// keep rows aligned.
						if(i < width_s && j < height_s)
						{
							layer[i, j] = ClampByte(convTable[0, src[2]] + convTable[1, src[1]] + convTable[2, src[0]]);
							// Source sums are taken once, in B, G, R byte order, over the same
							// even-cropped area counted by cnt.
							if(color == 0)
							{
								mean[0] += src[0];
								mean[1] += src[1];
								mean[2] += src[2];
							}
						}
						
						src += 3; //next pixel
					}
					//after finishing image line, align for the next image line offset
					src = (byte*)((long)src + sWidth);
				}
				
				bitmap.UnlockBits(bmData); //finished with the input image, unlock it
				
				///*** Second step: fractal operation ***
				///Second step in which we iterate until scale between and
				///source and destination images
				for(k = 0; k < last_spe; k++)
				{
					// Size of the plane at this step; the decode writes twice this size.
					width_r2 = width_s << k;
					height_r2 = height_s << k;
					d_limit_x = width_r2 >> 1;
					d_limit_y = height_r2 >> 1;
					
					//matching in two layers
					for(ii = 0; ii < 2; ++ii)
					{
						// Domain x must satisfy x+3 ≤ width_r2-1-ii; e.g. width 640 and ii 0 allow
						// x up to 636.
						int xlim = width_r2 - RADIUS - ii;
						int ylim = height_r2 - RADIUS - ii;
						int xlim2 = xlim - 1;
						int ylim2 = ylim - 1;
						int q1 = 0;
						int q2 = 0;
						int q3 = 0;
						int q4 = 0;
						int rsum = 0;
						int rsum2 = 0;
						double q1v = 0;
						double q2v = 0;
						double q3v = 0;
						double q4v = 0;
						double rms_min = 0;
						int rms_s = 0;
						int ty = 0;
						yi = ii;
						// Range blocks step by 2 pixels; grid ii starts at pixel ii.
						while(ty < d_limit_y - ii)
						{
							int tx=0;
							xi = ii;
							while(tx < d_limit_x - ii)
							{
								Range range = new Range();
								range.ss = 0;
								range.domX = 0;
								range.domY = 0;
								range.s = 0.0;
								range.o = 0.0;
								
								q1 = (int)layer[xi, yi]; //current pixel in line i
								q2 = (int)layer[xi+1, yi]; //next pixel in line i
								q3 = (int)layer[xi, yi+1]; //current pixel in line i + 1 
								q4 = (int)layer[xi+1, yi+1]; //next pixel in line i + 1
								
								rsum = (int)(q1 + q2 + q3 + q4); //sum of all pixels
								rsum2 = (int)(mathCache[q1, q1] + mathCache[q2, q2] + mathCache[q3, q3] + mathCache[q4, q4]);
								// Larger than any fit error of byte values, so the first in-bounds
								// candidate always becomes the first best.
								rms_min = 1000000;								
								rms_s = 0;
								// Candidate domains start one pixel up-left of the range, so a 4x4
								// domain with offset 0 is centred on the 2x2 range.
								for(y = yi - 1 - RADIUS; y <= yi - 1 + RADIUS; y++)
								{
									for(x = xi - 1 - RADIUS; x <= xi - 1 + RADIUS; x++)
									{
										if (x >= ii && y >= ii && x <= xlim2 && y <= ylim2)
										{
											//second image layer - all domain blocks
											//are 1/2 scaled (smaller)
											q1v = quarter[layer[x, y] + layer[x + 1, y] + layer[x, y + 1] + layer[x + 1, y + 1]];
											q2v = quarter[layer[x + 2, y] + layer[x + 3, y] + layer[x + 2, y + 1] + layer[x + 3, y + 1]];
											q3v = quarter[layer[x, y + 2] + layer[x + 1, y + 2] + layer[x, y + 3] + layer[x + 1, y + 3]];
											q4v = quarter[layer[x + 2, y + 2] + layer[x + 3, y + 2] + layer[x + 2, y + 3] + layer[x + 3, y + 3]];
											
											ComputeRMS(ref layer, ref q1, ref q2, ref q3, ref q4, ref q1v, ref q2v, ref q3v, ref q4v, ref xi, ref yi, ref x, ref y, ref rsum, ref rsum2, ref rms_min, ref range, ref rms_s);
										}
									}
								}
								
								loop_x[ii, tx, ty] = range; //keep track of actual location
								
								if(spea.Covered % progressStep == 0)
								{
									if(PerformCheckStop()) return;
									PerformShowProgress();
								}
								spea.Covered++;
								++tx;
								xi += 2;
							}//xi loop
							
							++ty;
							yi += 2;
						}//yi loop
					}//for(ii = 0; ii < 2; ii++) (Normally 2 times loop)
					
					///***At this step decode transform
					///We do it ITERATIONS times so that it converges
					for(q = 0; q<2; ++q) //we repeat loop 2 times
					{
						int xlim=0, ylim=0;
						int ty = 0;
						int tx=0;
						for(int n = 0; n < ITERATIONS; n++)
						{
							ty = 0;
							// Grid q writes 4x4 blocks starting at pixel 2q of the doubled plane,
							// i.e. the one-pixel shift doubled.
							ylim=(int)(q << 1);
							while(ty < d_limit_y - q)
							{
								tx = 0;
								xlim=(int)(q << 1);
								while(tx < d_limit_x - q)
								{
									Range lp = loop_x[q, tx, ty];
									// Domain coordinates were found at the current scale, so they
									// are doubled for the doubled plane.
									tempx=(ushort)(lp.domX << 1);
									tempy=(ushort)(lp.domY << 1);
									// Each of the 16 destination pixels averages a 2x2 patch of
									// the 8x8 doubled domain, then applies s and o. Writes are in
									// place, so later blocks in a pass read pixels updated
									// earlier.
									for(y=ylim, sy=tempy; y<ylim + 4; y++, sy += 2)
									{
										for(x=xlim, sx=tempx; x<xlim + 4; x++, sx += 2)
										{
											img[q][x, y] = (short)(((img[q][sx, sy] +
												img[q][sx + 1, sy] +
												img[q][sx, sy + 1] +
												img[q][sx + 1, sy + 1]) >> 2) * lp.s
												+ lp.o);
										}
									}
									
									if(spea.Covered % progressStep == 0)
									{
										if(PerformCheckStop()) return;
										PerformShowProgress();
									}
									spea.Covered++;
									++tx;
									xlim += 4;
								}
								++ty;
								ylim += 4;
							}
						}
					}
					
					///*** Reglue the image ***
					for(y=0; y<(height_r2 << 1); y++)
					{
						for(x=0; x<(width_r2 << 1); x++)
							for(q=0; q<2; q++)
								img[q][x, y] = ClampByte((int)img[q][x, y]);
					}
					
					for(y=2; y<(height_r2 << 1) - 2; y++)
					{
						for(x=2; x<(width_r2 << 1) - 2; x++)
						{
							// Pattern per 4x4 cell: positions 1-2 on both axes (inside an img[0]
							// block) keep img[0]; positions 0 or 3 on both axes (inside an img[1]
							// block) take img[1]; mixed positions average both. The 2-pixel border
							// keeps img[0].
							switch(matrix_order[x%4, y%4])
							{
								case 1:
									img[0][x, y] = (short)((img[0][x, y] + img[1][x, y]) >> 1);
									break;
								case 0:
									img[0][x, y] = img[1][x, y];
									break;
							}
						}
					}
					
				}///***END for(k = 0; k<last_spe; k++) ***
				
				bmData = yCrCbImg.LockBits(dest_rect, ImageLockMode.WriteOnly, 
					PixelFormat.Format24bppRgb); //destination image
				
				int dWidth = bmData.Stride - bmData.Width * 3;
				byte * dest = (byte *)(void*)bmData.Scan0;

				for(j = 0; j<height_dest; ++j)
				{
					for(i = 0; i<width_dest; ++i)
					{
						// After the last doubling layer is width_dest x height_dest; channel 0 (Y)
						// goes to byte 0, Cb to byte 1 and Cr to byte 2.
						dest[color] = ClampByte((int)layer[i, j]);
						dest += 3;
					}
					//after finishing image line, align for the next image line offset
					dest = (byte*)((long)dest + dWidth);
				}
				
				yCrCbImg.UnlockBits(bmData);
			}//for(int color=0; color<3; color++)
			///***End of color loop***
			
			Bitmap yCrCbImg2 = new Bitmap(
				outputWidth,
				outputHeight, 
				PixelFormat.Format32bppPArgb);
			
			// The doubled planes are resized to the exact output size while still in YCbCr.
			Graphics g = Graphics.FromImage(yCrCbImg2);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.DrawImage(yCrCbImg, new Rectangle(0, 0, outputWidth, outputHeight),
				0, 0, width_dest, height_dest, GraphicsUnit.Pixel);
			g.Dispose();
			
			yCrCbImg.Dispose();
			yCrCbImg = yCrCbImg2;
			
			// 32bpp layout: 4 bytes per pixel plus row padding.
			bmData = yCrCbImg.LockBits(new Rectangle(0, 0, yCrCbImg.Width, yCrCbImg.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			int offset = bmData.Stride - bmData.Width * 4;
			byte r,g0,b;
			r = g0 = b = 0;
			int[] n2 = new int[3];
			int cnt = width_s * height_s;
			int osisi = outputWidth * outputHeight;
			long[] pMean = new long[3];
			pMean[0] = pMean[1] = pMean[2] = 0;
			
			//YCrCb to RGB convert
			double[,] scale = new double[3, 256];
			double[] scale2 = new double[256];
			
			for(i = 0; i < 256; i++)
			{
				scale[0, i] = 1.402 * (((double)i) - 128);
				scale[1, i] = -0.34414 * (((double)i) - 128);
				scale[2, i] = 1.772 * (((double)i) - 128);
				scale2[i] = -0.71414 * (((double)i) - 128);
			}
			
			byte * p = (byte *)(void*)bmData.Scan0;
			
			for(j = 0; j<bmData.Height; ++j)
			{
				for(i = 0; i<bmData.Width; ++i)
				{
					// Bytes hold Y in p[0], Cb in p[1] and Cr in p[2]; results are written back as
					// B, G, R.
					r = ClampByte(p[0] + scale[0, (int)p[2]]);
					g0 = ClampByte(p[0] 
						+ scale[1, (int)p[1]]
						+ scale2[(int)p[2]]);
					b = ClampByte(p[0] + scale[2, (int)p[1]]);
					
					p[2] = r;
					p[1] = g0;
					p[0] = b;
					
					pMean[2] += r;
					pMean[1] += g0;
					pMean[0] += b;
					
					p += 4;
				}
				//after finishing image line, align for the next image line offset
				p = (byte*)((long)p + offset);
			}
			//correct the colors based on the mean of the source image
			n2[0] = (int)((mean[0] / cnt) - (pMean[0] / osisi));
			n2[1] = (int)((mean[1] / cnt) - (pMean[1] / osisi));
			n2[2] = (int)((mean[2] / cnt) - (pMean[2] / osisi));

			p = (byte *)(void*)bmData.Scan0;
				
			for(j = 0; j<bmData.Height; ++j)
			{
				for(i = 0; i<bmData.Width; ++i)
				{
					p[2] = ClampByte(p[2] + n2[2]); //red
					p[1] = ClampByte(p[1] + n2[1]); //green
					p[0] = ClampByte(p[0] + n2[0]); //blue
					
					p += 4;
				}
				//after finishing image line, align for the next image line offset
				p = (byte*)((long)p + offset);
			}
			
			yCrCbImg.UnlockBits(bmData);
			
			///setting the output
			Bitmap swap = bitmap;
			bitmap = yCrCbImg;
			swap.Dispose();
		}

		/// <summary>
		/// Least-squares fit of range pixels r to domain averages d, r ≈ s*d + o, with error rms =
		/// sqrt(Σ(r - s*d - o)² / 4); the fit replaces the best in range only when its error is
		/// lower.
		/// </summary>
		private void ComputeRMS(ref short[,] img,
			ref int r1, ref int r2, ref int r3, ref int r4,
			ref double q1, ref double q2, ref double q3, ref double q4,
			ref int x, ref int y, ref int dx, ref int dy,
			ref int rsum, ref int rsum2, ref double rms_min,
			ref Range range, ref int ss)
		{
			dsum = q1 + q2 + q3 + q4;
			dsum2 = q1 * q1 + q2 * q2 + q3 * q3 + q4 * q4;
			det = 4 * dsum2 - dsum * dsum;
			
			// All four domain averages equal: no contrast can be fitted, so the range mean is used
			// as offset.
			if (det == 0)
			{
				s = 0;
				o = rsum * 0.25;
				rms = Math.Sqrt(Math.Max((rsum2 + o * (o * 4 - (rsum << 1))) * 0.25, 0));
			}
			else
			{
				rdsum = img[x, y] * q1 + img[x + 1, y] * q2 + img[x, y + 1] * q3 + img[x+1, y+1] * q4;
				s = (rdsum * 4 - rsum * dsum) / det;
				
				// Contrast is kept within 0.2 to 0.8; the 0.8 cap keeps decoding convergent.
				if(s > 0.8) //0.8 0.2 - from experiments
					s = 0.8;
				
				if(s < 0.2)
					s = 0.2;
				
				o = (rsum - s * dsum) * 0.25;
				
				// Expanded sum of squared errors; Math.Max stops tiny negative rounding results
				// reaching Sqrt.
				rms = Math.Sqrt(Math.Max((rsum2 + s * (s * dsum2 - rdsum * 2 + o * dsum * 2) + o * (o * 4 - (rsum << 1))) * 0.25, 0));
			}
			
			// Strict comparison keeps the earliest candidate on ties, scanning rows then columns.
			if (rms < rms_min)
			{
				rms_min = rms;
				range.ss = ss;
				range.domX = (ushort)dx;
				range.domY = (ushort)dy;
				range.s = s;
				range.o = o;
			}
		}
		
		private byte ClampByte(int x)
		{
			return (x < 0)? (byte)0 : ((x > 255)? (byte) 255 : (byte)x);
		}

		/// <summary>
		/// Values in range are truncated toward zero, e.g. 254.9 becomes 254.
		/// </summary>
		private byte ClampByte(double x)
		{
			return (x < 0)? (byte)0 : ((x > 255)? (byte) 255 : (byte) x);
		}
	}
}
