/*
 * Holds the settings for one inpaint operation and converts them to and from named string presets.
 * Each numeric setter clamps its value into its MIN/MAX range, so values from SetValue, the
 * constructor or the dialog always end up in range. InpaintJob.Run casts the command it receives
 * back to this type and reads these properties. CreateJob and CreateControl hand out the job and
 * the dialog that work with this instance.
 */
using System;
using System.Drawing;
using CommandInterface;
using Languages;

namespace Inpaint
{
	public sealed class InpaintCommand : ImageCommandSingle
	{
		public const string NAME = "Inpaint";
		
		public override string Name { get { return NAME; } }
		public override string Text { get { return TranslateText(NAME); } }
		/// <summary>
		/// Names and values are parallel arrays matched by index. The defaults are radius 1, 200
		/// iterations, colour selection off, black, tolerance 10 and no border. The colour is
		/// stored as hex text through ColorSpaceConverter.
		/// </summary>
		public override Preset DefaultPreset
		{
			get	{ return new Preset(
			                    new string[] {
			                    	"radius",  // ushort
			                    	"iterations",  // ushort    
			                    	"byColor",  // bool
			                    	"color",  // string
			                    	"tolerance",  // ushort
			                    	"border",  // ushort
			                    	}, new string[] {
			                    	"1",
			                    	"200",
			                    	bool.FalseString,
			                    	new ColorSpaceConverter().ColorToHex(Color.Black),
			                    	"10",
			                    	"0",
			                    	});	}
		}
		/// <summary>
		/// Must use the same names, in the same order, as DefaultPreset, and each name must match a
		/// case in SetValue. bool.ToString gives "True" or "False", which bool.Parse accepts back.
		/// </summary>
		public override Preset CurrentPreset
		{
			get { return new Preset(
			                    new string[] {
			                    	"radius",  // ushort
			                    	"iterations",  // ushort    
			                    	"byColor",  // bool
			                    	"color",  // string
			                    	"tolerance",  // ushort
			                    	"border",  // ushort
			                    	}, new string[] {
			                    	radius.ToString(),
			                    	iterations.ToString(),
			                    	byColor.ToString(),
			                    	new ColorSpaceConverter().ColorToHex(color),
			                    	tolerance.ToString(),
			                    	border.ToString(),
			                    	}); }
		}
		protected override bool RememberLastUsedPreset { get { return true; } }
		
		//##########################################################################
		
		public const ushort MIN_RADIUS = 1;
		public const ushort MAX_RADIUS = 15;
		private ushort radius;
		public ushort Radius
		{
			get { return radius; }
			// Clamps instead of rejecting: 0 becomes 1 and 20 becomes 15. InpaintJob uses the
			// radius as the number of neighbours sampled on each side of a masked pixel.
			set { radius = Math.Min(Math.Max(value, MIN_RADIUS), MAX_RADIUS); }
		}
		
		//------------------------
		
		public const ushort MIN_ITERATIONS = 1;
		public const ushort MAX_ITERATIONS = 1000;
		private ushort iterations;
		public ushort Iterations
		{
			get { return iterations; }
			// Each iteration is one horizontal and one vertical pass in InpaintJob, so run time
			// grows linearly with this value. A value of 0 becomes 1, and 5000 becomes 1000.
			set { iterations = Math.Min(Math.Max(value, MIN_ITERATIONS), MAX_ITERATIONS); }
		}
		
		//------------------------
		
		private bool byColor;
		public bool ByColor
		{
			get { return byColor; }
			set { byColor = value; }
		}
		
		//------------------------
		
		private Color color;
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}
		
		//------------------------
		
		public const ushort MIN_TOLERANCE = 0;
		public const ushort MAX_TOLERANCE = 254;
		private ushort tolerance;
		public ushort Tolerance
		{
			get { return tolerance; }
			// InpaintJob multiplies the tolerance by 3 and compares it with the summed absolute R,
			// G and B differences, so 254 allows a total distance of up to 762.
			set { tolerance = Math.Min(Math.Max(value, MIN_TOLERANCE), MAX_TOLERANCE); }
		}
		
		//------------------------
		
		public const ushort MIN_BORDER = 0;
		public const ushort MAX_BORDER = 10;
		private ushort border;
		public ushort Border
		{
			get { return border; }
			// Sets how many pixels colour-selected mask points grow in each direction. For
			// example, 2 turns a single pixel into a 5×5 square.
			set { border = Math.Min(Math.Max(value, MIN_BORDER), MAX_BORDER); }
		}
		
		//##########################################################################
		
		#region Constructors (3) 

		public InpaintCommand(Language language, ushort radius, ushort iterations, bool byColor, Color color, ushort tolerance, ushort border) : base(language, SelectionSupport.Required) 
		{
			// Assigning through the properties rather than the fields means out-of-range arguments
			// are clamped here too.
			Radius = radius;
			Iterations = iterations;
			ByColor = byColor;
			Color = color;
			Tolerance = tolerance;
			Border = border;
		}
		
		public InpaintCommand(Language language) : base(language, SelectionSupport.Required) 
		{
			// Loads the defaults so every setting has a value before a dialog or job reads it.
			SetPreset(DefaultPreset);
		}
		
		public override object Clone()
		{
			// Copies the settings through the full constructor. The copy gets its own
			// SelectionInfo from Clone instead of sharing the same reference.
			InpaintCommand cmd = new InpaintCommand(language, radius, iterations, byColor, color, tolerance, border);
			cmd.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return cmd;
		}

		#endregion Constructors 
		
		//##########################################################################


		#region Operations (3) 

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			// The new dialog goes back to the caller through the ref parameter.
			commandCtrl = new InpaintCommandDialog(this, language);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			// The job keeps only the language. Its parameters come from the command passed to Run.
			return new InpaintJob(language);
		}

		public override void SetValue(string name, string val)
		{
			// Names not listed fall through the switch and are ignored. Malformed text throws from
			// Parse, and numbers above 65535 overflow in ushort.Parse before any clamping happens.
			switch(name)
			{
				case "radius":
					Radius = ushort.Parse(val); break;
				case "iterations":
					Iterations = ushort.Parse(val); break;
				case "byColor":
					ByColor = bool.Parse(val); break;
				case "color":
					Color = new ColorSpaceConverter().HexToColor(val); break;
				case "tolerance":
					Tolerance = ushort.Parse(val); break;
				case "border":
					Border = ushort.Parse(val); break;
			}
		}

		#endregion Operations 
	}
}
