/*
 * Describes the median noise filter to the host. It provides fixed metadata strings and reads an
 * icon and language files from resources embedded in this assembly. It also has factories for the
 * about box and for a MedianCommand that carries the filter setting.
 */
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Languages;
using CommandInterface;

namespace PluginPrototype
{
	public sealed class Median: PluginBase
	{
		private const string PATH_ICON = "PluginPrototype.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "PluginPrototype.Language_";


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
				return "Median";
			}
		}
		public override string Description
		{
			get
			{
				return "Remove \"Salt and Pepper\" type noise";
			}
		}
		public override Icon Icon
		{
			get
			{
				// Builds a new Icon from the embedded resource on every read.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}
		public override string GroupName
		{
			get
			{
				return "Median";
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
				return true;
			}
		}
		
		public override Form CreateAboutBox(Language language)
		{
			return new AboutBox(language);
		}
		public override CommandInterface.ImageCommand CreateCommand(Language language)
		{
			return new MedianCommand(language);
		}
		public override Stream GetLanguageStream(string code)
		{
			// The resource name is the prefix plus the code plus .xml, so code "de" looks up
			// PluginPrototype.Language_de.xml.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
