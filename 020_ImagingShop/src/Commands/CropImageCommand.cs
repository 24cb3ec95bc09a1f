/*
 * Describes the crop operation as an image command: it reports its name and translated text,
 * exposes the rectangle to crop through BoundingBox, and hands the work to a new CropJob on each
 * CreateJob call. An auto flag decides whether the user selects a rectangle, with selection
 * support None when auto is true and Rectangle otherwise. The flag travels through presets under
 * the key "auto", written by CurrentPreset and read back by SetValue.
 */
using CommandInterface;
using System.Drawing;

namespace ImagingShop.Commands
{
	public sealed class CropImageCommand: ImageCommandSingle, IImageCommandBoundingBox
	{
		private Rectangle boundingBox = Rectangle.Empty;
		public const string NAME = "Crop";
		private bool auto;

		override public string Name 
		{
			get 
			{
				return NAME;
			}
		}
 
		override public string Text 
		{
			get 
			{
				return MainClass.Language.Translate(NAME, "ImageCommands");
			}
		}

		override public Preset DefaultPreset 
		{
			get 
			{
				return null;
			}
		}

		override public Preset CurrentPreset 
		{
			get 
			{
				return new Preset(Name, new string[]{"auto"}, new string[]{auto.ToString()});
			}
		}

		override protected bool RememberLastUsedPreset 
		{
			get 
			{
				return true;
			}
		}

		#region IImageCommandBoundingBox Members

		public Rectangle BoundingBox
		{
			get
			{
				return boundingBox;
			}
			set
			{
				boundingBox = value;
			}
		}

		#endregion

		public bool Auto
		{
			set
			{
				auto = value;
				// reset selection support according to "auto" level
				selectionSupport = value ? SelectionSupport.None : SelectionSupport.Rectangle;
			}
			get
			{
				return auto;
			}
		}
 
		public CropImageCommand(bool auto):
			base(MainClass.Language, auto ? SelectionSupport.None : SelectionSupport.Rectangle)
		{
			this.auto = auto;
		}

		/// <summary>
		/// The parameterless form leaves auto false but selection support None, unlike
		/// CropImageCommand(false), which asks for Rectangle.
		/// </summary>
		public CropImageCommand():
			base(MainClass.Language, SelectionSupport.None)
		{
		}

		override public object Clone()
		{
			CropImageCommand item = new CropImageCommand(auto);
			item.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			return item;
		}
 
		override public bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}

		override public BitmapJobSingle CreateJob()
		{
			return new CropJob();
		}

		override public void SetValue(string name, string val)
		{
			switch (name)
			{
				case "auto":
					// Expects the text bool.ToString writes in CurrentPreset, such as "True";
					// other text makes bool.Parse throw FormatException.
					Auto = bool.Parse(val);
					break;
			}
		}
	}
}
