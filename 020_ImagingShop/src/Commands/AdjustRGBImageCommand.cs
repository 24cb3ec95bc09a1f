/*
 * Holds three signed 16-bit values keyed r, g and b for a single-image command that works on
 * rectangular selections. They are exposed as properties, as a string preset and through SetValue.
 * Clone duplicates them along with the selection, and CreateControl supplies an editing control
 * bound to this instance. CreateJob returns a fresh AdjustRGBJob without handing it any of the
 * values.
 */
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Command for adjusting the output image's RGB values
	/// </summary>
	public sealed class AdjustRGBImageCommand : ImageCommandSingle
	{
		/// <summary>
		/// The name under which this command is known.
		/// </summary>
		public const string NAME = "RGB";
		
        /// <summary>
        /// These fields start at 0, which matches DefaultPreset, because the constructor does not
        /// call SetPreset.
        /// </summary>
        private short r;
        private short g;
        private short b;

        public override string Name
        {
            get { return NAME; }
		}
		
		public override string Text
		{
			get { return MainClass.Language.Translate("Red, Green, Blue", "ImageCommands"); }
		}
		
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[] {"r", "g", "b"},
					new string[] {"0", "0", "0"});
			}
		}
		
		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[] {"r", "g", "b"},
					new string[] {r.ToString(), g.ToString(), b.ToString()});
			}
		}
		
		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

        public short R
        {
            get { return r; }
            set { r = value; }
        }

        public short G
        {
            get { return g; }
            set { g = value; }
        }

        public short B
        {
            get { return b; }
            set { b = value; }
        }


		public AdjustRGBImageCommand()
			: base(MainClass.Language, SelectionSupport.Rectangle)
		{
		}

		/// <summary>
		/// The new instance gets a cloned SelectionInfo rather than the same reference, and the
		/// three channel values are copied field by field.
		/// </summary>
		public override object Clone()
		{
			AdjustRGBImageCommand c = new AdjustRGBImageCommand();
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.r = r;
			c.g = g;
			c.b = b;
			return c;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new AdjustRGBImageCommandControl(this);
			return true;
		}

		public override void SetValue(string name, string val)
		{
			// Unknown names are ignored. short.Parse throws on non-numeric text or on values
			// outside -32768..32767, such as "40000", and the field then keeps its old value.
			switch (name)
			{
				case "r":
					r = short.Parse(val);
					break;
				case "g":
					g = short.Parse(val);
					break;
				case "b":
					b = short.Parse(val);
					break;
			}
		}

		public override BitmapJobSingle CreateJob()
		{
			return new AdjustRGBJob();
		}
    }
}
