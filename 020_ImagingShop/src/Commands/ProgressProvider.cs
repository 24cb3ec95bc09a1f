using System;
using System.Windows.Forms;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Base form of the windows that run jobs (MainForm, PreviewDialog): it attaches one job at a
	/// time and hands its events to the JobOn* methods, which the forms override.
	/// </summary>
	public class ProgressProvider : Form
	{
		public delegate void DoJobDelegate(Job job, object inputData);

		private Job currentJob;
		private bool handleDestroyed;

		/// <summary>
		/// The attached job, or null.
		/// </summary>
		public Job CurrentJob
		{
			get { return currentJob; }
		}

		/// <summary>
		/// Set once the window handle is gone, so late job events are not shown any more.
		/// </summary>
		protected bool IsHandleDestroyed
		{
			get { return handleDestroyed; }
		}

		/// <summary>
		/// Attaches the job and starts it on its own thread with the given input. A job still
		/// running is asked to stop and let go (e.g. the metadata loader of the folder left).
		/// </summary>
		public void DoJob(Job job, object inputData)
		{
			if (job == null)
				return;
			if (currentJob != null && currentJob != job && currentJob.IsRunning)
				currentJob.Stop();

			AttachJob(job);
			job.StartAsync(inputData);
		}

		/// <summary>
		/// Makes the job the current one and listens to its events; a job attached before is let
		/// go.
		/// </summary>
		public void AttachJob(Job job)
		{
			DetachJob();
			currentJob = job;
			if (job == null)
				return;
			job.Started += new EventHandler(JobOnStarted);
			job.ShowProgress += new ShowProgressEventHandler(JobOnShowProgress);
			job.Finished += new ShowProgressEventHandler(JobOnFinished);
		}

		public void DetachJob()
		{
			Job job = currentJob;
			currentJob = null;
			if (job == null)
				return;
			job.Started -= new EventHandler(JobOnStarted);
			job.ShowProgress -= new ShowProgressEventHandler(JobOnShowProgress);
			job.Finished -= new ShowProgressEventHandler(JobOnFinished);
		}

		protected virtual void JobOnStarted(object obj, EventArgs ea)
		{
		}

		protected virtual void JobOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
		}

		protected virtual void JobOnFinished(object obj, ShowProgressEventArgs spea)
		{
		}

		protected override void OnHandleDestroyed(EventArgs ea)
		{
			handleDestroyed = true;
			base.OnHandleDestroyed(ea);
		}

		/// <summary>
		/// A job still running when the window closes is asked to stop, and its events are let
		/// go, so that its late Finished does not reach the closed window.
		/// </summary>
		protected override void OnClosed(EventArgs ea)
		{
			if (currentJob != null && currentJob.IsRunning)
				currentJob.Stop();
			DetachJob();
			base.OnClosed(ea);
		}
	}
}
