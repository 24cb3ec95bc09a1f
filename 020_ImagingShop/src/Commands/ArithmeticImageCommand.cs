/*
 * Configures a multi-input operation over two or three same-sized images. It stores an
 * ImageFunction choice and a 16-bit weight, which round-trip through a preset as the enum's
 * integer value and a decimal string. The parameterless constructor loads the default of Average
 * and 50. The two-argument constructor takes the values directly and is the one Clone uses, and
 * Clone also carries over the base-class preferredSize and bitmapCount. CreateJob returns a new
 * ArithmeticJob on each call.
 */
using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Command for arithmetic image functions
	/// </summary>
	public sealed class ArithmeticImageCommand : ImageCommandMultiInput
	{
		private ImageFunction function;
		private ushort weight;

		public override string Name
		{
			get { return "ArithmeticImageCommand"; }
		}
		
		public override string Text
		{
			get { return "Image Arithmetic"; }
		}
		
		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[] {"function", "weight"},
					new string[] {Convert.ToString((int)ImageFunction.Average), "50"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[] {"function", "weight"},
					new string[] {Convert.ToString((int)function), weight.ToString()});
			}
		}
		
		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}
		
		public override bool NeedSameSize
		{
			get { return true; }
		}

		public override uint MinInputImages
		{
			get { return 2; }
		}

		public override uint MaxInputImages
		{
			get { return 3; }
		}
		
		public ImageFunction Function
		{
			get { return function; }
			set { function = value; }
		}
		
		public ushort Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}

		/// <summary>
		/// Sets the fields directly without SetPreset, so no default preset is applied first.
		/// </summary>
		public ArithmeticImageCommand(ImageFunction function, ushort weight)
			: base(MainClass.Language)
		{
			this.function = function;
			this.weight = weight;
		}
		
		public ArithmeticImageCommand()
			: base(MainClass.Language)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			ArithmeticImageCommand c = new ArithmeticImageCommand(function, weight);
			c.SelectionInfo = (SelectionInfo)(base.SelectionInfo.Clone());
			c.preferredSize = preferredSize;
			c.bitmapCount = bitmapCount;
			return c;
		}

		/// <summary>
		/// With three bitmaps this returns false and leaves commandCtrl as it was, so no control is
		/// supplied for that case.
		/// </summary>
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			if (bitmapCount == 3)
				return false;
			
			commandCtrl = new ArithmeticImageCommandControl(this);
			return true;
		}
		
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "function":
					// The cast accepts any integer, even one that matches no ImageFunction member.
					// ushort.Parse below throws on negatives and on values over 65535.
					Function = (ImageFunction)int.Parse(val);
					break;
				case "weight":
					Weight = ushort.Parse(val);
					break;
			}
		}

		public override BitmapJobMultiInput CreateJob()
		{
			return new ArithmeticJob();
		}
	}
}
