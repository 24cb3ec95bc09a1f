/*
 * Holds the unsharp mask settings (amount, radius, threshold and the grays flag) and connects them
 * to the host: it names the filter, exposes presets for saving and restoring, and creates both the
 * editing control and the job that does the pixel work. Every numeric setter clamps its value to
 * the MIN/MAX constants, so values coming from presets, parsed text or the control are forced into
 * range. The constructor passes DefaultPreset to SetPreset.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Languages;
using CommandInterface;

#endregion

namespace UnsharpMask {
	#region UnsharpMaskCommand class
    public sealed class UnsharpMaskCommand: ImageCommandSingle {
        public const string NAME = "UnsharpMask";

		public const ushort MIN_AMOUNT = 0;
		public const ushort MAX_AMOUNT = 200;

		public const int MIN_RADIUS = 1;
		public const int MAX_RADIUS = 16;

		public const ushort MIN_TRESHOLD = 0;
		public const ushort MAX_TRESHOLD = 255;


        private ushort amount;
        private float radius;
        private ushort treshold;
		private bool grays;


        public override string Name {
            get { return NAME;
			}
        }

        public override string Text {
            get { return TranslateText("Unsharp Mask");
			}
        }
 
        /// <summary>
        /// Grays appears in neither this preset nor CurrentPreset, so presets do not carry the
        /// grays flag.
        /// </summary>
        public override Preset DefaultPreset {
            get { return new Preset(
					new String[] {"amount", "radius", "treshold"},
					new String[] {"20", "1", "16"}
				);
			}
        }

        public override Preset CurrentPreset {
            get { return new Preset(
					new String[] {"amount", "radius", "treshold"},
					new String[] {amount.ToString(), radius.ToString(System.Globalization.CultureInfo.InvariantCulture), treshold.ToString()}
				);
 			}
        }
 
        protected override bool RememberLastUsedPreset {
            get { return true;
			}
        }


        public ushort Amount {
			// Clamped to 0..200, so 250 becomes 200. The job divides this by 100, so 20 means a
			// strength of 0.2.
			set { amount = Math.Min(Math.Max(value, MIN_AMOUNT), MAX_AMOUNT); 
			}
			get { return amount; 
			}
		}

		public float Radius {
			// Math.Max and Math.Min promote the int limits to float, so 0.5 becomes 1 and 20
			// becomes 16, while fractional values inside the range are kept.
			set { radius = Math.Min(Math.Max(value, MIN_RADIUS), MAX_RADIUS); 
			}
			get { return radius; 
			}
		}

		public ushort Treshold {
			// Clamped to 0..255; the job changes a pixel only where its scaled difference is
			// strictly greater than this value.
			set { treshold = Math.Min(Math.Max(value, MIN_TRESHOLD), MAX_TRESHOLD); 
			}
			get { return treshold; 
			}
		}

        public bool Grays {
            set { grays = value; 
			}
            get { return grays; 
			}
        }


        public UnsharpMaskCommand(Language language): base(
			language,
            SelectionSupport.Optional
        ) {
            SetPreset(DefaultPreset);
        }


        /// <summary>
        /// The copy is built through the constructor and then has its fields overwritten directly,
        /// bypassing the setters; the source values were already clamped when set, so no range
        /// check is lost.
        /// </summary>
        public override object Clone() {
            UnsharpMaskCommand result = new UnsharpMaskCommand(language);

            result.SelectionInfo = (SelectionInfo)SelectionInfo.Clone();


            result.amount = this.amount;
            result.radius = this.radius;
            result.treshold = this.treshold;
            result.grays = this.grays;


            return result;
        }

        public override bool CreateControl(ref IImageCommandControl commandCtrl) {
            // Each call builds a new control bound to this instance, so edits made in it write
            // straight into this command.
            commandCtrl = new UnsharpMaskCommandControl(this, language);
			return true;
		}

        public override BitmapJobSingle CreateJob() {
            // The job is created without parameters; it reads them from the command passed to its
            // Run.
            return new UnsharpMaskJob(language);
        }


        /// <summary>
        /// Unknown names are ignored. Parse throws on malformed text. Float parsing and
        /// radius.ToString both use the invariant culture, so a round trip holds across cultures.
        /// </summary>
        public override void SetValue(string name, string val) {
            switch (name) {
                case "amount": this.Amount = ushort.Parse(val); break;
                case "radius": this.Radius = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture); break; 
                case "treshold": this.Treshold = ushort.Parse(val); break;
                case "grays": this.Grays = bool.Parse(val); break;
            }
        }
    }
    #endregion
}
