/*
 * Holds two deinterlace settings, a method number and a field-parity flag, and converts them to
 * and from string presets keyed "method" and "odd". The host gets a control to edit them and a
 * DeinterlaceJob, which reads Method and Odd from the command passed to its Run.
 */
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace Deinterlace
{
	public sealed class DeinterlaceCommand : ImageCommandSingle
	{
		public const string NAME = "Deinterlace";

		/// <summary>
		/// Selects the scheme in DeinterlaceJob.Run: 1 blends rows into one field, 2 doubles lines,
		/// and 3 swaps row pairs. Any other value, including the default 0, blends each row with
		/// its neighbours.
		/// </summary>
		private ushort method;
		/// <summary>
		/// Chooses which row parity is the kept field for methods 1 and 2; true keeps the odd rows.
		/// </summary>
		private bool odd;

		#region Properties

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
				return TranslateText(NAME);
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(
					new string[2] { "method", "odd" },
					new string[2] { "0", false.ToString() }
					);
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(
					new string[2] { "method", "odd" },
					new string[2] { method.ToString(), odd.ToString() }
					);
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public ushort Method
		{
			get
			{
				return method;
			}
			set
			{
				method = value;
			}
		}

		public bool Odd
		{
			get
			{
				return odd;
			}
			set
			{
				odd = value;
			}
		}

		#endregion

		#region Constructors

		public DeinterlaceCommand(Language language, ushort method, bool odd)
			: base(language, SelectionSupport.Optional)
		{
			this.method = method;
			this.odd = odd;
		}

		public DeinterlaceCommand(Language language)
			: base(language, SelectionSupport.Optional)
		{
			SetPreset(DefaultPreset);
		}

		#endregion

		#region Public methods

		public override object Clone()
		{
			DeinterlaceCommand newInstance = new DeinterlaceCommand(language, method, odd);
			newInstance.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();
			return newInstance;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new DeinterlaceCommandControl(this, language);
			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new DeinterlaceJob(language);
		}

		public override void SetValue(string name, string val)
		{
			// bool.Parse accepts the "True"/"False" text that CurrentPreset writes. Unparsable
			// text throws FormatException, and unknown names are ignored.
			switch (name)
			{
				case "method":
					method = ushort.Parse(val);
					break;
				case "odd":
					odd = bool.Parse(val);
					break;
			}
		}

		#endregion
	}
}
