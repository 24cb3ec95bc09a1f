/*
 * Reads and writes the album metadata file kept in the directory given at construction. Load
 * resets the editable fields to defaults, then scans every element of the file, matching each
 * element name to a field and taking the value from its "value" attribute. SaveChanges writes all
 * eight fields back as child elements of one root element, in the same attribute form. Both
 * methods show any error through MainClass.Msg and swallow it. Only Load reports success, as its
 * bool result.
 */
using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	public sealed class AlbumInfo : IInfoProvider
	{
		/// <summary>
		/// The file name is joined to the album directory with a backslash in both Load and
		/// SaveChanges.
		/// </summary>
		public const string FILE_ALBUM = "Album.xml";
		
		private const string XML_NAME = "Album";
		private const string XML_CAPTION = "Caption";
		private const string XML_AUTHOR = "Author";
		private const string XML_DATE = "Date";
		private const string XML_DESCRIPTION = "Description";
		private const string XML_MASKTYPE = "MaskType";
		private const string XML_SPECIFIC_PREVIEW = "SpecificPreview";
		private const string XML_MASKFILE = "MaskFile";
		private const string XML_PREVIEWFILE = "PreviewFile";
		/// <summary>
		/// Every element keeps its data in an attribute of this name rather than in text content,
		/// so Load reads attributes only.
		/// </summary>
		private const string XML_VALUE = "value";
		
		private string path = "";
		private string caption = "";
		private string author = "";
		/// <summary>
		/// Only Load sets this to true, and only when it meets a Date element, yet SaveChanges
		/// writes the date whatever this holds.
		/// </summary>
		private bool hasDate = false;
		/// <summary>
		/// Load does not reset this field, so a file without a Date element leaves the earlier
		/// value in place with hasDate false.
		/// </summary>
		private DateTime date = DateTime.Now;
		private string description = "";
		private MaskType maskType = MaskType.None;
		private bool specificPreview = false;
		private string maskFile = "";
		private string previewFile = "";
		
		/// <summary>
		/// Stays MinValue until Load finds the file; it is set before parsing, so it is kept even
		/// when parsing then fails.
		/// </summary>
		private DateTime lastWriteTime = DateTime.MinValue;
		
		#region properties
		public string Path
		{
			get
			{
				return this.path;
			}
		}
		
		public string Caption
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
			}
		}
		
		public string Author
		{
			get
			{
				return this.author;
			}
			set
			{
				this.author = value;
			}
		}
		
		public bool HasDate
		{
			get
			{
				return this.hasDate;
			}
			set
			{
				this.hasDate = value;
			}
		}
		
		public DateTime Date
		{
			get
			{
				return this.date;
			}
			set
			{
				this.date = value;
			}
		}
		
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}
		
		public MaskType MaskType
		{
			get
			{
				return this.maskType;
			}
			set
			{
				this.maskType = value;
			}
		}
		
		public bool SpecificPreview
		{
			get
			{
				return this.specificPreview;
			}
			set
			{
				this.specificPreview = value;
			}
		}
		
		public string MaskFile
		{
			set
			{
				this.maskFile = value;
			}
			get
			{
				return this.maskFile;
			}
		}
		
		public string PreviewFile
		{
			set
			{
				this.previewFile = value;
			}
			get
			{
				return this.previewFile;
			}
		}

		public DateTime LastWriteTime
		{
			get
			{
				return this.lastWriteTime;
			}
		}
		#endregion properties
		
		public AlbumInfo(string path)
		{
			this.path = path;
		}
		
		/// <summary>
		/// Returns false with fields at defaults and no message when the file is absent; on a parse
		/// error it shows the message, and fields read before the bad element keep their values.
		/// </summary>
		public bool Load()
		{
			this.caption = "";
			this.author = "";
			this.hasDate = false;
			this.description = "";
			this.maskType = MaskType.None;
			this.specificPreview = false;
			this.maskFile = "";
			this.previewFile = "";

			XmlTextReader reader = null;
			try
			{
				string filename = this.path + "\\" + FILE_ALBUM;
				if (!File.Exists(filename))
				{
					return false;
				}
				this.lastWriteTime = File.GetLastWriteTime(filename);
				
				reader = new XmlTextReader(filename);
				// A null resolver stops the reader from fetching external resources such as DTDs.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				
				while(reader.Read()) 
				{
					if(reader.NodeType == XmlNodeType.Element) 
					{
						// Names are matched at any depth. The root "Album" is not a case, so it is
						// ignored, and a repeated element overwrites the earlier value.
						switch(reader.Name)
						{
							case XML_CAPTION:
								// GetAttribute returns null when the attribute is missing, so the
								// field can become null.
								this.caption = reader.GetAttribute(XML_VALUE);
								break;
							case XML_AUTHOR:
								this.author = reader.GetAttribute(XML_VALUE);
								break;
							case XML_DATE:
								this.hasDate = true;
								// Parse throws on a missing or unreadable value; the catch below
								// then ends the load.
								this.date = DateTime.Parse(reader.GetAttribute(XML_VALUE));
								break;
							case XML_DESCRIPTION:
								this.description = reader.GetAttribute(XML_VALUE);
								break;
							case XML_MASKTYPE:
								// The stored unsigned number is cast straight to the enum, e.g.
								// "2" becomes (MaskType)2.
								this.maskType = (MaskType)uint.Parse(reader.GetAttribute(XML_VALUE));
								break;
							case XML_SPECIFIC_PREVIEW:
								// bool.Parse accepts "True"/"False" in any case, which matches
								// what bool.ToString writes in SaveChanges.
								this.specificPreview = bool.Parse(reader.GetAttribute(XML_VALUE));
								break;
							case XML_MASKFILE:
								this.maskFile = reader.GetAttribute(XML_VALUE);
								break;
							case XML_PREVIEWFILE:
								this.previewFile = reader.GetAttribute(XML_VALUE);
								break;
						}
					}
				}
				return true;
			}
			catch(Exception e)
			{
				MainClass.Msg.Show(this, e.Message, CommandInterface.MsgType.Error);
				return false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		
		/// <summary>
		/// Any failure is shown to the user but not returned, so callers cannot tell whether the
		/// save succeeded.
		/// </summary>
		public void SaveChanges()
		{
			XmlTextWriter writer = null;
			try
			{
				// Opening the writer on the path replaces any existing Album.xml.
				writer = new XmlTextWriter(path + "\\" + FILE_ALBUM, System.Text.Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement(XML_NAME);
				{
					writer.WriteStartElement(XML_CAPTION);
					writer.WriteAttributeString(XML_VALUE, caption);
					writer.WriteEndElement();
					
					writer.WriteStartElement(XML_AUTHOR);
					writer.WriteAttributeString(XML_VALUE, author);
					writer.WriteEndElement();

					writer.WriteStartElement(XML_DATE);
					// Only the short date of the current culture is written, so the time of day is
					// dropped; Load reads it back with DateTime.Parse under the current culture.
					writer.WriteAttributeString(XML_VALUE, date.ToShortDateString());
					writer.WriteEndElement();

					writer.WriteStartElement(XML_DESCRIPTION);
					writer.WriteAttributeString(XML_VALUE, description);
					writer.WriteEndElement();

					writer.WriteStartElement(XML_MASKTYPE);
					// Written as its unsigned number to match the uint.Parse in Load.
					writer.WriteAttributeString(XML_VALUE, Convert.ToString((uint)maskType));
					writer.WriteEndElement();

					writer.WriteStartElement(XML_SPECIFIC_PREVIEW);
					writer.WriteAttributeString(XML_VALUE, specificPreview.ToString());
					writer.WriteEndElement();

					writer.WriteStartElement(XML_MASKFILE);
					writer.WriteAttributeString(XML_VALUE, maskFile);
					writer.WriteEndElement();

					writer.WriteStartElement(XML_PREVIEWFILE);
					writer.WriteAttributeString(XML_VALUE, previewFile);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch(Exception e)
			{
				MainClass.Msg.Show(this, e.Message, CommandInterface.MsgType.Error);
			}
			finally
			{
				if (writer != null)
				{
					// Closing flushes the buffered XML to disk and releases the file even after an
					// error.
					writer.Close();
				}
			}
		}
	}
}
