namespace ImagingShop.Services
{
	using System;
	using System.Windows.Forms;
	using System.Net;
	using System.IO;

	/// <summary>
	///		This service class is used to check for updates on Fenviria website.
	/// </summary>
	public sealed class UpdateService
	{
		#region Nested enumerations

		private enum UpdateResult
		{
			Available,
			NotAvailable,
			Error
		}

		#endregion

		#region Consts

		private const string		CLASS_NAME							= "UpdateService";
		private const string		PATH_UPDATE_PAGE_PREFIX				= "http://updates.example/update/update_";		// Path to the update pages on the web
		private const string		PATH_UPDATE_INFO_SUFFIX				= ".txt";								// Extenstion for update version info
		private const string		PATH_UPDATE_PAGE_SUFFIX				= ".htm";								// Extenstion for update html update pages
		private const string		VARIABLE_UPDATE_URL					= "IMAGINGSHOP_UPDATE_URL";				// Setting: the folder of the update files on another host (e.g. a local server)

		#endregion

		#region Properties

		/// <summary>
		///		The update files' address up to the language: the fixed host, or the folder that the
		///		environment variable IMAGINGSHOP_UPDATE_URL names (e.g. http://127.0.0.1:8080/update/).
		/// </summary>
		private static string UpdatePagePrefix
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(VARIABLE_UPDATE_URL);
				return (url == null || url.Length == 0) ? PATH_UPDATE_PAGE_PREFIX : url.TrimEnd('/') + "/update_";
			}
		}

		/// <summary>
		///		Gets the update page with the information about ImageShop updates.
		/// </summary>
		public string UpdatePage
		{
			get
			{
				return  UpdatePagePrefix + MainClass.RegSettings.appLanguage + PATH_UPDATE_PAGE_SUFFIX;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///		Checks and shows a dialog asking the user whether he wants to open the web page with the updates.
		/// </summary>
		public void CheckDownloadUpdate(bool quiet)
		{
			string					strVerUpdate				= null, strNews = null, strVerApp = null;
			DateTime				dtUpdate					= DateTime.MinValue, dtApp = DateTime.MinValue;
			UpdateResult			res							= CheckUpdate(ref strVerUpdate, ref dtUpdate, ref strNews, ref strVerApp, ref dtApp);

			if(res.Equals(UpdateResult.Error))
			{
				if(!quiet)
					MainClass.Msg.Show(this, "Cannot obtain update information.", CommandInterface.MsgType.Information, CLASS_NAME);
			}
			else if(res.Equals(UpdateResult.NotAvailable))
			{
				if(!quiet)
					MainClass.Msg.Show(this, "No new updates available at the moment.", CommandInterface.MsgType.Information, CLASS_NAME);
			}
			else
			{
				UpdateDialog			dlg							= new UpdateDialog(strVerUpdate, dtUpdate, strNews, strVerApp, dtApp);
				
				// A quiet check has no visible owner window, so the dialog is put in the taskbar
				// where the user can find it.
				if(quiet)
					dlg.ShowInTaskbar	= true;

				if(dlg.ShowDialog().Equals(DialogResult.OK))
				{
					// Lower-cases the language to match the info file name; UpdatePage does not,
					// so the two paths can differ in case.
					string				strPath						= UpdatePagePrefix + MainClass.RegSettings.appLanguage.ToLower() + PATH_UPDATE_PAGE_SUFFIX;
					
					try
					{
						System.Diagnostics.ProcessStartInfo	psi		= new System.Diagnostics.ProcessStartInfo(strPath);
						psi.UseShellExecute							= true;
		
						System.Diagnostics.Process.Start(psi);
					}
					catch(Exception ex)
					{
						// Mono's shell execute hands no URL to the desktop; xdg-open does.
						try
						{
							System.Diagnostics.Process.Start("xdg-open", "\"" + strPath + "\"");
						}
						catch
						{
							MainClass.Msg.Show(this, ex);
						}
					}
				}
				// Disposed whatever the dialog result, after the page has been opened or failed to
				// open.
				dlg.Dispose();
			}
		}

		private UpdateResult CheckUpdate(ref string strVerUpdate, ref DateTime dtUpdate, ref string strNews, ref string strVerApp, ref DateTime dtApp)
		{
			string[]				arrVer;
			WebClient				web							= new WebClient();
			StreamReader			sr							= null;
			string					strDay						= null;
			string					strMonth					= null;
			string					strYear						= null;
			// The info file name is the language in lower case plus ".txt"; its lines are the
			// version, then year, month and day of the release, then free news text to the end.
			string					strPath						= UpdatePagePrefix + MainClass.RegSettings.appLanguage.ToLower() + PATH_UPDATE_INFO_SUFFIX;

			try
			{
				// Any network or read failure becomes Error, so the caller can stay silent when
				// quiet is set.
				Stream				st							= web.OpenRead(strPath);
				sr												= new StreamReader(st);

				strVerUpdate									= sr.ReadLine();
				strYear											= sr.ReadLine();
				strMonth										= sr.ReadLine();
				strDay											= sr.ReadLine();
				strNews											= sr.ReadToEnd();

			}																					// Try
			catch
			{
				return UpdateResult.Error;
			}																					// Catch
			finally
			{
				if(sr != null)
					sr.Close();

			}

			web.Dispose();

			try
			{
				strVerApp										= "1.32";
				arrVer											= strVerApp.Split('.');
				// Major times 100 plus minor, so "1.32" gives 132; a minor of two or more digits
				// is assumed, since "1.5" would give 105.
				int					intVerApp					= int.Parse(arrVer[0])*100 + int.Parse(arrVer[1]);

				dtApp											= new DateTime(2007, 5, 28);

				arrVer											= strVerUpdate.Split('.');
				int					intVerUpdate				= int.Parse(arrVer[0])*100 + int.Parse(arrVer[1]);

				// A missing line leaves a null here, and the parse failure is reported as Error,
				// as is any bad version text.
				dtUpdate										= new DateTime(int.Parse(strYear), int.Parse(strMonth), int.Parse(strDay));

				// An update counts as available when either the version number or the release date
				// is newer, so a same-version rebuild with a later date is still offered.
				if(intVerApp < intVerUpdate)
					return UpdateResult.Available;
				else if(dtApp < dtUpdate)
					return UpdateResult.Available;
			}																					// Try
			catch
			{
				return UpdateResult.Error;
			}																					// Catch

			return UpdateResult.NotAvailable;
		}

		#endregion
	}
}
