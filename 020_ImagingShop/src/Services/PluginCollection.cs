namespace ImagingShop.Services
{
	using System;
	using System.Collections;

	[Serializable]
	public class PluginCollection : CollectionBase			// implements ICollection, IList, IEnumerable
	{
		#region Public methods

		public void Add(Plugin plugin)
		{
			this.List.Add(plugin);
		}

		public void Remove(Plugin plugin)
		{
			this.List.Remove(plugin);
		}

		public void Sort()
		{
			// CollectionBase has no sort of its own, so items are copied out, sorted by their
			// IComparable order, and added back.
			ArrayList				copy						= new ArrayList(List);
			List.Clear();
			copy.Sort();
			foreach(object obj in copy)
				List.Add(obj);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Represents the entry at the specified index of the <see cref='ImagingShop.Services.PluginCollection'/>.
		/// </summary>
		/// <param name="index"><see cref='System.Int32'/>.</param>
		/// <value>The entry at the specified index of the <see cref='ImagingShop.Services.Plugin'/>.</value>
		/// <exception cref='System.ArgumentOutOfRangeException'><paramref name='index'/> is outside the valid range of indexes for this <see cref='ImagingShop.Services.PluginCollection'/>.</exception>
		public virtual Plugin this[int index]																		// read-onlyindexer
		{
			// Read-only indexer; items are changed only through Add and Remove.
			get
			{
				return ((Plugin)List[index]);
			}
		}

		#endregion
	}
}
