/*
 * Describes the Average blur to the host, including its category, name and preview support, and
 * creates AverageCommand instances. The icon and the per-language XML texts are read from
 * resources embedded in this assembly.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace Average
{
	/// <summary>
	/// Average plugin.
	/// </summary>
	public sealed class Sharpen : PluginBase
	{
		private const string PATH_ICON				= "Average.Icon.ico";
		
		private const string PATH_LANGUAGE_PREFIX	= "Average.Language_";

		public override string InterfaceVersion
		{
			get {return "1.10";}
		}
		
		public override string Category
		{
			get {return "Blur";}
		}
		
		public override string Name
		{
			get {return "Average";}
		}
		
		public override string Description
		{
			get {return "Blur image with averaging";}
		}
		
		public override Icon Icon
		{
			// A new Icon is built from the embedded resource each time this is read.
			get {return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));}
		}
		
		public override string GroupName
		{
			get {return "Average";}
		}
		
		public override bool AllowPreview
		{
			get {return true;}
		}
		
		public override bool AboutBox
		{
			get {return false;}
		}
		
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}
		
		public override ImageCommand CreateCommand(Language language)
		{
			return new AverageCommand(language);
		}
		
		public override Stream GetLanguageStream(string code)
		{
			// The resource name is the prefix, the language code and .xml, and
			// GetManifestResourceStream returns null when no such resource exists.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
