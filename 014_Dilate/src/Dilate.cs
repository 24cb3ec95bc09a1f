/*
 * Registers a dilation filter with the host as a plugin in the "Edges" category, with preview
 * enabled and no about box. The host creates a DilateCommand through CreateCommand. It loads the
 * icon and the per-language XML files from resources embedded in this assembly.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using CommandInterface;

namespace Dilate
{
	public sealed class Dilate : PluginBase
	{
		public override string InterfaceVersion { get { return "1.10"; } }
		public override string Category { get { return "Edges"; } }
		public override string Name => "Dilate";
		public override string Description => "Dilates edges in image";
		/// <summary>
		/// A new Icon is built from the embedded resource stream on every read of this property.
		/// </summary>
		public override Icon Icon { get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); } }
		public override bool AllowPreview { get { return true; } }
		public override bool AboutBox { get { return false; } }
		public override string GroupName => "Dilate";

		public override Form CreateAboutBox(Languages.Language language) { return null; }
		public override ImageCommand CreateCommand(Languages.Language language) { return new DilateCommand(language); }
		/// <summary>
		/// The resource name is the prefix, then the code, then ".xml", so code "en" asks for
		/// "Dilate.Language_en.xml".
		/// </summary>
		public override Stream GetLanguageStream(string code) { return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml"); }

		const string PATH_ICON = "Dilate.Icon.ico";
		const string PATH_LANGUAGE_PREFIX = "Dilate.Language_";
	}
}
