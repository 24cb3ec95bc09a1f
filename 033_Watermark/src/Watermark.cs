/*
 * Describes the watermark plug-in to its host through PluginBase overrides. It supplies fixed
 * names, category and flags, an icon and per-language XML read from resources embedded in this
 * assembly, and a new WatermarkCommand for each CreateCommand call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

using CommandInterface;
using Languages;

namespace Watermark
{
	public sealed class Watermark : PluginBase
	{
		// path from the namespace to access resource in this assembly
		private const String PATH_ICON = "Watermark.Icon.ico";
		private const String PATH_LANGUAGE_PREFIX = "Watermark.Language_";


		#region Methods

		/// <summary>
		/// No about box is offered: this returns null, and AboutBox reports false.
		/// </summary>
		public override System.Windows.Forms.Form CreateAboutBox(Language language)
		{
			return null;
		}

		public override ImageCommand CreateCommand(Language language)
		{
			return new WatermarkCommand(language);
		}

		public override Stream GetLanguageStream(String code)
		{
			// The resource name joins the prefix, the code and .xml, so code "en" asks for
			// Watermark.Language_en.xml. GetManifestResourceStream gives null when no such
			// resource exists.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}

		#endregion
        

		#region Properties

		public override string InterfaceVersion
		{
			get { return "1.10"; }
		}

		public override String Category
		{
			get { return "Watermark"; }
		}

		public override String Name
		{
			get { return "Visble Watermark"; }
		}

		// small string sumarizing what the plug-in does
		public override String Description
		{
			get { return "Add visible watermark"; }
		}

		// 16x16 icon that represent the plug-in
		public override Icon Icon
		{
			// A new Icon is built from the embedded stream on each read.
			get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); }
		}

        public override String GroupName
        {
            get { return "Watermark"; }
        }

		public override Boolean AllowPreview
		{
			get { return true; }
		}

        public override Boolean AboutBox
        {
            get { return false; }
        }

		#endregion
	}
}
