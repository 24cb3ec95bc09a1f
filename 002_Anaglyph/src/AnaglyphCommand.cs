/*
 * Holds the single setting of the anaglyph operation, a numeric mode kept in type, and exposes it
 * as a preset of one name/value pair so the host can save, restore and clone it. It demands
 * exactly two input images of any sizes and creates both the job that mixes them and a control to
 * edit the mode.
 */
using System;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace Anaglyph
{
	/// <summary>
	/// Summary description for AnaglyphCommand.
	/// </summary>
	public sealed class AnaglyphCommand : ImageCommandMultiInput
	{
		#region members
		public const string NAME = "Anaglyph";

		private ushort type;		
		#endregion members
		
		#region properties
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
			// Mode 1 is the starting value, and AnaglyphJob treats it as the gray mix.
			get {return new Preset(new string [] {"type"}, new string [] {"1"});}
		}

		public override Preset CurrentPreset
		{
			get {return new Preset(new string [] {"type"}, new string [] {type.ToString()});}
		}

		protected override bool RememberLastUsedPreset
		{
			get {return true;}
		}
		
		public override uint MinInputImages
		{
			get {return 2;}
		}

		public override uint MaxInputImages
		{
			get {return 2;}
		}
		
		public override bool NeedSameSize
		{
			get {return false;}
		}
		
		public ushort Type
		{
			get {return type;}
			set {type = value;}
		}
		#endregion properties

		public AnaglyphCommand(Language language, ushort type) : base (language)
		{
			this.type = type;
		}

		public AnaglyphCommand(Language language) : base (language)
		{
			// Starts from DefaultPreset, whose only entry is type = "1".
			SetPreset(DefaultPreset);
		}

		public override object Clone() 
		{
			AnaglyphCommand cmd = new AnaglyphCommand(language, type);
			cmd.SelectionInfo = (SelectionInfo) SelectionInfo.Clone();
			return cmd;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl) 
		{
			commandCtrl = new AnaglyphCommandControl(this, language);
			return true;
		}

		public override BitmapJobMultiInput CreateJob() 
		{
			return new AnaglyphJob(language);
		}
		
		public override void SetValue(string name, string val) 
		{
			switch (name)
			{
				case "type":
					// Throws for text that is not a whole number from 0 to 65535; names other than
					// "type" are ignored.
					type = ushort.Parse(val);
					break;
			}
		}
	} // AnaglyphCommand
}
