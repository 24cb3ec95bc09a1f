using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using CommandInterface;
using Languages;

namespace Pixelate
{
	/// <summary>
	/// Plugin for the pixelate effect.
	/// </summary>
	public sealed class Pixelate : PluginBase
	{    
		#region Constants
		/// <summary>
		/// Manifest resource names are the default namespace plus the file name, so these must
		/// match the embedded files.
		/// </summary>
		private const string PATH_ICON							= "Pixelate.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX	  = "Pixelate.Language_";
		#endregion

		#region Properties
		/// <summary>
		/// Gets the interface version.
		/// </summary>
		public override string InterfaceVersion
		{
			get{
				// This is the host interface version that the plug-in reports.
				return "1.10";
			}
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		public override string Category
		{
			get
			{
				return "Effects";
			}
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		public override string Name
		{
			get
			{
				return "Pixelate";
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public override string Description
		{
			get
			{
				return "Pixelate image";
			}
		}

		/// <summary>
		/// Gets the icon.
		/// </summary>
		public override Icon Icon
		{
			get
			{
				// A new Icon is built from the embedded resource on every call.
				return new Icon (Assembly.GetExecutingAssembly().GetManifestResourceStream (PATH_ICON));
			}
		}

		/// <summary>
		/// Gets the name of the group.
		/// </summary>
		public override string GroupName
		{
			get
			{
				return "Pixelate";
			}
		}

		/// <summary>
		/// If the plugin allows preview. Should return false if your plungin has a
		/// dialog to input parameters like text and eyeball plugins.
		/// </summary>
		public override bool AllowPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// If plugin provides an about box.
		/// </summary>
		public override bool AboutBox
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates an about box and shows it.
		/// </summary>
		public override Form CreateAboutBox(Language language)
		{
			// No about box is provided, which matches AboutBox returning false.
			return null;
		}

		/// <summary>
		/// Creates a pixelate command.
		/// </summary>
		/// <returns>The <see cref="PixelateCommand"/></returns>
		public override ImageCommand CreateCommand (Language language)
		{
			return new PixelateCommand (language);
		}

		/// <summary>
		/// Opens the language file.
		/// </summary>
		/// <param name="code">The country code e.g. en-US</param>
		/// <returns>The <see cref="Stream"/></returns>
		public override Stream GetLanguageStream (string code)
		{
			// The result depends on the code, for example Pixelate.Language_en-US.xml. If no
			// resource has that name, GetManifestResourceStream returns null.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream (PATH_LANGUAGE_PREFIX + code + ".xml");
		}
		#endregion
	}
}
