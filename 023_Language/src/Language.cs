/*
 * Loads translation tables from XML language files and applies them to Windows Forms controls and
 * other objects. A file holds a Language element with name and code attributes. Inside it are
 * Group elements, each holding Eq elements that map a from text to a to text. Load parses a file
 * or stream into a sorted Group array whose groups hold sorted Eq arrays, so Translate can
 * binary-search first the group and then the Eq by its from text. Save writes the same shape back,
 * and GetLanguagePacks scans a folder for such files without loading their tables.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Text;

namespace Language {
	/// <summary>
	/// Holds one loaded language: its name, code and groups. While groups is null, either before
	/// any successful Load or after Clear, every lookup returns its input unchanged.
	/// </summary>
	public sealed class Language {
		#region Constants

		/// <summary>
		/// Element and attribute names of the XML format, the four button captions sent to the
		/// Common group, and that group's name.
		/// </summary>
		const string
			XML_LANGUAGE = "Language",
			XML_NAME = "name",
			XML_CODE = "code",
			XML_GROUP = "Group",
			XML_EQ = "Eq",
			XML_FROM = "from",
			XML_TO = "to",
			TEXT_OK = "OK",
			TEXT_CANCEL = "Cancel",
			TEXT_DEFAULTS = "Defaults",
			TEXT_APPLY = "Apply",
			GROUP_COMMON = "Common";

		#endregion

		#region Members

		string 
			langName = "",
			langCode = "";
		Group[] groups = null;

		#endregion

		#region Methods - Access

		public string LangName {
			get { return langName; }
		}

		public string LangCode {
			get { return langCode; }
		}

		public Group[] Groups {
			get { return groups; }
		}

		public void Clear() {
			groups = null;
		}

		/// <summary>
		/// Lists the xml files in path whose returned path contains prefix, ignoring case, in
		/// sorted path order. Each file is read only up to its first Language element, and that
		/// element's name attribute goes into the pack. Files that fail to parse or have no
		/// Language element are skipped silently.
		/// </summary>
		public LanguagePack[] GetLanguagePacks(string path, string prefix) {
			prefix = prefix.ToLower();

			string[] files = Directory.GetFiles(path, "*.xml");
			Array.Sort(files);

			ArrayList list = new ArrayList();

			foreach(string file in files) {
				if (file.ToLower().IndexOf(prefix.ToLower()) < 0)
					continue;

				XmlTextReader reader = null;
				
				try {
					reader = new XmlTextReader(file);
					// A null resolver keeps the reader from fetching external resources that the
					// file refers to.
					reader.XmlResolver = null;
					reader.WhitespaceHandling = WhitespaceHandling.Significant;
					
					while (reader.Read()) {
						if (reader.NodeType == XmlNodeType.Element &&
							reader.Name == XML_LANGUAGE) {

							string name = reader.GetAttribute(XML_NAME);
							list.Add(new LanguagePack(name, file));
							break;
						}
					}
				} 
				catch {}
				finally {
					if (reader != null) reader.Close();
				}
			}

			return (LanguagePack[])list.ToArray(typeof(LanguagePack));
		}

		/// <summary>
		/// A missing file or any error is ignored, leaving the current table in place; the inner
		/// Load closes the reader.
		/// </summary>
		public void Load(string path) {
			try {
				if (!File.Exists(path)) return;

				XmlTextReader reader = new XmlTextReader(path);
				
				Load(reader);
			} 
			catch {
			}
		}

		public void Load(Stream stream) {
			try {
				// Stream.Null carries no data, so it is treated like a null stream.
				if (stream == null || stream.Equals(Stream.Null)) return;

				XmlTextReader reader = new XmlTextReader(stream);
				
				Load(reader);
			} 
			catch {
			}

		}

		/// <summary>
		/// Reads the document in one pass. Eqs collect in eqList until a Group end tag packs them
		/// under the most recent Group name and empties the list. groups is replaced only after the
		/// whole read, so a parse error keeps the previous groups, although LangName and LangCode
		/// may already have changed.
		/// </summary>
		void Load(XmlTextReader reader) {
			try {
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.Significant;

				ArrayList groupList = new ArrayList();
				ArrayList eqList = new ArrayList();
				string groupName = "";

				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						if (reader.Name == XML_LANGUAGE) {
							langName = reader.GetAttribute(XML_NAME);
							langCode = reader.GetAttribute(XML_CODE);
						}
						if (reader.Name == XML_GROUP)
							groupName = reader.GetAttribute(XML_NAME);
						if (reader.Name == XML_EQ) {
							Eq eq = new Eq(
								reader.GetAttribute(XML_FROM),
								reader.GetAttribute(XML_TO));
							eqList.Add(eq);
						}
					}
					if (reader.NodeType == XmlNodeType.EndElement &&
						reader.Name == XML_GROUP) {

						Group group = new Group(groupName, (Eq[])eqList.ToArray(typeof(Eq)));
						// Translate searches the Eqs and the groups by halves, so both are sorted.
						Array.Sort(group.Eqs);
						groupList.Add(group);
						eqList.Clear();
					}
				}

				Group[] loaded = (Group[])groupList.ToArray(typeof(Group));
				Array.Sort(loaded);
				groups = loaded;
			} 
			catch {
			}
			finally {
				if (reader != null) reader.Close();
			}
		}

		/// <summary>
		/// Writes the current groups under the given name and code, not LangName and LangCode,
		/// sorting groups and their Eqs in place first. Errors reach the caller, but the writer is
		/// closed either way.
		/// </summary>
		public void Save(string path, string name, string code) {
			XmlTextWriter writer = null;
			
			try {
				writer = new XmlTextWriter(path, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				
				writer.WriteStartDocument();
				
				writer.WriteStartElement(XML_LANGUAGE);

				writer.WriteAttributeString(XML_NAME, name);
				writer.WriteAttributeString(XML_CODE, code);

				if (groups != null) {
					Array.Sort(groups);

					foreach(Group group in groups) {
						writer.WriteStartElement(XML_GROUP);
						writer.WriteAttributeString(XML_NAME, group.Name);

						if (group.Eqs != null) {
							Array.Sort(group.Eqs);

							foreach(Eq eq in group.Eqs) {
								writer.WriteStartElement(XML_EQ);
								
								writer.WriteAttributeString(XML_FROM, eq.From);
								writer.WriteAttributeString(XML_TO, eq.To);
								
								writer.WriteEndElement();
							}
						}
						
						writer.WriteEndElement();
					}
				}
				
				writer.WriteEndDocument();
			} 
			finally {
				if (writer != null) writer.Close();
			}
		}

		/// <summary>
		/// Walks the control tree depth-first. Each Text is looked up in group, except the four
		/// standard button captions, which are looked up in the Common group. Children are
		/// translated with the same group.
		/// </summary>
		public void Translate(Control ctrl, string group) {
			if (ctrl.Text == TEXT_OK || ctrl.Text == TEXT_CANCEL ||
				ctrl.Text == TEXT_DEFAULTS || ctrl.Text == TEXT_APPLY)
				ctrl.Text = Translate(ctrl.Text, GROUP_COMMON);
			else
				ctrl.Text = Translate(ctrl.Text, group);

			foreach(Control child in ctrl.Controls) Translate(child, group);

			if (ctrl is ComboBox) {
				ComboBox comboBox = (ComboBox)ctrl;
				
				// Items are rebuilt only when the first item is a string; later non-string items
				// are kept as they are.
				if (comboBox.Items.Count == 0 || !(comboBox.Items[0] is string))
					return;

				comboBox.BeginUpdate();
				// Clearing the items drops the selection, so the index is saved here and restored
				// after the rebuild.
				int index = comboBox.SelectedIndex;

				ArrayList list = new ArrayList();

				foreach(object obj in comboBox.Items)				
					if (obj is string) 
						list.Add(Translate((string)obj, group));
					else
						list.Add(obj);

				comboBox.Items.Clear();
				comboBox.Items.AddRange((object[])list.ToArray(typeof(object)));

				comboBox.SelectedIndex = index;
				comboBox.EndUpdate();
			}
			else if (ctrl is ListView) {
				ListView listView = (ListView)ctrl;

				foreach(ColumnHeader col in listView.Columns)
					col.Text = Translate(col.Text, group);
			}
			else if (ctrl is TabControl) {
				TabControl tabCtrl = (TabControl)ctrl;

				foreach(TabPage page in tabCtrl.TabPages)
					page.Text = Translate(page.Text, group);
			}
		}
		
		/// <summary>
		/// Translates the object before its children, recursing through TranslatableChildren; a
		/// null or empty array ends that branch.
		/// </summary>
		public void Translate(ITranslatable translatableObj) {
			translatableObj.Translate();

			ITranslatable[] children = translatableObj.TranslatableChildren;
			if (children != null && children.Length != 0) {
				foreach(ITranslatable child in children) Translate(child);
			}
		}

		/// <summary>
		/// Example: if the group "Main" is found at index 2 and its Eqs hold From "Open" with To
		/// "Ouvrir", Translate("Open", "Main") returns "Ouvrir". A missing group or text makes
		/// BinarySearch return a negative index, and the text comes back unchanged.
		/// </summary>
		public string Translate(string text, string group) {			
			if (groups == null) return text;
			
			int index = Array.BinarySearch(groups, group);
			
			if (index >= 0 && index < groups.Length) {			
				Eq[] eqs = groups[index].Eqs;			
				// BinarySearch compares each Eq with the string key through Eq.CompareTo, which
				// matches on From.
				index = Array.BinarySearch(eqs, text);
				
				if (index >= 0 && index < eqs.Length) return eqs[index].To;
			}
			
			return text;
		}

		#endregion
	}

	/// <summary>
	/// One translation pair, ordered by From alone, so the search matches on From and ignores To.
	/// </summary>
	public sealed class Eq : IComparable {
		private string
			from,
			to;

		public string From {
			get { return from; }
			set { from = value; }
		}

		public string To {
			get { return to; }
			set { to = value; }
		}

		public Eq(string from, string to) {
			this.from = from;
			this.to = to;
		}

		public int CompareTo(object obj) {
			if (obj is Eq) return from.CompareTo(((Eq)obj).from);
			// Comparing against a non-Eq by its ToString lets a plain string serve as the search
			// key; a null from throws here.
			return from.CompareTo(obj.ToString());
		}

		public override string ToString() {
			return from + " -> " + to;
		}
	}
	
	/// <summary>
	/// Implemented by objects that translate themselves; Language.Translate calls Translate on the
	/// object and then walks its TranslatableChildren.
	/// </summary>
	public interface ITranslatable {
		ITranslatable[] TranslatableChildren { get; }
		void Translate();
	}
}
