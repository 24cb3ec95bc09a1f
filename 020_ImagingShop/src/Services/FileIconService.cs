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
		private const string				MIME_DIRECTORY				= "/usr/share/mime/";
		private static readonly string[]	ICON_THEMES					= new string[] { "/usr/share/icons/Adwaita/32x32/mimetypes/", "/usr/share/icons/hicolor/32x32/mimetypes/" };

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

			Icon					icon						= GetIcon(path);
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

		/// <summary>
		///		The shell's icon of the file; where there is no such shell (Unix) the desktop's icon
		///		theme gives the icon of the file's MIME type (shared-mime-info, freedesktop.org icon
		///		naming), and the system's document icon stands for a type the theme lacks.
		/// </summary>
		private static Icon GetIcon(string path)
		{
			if(Path.DirectorySeparatorChar == '\\')
				return Icon.ExtractAssociatedIcon(path);
			string					mimeType					= GetMimeType(path);
			if(mimeType == null)
				mimeType										= "application/octet-stream";
			string					generic						= null;
			foreach(string line in ReadLines(MIME_DIRECTORY + "generic-icons"))
				if(line.StartsWith(mimeType + ":"))
					generic										= line.Substring(mimeType.Length + 1);
			string[]				names						= new string[] { mimeType.Replace('/', '-'), generic, mimeType.Substring(0, mimeType.IndexOf('/')) + "-x-generic", "text-x-generic" };
			foreach(string theme in ICON_THEMES)
				foreach(string name in names)
				{
					string			file						= theme + name + ".png";
					if(name != null && File.Exists(file))
						using(Bitmap bitmap = new Bitmap(file))
							return Icon.FromHandle(bitmap.GetHicon());
				}
			return Icon.ExtractAssociatedIcon(path);
		}

		/// <summary>
		///		The MIME type whose file name pattern (shared-mime-info's globs2: "weight:type:pattern",
		///		heaviest first) matches the file's name, or null.
		/// </summary>
		private static string GetMimeType(string path)
		{
			string					name						= Path.GetFileName(path).ToLower();
			foreach(string line in ReadLines(MIME_DIRECTORY + "globs2"))
			{
				string[]			parts						= line.Split(':');
				if(line.StartsWith("#") || parts.Length < 3)
					continue;
				string				pattern						= parts[2].ToLower();
				if(pattern.StartsWith("*") && pattern.IndexOfAny(new char[] { '*', '?', '[' }, 1) < 0 ? name.EndsWith(pattern.Substring(1)) : name == pattern)
					return parts[1];
			}
			return null;
		}

		private static string[] ReadLines(string file)
		{
			return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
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
