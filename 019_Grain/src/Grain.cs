/*
 * Registers the grain noise filter with the host. It reports fixed metadata, creates a new
 * GrainCommand on each request, and serves its icon and translations from resources embedded in
 * the assembly.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Languages;
using CommandInterface;

namespace Grain
{
	public sealed class Grain : PluginBase
	{
		const string PATH_ICON = "Grain.Icon.ico";
		const string PATH_LANGUAGE_PREFIX = "Grain.Language_";

		public override string InterfaceVersion { get { return "1.10"; } }
		public override string Category { get { return "Noise"; } }
		public override string Name { get { return "Grain"; } }
		public override string Description { get { return "Adds noise with specific amount and size"; } }
		/// <summary>
		/// A new Icon is built from the embedded resource on every read of this property.
		/// </summary>
		public override System.Drawing.Icon Icon { get { return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); } }
		public override string GroupName { get { return "Grain"; } }
		public override bool AllowPreview { get { return true; } }
		public override bool AboutBox { get { return false; } }

		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		public override ImageCommand CreateCommand(Language language)
		{
			return new GrainCommand(language);
		}

		public override Stream GetLanguageStream(string code)
		{
			// The resource name is the prefix plus the code plus .xml, so the code "de" asks for
			// Grain.Language_de.xml.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
