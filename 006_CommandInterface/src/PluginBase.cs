namespace CommandInterface
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.IO;
	using Languages;
	/// <summary>
	/// Abstract class for all plugins.
	/// All plugins derived from this class, without this
	/// the plugin will not be able to be loaded by the application.
	/// </summary>
	public abstract class PluginBase : IComparable, CommandInterface.IPlugin
	{
		/// <summary>
		/// Gets interface version.
		/// All plugins must return the version of interface.
		/// </summary>
		public abstract string InterfaceVersion
		{
			// Version string of the interface the plugin was built against.
			get;
		}

		/// <summary>
		/// Gets category used for grouping.
		/// Set to Restritcted to create a command not be listed in the application.
		/// </summary>
		public abstract string Category
		{
			// "Restricted" keeps the command out of the application's lists.
			get;
		}

		/// <summary>
		/// Gets plugin name, unique identifier for the plugin.
		/// </summary>
		public abstract string Name
		{
			get;
		}

		/// <summary>
		/// Gets description to help or document about the plugin.
		/// </summary>
		public abstract string Description
		{
			get;
		}

		/// <summary>
		/// Gets plugin icon, will be used in the application.
		/// </summary>
		public abstract Icon Icon
		{
			get;
		}

		/// <summary>
		/// Gets group name of plugin, plugins with the same group name will be listed under that name,
		/// Or will not be grouped if it returns string.Empty.
		/// </summary>
		public abstract string GroupName
		{
			// An empty string means the plugin is not grouped.
			get;
		}

		/// <summary>
		/// Gets value indicationg whether this plugin allow preview of the image.
		/// </summary>
		public abstract bool AllowPreview
		{
			get;
		}

		/// <summary>
		/// Gets value indicationg whether this plugin provide about box.
		/// </summary>
		public abstract bool AboutBox
		{
			get;
		}

		/// <summary>
		/// Creates about box.
		/// </summary>
		/// <param name="language">language helper class object used to translate interface.</param>
		/// <returns>an about box form, or null if not provided.</returns>
		public abstract Form CreateAboutBox(Language language);

		/// <summary>
		/// Create an instance of ImageCommand.
		/// This method can be called multiple times, ensure that every instance created is unique.
		/// </summary>
		/// <param name="language">language helper class object used to translate interface.</param>
		/// <returns>an ImageCommand instance.</returns>
		public abstract ImageCommand CreateCommand(Language language);

		/// <summary>
		/// Gets Stream object to read language dictionary file stream as xml file using XmlTextReader,
		/// or null if not using xml file for language dictionary.
		/// </summary>
		/// <param name="code">language code in lower case such as "id" and "en".</param>
		/// <returns>stream of language dictionary file.</returns>
		public abstract Stream GetLanguageStream(string code);

		/// <summary>
		/// Compares two PluginBase object, with their Name property.
		/// </summary>
		/// <param name="obj">the other object.</param>
		/// <returns>the compare result, 0 if identical.</returns>
		public int CompareTo(object obj)
		{
			// Plugins sort by Name using culture-sensitive string comparison. Any other object is
			// compared by its ToString text, so a plugin can be matched against a plain name
			// string.
			if (obj is PluginBase)
			{
				return this.Name.CompareTo(((PluginBase) obj).Name);
			}
			else
			{
				return this.Name.CompareTo(obj.ToString());
			}
		}
	}
}
