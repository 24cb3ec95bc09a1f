/*
 * Blurs the bounding box of a bitmap by building a Gaussian kernel from the command's radius and
 * passing it to a linear filtering job, whose progress and stop checks are relayed through this
 * job's own events.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Languages;
using CommandInterface;
using FilteringService;

namespace GaussianBlur
{
	public sealed class GaussianBlurJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "GaussianBlurJob";

		private Language language;

		public GaussianBlurJob(Language language) : base()
		{
			this.language = language;
		}


		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (bitmap == null || cmdImage == null || !(cmdImage is GaussianBlurCommand))
				return;

			GaussianBlurCommand cmd = (GaussianBlurCommand)cmdImage;

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Blurring image...", CLASS_NAME);
			PerformShowProgress();
			
			double[,] kernel = null;
			double kernel_factor = 0;
			// Odd width centred on the pixel, e.g. radius 2.5 gives ceiling 3 and size 7; radii
			// below 1 still give 3.
			int kernel_size = Math.Max((int)Math.Ceiling(cmd.Radius), 1) * 2 + 1;

			Kernels kern = new Kernels();
			kern.GetGaussian1D((float)cmd.Radius, ref kernel, ref kernel_factor);
			kern = null;

			LinearFilteringCommand lin = new LinearFilteringCommand(kernel, kernel_size, kernel_size, kernel_factor, 0.0, false, true);
			BitmapJobSingle linJob = (BitmapJobSingle)lin.CreateJob();
			// The inner job reports only to its own handlers, so these forward progress and
			// cancellation to whoever listens to this job.
			linJob.ShowProgress += new ShowProgressEventHandler(JobOnShowProgress);
			linJob.CheckStopEvent += new CheckStopDelegate(JobOnCheckStop);
			linJob.Run(ref bitmap, lin, boundingBox);
		}

		private void JobOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			this.spea.Covered = spea.Covered;
			this.spea.Total = spea.Total;
			this.PerformShowProgress();
		}

		private bool JobOnCheckStop()
		{
			return this.PerformCheckStop();
		}
	}
}
