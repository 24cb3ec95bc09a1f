/*
 * Pairs a plugin instance with the path of its assembly, and orders plugins by handing comparison
 * to the instance.
 */
namespace ImagingShop.Services
{
	using System;
	using CommandInterface;

	/// <summary>
	///		Represents an object stored in the PluginCollection object.
	/// </summary>
	[Serializable]
	public sealed class Plugin : IComparable							// Implements IComparable
	{
		#region Properties

		private PluginBase					instance;
		private string						assemblyPath;

		public PluginBase Instance
		{
			get
			{
				return instance;
			}
		}	

		public string AssemblyPath
		{
			get
			{
				return assemblyPath;
			}
		}	

		#endregion

		#region Constructors

		public Plugin(PluginBase instance, string assemblyPath)
		{
			this.instance											= instance;
			this.assemblyPath										= assemblyPath;
		}

		#endregion

		#region IComparable interface implementation

		public int	CompareTo(object obj)
		{
			// A Plugin argument is unwrapped to its instance, so comparing two Plugins compares
			// their instances; any other object is passed on unchanged.
			return instance.CompareTo(obj is Plugin ? ((Plugin)obj).instance : obj);
		}

		#endregion
	}
}
