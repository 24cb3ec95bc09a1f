using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using ViewerControls;
using Pictures;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Multithreaded File Previewer
	/// </summary>
	public sealed class QuickPreviewControl : System.Windows.Forms.UserControl
	{
		#region attributes

		private System.Windows.Forms.Panel pPreview;
		private System.ComponentModel.Container components = null;

		private string pathToLoad="";
		private string pathLoaded="";
		private event EventHandler ImageLoadedEvent;

		SlidePanel slidePanel;

		Thread thread;

		#endregion attributes

		#region constructor/destructor

		/// <summary>
		/// Construktor
		/// </summary>
		public QuickPreviewControl()
		{
			InitializeComponent();
			
			//connect events
			ImageLoadedEvent+=new EventHandler(ImageLoaded);

			slidePanel=new SlidePanel(false, MainClass.Language);
			slidePanel.Dock=DockStyle.Fill;
			slidePanel.Parent=pPreview;
		}

		#endregion

		#region SetSlide,LoadImage

		/// <summary>
		/// Blocks the UI thread until a running load finishes, so the cleared panel is not refilled
		/// by a late load.
		/// </summary>
		public void Clear()
		{
			// Wait for operation completion
			if (thread != null && thread.IsAlive)
			{
				thread.Join();
			}

			lock(this.pathToLoad)
			{
				this.pathToLoad="";
			}
			pathLoaded = "";
			this.slidePanel.Clear();
		}

		/// <summary>
		/// Set an slide to the Panel
		/// </summary>
		/// <param name="path"></param>
		public void SetSlide(string path)
		{
			//lock pathToLoad, as some other method can access it
			lock(this.pathToLoad)
			{
				this.pathToLoad=path;
			}
			// Called directly; ImageLoaded marshals to the UI thread if needed and starts a load
			// only when the path differs from what is shown.
			this.ImageLoaded(this, EventArgs.Empty);
		}

		/// <summary>
		/// Loads an Image from disk
		/// </summary>
		private void LoadImage()
		{
			string path=null;
			//lock, then copy local
			lock(this.pathToLoad)
			{
				path=this.pathToLoad;
			};

			// Recorded before loading, so a repeat request for the same path is skipped even while
			// it is still loading.
			this.pathLoaded=path;
			this.slidePanel.SetSlide(SafeLoader.LoadImage(path, true));
			
			// Raising this re-checks pathToLoad, so a path set during the load is picked up next.
			this.ImageLoadedEvent(Thread.CurrentThread, EventArgs.Empty);
		}
		#endregion SetSlide,LoadImage

		#region ImageLoaded

		/// <summary>
		/// If Image is loaded, start a 
		/// loading-thread for loading the next one
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="ea"></param>
		private void ImageLoaded(object obj, EventArgs ea)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(this.ImageLoaded), new object[] {obj, ea});
			}
			else
			{
				// A running load re-checks pathToLoad when it ends; only its own finishing call waits.
				if (thread != null && thread.IsAlive)
				{
					if (obj != thread) return;
					thread.Join();
				}

				//test, if NextImage is the same as current displayed image
				if(!this.pathToLoad.Equals(this.pathLoaded))
				{
					thread = new Thread(new ThreadStart(this.LoadImage));
					thread.IsBackground = true;
					// Background and lowest priority so preview loading never keeps the process
					// alive or slows the UI.
					thread.Priority = ThreadPriority.Lowest;
					thread.Start();
				}
			}
		}

		#endregion ImageLoaded
	
		#region utils

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.pPreview = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pPreview
			// 
			this.pPreview.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pPreview.Location = new System.Drawing.Point(8, 0);
			this.pPreview.Name = "pPreview";
			this.pPreview.Size = new System.Drawing.Size(248, 248);
			this.pPreview.TabIndex = 0;
			// 
			// QuickPreviewControl
			// 
			this.Controls.Add(this.pPreview);
			this.Name = "QuickPreviewControl";
			this.Size = new System.Drawing.Size(256, 256);
			this.ResumeLayout(false);

		}
		#endregion utils
	}
}
