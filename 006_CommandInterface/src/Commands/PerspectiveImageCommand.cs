/*
 * Wraps a set of points as a single-image command that has no name, text, presets or option
 * control. Its only working part is CreateJob, which returns a new PerspectiveJob built with the
 * command's language.
 */
using System.Drawing;

namespace CommandInterface.Commands
{
  public sealed class PerspectiveImageCommand : ImageCommandSingle
  {
		#region Constructors

		public PerspectiveImageCommand(Languages.Language language, Point[] points) : base(language, SelectionSupport.None)
		{
			this.points				= points;
		}

		#endregion

		#region Fields

		private Point[] points		= null;

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				return null;
			}
		}
		public override string Text
		{
			get
			{
				return null;
			}
		}
		public override Preset DefaultPreset
		{
			get
			{
				return null;
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				return null;
			}
		}
		protected override bool RememberLastUsedPreset
		{
			get
			{
				return true;
			}
		}

		public Point[] Points
		{
			get
			{
				return points;
			}
			set
			{
				points			= value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The clone gets the same Point array reference, so changing an element through either
		/// command's Points shows in both. Only assigning a new array to Points separates them.
		/// </summary>
		public override object Clone()
		{
			return new PerspectiveImageCommand(language, points);
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			return false;
		}
		public override BitmapJobSingle CreateJob()
		{
			return new PerspectiveJob(language);
		}
		public override void SetValue(string name, string val)
		{
		}

		#endregion
	}
}
