/*
 * Holds a hue, saturation and lightness adjustment, each clamped to -100..100, and turns it into a
 * named preset of three strings and back. SetValue parses preset entries through the clamping
 * properties. CreateJob returns an AdjustHSLJob, CreateControl returns an
 * AdjustHSLImageCommandControl bound to this instance, and Clone copies the selection and the
 * three values into a new command.
 */
using System;
using CommandInterface;

namespace ImagingShop.Commands
{
	public sealed class AdjustHSLImageCommand : ImageCommandSingle
	{
		#region Constants

		public const string NAME = "HSL";

		public const double MIN_H = -100, MAX_H = 100;
		public const int ROUND_H = 1;

		public const double MIN_S = -100, MAX_S = 100;
		public const int ROUND_S = 2;

		public const double MIN_L = -100, MAX_L = 100;
		public const int ROUND_L = 1;

		#endregion

		#region Fields

		/// <summary>
		/// All three start at 0. Only the clamping setters and Clone write them, so they stay
		/// inside the MIN/MAX bounds.
		/// </summary>
		private double h, s, l;

		#endregion

		#region ImageCommand implementation

		public override string Name
		{
			get { return NAME; }
		}

		public override string Text
		{
			get { return MainClass.Language.Translate("Hue, Saturation, Lightness", "ImageCommands"); }
		}

		public override CommandInterface.Preset DefaultPreset
		{
			get { return new Preset(new string[] { "h", "s", "l" }, new string[] { "0", "0", "0" }); }
		}

		public override CommandInterface.Preset CurrentPreset
		{
			// Values are written with the invariant culture, as double.Parse in SetValue reads them,
			// so presets survive a switch of culture between saving and loading.
			get { return new Preset(new string[] { "h", "s", "l" }, new string[] { this.h.ToString(System.Globalization.CultureInfo.InvariantCulture), this.s.ToString(System.Globalization.CultureInfo.InvariantCulture), this.l.ToString(System.Globalization.CultureInfo.InvariantCulture) }); }
		}

		protected override bool RememberLastUsedPreset
		{
			get { return true; }
		}

		public double H
		{
			get { return this.h; }
			// Max is applied before Min, so 150 becomes 100 and -130 becomes -100.
			set { this.h = Math.Min(Math.Max(value, MIN_H), MAX_H); }
		}

		public double S
		{
			get { return this.s; }
			set { this.s = Math.Min(Math.Max(value, MIN_S), MAX_S); }
		}

		public double L
		{
			get { return this.l; }
			set { this.l = Math.Min(Math.Max(value, MIN_L), MAX_L); }
		}

		#endregion

		#region Public methods

		public AdjustHSLImageCommand() : base(MainClass.Language, SelectionSupport.Optional)
		{
		}

		public override Object Clone()
		{
			AdjustHSLImageCommand hslCommand = new AdjustHSLImageCommand();
			hslCommand.SelectionInfo = (SelectionInfo) this.SelectionInfo.Clone();
			// The fields are copied directly, skipping the setters, because the source values are
			// already clamped.
			hslCommand.h = this.h;
			hslCommand.s = this.s;
			hslCommand.l = this.l;
			return hslCommand;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new AdjustHSLImageCommandControl(this);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new Commands.AdjustHSLJob();
		}

		/// <summary>
		/// Names other than "h", "s" and "l" are ignored. A string double.Parse cannot read makes
		/// it throw before any value changes.
		/// </summary>
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "h": this.H = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break;
				case "s": this.S = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break;
				case "l": this.L = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break;
			}
		}

		#endregion
	}
}
