using System;
using System.Security.AccessControl;
using CommandInterface;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Drawing.Imaging;
using Languages;

namespace Jitter
{
	#region Interface class

    /// <summary>
	/// Interface for plugin.
    /// </summary>
	public sealed class Jitter : PluginBase
	{
        #region Constants

        /// <summary>
        /// Working directory to embeded resource.
        /// </summary>
		private const string PATH_ICON = "Jitter.Icon.ico";

        /// <summary>
        /// Working directory to embeded resource (language file).
        /// </summary>
		private const string PATH_LANGUAGE_PREFIX = "Jitter.Language_";

		#endregion Constants

		#region Properties

        /// <summary>
        /// Gets a version interface.
        /// </summary>
		public override string InterfaceVersion
		{
			get
			{
				return "1.10";
			}
		}

        /// <summary>
        /// Gets a category name (e.g. "Filters").
        /// </summary>
		public override string Category
		{
			get
			{
				return "Deformation";
			}
		}

        /// <summary>
        /// Gets a plugin name (canot by empty, unique).
        /// </summary>
		public override string Name
		{
			get
			{
				return "Jitter";
			}
		}

        /// <summary>
        /// Gets a description of plugin.
        /// </summary>
		public override string Description
		{
			get
			{
				return "Move image pixels by the specified offset";
			}
		}

        /// <summary>
        /// Gets a icon of plugin.
        /// </summary>
		public override Icon Icon
		{
			get
			{
				// A new Icon is created from the embedded resource on every call.
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_ICON));
			}
		}

        /// <summary>
        /// Gets a group name (commands in group are exclusive).
        /// </summary>
		public override string GroupName
		{
			get
			{
				return "Jitter";
			}
		}

        /// <summary>
        /// Gets if commands that implements this plugin form can preview.
        /// </summary>
		public override bool AllowPreview
		{
			get
			{
				return true;
			}
		}

        /// <summary>
        /// Gets if plugin form have about box form.
        /// </summary>
		public override bool AboutBox
		{
			get
			{
				return false;
			}
		}

		#endregion Properties

		#region Methods

        /// <summary>
        /// Creates form with about message.
        /// </summary>
        /// <param name="language">Language of form.</param>
        /// <returns>Form with about message.</returns>
		public override Form CreateAboutBox(Language language)
		{
			return null;
		}

		/// <summary>
		/// Creates the command with default settings.
		/// </summary>
		/// <param name="language">Language of form.</param>
		/// <returns>New command object.</returns>
		public override ImageCommand CreateCommand(Language language)
		{
			return new JitterCommand(language);
		}

        /// <summary>
        /// Gets a language file.
        /// </summary>
        /// <param name="code">Code of UI language.</param>
        /// <returns>XML stream or null.</returns>
		public override Stream GetLanguageStream(string code)
		{
			// A code of "en" looks for "Jitter.Language_en.xml". The result is null when no such
			// resource is embedded.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_LANGUAGE_PREFIX + code + ".xml");
		}

		#endregion Methods
	}

	#endregion Interface file

	#region Command

    /// <summary>
    /// Moves image pixels by the specified offset.
    /// </summary>
	public sealed class JitterCommand : ImageCommandSingle
	{
		#region Constants

        /// <summary>
        /// Name of command.
        /// </summary>
		public const string NAME = "Jitter";

		#endregion Constants

        #region Variables

        /// <summary>
        /// Maximum offset.
        /// </summary>
        private ushort offset;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="language">Language for message.</param>
        /// <param name="offset">Maximum offset.</param>
		public JitterCommand(Language language, ushort offset)
			: base(language, SelectionSupport.Optional)
		{
			this.offset = offset;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="language">Language for message.</param>
		public JitterCommand(Language language)
			: base(language, SelectionSupport.Optional)
		{
			// The default preset sets the offset to 5 through SetValue.
			SetPreset(DefaultPreset);
		}

		#endregion Constructors

		#region Properties

        /// <summary>
        /// Gets name of command.
        /// </summary>
		public override string Name
		{
			get
			{
				return NAME;
			}
		}

        /// <summary>
        /// Gets name of command used on menu item.
        /// </summary>
		public override string Text
		{
			get
			{
				return TranslateText(NAME);
			}
		}

        /// <summary>
        /// Gets default values of properties.
        /// </summary>
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(new string[] {
						   "offset"}, new string[] {
						   "5"});
			}
		}

        /// <summary>
        /// Gets current values of properties.
        /// </summary>
		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(new string[] {
						   "offset"}, new string[] {
						   offset.ToString()});
			}
		}

		/// <summary>
		/// Gets is preset values will be remembered and used by new command when perform command from menu item.
		/// </summary>
		protected override bool RememberLastUsedPreset
		{
			get
			{
				// The last offset used is kept and given to the next command started from the
				// menu.
				return true;
			}
		}

        /// <summary>
        /// Gets or sets maximum offset.
        /// </summary>
        public ushort Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

		#endregion Properties

		#region Methods

        /// <summary>
        /// Gets clone of this command.
        /// </summary>
        /// <returns>New command object.</returns>
		public override object Clone()
		{
			// The copy keeps the current offset instead of the default preset.
			JitterCommand newCommand = new JitterCommand(this.language, offset);
			// The selection is cloned so the copy does not share it with this command.
			newCommand.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			return newCommand;
		}

        /// <summary>
        /// Creates control for this command.
        /// </summary>
        /// <param name="commandCtrl">Returns a control or null.</param>
        /// <returns>true - has control, false - doesn't have control (command will perform at once).</returns>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new JitterCommandControl(this, language);
			return true;
		}

        /// <summary>
        /// Creates a job to perform.
        /// </summary>
        /// <returns>Job object.</returns>
		public override BitmapJobSingle CreateJob()
		{
			return new JitterJob(language);
		}

		/// <summary>
		/// Sets a new value of properties.
		/// </summary>
		/// <param name="name">Name of property.</param>
		/// <param name="val">New value of property.</param>
		public override void SetValue(string name, string val)
		{
			if(name == "offset")
			{
				// Throws for text that is not a whole number between 0 and 65535. Names other than
				// "offset" are ignored.
				offset = ushort.Parse(val);
			}
		}

		#endregion Methods
	}

	#endregion Command

	#region Job

    /// <summary>
    /// Job to perform command.
    /// </summary>
	public sealed class JitterJob : BitmapJobSingle
	{
		#region Constants

        /// <summary>
        /// Class name (for translator).
        /// </summary>
		private const string CLASS_NAME = "JitterJob";

		#endregion Constants

		#region Variables

        /// <summary>
        /// Language for messages.
        /// </summary>
		private Language language;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// Initializes a class instance.
		/// </summary>
        /// <param name="language">Language for messages.</param>
		public JitterJob(Language language)
		{
            this.language = language;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Thread function for perform operation.
		/// </summary>
		/// <param name="bitmap">Image to apply a plugin command.</param>
		/// <param name="cmdImage">Command to execute.</param>
		/// <param name="boundingBox">Bounding box of selection.</param>
		public unsafe override void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			// Any other command type, or a missing bitmap, leaves the image untouched.
			if(bitmap == null || cmdImage == null || !(cmdImage is JitterCommand))
			{
				return;
			}

            JitterCommand command = (JitterCommand)cmdImage;

			// setup progress values
			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = language.Translate("Applying jitter...", CLASS_NAME);
			// Stop and progress are checked about 25 times per run. A 100x50 box gives 5000
			// pixels, so the check runs every 200 pixels. The minimum of 1 keeps the modulo from
			// dividing by zero when the box holds fewer than 25 pixels.
			int barCounter = Math.Max(spea.Total / 25, 1);
			PerformShowProgress();

            // prepare for image processing
            Rectangle rectAll = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// The output is a separate bitmap, so every pixel is read from the unchanged source.
			// Moved pixels can never be picked up a second time.
			Bitmap newBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppPArgb);
			BitmapData bmGet = bitmap.LockBits(rectAll, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
			BitmapData bmSet = newBitmap.LockBits(rectAll, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
			int stride = bmGet.Stride;
			int width = bmGet.Width;

			// compute offset tables
			int[] xOffset = null;
			int[] yOffset = null;
			// These tables turn pixel coordinates into byte offsets. They are indexed with any
			// coordinate in the bitmap, not only those in the box, so they must cover the whole
			// image.
			ComputeOffsets(bmGet, ref xOffset, ref yOffset);

			// process bitmap
			Random myRandom = new Random();
			int destX = -1, destY = -1;
			bool stopped = false;
			for(int y = boundingBox.Y; y < boundingBox.Bottom; y++)
			{
				for(int x = boundingBox.X; x < boundingBox.Right; x++)
				{
					// get destination point
					destX = x + myRandom.Next(-command.Offset, command.Offset);
					destY = y + myRandom.Next(-command.Offset, command.Offset);
					// Negative coordinates are mirrored and large ones wrap around. With a width
					// of 100, -3 becomes 3 and 102 becomes 2, so both tables are always indexed
					// inside the bitmap.
					destX = (destX < 0) ? -destX % bmSet.Width : destX % bmSet.Width;
					destY = (destY < 0) ? -destY % bmSet.Height : destY % bmSet.Height;

					// copy pixel
					byte* destPixel = (byte*)bmGet.Scan0 + yOffset[destY] + xOffset[destX];
					byte* ptrPixel = (byte*)bmSet.Scan0 + yOffset[y] + xOffset[x];
					// Bytes are B, G, R, A (32bpp PArgb); alpha is forced to fully opaque, whatever the source alpha was.
					ptrPixel[3] = 255;
					ptrPixel[2] = destPixel[2];
					ptrPixel[1] = destPixel[1];
					ptrPixel[0] = destPixel[0];

					// check escape job and update progress bar
					if(spea.Covered % barCounter == 0)
					{
						if(PerformCheckStop())
						{
							stopped = true;
							// This break only leaves the inner loop. The flag carries the stop to
							// the outer loop.
							break;
						}

						PerformShowProgress();
					}

					// update counter (only if not escaped)
					spea.Covered++;
				}

				if(stopped)
				{
					break;
				}
			}

			// Both bitmaps are unlocked before the swap, whether the loop finished or was stopped.
			bitmap.UnlockBits(bmGet);
			newBitmap.UnlockBits(bmSet);
			// The caller gets the new bitmap through the ref parameter. The old one is disposed
			// only after the reference has been replaced.
			Bitmap bmBad = bitmap;
			bitmap = newBitmap;
			bmBad.Dispose();
		}

		#endregion Methods
	}

	#endregion Job
}
