using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using Pictures;

namespace ImagingShop.Services {
	/// <summary>
	/// Options for one FileOptimizer run. InputFiles and OutputFiles are matched by index, so
	/// OutputFiles needs at least as many entries as InputFiles.
	/// </summary>
	public sealed class FileOptimizerData {
		#region Variables
		// Parámetros obligatorios.
		private string[] inputFiles;
		private string[] outputFiles;
		private bool     delete;
		// Parámetros de redimensión.
		private bool resize      = false;

		/// <summary>
		/// Total size in bytes of the input files. Files that cannot be read count as 0.
		/// </summary>
		public long MemoryCost {
			get {
				long cost = 0;
				for (int i = 0; i < inputFiles.Length; i++) {
					try {
						FileInfo fi = new FileInfo(inputFiles[i]);
						cost += fi.Length;
					} catch {
					}
				}
				return cost;
			}
		}

		/// <summary>
		/// Per-file byte budget for variable quality, rounded up. For example, 1000000 bytes over 3
		/// files gives 333334 bytes each. With no files the result is 0, which avoids a division by
		/// zero.
		/// </summary>
		public long CostPerImage {
			get {
				if (inputFiles.Length == 0)
					return 0;
				// Coste de cada imagen en base a coste restante.
				double cost  = (double)targetSize / (double)(inputFiles.Length);
				cost         = Math.Ceiling(cost);
				return (long)cost;
			}
		}

		private bool percent = true;
		private AspectRatioMode aspectRatioMode = AspectRatioMode.Custom;
		private double          width  = 100;
		private double          height = 100;
		private InterpolationMode filter;
		// Opciones de salida.
		private bool variableQuality = false;
		private long quality         = 80;
		private long targetSize      = 1000000;
		private bool keepExif        = true;

		public string[] InputFiles {
			get { return inputFiles; }
		}

		public string[] OutputFiles {
			get { return outputFiles; }
			set { outputFiles = value; }
		}

		public bool Delete {
			get { return delete; }
			set { delete = value; }
		}

		public bool Resize {
			get { return resize; }
			set { resize = value; }
		}

		public bool Percent {
			get { return percent; }
			set { percent = value; }
		}

		public AspectRatioMode AspectRatioMode {
			get { return aspectRatioMode; }
			set { aspectRatioMode = value; }
		}

		public double Width {
			get { return width; }
			set { width = value; }
		}

		public double Height {
			get { return height; }
			set { height = value; }
		}

		public InterpolationMode Filter {
			get { return filter; }
			set { filter = value; }
		}

		public bool VariableQuality {
			get { return variableQuality; }
			set { variableQuality = value; }
		}

		public long Quality {
			get { return quality; }
			set { quality = value; }
		}

		public long TargetSize {
			get { return targetSize; }
			set { targetSize = value; }
		}

		public bool KeepExif {
			get { return keepExif; }
			set { keepExif = value; }
		}
		#endregion

		public FileOptimizerData(string[] inputFiles, string[] outputFiles, bool delete) {
			this.inputFiles  = inputFiles;
			this.outputFiles = outputFiles;
			this.delete      = delete;
		}
	}

	/// <summary>
	/// Background job that re-encodes each input as JPEG, optionally resized. It stops at the first
	/// error and deletes the originals only after a complete, unstopped run.
	/// </summary>
	public sealed class FileOptimizer : Job {
		const string CLASS_NAME = "FileOptimizer";

		protected override void Run() {
			if (spea == null || spea.Data == null)
				return;
			if (!(spea.Data is FileOptimizerData))
				return;
			FileOptimizerData fod = (FileOptimizerData)spea.Data;
			string message        = MainClass.Language.Translate("Optimizing files...", CLASS_NAME);
			// ImageAttributes
			ImageAttributes imageAttributes        = new ImageAttributes();
			// Tiling with flipped edges keeps resampling filters from blending transparent border
			// pixels into the image edges.
			imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
			// Thumbnail
			ThumbnailService ts = new ThumbnailService();
			long cpi            = fod.CostPerImage;
			bool failed         = false;
			// for
			for (int i = 0; i < fod.InputFiles.Length; i++) {
				PerformShowProgress(i, fod.InputFiles.Length, message + " (" + Path.GetFileName(fod.InputFiles[i]) + ")");
				// try
				try {
					Image original = null;
					// Cargamos la imagen original.
					FileStream fs = new FileStream(fod.InputFiles[i], FileMode.Open, FileAccess.Read, FileShare.Read);
					original      = Image.FromStream(fs, false);
					if (original == null)
						throw new Exception("Image not loaded.");
					Size size = Size.Empty;
					// Con porcentajes.
					if (fod.Percent) {
						switch (fod.AspectRatioMode) {
							case AspectRatioMode.Width:
								// Percentages are capped at 100 so images are never enlarged, and
								// each side is at least 1 pixel. For example, 50% of 3000x2000
								// gives 1500x1000.
								int width  = (int)Math.Max(Math.Min(fod.Width, 100) * original.Width / 100, 1);
								size = new Size(width, Math.Max(width * original.Height / original.Width, 1));
								break;
							case AspectRatioMode.Height:
								int height = (int)Math.Max(Math.Min(fod.Height, 100) * original.Height / 100, 1);
								size = new Size(Math.Max(height * original.Width / original.Height, 1), height);
								break;
							case AspectRatioMode.Custom:
								size = new Size(
									(int)Math.Max(Math.Min(fod.Width, 100) * original.Width / 100, 1),
									(int)Math.Max(Math.Min(fod.Height, 100) * original.Height / 100, 1)
								);
								break;
						}
					// Con píxeles y sin incremento en los tamaños.
					} else {
						switch (fod.AspectRatioMode) {
							case AspectRatioMode.Width:
								// In pixel mode the requested size is capped at the original size,
								// so this path never upscales either.
								int width  = (int)Math.Min(fod.Width, original.Width);
								size = new Size(width, Math.Max(width * original.Height / original.Width, 1));
								break;
							case AspectRatioMode.Height:
								int height = (int)Math.Min(fod.Height, original.Height);
								size = new Size(Math.Max(height * original.Width / original.Height, 1), height);
								break;
							case AspectRatioMode.Custom:
								size = IsotropicSize.GetIsotropicSize(original.Size, new Size((int)Math.Round(fod.Width), (int)Math.Round(fod.Height)), false);
								break;
						}
					}
					// Generamos la imagen JPEG sin comprimir.
					Image image = null;
					if (fod.Resize) {
						// Drawing into a new 32bpp PArgb bitmap gives an image independent of the
						// source stream and of its pixel format.
						image            = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb);
						Graphics graphics = Graphics.FromImage(image);
						graphics.InterpolationMode   = fod.Filter;
						graphics.DrawImage(original, new Rectangle(0, 0, image.Width, image.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, imageAttributes);
						graphics.Dispose();
					} else {
						image            = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppPArgb);
						Rectangle rect   = new Rectangle(0, 0, image.Width, image.Height);
						Graphics graphics = Graphics.FromImage(image);
						graphics.DrawImage(original, rect, rect, GraphicsUnit.Pixel);
						graphics.Dispose();
					}
					// Configuración para la compresión.
					ImageCodecInfo imageCodecInfo  = PictureIOService.GetEncoderInfo("image/jpeg");
					Encoder        encoder         = null;
					EncoderParameters encoderParams = new EncoderParameters(1);
					// Compresión variable hasta el target.
					if (fod.VariableQuality) {
						// Binary search on quality between 0 and 99 for the largest setting whose
						// encoded size stays within the per-image budget. The range halves each
						// pass, so it takes about seven trial encodes.
						long low  = 0;
						long high = 99;
						long mid  = 0;
						while (Math.Abs(low - high) > 1) {
							mid             = (low + high) >> 1;
							encoder         = Encoder.Quality;
							EncoderParameter p1 = new EncoderParameter(encoder, mid);
							encoderParams.Param[0] = p1;
							MemoryStream memory = new MemoryStream();
							try {
								image.Save(memory, imageCodecInfo, encoderParams);
								if (memory.Length > cpi)
									high = mid;
								else
									low  = mid;
								memory.Close();
							} finally {
								if (memory != null)
									((IDisposable)memory).Dispose();
							}
						}
						// The last trial may have been over the budget; the file is saved with the
						// largest quality found within it.
						encoderParams.Param[0] = new EncoderParameter(encoder, low);
					// Compresión la calidad solicitada.
					} else {
						encoder         = Encoder.Quality;
						EncoderParameter p1 = new EncoderParameter(encoder, fod.Quality);
						encoderParams.Param[0] = p1;
					}
					// Cargar Exif en la imagen JPEG comprimida.
					if (fod.KeepExif) {
						// Metadata is written into image before it is cloned, so the saved copy
						// carries it.
						ts.SaveThumbnailInExif(original.PropertyItems, SizeF.Empty, image);
					}
					Bitmap clon = (Bitmap)image.Clone();
					// Keeps the original DPI on the output. A picture that stores none reads as 0 DPI
					// under libgdiplus (96 under Windows): the copy then keeps the new bitmap's 96.
					if (original.HorizontalResolution > 0 && original.VerticalResolution > 0)
						clon.SetResolution(original.HorizontalResolution, original.VerticalResolution);
					// Guardamos la imagen JPEG comprimida en disco.
					image.Dispose();
					original.Dispose();
					fs.Close();
					// The tags are read before the save, which may write over the input itself.
					byte[] exifSource = fod.KeepExif ? File.ReadAllBytes(fod.InputFiles[i]) : null;
					string path = Path.GetDirectoryName(fod.OutputFiles[i]);
					string name = Path.GetFileNameWithoutExtension(fod.OutputFiles[i]);
					// The extension is always replaced with .jpg, whatever OutputFiles holds.
					// Saved through a FileStream, which maps the backslash path on every system.
					using (FileStream output = new FileStream(path + "\\" + name + ".jpg", FileMode.Create))
						clon.Save(output, imageCodecInfo, encoderParams);
					clon.Dispose();
					if (fod.KeepExif)
						CopyExif(exifSource, path + "\\" + name + ".jpg");
				// catch.
				} catch (Exception e) {
					MainClass.Msg.Show(this, e);
					failed = true;
					// The first failure ends the whole run, and failed blocks deleting any
					// originals.
					break;
				// Soft pause.
				} if (CheckStop())
					break;
			} // for
			imageAttributes.Dispose();
			// Eliminamos los ficheros originales.
			if (!failed && !CheckStop() && fod.Delete) {
				for (int i = 0; i < fod.InputFiles.Length; i++) {
					// Skips the case where the input is the output itself (saved with .jpg), as
					// the file system tells paths apart (RenamingService.SamePath).
					if (File.Exists(fod.InputFiles[i]) && !RenamingService.SamePath(fod.InputFiles[i], Path.ChangeExtension(fod.OutputFiles[i], ".jpg"))) {
						try {
							// Delete errors are ignored, and the remaining files are still
							// processed.
							File.Delete(fod.InputFiles[i]);
						} catch {
						}
					}
				}
			}
			// Muestra la forma como ha finalizado la tarea.
			PerformFinish(!CheckStop());
		}

		/// <summary>
		/// Copies the EXIF block (the APP1 "Exif" segment) of a JPEG file into a saved JPEG that
		/// has none, right after its start marker: libgdiplus writes no property items, so the
		/// kept tags come from the original file's bytes.
		/// </summary>
		private static void CopyExif(byte[] source, string to) {
			byte[] target = File.ReadAllBytes(to);
			int exif = FindExif(source);
			if (exif < 0 || FindExif(target) >= 0)
				return;
			using (FileStream output = new FileStream(to, FileMode.Create)) {
				output.Write(target, 0, 2);
				output.Write(source, exif, ((source[exif + 2] << 8) | source[exif + 3]) + 2);
				output.Write(target, 2, target.Length - 2);
			}
		}

		/// <summary>
		/// Offset of the EXIF segment among the segments before the image data, or -1.
		/// </summary>
		private static int FindExif(byte[] jpeg) {
			if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
				return -1;
			for (int i = 2; i + 8 < jpeg.Length && jpeg[i] == 0xFF && jpeg[i + 1] != 0xDA; i += 2 + ((jpeg[i + 2] << 8) | jpeg[i + 3]))
				if (jpeg[i + 1] == 0xE1 && System.Text.Encoding.ASCII.GetString(jpeg, i + 4, 4) == "Exif")
					return i;
			return -1;
		}
	}
}
