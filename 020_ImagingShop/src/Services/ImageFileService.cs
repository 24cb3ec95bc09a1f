namespace ImagingShop.Services
{
	using System;
	using System.Collections;
	using System.IO;

	/// <summary>
	///		Tells image files from other files by their extension.
	/// </summary>
	public sealed class ImageFileService
	{
		#region Properties

		private static Hashtable			extensions					= null;

		/// <summary>
		///		The extensions (lower case, with the dot) of the "All images" entry of the program's
		///		open filter.
		/// </summary>
		private static Hashtable Extensions
		{
			get
			{
				if(extensions == null)
				{
					Hashtable		table						= new Hashtable();
					string[]		parts						= AppInfo.AppInfo.FILTER_INPUT.Split('|');
					// parts[0] is the caption "All images", parts[1] its patterns "*.bmp;*.dib;..."
					foreach(string pattern in parts[1].Split(';'))
						table[pattern.Replace("*", "").ToLower()] = null;
					extensions									= table;
				}
				return extensions;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///		True when the file has the extension of an image format the program opens.
		/// </summary>
		public static bool IsImage(string path)
		{
			return Extensions.ContainsKey(Path.GetExtension(path).ToLower());
		}

		/// <summary>
		///		Lists the image files of a folder (full paths, as Directory.GetFiles gives them).
		/// </summary>
		/// <param name="raw">Camera raw files count as images too.</param>
		public void GetImageFiles(string pathDirectory, bool raw, ref string[] imageFiles)
		{
			string[]				otherFiles					= null;
			GetImageFiles(pathDirectory, raw, ref imageFiles, ref otherFiles);
		}

		/// <summary>
		///		Splits the files of a folder into image files and the other files.
		/// </summary>
		/// <param name="raw">Camera raw files count as images too.</param>
		public void GetImageFiles(string pathDirectory, bool raw, ref string[] imageFiles, ref string[] otherFiles)
		{
			ArrayList				images						= new ArrayList();
			ArrayList				others						= new ArrayList();

			foreach(string path in Directory.GetFiles(pathDirectory))
			{
				if(IsImage(path) || (raw && RawService.IsRaw(path)))
					images.Add(path);
				else
					others.Add(path);
			}

			imageFiles											= (string[])images.ToArray(typeof(string));
			otherFiles											= (string[])others.ToArray(typeof(string));
		}

		#endregion
	}
}
