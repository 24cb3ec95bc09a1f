/*
 * Keeps settings as flat string pairs in a Hashtable keyed "name.key". Load fills the table from
 * the name and value attributes of Item elements in an XML file, and Save writes every pair back
 * under a Settings root; both swallow all errors. SetItemValue turns a value into a string (comma
 * lists for bool[] and string[], hex for Color, ToString otherwise). GetItemValue parses that
 * string back to the requested type and falls back to the given default.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using CommandInterface;
using System.Collections;

namespace ImagingShop {
	/// <summary>
	/// Summary description for Settings.
	/// </summary>
	public sealed class Settings {
		/// <summary>
		/// After Load or SetItemValue every value held here is a string.
		/// </summary>
		private Hashtable settings = new Hashtable();

		#region XML
		private const string XML_NAME = "Settings";
		private const string XML_ITEM = "Item";
		private const string XML_NAME_ = "name";
		private const string XML_VALUE = "value";

		/// <summary>
		/// A missing file leaves the table unchanged; otherwise items are added to what is already
		/// there.
		/// </summary>
		public void Load(string path) {
			// check file existence
			if (!File.Exists(path))
				return;

			XmlTextReader xtr = null;
			
			// A name already present, from the file or from earlier, or a missing name attribute
			// makes Add throw; the catch then ends reading and keeps the items read so far.
			try {
				xtr = new XmlTextReader(path);
				// A null resolver stops the reader from fetching external resources such as DTDs.
				xtr.XmlResolver = null;
				xtr.WhitespaceHandling = WhitespaceHandling.None;

				while (xtr.Read()) {
					if (xtr.NodeType == XmlNodeType.Element && xtr.Name == XML_ITEM)
						settings.Add(xtr.GetAttribute(XML_NAME_), xtr.GetAttribute(XML_VALUE));
				} //while
			} catch {
			} finally {
				if (xtr != null) {
					xtr.Close();
				} //if
			} //finally
		} //Load

		public void Save(string path) {
			XmlTextWriter xtw = null;

			// Creating the writer replaces any existing file at path; errors are swallowed, so the
			// caller gets no sign of a failed save.
			try {
				// init
				xtw = new XmlTextWriter(path, Encoding.UTF8);
				xtw.Formatting = Formatting.Indented;
			
				// write
				xtw.WriteStartDocument();
				xtw.WriteStartElement(XML_NAME);

				// save
				foreach(object key in settings.Keys) {
					// Each pair becomes one Item element with name and value attributes, written
					// in Hashtable enumeration order.
					xtw.WriteStartElement(XML_ITEM);
					xtw.WriteAttributeString(XML_NAME_, key.ToString());
                    xtw.WriteAttributeString(XML_VALUE, settings[key].ToString());
					xtw.WriteEndElement();
				} //for t
        
				// close document	
				xtw.WriteEndElement();
				xtw.WriteEndDocument();
		
			} catch {
			} finally {
				if (xtw != null) {
					xtw.Close();
				} //if
			} //finally
		} //Save
		#endregion


		public object GetItemValue(string name, string key, Type type, object defaultValue) {
			object itemValue = null;

			// Example: name "View" with key "Size" looks up "View.Size".
			if (GetItem(name + "." + key, out itemValue)) {
				try {
					// Numeric types are parsed with the current culture, so a value round-trips
					// only under the culture that wrote it.
					if      (type.Equals(typeof(bool))) return bool.Parse(itemValue.ToString());
					else if (type.Equals(typeof(bool[]))) {
                        // "True,False,True" gives {true, false, true}; an empty string splits into
                        // one empty item, which bool.Parse rejects, so the default is returned.
                        string[] bs = itemValue.ToString().Split(new char[] {','});
                        bool[] bb = new bool[bs.Length];

					    for (int t = 0; t < bs.Length; t ++)
                            bb[t] = bool.Parse(bs[t]);

                        return bb;
					} //else
                    else if (type.Equals(typeof(byte))) return byte.Parse(itemValue.ToString());
					else if (type.Equals(typeof(int))) return int.Parse(itemValue.ToString());
					else if (type.Equals(typeof(uint))) return uint.Parse(itemValue.ToString());
					else if (type.Equals(typeof(ushort))) return ushort.Parse(itemValue.ToString());
					else if (type.Equals(typeof(string))) return itemValue.ToString();
                    else if (type.Equals(typeof(Color))) return new ColorSpaceConverter().HexToColor(itemValue.ToString());
					else if (type.Equals(typeof(float))) return float.Parse(itemValue.ToString());
					else if (type.Equals(typeof(double))) return double.Parse(itemValue.ToString());
					else if (type.Equals(typeof(long))) return long.Parse(itemValue.ToString());
                    else if (type.Equals(typeof(string[]))) return itemValue.ToString().Split(new char[] {','});
				} catch {
				} //try
			} //if

			// Reached when the key is missing, when parsing threw, or when the type matches none
			// of the listed ones, such as an enum.
			return defaultValue;
		} //GetItemValue

		public void SetItemValue(string name, string key, object itemValue) {
			// A null argument makes the call do nothing and report nothing.
			if (name == null || key == null || itemValue == null)
				return;

			// An existing entry for itemName is replaced and a new one is added, so each itemName
			// holds one value.
			string itemName = name + "." + key;
			string value = "";

            if (itemValue is bool[]) {
                bool[] bs = (bool[])itemValue;

                for (int t = 0; t < bs.Length; t ++)
                    value += bs[t].ToString() + ",";
                
                // Drops the trailing comma; an empty bool[] leaves value empty, so Remove(-1, 1)
                // throws here.
                value = value.Remove(value.Length - 1, 1);
            } else if (itemValue is Color) {
                // Stored as hex and read back by GetItemValue through HexToColor.
                value = new ColorSpaceConverter().ColorToHex((Color) itemValue);
            } else if (itemValue is string[]) {
                value = "";

                // Items are not escaped: {"a,b"} is stored as "a,b" and reads back as {"a", "b"}.
                foreach (string str in (string[]) itemValue)
                    value += str + ",";

                if (value.Length > 0)
                    value = value.Remove(value.Length - 1, 1);
            } else {
                // Any other type is stored as its ToString text; an enum, for example, is stored
                // as its member name.
                value = itemValue.ToString();
            } //if

			// set
			if (settings.ContainsKey(itemName) == true)
				settings[itemName] = value;
			else
				settings.Add(itemName, value);
		} //SetItemValue

		/// <summary>
		/// Returns false with a null itemValue when the key is absent, so GetItemValue falls back
		/// to its default.
		/// </summary>
		private bool GetItem(string key, out object itemValue) {
			if (settings.ContainsKey(key) == true) {
				itemValue = settings[key];
				return true;
			} else {
				itemValue = null;
				return false;
			} //if
		} //GetItem
	} //Settings
} //ImagingShop
