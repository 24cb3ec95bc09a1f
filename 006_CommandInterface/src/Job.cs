using System;
using System.Threading;

namespace CommandInterface
{
	/// <summary>
	/// Base class of the program's long jobs (batch processing, copying, searching, ...). A job
	/// runs its <see cref="Run">Run</see> either in the caller's thread (<see cref="Start">Start</see>)
	/// or in a thread of its own (<see cref="StartAsync">StartAsync</see>); it reports progress
	/// and its end through events and stops when asked.
	/// </summary>
	public abstract class Job
	{
		#region Fields

		/// <summary>
		/// Progress of the current run; Data holds the input passed to Start or StartAsync.
		/// </summary>
		protected ShowProgressEventArgs spea = new ShowProgressEventArgs();

		private EventHandler started;
		private ShowProgressEventHandler showProgress;
		private ShowProgressEventHandler finished;
		private CheckStopDelegate checkStop;

		private volatile bool stop;
		private int syncRuns;
		private Thread thread;

		#endregion

		#region Properties

		/// <summary>
		/// Gets whether the job is running (in the caller's thread or in its own).
		/// </summary>
		public bool IsRunning
		{
			get
			{
				Thread t = thread;
				return syncRuns > 0 || (t != null && t.IsAlive);
			}
		}

		#endregion

		#region Events

		public event EventHandler Started
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { started += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { started -= value; }
		}

		public event ShowProgressEventHandler ShowProgress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { showProgress += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { showProgress -= value; }
		}

		public event ShowProgressEventHandler Finished
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { finished += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { finished -= value; }
		}

		/// <summary>
		/// Asked by CheckStop; a handler returning true stops the job.
		/// </summary>
		public event CheckStopDelegate CheckStopEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { checkStop += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { checkStop -= value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Runs the job in the caller's thread and returns when it has ended.
		/// </summary>
		/// <param name="data">Input of the job, found in spea.Data.</param>
		public void Start(object data)
		{
			stop = false;
			Interlocked.Increment(ref syncRuns);
			try
			{
				Execute(data);
			}
			finally
			{
				Interlocked.Decrement(ref syncRuns);
			}
		}

		/// <summary>
		/// Runs the job in a thread of its own and returns at once. A run still going is asked to
		/// stop, and the new run begins when it has ended.
		/// </summary>
		/// <param name="data">Input of the job, found in spea.Data.</param>
		public void StartAsync(object data)
		{
			Thread previous = thread;
			if (previous != null && previous.IsAlive)
			{
				stop = true;
			}
			else
			{
				previous = null;
				stop = false;
			}
			Thread t = new Thread(delegate()
			{
				if (previous != null)
				{
					previous.Join();
					stop = false;
				}
				try
				{
					Execute(data);
				}
				catch (Exception e)
				{
					// An error in the job's own thread ends the run as failed; the finish message
					// tells why.
					spea.Message = e.Message;
					PerformFinish(false);
				}
			});
			t.IsBackground = true;
			thread = t;
			t.Start();
		}

		/// <summary>
		/// Asks the running job to stop; it stops at its next CheckStop.
		/// </summary>
		public void Stop()
		{
			stop = true;
		}

		/// <summary>
		/// Waits for the job's own thread to end. Returns true when no run is going any more,
		/// false when it is still going after a short wait (for example a newer run).
		/// </summary>
		public bool WaitToEnd()
		{
			Thread t = thread;
			if (t == null || t == Thread.CurrentThread)
			{
				return syncRuns == 0 || t == Thread.CurrentThread;
			}
			return t.Join(1000);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// The work of the job.
		/// </summary>
		protected abstract void Run();

		/// <summary>
		/// Returns true when the job must stop: Stop was called or a CheckStopEvent handler asks
		/// so.
		/// </summary>
		protected bool CheckStop()
		{
			if (stop)
			{
				return true;
			}
			CheckStopDelegate handler = checkStop;
			if (handler != null && handler())
			{
				stop = true;
			}
			return stop;
		}

		/// <summary>
		/// Reports progress: covered of total steps done, with a message.
		/// </summary>
		protected void PerformShowProgress(int covered, int total, string text)
		{
			spea.Covered = covered;
			spea.Total = total;
			spea.Message = text;
			ShowProgressEventHandler handler = showProgress;
			if (handler != null)
			{
				handler(this, spea);
			}
		}

		/// <summary>
		/// Reports the end of the job; spea.OK tells whether it succeeded. A stopped run ends with
		/// no message (its last progress text tells nothing about the end).
		/// </summary>
		protected void PerformFinish(bool ok)
		{
			spea.OK = ok;
			if (stop)
			{
				spea.Message = "";
			}
			ShowProgressEventHandler handler = finished;
			if (handler != null)
			{
				handler(this, spea);
			}
		}

		#endregion

		#region Private methods

		private void Execute(object data)
		{
			spea = new ShowProgressEventArgs("", data);
			EventHandler handler = started;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			Run();
		}

		#endregion
	}
}
