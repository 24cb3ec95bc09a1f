/*
 * Stores image metadata as tags and turns them into display text. MetadataTag pairs a TagKey with
 * a storage type and a value, and formats that value according to a short parameter string.
 * MetadataCollection is an ArrayList of tags that sorts itself only when a lookup needs it and
 * then binary-searches by key; AddTag clears the sorted flag so the next lookup re-sorts. Its
 * ToString(string) expands bracketed selectors in a template into tag values, labels or fallback
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using AppInfo;

namespace ImagingShop.Services
{
	/// <summary>
	/// Summary description for MetadataTag.
	/// </summary>
	public class MetadataTag : IComparable
	{
		#region internal state
		/// <summary>
		/// Set only by the constructor, so a tag keeps its place in a sorted collection even when
		/// Type or Data change.
		/// </summary>
		private TagKey key;
		private TagDBType type;
		/// <summary>
		/// Date tags hold DateTime ticks as an Int64, which ToString(string) turns back into a
		/// DateTime.
		/// </summary>
		private object data;
		#endregion

		#region properties
		public TagKey Key
		{
			get
			{
				return this.key;
			}
		}

		public TagDBType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}

		public object Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}
		#endregion

		#region implementation
		public MetadataTag(TagKey key, TagDBType type, object data)
		{
			this.key = key;
			this.type = type;
			this.data = data;
		}

		/// <summary>
		/// Handles two kinds of argument. A bare int compares against this key, which is what
		/// MetadataCollection.GetTag's BinarySearch passes in. Another tag sorts by key. Anything
		/// else compares as equal (0).
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj is int)
				return Math.Sign((int)this.key - (int)obj);
			if(!(obj is MetadataTag))
				return 0;

			MetadataTag tag = (MetadataTag)obj;
			// Tags with the same key are ordered by their data. byte[] data is skipped here
			// because arrays do not implement IComparable.
			if(this.key.Equals(tag.key) && !(this.data is byte[]))
				return ((IComparable)this.data).CompareTo(tag.data);
			return Math.Sign((int)this.key - (int)tag.key);
		}

		/// <summary>
		/// Format: [KEY<PREFIX>SUFFIX:PARAMS|OTHERWISE]
		/// KEY: Specifies which metadata to select.
		/// PARAMS: Specifies how to display the items.
		///  l: lower characters
		///  u: upper characters
		///  .: "," to "."
		///  Y: year
		///  M: month
		///  D: day
		///  L: long text
		///  T: time
		///  h: hour
		///  m: minute
		///  s: second
		/// OTHERWISE: Specifies what should be displayed when a specified item is not found.
		/// </summary>
		public string ToString(string strParams)
		{
			// Date tags print only one part, and the first letter found wins in the order Y, M, D,
			// h, m, s, T. For example, ":ML" gives the month name and ":D" gives the day number.
			// Doubles are rounded to two decimals, byte arrays print "-", and everything else goes
			// through MetadataService.GetStringValue.
			string result = string.Empty;

			if (this.key.Equals(TagKey.DateTime) ||
				this.key.Equals(TagKey.DateTimeOriginal) ||
				this.key.Equals(TagKey.DateTimeDigitized))
			{
				DateTime dt = new DateTime(Convert.ToInt64(this.data));
				if (this.Contains(strParams, "Y"))
					result = dt.Year.ToString();
				else if (this.Contains(strParams, "M"))
				{
					if (this.Contains(strParams, "L"))
						result = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dt.Month);
					else
						result = dt.Month.ToString();
				}
				else if (this.Contains(strParams, "D"))
				{
					if (Contains(strParams, "L"))
						result = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dt.DayOfWeek);
					else
						result = dt.Day.ToString();
				}
				else if (this.Contains(strParams, "h"))
					result = dt.Hour.ToString();
				else if (this.Contains(strParams, "m"))
					result = dt.Minute.ToString();
				else if (this.Contains(strParams, "s"))
					result = dt.Second.ToString();
				else if (this.Contains(strParams, "T"))
				{
					if (Contains(strParams, "L"))
						result = dt.ToLongTimeString();
					else
						result = dt.ToShortTimeString();
				}
				else if (Contains(strParams, "L"))
					result = dt.ToLongDateString();
				else
					result = dt.ToShortDateString();
			}
			else if (this.data is double)
				result = Convert.ToString(Math.Round((double)this.data, 2));
			else if (this.data is byte[])
				result = "-";
			else
				result = MetadataService.GetStringValue(this.key, this.data.ToString());

			// The checks are case-sensitive, so "l"/"u" (lower/upper case) differ from "L" (long
			// text). The "." option runs after the case change, turning a decimal comma such as
			// "2,8" into "2.8".
			if (this.Contains(strParams, "l"))
				result = result.ToLower();
			else if (this.Contains(strParams, "u"))
				result = result.ToUpper();
			if (this.Contains(strParams, "."))
				result = result.Replace(",", ".");
			return result;
		}

		public override string ToString()
		{
			return this.ToString(string.Empty);
		}

		/// <summary>
		/// Returns true whenever IndexOf finds the text; the upper bound test never fails once a
		/// match exists.
		/// </summary>
		private bool Contains(string str, string substr)
		{
			int pos = str.IndexOf(substr);
			if (pos < 0 || pos >= str.Length)
				return false;
			return true;
		}
		#endregion
	}

	/// <summary>
	/// Summary description for MetadataCollection.
	/// </summary>
	public class MetadataCollection : ArrayList
	{
		#region constants
		/// <summary>
		/// Selector grammar: the key comes first, then optional sections in the order '&lt;'
		/// prefix, '&gt;' suffix, ':' params and '|' fallback text.
		/// </summary>
		public const char LEFT_BRACKET = '[';
		public const char RIGHT_BRACKET = ']';
		private const char PREFIX_SEPARATOR = '<';
		private const char SUFFIX_SEPARATOR = '>';
		private const char PARAMS_SEPARATOR = ':';
		private const char NULL_SEPARATOR = '|';
		#endregion

		#region internal state
		private MetadataCollectionAction action;
		/// <summary>
		/// Lookups sort first while this is false. AddTag clears it and Sort sets it.
		/// </summary>
		private bool sorted;
		#endregion

		#region properties
		public MetadataCollectionAction Action
		{
			get
			{
				return this.action;
			}
			set
			{
				if (this.action != value)
					this.action = value;
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Appends without keeping order; the cleared flag makes the next GetTag or ContainsTag
		/// sort again.
		/// </summary>
		public void AddTag(MetadataTag tag)
		{
			this.Add(tag);
			this.sorted = false;
		}

		public MetadataTag GetTag(int index)
		{
			return (MetadataTag)this[index];
		}

		/// <summary>
		/// Returns null when the key is absent. If several tags share a key, BinarySearch may
		/// return any one of them.
		/// </summary>
		public MetadataTag GetTag(TagKey key)
		{
			if (!this.sorted)
				this.Sort();
			int index = this.BinarySearch((int)key);
			if (index < 0 || index >= this.Count)
				return null;
			return (MetadataTag)this[index];
		}

		public bool ContainsTag(TagKey key)
		{
			if (!this.sorted)
				this.Sort();
			int index = this.BinarySearch((int)key);
			return (index >= 0);
		}

		public void SetTag(MetadataTag tag)
		{
			this.SetTag(tag.Key, tag.Type, tag.Data);		
		}

		/// <summary>
		/// Updates the existing tag in place when the key is present, so the key order stays valid.
		/// Otherwise it appends a new tag, which leaves the list unsorted until the next lookup.
		/// </summary>
		public void SetTag(TagKey key, TagDBType type, object data)
		{
			MetadataTag tag = GetTag(key);
			if (tag == null)
			{
				tag = new MetadataTag(key, type, data);
				AddTag(tag);
			}
			else
			{
				tag.Type = type;
				tag.Data = data;
			}
		}

		/// <summary>
		/// Removes the tag found by key. Taking an item out keeps the remaining list in order.
		/// </summary>
		public void RemoveTag(TagKey key)
		{
			MetadataTag tag = GetTag(key);
			if (tag != null)
				Remove(tag);
		}

		/// <summary>
		/// Replaces each [selector] in strfmt. The first pass records each selector's text, its
		/// start index and its length including both brackets. For "[Make]" at index 0 it records
		/// "Make", 0 and 6.
		/// </summary>
		public string ToString(string strfmt)
		{
			Stack stkKey = new Stack();
			Stack stkStartIndex = new Stack();
			Stack stkLength = new Stack();

			// collect metadata selectors first
			int i = 0;
			while (i < strfmt.Length)
			{
				if (strfmt[i].Equals(LEFT_BRACKET))
				{
					int pos = i, startIndex = 1;
					StringBuilder sbKey = new StringBuilder();
					i++;

					while(i < strfmt.Length && !strfmt[i].Equals(RIGHT_BRACKET))
					{
						sbKey.Append(strfmt[i++]);
						startIndex++;
					}

					startIndex++;
					stkKey.Push(sbKey.ToString());
					stkStartIndex.Push(pos);
					stkLength.Push(startIndex);
				}
				i++;
			}

			// For each metadata selectors
			while (stkKey.Count != 0)
			{
				StringBuilder sbPrefix = new StringBuilder();
				StringBuilder sbKey = new StringBuilder();
				StringBuilder sbSuffix = new StringBuilder();
				StringBuilder sbParams = new StringBuilder();
				StringBuilder sbNull = new StringBuilder();

				// Stacks hand selectors back from last to first, so replacing text later in the
				// string leaves the recorded start indices of earlier selectors still valid.
				string key = (string)stkKey.Pop();
				i = 0;

				// Splits the selector into its parts. For example, "FNumber<f/>:.|?" gives key
				// "FNumber", prefix "f/", an empty suffix, params "." and fallback "?". Key
				// characters must come before the first separator.
				while (i < key.Length)
				{
					if (key[i].Equals(PREFIX_SEPARATOR))
					{
						while (++i < key.Length)
						{
							if (key[i].Equals(SUFFIX_SEPARATOR))
								break;
							if (key[i].Equals(PARAMS_SEPARATOR))
								break;
							if (key[i].Equals(NULL_SEPARATOR))
								break;
							sbPrefix.Append(key[i]);
						}
						if (i >= key.Length)
							break;
					}

					if (key[i].Equals(SUFFIX_SEPARATOR))
					{
						while (++i < key.Length)
						{
							if (key[i].Equals(PARAMS_SEPARATOR))
								break;
							if (key[i].Equals(NULL_SEPARATOR)) 
								break;
							sbSuffix.Append(key[i]);
						}
						if (i >= key.Length)
							break;
					}

					if (key[i].Equals(PARAMS_SEPARATOR))
					{
						while (++i < key.Length)
						{
							if (key[i].Equals(NULL_SEPARATOR))
								break;
							sbParams.Append(key[i]);
						}
						if (i >= key.Length)
							break;
					}

					if (key[i].Equals(NULL_SEPARATOR))
					{
						while (++i < key.Length)
							sbNull.Append(key[i]);
						break;
					}
					sbKey.Append(key[i]);
					i++;
				}

				string strVal = string.Empty, strPar = sbParams.ToString();
				// A '<' inside the params, as in "[Make:<]", outputs the translated tag name
				// instead of its value. An unknown key name or a key missing from the table leaves
				// the output empty.
				if (strPar.IndexOf(PREFIX_SEPARATOR) >= 0 && strPar.IndexOf(PREFIX_SEPARATOR) < strPar.Length)
				{
					try
					{
						int tagKey = (int)Enum.Parse(typeof(TagKey), sbKey.ToString(), true);
						if (MetadataService.TranslationTable.ContainsKey(tagKey))
							strVal = MainClass.Language.Translate(((MetadataTranslationItem)MetadataService.TranslationTable[tagKey]).Name, "Exif");
					}	
					catch
					{
					}
				}
				else
				{
					// Enum.Parse ignores case and throws on unknown names. Both that case and a
					// missing tag output the fallback text. The prefix and suffix appear only
					// around a found value.
					try
					{
						MetadataTag tag = this.GetTag((TagKey)Enum.Parse(typeof(TagKey), sbKey.ToString(), true));
						if (tag == null)
							strVal = sbNull.ToString();
						else
							strVal = sbPrefix.ToString() + tag.ToString(strPar) + sbSuffix.ToString();
					}
					catch
					{
						strVal = sbNull.ToString();
					}
				}

				int st = (int)stkStartIndex.Pop();
				int len = (int)stkLength.Pop();
				// An unclosed selector fails this bound, so it is left in the text unchanged.
				if (st + len <= strfmt.Length)
				{
					strfmt = strfmt.Remove(st, len);
					if (st <= strfmt.Length)
						strfmt = strfmt.Insert(st, strVal);
				}
			}
			return strfmt;
		}

		/// <summary>
		/// Sorts by key through MetadataTag.CompareTo and marks the list as ready for BinarySearch.
		/// </summary>
		public override void Sort()
		{
			base.Sort();
			this.sorted = true;
		}

		/// <summary>
		/// Copies each tag, and clones the data when it is ICloneable (for example byte arrays).
		/// Only the tags are copied: Action keeps its default in the copy, and the copy sorts on
		/// its first lookup.
		/// </summary>
		public override object Clone()
		{
			MetadataCollection result = new MetadataCollection();
			foreach (MetadataTag tag in this)
			{
				if(tag.Data is ICloneable)
					result.AddTag(new MetadataTag(tag.Key, tag.Type, ((ICloneable)tag.Data).Clone()));
				else
					result.AddTag(new MetadataTag(tag.Key, tag.Type, tag.Data));
			}
			return result;
		}
		#endregion
	}
}
