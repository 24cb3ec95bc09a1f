/*
 * Holds one rotation direction, fixed at construction, plus the batch settings for the selected
 * files (inputs, directories, rename, conversion, delete), which callers set and read through
 * plain properties. Nothing here touches a file.
 */
using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Lossless JPEG rotation by 90 degrees of the selected files; FileProcessor runs it through
	/// ViewerControls.LosslessRewriter.
	/// </summary>
	public sealed class LosslessRotationCommand : ICommand, ICommandFileItems
	{
		/// <summary>
		/// Context key passed to the translation lookup along with the text.
		/// </summary>
		private const string CLASS_NAME = "LosslessRotationCommand";

		private bool clockwise;
		private ICommandPerformer commandPerformer;
		private string[] inputFiles;
		/// <summary>
		/// These start as empty strings, not null.
		/// </summary>
		private string currentDirectory = "";
		private string basePath = "";
		private bool rename;
		private bool conversion;
		private ConversionInfo conversionInfo;
		private bool delete;

		public string Text
		{
			get
			{
				// The shown name follows the direction, so the two rotations get different,
				// translated titles.
				return MainClass.Language.Translate(clockwise ? "Lossless rotation clockwise" : "Lossless rotation counter-clockwise", CLASS_NAME);
			}
		}

		/// <summary>
		/// Read-only, so the direction can only come from the constructor.
		/// </summary>
		public bool Clockwise
		{
			get { return clockwise; }
		}

		public ICommandPerformer CommandPerformer
		{
			get { return commandPerformer; }
			set { commandPerformer = value; }
		}

		public string[] InputFiles
		{
			get { return inputFiles; }
			set { inputFiles = value; }
		}

		public string CurrentDirectory
		{
			get { return currentDirectory; }
			set { currentDirectory = value; }
		}

		public string BasePath
		{
			get { return basePath; }
			set { basePath = value; }
		}

		public bool Rename
		{
			get { return rename; }
			set { rename = value; }
		}

		public bool Conversion
		{
			get { return conversion; }
			set { conversion = value; }
		}

		public ConversionInfo ConversionInfo
		{
			get { return conversionInfo; }
			set { conversionInfo = value; }
		}

		public bool Delete
		{
			get { return delete; }
			set { delete = value; }
		}

		public LosslessRotationCommand(bool clockwise)
		{
			this.clockwise = clockwise;
		}
	}
}
