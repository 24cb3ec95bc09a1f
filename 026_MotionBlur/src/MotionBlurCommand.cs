/*
 * Holds the settings for one motion blur run and moves them between fields, typed properties and
 * string presets. CurrentPreset writes each field out as a string under its preset name, and
 * SetValue parses it back by the same name. A new setting must therefore be added to
 * DefaultPreset, CurrentPreset, SetValue and Clone together. CreateJob and CreateControl supply
 * the worker and the editor that act on these settings.
 */
using System;
using System.Windows.Forms;

using CommandInterface;
using Languages;

namespace MotionBlur
{
	public sealed class MotionBlurCommand : ImageCommandSingle
	{
		public const string	NAME			= "MotionBlur";

		bool				oneWay;
		/// <summary>
		/// 0 selects the linear blur in MotionBlurJob; any other value selects the spiral blur.
		/// </summary>
		ushort				type;
		/// <summary>
		/// Radians, because the job passes this to Math.Cos and Math.Sin; the default Math.PI/2
		/// gives purely vertical offsets in linear mode.
		/// </summary>
		double				angle;
		/// <summary>
		/// Sets the samples per direction for the linear blur only; the spiral blur uses minRadius
		/// and maxRadius instead.
		/// </summary>
		uint				radius;

		uint				minRadius;
		uint				maxRadius;
	
		public override string Name
		{
			get
			{
				return NAME;
			}
		}

		public override string Text
		{
			get
			{
				return TranslateText("Motion Blur");
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(new string[]{"oneWay", "type",  "angle", "radius", "minRadius", "maxRadius"}, new string[]{false.ToString(), 0.ToString(), Convert.ToString(Math.PI/2.0, System.Globalization.CultureInfo.InvariantCulture), 5.ToString(), 5.ToString(), 10.ToString()});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				// The angle is written with the invariant culture, and SetValue parses it the same
				// way, so the value reads back whatever decimal separator the current culture
				// uses.
				return new Preset(new string[]{"oneWay",		"type",		 "angle", "radius", "minRadius", "maxRadius"},
								  new string[]{oneWay.ToString(), type.ToString(), angle.ToString(System.Globalization.CultureInfo.InvariantCulture), radius.ToString(), minRadius.ToString(), maxRadius.ToString()});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public bool OneWay
		{
			get
			{
				return oneWay;
			}
			set
			{
				oneWay	= value;
			}
		}

		public ushort Type
		{
			get
			{
				return type;
			}
			set
			{
				type	= value;
			}
		}

		public double Angle
		{
			get
			{
				return angle;
			}
			set
			{
				angle	= value;
			}
		}

		public uint Radius
		{
			get
			{
				return radius;
			}
			set
			{
				radius	= value;
			}
		}

		public uint MinRadius
		{
			get
			{
				return minRadius;
			}
			set
			{
				minRadius	= value;
			}
		}

		public uint MaxRadius
		{
			get
			{
				return maxRadius;
			}
			set
			{
				maxRadius	= value;
			}
		}

		public MotionBlurCommand(Language language) : base(language, SelectionSupport.Optional)
		{
			SetPreset(DefaultPreset);
		}

		public override object Clone()
		{
			// The constructor applies the default preset first. Every field is then overwritten,
			// and the copy gets a clone of the selection info rather than a shared one.
			MotionBlurCommand	copy = new MotionBlurCommand(language);

			copy.SelectionInfo	= (SelectionInfo)SelectionInfo.Clone();
			copy.oneWay			= oneWay;
			copy.type			= type;
			copy.angle			= angle;
			copy.radius			= radius;
			copy.minRadius		= minRadius;
			copy.maxRadius		= maxRadius;

			return copy;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl	= new MotionBlurCommandControl(this, language);

			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new MotionBlurJob(language);
		}

		public override void SetValue(string name, string val)
		{
			// Names that are not listed are ignored. A value that does not parse throws from its
			// Parse call and leaves that field unchanged.
			switch(name)
			{
				case "oneWay":
					oneWay		= bool.Parse(val);
					break;
				case "type":
					type		= ushort.Parse(val);
					break;
				case "angle":
					angle		= double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "radius":
					radius		= uint.Parse(val);
					break;
				case "minRadius":
					minRadius	= uint.Parse(val);
					break;
				case "maxRadius":
					maxRadius	= uint.Parse(val);
					break;
			}
		}

	}
}
