/*
 * Describes the interlace demo plugin to the host: its fixed category, name, description and
 * group, and that it allows a preview and has no about box. It loads its icon and language files
 * from resources embedded in the executing assembly. Each CreateCommand call returns a new
 * InterlaceCommand that uses the given language.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using CommandInterface;
using Languages;

namespace Demo
{
	public sealed class Interlace : PluginBase
	{
		/// <summary>
		/// Manifest resource name of the embedded icon. The Icon getter builds a new Icon from this
		/// stream on every read.
		/// </summary>
		private const string PATH_ICON="Demo.Interlace.Icon.ico";
		/// <summary>
		/// GetLanguageStream appends the language code and ".xml" to this prefix, so code "de" asks
		/// for the resource "Demo.Language_de.xml".
		/// </summary>
		private const string PATH_LANGUAGE_PREFIX="Demo.Language_";

		public override string InterfaceVersion
		{
			get
			{
				return "1.10";
			}
		}

		public override string Category
		{
			get
			{
				return "Demo";
			}
		}

		public override string Name
		{
			get
			{
				return "Interlace";
			}
		}

		public override string Description
		{
			get
			{
				return "Uses two images to demonstrate field interlacing";
			}
		}

		public override Icon Icon
		{
			get
			{
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

		public override string GroupName
		{
			get
			{
				return "Interlace";
			}
		}

		public override bool AllowPreview
		{
			get
			{
				return true;
			}
		}

		public override bool AboutBox
		{
			get
			{
				return false;
			}
		}

		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		public override ImageCommand CreateCommand(Language language)
		{
			return new InterlaceCommand(language);
		}

		public override Stream GetLanguageStream(string code)
		{
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX+code+".xml");
		}
	}
}
