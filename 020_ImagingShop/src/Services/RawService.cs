namespace ImagingShop.Services
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;

	/// <summary>
	///		Camera raw files: recognition, and conversion to TIFF by dcraw (Dave Coffin's raw
	///		decoder, a separate program found in the program folder or on the PATH).
	/// </summary>
	public sealed class RawService
	{
		#region Consts

		private const string		CLASS_NAME					= "RawService";
		private const string		DCRAW						= "dcraw";
		private const string		EXTENSION_OUTPUT			= ".tif";
		private const string		ARGUMENTS_CONVERT			= "-T -c";						// TIFF to standard output
		private const string		ARGUMENTS_THUMBNAIL			= "-h -T -c";					// half size TIFF to standard output
		private const string		RAW_EXTENSIONS				= ".3fr;.arw;.bay;.cr2;.crw;.dcr;.dng;.erf;.fff;.k25;.kdc;.mdc;.mef;.mos;.mrw;.nef;.nrw;.orf;.pef;.raf;.raw;.rw2;.sr2;.srf;.x3f";

		#endregion

		#region Properties

		private static Hashtable			extensions					= null;

		private static Hashtable Extensions
		{
			get
			{
				if(extensions == null)
				{
					Hashtable		table						= new Hashtable();
					foreach(string extension in RAW_EXTENSIONS.Split(';'))
						table[extension] = null;
					extensions									= table;
				}
				return extensions;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///		True for the file types of digital camera raw images.
		/// </summary>
		public static bool IsRaw(string path)
		{
			return Extensions.ContainsKey(Path.GetExtension(path).ToLower());
		}

		/// <summary>
		///		The TIFF file a raw file is converted to: beside the raw file, or in the program's
		///		temporary folder.
		/// </summary>
		public string GetOutputPath(string path, bool temporary)
		{
			string					name						= Path.GetFileNameWithoutExtension(path) + EXTENSION_OUTPUT;
			if(temporary)
				return MainClass.TempDirectory + name;
			return Path.Combine(Path.GetDirectoryName(path), name);
		}

		/// <summary>
		///		Converts a raw file into the TIFF file beside it (GetOutputPath(path, false)) with the
		///		white balance, brightness, interpolation and size of the command.
		/// </summary>
		/// <exception cref="ServiceException">dcraw cannot be run or fails on the file.</exception>
		public void ConvertRaw(string path, ImagingShop.Commands.RawConversionCommand cmd)
		{
			string					arguments					= ARGUMENTS_CONVERT;
			if(cmd.CameraWhiteBalance)
				arguments										+= " -w";
			if(cmd.AutoWhiteBalance)
				arguments										+= " -a";
			if(cmd.HalfSize)
				arguments										+= " -h";
			arguments											+= " -b " + cmd.Brightness.ToString(System.Globalization.CultureInfo.InvariantCulture) + " -q " + cmd.Quality.ToString();
			RunDcraw(arguments, path, GetOutputPath(path, false));
		}

		/// <summary>
		///		Makes a half size TIFF of a raw file in the temporary folder for the thumbnail.
		/// </summary>
		/// <returns>False when the file could not be decoded.</returns>
		public bool CreateThumbnail(string path, ref string tiffPath)
		{
			try
			{
				string				outputPath					= GetOutputPath(path, true);
				if(!Directory.Exists(Path.GetDirectoryName(outputPath)))
					Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
				RunDcraw(ARGUMENTS_THUMBNAIL, path, outputPath);
				tiffPath										= outputPath;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		///		Runs dcraw on the input and writes what it prints to the output file.
		/// </summary>
		private void RunDcraw(string arguments, string inputPath, string outputPath)
		{
			Process					process						= new Process();
			process.StartInfo.FileName							= DCRAW;
			// The path goes to another program, so it is written with this system's separator.
			process.StartInfo.Arguments							= arguments + " \"" + NativePath(inputPath) + "\"";
			process.StartInfo.UseShellExecute					= false;
			process.StartInfo.CreateNoWindow					= true;
			process.StartInfo.RedirectStandardOutput			= true;
			process.StartInfo.RedirectStandardError				= true;

			try
			{
				process.Start();
			}
			catch(Exception ex)
			{
				throw new ServiceException(MainClass.Language.Translate("Cannot run the RAW converter (dcraw).", CLASS_NAME), ex);
			}

			string					errors						= null;
			try
			{
				// The error text is read on its own thread, so a full pipe cannot block dcraw.
				System.Threading.Thread	errorReader				= new System.Threading.Thread(delegate() { errors = process.StandardError.ReadToEnd(); });
				errorReader.Start();
				using(FileStream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
				{
					byte[]			buffer						= new byte[65536];
					int				count;
					Stream			input						= process.StandardOutput.BaseStream;
					while((count = input.Read(buffer, 0, buffer.Length)) > 0)
						output.Write(buffer, 0, count);
				}
				process.WaitForExit();
				errorReader.Join();

				if(process.ExitCode != 0 || new FileInfo(outputPath).Length == 0)
				{
					File.Delete(outputPath);
					throw new ServiceException(Path.GetFileName(inputPath) + ": " + errors);
				}
			}
			finally
			{
				process.Dispose();
			}
		}

		private static string NativePath(string path)
		{
			return (Path.DirectorySeparatorChar == '\\') ? path : path.Replace('\\', Path.DirectorySeparatorChar);
		}

		#endregion
	}
}
