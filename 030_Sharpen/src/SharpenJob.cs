/*
 * Sharpens a bitmap by handing a fixed 3×3 kernel to a LinearFilteringCommand and running that
 * command's job in place. Run resets this job's progress, then forwards the inner job's progress
 * and stop checks to its own handlers. Callers therefore see a single progress stream and can
 * cancel the filtering.
 */
using System;
using System.Drawing;
using CommandInterface;
using FilteringService;
using Languages;

namespace Sharpen
{
	public sealed class SharpenJob : BitmapJobSingle
	{
		private const string CLASS_NAME = "SharpenJob";

		private Language language;

		public SharpenJob(Language language)
		{
			this.language = language;
		}

		public override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// A null bitmap or null command, or a command of another type, leaves the bitmap
			// untouched.
			if (bitmap == null || cmdImage == null || !(cmdImage is SharpenCommand))
				return;

			SharpenCommand cmd = (SharpenCommand)cmdImage;

			spea.Covered	= 0;
			// Counts pixels in the bounding box; for example, 100×50 gives 5000.
			spea.Total		= boundingBox.Width * boundingBox.Height;
			spea.Message	= language.Translate("Sharpening image...", CLASS_NAME);

			int showStep = Math.Max(spea.Total / 25, 1);

			PerformShowProgress();

			// create the 3*3 convolution matrix

			double[,] dMatrix = new double[,]{{0, -1, 0},
											  {-1, 5, -1},
											  {0, -1, 0}};

			CommandInterface.BitmapJobSingle job;

			// The kernel's weights sum to 1 (5 − 4), so flat regions keep their value while
			// differences from the neighbours are amplified. A factor of 1.0 and a bias of 0.0
			// leave this unchanged.
			LinearFilteringCommand cmdFiltering = new LinearFilteringCommand(
				dMatrix,			// matrix
				3, 3,				// height, width
				1.0,				// factor
				0.0,				// bias
				cmd.Grays,			// grays
				false);
			job = cmdFiltering.CreateJob();
			job.ShowProgress += new ShowProgressEventHandler(this.JobOnShowProgress);
			job.CheckStopEvent += new CheckStopDelegate(this.JobOnCheckStop);
			job.Run(ref bitmap, cmdFiltering, boundingBox);
		}

		private void JobOnShowProgress(Object obj, ShowProgressEventArgs spea)
		{
			// The inner job's counts replace this job's own, so Total follows the filter's measure
			// rather than the pixel count set above.
			this.spea.Covered	= spea.Covered;
			this.spea.Total		= spea.Total;
			PerformShowProgress();
		}

		private bool JobOnCheckStop()
		{
			return PerformCheckStop();
		}
	}
}
