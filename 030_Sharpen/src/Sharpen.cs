using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using CommandInterface;
using Languages;

namespace Sharpen
{
	public sealed class Sharpen : PluginBase
	{
		/// <summary>
		/// Manifest resource names are the default namespace plus the file name, so renaming the
		/// icon or namespace breaks this path.
		/// </summary>
		private const string PATH_ICON = "Sharpen.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "Sharpen.Language_";

		// INTERFACE_VERSION property
		public override string InterfaceVersion
		{
			get{ return "1.10"; }
		}

		// CATEGORY property
		public override string Category
		{
			get{ return "Sharpness"; }
		}

		// NAME property
		public override string Name
		{
			get{ return "Sharpen"; }
		}

		// DESCRIPTION property
		public override string Description
		{
			get{ return "Sharpen image"; }
		}

		// ICON property
		public override Icon Icon
		{
			get
			{
				// A new Icon is built on every read, so callers own and should dispose it.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

		// GROUP_NAME property
		public override string GroupName
		{
			get{ return "Sharpen"; }
		}

		// AllowPreview property
		public override bool AllowPreview
		{
			get{ return true; }
		}

		// AboutBox property
		public override bool AboutBox
		{
			// Kept false to match CreateAboutBox returning null.
			get{ return false; }
		}

		// no about box
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		// create a new command and set its preset to the default preset
		public override ImageCommand CreateCommand(Language language)
		{
			return new SharpenCommand(language);
		}

		// return a language stream
		public override Stream GetLanguageStream(string code)
		{
			// Returns null when no resource exists for the code, e.g. "Sharpen.Language_de.xml"
			// missing.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(
				PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
