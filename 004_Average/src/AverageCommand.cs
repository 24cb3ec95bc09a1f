/*
 * Holds the radius and iteration count for the averaging blur, clamps both to fixed ranges, and
 * exchanges them with the host as named string presets. The host gets an editing control from
 * CreateControl and a worker from CreateJob, and the job reads Radius and Iterations from this
 * command when it runs.
 */
using System;
using CommandInterface;
using Languages;

namespace Average
{
	/// <summary>
	/// Image commad averaging effect.
	/// </summary>
	public sealed class AverageCommand : ImageCommandSingle
	{
		public const string NAME = "Average";
		
		public const ushort MIN_RADIUS 		= 1;
		public const ushort MAX_RADIUS		= 300;

		public const ushort MIN_ITERATIONS 	= 1;
		public const ushort MAX_ITERATIONS 	= 10;
		
		private ushort radius;
		
		private ushort iterations;

		public override string Name
		{
			get {return NAME;}
		}

		public override string Text
		{
			get {return TranslateText(NAME);}
		}

		public override Preset DefaultPreset
		{
			get {return new Preset(new string[] { "radius", "iterations" }, new string[] { 5D.ToString(), 1.ToString() });}
		}
		
		public override Preset CurrentPreset
		{
			get {return new Preset(new string[] { "radius", "iterations" }, new string[] { radius.ToString(), iterations.ToString() });}
		}

		protected override bool RememberLastUsedPreset
		{
			get {return true;}
		}
		
		public ushort Radius
		{
			get {return radius;}
			// Out-of-range values are clamped, not rejected, so 0 becomes 1 and 500 becomes 300.
			set {radius = Math.Min(Math.Max(value, MIN_RADIUS), MAX_RADIUS);}
		}
		
		public ushort Iterations
		{
			get {return iterations;}
			set {iterations = Math.Min(Math.Max(value, MIN_ITERATIONS), MAX_ITERATIONS);}
		}

		public AverageCommand(Language language)
			: base(language, SelectionSupport.Optional)
		{
			SetPreset(DefaultPreset);
		}
		
		public override object Clone()
		{
			AverageCommand cmd = new AverageCommand(language);
			// Fields are copied directly because they were already clamped when stored.
			cmd.radius = this.radius;
			cmd.iterations = this.iterations;
			cmd.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return cmd;
		}
		
		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new AverageCommandControl(this, language);
			return true;
		}
		
		public override BitmapJobSingle CreateJob()
		{
			return new AverageJob(language);
		}
		
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "radius":
					// ushort.Parse throws on text that is not a whole number from 0 to 65535, and
					// the property then clamps the parsed value. Unknown names are ignored.
					Radius = ushort.Parse(val);
					break;
				case "iterations":
					Iterations = ushort.Parse(val);
					break;
				default:
					break;
			}
		}
	}
}
