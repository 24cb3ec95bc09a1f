/*
 * Converts a bitmap to an 8-bit indexed image, either by ordered dithering against a fixed two- or
 * eight-colour palette or by mapping each pixel to a palette. That palette is a grey ramp, a
 * quantizer's result or the command's own colours, applied plainly, with random noise or with
 * error diffusion. Run locks the source as 32-bit ARGB and writes the palette index of each pixel
 * into a new bitmap. It also overwrites the source pixel with the chosen colour, so the caller's
 * bitmap shows the result. Palette choices go to PaletteChanged subscribers, and the new bitmap is
 * saved only when the command asks for output.
 */
using System;
using Specialized = System.Drawing.Text;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using Pen = System.Drawing.Pen;
using Font = System.Drawing.Font;
using Region = System.Drawing.Region;
using ImagingShop;
using CommandInterface;
using System.Drawing.Imaging;
using ImagingShop.Services;

namespace ImagingShop.Commands {
	/// <summary>
	/// Executes the actual image indexing.
	/// </summary>
	public sealed class IndexedJob: BitmapJobSingle {
			
		#region CLASS_NAME Field

		private const string CLASS_NAME = "IndexedJob";

		#endregion CLASS_NAME Field

		#region PaletteChangedDelegate Event
		
		/// <summary>
		/// Backing delegate for PaletteChanged; the Synchronized accessors lock on the instance, so
		/// adding and removing handlers from different threads do not interleave.
		/// </summary>
		private PaletteChangedDelegate ce;
		public event PaletteChangedDelegate PaletteChanged {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				this.ce += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				this.ce -= value;
			}
		}

		#endregion PaletteChangedDelegate Event

		#region Run Method

		public override unsafe void Run(ref System.Drawing.Bitmap bitmap, ImageCommandSingle cmdImage, System.Drawing.Rectangle boundingBox) {
			// Any other command type is ignored silently, with no progress shown and the bitmap
			// untouched.
			if (bitmap == null || cmdImage == null || !(cmdImage is IndexedImageCommand))
				return;
			
			IndexedImageCommand imgCmd = (IndexedImageCommand)cmdImage;
			
			// Set progress behaviour:
			spea.Covered = 0;
			spea.Total = bitmap.Width * bitmap.Height;
			spea.Message = MainClass.Language.Translate("Converting image...", IndexedJob.CLASS_NAME);
			// Progress is reported about every hundredth pixel: 640x480 gives 307200 / 100 = 3072,
			// while a 5x5 image gives 0, raised to 1 so the modulo below never divides by zero.
			int updateFreq = System.Math.Max(spea.Total / 100, 1);
			
			this.PerformShowProgress();
			
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
			int ditheringMethodIndex = (int)imgCmd.Dithering;
			System.Drawing.Bitmap newBitmap = null;
			
			// Check for ordered dithering
			if (ditheringMethodIndex >= 2 && ditheringMethodIndex <= 12) {
				System.Drawing.Color[] palette = null;
				if (imgCmd.DitheringColor)
					palette = new System.Drawing.Color[]{System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.Yellow, System.Drawing.Color.Blue, System.Drawing.Color.Magenta, System.Drawing.Color.Cyan, System.Drawing.Color.White};
				else
					palette = new System.Drawing.Color[]{System.Drawing.Color.Black, System.Drawing.Color.White};
				// Listeners hear about the fixed palette before any pixel is processed.
				this.PerformPaletteChanged(palette);
				
				int[,] dither = null;
				switch (imgCmd.Dithering) {
				case DitheringMethod.Clustered3x3:
					dither = new int[3,3]{
						{8, 3, 4},
						{6, 1, 2},
						{7, 5, 9}
					};
					break;
				case DitheringMethod.Clustered5x5:
					dither = new int[5,5]{
						{22, 23, 10, 20, 14},
						{25, 3, 8, 5, 17},
						{15, 6, 1, 2, 11},
						{12, 9, 4, 7, 21},
						{18, 19, 13, 24, 16}
					};
					break;
				case DitheringMethod.Dispersed3x3:
					dither = new int[3,3]{
						{1, 7, 4},
						{5, 8, 3},
						{6, 2, 9}
					};
					break;
				case DitheringMethod.Dispersed4x4:
					dither = new int[4,4]{
						{2, 16, 3, 13},
						{10, 6, 11, 7},
						{4, 14, 1, 15},
						{12, 8, 9, 5}
					};
					break;
				case DitheringMethod.Ordered2x2:
					dither = new int[2,2]{
						{1, 3},
						{4, 2}
					};
					break;
				case DitheringMethod.Ordered4x4:
					dither = new int[4,4]{
						{1, 9, 3, 11},
						{13, 5, 15, 7},
						{4, 12, 2, 10},
						{16, 8, 14, 6}
					};
					break;
				case DitheringMethod.Ordered8x8:
					dither = new int[8,8]{
						{0, 32, 8, 40, 2, 34, 10, 42},
						{48, 16, 56, 24, 50, 18, 58, 26},
						{12, 44, 4, 36, 14, 46, 6, 38},
						{60, 28, 52, 20, 62, 30, 54, 22},
						{3, 35, 11, 43, 1, 33, 9, 41},
						{51, 19, 59, 27, 49, 17, 57, 25},
						{15, 47, 7, 39, 13, 45, 5, 37},
						{63, 31, 55, 23, 61, 29, 53, 21}
					};
					break;
				case DitheringMethod.MagicSquaresI:
					dither = new int[4,4]{
						{0, 6, 13, 11},
						{9, 15, 4, 2},
						{14, 8, 3, 5},
						{7, 1, 10, 12}
					};
					break;
				case DitheringMethod.MagicSquaresII:
					dither = new int[4,4]{
						{15, 8, 5, 2},
						{4, 3, 14, 9},
						{10, 13, 0, 7},
						{1, 6, 11, 12}
					};
					break;
				case DitheringMethod.DisplayMatrix:
					dither = new int[4,4]{
						{0, 12, 3, 5},
						{8, 4, 11, 7},
						{2, 14, 1, 13},
						{10, 6, 9, 5}
					};
					break;
				case DitheringMethod.PrinterMatrix:
					dither = new int[4,4]{
						{1, 5, 9, 2},
						{8, 12, 13, 6},
						{4, 15, 14, 10},
						{0, 11, 7, 3}
					};
					break;
				default:
					// An unmatched method returns before any bits are locked or any bitmap is
					// created.
					return;
				}
				
				// In colour mode each channel byte indexes the map on its own (0..255); in
				// black-and-white mode the index is the sum of the three channels, 0..765, hence
				// 766 entries.
				float[] map = new float[imgCmd.DitheringColor ? 256 : 766];
				int width = dither.GetLength(0);
				int height = dither.GetLength(1);
				int mul = width * height;
				// Scales the index onto 0..mul, the matrix cell count; for a 4x4 matrix in
				// black-and-white mode a channel sum of 382 maps to 16*382/765 ≈ 7.99, which gives
				// black where the cell holds 8 or more.
				for (int i = 0; i < map.Length; i++)
					map[i] = ((float)(mul * i) / (float)(map.Length - 1));
				
				newBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
				// Black-and-white output keeps the default palette, whose entries 0 and 255 are
				// black and white.
				if (imgCmd.DitheringColor)
					SetPalette(ref newBitmap, palette);
				BitmapData bmdSrc = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				BitmapData bmdDest = newBitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
				// Strides are padded row lengths, so these skip the padding at each row's end; an
				// 8bpp row 10 pixels wide has stride 12, giving destOffset 2.
				int srcOffset = bmdSrc.Stride - bmdSrc.Width * 4;
				int destOffset = bmdDest.Stride - bmdDest.Width;
        
				byte* p_Src = (byte*)(void*)bmdSrc.Scan0;
				byte* p_Dest = (byte*)(void*)bmdDest.Scan0;
				int p_Blue = 0;
				int p_Green = 0;
				int p_Red = 0;

				if (imgCmd.DitheringColor) {
					for (int y = 0; y < bmdSrc.Height; y++) {
						for (int x = 0; x < bmdSrc.Width; x++) {
							int ditherX = x % width;
							int ditherY = y % height;
							// A channel turns off when its mapped level is below the matrix cell
							// for this position, so the threshold repeats across the image in
							// tiles the size of the matrix.
							p_Blue = map[p_Src[0]] < dither[ditherX, ditherY] ? 0 : 1;
							p_Green = map[p_Src[1]] < dither[ditherX, ditherY] ? 0 : 1;
							p_Red = map[p_Src[2]] < dither[ditherX, ditherY] ? 0 : 1;
							
							p_Src[0] = (byte)(p_Blue == 1 ? 255 : 0);
							p_Src[1] = (byte)(p_Green == 1 ? 255 : 0);
							p_Src[2] = (byte)(p_Red == 1 ? 255 : 0);
							
							// Index is blue*4 + green*2 + red, the position of that colour in
							// the palette above.
							p_Dest[0] = (byte)((p_Blue << 2) + (p_Green << 1) + p_Red);
							
							p_Src += 4;
							p_Dest += 1;
							
							// Display progress
							if (spea.Covered % updateFreq == 0) {
								// Stop requests are honoured only when no output is being saved;
								// on stop both bitmaps are unlocked and the new one disposed, but
								// source pixels already rewritten stay changed.
								if (!imgCmd.SaveOutput && PerformCheckStop()) {
									bitmap.UnlockBits(bmdSrc);
									newBitmap.UnlockBits(bmdDest);
									newBitmap.Dispose();
									return;
								}
								this.PerformShowProgress();
							}
							spea.Covered++;			
						} /// <remarks> x </remarks>
						p_Src += srcOffset;
						p_Dest += destOffset;
					} /// <remarks> y </remarks>
				} else {
					for (int y = 0; y < bmdSrc.Height; y++) {
						for (int x = 0; x < bmdSrc.Width; x++) {
							// Sum of the three channels is compared with the matrix cell; the
							// pixel becomes opaque black (index 0) or white (index 255), matching
							// the default palette's ends.
							if (map[p_Src[0] + p_Src[1] + p_Src[2]] < dither[x % width, y % height]) {
								p_Src[0] = p_Src[1] = p_Src[2] = 0;
								p_Src[3] = 255;
								p_Dest[0] = 0;
							} else {
								p_Src[0] = p_Src[1] = p_Src[2] = 255;
								p_Src[3] = 255;
								p_Dest[0] = 255;
							}
							
							p_Src += 4;
							p_Dest += 1;
							
							// Display progress
							if (spea.Covered % updateFreq == 0) {
								if (!imgCmd.SaveOutput && PerformCheckStop()) {
									bitmap.UnlockBits(bmdSrc);
									newBitmap.UnlockBits(bmdDest);
									newBitmap.Dispose();
									return;
								}
								this.PerformShowProgress();
							}
							spea.Covered++;			
						} /// <remarks> x </remarks>
						p_Src += srcOffset;
						p_Dest += destOffset;
					} /// <remarks> y </remarks>
				}
				
				// Finish
				bitmap.UnlockBits(bmdSrc);
				newBitmap.UnlockBits(bmdDest);
			} else {
				// Clamps the requested colour count to 2..256: a request of 1 becomes 2 and 1000
				// becomes 256.
				int maxColors = System.Math.Min(System.Math.Max((int)imgCmd.Colors, 2), 256);
				System.Drawing.Color[] palette = null;
				if (imgCmd.PaletteMode == PaletteDetermination.Grayscale) {
					// Grayscale
					palette = new System.Drawing.Color[maxColors];
					for (int i = 0; i < palette.Length; i++) {
						// Even ramp from black to white; four colours give greys of 0, 85, 170 and
						// 255.
						int c = (255 * i) / (palette.Length - 1);
						palette[i] = System.Drawing.Color.FromArgb(c, c, c);
					}
					this.PerformPaletteChanged(palette);
				} else if (imgCmd.PaletteMode == PaletteDetermination.Determine || imgCmd.Palette == null || imgCmd.Palette.Length < 2) {
					Quantizer quantizer = null;
					switch (imgCmd.Quantization) {
					case QuantizationMethod.Octree:
						quantizer = new OctreeQuantizer(bitmap);
						break;
					case QuantizationMethod.MedianCut:
						quantizer = new MedianCutQuantizer(bitmap);
						break;
					case QuantizationMethod.NeuQuant:
						quantizer = new NeuralQuantizer(bitmap);
						break;
					}
					// A quantization method with no case here ends the run without output.
					if (quantizer == null)
						return;
					if (!imgCmd.SaveOutput)
						quantizer.CheckStopEvent += new CheckStopDelegate(this.QuantizerOnCheckStop);
					palette = quantizer.Quantize(imgCmd.Colors);
					quantizer = null;
					// If the user stopped during quantization, the run ends before any palette is
					// announced or any bitmap is created.
					if (!imgCmd.SaveOutput && PerformCheckStop())
						return; // In case the user stopped the conversion, we quit not setting the palette
					this.PerformPaletteChanged(palette);
				} else {
					// Exact Palette
					palette = imgCmd.Palette;
				}

				// Fallback whenever the chosen source yields no colours.
				if (palette == null || palette.Length == 0) {
					// Emergency palette
					palette = new System.Drawing.Color[]{System.Drawing.Color.Black, System.Drawing.Color.White};
					this.PerformPaletteChanged(palette);
				}
				
				// Set octree for searches
				Octree tree = new Octree();
				// Each palette colour is stored with its index, so FindNearest returns a palette
				// index that can be written straight into the indexed bitmap.
				for (int i = 0; i < palette.Length; i++)
					tree.AddForSearch(palette[i].R, palette[i].G, palette[i].B, (byte)i);
				
				// Process image
				newBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
				// Indexed bitmaps are created with a default palette, so it has to be replaced
				// before the indices written below mean these colours.
				SetPalette(ref newBitmap, palette);
				BitmapData bmdSrc = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				BitmapData bmdDest = newBitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
				int srcOffset = bmdSrc.Stride - bmdSrc.Width * 4;
				int destOffset = bmdDest.Stride - bmdDest.Width;
				int i_f = 0;
				int i_c = 0;
				// Value 0 means no dithering and 1 means random noise; any other value here is an
				// error-diffusion method.
				if (ditheringMethodIndex == 0) {
					// No Dithering
					if (imgCmd.PaletteMode.Equals(PaletteDetermination.Grayscale)) {
						byte[] grayscq = new byte[256];
						for (int i = 0; i < 256; i++)
							grayscq[i] = (byte)System.Math.Round((double)i * (double)(maxColors - 1) / (double)255);
						byte* p_Src = (byte*)(void*)bmdSrc.Scan0;
						byte* p_Dest = (byte*)(void*)bmdDest.Scan0;
						for (i_c = 0; i_c < bmdSrc.Height; i_c++) {
							for (i_f = 0; i_f < bmdSrc.Width; i_f++) {
								// The average of the three channels picks the index, and the
								// source pixel is rewritten with that ramp grey; this loop does
								// not report progress or check for a stop.
								p_Dest[0] = grayscq[(p_Src[2] + p_Src[1] + p_Src[0]) / 3];
								p_Src[2] = p_Src[1] = p_Src[0] = palette[p_Dest[0]].R;
							
								p_Src += 4;
								p_Dest += 1;
							}
							p_Src += srcOffset;
							p_Dest += destOffset;
						}
					} else {
						byte result = 0;
						byte* p_Src = (byte*)(void*)bmdSrc.Scan0;
						byte* p_Dest = (byte*)(void*)bmdDest.Scan0;
						for (i_c = 0; i_c < bmdSrc.Height; i_c++) {
							for (i_f = 0; i_f < bmdSrc.Width; i_f++) {
								// The 32bpp ARGB layout stores bytes as blue, green, red, alpha,
								// so byte 2 is red and byte 0 is blue.
								result = tree.FindNearest(p_Src[2], p_Src[1], p_Src[0]);
								p_Src[0] = palette[result].B;
								p_Src[1] = palette[result].G;
								p_Src[2] = palette[result].R;
								p_Dest[0] = result;

								// Display progress
								if (spea.Covered % updateFreq == 0) {
									if (!imgCmd.SaveOutput && PerformCheckStop()) {
										bitmap.UnlockBits(bmdSrc);
										newBitmap.UnlockBits(bmdDest);
										newBitmap.Dispose();
										return;
									}
									this.PerformShowProgress();
								}
								spea.Covered++;			
							
								p_Src += 4;
								p_Dest += 1;
								
							}
							p_Src += srcOffset;
							p_Dest += destOffset;
						}
					}
				} else if (ditheringMethodIndex == 1) {
					// Random Dithering
					System.Random rnd = new System.Random();
					byte result = 0;
					// DitheringAmount is a percentage of 128; at 50 the noise is drawn from
					// Next(-64, 64), which yields -64..63 because the upper bound is exclusive.
					int dither = 128 * imgCmd.DitheringAmount / 100;
					int random = 0;
					byte* p_Src = (byte*)(void*)bmdSrc.Scan0;
					byte* p_Dest = (byte*)(void*)bmdDest.Scan0;
					for (i_c = 0; i_c < bmdSrc.Height; i_c++) {
						for (i_f = 0; i_f < bmdSrc.Width; i_f++) {
							random = rnd.Next(-dither, dither);
							// The same random offset shifts all three channels, then each is
							// clamped to 0..255 before the nearest palette colour is looked up.
							result = tree.FindNearest(
								(byte)System.Math.Min(System.Math.Max((p_Src[2] + random), 0), 255),
								(byte)System.Math.Min(System.Math.Max((p_Src[1] + random), 0), 255),
								(byte)System.Math.Min(System.Math.Max((p_Src[0] + random), 0), 255)
							);
							p_Src[0] = palette[result].B;
							p_Src[1] = palette[result].G;
							p_Src[2] = palette[result].R;
							p_Dest[0] = result;
							
							// Display progress
							if (spea.Covered % updateFreq == 0) {
								if (!imgCmd.SaveOutput && PerformCheckStop()) {
									bitmap.UnlockBits(bmdSrc);
									newBitmap.UnlockBits(bmdDest);
									newBitmap.Dispose();
									return;
								}
								this.PerformShowProgress();
							}
							spea.Covered++;			
							
							p_Src += 4;
							p_Dest += 1;
						}
						
						p_Src += srcOffset;
						p_Dest += destOffset;
					}
				} else {
					// Directed Error Diffusion
					int[,] d = null;
					// t is the kernel column holding the current pixel; the first kernel row is
					// zero from the left up to that column, so only pixels to the right and in
					// later rows receive error.
					int t = 0;
					switch (imgCmd.Dithering) {
					case DitheringMethod.FalseFloydSteinberg:	// False Floyd-Steinberg
						d = new int[2,2] {{0, 3}, {3, 2}};
						t = 0;
						break;
					case DitheringMethod.FloydSteinberg:	// Floyd-Steinberg
						d = new int[2,3] {{0, 0, 7}, {3, 5, 1}};
						t = 1;
						break;
					case DitheringMethod.JarvisJudiceNinke:	// Jarvis-Judice_Ninke
						d = new int[3,5] {{0, 0, 0, 7, 5}, {3, 5, 7, 5, 3}, {1, 3, 5, 3, 1}};
						t = 2;
						break;
					case DitheringMethod.Stucki:	// Stucki
						d = new int[3,5] {{0, 0, 0, 8, 4}, {2, 4, 8, 4, 2}, {1, 2, 4, 2, 1}};
						t = 2;
						break;
					case DitheringMethod.Burkes:	// Burkes
						d = new int[2,5] {{0, 0, 0, 8, 4}, {2, 4, 8, 4, 2}};
						t = 2;
						break;
					case DitheringMethod.Sierra24A:	// Sierra 2-4A
						d = new int[2,3] {{0, 0, 2}, {1, 1, 0}};
						t = 1;
						break;
					case DitheringMethod.Sierra2:	// Sierra2
						d = new int[2,5] {{0, 0, 0, 4, 3}, {1, 2, 3, 2, 1}};
						t = 2;
						break;
					case DitheringMethod.Sierra3:	// Sierra3
						d = new int[3,5] {{0, 0, 0, 5, 3}, {2, 4, 5, 4, 2}, {0, 2, 3, 2, 0}};
						t = 2;
						break;
					default:
						return;
					}
					
					// Calculate offsets
					int[] xOffset = null;
					int[] yOffset = null;
					// ComputeOffsets fills the source row and column lookups that are added to
					// Scan0 below; rOffset does the same for destination rows using the 8bpp
					// stride.
					ComputeOffsets(bmdSrc, ref xOffset, ref yOffset);
					int[] rOffset = new int[bmdDest.Height];
					for (int i = 0; i < bmdSrc.Height; i++)
						rOffset[i] = bmdDest.Stride * i;
					
					// Calculate weight
					int width = d.GetLength(1);
					int height = d.GetLength(0);
					// Sum of all kernel weights, used to divide each share; Floyd-Steinberg gives
					// 0+0+7+3+5+1 = 16.
					int weight = 0;
					for (int i = 0; i < height; i++)
						for (int j = 0; j < width; j++)
							weight += d[i, j];
					
					// Calculate errors
					int[,,] errors = new int[height, width, 512];
					double dithering = imgCmd.DitheringAmount / 100d;
					for (int i = 0; i < height; i++) {
						for (int j = 0; j < width; j++) {
							for (int k = 0; k < 512; k++) {
								errors[i, j, k] = (int)System.Math.Round((double)((k - 255) * d[i, j] * dithering) / (double)weight);
							}
						}
					}
					
					// Process image
					for (int i = 0; i < bmdSrc.Height; i++) {
						for (int j = 0; j < bmdSrc.Width; j++) {
							byte* pSrc = (byte*)(void*)bmdSrc.Scan0 + yOffset[i] + xOffset[j];
							
							// Get color
							byte result = tree.FindNearest(pSrc[2], pSrc[1], pSrc[0]);
							
							// Set index
							byte* pDest = (byte*)(void*)bmdDest.Scan0 + rOffset[i] + j;
							pDest[0] = result;
	
							// Calculate errors
							int cErr = pSrc[2] - palette[result].R;
							int gErr = pSrc[1] - palette[result].G;
							int bErr = pSrc[0] - palette[result].B;
							
							// Apply errors
							int x = 0;
							int y = 0;
							int phisX = 0;
							int phisY = 0;
							for (y = 0; y < height; y++) {
								for (x = 0; x < width; x++) {
									phisX = (j + x) - t;
									phisY = (i + y);
									// Kernel cells are placed with the current pixel at column t
									// of row 0; zero cells and cells past the left, right or
									// bottom edge are skipped, and phisY cannot be negative.
									if (d[y, x] != 0 && phisX >= 0 && phisX < bmdSrc.Width && phisY < bmdSrc.Height) {
										pSrc = (byte*)(void*)bmdSrc.Scan0 + yOffset[phisY] + xOffset[phisX];
										pSrc[0] = (byte)System.Math.Min(System.Math.Max((pSrc[0] + errors[y, x, bErr + 255]), 0), 255);
										pSrc[1] = (byte)System.Math.Min(System.Math.Max((pSrc[1] + errors[y, x, gErr + 255]), 0), 255);
										pSrc[2] = (byte)System.Math.Min(System.Math.Max((pSrc[2] + errors[y, x, cErr + 255]), 0), 255);
									}
								}
							}
							
							// Set paletted color
							pSrc = (byte*)(void*)bmdSrc.Scan0 + yOffset[i] + xOffset[j];
							pSrc[0] = palette[result].B;
							pSrc[1] = palette[result].G;
							pSrc[2] = palette[result].R;

							// Display progress
							if (spea.Covered % updateFreq == 0) {
								if (!imgCmd.SaveOutput && PerformCheckStop()) {
									bitmap.UnlockBits(bmdSrc);
									newBitmap.UnlockBits(bmdDest);
									newBitmap.Dispose();
									return;
								}
								this.PerformShowProgress();
							}
							spea.Covered++;			
						}
					}
				}
				
				// Finish
				bitmap.UnlockBits(bmdSrc);
				newBitmap.UnlockBits(bmdDest);
			}

			if (newBitmap != null) {
				// The new bitmap is saved only when output is requested with a non-empty path; it
				// is disposed in every case, so the indexed result does not outlive this call.
				if (imgCmd.SaveOutput && imgCmd.OutputPath != null && imgCmd.OutputPath.Length > 0) {
					ThumbnailService service = new ThumbnailService();
					service.SaveThumbnailInExif(imgCmd.PropertyItems, imgCmd.Resolution, newBitmap);
					service = null;
					// The command's resolution is applied to the new bitmap before it is written
					// in the requested format.
					newBitmap.SetResolution(imgCmd.Resolution.Width, imgCmd.Resolution.Height);
					newBitmap.Save(imgCmd.OutputPath, imgCmd.OutputFormat);
				}
				newBitmap.Dispose();
			}
		}

		#endregion Run Method

		#region PerformPaletteChanged Method

		/// <summary>
		/// Subscribers receive a copy of the array, so changing it cannot alter the palette this
		/// job goes on using.
		/// </summary>
		private void PerformPaletteChanged(System.Drawing.Color[] palette) {
			if (this.ce != null)
				this.ce((System.Drawing.Color[])palette.Clone());
		}

		#endregion PerformPaletteChanged Method

		#region QuantizerOnCheckStop Method

		/// <summary>
		/// Handed to the quantizer as its stop check, so a stop request can interrupt quantization
		/// as well as the pixel loops.
		/// </summary>
		private bool QuantizerOnCheckStop() {
			return this.PerformCheckStop();
		}
		
		#endregion QuantizerOnCheckStop Method

		#region SetPalette Method

		/// <summary>
		/// Bitmap.Palette returns a copy, so entries are changed on that copy and assigned back;
		/// entries past the supplied colours are set to black.
		/// </summary>
		private void SetPalette(ref System.Drawing.Bitmap bmp, Color[] pal) {
			System.Drawing.Imaging.ColorPalette plt = bmp.Palette;
			for (int i = 0; i < plt.Entries.Length; i++) {
				if (i < pal.Length)
					plt.Entries[i] = pal[i];
				else
					plt.Entries[i] = System.Drawing.Color.Black;
			}
			bmp.Palette = plt;
		}

		#endregion SetPalette Method

		#region Constructors/Destructor

		/// <summary>
		/// Default constructor. Instantiates a new IndexedJob.
		/// </summary>
		public IndexedJob() {}

		#endregion Constructors/Destructor

	}
}
