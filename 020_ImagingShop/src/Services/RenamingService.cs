namespace ImagingShop.Services
{
	using System;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.IO;
	using System.Text;

	using AppInfo;
	using CommandInterface;

	/// <summary>
	///		Makes the output file names of a batch job: the target folder, the rename pattern of the
	///		common settings (with its indexing and filters) and the extension of the conversion format.
	/// </summary>
	public sealed class RenamingService
	{
		#region Consts

		private const char			TAG_PREFIX					= ':';
		private const string		CZECH_ACCENTS				= "áčďéěíňóřšťúůýžÁČĎÉĚÍŇÓŘŠŤÚŮÝŽ";
		private const string		CZECH_PLAIN					= "acdeeinorstuuyzACDEEINORSTUUYZ";

		#endregion

		#region Methods

		/// <summary>
		///		One output path per input file. Files keep their place below currentDirectory, moved
		///		to basePath. An input whose new name cannot be a file name gets an empty path.
		/// </summary>
		/// <param name="rename">The name comes from the rename pattern (CommonSettings.RenamePattern):
		///		:N name, :E extension, :Y year, :M month, :D day, :W day of the week, :h hour,
		///		:m minute, :s second, :i index; the date is the picture's (EXIF) or the file's.</param>
		/// <param name="conversion">The extension is that of conversionInfo.Format.</param>
		public string[] GetOutputFiles(string[] inputFiles, string currentDirectory, string basePath, bool rename, bool conversion, ConversionInfo conversionInfo)
		{
			if(inputFiles == null)
				return null;

			CommonSettings			settings					= MainClass.CommonSettings;
			string[]				outputFiles					= new string[inputFiles.Length];
			long					index						= settings.IndexingFirstIndex;

			for(int i = 0; i < inputFiles.Length; i++, index += settings.IndexingStep)
			{
				string				input						= NativePath(inputFiles[i]);
				string				name						= Path.GetFileNameWithoutExtension(input);
				string				extension					= Path.GetExtension(input);

				if(rename)
					name										= Filter(Expand(settings.RenamePattern, input, name, extension, index, settings.IndexingDecimals), settings);
				if(conversion && conversionInfo != null)
					extension									= GetExtension(conversionInfo.Format, extension);

				if(name.Trim().Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
				{
					outputFiles[i]								= string.Empty;
					continue;
				}

				outputFiles[i]									= Path.Combine(GetOutputDirectory(input, currentDirectory, basePath), name + extension);
			}
			return outputFiles;
		}

		/// <summary>
		///		basePath plus the subfolder of currentDirectory the input lies in; the input's own
		///		folder when no base path is given.
		/// </summary>
		private string GetOutputDirectory(string input, string currentDirectory, string basePath)
		{
			string					directory					= Path.GetDirectoryName(input);
			if(basePath == null || basePath.Length == 0)
				return directory;

			string					target						= NativePath(basePath).TrimEnd(Path.DirectorySeparatorChar);
			string					current						= (currentDirectory == null) ? string.Empty : NativePath(currentDirectory).TrimEnd(Path.DirectorySeparatorChar);
			if(current.Length != 0 && directory.Length > current.Length && directory.StartsWith(current + Path.DirectorySeparatorChar, PathComparison))
				target											= Path.Combine(target, directory.Substring(current.Length + 1));
			return target;
		}

		/// <summary>
		///		Replaces the tags of the pattern; text that is no tag stays as it is.
		/// </summary>
		private string Expand(string pattern, string path, string name, string extension, long index, int decimals)
		{
			DateTime				date						= GetDate(path);
			StringBuilder			sb							= new StringBuilder();

			for(int i = 0; i < pattern.Length; i++)
			{
				if(pattern[i] != TAG_PREFIX || i + 1 >= pattern.Length)
				{
					sb.Append(pattern[i]);
					continue;
				}

				string				value						= null;
				switch(pattern[i + 1])
				{
					case 'N': value = name; break;
					case 'E': value = extension.TrimStart('.'); break;
					case 'Y': value = date.Year.ToString("0000"); break;
					case 'M': value = date.Month.ToString("00"); break;
					case 'D': value = date.Day.ToString("00"); break;
					case 'W': value = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date.DayOfWeek); break;
					case 'h': value = date.Hour.ToString("00"); break;
					case 'm': value = date.Minute.ToString("00"); break;
					case 's': value = date.Second.ToString("00"); break;
					case 'i': value = index.ToString(new string('0', Math.Max(1, decimals))); break;
				}

				if(value == null)
					sb.Append(pattern[i]);
				else
				{
					sb.Append(value);
					i++;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		///		The time the picture was taken (EXIF), else its EXIF date, else the file's write time.
		/// </summary>
		private DateTime GetDate(string path)
		{
			MetadataCollection		tags						= MetadataService.LoadMetadata(path);
			MetadataTag				tag							= tags.GetTag(TagKey.DateTimeOriginal);
			if(tag == null)
				tag												= tags.GetTag(TagKey.DateTime);
			if(tag != null)
				return new DateTime(Convert.ToInt64(tag.Data));
			return File.GetLastWriteTime(path);
		}

		/// <summary>
		///		The filters of the common settings: accents removed, then the case changed.
		/// </summary>
		private string Filter(string name, CommonSettings settings)
		{
			if(settings.RemoveCzechAccents)
				for(int i = 0; i < CZECH_ACCENTS.Length; i++)
					name										= name.Replace(CZECH_ACCENTS[i], CZECH_PLAIN[i]);
			if(settings.RemoveGermanAccents)
				name											= name.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss");

			switch(settings.CaseChange)
			{
				case CaseChange.ToUpper: return name.ToUpper();
				case CaseChange.ToLower: return name.ToLower();
			}
			return name;
		}

		private static string GetExtension(ImageFormat format, string extension)
		{
			if(format.Equals(ImageFormat.Bmp))	return ".bmp";
			if(format.Equals(ImageFormat.Gif))	return ".gif";
			if(format.Equals(ImageFormat.Jpeg))	return ".jpg";
			if(format.Equals(ImageFormat.Png))	return ".png";
			if(format.Equals(ImageFormat.Tiff))	return ".tif";
			return extension;
		}

		/// <summary>
		///		Whether two paths name the same file. Letter case counts where the file system tells
		///		it apart (all but Windows); Windows separators and doubled ones are folded.
		/// </summary>
		public static bool SamePath(string path1, string path2)
		{
			string					doubled						= new string(Path.DirectorySeparatorChar, 2);
			return string.Equals(NativePath(path1).Replace(doubled, doubled.Substring(1)), NativePath(path2).Replace(doubled, doubled.Substring(1)), PathComparison);
		}

		private static StringComparison PathComparison
		{
			get { return (Path.DirectorySeparatorChar == '\\') ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal; }
		}

		/// <summary>
		///		The output paths are handed to GDI+, which does not map Windows separators.
		/// </summary>
		private static string NativePath(string path)
		{
			return (Path.DirectorySeparatorChar == '\\') ? path : path.Replace('\\', Path.DirectorySeparatorChar);
		}

		#endregion
	}
}
