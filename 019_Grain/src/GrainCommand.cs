/*
 * Holds the grain settings (amount, size and a lightness flag) and creates the editing control and
 * the job that applies them. Settings travel to and from the host as presets, which are name/value
 * string pairs. SetValue parses each pair back into a field and clamps amount and size to their
 * ranges.
 */
using System;
using Languages;
using CommandInterface;

namespace Grain
{
	public sealed class GrainCommand : ImageCommandSingle
	{
		public const string NAME = "Grain";

		public const ushort MIN_AMOUNT = 1;
		public const ushort MAX_AMOUNT = 100;
		public const ushort MIN_SIZE = 1;
		public const ushort MAX_SIZE = 65535;
		ushort amount, size;
		bool lightness;

		public override string Name { get { return NAME; } }
		public override string Text { get { return TranslateText(NAME); } }
		public override Preset DefaultPreset { get { return new Preset(new string[] { "amount", "size", "lightness" }, new string[] { "20", "5", bool.TrueString }); } }
		public override Preset CurrentPreset { get { return new Preset(new string[] { "amount", "size", "lightness" }, new string[] { amount.ToString(), size.ToString(), lightness.ToString() }); } }
		protected override bool RememberLastUsedPreset { get { return true; } }

		public ushort Amount
		{
			get { return amount; }
			// Clamped to 1..100, so 0 becomes 1 and 250 becomes 100. GrainJob relies on this to
			// keep 127±amount inside a byte.
			set { amount = Math.Min(Math.Max(value, MIN_AMOUNT), MAX_AMOUNT); }
		}

		public ushort Size
		{
			get { return size; }
			// MAX_SIZE equals ushort's maximum, so only the lower bound has effect. 0 becomes 1,
			// which keeps GrainJob's divisions by Size away from zero.
			set { size = Math.Min(Math.Max(value, MIN_SIZE), MAX_SIZE); }
		}

		public bool Lightness
		{
			get { return lightness; }
			set { lightness = value; }
		}

		public GrainCommand(Language language) : base(language, SelectionSupport.Rectangle)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			GrainCommand gc = new GrainCommand(language);
			gc.amount = amount;
			gc.size = size;
			gc.lightness = lightness;
			gc.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return gc;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new GrainCommandControl(this, language);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new GrainJob(language);
		}

		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "amount":
					// ushort.Parse throws on text that is not a number in 0..65535. Unknown names
					// fall through the switch and are ignored.
					Amount = ushort.Parse(val);
					break;
				case "size":
					Size = ushort.Parse(val);
					break;
				case "lightness":
					lightness = bool.Parse(val);
					break;
			}
		}
	}
}
