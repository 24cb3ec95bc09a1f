namespace ImagingShop.Services
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using CommandInterface;

	/// <summary>
	///		Loads the filter plug-ins from the Plugins folder of the program.
	/// </summary>
	public sealed class PluginService
	{
		#region Consts

		private const string		INTERFACE_VERSION			= "1.10";						// Plug-in interface the program speaks
		private const string		PLUGIN_FILES				= "*.dll";

		#endregion

		#region Properties

		private static PluginCollection		plugins				= new PluginCollection();

		/// <summary>
		///		The loaded plug-ins, sorted by name; empty before LoadPlugins and in safe mode.
		/// </summary>
		public static PluginCollection Plugins
		{
			get
			{
				return plugins;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		///		Loads the plug-ins of the program's Plugins folder. Nothing is loaded in safe mode (/safe).
		/// </summary>
		public void LoadPlugins()
		{
			if(MainClass.SafeMode)
				return;

			LoadPlugins(Application.StartupPath + MainClass.PATH_PLUGINS);
		}

		/// <summary>
		///		Loads every PluginBase class of the assemblies in the folder that speaks the
		///		program's interface version; the list replaces the plug-ins loaded before.
		///		Assemblies that cannot be loaded are skipped.
		/// </summary>
		public void LoadPlugins(string pathDirectory)
		{
			plugins.Clear();

			if(!Directory.Exists(pathDirectory))
				return;

			foreach(string path in Directory.GetFiles(pathDirectory, PLUGIN_FILES))
			{
				try
				{
					Assembly			assembly					= Assembly.LoadFrom(path);

					foreach(Type type in assembly.GetTypes())
					{
						if(!type.IsClass || type.IsAbstract || !type.IsSubclassOf(typeof(PluginBase)))
							continue;

						PluginBase		instance					= (PluginBase)Activator.CreateInstance(type);
						if(instance.InterfaceVersion == INTERFACE_VERSION)
							plugins.Add(new Plugin(instance, path));
					}
				}
				catch
				{
					// not a plug-in assembly of this program
				}
			}

			plugins.Sort();
		}

		#endregion
	}
}
