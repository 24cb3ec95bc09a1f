/*
 * Pairs a display name with any tag object for a list box. ToString shows the name, and CompareTo
 * sorts items by name.
 */
using System;

namespace ImagingShop
{
	public sealed class ListBoxItem : IComparable
	{
		#region Fields
		private string	name;
		private object	tag;
		#endregion

		#region Properties
		public string	Name	{
			set { name = value; }
			get { return name; }
		}
		public object	Tag		{
			get { return tag; }
		}
		#endregion


		#region Methods
		public ListBoxItem(string name, object tag)
		{
			this.name = name;
			this.tag = tag;
		}

		public int CompareTo(object obj)
		{
			// Any object that is not a ListBoxItem, including null, compares as equal.
			if (!(obj is ListBoxItem)) return 0;			
			return name.CompareTo(((ListBoxItem) obj).name);
		}

		public override string ToString()
		{
			return name;
		}
		#endregion
	}
}
