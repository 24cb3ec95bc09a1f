using System;
using System.Collections;
using System.Globalization;

using AppInfo;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// A list of thumbnails, sortable by a metadata tag.
	/// </summary>
	public sealed class ThumbnailCollection : ArrayList
	{
		#region constructor

		public ThumbnailCollection() { }

		/// <summary>
		/// Copies the given collection; null gives an empty collection.
		/// </summary>
		public ThumbnailCollection( ICollection thumbnails )
		{
			if( thumbnails != null )
				base.AddRange( thumbnails );
		}

		#endregion
		#region properties

		public new Thumbnail this[int index]
		{
			get
			{
				return (Thumbnail)base[index];
			}
			set
			{
				base[index] = value;
			}
		}

		#endregion
		#region methods

		public override object Clone()
		{
			return new ThumbnailCollection( this );
		}

		/// <summary>
		/// Sorts by the thumbnail text (name of the filter, file or directory).
		/// </summary>
		public override void Sort()
		{
			base.Sort( new NameComparer() );
		}

		/// <summary>
		/// Sorts directories first, then images by the given tag, then other files. Items without
		/// the tag compare by file name; numeric compares the numbers inside texts by value.
		/// </summary>
		public void Sort( TagKey key, bool descending, bool numeric )
		{
			base.Sort( new TagComparer( key, descending, numeric ) );
		}

		#endregion
		#region comparers

		private sealed class NameComparer : IComparer
		{
			public int Compare( object x, object y )
			{
				return string.Compare( GetName( (Thumbnail)x ), GetName( (Thumbnail)y ), true, CultureInfo.CurrentCulture );
			}

			private static string GetName( Thumbnail thumbnail )
			{
				if( thumbnail is FilterThumbnail )
					return ( (FilterThumbnail)thumbnail ).FilterName;
				return System.IO.Path.GetFileName( thumbnail.Path );
			}
		}

		private sealed class TagComparer : IComparer
		{
			private TagKey key;
			private bool descending;
			private bool numeric;

			public TagComparer( TagKey key, bool descending, bool numeric )
			{
				this.key = key;
				this.descending = descending;
				this.numeric = numeric;
			}

			public int Compare( object x, object y )
			{
				Thumbnail a = (Thumbnail)x;
				Thumbnail b = (Thumbnail)y;
				// kind first: directories, images, other files
				int result = GetGroup( a ).CompareTo( GetGroup( b ) );
				if( result != 0 )
					return result;

				result = CompareValues( GetValue( a ), GetValue( b ) );
				if( result == 0 )
					result = string.Compare( a.Path, b.Path, true, CultureInfo.InvariantCulture );
				return descending? -result : result;
			}

			private static int GetGroup( Thumbnail thumbnail )
			{
				if( thumbnail is DirectoryThumbnail )
					return 0;
				if( thumbnail is ImageThumbnail )
					return 1;
				return 2;
			}

			private object GetValue( Thumbnail thumbnail )
			{
				if( thumbnail is ImageThumbnail && ( (ImageThumbnail)thumbnail ).Metadata != null )
				{
					MetadataTag tag = ( (ImageThumbnail)thumbnail ).Metadata.GetTag( key );
					if( tag != null && tag.Data != null && !( tag.Data is byte[] ) )
						return tag.Data;
				}
				return System.IO.Path.GetFileName( thumbnail.Path );
			}

			private int CompareValues( object a, object b )
			{
				if( a is string && b is string )
				{
					if( numeric )
						return CompareNumeric( (string)a, (string)b );
					return string.Compare( (string)a, (string)b, true, CultureInfo.CurrentCulture );
				}
				if( a.GetType() == b.GetType() && a is IComparable )
					return ( (IComparable)a ).CompareTo( b );
				// values of other kinds: numbers before texts
				if( IsNumber( a ) && IsNumber( b ) )
					return Convert.ToDouble( a ).CompareTo( Convert.ToDouble( b ) );
				if( IsNumber( a ) != IsNumber( b ) )
					return IsNumber( a )? -1 : 1;
				return string.Compare( a.ToString(), b.ToString(), true, CultureInfo.CurrentCulture );
			}

			private static bool IsNumber( object value )
			{
				return value is byte || value is short || value is ushort || value is int || value is uint
					|| value is long || value is ulong || value is float || value is double || value is decimal;
			}

			/// <summary>
			/// Compares texts with runs of digits compared by their value: "img2" before "img10".
			/// </summary>
			private static int CompareNumeric( string a, string b )
			{
				int i = 0, j = 0;
				while( i < a.Length && j < b.Length )
				{
					if( char.IsDigit( a[i] ) && char.IsDigit( b[j] ) )
					{
						int si = i, sj = j;
						while( i < a.Length && char.IsDigit( a[i] ) ) i++;
						while( j < b.Length && char.IsDigit( b[j] ) ) j++;
						string na = a.Substring( si, i - si ).TrimStart( '0' );
						string nb = b.Substring( sj, j - sj ).TrimStart( '0' );
						if( na.Length != nb.Length )
							return na.Length.CompareTo( nb.Length );
						int c = string.CompareOrdinal( na, nb );
						if( c != 0 )
							return c;
					}
					else
					{
						int c = string.Compare( a[i].ToString(), b[j].ToString(), true, CultureInfo.CurrentCulture );
						if( c != 0 )
							return c;
						i++;
						j++;
					}
				}
				return ( a.Length - i ).CompareTo( b.Length - j );
			}
		}

		#endregion
	}
}
