using System;
using System.Collections;
using System.Xml;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// A script: a named list of commands run one after the other on each input file (batch) or
	/// on the image of a tab. Scripts are stored as XML, one element per image command in the
	/// form ImageCommand.ToXML writes and ImageCommandXML reads.
	/// </summary>
	public sealed class ScriptCommand : ICommand, ICommandFileItems
	{
		private const string CLASS_NAME = "ScriptCommand";
		private const string XML_SCRIPT = "Script";
		private const string XML_NAME = "name";
		private const string XML_DESCRIPTION = "description";
		private const string XML_CATEGORY = "category";

		private string name = "";
		private string description = "";
		private string category = "";
		private ICommand[] commands;

		private ICommandPerformer commandPerformer;
		private string[] inputFiles;
		private string currentDirectory = "";
		private string basePath = "";
		private bool rename;
		private bool conversion;
		private ConversionInfo conversionInfo;
		private bool delete;

		public string Text
		{
			get { return name.Length > 0 ? name : MainClass.Language.Translate("Script", CLASS_NAME); }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string Category
		{
			get { return category; }
			set { category = value; }
		}

		/// <summary>
		/// The steps in running order; null or empty for a script that only renames or converts.
		/// </summary>
		public ICommand[] Commands
		{
			get { return commands; }
			set { commands = value; }
		}

		public ICommandPerformer CommandPerformer
		{
			get { return commandPerformer; }
			set { commandPerformer = value; }
		}

		public string[] InputFiles
		{
			get { return inputFiles; }
			set { inputFiles = value; }
		}

		public string CurrentDirectory
		{
			get { return currentDirectory; }
			set { currentDirectory = value; }
		}

		public string BasePath
		{
			get { return basePath; }
			set { basePath = value; }
		}

		public bool Rename
		{
			get { return rename; }
			set { rename = value; }
		}

		public bool Conversion
		{
			get { return conversion; }
			set { conversion = value; }
		}

		public ConversionInfo ConversionInfo
		{
			get { return conversionInfo; }
			set { conversionInfo = value; }
		}

		public bool Delete
		{
			get { return delete; }
			set { delete = value; }
		}

		public ScriptCommand()
		{
			commands = new ICommand[0];
		}

		public ScriptCommand(ICommand[] commands)
		{
			this.commands = commands;
		}

		/// <summary>
		/// Reads a script file. Steps whose command is unknown here (a plug-in that is not
		/// installed) are left out; a file that is no script throws.
		/// </summary>
		public void Load(string path)
		{
			ArrayList steps = new ArrayList();
			ImageCommandXML commandXML = new ImageCommandXML();
			bool isScript = false;

			XmlTextReader reader = new XmlTextReader(path);
			try
			{
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;

					if (reader.Depth == 0)
					{
						if (reader.Name != XML_SCRIPT)
							throw new XmlException(path + ": no script");
						isScript = true;
						name = reader.GetAttribute(XML_NAME) ?? "";
						description = reader.GetAttribute(XML_DESCRIPTION) ?? "";
						category = reader.GetAttribute(XML_CATEGORY) ?? "";
					}
					else if (reader.Depth == 1)
					{
						ImageCommand cmd = commandXML.GetImageCommandFromXML(reader);
						if (cmd != null)
							steps.Add(cmd);
					}
				}
			}
			finally
			{
				reader.Close();
			}

			if (!isScript)
				throw new XmlException(path + ": no script");
			commands = (ICommand[])steps.ToArray(typeof(ICommand));
		}

		/// <summary>
		/// Writes the script with its image command steps.
		/// </summary>
		public void Save(string path)
		{
			XmlTextWriter writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
			try
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement(XML_SCRIPT);
				writer.WriteAttributeString(XML_NAME, name);
				writer.WriteAttributeString(XML_DESCRIPTION, description);
				writer.WriteAttributeString(XML_CATEGORY, category);
				if (commands != null)
				{
					foreach (ICommand cmd in commands)
					{
						if (cmd is ImageCommand)
							((ImageCommand)cmd).ToXML(writer);
					}
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				writer.Close();
			}
		}
	}
}
