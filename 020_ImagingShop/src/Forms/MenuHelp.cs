/*
 * Builds the Help menu and runs its commands: the user guide, web pages, the update check, and the
 * feedback and about dialogs. An order page entry is added only in trial mode. Web and document
 * targets open through ShellExec, which falls back to xdg-open when the shell launch throws.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using WelmeRa.Components;
using WelmeRa.Controls;
using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Services;

namespace ImagingShop.Forms
{
	/// <summary>
	/// ImagingShop help menu
	/// </summary>
	public sealed class MenuHelp : MenuItemProvider
	{
		#region constants, variables

		private const string CLASS_NAME = "MenuHelp";

		#endregion
		#region constructor

		/// <summary>
		/// Construct the MenuHelp with specified enabled base items
		/// </summary>
		/// <param name="defaultItems">
		/// base item encoding
		/// </param>
		public MenuHelp( bool[] defaultItems )
		{
			// help
			IconMenuItem _menuHelp = new IconMenuItem( "Help" );
			// Item order matters, because MenuItems[1] below refers to the Online Help submenu
			// added next.
			_menuHelp.MenuItems.Add( new IconMenuItem( "&User Guide...", (int)MenuItems.HelpUserGuide, "Show full featured guidebook", new EventHandler( MenuHelpUserGuide ), Shortcut.F1 ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "&Online Help" ) );
			_menuHelp.MenuItems[1].MenuItems.Add( new IconMenuItem( "&ImagingShop Website...", (int)MenuItems.HelpOnlineImagingShop, "Go to ImagingShop website", new EventHandler( MenuHelpImagingShop ) ) );
			_menuHelp.MenuItems[1].MenuItems.Add( new IconMenuItem( "&Brightlane Home...", (int)MenuItems.HelpOnlineDataweb, "Go to Brightlane home site", new EventHandler( MenuHelpDataweb) ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "-" ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "Check for &Updates...", (int)MenuItems.HelpCheckUpdates, "Go to ImagingShop update page", new EventHandler( MenuHelpCheckUpdates ) ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "Send &Feedback...", (int)MenuItems.HelpSendFeedback, "Send feedback mail", new EventHandler( MenuHelpFeedback ) ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "-" ) );
			_menuHelp.MenuItems.Add( new IconMenuItem( "&About...", (int)MenuItems.HelpAbout, "Show brief information about ImagingShop", new EventHandler( MenuHelpAbout ), Shortcut.F11 ) );
			if( MainClass.Trial )
			{
				_menuHelp.MenuItems.Add( new IconMenuItem( "-" ) );
				// This entry uses -1 instead of a MenuItems value.
				_menuHelp.MenuItems.Add( new IconMenuItem( "Order Form / Registration...", -1, "Go to ImagingShop ordering page", new EventHandler( MenuHelpOrder ) ) );
			}
			// make all as the main menu
			menuItem = _menuHelp;
			// Marks the user guide slot in the caller's array, which must be long enough for that
			// MenuItems index.
			defaultItems[(int)MenuItems.HelpUserGuide] = true;
		}

		#endregion
		#region generation, translation ...

		/// <summary>
		/// Opens the guide for the current language when its path is found. Otherwise it asks
		/// through the dialog; if the dialog is cancelled, _path stays empty and nothing is
		/// launched.
		/// </summary>
		private void MenuHelpUserGuide( object obj, EventArgs ea )
		{
			string _path = string.Empty;
			HelpNotAvailableDialog _hnad = new HelpNotAvailableDialog();
			if( !_hnad.GetPathInCurrentLanguage( out _path ) )
			{
				if( _hnad.ShowDialog().Equals( DialogResult.OK ) )
					_path = _hnad.SelectedPath;
			}
			// Disposed explicitly, since no using block wraps this dialog.
			_hnad.Dispose();
			if( !_path.Equals( string.Empty ) )
				ShellExec( _path );
		}

		private void MenuHelpImagingShop( object obj, EventArgs ea )
		{
			ShellExec( "http://www.imagingshop.example" );
		}

		private void MenuHelpDataweb( object obj, EventArgs ea )
		{
			ShellExec( "http://www.brightlane.example" );
		}

		/// <summary>
		/// A new UpdateService is created for each check.
		/// </summary>
		private void MenuHelpCheckUpdates( object obj, EventArgs ea )
		{
			UpdateService _us = new UpdateService();
			_us.CheckDownloadUpdate( false );
			_us = null;
		}

		private void MenuHelpFeedback( object obj, EventArgs ea )
		{
			using( FeedbackDialog _fd = new FeedbackDialog( string.Empty ) )
			{
				_fd.ShowDialog();
			}
		}

		private void MenuHelpAbout( object obj, EventArgs ea )
		{
			using( AboutBox _ab = new AboutBox() )
			{
				_ab.ShowDialog();
			}
		}

		private void MenuHelpOrder( object obj, EventArgs ea )
		{
			ShellExec( "http://www.imagingshop.example/objednavka" );
		}

		/// <summary>
		/// Any failure, including one from the fallback, is swallowed, so a menu click never raises
		/// an exception from here. The fallback puts the path in quotes so that a path with spaces
		/// stays one argument.
		/// </summary>
		private void ShellExec( string path )
		{
			try
			{
				ProcessStartInfo _psi = new ProcessStartInfo( path );
				_psi.UseShellExecute = true;
				Process.Start( _psi );
			}
			catch
			{
				// Mono's shell execute hands no URL or document to the desktop; xdg-open does.
				try { Process.Start( "xdg-open", "\"" + path + "\"" ); }
				catch { } // do nothing!
			}
		}

		#endregion
	}
}
