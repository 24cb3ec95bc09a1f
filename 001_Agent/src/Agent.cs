/*
 * Runs a tray-only agent whose context menu starts the main program (plainly or with "-import"),
 * opens a web page or exits. Main hooks icon cleanup to application exit, builds the single Agent,
 * then asks AppInfo.InitialInstanceActivator about other instances, passing OnOtherInstance as the
 * callback that receives their arguments. If activation returns true or the first argument is
 * "-kill", the already shown icon is disposed and Main returns; otherwise a message loop runs with
 * no form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.IO;




namespace Agent
{
	public sealed class MainClass
	{
		
		private static Agent agent=null;
		
		private static void ApplicationExit(object obj,EventArgs ea)
		{
			// Disposing removes the icon from the tray at once instead of leaving it behind after
			// exit.
			if(Agent.notifyIcon!=null)	
				Agent.notifyIcon.Dispose();
			
		}
		
		private static void OnOtherInstance(string[] args)
		{
			if(agent==null)
				return;
			
			agent.RunParams(args);
		}
	
		[STAThread]
		private static void Main(string[] args)
		{			
			Application.ApplicationExit+=new EventHandler(ApplicationExit);
			agent=new Agent();
			
			
			
			AppInfo.OtherInstanceCallback callback=new AppInfo.OtherInstanceCallback(OnOtherInstance);
			
			
			// Backslashes become underscores to form the instance identifier, e.g. "C:\Users\x"
			// gives "C:_Users_x".
			string path=Application.UserAppDataPath.Replace("\\","_");
			
			// The constructor has already shown the icon, so both exit paths must dispose it.
			if(AppInfo.InitialInstanceActivator.Activate(agent,path,callback,args)==true || (args.Length>0 && args[0].ToLower()==Agent.PARAMETER_KILL) )
			{
				if(Agent.notifyIcon!=null)
					Agent.notifyIcon.Dispose();
					
				return;
			}
			
			
			Application.Run();
		}
		
		

	}

	
	
	sealed class Agent : Control
	{
			
		public const string PARAMETER_KILL="-kill";
		
		public static NotifyIcon notifyIcon=new NotifyIcon();
		
		private const string AGENT_OBJECT_NAME="ImagingShop_agent";

		private const string PATH_BASE="Agent.Resources.";

		private const string APPLICATION_DEFAULT_LANGUAGE="en-US";
		private const string LANGUAGE_PREFIX="Agent_";

		private bool globalSettings;
		
		
		/* Konstruktor */	
		public Agent()
		{
			
			// načtení globálního nastavení
			
			string appPath="";
			string appLangPath="";
			string appLang="";
			// Filled by GetTrayIcon to pick the icon file; 1 gives Data\Tray.1.ico.
			int OSdpi=1;

			AppInfo.AppInfo appinfo=new AppInfo.AppInfo();
			globalSettings=appinfo.GetGlobalSettings();
			
			appPath=appinfo.GetApplicationPath(globalSettings);

			appinfo.GetApplicationLanguage(ref appLangPath,ref appLang,globalSettings);
			appinfo.GetTrayIcon(ref OSdpi,globalSettings);
			
			
			appinfo=null;
			
			
			
			// ikona
			
			Icon ico=null;
			
			try
			{
				// Any failure to load the file falls back to the embedded App.ico.
				ico=new Icon(Path.GetDirectoryName(appPath)+@"\Data\Tray."+OSdpi.ToString()+".ico");
			}catch
			{
				ico=new Icon(typeof(Agent),"App.ico");
			}
			
			notifyIcon.Icon=ico;
			
			
			notifyIcon.Text="ImagingShop";
			notifyIcon.Visible=true;
			
			
			// menu
			
			MenuItem[] items={new MenuItem("Import Photos...",new EventHandler(MenuImport)),
							new MenuItem("Run ImagingShop...",new EventHandler(MenuRun)),
							new MenuItem("Go Online...",new EventHandler(MenuOnline)),
							new MenuItem("Close",new EventHandler(MenuClose))
			};
			
			
			notifyIcon.ContextMenu=new ContextMenu(items);
			
			
			
			
			// multijazyčnost
			
			try
			{
				
				Assembly asm=Assembly.GetExecutingAssembly();

				Languages.Language lang=new Languages.Language();
				// With appLang "en-US" this loads "Agent_en-US.xml" from appLangPath; the empty
				// catch keeps the English captions on any failure.
				lang.Load(appLangPath+LANGUAGE_PREFIX+appLang+".xml");
				
				foreach(MenuItem i in items)
					i.Text=lang.Translate(i.Text,"MainMenu");
				
				lang=null;
				
				
			}catch{}
			
			
			notifyIcon.DoubleClick+=new EventHandler(MenuRun);
		}	
		
		/// <summary>
		/// Only "-kill" in the first position has an effect, matched case-insensitively; other
		/// arguments are ignored.
		/// </summary>
		public void RunParams(string[] args)
		{
			if(args==null || args.Length==0)
				return;

			if(args[0].ToLower()==PARAMETER_KILL)
				MenuClose(this,EventArgs.Empty);
		}
		
		
		
		private void MenuImport(object obj,EventArgs ea)
		{
			AppInfo.AppInfo appinfo=new AppInfo.AppInfo();
			string appPath=appinfo.GetApplicationPath(globalSettings);
			appinfo=null;

			// An empty path skips the launch without any message.
			if(appPath=="")
				return;

			try
			{
				Process.Start(appPath,"-import");
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"Error: Agent",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}

		}
		
		private void MenuRun(object obj,EventArgs ea)
		{
			AppInfo.AppInfo appinfo=new AppInfo.AppInfo();
			string appPath=appinfo.GetApplicationPath(globalSettings);
			
			if(appPath=="")
				return;
			
			try
			{
				Process.Start(appPath);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,"Error: Agent",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			
		}
		
		private void MenuOnline(object obj,EventArgs ea)
		{
			try
			{
				Process.Start("http://www.vendor-site.example");
			}
			catch(Exception ex)
			{
				// Mono's shell execute hands no URL to the desktop; xdg-open does.
				try
				{
					Process.Start("xdg-open","http://www.vendor-site.example");
				}
				catch
				{
					// Shows the message of the first failure, not the xdg-open one.
					MessageBox.Show(ex.Message,"Error: Agent",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
		}
		
		private void MenuClose(object obj,EventArgs ea)
		{
			// Exit raises ApplicationExit, which disposes the icon, and ends the loop started in
			// Main.
			Application.Exit();
		}
		

		
	
		
	}
	
	
	
		

	
}
