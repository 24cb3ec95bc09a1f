using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Reflection;
using Languages;
using CommandInterface;

namespace LensCorrection
{
	/// <summary>
	/// Plug-in entry point that describes the command to the host and supplies its icon and
	/// language files.
	/// </summary>
	public sealed class LensCorrection : PluginBase
	{
        private static class EmbeddedResourcePath
        {
            /// <summary>
            /// Manifest resource names are the default namespace plus the file name; renaming
            /// either breaks these lookups.
            /// </summary>
            public static readonly string PathIcon = @"LensCorrection.Icon.ico";
            public static readonly string PathLanguagePrefix = @"LensCorrection.Language_";
        }

		public LensCorrection()
		{
		}

		// Interface Version
		public override string InterfaceVersion
		{
			// Version of the plug-in interface the host checks against, not of this plug-in.
			get { return "1.10"; }	// Current Plug-in Interface Version
		}

		// Category of Command
		public override string Category
		{
			get { return "Deformation"; }
		}

		// Command Name
		public override string Name
		{
			get { return "Lens Correction"; }
		}

		// Command Description
		public override string Description
		{
			get { return @"Correct barrel distortion caused by camera lens"; }
		}

		// Command Icon
		public override Icon Icon
		{
			// A new Icon is created on every access.
			get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(EmbeddedResourcePath.PathIcon)); }
		}

        // Read Group Name of Multi-Language
		public override string GroupName
		{
			get { return "LensCorrection"; }
		}

		// If you need preview window, change this value as true, else as false
		public override bool AllowPreview
		{
			get { return true; }
		}

		// If you do not need introduction window, change this value as false, else as true
		public override bool AboutBox
		{
			get { return false; }
		}

		// Create About Windows
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		// Create Instance of Command
		public override ImageCommand CreateCommand(Language language)
		{
			return new LensCorrectionCommand(language);
		}

		// Get Multi-language Stream
		public override Stream GetLanguageStream(string code)
		{
            // A language code builds a name like "LensCorrection.Language_" + code + ".xml";
            // GetManifestResourceStream returns null when no such resource is embedded.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(EmbeddedResourcePath.PathLanguagePrefix + code + ".xml");
		}
	}
}
