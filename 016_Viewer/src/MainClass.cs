/*
 * Starts the viewer by building a ViewerForm with an icon embedded in the assembly, opening any
 * command-line arguments in it, then running the message loop.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using ViewerControls;


namespace Viewer
{
	class MainClass
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.DoEvents();

			Application.EnableVisualStyles();

			ViewerForm form = new ViewerForm(null, (Application.ExecutablePath + ",0"), Application.ExecutablePath,
								new System.Drawing.Icon(typeof(MainClass), "App.ico"), true);

			// load from command line
			if (args != null && args.Length > 0) {
				form.Open(args);
			}

			// Blocks until the form closes, so the command-line arguments are opened before the
			// message loop starts.
			Application.Run(form);
		}
	}
}
