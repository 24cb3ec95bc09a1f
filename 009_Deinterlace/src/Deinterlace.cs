/*
 * Describes the deinterlace filter to the host through PluginBase overrides: fixed metadata
 * strings, an icon and language XML read from this assembly's embedded resources, and a factory
 * that returns a DeinterlaceCommand built with the given language.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using CommandInterface;
using Languages;

namespace Deinterlace
{
	public sealed class Deinterlace : PluginBase
	{
		#region Fields

		private const string PATH_ICON = "Deinterlace.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "Deinterlace.Language_";

		#endregion

		#region Properties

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
				return "Noise";
			}
		}

		public override string Name
		{
			get
			{
				return "Deinterlace";
			}
		}

		public override string Description
		{
			get
			{
				return "Removes interlacing effect";
			}
		}

		public override Icon Icon
		{
			get
			{
				// Opens the resource stream and builds a new Icon on each read, so each caller
				// gets its own instance.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

		public override string GroupName
		{
			get
			{
				return "Deinterlace";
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

		#endregion

		#region Public methods

		public override Form CreateAboutBox(Language language)
		{
			// No about form exists, which matches AboutBox returning false.
			return null;
		}

		public override ImageCommand CreateCommand(Language language)
		{
			return new DeinterlaceCommand(language);
		}

		public override Stream GetLanguageStream(string code)
		{
			// The resource name is the prefix, then the code, then ".xml"; for example, code "en"
			// gives "Deinterlace.Language_en.xml", and GetManifestResourceStream returns null for
			// a name that has no resource.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}

		#endregion
	}
}
