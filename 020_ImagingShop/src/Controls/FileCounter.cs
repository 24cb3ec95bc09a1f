/*
 * Counts the files under a set of directories, recursively, with their total size, and separately
 * counts the files that the image file service lists as images. Run takes a FileCounterData from
 * the job's Data and hands it to CountImages, which walks each directory and then recurses into
 * its subdirectories. The same FileCounterData instance collects the totals across every level of
 * the recursion. Only the outermost call reports completion.
 */
namespace ImagingShop.Controls
{
	using System;
	using System.IO;
	using ImagingShop.Services;

	/// <summary>
	/// Holds the input paths and the running totals for one count. The numeric fields start at zero
	/// and are only ever increased. Images and SumSizeImages are a subset of Files and
	/// SumSizeTotal.
	/// </summary>
	public sealed class FileCounterData
	{
		public long SumSizeImages;
		public long SumSizeTotal;
		public int Images;
		public int Files;

		private string[] paths;
		public string[] Paths{ get{ return this.paths; } }
		public FileCounterData(string[] paths)
		{
			this.paths = paths;
		}
	}

	public sealed class FileCounter : CommandInterface.Job
	{
		private bool background = true;
		private System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal;

		/// <summary>
		/// A background count does not keep the program running.
		/// </summary>
		public bool Background
		{
			get { return background; }
			set { background = value; }
		}

		/// <summary>
		/// Priority of the thread that counts.
		/// </summary>
		public System.Threading.ThreadPriority Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		protected override void Run()
		{
			// These settings apply to the thread that runs the job, so they must be set before Run
			// starts the counting.
			System.Threading.Thread.CurrentThread.IsBackground = background;
			System.Threading.Thread.CurrentThread.Priority = priority;
			// Any other Data leaves the job without counting and without calling PerformFinish.
			if(this.spea == null || this.spea.Data == null || !(this.spea.Data is FileCounterData))
				return;
			FileCounterData fcData = (FileCounterData)this.spea.Data;
			ImageFileService ifileService = new ImageFileService();

			CountImages(fcData.Paths, true, ref fcData, ref ifileService);
		}
		/// <summary>
		/// top is true only for the call from Run. It reports progress and finishes once the whole
		/// tree is done, including after a stop breaks the loop.
		/// </summary>
		private void CountImages(string[] paths, bool top, ref FileCounterData data, ref ImageFileService imageFileService)
		{
			for(int i = 0; i < paths.Length; i++)
			{
				if(this.CheckStop())
					break;
				this.PerformShowProgress(0, 1, "");
				string[] imagePaths = null;
				string[] filePaths = Directory.GetFiles(paths[i]);
				imageFileService.GetImageFiles(paths[i], true, ref imagePaths);
				// BinarySearch below needs imagePaths sorted. A file counts as an image only when
				// its exact path string appears in that list.
				Array.Sort(imagePaths);
				Array.Sort(filePaths);
				foreach(string fp in filePaths)
				{
					if(this.CheckStop())
						break;
					System.IO.FileInfo fi = new System.IO.FileInfo(fp);
					data.SumSizeTotal += fi.Length;
					data.Files++;
					int index = Array.BinarySearch(imagePaths, fp);
					if(index >= 0 && index < imagePaths.Length)
					{
						data.SumSizeImages += fi.Length;
						data.Images++;
					}
				}
				string[] subPaths = Directory.GetDirectories(paths[i]);
				if(subPaths != null && subPaths.Length > 0)
					this.CountImages(subPaths, false, ref data, ref imageFileService);
			}
			if(top)
			{
				this.PerformShowProgress(1, 1, "");
				this.PerformFinish(true);
			}
		}
	}
}
