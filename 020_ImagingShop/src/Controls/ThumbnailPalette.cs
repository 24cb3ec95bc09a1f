/*
 * Keeps a named set of eight colors, with defaults taken from the current system colors, and
 * stores any number of such sets as XML in a file under the application data folder. Constructing
 * an instance always applies the defaults first; loading by name then overwrites only the colors
 * that the matching file entry supplies. LoadAll reads every stored set into new instances, and
 * SaveAll rewrites the whole file from an array of them. Both go through ParseColorNode and
 * WriteColorNode, which map one Color element to one field. The file operations use no instance
 * state except Path, so any instance can call them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CommandInterface;

namespace ImagingShop.Controls {
    public sealed class ThumbnailPalette : ICloneable {
		public const string FILENAME = "Palettes.xml";
		public const string XML_DEFAULTPALETTE = "DefaultPalette";
		public const string XML_ATTR_NAME = "name";

		/// <summary>
		/// SetDefault gives this name, and SaveAll skips every palette whose name equals it exactly
		/// (case-sensitive), so the default set is never written and always comes from system
		/// colors.
		/// </summary>
		private const string NAME_DEFAULT = "Default";

		/// <summary>
		/// The file has the shape &lt;Palettes&gt;&lt;Palette name="..."&gt;&lt;Color type="..."
		/// value="..."/&gt;...&lt;/Palette&gt;&lt;/Palettes&gt;, and value holds the string
		/// produced by ColorSpaceConverter.ColorToHex.
		/// </summary>
		private const string XML_NAME_PALETTES = "Palettes";
		private const string XML_NAME_PALETTE = "Palette";
		private const string XML_NAME_COLOR = "Color";
		private const string XML_ATTR_TYPE = "type";
		private const string XML_ATTR_VALUE = "value";

		/// <summary>
		/// ParseColorNode maps each of these type values to one color field and ignores any other
		/// value.
		/// </summary>
		private const string XML_VALUE_BACKGROUND = "Background";
		private const string XML_VALUE_DARKDARK = "DarkDark";
		private const string XML_VALUE_DARK = "Dark";
		private const string XML_VALUE_NORMAL = "Normal";
		private const string XML_VALUE_LIGHT = "Light";
		private const string XML_VALUE_HIGHLIGHT = "Highlight";
		private const string XML_VALUE_TEXT = "Text";
		private const string XML_VALUE_HIGHLIGHTTEXT = "HighlightText";

		// ################################################################
		//
		// Attributes
		//
		// ################################################################

		private string name;
		private Color colBackground;
		private Color colDarkDark;
		private Color colDark;
		private Color colNormal;
		private Color colLight;
		private Color colHighligh;
		private Color colText;
		private Color colHighlightText;

		// ################################################################
		//
		// Properties
		//
		// ################################################################

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public Color Background {
			get {
				return colBackground;
			}
			set {
				colBackground = value;
			}
		}

		public Color DarkDark {
			get {
				return colDarkDark;
			}
			set {
				colDarkDark = value;
			}
		}

		public Color Dark {
			get {
				return colDark;
			}
			set {
				colDark = value;
			}
		}

		public Color Normal {
			get {
				return colNormal;
			}
			set {
				colNormal = value;
			}
		}

		public Color Light {
			get {
				return colLight;
			}
			set {
				colLight = value;
			}
		}

		public Color Highlight {
			get {
				return colHighligh;
			}
			set {
				colHighligh = value;
			}
		}

		public Color Text {
			get {
				return colText;
			}
			set {
				colText = value;
			}
		}

		public Color HighlightText {
			get {
				return colHighlightText;
			}
			set {
                colHighlightText = value;
			}
		}

		/// <summary>
		/// FILENAME is joined to the folder string with no separator added, so that string needs
		/// its own trailing separator for the file to land inside the folder.
		/// </summary>
		private string Path {
			get {
				return MainClass.ApplicationInfo.GetApplicationDataPath(true) + FILENAME;
			}
		}

		// ################################################################
		//
		// Constructors & Destructors
		//
		// ################################################################
	
		public ThumbnailPalette() {
			// Set default values...
			this.SetDefault();
		}

		/// <summary>
		/// When load is true, the name changes only if a matching palette is found; for example,
		/// new ThumbnailPalette("Sepia", true) with no file or no such entry keeps the name
		/// "Default" and the system colors.
		/// </summary>
		public ThumbnailPalette(string name, bool load) : this() {
			if (load) {
				this.Load(name);
			} else {
				this.name = name;
			}
		}

		// ################################################################
		//
		// Load & Save
		//
		// ################################################################

		public ThumbnailPalette[] LoadAll() {
		    // A missing file yields null rather than an empty array, and so does any read error,
		    // which also discards palettes already read.
		    if (!File.Exists(Path)) {
		        return null;
		    }
        
		    XmlTextReader reader = null;
		    ColorSpaceConverter converter = new ColorSpaceConverter();
		    ArrayList palettes = new ArrayList();
        
		    try {
		        reader = new XmlTextReader(this.Path);
		        // With DtdProcessing.Prohibit a DOCTYPE in the file throws, so the catch below
		        // returns null; with whitespace skipped, the reader only has to match element and
		        // end-element nodes.
		        reader.DtdProcessing = DtdProcessing.Prohibit;
		        reader.WhitespaceHandling = WhitespaceHandling.None;
          
		        while (reader.Read()) {
		            if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(ThumbnailPalette.XML_NAME_PALETTE)) {
		                // Each entry starts from the system defaults, so a Color element missing
		                // from the file leaves that color at its default, and the name is null if
		                // the attribute is absent.
		                ThumbnailPalette palette = new ThumbnailPalette();
		                palette.name = reader.GetAttribute(ThumbnailPalette.XML_ATTR_NAME);

		                // The reader advances until it reaches the </Palette> end tag or runs out
		                // of input; Color elements are parsed along the way and every other node
		                // is passed over.
		                while (!reader.NodeType.Equals(XmlNodeType.EndElement) || !reader.Name.Equals(ThumbnailPalette.XML_NAME_PALETTE)) {
		                    if (!reader.Read()) {
		                        break;
		                    } else if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(ThumbnailPalette.XML_NAME_COLOR)) {
		                        this.ParseColorNode(reader, converter, palette);
		                    }
		                }

		                palettes.Add(palette);
		            }
		        }
		    } catch {
		        return null;
		    } finally {
		        if (reader != null) {
		            reader.Close();
		        }
		    }

		    // The result keeps the order in which the palettes appear in the file.
		    return (ThumbnailPalette[]) palettes.ToArray(typeof(ThumbnailPalette));
		}

		public void SaveAll(ThumbnailPalette[] palettes) {
			string path = this.Path;
			// Data goes to this side file first, so the existing file is left unchanged until
			// writing has succeeded.
			string tempPath = path + ".tmp";

			XmlTextWriter writer = null;
			ColorSpaceConverter converter = new ColorSpaceConverter();

			try {
				// The palettes are written to a temporary file that then replaces the old one;
				// errors are passed on to the caller.
				writer = new XmlTextWriter(tempPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				
				writer.WriteStartElement(ThumbnailPalette.XML_NAME_PALETTES);

				foreach (ThumbnailPalette palette in palettes) {
					// El bueno no se guarda...
					if (ThumbnailPalette.NAME_DEFAULT.Equals(palette.name)) {
						continue;
					}

					// Every saved palette gets a name attribute and all eight Color elements;
					// reading matches on the type attribute, so their order does not matter.
					writer.WriteStartElement(ThumbnailPalette.XML_NAME_PALETTE);
					writer.WriteAttributeString(ThumbnailPalette.XML_ATTR_NAME, palette.name);

					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_BACKGROUND, palette.colBackground);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_DARKDARK, palette.colDarkDark);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_DARK, palette.colDark);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_NORMAL, palette.colNormal);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_LIGHT, palette.colLight);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_HIGHLIGHT, palette.colHighligh);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_TEXT, palette.colText);
					this.WriteColorNode(writer, converter, ThumbnailPalette.XML_VALUE_HIGHLIGHTTEXT, palette.colHighlightText);

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
				writer.WriteEndDocument();
				// Closing and clearing the writer releases the handle on the temporary file before
				// it is replaced or moved, and stops catch and finally from closing it a second
				// time.
				writer.Close();
				writer = null;

				// File.Replace needs an existing destination, so the first save moves the file
				// instead; the null backup argument means no backup copy is kept.
				if (File.Exists(path)) {
					File.Replace(tempPath, path, null);
				} else {
					File.Move(tempPath, path);
				}
			} catch {
				// On any failure the writer is closed so the partial temporary file can be
				// deleted, and the exception is rethrown to the caller.
				if (writer != null) {
					writer.Close();
					writer = null;
				}
				if (File.Exists(tempPath)) {
					File.Delete(tempPath);
				}
				throw;
			} finally {
				if (writer != null) {
					writer.Close();
				}
			}
		}

		// ################################################################
		//
		// Implementation
		//
		// ################################################################

		private void SetDefault() {
			this.name = NAME_DEFAULT;
			this.colBackground = SystemColors.Window;
			this.colDarkDark = SystemColors.ControlDarkDark;
			this.colDark = SystemColors.ControlDark;
			this.colNormal = SystemColors.Control;
			// Light takes ControlLightLight, not ControlLight.
			this.colLight = SystemColors.ControlLightLight;
			this.colHighligh = SystemColors.Highlight;
            this.colText = SystemColors.ControlText;
            this.colHighlightText = SystemColors.HighlightText;
		}

		/// <summary>
		/// Takes the first Palette element whose name attribute equals name; with no file or no
		/// match this instance is left as it was. Any exception ends the search silently, including
		/// an entry without a name attribute, whose null name throws at the Equals call, so a
		/// palette that fails midway keeps the colors read up to that point.
		/// </summary>
		private void Load(string name) {
		    if (!File.Exists(Path)) {
		        return;
		    }
        
		    XmlTextReader reader = null;
		    ColorSpaceConverter converter = new ColorSpaceConverter();

		    try {
		        reader = new XmlTextReader(Path);
		        reader.DtdProcessing = DtdProcessing.Prohibit;
		        reader.WhitespaceHandling = WhitespaceHandling.None;
          
		        while (reader.Read()) {
		            if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(ThumbnailPalette.XML_NAME_PALETTE)) {
		                string _name = reader.GetAttribute(ThumbnailPalette.XML_ATTR_NAME);

		                if (_name.Equals(name)) {
		                    // Palette found!

		                    this.name = _name;

		                    while (!reader.NodeType.Equals(XmlNodeType.EndElement) || !reader.Name.Equals(ThumbnailPalette.XML_NAME_PALETTE)) {
		                        if (!reader.Read()) {
		                            break;
		                        } else if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(ThumbnailPalette.XML_NAME_COLOR)) {
		                            this.ParseColorNode(reader, converter, this);
		                        }
		                    }

		                    // Stops at the first match, so later entries with the same name are
		                    // never read.
		                    break;
		                }
		            }
		        }
		    } catch {
		    } finally {
		        if (reader != null) {
		            reader.Close();
		        }
		    }
		}

		/// <summary>
		/// The value is converted before the type is checked, so a value that HexToColor cannot
		/// handle throws to the caller's catch even when the type is unknown. A missing type is
		/// null, which matches no case, so the element is ignored. The target palette is passed in
		/// so LoadAll can fill new instances and Load can fill this one.
		/// </summary>
		private void ParseColorNode(XmlTextReader reader, ColorSpaceConverter converter, ThumbnailPalette pal) {
			string type = reader.GetAttribute(ThumbnailPalette.XML_ATTR_TYPE);
			Color col = converter.HexToColor(reader.GetAttribute(ThumbnailPalette.XML_ATTR_VALUE));

			switch (type) {
				case ThumbnailPalette.XML_VALUE_BACKGROUND: {
					pal.colBackground = col;
					break;
				} case ThumbnailPalette.XML_VALUE_DARKDARK: {
					pal.colDarkDark = col;
					break;
				} case ThumbnailPalette.XML_VALUE_DARK: {
					pal.colDark = col;
					break;
				} case ThumbnailPalette.XML_VALUE_NORMAL: {
					pal.colNormal = col;
					break;
				} case ThumbnailPalette.XML_VALUE_LIGHT: {
					pal.colLight = col;
					break;
				} case ThumbnailPalette.XML_VALUE_HIGHLIGHT: {
					pal.colHighligh = col;
					break;
				} case ThumbnailPalette.XML_VALUE_TEXT: {
					pal.colText = col;
					break;
                } case ThumbnailPalette.XML_VALUE_HIGHLIGHTTEXT: {
                    pal.colHighlightText = col;
                    break;
                }
			}
		}

		/// <summary>
		/// Writes one empty Color element whose value is the ColorToHex string for col.
		/// </summary>
		private void WriteColorNode(XmlTextWriter writer, ColorSpaceConverter converter, string type, Color col) {
			writer.WriteStartElement(ThumbnailPalette.XML_NAME_COLOR);
			writer.WriteAttributeString(ThumbnailPalette.XML_ATTR_TYPE, type);
			writer.WriteAttributeString(ThumbnailPalette.XML_ATTR_VALUE, converter.ColorToHex(col));
			writer.WriteEndElement();
		}

		/// <summary>
		/// Crea una copia.
		/// </summary>
		public object Clone() {
			// The constructor applies the defaults first, and every field is then overwritten;
			// Color is a value type, so the copy's colors are independent of this instance.
			ThumbnailPalette copy = new ThumbnailPalette();
			
			copy.name = this.name;
			copy.colBackground = this.colBackground;
			copy.colDarkDark = this.colDarkDark;
			copy.colDark = this.colDark;
			copy.colNormal = this.colNormal;
			copy.colLight = this.colLight;
			copy.colHighligh = this.colHighligh;
			copy.colText = this.colText;
            copy.colHighlightText = this.colHighlightText;
			
			return copy;
		}
	}
}
