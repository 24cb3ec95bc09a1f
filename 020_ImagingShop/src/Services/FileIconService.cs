namespace ImagingShop.Services
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.IO;

	/// <summary>
	///		The icons the system shows for files, cached by file type, for the thumbnails of files
	///		that are no pictures.
	/// </summary>
	public sealed class FileIconService
	{
		#region Properties

		private static Hashtable			icons						= new Hashtable();

		#endregion

		#region Methods

		/// <summary>
		///		Reads the icon of the file into the cache, once per file type; programs, icon files
		///		and shortcuts carry their own icon and are kept per file.
		/// </summary>
		public static void EnumIcon(string path)
		{
			string					key							= GetKey(path);
			lock(icons)
			{
				if(icons.ContainsKey(key))
					return;
			}

			Icon					icon						= Icon.ExtractAssociatedIcon(path);
			lock(icons)
			{
				icons[key]										= icon;
			}
		}

		/// <summary>
		///		Draws the file's icon with its upper left corner at x, y.
		/// </summary>
		public static void DrawIcon(Graphics grfx, string path, int x, int y)
		{
			Icon					icon						= null;
			try
			{
				EnumIcon(path);
				lock(icons)
				{
					icon										= (Icon)icons[GetKey(path)];
				}
			}
			catch
			{
				// an unreadable file is drawn with the system's icon for documents
			}
			if(icon == null)
				icon											= SystemIcons.WinLogo;
			grfx.DrawIcon(icon, x, y);
		}

		private static string GetKey(string path)
		{
			string					extension					= Path.GetExtension(path).ToLower();
			if(extension == ".exe" || extension == ".ico" || extension == ".lnk" || extension == "")
				return path.ToLower();
			return extension;
		}

		#endregion
	}
}
