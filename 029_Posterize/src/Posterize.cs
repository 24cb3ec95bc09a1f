/*
 * Describes the Posterize plugin to its host: fixed metadata (category, name, description, group),
 * preview allowed and no about box. CreateCommand returns a PosterizeCommand for the given
 * language. The icon and the language XML files are read from resources embedded in this assembly.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace Posterize
{
	/// <summary>
	/// Posterize command plugin.
	/// </summary>
	public sealed class Posterize : PluginBase
	{
		// Constants.
		private const string PATH_ICON = "Posterize.Icon.ico";
		/// <summary>
		/// Gives the language resource name together with the code, e.g. code "en" gives
		/// "Posterize.Language_en.xml".
		/// </summary>
		private const string PATH_LANGUAGE_PREFIX = "Posterize.Language_";
		// ***
		
		public override string InterfaceVersion
		{
			get	{ return "1.10"; }
		}

		public override string Category
		{
			get { return "Artistic"; }
		}

		public override string Name
		{
			get { return "Posterize"; }
		}

		public override string Description
		{
			get { return "Posterize image"; }
		}

		public override Icon Icon
		{
			// Builds a new Icon from the embedded stream on every read.
			get
			{
				// The icon must be loaded from the assembly.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

		public override string GroupName
		{
			get { return "Posterize"; }
		}

		public override bool AllowPreview
		{
			get { return true; }
		}

		public override bool AboutBox
		{
			get { return false; }
		}

		/// <summary>
		/// Returns null, matching AboutBox being false.
		/// </summary>
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}
		
		public override ImageCommand CreateCommand(Language language)
		{
			return new PosterizeCommand(language);
		}

		public override Stream GetLanguageStream(string code)
		{
			// The language file must be loaded from the assembly.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
