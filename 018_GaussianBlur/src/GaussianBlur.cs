using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using Languages;
using CommandInterface;

namespace GaussianBlur
{
	public sealed class GaussianBlur : PluginBase
	{
		/// <summary>
		/// Manifest resource names are the default namespace plus the file name, so these must
		/// match the embedded files exactly.
		/// </summary>
		private const string PATH_ICON				= "GaussianBlur.Icon.ico";
		/// <summary>
		/// A language code is inserted between this prefix and ".xml", e.g. "en-US" gives
		/// "GaussianBlur.Language_en-US.xml".
		/// </summary>
		private const string PATH_LANGUAGE_PREFIX	= "GaussianBlur.Language_";

		public GaussianBlur() : base()
		{
		}

		/// <summary>
		/// Returns the interface version that this Plug-In expects.
		/// </summary>
		public override string InterfaceVersion
		{
			// The host compares this against the interface it provides, so change it only when the
			// plug-in is rebuilt against a different interface.
			get { return "1.10"; }
		}

		/// <summary>
		/// Gets the category of the Plug-In.
		/// </summary>
		/// <remarks>
		/// Host applications may list Plug-Ins in categories.
		/// </remarks>
		public override string Category
		{
			get { return "Blur"; }
		}

		/// <summary>
		/// Gets the name of the Plug-In
		/// </summary>
		public override string Name
		{
			get { return "Gaussian Blur"; }
		}
		
		/// <summary>
		/// Gets the description of the Plug-In.
		/// </summary>
		public override string Description
		{
			get { return "Blur image using gaussian distribution"; }
		}

		/// <summary>
		/// Returns the Icon for this Plug-In.
		/// May return null if no Icon is available.
		/// </summary>
		public override Icon Icon
		{
			// A new Icon is built from the embedded stream on every read, so callers get their own
			// instance.
			get { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); }
		}

		/// <summary>
		/// Returns the name of the group of this Plug-In.
		/// </summary>
		public override string GroupName
		{
			get { return "GaussianBlur"; }
		}
	    
		/// <summary>
		/// Returns whether this class offers Live Preview functionality or not.
		/// </summary>
		/// <remarks>
		/// If set to true the Host Application may use the Live Preview feature
		/// when the user changes values in this Creation Tools control.
		/// When set to false, the Host Application should not show a Pause button
		/// (because this Creation Tool doesn't have shared Rendering (instead it has
		/// one job per click, who can't be be reused).
		/// </remarks>
		public override bool AllowPreview
		{
			// True lets the host re-run the job while the user drags the radius, so Run must stay
			// fast and repeatable.
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating wether the control can display About Box.
		/// </summary>
		public override bool AboutBox
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the About Box for this Plug-In.
		/// May return null if no About Box is available.
		/// </summary>
		/// <returns>The About Box for this Plug-In or null if no
		/// About Box is availble</returns>
		public override Form CreateAboutBox(Language language)
		{
			// Kept in step with AboutBox returning false.
			return null;
		}

		/// <summary>
		/// Returns an ImageCommand instance that is used for default
		/// settings
		/// </summary>
		/// <param name="language">language of the command</param>
		/// <returns>a default-settings command</returns>
		public override ImageCommand CreateCommand(Language language)
		{
			return new GaussianBlurCommand(language);
		}
		
		
		/// <summary>
		/// Returns the Stream for the language File for a specific language
		/// or null if no for this language is available.
		/// </summary>
		/// <param name="code">code (e.g. en-US) of the language, for which
		/// the stream should be returned</param>
		/// <returns>The selected Language XML File or null if no such
		/// file is available</returns>
		public override Stream GetLanguageStream(string code)
		{
			// GetManifestResourceStream returns null when no resource matches, which is how an
			// unsupported language code is reported.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
