/*
 * Holds the single amount setting of the color temperature command as an unsigned 16-bit value,
 * exchanged with presets as a decimal string under the name "amount". It creates a
 * TemperatureImageCommandControl bound to itself for editing and a TemperatureJob to apply it.
 */
using CommandInterface;

namespace ImagingShop.Commands
{
	public sealed class TemperatureImageCommand : ImageCommandSingle
	{
		#region CONSTANTS
		public const string NAME = "Temperature";
		#endregion

		#region VARIABLES
		private ushort amount;
		#endregion

		#region PROPERTIES
		public override string Name
		{
			get
			{
				return TemperatureImageCommand.NAME;
			}
		}

		public override string Text
		{
			get
			{
				return MainClass.Language.Translate("Color Temperature", "ImageCommands");
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				return new Preset(new string[] {"amount"}, new string[] {"100"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return new Preset(new string[] {"amount"}, new string[] {this.amount.ToString()});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public ushort Amount
		{
			get
			{
				return this.amount;
			}
			set
			{
				this.amount = value;
			}
		}
		#endregion

		#region CREATION
		/// <summary>
		/// Sets the amount directly without loading the default preset; Clone uses this to copy the
		/// amount before copying the selection.
		/// </summary>
		public TemperatureImageCommand(ushort amount) :
			base(MainClass.Language, SelectionSupport.Optional)
		{
			this.amount = amount;
		}

		public TemperatureImageCommand() :
			base(MainClass.Language, SelectionSupport.Optional)
		{
			// Starts from the default amount of 100.
			this.SetPreset(this.DefaultPreset);
		}
		#endregion

		#region METHODS
		public override object Clone()
		{
			TemperatureImageCommand command = new TemperatureImageCommand(this.amount);
			command.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();

			return command;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new TemperatureImageCommandControl(this);

			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new TemperatureJob();
		}

		public override void SetValue(string name, string val)
		{
			switch(name)
			{
				case("amount"):
					// ushort.Parse uses the current culture and throws on text outside 0..65535,
					// such as a negative number.
					this.amount = ushort.Parse(val);
					break;
			}
		}
		#endregion
	}
}
