using System.IO;
using System.Collections;
using CommandInterface;
using ViewerControls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Service working with Search jobs.
	/// </summary>
	public sealed class SearchService : Job
	{
		#region Public Methods

		/// <summary> Event Raised when the thumbnails are loaded </summary>
		public event ShowProgressEventHandler ThumbnailsUpdated
		{
			// Synchronized accessors lock on this instance while changing the delegate, so
			// handlers can be added from other threads while the job runs.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.thumbnailsUpdated += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.thumbnailsUpdated -= value;
			}
		} 

		#endregion Public Methods

		#region Overrided Methods

		/// <summary> Load all files from the given Path </summary>
		protected override void Run()
		{
			if (spea==null || spea.Data==null || !(spea.Data is SearchServiceData))
			{
				return;
			}

			SearchServiceData data = (SearchServiceData)spea.Data;
			lock(data.thumbnails)
			{
				// The collection is cleared under a lock, so a consumer that locks it never sees a
				// half-cleared list. AddRange below takes the same lock.
				data.thumbnails.Clear();
			}

			bool pathExists;
			try
			{
				// An invalid path makes the job return without calling PerformFinish.
				pathExists = Directory.Exists(data.Path);
			}
			catch
			{
				return;
			}

			if (pathExists)
			{
				spea.Covered=0;
				spea.Total=0;
				spea.Message=MainClass.Language.Translate("Obtaining directory names...", CLASS_NAME);
				Stack directoriesStack = new Stack();
				
				if (data.AllowSubdirectories)
				{
					// GetDirectories pushes children before parents, so the root is popped last
					// and subfolders are searched first.
					GetDirectories(data.Path, ref directoriesStack);
				}
				else
				{
					directoriesStack.Push(data.Path);
				}

				if (!CheckStop())
				{
					spea.Covered=0;
					// Total is the folder count, so progress advances once per folder, not once
					// per file.
					spea.Total=directoriesStack.Count;
					string mensaje = MainClass.Language.Translate("Searching...", CLASS_NAME);

					MetadataLoader metadataLoader = new MetadataLoader();
					metadataLoader.CheckStopEvent+=new CheckStopDelegate(MetadataLoaderOnCheckStop);
					
					while (directoriesStack.Count!=0)
					{
						string currentPath = (string)directoriesStack.Pop();
						PerformShowProgress(spea.Covered, spea.Total, mensaje+currentPath);

						MetadataLoaderData mlda = new MetadataLoaderData(currentPath, data);
						mlda.Background=true;
						mlda.DoDelete=false;
						// Start appears to run to completion before the next line, since its
						// thumbnails are read right after it.
						metadataLoader.Start(mlda);

						lock(data.thumbnails)
						{
							data.thumbnails.AddRange(mlda.ImageThumbnails);
						}
						PerformThumbnailsUpdated();
						// The stop check comes after the thumbnails are added, so a stop still
						// keeps the current folder's results.
						if (CheckStop())
						{
							break;
						}
						spea.Covered++;
					}
				}
			}

			PerformFinish(true);
		}

		/// <summary> Recursive fuction that obtains all directory names</summary>
		/// <param name="path">Current directory</param>
		/// <param name="directories">Collection where to store directory names</param>
		private void GetDirectories(string path, ref Stack directories)
		{
			if (CheckStop())
			{
				return;
			}
			
			// A folder whose contents cannot be read is skipped along with its subfolders.
			string[] direcsaux;
			try
			{
				direcsaux = Directory.GetDirectories(path);
			}
			catch (System.UnauthorizedAccessException)
			{
				return;
			}
			foreach (string path2 in direcsaux)
			{
				// Child paths are rebuilt from the parent path and the child's name.
				GetDirectories(path+"\\"+Path.GetFileName(path2), ref directories);
			}

			directories.Push(path);
		}
		
		/// <summary> MetadataLoaderOnCheckStop </summary>
		private bool MetadataLoaderOnCheckStop()
		{
			return CheckStop();
		}
		
		/// <summary> Performs the thumbnailsUpdated event </summary>
		private void PerformThumbnailsUpdated()
		{
			if (thumbnailsUpdated!=null)
			{
				thumbnailsUpdated(this, spea);
			}
		}
		
		#endregion Overrided Methods

		#region Private Constants
		
		private const string CLASS_NAME = "SearchService";
		
		#endregion Private Constants

		#region Private Fields
		
		/// <summary> Event Raised when the thumbnails are loaded </summary>
		private ShowProgressEventHandler thumbnailsUpdated;
		
		#endregion Private Fields
		
	}
}
