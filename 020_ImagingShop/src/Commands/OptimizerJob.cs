#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using CommandInterface;

using ImagingShop.Services;

#endregion

namespace ImagingShop.Commands
{
	#region BitmapJob
	/// <summary>
	/// Displays a thread executing the converting.
	/// </summary>
	public sealed class OptimizerJob : BitmapJobSingle
	{
		#region Fields
		/// <summary>
		/// Used as the translation context for the progress message.
		/// </summary>
		private const string					CLASS_NAME = "OptimizerJob";
		#endregion
		#region Events
		/// <summary>
		/// Raised only when the result stays in memory, with the input size and the encoded JPEG
		/// size.
		/// </summary>
		public event OptimizerJobFinishedDelegate	JobFinished;
		#endregion		
		#region Run
		/// <summary>
		/// Run the conversion as a thread job.
		/// </summary>
		/// <param name="bitmap">Original image.</param>
		/// <param name="cmdImage">Optimizer command information.</param>
		/// <param name="boundingBox">Portion of the bitmap concerned.</param>
		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Checkups
			if((bitmap == null) || (cmdImage == null) || (!(cmdImage is OptimizerImageCommand))) return;
			// Cast
			OptimizerImageCommand	opCmd = (OptimizerImageCommand)cmdImage;
			// Progress bar			
			spea.Covered = 0;
			// The job is a single encode step, so progress is shown once with a total of one.
			spea.Total = 1;
			spea.Message = MainClass.Language.Translate("Optimizing image...", CLASS_NAME);
			// Tells of the progress
			PerformShowProgress();		
			// Get the JPEG codec info
			ImageCodecInfo			codecInfoJPG = PictureIOService.GetEncoderInfo("image/jpeg");
			// Create encoder object
			Encoder					encoder = null;
			// Create a parameter object
			EncoderParameter		param = null;
			// Get an Encoder parameters object
			EncoderParameters		encParameters = new EncoderParameters(1);
			// Define the quality param
			encoder = Encoder.Quality;
			// Set the quality parameter
			param = new EncoderParameter(encoder, opCmd.Quality);
			// Process the encoders parameters
			encParameters.Param[0] = param;
			// Must we keep the EXIF data?
			if(opCmd.KeepExif)
			{
				// Create service
				ThumbnailService		tService = new ThumbnailService();
				// Save the thumbnail in the exif
				tService.SaveThumbnailInExif(opCmd.PropertyItems, opCmd.Resolution, bitmap);
				// Release the service
				tService = null;
			}
			// Preserve the resolution
			bitmap.SetResolution(opCmd.Resolution.Width, opCmd.Resolution.Height);
			// Where to save
			System.IO.Stream		memstream = System.IO.Stream.Null;
			// FileMode.Create replaces an existing file of the same path.
			if(opCmd.ToFile)
			{
				// Create assuming we can write the file
				memstream = new FileStream(opCmd.Path, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
			}
			else
			{
				memstream = new MemoryStream();
			}
			// The EXIF thumbnail and resolution are set on the bitmap before this save so the
			// encoder writes them.
			bitmap.Save(memstream, codecInfoJPG, encParameters);
			// Reload to preserve PNG
			if(!opCmd.ToFile)
			{
				// The stream must be rewound before decoding, otherwise reading starts at its end.
				memstream.Seek(0, SeekOrigin.Begin);
				// Load back as JPG
				Bitmap		bmpJPG = (Bitmap)Image.FromStream(memstream);
				// Convert to PNG 
				Bitmap		converted = new Bitmap(bmpJPG.Width, bmpJPG.Height, PixelFormat.Format32bppPArgb);
				// Graphics object to convert
				Graphics	g = Graphics.FromImage(converted);
				// Just copy
				g.DrawImage(bmpJPG, new Rectangle(0, 0, bmpJPG.Width, bmpJPG.Height), 0, 0, bmpJPG.Width, bmpJPG.Height, GraphicsUnit.Pixel);
				// Free
				g.Dispose();
				// Free.
				bmpJPG.Dispose();
				// Release
				Bitmap		released = bitmap;
				// The caller receives the converted bitmap through the ref parameter; the old
				// bitmap is disposed after the swap.
				bitmap = converted;
				released.Dispose();
				// Tell size
				if(JobFinished != null) JobFinished(opCmd.InputSize, memstream.Length);
			}
			// Liberate
			memstream.Close();
		}
		#endregion
	}
	#endregion
}
