using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;

namespace CommandInterface
{
	/// <summary>
	/// Stores settings as key/value pairs.
	/// </summary>
	public sealed class Settings
	{
		/// <summary>
		/// Stores name/value pairs.
		/// </summary>
		private Hashtable settings = new Hashtable();

		/// <summary>
		/// Name of the root element in the file.
		/// </summary>
        private const string XML_NAME = "Settings";

		/// <summary>
		/// Name of item in the file.
		/// </summary>
		private const string XML_ITEM = "Item";

		/// <summary>
		/// Name attribute of the item in the file.
		/// </summary>
		private const string XML_NAME_ = "name";

		/// <summary>
		/// Value attribute of the item in the file.
		/// </summary>
		private const string XML_VALUE = "value";

		/// <summary>
		/// Loads settings from spedified file.
		/// </summary>
		/// <param name="path">File name.</param>
		public void Load(string path)
		{
            // A missing file leaves the current settings unchanged and is not an error.
            if (!File.Exists(path))
            {
                return;
            }
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(path);
				// With no resolver, external entities and DTDs named in the file are not fetched.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element &&
						reader.Name == XML_ITEM)
					{
						// Add throws on a duplicate name, and the empty catch then ends the load
						// quietly, so items after the duplicate are not read. Items loaded before
						// that failure stay in the table.
						settings.Add(reader.GetAttribute(XML_NAME_),
							reader.GetAttribute(XML_VALUE));
					}
				}
			} 
			catch
			{ }
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
        }

		/// <summary>
		/// Saves the content of a Hashtable to an XML file.
		/// </summary>
		/// <param name="path">File name.</param>
		public void Save(string path)
		{			
			XmlTextWriter writer = null;
			try
			{
				// The file is overwritten from the start. Any failure is swallowed, which can
				// leave a partly written file.
				writer = new XmlTextWriter(path, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement(XML_NAME);
				// Hashtable order is not defined, so the order of items in the file can change
				// between saves.
				foreach (object key in settings.Keys)
				{
					writer.WriteStartElement(XML_ITEM);
					writer.WriteAttributeString(XML_NAME_, key.ToString());
					writer.WriteAttributeString(XML_VALUE, settings[key].ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			} 
			catch
			{ }
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
        }

		/// <summary>
		/// Gets value for the key from Setting.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="key">Key.</param>
		/// <param name="type">Return type.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <returns>Value for specified key.</returns>
		public object GetItemValue(string name, string key, Type type, object defaultValue)
		{
			object itemValue = null;
			// Keys are stored as "name.key", the same form SetItemValue builds.
			if (GetItem(name + "." + key, ref itemValue))
			{
				try
				{
					// Each supported type is parsed with its own Parse. An unsupported type, or
					// text that fails to parse, falls through to the default value.
					if (type.Equals(typeof(bool)))
					{
						return bool.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(bool[])))
					{
						// Arrays are stored comma-separated, as SetItemValue writes them; a
						// string[] element that contains a comma comes back split into two
						// elements.
						string[] b = itemValue.ToString().Split(',');
						bool[] arrBool = new bool[b.Length];
						for (int i = 0; i < b.Length; i++)
						{
							arrBool[i] = bool.Parse(b[i]);
						}
						return arrBool;
					}
					else if (type.Equals(typeof(byte)))
					{
						return byte.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(int)))
					{
						return int.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(uint)))
					{
						return uint.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(ushort)))
					{
						return ushort.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(string)))
					{
						return itemValue.ToString();
					}
					else if (type.Equals(typeof(System.Drawing.Color)))
					{
						return new ColorSpaceConverter().HexToColor(
							itemValue.ToString());
					}
					else if (type.Equals(typeof(float)))
					{
						return float.Parse(itemValue.ToString(), System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (type.Equals(typeof(double)))
					{
						return double.Parse(itemValue.ToString(), System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (type.Equals(typeof(long)))
					{
						return long.Parse(itemValue.ToString());
					}
					else if (type.Equals(typeof(string[])))
					{
						return itemValue.ToString().Split(',');
					}
				}
				catch
				{}
			}
            return defaultValue;
		}

		/// <summary>
		/// Sets a value for specified key in Setting.
		/// </summary>
		/// <param name="name">Category.</param>
		/// <param name="key">Key.</param>
		/// <param name="itemValue">Value.</param>
		public void SetItemValue(string name, string key, object itemValue)
		{
			// A null name, key or value leaves the store unchanged rather than storing an empty
			// entry.
			if (name == null || key == null || itemValue == null)
			{
				return;
			}
			string itemKey = name + "." + key;
			string value = "";
			if (itemValue is bool[])
			{
				bool[] arrBool = (bool[])itemValue;
				for (int i = 0; i < arrBool.Length; i++)
				{
					value = value + arrBool[i].ToString() + ",";
				}
				// The trailing comma is removed; an empty array stores "", which reads back as a
				// one-element array.
				if (value.Length > 0)
				{
					value = value.Remove(value.Length - 1, 1);
				}
			}
			else if (itemValue is System.Drawing.Color)
			{
				value = new ColorSpaceConverter().ColorToHex(
					(System.Drawing.Color)itemValue);
			}
			else if (itemValue is string[])
			{
				value = "";
				string[] arr = (string[])itemValue;
				foreach (string a in arr)
				{
					value = value + a + ",";
				}
				if (value.Length > 0)
				{
					value = value.Remove(value.Length - 1, 1);
				}
			}
			else
			{
				// Numbers are stored in the invariant culture, as GetItemValue reads them.
				value = Convert.ToString(itemValue, System.Globalization.CultureInfo.InvariantCulture);
			}
			// An existing key is overwritten, so each key holds only one value.
			if (settings.ContainsKey(itemKey))
			{
				settings[itemKey] = value;
			}
			else
			{
				settings.Add(itemKey, value);
			}
		}

		/// <summary>
		/// Gets a value for specified key from Setting.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="itemValue">Value.</param>
		/// <returns>True if the item has been found, false otherwise.</returns>
		private bool GetItem(string key, ref object itemValue)
		{
			if (settings.ContainsKey(key))
			{
				itemValue = settings[key];
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
