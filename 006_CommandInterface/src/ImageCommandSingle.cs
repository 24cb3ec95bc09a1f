using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace CommandInterface
{
    #region ImageCommand abstract class

    /// <summary>
    /// Base abstract class for image commands.
    /// </summary>
    public abstract class ImageCommand : ICommand, ICommandFileItems, ICloneable
    {
        #region Constant fields

        /// <summary>
        /// Group name of image commands in Settings.
        /// </summary>
        public const string GROUP_IMAGE_COMMANDS = "ImageCommands";

        /// <summary>
        /// Name of last used preset.
        /// </summary>
        public const string LAST_PRESET_NAME = "last used";

        /// <summary>
        /// Symbolical name to use in presets for SelectionInfo.Name.
        /// </summary>
        public const string XML_SELECTION_NAME = "selectionName";

        /// <summary>
        /// Symbolical name to use in presets for SelectionInfo.Points.
        /// </summary>
        public const string XML_SELECTION_POINTS = "selectionPoints";

        /// <summary>
        /// Symbolical name to use in presets for SelectionInfo.Inverse.
        /// </summary>
        public const string XML_SELECTION_INVERSE = "selectionInverse";

        /// <summary>
        /// Symbolical name to use in presets for SelectionInfo.Opacity.
        /// </summary>
        public const string XML_SELECTION_OPACITY = "selectionOpacity";

        /// <summary>
        /// Presets file name.
        /// </summary>
        private const string FILE_PRESETS = "Presets.xml";

        /// <summary>
        /// Name of the root element in the presets file.
        /// </summary>
        private const string XML_PRESETS = "Presets";

        /// <summary>
        /// Name of command element in the presets file.
        /// </summary>
        private const string XML_COMMAND = "Command";

        /// <summary>
        /// Command name attribute in the presets file.
        /// </summary>
        private const string XML_COMMANDNAME = "commandName";

        /// <summary>
        /// Name of preset element in the presets file.
        /// </summary>
        private const string XML_PRESET = "Preset";

        /// <summary>
        /// Preset name attribute in the presets file.
        /// </summary>
        private const string XML_PRESETNAME = "presetName";

        #endregion

        #region Fields

        /// <summary>
        /// Selection support.
        /// </summary>
        protected SelectionSupport selectionSupport = SelectionSupport.None;

        /// <summary>
        /// Command performer.
        /// </summary>
        protected ICommandPerformer commandPerformer = null;

        /// <summary>
        /// Language.
        /// </summary>
        protected Languages.Language language = null;

        /// <summary>
        /// Supported presets.
        /// </summary>
        protected PresetCollection presets = new PresetCollection();

        /// <summary>
        /// Selection info.
        /// </summary>
        private SelectionInfo selectionInfo = new SelectionInfo();

        /// <summary>
        /// Curent directory. Can be empty string.
        /// </summary>
        private string currentDirectory = "";

        /// <summary>
        /// Base path. Can be empty string.
        /// </summary>
        private string basePath = "";

        /// <summary>
        /// Input image files.
        /// </summary>
        private string[] inputFiles = null;

        /// <summary>
        /// Input/output determines whether images are renamed.
        /// </summary>
        private bool rename = false;

        /// <summary>
        /// Input/output determines whether images are converted.
        /// </summary>
        private bool conversion = false;

        /// <summary>
        /// Input/output determines whether conversion info is set.
        /// </summary>
        private ConversionInfo conversionInfo = null;

        /// <summary>
        /// Input/output determines whether input images are deleted.
        /// </summary>
        private bool delete = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of this command.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the text of this command.
        /// </summary>
        public abstract string Text { get; }

        /// <summary>
        /// Gets the default preset of this command.
        /// </summary>
        public abstract Preset DefaultPreset { get; }

        /// <summary>
        /// Gets the current preset of this command.
        /// </summary>
        public abstract Preset CurrentPreset { get; }

        /// <summary>
        /// Gets the command performer in this command.
        /// </summary>
        public ICommandPerformer CommandPerformer
        {
            get { return commandPerformer; }
            set { commandPerformer = value; }
        }

        /// <summary>
        /// Gets the selection support.
        /// </summary>
        public SelectionSupport SelectionSupport
        {
            get { return selectionSupport; }
        }

        /// <summary>
        /// Gets default presets of this command.
        /// </summary>
        public PresetCollection Presets
        {
            get { return presets; }
        }

        /// <summary>
        /// Gets or sets the selection info.
        /// </summary>
        public SelectionInfo SelectionInfo
        {
            get { return selectionInfo; }
            set { selectionInfo = value; }
        }

        #region ICommandFileItems members

        /// <summary>
        /// Gets or sets the input image files.
        /// </summary>
        public string[] InputFiles
        {
            get { return inputFiles; }
            set { inputFiles = value; }
        }

        /// <summary>
        /// Gets or sets the current directory.
        /// </summary>
        public string CurrentDirectory
        {
            get { return currentDirectory; }
            set { currentDirectory = value; }
        }

        /// <summary>
        /// Gets or sets the base path.
        /// </summary>
        public string BasePath
        {
            get { return basePath; }
            set { basePath = value; }
        }

        /// <summary>
        /// Gets or sets whether to rename.
        /// </summary>
        public bool Rename
        {
            get { return rename; }
            set { rename = value; }
        }

        /// <summary>
        /// Gets or sets whether to convert.
        /// </summary>
        public bool Conversion
        {
            get { return conversion; }
            set { conversion = value; }
        }

        /// <summary>
        /// Gets or sets the conversion info.
        /// </summary>
        public ConversionInfo ConversionInfo
        {
            get { return conversionInfo; }
            set { conversionInfo = value; }
        }

        /// <summary>
        /// Gets or sets whether to delete input files.
        /// </summary>
        public bool Delete
        {
            get { return delete; }
            set { delete = value; }
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the ImageCommand class
        /// with a language and selection support.
        /// </summary>
        /// <param name="language">Language.</param>
        /// <param name="selectionSupport">Selection support.</param>
        public ImageCommand(Languages.Language language, SelectionSupport selectionSupport)
        {
            this.language = language;
            this.selectionSupport = selectionSupport;
        }

        /// <summary>
        /// Sets the command performer.
        /// </summary>
        /// <param name="commandPerformer">Command performer.</param>
        public void SetCommandPerformer(ICommandPerformer commandPerformer)
        {
            this.commandPerformer = commandPerformer;
        }

        /// <summary>
        /// Loads last used preset.
        /// </summary>
        public void LoadLastPreset()
        {
            // Presets are read from the file only when none are loaded yet; the "last used" preset
            // is then applied if one exists, whatever RememberLastUsedPreset says.
            if (presets == null || presets.Count == 0)
            {
                LoadPresets();
            }
            foreach (Preset preset in presets)
            {
                if (preset.Name.Equals(LAST_PRESET_NAME))
                {
                    SetPreset(preset);
                    break;
                }
            }
        }

        /// <summary>
        /// Loads presets for this command.
        /// </summary>
        public void LoadPresets()
        {
            presets.Clear();
            // The presets file lives in the application's startup folder and is shared by all
            // commands, each under its own Command element.
            string path = Path.Combine(Application.StartupPath, FILE_PRESETS);
            XmlTextReader reader = null;
            try
            {
                if (File.Exists(path))
                {
                    reader = new XmlTextReader(path);
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    while (reader.Read())
                    {
                        // Only the first Command element whose commandName equals this command's
                        // Name is read; the break stops the scan there.
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == XML_COMMAND && reader.GetAttribute(
                            XML_COMMANDNAME) == Name)
                        {
                            // Reading stops at the closing Command tag, so presets of other
                            // commands are not picked up.
                            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement ||
                                reader.Name != XML_COMMAND))
                            {
                                if (reader.NodeType == XmlNodeType.Element &&
                                    reader.Name == XML_PRESET)
                                {
                                    string presetName = "";
                                    ArrayList arrNames = new ArrayList();
                                    ArrayList arrValues = new ArrayList();
                                    // Every attribute except presetName becomes a name/value pair,
                                    // so a preset's settings are stored as attributes of the
                                    // Preset element.
                                    reader.MoveToFirstAttribute();
                                    do
                                    {
                                        if (reader.Name == XML_PRESETNAME)
                                        {
                                            presetName = reader.Value;
                                        }
                                        else
                                        {
                                            arrNames.Add(reader.Name);
                                            arrValues.Add(reader.Value);
                                        }
                                    }
                                    while (reader.MoveToNextAttribute());
                                    Preset preset = new Preset(presetName,
                                        (string[])arrNames.ToArray(typeof(string)),
                                        (string[])arrValues.ToArray(typeof(string)));
                                    presets.Add(preset);
                                }
                            }
                            break;
                        }
                    }
                }
                // Any error while reading is swallowed, leaving only the presets read so far; the
                // last used preset is applied only if this command remembers it.
                if (RememberLastUsedPreset)
                {
                    foreach (Preset preset in presets)
                    {
                        if (preset.Name.Equals(LAST_PRESET_NAME))
                        {
                            SetPreset(preset);
                            break;
                        }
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
        /// Saves presets for this command.
        /// </summary>
        public void SavePresets()
        {
            // This is the same collection object, not a copy, so the removal and addition below
            // also change presets in memory.
            PresetCollection newPresets = presets;
            string path = Path.Combine(Application.StartupPath, FILE_PRESETS);
            ArrayList arrCommandItems = new ArrayList();
            XmlTextReader reader = null;
            try
            {
                if (File.Exists(path))
                {
                    reader = new XmlTextReader(path);
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    while (reader.Read())
                    {
                        // The Command elements of all other commands are read back first, so
                        // rewriting the shared file keeps their presets.
                        if (reader.NodeType == XmlNodeType.Element &&
                            reader.Name == XML_COMMAND && reader.GetAttribute(
                            XML_COMMANDNAME) != Name)
                        {
                            string commandName = reader.GetAttribute(XML_COMMANDNAME);
                            PresetCollection commandPresets = new PresetCollection();
                            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement ||
                                reader.Name != XML_COMMAND))
                            {
                                if (reader.NodeType == XmlNodeType.Element &&
                                    reader.Name == XML_PRESET)
                                {
                                    string presetName = "";
                                    ArrayList arrNames = new ArrayList();
                                    ArrayList arrValues = new ArrayList();
                                    reader.MoveToFirstAttribute();
                                    do
                                    {
                                        if (reader.Name == XML_PRESETNAME)
                                        {
                                            presetName = reader.Value;
                                        }
                                        else
                                        {
                                            arrNames.Add(reader.Name);
                                            arrValues.Add(reader.Value);
                                        }
                                    }
                                    while (reader.MoveToNextAttribute());
                                    Preset preset = new Preset(presetName,
                                        (string[])arrNames.ToArray(typeof(string)),
                                        (string[])arrValues.ToArray(typeof(string)));
                                    commandPresets.Add(preset);
                                }
                            }
                            arrCommandItems.Add(new CommandItem(commandName, commandPresets));
                        }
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
            CommandItem commandItem = new CommandItem(Name, newPresets);
            // The old "last used" entry is removed only for commands that remember it. Otherwise a
            // preset with that name already in the collection stays, and the one added below joins
            // it.
            if (RememberLastUsedPreset)
            {
                for (int i = 0; i < commandItem.Presets.Count; i++)
                {
                    if (commandItem.Presets[i].Name.Equals(LAST_PRESET_NAME))
                    {
                        commandItem.Presets.RemoveAt(i);
                        break;
                    }
                }
            }
            // The current preset is renamed and added as "last used" on every save.
            Preset item = CurrentPreset;
            if (item != null) item.Name = LAST_PRESET_NAME;
            commandItem.Presets.Add(item);
            arrCommandItems.Add(commandItem);
            XmlTextWriter writer = null;
            try
            {
                // The whole shared file is rewritten; if writing fails part way the error is
                // swallowed and the file can be left incomplete.
                writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement(XML_PRESETS);
                foreach (CommandItem commandItem2 in arrCommandItems)
                {
                    // Commands with no presets are left out of the file entirely.
                    if (commandItem2.Presets.Count == 0)
                    {
                        continue;
                    }
                    writer.WriteStartElement(XML_COMMAND);
                    writer.WriteAttributeString(XML_COMMANDNAME, commandItem2.Name);
                    foreach (Preset preset in commandItem2.Presets)
                    {
                        writer.WriteStartElement(XML_PRESET);
                        writer.WriteAttributeString(XML_PRESETNAME, preset.Name);
                        for (int i = 0; i < preset.Names.Length; i++)
                        {
                            writer.WriteAttributeString(preset.Names[i],
                                preset.Values[i]);
                        }
                        writer.WriteEndElement();
                    }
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
        /// Sets the specified preset for this command.
        /// </summary>
        /// <param name="preset">Preset.</param>
        public void SetPreset(Preset preset)
        {
            // Names and Values are parallel arrays; a preset with mismatched lengths is ignored
            // entirely.
            if (preset == null || preset.Names == null || preset.Values == null ||
                preset.Names.Length != preset.Values.Length)
            {
                return;
            }
            for (int i = 0; i < preset.Names.Length; i++)
            {
                // Selection keys are handled here; every other key goes to the command's SetValue,
                // and a value it rejects is skipped so the rest of the preset still applies.
                switch (preset.Names[i])
                {
                    case XML_SELECTION_NAME:
                        selectionInfo.Name = preset.Values[i];
                        break;
                    case XML_SELECTION_POINTS:
                        selectionInfo.Points = preset.Values[i];
                        break;
                    case XML_SELECTION_INVERSE:
                        try
						{
							selectionInfo.Inverse = bool.Parse(preset.Values[i]);
						}
						catch
						{
							selectionInfo.Inverse = false;
						}
                        break;
                    case XML_SELECTION_OPACITY:
                        // Unlike the other cases this parse is not guarded, so an invalid opacity
                        // value throws out of SetPreset and the remaining pairs are not applied.
                        selectionInfo.Opacity = ushort.Parse(preset.Values[i]);
                        break;
                    default:
                        try
                        {
                            SetValue(preset.Names[i], preset.Values[i]);
                        }
                        catch
                        { }
                        break;
                }
            }
        }

        /// <summary>
        /// Saves this command to specified XML.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public void ToXML(XmlTextWriter writer)
        {
            // A command without a name (e.g. the perspective command) has no element to write.
            if (Name == null) return;
            writer.WriteStartElement(Name);
            Preset preset = CurrentPreset;
            if (preset != null)
            {
                for (int i = 0; i < preset.Names.Length; i++)
                {
                    writer.WriteAttributeString(preset.Names[i],
                        preset.Values[i]);
                }
            }
            // Selection attributes are written only when a selection name is set, using the same
            // attribute names that SetPreset reads.
            if (selectionInfo.Name != "")
            {
                writer.WriteAttributeString(XML_SELECTION_NAME,
                    selectionInfo.Name);
                writer.WriteAttributeString(XML_SELECTION_POINTS,
                    selectionInfo.Points);
                writer.WriteAttributeString(XML_SELECTION_INVERSE,
                    selectionInfo.Inverse.ToString());
                writer.WriteAttributeString(XML_SELECTION_OPACITY,
                    selectionInfo.Opacity.ToString());
            }
            writer.WriteEndElement();
        }

        #region ICloneable members

        /// <summary>
        /// Returns a copy of this command.
        /// </summary>
        /// <returns>Copy</returns>
        public abstract object Clone();

        #endregion

        #endregion

        #region Protected methods

        /// <summary>
        /// Translates the specified text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Translated text.</returns>
        protected string TranslateText(string text)
        {
            if (language == null)
            {
                return text;
            }
            return language.Translate(text, Name);
        }

        /// <summary>
        /// Returns the text of this command.
        /// </summary>
        /// <returns>Text.</returns>
        public override string ToString()
        {
            return this.Text;
        }

        #region Abstract methods

        /// <summary>
        /// Create a control for this command.
        /// Command must be an instance of a concrete class.
        /// </summary>
        /// <param name="commandCtrl">Command.</param>
        /// <returns>True for success, false otherwise.</returns>
        public abstract bool CreateControl(ref IImageCommandControl commandCtrl);

        /// <summary>
        /// Gets a value indicating whether the last used preset is remembered and
        /// reused. This value should be assigned specially to each command.
        /// </summary>
        protected abstract bool RememberLastUsedPreset { get; }

        /// <summary>
        /// Sets a name-value pair.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="val">Value.</param>
        public abstract void SetValue(string name, string val);

        #endregion

        #endregion
    }
    #endregion

    #region ImageCommandSingle abstract class

    /// <summary>
    /// Base abstract class for commands that change any number of images.
    /// </summary>
    public abstract class ImageCommandSingle : ImageCommand
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the ImageCommandSingle class.
        /// </summary>
        /// <param name="language">Language.</param>
        /// <param name="selectionSupport">Selection support.</param>
        public ImageCommandSingle(Languages.Language language,
            SelectionSupport selectionSupport) : base(language, selectionSupport)
        {
        }

        #endregion

        #region Protected methods

        #region Abstract methods

        /// <summary>
        /// Creates a bitmap job.
        /// </summary>
        /// <returns>Bitmap job.</returns>
        public abstract BitmapJobSingle CreateJob();

        #endregion

        #endregion
    }
}
#endregion
