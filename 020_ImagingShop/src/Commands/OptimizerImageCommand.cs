/*
 * Holds the settings for an optimizer run: a quality level saved and restored through presets,
 * plus image data supplied at creation. Resolution, property items, input size and the job object
 * are fixed by the constructor and reachable only through read-only properties. The options
 * control and the job both receive the same OptimizerJob instance, so the command and job share
 * that state.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using System.IO;

using CommandInterface;

#endregion

namespace ImagingShop.Commands
{
	public sealed class OptimizerImageCommand : ImageCommandSingle
	{
		#region Variables

		/// <summary>
		/// Default quality, matching the value in DefaultPreset.
		/// </summary>
		private long quality = 65;

		private bool keepExif;
		private SizeF resolution;
		private PropertyItem[] propertyItems;
		private long inputSize;
		private OptimizerJob optimizerJob;

		// Save to file info
		private bool toFile;
		private string path = "";

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				// A null name is returned here, unlike the translated Text.
				return null;
			}
		}
		public override string Text
		{
			get
			{
				return MainClass.Language.Translate("Optimizer", "ImageCommands");
			}
		}
		public override Preset DefaultPreset
		{
			get
			{
				// Only quality is stored in presets; the other settings are not part of a preset.
				Preset preset = new Preset(new String[]{"quality"}, new String[]{"65"});
				return preset;
			}
		}
		public override Preset CurrentPreset
		{
			get
			{
				Preset preset = new Preset(new String[]{"quality"}, new String[]{this.quality.ToString()});
				return preset;
			}
		}
		/// <summary>
		/// Presets from the last run are kept between uses.
		/// </summary>
		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}
		public long Quality
		{
			get
			{
				return this.quality;
			}
			set
			{
				this.quality = value;
			}
		}
		public bool KeepExif
		{
			get
			{
				return keepExif;
			}
			set
			{
				keepExif = value;
			}
		}
		public SizeF Resolution
		{
			get
			{
				return resolution;
			}
		}
		public PropertyItem[] PropertyItems
		{
			get
			{
				return propertyItems;
			}
		}
		public long InputSize
		{
			get
			{
				return inputSize;
			}
		}
		public bool ToFile
		{
			get
			{
				return toFile;
			}
			set
			{
				toFile = value;
			}
		}
		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}

		#endregion

		#region Constructors/Destructor

		public OptimizerImageCommand(SizeF resolution, PropertyItem[] propertyItems, long inputSize, OptimizerJob optimizerJob) : base(MainClass.Language, SelectionSupport.None)
		{
			this.resolution = resolution;
			this.propertyItems = propertyItems;
			this.inputSize = inputSize;
			this.optimizerJob = optimizerJob;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The copy shares resolution, property items and the job, and takes quality and selection
		/// info; keepExif, toFile and path start at their defaults in the copy.
		/// </summary>
		public override object Clone()
		{
			OptimizerImageCommand cmd = new OptimizerImageCommand(resolution, propertyItems, inputSize, optimizerJob);
			cmd.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			cmd.quality = quality;
			return cmd;
		}
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new OptimizerImageCommandControl(this, optimizerJob);
			return true;
		}
		public override BitmapJobSingle CreateJob()
		{
			// Hands back the job given to the constructor rather than a new one, so each call
			// returns the same object.
			return this.optimizerJob;
		}
		public override void SetValue(string name, string val)
		{
			if (name == "quality")
			{
				// Only "quality" is handled; other names are ignored, and a value that is not a
				// whole number makes long.Parse throw.
				this.quality = long.Parse(val);
			}
		}

		#endregion

	}
}
