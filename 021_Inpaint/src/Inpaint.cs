/*
 * Describes the inpainting plugin to its host. It supplies fixed metadata strings, an icon and
 * per-language XML text from embedded resources, and a factory that returns a new InpaintCommand
 * for a given language.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace Inpaint
{
	public sealed class Inpaint : PluginBase
	{
		public const string PATH_ICON = @"Inpaint.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = @"Inpaint.Language_";

		public override string InterfaceVersion { get { return "1.10"; } }
		public override string Category { get { return "Restoration"; } }
		public override string Name { get { return "Inpaint"; } }
		public override string Description { get { return @"Remove scratches, dust and other unwanted objects from image"; } }
		/// <summary>
		/// Each read opens the manifest resource stream again and builds a new Icon, so every
		/// caller gets its own instance.
		/// </summary>
		public override Icon Icon { get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); } }
		public override string GroupName { get { return "Inpaint"; } }
		public override bool AllowPreview { get { return true; } }
		public override bool AboutBox { get { return false; } }
		
		/// <summary>
		/// Returns null, which matches AboutBox reporting false.
		/// </summary>
		public override Form CreateAboutBox(Language language) { return null; }
		public override ImageCommand CreateCommand(Language language) { return new InpaintCommand(language); }
		/// <summary>
		/// The resource name is the prefix, the code and ".xml". For example, code "de" gives
		/// Inpaint.Language_de.xml. GetManifestResourceStream returns null when no resource has
		/// that name.
		/// </summary>
		public override Stream GetLanguageStream(string code) { return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml"); }
	}
}
