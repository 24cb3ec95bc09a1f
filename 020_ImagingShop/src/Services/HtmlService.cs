using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Pictures;
using CommandInterface;

using ImagingShop;
using ImagingShop.Controls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Spouští se v rámci JobProgressDialogu.
	/// </summary>
	public sealed class HtmlService : Job
	{
		private const string CLASS_NAME = "HtmlService";

		/// <summary>
		/// Skutečný postup při zpracování úlohy. Spustí ji PerformStart().
		/// </summary>
		protected override void Run()
		{
			// zdroj je soubor poslední spuštěné úlohy
			HtmlServiceData data = (HtmlServiceData) spea.Data;
			string prcMsg = MainClass.Language.Translate("Loading thumbnail info...", CLASS_NAME);

			// Loaded in input order, so thumbnails[i] and InputFiles[i] refer to the same picture;
			// the writer relies on that index match for captions.
			ThumbnailCollection thumbnails = new ThumbnailCollection();
			for(int i=0; i<data.InputFiles.Length; i++)
			{
				ImageThumbnail imageThumbnail = new ImageThumbnail(data.InputFiles[i], true);
				imageThumbnail.LoadThumbnail();
				thumbnails.Add(imageThumbnail);

				if(CheckStop())
					goto Exit;

				PerformShowProgress(i, data.InputFiles.Length, prcMsg);
			}

			// vytvoření nezbytných adresářů, pokud ještě neexistují
			if(!Directory.Exists(data.HtmlDir))
				Directory.CreateDirectory(data.HtmlDir);

			// Both paths end with a backslash, so file names are appended directly.
			string imageOutputDir = data.HtmlDir + "\\" + data.ImagesSubdir + "\\";
			string thumbnailsOutputDir = data.HtmlDir + "\\" + data.ThumbnailsSubdir + "\\";

			// pokud se jedná o hypertextový odkaz, nevytvářejí se podadersáře, pokud jsou soubory zkopírovány,
			// tak se podadresáře obrázků a miniatur vytvořit musejí
			if(!data.Link && !Directory.Exists(imageOutputDir))
				Directory.CreateDirectory(imageOutputDir);

			// The thumbnail folder is needed even in link mode, because thumbnails are always
			// written next to the album.
			if(!Directory.Exists(thumbnailsOutputDir))
				Directory.CreateDirectory(thumbnailsOutputDir);

			// vytvoření pole cest k miniaturám-output souborům
			string[] outputThumbFiles = new string[data.InputFiles.Length];
			// Thumbnails are named by index, not by source name, so two inputs with the same file
			// name from different folders never clash. For example, the third input becomes
			// thumb_2.jpg.
			for(int i=0; i<outputThumbFiles.Length; i++)
				outputThumbFiles[i] = thumbnailsOutputDir + "thumb_" + i + ".jpg";

			prcMsg = MainClass.Language.Translate("Creating thumbnails...", CLASS_NAME);

			// vytvoř miniatury
			Size thumbnailSize = new Size(data.ThumbnailSize, data.ThumbnailSize);
			// In fixed mode one square bitmap of ThumbnailSize is reused for every picture. In
			// free mode a bitmap of the projected size is made per picture.
			Bitmap thumbnail = data.ThumbnailFixed
				? new Bitmap(thumbnailSize.Width, thumbnailSize.Height, PixelFormat.Format32bppPArgb)
				: null;

			Brush thumbBackBrush = data.ThumbnailFixed ? new SolidBrush(data.ThumbnailBackground) : null;

			for(int i=0; i<data.InputFiles.Length; i++)
			{
				// vytvoř miniaturu
				FileStream fs = null;
				try
				{
					fs = new FileStream(data.InputFiles[i], FileMode.Open, FileAccess.Read, FileShare.Read);
					// The stream stays open until the image is disposed, because an Image built
					// from a stream needs that stream for its lifetime; the finally block closes
					// it afterwards.
					Image bigPicture = Image.FromStream(fs, false);

					// zjisti velikost isotropicky zmenšeného obrázku
					Size projectedSize = IsotropicSize.GetIsotropicSize(bigPicture.Size, thumbnailSize, data.ThumbnailUpscale);

					if(!data.ThumbnailFixed)
						thumbnail = new Bitmap(projectedSize.Width, projectedSize.Height, PixelFormat.Format32bppPArgb);

					// prichyt bitmapu na graphics
					Graphics thumbGfx = Graphics.FromImage(thumbnail);
					thumbGfx.InterpolationMode	= System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					thumbGfx.PixelOffsetMode	= System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

					// miniatura se vytvoří na šabloně
					Rectangle thumbRect = Rectangle.Empty;

					// The reused bitmap is refilled with the background on every pass so the
					// previous picture does not show around a smaller one. Centering example: size
					// 100 and projected 100x60 give a top offset of (100-60)>>1 = 20.
					if(data.ThumbnailFixed)
					{
						// dej pozadí
						thumbGfx.FillRectangle(thumbBackBrush, 0, 0, thumbnail.Width, thumbnail.Height);

						// vypočítej doprostřed 
						thumbRect = new Rectangle(
							(thumbnail.Width - projectedSize.Width) >> 1,
							(thumbnail.Height - projectedSize.Height) >> 1,
							projectedSize.Width,
							projectedSize.Height
							);
					}else
						thumbRect = new Rectangle(0, 0, projectedSize.Width, projectedSize.Height);

					thumbGfx.DrawImage(bigPicture, thumbRect, 
						0, 0, bigPicture.Width, bigPicture.Height, GraphicsUnit.Pixel);
					thumbGfx.Dispose();
					bigPicture.Dispose();
				}catch{
					// nečitelný obrázek dostane prázdnou miniaturu, aby indexy souborů zůstaly zarovnané
					if(!data.ThumbnailFixed)
						thumbnail = new Bitmap(thumbnailSize.Width, thumbnailSize.Height, PixelFormat.Format32bppPArgb);
					else
						using(Graphics blankGfx = Graphics.FromImage(thumbnail))
							blankGfx.FillRectangle(thumbBackBrush, 0, 0, thumbnail.Width, thumbnail.Height);
				}finally{
					if(fs != null)
						fs.Close();
				}

				ImageCodecInfo codec = PictureIOService.GetEncoderInfo("image/jpeg");
				System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;

				// parametry enkodéru
				EncoderParameters parameters = new EncoderParameters(1);
				EncoderParameter parameter = new EncoderParameter(encoder, data.ThumbnailsQuality);
				parameters.Param[0] = parameter;

				// A file is saved for every index, so outputThumbFiles stays aligned with
				// InputFiles.
				// Saved through a FileStream, which maps the backslash path on every system.
				using(FileStream thumbStream = new FileStream(outputThumbFiles[i], FileMode.Create))
					thumbnail.Save(thumbStream, codec, parameters);

				// znič miniaturu, pokud není fixní
				if(!data.ThumbnailFixed)
					thumbnail.Dispose();

				if(CheckStop())
					goto Exit;

				PerformShowProgress(i, data.InputFiles.Length, prcMsg);
			}
			
			// znič miniaturu, pokud je fixní
			if(thumbnail != null)
				thumbnail.Dispose();

			// vytvoření pole cest k image-output souborům; jedná-li se o <data.Link>, mají stejné hodnoty jako
			// vstupní soubory
			string[] outputImageFiles = new string[data.InputFiles.Length];

			// pokud se jedná o hypertextový odkaz, zdrojové soubory se nekopírují
			if(data.Link)
				outputImageFiles = data.InputFiles;
			else
			{
				// jinak se z původních názvů souborů vyrobí nové (mění se adresář a pokud se provádí optimalizace,
				// tak také přípona na jpg)
				if(data.OptimizerData == null)
				{
					// Source names are kept. File.Copy overwrites an existing target, so with two
					// inputs of the same name the later one replaces the earlier copy.
					for(int i=0; i<data.InputFiles.Length; i++)
						outputImageFiles[i] = imageOutputDir + Path.GetFileName(data.InputFiles[i]);
				}else
				{
					// The optimizer writes JPEG, so only the extension changes; for example, a.png
					// becomes images\a.jpg.
					for(int i=0; i<data.InputFiles.Length; i++)
						outputImageFiles[i] = imageOutputDir + Path.GetFileNameWithoutExtension(data.InputFiles[i]) + ".jpg";
				}
			}

			if(!data.Link)
			{
				// není-li prováděn optimalizovaný export, pouze se zkopírují zdrojové soubory (pokud se nejedná
				// o hyperlink)
				if(data.OptimizerData == null)
				{
					prcMsg = MainClass.Language.Translate("Copying images...", CLASS_NAME);

					for(int i=0; i<data.InputFiles.Length; i++)
					{
						File.Copy(data.InputFiles[i], outputImageFiles[i], true);

						if(CheckStop())
							goto Exit;

						PerformShowProgress(i, data.InputFiles.Length, prcMsg);
					}
				}else{
					// The optimizer takes its target names from here, so they must be set before
					// Start.
					data.OptimizerData.OutputFiles = outputImageFiles;

					// optimalizovaný export
					FileOptimizer optimizer = new FileOptimizer();
					// Progress and stop checks are forwarded so that cancelling the dialog also
					// reaches the optimizer.
					optimizer.ShowProgress += new ShowProgressEventHandler(FileOptimizerOnShowProgress);
					optimizer.CheckStopEvent += new CheckStopDelegate(FileOptimizerOnCheckStop);
					optimizer.Start(data.OptimizerData);
				}
			}

			prcMsg = MainClass.Language.Translate("Generating HTML...", CLASS_NAME);
			PerformShowProgress(0, 1, prcMsg);

			// na závěr se vygeneruje HTML kód dle správce stylů
			HtmlTextWriter htmlWriter = new ClassicAlbumWriter(
				data, thumbnails, outputThumbFiles, outputImageFiles
				);
			htmlWriter.WriteFile();

		// Reached both on completion and on stop; PerformFinish gets false when the job was
		// stopped.
		Exit:
			PerformFinish(!CheckStop());
		}

		/// <summary>
		/// The text items of an album page that a flag byte switches on, bit 0 first, in the order
		/// of CommonSettings.TextFlags (file name, title, subject, author, keywords, comment, date).
		/// </summary>
		public static bool[] GetFlags(byte textByte)
		{
			bool[] flags = new bool[8];
			for(int i=0; i<flags.Length; i++)
				flags[i] = (textByte & (1 << i)) != 0;
			return flags;
		}

		private void FileOptimizerOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			PerformShowProgress(spea.Covered, spea.Total, spea.Message);
		}

		private bool FileOptimizerOnCheckStop()
		{
			return CheckStop();
		}
	}
}
