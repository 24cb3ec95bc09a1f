/*
 * Makes a Windows Forms program run as a single instance per channel name by pairing a named mutex
 * with a local TCP remoting channel. The first process to own the mutex and bind the port derived
 * from the name publishes an activator object under that name. Any later process connects to that
 * object, passes its arguments through OnOtherInstance and is told to exit. The activator moves
 * the call onto the UI thread of the first instance's form or control and runs the callback there;
 * for a form, it also brings the form to the front. Activate is meant to be called once, before
 * Application.Run, and the static field holding the mutex keeps it alive for the whole run.
 */
using System;
using System.Collections;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Windows.Forms;

namespace AppInfo
{
	/// <summary>
	/// This <see cref="InitialInstanceActivator"/> class provides methods to create single instance applications.
	/// </summary>
	/// <remarks>
	/// Define a default channel name in the format "MyApp_{0}", where {0} is the <see cref="Environment.UserDomainName"/> + "_" + <see cref="Environment.UserName"/>.
	/// Also define an <see cref="OtherInstanceCallback"/> method in your main form that will be called when other instances are notified.
	/// In the first instance (i.e. when <see cref="InitialInstanceActivator.Activate(ApplicationContext, string, OtherInstanceCallback, string[])"/> returns false), call <see cref="Application.Run()"/>,
	/// otherwise (<see cref="InitialInstanceActivator.Activate(ApplicationContext, string, OtherInstanceCallback, string[])"/> returns true) just return from <see cref="Application.Run()"/>.
	/// </remarks>
	/// <example>
	/// private const string ChannelName = @"MyApp_{0}";
	/// 
	/// static void Main(string[] args)
	/// {
	/// 	if (InitialInstanceActivator.Activate(null, string.Format(ChannelName, Environment.UserDomainName + @"_" + Environment.UserName), OnOtherInstance, args)) return;
	/// 
	/// 	Application.EnableVisualStyles();
	/// 	Application.SetCompatibleTextRenderingDefault(false);
	/// 	Application.Run(new MainForm(args));
	/// }
	/// 
	/// private static void OnOtherInstance(string[] args)
	/// {
	/// 	// Do something
	/// }
	/// </example>
	public sealed class InitialInstanceActivator
	{
		private static Mutex mutex; // Keep the mutex lifetime alive

		/// <summary>
		/// Activates an object in the initial instance if this is not the initial instance.
		/// </summary>
		/// <param name="mainForm">The main form which activates other instances.</param>
		/// <param name="channelName">The channel name to use to bind with the initial instance.</param>
		/// <returns>True if this is not the initial instance, false otherwise.</returns>
		public static bool Activate(Form mainForm, string channelName)
		{
			return Activate(new ApplicationContext(mainForm), channelName, null, null);
		}

		/// <summary>
		/// Activates an object in the initial instance if this is not the initial instance.
		/// </summary>
		/// <param name="mainForm">The main form which activates other instances.</param>
		/// <param name="channelName">The channel name to use to bind with the initial instance.</param>
		/// <param name="callback">The callback to call when notified by other instances.</param>
		/// <param name="args">The arguments passed to this instance.</param>
		/// <returns>True if this is not the initial instance, false otherwise.</returns>
		public static bool Activate(Form mainForm, string channelName, OtherInstanceCallback callback, string[] args)
		{
			return Activate(new ApplicationContext(mainForm), channelName, callback, args);
		}

		/// <summary>
		/// Activates an object in the initial instance if this is not the initial instance.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="channelName">The channel name to use to bind with the initial instance.</param>
		/// <param name="callback">The callback to call when notified by other instances.</param>
		/// <param name="args">The arguments passed to this instance.</param>
		/// <returns>True if this is not the initial instance, false otherwise.</returns>
		public static bool Activate(ApplicationContext context, string channelName, OtherInstanceCallback callback, string[] args)
		{
			bool createdNew;
			// The mutex is requested as already owned. A second call to Activate in the same
			// process replaces the reference in the static field.
			mutex = new Mutex(true, GetMutexName(channelName), out createdNew);
			// Where named mutexes are private to a process (Mono), a port already bound tells that another instance runs.
			if (createdNew && !RegisterLocalChannel(channelName))
				createdNew = false;

			// Reached when the mutex already existed or when the port could not be bound. Both
			// processes derive the same port from the same name, so the URI below points at the
			// object the first instance published.
			if (!createdNew)
			{
				// Already running, so connect to the main window and return true
				string uri = string.Format(@"tcp://localhost:{0}/{1}", GetPort(channelName), channelName);
				// Connect only builds a proxy. The call on the next line is what reaches the
				// initial instance, and this overload lets any failure of that call propagate to
				// the caller.
				MainFormActivator activator = (MainFormActivator)RemotingServices.Connect(typeof(MainFormActivator), uri);
				activator.OnOtherInstance(args);
				return true;
			}
			else
			{
				// It is the initial application instance, the TCP channel is registered: register the object
				RemotingServices.Marshal(new MainFormActivator(context, callback), channelName);
				// Returning false tells the caller to go on and run its message loop. The
				// marshalled object keeps serving calls from later instances for as long as this
				// process runs.
				return false;
			}
		}

		/// <summary>
		/// Activates an object in the initial instance if this is not the initial instance.
		/// </summary>
		/// <param name="control">The control which activates other instances.</param>
		/// <param name="channelName">The channel name to use to bind with the initial instance.</param>
		/// <param name="callback">The callback to call when notified by other instances.</param>
		/// <param name="args">The arguments passed to this instance.</param>
		/// <returns>True if this is not the initial instance, false otherwise.</returns>
		public static bool Activate(Control control, string channelName, OtherInstanceCallback callback, string[] args)
		{
			bool createdNew;
			mutex = new Mutex(true, GetMutexName(channelName), out createdNew);
			// Where named mutexes are private to a process (Mono), a port already bound tells that another instance runs.
			if (createdNew && !RegisterLocalChannel(channelName))
				createdNew = false;

			if (!createdNew)
			{
				// Already running, so connect to the main window and return true
				string uri = string.Format(@"tcp://localhost:{0}/{1}", GetPort(channelName), channelName);
				ControlActivator activator = (ControlActivator)RemotingServices.Connect(typeof(ControlActivator), uri);
				// Unlike the ApplicationContext overload, any failure of the remote call is
				// discarded here, so this instance still reports true and exits.
				try
				{
					activator.OnOtherInstance(args);
				}
				catch
				{
				}
				return true;
			}
			else
			{
				// It is the initial application instance, the TCP channel is registered: register the object
				RemotingServices.Marshal(new ControlActivator(control, callback), channelName);
				return false;
			}
		}

		/// <summary>
		/// Returns false only when registering the channel throws a SocketException. Any other
		/// exception passes through to Activate.
		/// </summary>
		private static bool RegisterLocalChannel(string channelName)
		{
			try
			{
				ChannelServices.RegisterChannel(CreateLocalChannel(GetPort(channelName)), false);
				return true;
			}
			catch (System.Net.Sockets.SocketException)
			{
				return false;
			}
		}

		private static TcpChannel CreateLocalChannel(int port)
		{
			// rejectRemoteRequests limits the listener to calls from the local machine. The null
			// sink providers leave the channel's defaults in place.
			IDictionary properties = new Hashtable();
			properties["port"] = port;
			properties["rejectRemoteRequests"] = true;
			return new TcpChannel(properties, null, null);
		}

		private static int GetPort(string channelName)
		{
			// Halving the hash before Math.Abs keeps int.MinValue from overflowing, and the modulo
			// puts the port between 1024 and 32766. For example, a hash of 100 gives 100/2 = 50,
			// and 50 % 31743 = 50, so the port is 1074. Different names can map to the same port.
			return 1024 + (Math.Abs(channelName.GetHashCode()/2) % 31743);
		}

		private static string GetMutexName(string channelName)
		{
			// The mutex and the remoting URI use the channel name unchanged, so the mutex carries
			// the same per-user suffix that the caller puts in the channel name.
			return channelName;
		}
	}

	/// <summary>
	/// Published by the initial instance and called through a remoting proxy from later ones. With
	/// a null context, or a context without a main form, it only runs the callback.
	/// </summary>
	public sealed class MainFormActivator: MarshalByRefObject
	{
		private ApplicationContext context;
		private OtherInstanceCallback callback;

		public MainFormActivator(ApplicationContext context, OtherInstanceCallback callback)
		{
			this.context = context;
			this.callback = callback;
		}

		public void OnOtherInstance(string[] args)
		{
			Form mainForm = context != null ? context.MainForm : null;
			// Remoting calls arrive on a channel thread, so the call is sent through Invoke onto
			// the form's UI thread. This method then runs again there, where InvokeRequired is
			// false.
			if (mainForm != null && mainForm.InvokeRequired)
				mainForm.Invoke(new OtherInstanceCallback(OnOtherInstance), new object[] { args });
			else
			{
				if (callback != null)
					callback(args);

				// The form is activated only after the callback has run, so the callback sees the
				// arguments before the window comes forward.
				if (mainForm != null)
					mainForm.Activate();
			}
		}

		public override object InitializeLifetimeService()
		{
			// A zero initial lease time gives the object an infinite lease, so it is never
			// disconnected while the process lives. With the default lease it could expire after a
			// period without calls, and later instances would fail to connect.
			ILease lease = (ILease)base.InitializeLifetimeService();
			lease.InitialLeaseTime = TimeSpan.Zero;
			return lease;
		}
	}

	/// <summary>
	/// Plays the same role as MainFormActivator for a single control, but it only runs the callback
	/// on the control's thread and brings nothing to the front.
	/// </summary>
	public sealed class ControlActivator: MarshalByRefObject
	{
		private Control control;
		private OtherInstanceCallback callback;

		public ControlActivator(Control control, OtherInstanceCallback callback)
		{
			this.control = control;
			this.callback = callback;
		}

		public void OnOtherInstance(string[] args)
		{
			// Invoke blocks the remoting thread until the UI thread has run the callback, so the
			// calling instance waits for the callback to finish.
			if (control.InvokeRequired)
				control.Invoke(new OtherInstanceCallback(OnOtherInstance), new object[] { args });
			else
			{
				if (callback != null)
					callback(args);
			}
		}

		public override object InitializeLifetimeService()
		{
			// Uses the same infinite lease as MainFormActivator, keeping the published object
			// reachable for the life of the process.
			ILease lease = (ILease)base.InitializeLifetimeService();
			lease.InitialLeaseTime = TimeSpan.Zero;
			return lease;
		}
	}
}
