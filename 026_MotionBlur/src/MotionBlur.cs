/*
 * Describes the Motion Blur plugin to its host. It supplies fixed metadata, an icon and
 * translation files read from resources embedded in this assembly, and a factory that hands out a
 * MotionBlurCommand for the chosen language.
 */
using System.IO;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace MotionBlur
{
	public sealed class MotionBlur : PluginBase
	{
		const string PATH_ICON				= "MotionBlur.Icon.ico";
		const string PATH_LANGUAGE_PREFIX	= "MotionBlur.Language_";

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
				return "Blur";
			}
		}

		public override string Name
		{
			get
			{
				return "Motion Blur";
			}
		}

		public override string Description
		{
			get
			{
				return "Blur image in selected direction(s)";
			}
		}

		public override Icon Icon
		{
			get
			{
				// A new Icon is built from the embedded resource on every read of this property.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

		public override string GroupName
		{
			get
			{
				return "MotionBlur";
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

		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		public override ImageCommand CreateCommand(Language language)
		{
			return new MotionBlurCommand(language);
		}

		public override Stream GetLanguageStream(string code)
		{
			// The resource name joins prefix, language code and extension, so code "de" looks up
			// "MotionBlur.Language_de.xml"; a code with no matching resource gives a null stream.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX+code+".xml");
		}
	}
}
