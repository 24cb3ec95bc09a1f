/*
 * Names a file filter entry in a list box and holds the thumbnails that belong to it, sorting and
 * displaying by that name.
 */
using System;
using System.IO;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// File filter comparer data 
	/// </summary>
	public sealed class FilterListBoxItem : System.IComparable
	{
		#region variables

		private string name;
		public Controls.ThumbnailCollection thumbnails = new Controls.ThumbnailCollection();

		#endregion
		#region constructor, methods

		public FilterListBoxItem( string name )
		{
			this.name = name;
		}

		/// <summary>
		/// Compares with any object's ToString, so items sort against each other or against plain
		/// strings.
		/// </summary>
		public int CompareTo( object obj )
		{
			return name.CompareTo( obj.ToString() );
		}

		public override string ToString()
		{
			return name;
		}

		#endregion
	}
}
