/*
 * Describes the anaglyph plugin to the host with fixed identity strings, an icon and language
 * files read from embedded resources, and a factory that gives each caller a new AnaglyphCommand
 * bound to its language.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace Anaglyph
{
  	/// <summary>
	/// Summary description for Anaglyph.
	/// </summary>
	public sealed class Anaglyph : PluginBase
	{
		private const string PATH_ICON = "Anaglyph.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "Anaglyph.Language_";
	
		public override string InterfaceVersion { get { return "1.10";}}
		public override string Category { get { return "3D";}}
		public override string Name { get { return "Anaglyph"; } }
		public override string Description { get { return "Create anaglyph image"; } }		
		/// <summary>
		/// Builds a new Icon from the embedded resource on every read.
		/// </summary>
		public override Icon Icon { get {return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));} }
		public override string GroupName {get {return "Anaglyph";}}
		public override bool AllowPreview {get {return false;}}
		public override bool AboutBox {get {return false;}}
		
		/// <summary>
		/// Returns null, matching AboutBox being false.
		/// </summary>
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}
		
		public override ImageCommand CreateCommand(Language language)
		{
			return new AnaglyphCommand(language);
		}
		
		public override System.IO.Stream GetLanguageStream(string code)
		{
			// The resource name is the prefix, the code and ".xml", so code "en" gives
			// "Anaglyph.Language_en.xml".
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	} // Anaglyph
}
