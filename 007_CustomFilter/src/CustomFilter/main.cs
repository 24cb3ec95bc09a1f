/*
 * Describes the plugin to its host: its menu category, name, description, preview support and the
 * interface version it targets. It also acts as the factory that yields a CustomFilterCommand for
 * a given language. The icon and the translation files come from resources embedded in this
 * assembly.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace CustomFilter
{	public sealed class CustomFilter : PluginBase
	{
		#region Constants
		private const string PATH_ICON = "CustomFilter.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "CustomFilter.Language_";
		#endregion

		#region Properties

		//versao da interface estilo composite que o plugin trabalha
		public override string InterfaceVersion
		{	get { return "1.10"; }
		}//InterfaceVersion

		//separa por categorias no menu
		public override string Category
		{	get { return "Effects"; }
		}//Category

		public override string Name
		{	get { return "Custom Filter"; }
		}//Name

		public override string Description
		{	get { return "Apply user-defined filter"; }
		}//Description

		/// <summary>
		/// A new Icon is built from the embedded resource stream on every get.
		/// </summary>
		public override Icon Icon
		{	get { return new Icon(this.GetType().Module.Assembly.GetManifestResourceStream(PATH_ICON)); }
		}//Icon

		public override string GroupName
		{	get { return "CustomFilter"; }
		}//GroupName

		public override bool AllowPreview
		{	get { return true; }
		}//AllowPreview

		public override bool AboutBox
		{	get { return false; }
		}//AboutBox
		#endregion

		#region Methods
		public override Form CreateAboutBox(Language language)
		{	return null;
		}//CreateAboutBox

		public override ImageCommand CreateCommand(Language language)
		{	return new CustomFilterCommand(language);
		}//CreateCommand

		/// <summary>
		/// The resource name is the prefix plus the code plus ".xml", so code "en" requests
		/// "CustomFilter.Language_en.xml"; GetManifestResourceStream returns null when no such
		/// resource exists.
		/// </summary>
		public override Stream GetLanguageStream(string code)
		{	return this.GetType().Module.Assembly.GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}//GetLanguageStream
		#endregion
	}//class
}//namespace
