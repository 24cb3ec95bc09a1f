/*
 * Runs a Job while a small modal window shows its progress and an Abort button. Progress and
 * completion events come from the job's thread and are marshalled to the UI thread with
 * BeginInvoke. Completion sets DialogResult to OK, which ends ShowDialog inside StartShow. Abort,
 * and a confirmed close while the job runs, both go through StopJob, which detaches the completion
 * handler before stopping the job.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Components;
using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	public sealed class JobDialog:Form
	{
		// ********** DECLARATIONS **********
		const string MSG_TASK_RUNNING="A task is currently in progress. Abort task?";
		private Panel pProgress;
		private Panel pAbort;
		private System.ComponentModel.Container components=null;
		private Job job;
		private TrackBox tbProgress;

		/// <summary>
		/// Kept in a field so that StopJob removes the same delegate instance that was added to
		/// Finished.
		/// </summary>
		private ShowProgressEventHandler ehJobOnFinished;
	
		// ********** CONSTRUCTORS **********
		public JobDialog(string name,Job job):base()
		{
			InitializeComponent();
			Text=name;
			this.job=job;

			ehJobOnFinished=new ShowProgressEventHandler(JobOnFinished);
			tbProgress=new TrackBox();
			tbProgress.Editable=false;
			tbProgress.DisplayMode=TrackBoxDisplayMode.Value;
			tbProgress.Dock=DockStyle.Fill;
			// The range 0 to 100 matches the Percentage values assigned to Value in
			// JobOnShowProgress.
			tbProgress.Minimum=0.0;
			tbProgress.Maximum=100.0;
			tbProgress.Parent=pProgress;
			PushButton bAbort=new PushButton("Abort");
			bAbort.Dock=DockStyle.Fill;
			bAbort.Parent=pAbort;

			MainClass.Language.Translate(this,Name);

			// Events
			ehJobOnFinished=new ShowProgressEventHandler(JobOnFinished);
			job.ShowProgress+=new ShowProgressEventHandler(JobOnShowProgress);
			job.Finished+=ehJobOnFinished;
			bAbort.Click+=new EventHandler(ButtonAbortOnClick);
		}

		// ********** PUBLIC METHODS **********
		public DialogResult StartShow(object inputData)
		{
			// The job starts before ShowDialog blocks. ShowDialog returns once JobOnFinished or
			// the abort button sets DialogResult. The handle is made first, so a job that ends
			// before the dialog shows posts its end to the dialog instead of setting DialogResult
			// early (ShowDialog would reset it).
			CreateHandle();
			job.StartAsync(inputData);
			return ShowDialog();
		}

		// ********** PRIVATE METHODS **********
		private void JobOnShowProgress(object obj,ShowProgressEventArgs spea)
		{
			// Progress arrives on the job's thread; the track box is set in the UI thread.
			if(InvokeRequired)
			{
				BeginInvoke(new ShowProgressEventHandler(JobOnShowProgress),new object[] {obj,spea});
				return;
			}
			tbProgress.Value=spea.Percentage;
			tbProgress.Text=spea.Message;
		}

		private void JobOnFinished(object obj,ShowProgressEventArgs ea)
		{
			if(InvokeRequired)
			{
				ShowProgressEventHandler seh=new ShowProgressEventHandler(JobOnFinished);
				BeginInvoke(seh,new object[] {obj,ea});
				return;
			}
			// Setting DialogResult on a modal form closes it; this is the normal OK exit.
			DialogResult=System.Windows.Forms.DialogResult.OK;
		}

		private void ButtonAbortOnClick(object obj,EventArgs ea)
		{
			// Abort stops a running job without asking, and the Abort result then closes the
			// dialog.
			if(job.IsRunning)
				StopJob();
			DialogResult=System.Windows.Forms.DialogResult.Abort;
		}

		private void StopJob()
		{
			// Detached first, so that a Finished raised during or after Stop cannot replace the
			// Abort or Cancel result with OK.
			job.Finished-=ehJobOnFinished;
			job.Stop();
		}
	
		// ********** OVERRIDDEN METHODS **********
		protected override void OnClosing(System.ComponentModel.CancelEventArgs cea)
		{
			if(job.IsRunning)
			{
				// Closing a modal form by its title-bar button gives Cancel. Only Abort and Cancel
				// prompt here; an OK from JobOnFinished closes without asking. Answering No
				// cancels the close, and the job keeps running.
				if(DialogResult.Equals(DialogResult.Abort)||DialogResult.Equals(DialogResult.Cancel))
				{
					if(MainClass.Msg.Show(this,MSG_TASK_RUNNING,MsgType.YesNo).Equals(DialogResult.Yes))
						StopJob();
					else
						cea.Cancel=true;
				}
			}
			base.OnClosing (cea);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing&&components!=null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region WindowsForms
		private void InitializeComponent()
		{
			this.pProgress = new System.Windows.Forms.Panel();
			this.pAbort = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pProgress
			// 
			this.pProgress.Location = new System.Drawing.Point(8, 8);
			this.pProgress.Name = "pProgress";
			this.pProgress.Size = new System.Drawing.Size(320, 24);
			this.pProgress.TabIndex = 0;
			// 
			// pAbort
			// 
			this.pAbort.Location = new System.Drawing.Point(132, 40);
			this.pAbort.Name = "pAbort";
			this.pAbort.Size = new System.Drawing.Size(74, 24);
			this.pAbort.TabIndex = 1;
			// 
			// JobDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 70);
			this.Controls.Add(this.pAbort);
			this.Controls.Add(this.pProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JobDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "JobDialog";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
