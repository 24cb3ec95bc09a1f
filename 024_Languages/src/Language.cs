/*
 * Loads a translation table from XML into groups of source-to-target phrase pairs, looks up
 * phrases in it, applies it to Windows Forms control trees, and writes it back as XML. The public
 * Load overloads open a reader and pass it to the private Load, which rebuilds the groups array
 * sorted by name. Translate relies on that order for its binary search, so Load must run before
 * Translate; until then every text comes back unchanged. GetLanguagePacks works apart from the
 * loaded table and reads only each file's Language attributes.
 */
using System ;
using System.IO;
using System.Collections ;
using System.Windows.Forms ;
using System.Xml ;

namespace Languages
{
	public sealed class Language
	{
		// xml elements
	    private const string XML_LANGUAGE = "Language" ;
		private const string XML_CODE     = "code" ;
		private const string XML_NAME     = "name" ;
        private const string XML_GROUP    = "Group" ;
		private const string XML_EQ       = "Eq" ;
		private const string XML_FROM     = "from" ;
		private const string XML_TO       = "to" ;

		private const string TEXT_OK       = "OK" ;
		private const string TEXT_CANCEL   = "Cancel" ;
		private const string TEXT_DEFAULTS = "Defaults" ;
		private const string TEXT_APPLY    = "Apply" ;
        private const string GROUP_COMMON  = "Common" ;

        /// <summary>
        /// Sorted by name after Load or Save, and a caller assigning it through Groups must keep
        /// that order for Translate to find anything. Null means nothing is loaded, and Translate
        /// then returns its input.
        /// </summary>
        private Group[] groups ;
        private string  langName = "" ;
        private string  langCode = "" ;

        public string LangName
        {
            set { langName = value ; }
            get { return langName  ; }
        }
        
        public string LangCode
        {
            set { langCode = value ; }
            get { return langCode  ; }
        }

        public Group[] Groups
        {
            set { groups = value ; }
            get { return groups  ; }
        }

        /// <summary>
        /// After Clear, Translate returns every text unchanged, while LangName and LangCode keep
        /// their values.
        /// </summary>
        public void Clear()
        {
            groups = null ;
        }
        
        public LanguagePack[] GetLanguagePacks(string path , string prefix )
        {
            return GetLanguagePacks(path , prefix , String.Empty , String.Empty ) ;
        }

        public LanguagePack[] GetLanguagePacks(string path , string prefix , string defaultLanguage , string defaultLanguageName )
        {
            // The match below is a case-insensitive substring test, so prefix "app" selects both
            // "App_de.xml" and "myapp.xml".
            prefix = prefix.ToLower() ;
            string[] filenames = Directory.GetFiles(path , "*.xml" ) ;
            // Sorting the paths fixes the order of the returned packs, and the default pack, when
            // added, comes after all of them.
            Array.Sort(filenames) ;
            ArrayList languages = new ArrayList() ;
            foreach (string f in filenames )
            {
				// does the file name contain the prefix?
				if (Path.GetFileName(f).ToLower().IndexOf(prefix.ToLower()) >= 0 )
				{	
                    XmlTextReader reader = null ;
                    // An unreadable or malformed file is skipped by the empty catch, and the
                    // finally closes the reader whether or not reading failed.
                    try
                    {
                        // reading only first node of xml file
                        reader = new XmlTextReader(f) ;
                        // Setting the resolver to null keeps the reader from fetching external
                        // DTDs or entities.
                        reader.XmlResolver = null ;
                        reader.WhitespaceHandling = WhitespaceHandling.None ;
                        while(reader.Read()) 
                        {
                            // Only the first Language element is read and the loop stops there, so
                            // the rest of the file is not parsed. A file without one adds no pack.
                            if ( reader.NodeType == XmlNodeType.Element && reader.Name == XML_LANGUAGE)
                            {
                                string code = reader.GetAttribute(XML_CODE) ;
                                string name = reader.GetAttribute(XML_NAME) ;
                                languages.Add(new LanguagePack(code , name , f)) ;
                                break ;
                            }
                        }
                    } 
                    catch {}
                    finally { if (reader != null) reader.Close() ; }
                }
            }
            // The default pack has an empty Path, which marks that it has no file. It is added
            // only when both its code and its name are non-empty.
            if ( defaultLanguage != String.Empty && defaultLanguageName != String.Empty )
            {
                languages.Add(new LanguagePack(defaultLanguage , defaultLanguageName , String.Empty)) ;
            }
            return (LanguagePack[])languages.ToArray(typeof(LanguagePack)) ;
        }        

		public void Load(string path)
		{
			try 
			{
				// A missing file returns without touching the loaded table, and any other failure
				// is swallowed here or in the private Load.
				if (!File.Exists(path)) return ;
				XmlTextReader reader = new XmlTextReader(path) ;
                this.Load(reader) ;
			} 
			catch 
            {
            }
		}

        public void Load(Stream stream)
        {
			try 
			{
				// A null stream or Stream.Null is treated like a missing file.
				if (stream == null || stream.Equals(Stream.Null)) return ;
				XmlTextReader reader = new XmlTextReader(stream) ;
                this.Load(reader) ;
			} 
			catch 
            {
            }
        }

        /// <summary>
        /// The whole file is rewritten. A failure is thrown on to the caller, and one partway can
        /// leave a truncated file.
        /// </summary>
        public void Save(string path , string name , string code )
        {
            XmlTextWriter writer = null ;
            try 
			{
                // Opening the writer creates or overwrites the file before anything is written.
                writer = new XmlTextWriter(path , System.Text.Encoding.UTF8) ;
                writer.Formatting = Formatting.Indented ;
                writer.WriteStartDocument() ;
                writer.WriteStartElement(XML_LANGUAGE) ;
                writer.WriteAttributeString(XML_NAME , name ) ;
                writer.WriteAttributeString(XML_CODE , code ) ;
                if (groups != null )
                {
                    // Save sorts groups and each Eqs array in place, so calling it also reorders
                    // the loaded table: groups end up sorted by name, and Eqs by From.
                    Array.Sort(groups) ;
                    foreach (Group group in groups)
                    {
                        writer.WriteStartElement(XML_GROUP) ;
                        writer.WriteAttributeString(XML_NAME , group.Name ) ;
                        // A group with null Eqs is written as an empty Group element.
                        if (group.Eqs != null )
                        {
                            Array.Sort(group.Eqs) ;
                            foreach (Eq eq in group.Eqs)
                            {
                                writer.WriteStartElement(XML_EQ) ;
                                writer.WriteAttributeString(XML_FROM , eq.From ) ;
                                writer.WriteAttributeString(XML_TO , eq.To ) ;
                                writer.WriteEndElement() ;
                            }
                        }
                        writer.WriteEndElement() ;
                    }
                }
                writer.WriteEndDocument() ;
            } 
			catch 
            {
                // The rethrow passes the error on, and the finally still closes the writer.
                throw ;
            }
            finally
            {
                if (writer != null ) writer.Close() ;
            }
        }

		public void Translate(Control ctrl , string group )
		{
			// The captions OK, Cancel, Defaults and Apply are looked up in the Common group
			// instead of the given one, so these shared buttons need only one entry.
			if (ctrl.Text == TEXT_OK || ctrl.Text == TEXT_CANCEL || ctrl.Text == TEXT_DEFAULTS || ctrl.Text == TEXT_APPLY ) 
                ctrl.Text = this.Translate(ctrl.Text , GROUP_COMMON ) ;
			else 
				ctrl.Text = this.Translate(ctrl.Text , group ) ;

            // Children are translated with the same group, so one call on a form handles the whole
            // form.
            foreach (Control child in ctrl.Controls)
			{
				this.Translate(child , group) ;
			}
			if (ctrl is System.Windows.Forms.ComboBox) 
			{			
				System.Windows.Forms.ComboBox combo = (System.Windows.Forms.ComboBox) ctrl ;
				
				// Items are rebuilt only when the first item is a string. Any non-string items
				// further on are kept as they are.
				if ( combo.Items.Count == 0 || !(combo.Items[0] is string) ) return ;
				combo.BeginUpdate() ;
				// Clearing the items resets the selection, so the index is saved here and restored
				// afterwards. BeginUpdate and EndUpdate stop redrawing during the rebuild.
				int comboSelIndex = combo.SelectedIndex ;
                ArrayList list = new ArrayList() ;
				foreach (object item in combo.Items)
				{
					if (item is string)
                        list.Add(this.Translate((string)item , group)) ;
					else
						list.Add(item) ;
				}
				combo.Items.Clear() ;
                combo.Items.AddRange((object[])list.ToArray(typeof(object))) ;
				combo.SelectedIndex = comboSelIndex ;
				combo.EndUpdate() ;
			} 
			else if (ctrl is System.Windows.Forms.ListView) 
			{			
				System.Windows.Forms.ListView list = (System.Windows.Forms.ListView) ctrl ;
				// Column headers are not in Controls, so the recursion above does not reach them.
				foreach (System.Windows.Forms.ColumnHeader header in list.Columns)
				{
					header.Text = this.Translate(header.Text , group) ;
				}
			} 
			else if (ctrl is System.Windows.Forms.TabControl)
			{
				System.Windows.Forms.TabControl tab = (System.Windows.Forms.TabControl) ctrl ;
				foreach (System.Windows.Forms.TabPage page in tab.TabPages)
				{
					page.Text = this.Translate(page.Text , group ) ;
				}
			}
		}

		public string Translate(string text , string group )
		{
			if (groups == null ) return text ;
            
            // A binary search only works on groups sorted by name. Load sorts the groups it reads,
            // and Save sorts them again. Passing a string works because Group.CompareTo
            // compares against obj.ToString().
            int gId = Array.BinarySearch(groups , group) ;
            // BinarySearch returns a negative value when no group has that name, and then the text
            // is returned unchanged.
            if (gId >= 0 && gId <  groups.Length) 
            {
                Eq[] eqs = groups[gId].Eqs ;
                int index = -1 ;
                // The lookup is a linear, case-sensitive exact match, and with duplicate From
                // values the first entry in array order wins. Example: with Eq "Cancel" ->
                // "Abbrechen" in the group, "Cancel" yields "Abbrechen", while "cancel" comes back
                // as is.
                for (int i = 0; i < eqs.Length; i++)
                {
                    if (eqs[i].From.Equals(text))
                    {
                        index = i ;
                        break ;
                    }
                }
                if (index >= 0) return eqs[index].To ;
            }
			return text ;
		}        
        
        private void Load(XmlTextReader reader)
        {
			try 
			{
				reader.XmlResolver = null ;
				reader.WhitespaceHandling = WhitespaceHandling.None ;
				ArrayList list = new ArrayList() ;
				ArrayList eqList = new ArrayList() ;
                // groupName holds the name of the Group element opened last. Each Eq read since
                // the previous Group end tag is collected in eqList.
                string groupName = "" ;
				while (reader.Read()) 
				{
					if (reader.NodeType == XmlNodeType.Element) 
					{
					    if (reader.Name == XML_LANGUAGE ) 
					    {
							langName = reader.GetAttribute(XML_NAME) ;
							langCode = reader.GetAttribute(XML_CODE) ;						    
					    }
						if (reader.Name == XML_GROUP ) 
						{
							groupName = reader.GetAttribute(XML_NAME) ;
						}
						if (reader.Name == XML_EQ) 
						{
							Eq eq = new Eq(reader.GetAttribute(XML_FROM) , reader.GetAttribute(XML_TO) ) ;
							eqList.Add(eq) ;
						}
					}
					// On a Group end tag the collected Eqs become one Group, and eqList is emptied
					// for the next group.
					if (reader.NodeType == XmlNodeType.EndElement && reader.Name == XML_GROUP ) 
					{
						Group g = new Group( groupName , (Eq[])eqList.ToArray(typeof(Eq)) ) ;
						list.Add(g) ;
						eqList.Clear() ;
					}
				}
				// The new groups are sorted and assigned only after the whole document is read, so
				// a parse error leaves the previous groups in place, though langName and langCode
				// may already be replaced.
				Group[] loaded = (Group[])list.ToArray(typeof(Group)) ;
				Array.Sort(loaded) ;
				groups = loaded ;
			}
			catch 
			{
			}
			finally
			{
				// Closing the reader also closes the file or stream it was opened on.
				if (reader != null) reader.Close() ;
			}
        }
    }
}
