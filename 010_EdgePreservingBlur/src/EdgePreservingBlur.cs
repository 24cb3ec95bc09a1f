using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace EdgePreservingBlur
{
	/// <summary>
	/// Welmera PlugIn that applies an edge preserving filter to a target document.
	/// </summary>
	public sealed class EdgePreservingBlur : PluginBase
	{
		/// <summary>
		/// Resource names are the default namespace plus the file name, so renaming the namespace
		/// or moving the files breaks these lookups.
		/// </summary>
		private const string PATH_ICON			= @"EdgePreservingBlur.Icon.ico";
		private const string PATH_LANGUAGE_PREFIX = "EdgePreservingBlur.Language_";

		/// <summary>
		/// Returns the PlugIn interface version the class was written for.
		/// </summary>
		public override string InterfaceVersion { get { return "1.10"; } }

		/// <summary>
		/// Returns the category for this PlugIn
		/// </summary>
		public override string Category { get { return "Noise"; } }

		/// <summary>
		/// Returns the name of the PlugIn (in English)
		/// </summary>
		public override string Name { get { return "Edge Preserving Blur"; } }

		/// <summary>
		/// Returns a short description of the PlugIn
		/// </summary>
		public override string Description { get { return "Blur image while keeping the edges sharp"; } }

		/// <summary>
		/// Returns the icon of the PlugIn. This icon is used on the button and in the PlugIn menu
		/// </summary>
		public override System.Drawing.Icon Icon { get { return new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON)); } }

		/// <summary>
		/// Returns the name of the group to which this PlugIn belongs. All PlugIns with the same GroupName
		/// will share the same DoCommand logging and as such will use a common undo buffer.
		/// GroupName returns "EdgePreservingBlur"
		/// </summary>
		public override string GroupName { get { return "EdgePreservingBlur"; } }

		/// <summary>
		/// Returns whether or not the PlugIn supports preview.
		/// When preview is supported the filters are shown in the PlugIn menu
		/// In this version AllowPreview returns true
		/// </summary>
		public override bool AllowPreview { get { return true; } }

		/// <summary>
		/// Returns whether or not the PlugIn has an About Box.
		/// </summary>
		public override bool AboutBox { get { return false; } }

		/// <summary>
		/// Not called because AboutBox returns false
		/// </summary>
		/// <param name="language">
		/// The language plugin to use
		/// </param>
		/// <returns>
		/// CreateAboutBox returns the AboutBox created with the specified language plugin (or null if AboutBox returns false)
		/// </returns>
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		/// <summary>
		/// Called by Welmera to generate a command for the PlugIn.
		/// </summary>
		/// <param name="language">
		/// Language to use for this command.
		/// </param>
		/// <returns>
		/// Returns the created command
		/// </returns>
		public override ImageCommand CreateCommand(Language language)
		{
			// Each call returns a fresh command, which loads the default preset in its
			// constructor, so no state is shared between commands.
			return new EdgePreservingBlurCommand(language);
		}

		/// <summary>
		/// GetLanguageStream is called when the plugin is loaded.
		/// It passes a string 'code', for example 'nl-NL', and expects a stream with a matching XML file.
		/// If the file does not exist, this method should return null.
		/// </summary>
		/// <param name="code">Language code, for example 'en-US'.</param>
		/// <returns>Returns stream containing xml file if a matching XML file exists, otherwise null.</returns>
		public override Stream GetLanguageStream(string code)
		{
			// A code with no matching embedded file makes GetManifestResourceStream return null,
			// which is the result the host expects when a language is missing.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}
	}
}
