/*
 * Holds the settings for resizing an image or adding and removing borders: edge sizes, target
 * width and height (absolute or percentage), resolution, canvas fill and interpolation filter.
 * CurrentPreset turns them into parallel name and value string arrays, and SetValue reads the same
 * names back one at a time, so the two must stay in step. Clone copies every field for a separate
 * command instance. CreateControl picks one of two dialogs from the addRemoveBorders flag, and
 * CreateJob supplies the ResizeImageJob that does the pixel work.
 */
using System;
using System.Drawing;

using CommandInterface;

namespace ImagingShop.Commands
{
	public sealed class ResizeImageCommand : ImageCommandSingle
	{
		public override string	Name	{get {return NAME;}}
		public override string	Text	{get {return MainClass.Language.Translate(NAME, "ImageCommands");}}


		public override Preset	DefaultPreset	{get {return null;}}
		/// <summary>
		/// Each name sits at the same index as its value. Width, height and resolutions are written
		/// with the invariant culture so SetValue can parse them back with the same culture; the
		/// filter is stored as its integer value and the color as the hex form ColorSpaceConverter
		/// produces.
		/// </summary>
		public override Preset	CurrentPreset	{get {
															return new Preset(	NAME,
																				new string[] {"addRemoveBorders",
																					"top", "bottom", "left", "right",
																					"percentage",
																					"width", "height",
																					"resolutionH", "resolutionV",
																					"canvas", "canvasColor",
																					"filter"},
																				new string[] {addRemoveBorders.ToString(),
																					top.ToString(), bottom.ToString(), left.ToString(), right.ToString(),
																					percentage.ToString(),
																					width.ToString(System.Globalization.CultureInfo.InvariantCulture), height.ToString(System.Globalization.CultureInfo.InvariantCulture),
																					resolutionH.ToString(System.Globalization.CultureInfo.InvariantCulture), resolutionV.ToString(System.Globalization.CultureInfo.InvariantCulture),
																					canvas.ToString(), new ColorSpaceConverter().ColorToHex(canvasColor),
																					Convert.ToString((int) filter)
																				});
														}
										}



		protected override bool		RememberLastUsedPreset	{get {return true;}}


		public const string		NAME = "Resize";
		private bool		addRemoveBorders;
		private int			top;
		private int			bottom;
		private int			left;
		private int			right;
		private bool		percentage;
		private double		width;
		private double		height;
		private float		resolutionH;
		private float		resolutionV;
		private bool		canvas;
		/// <summary>
		/// Color.Empty stays the value until a dialog or a preset sets a color.
		/// </summary>
		private System.Drawing.Color	canvasColor	= System.Drawing.Color.Empty;
		private InterpolationFilter		filter		= InterpolationFilter.None;



		/// <summary>
		/// Read-only here: it is set only through the constructor or a preset's "addRemoveBorders"
		/// entry.
		/// </summary>
		public bool	AddRemoveBorders	{get {return addRemoveBorders;}}

		public int	Top				{get {return top;}
									 set {top = value;}}
		public int	Bottom			{get {return bottom;}
									 set {bottom = value;}}
		public int	Left			{get {return left;}
									 set {left = value;}}
		public int	Right			{get {return right;}
									 set {right = value;}}
		public bool	Percentage		{get {return percentage;}
									 set {percentage = value;}}
		public double	Width		{get {return width;}
									 // Negative input becomes 0, so setting -5 leaves width at 0.
									 // SetValue assigns the field directly and does not pass
									 // through this clamp.
									 set {width = Math.Max(value, 0);}}
		public double	Height		{get {return height;}
									 set {height = Math.Max(value, 0);}}
		public float	ResolutionH	{get {return resolutionH;}
									 set {resolutionH = value;}}
		public float	ResolutionV	{get {return resolutionV;}
									 set {resolutionV = value;}}
		public bool		Canvas		{get {return canvas;}
									 set {canvas = value;}}
		public Color	CanvasColor	{get {return canvasColor;}
									 set {canvasColor = value;}}
		public InterpolationFilter	Filter	{get {return filter;}
											 set {filter = value;}}


		
		/// <summary>
		/// The flag chooses between the border dialog and the resize dialog in CreateControl.
		/// </summary>
		public ResizeImageCommand( bool addRemoveBorders) : base( MainClass.Language, SelectionSupport.None)
		{
			this.addRemoveBorders = addRemoveBorders;
		}

		public ResizeImageCommand() : base( MainClass.Language, SelectionSupport.None)
		{
		}


		/// <summary>
		/// The flag goes through the constructor because it has no setter. SelectionInfo is cloned
		/// so the copy's selection can be changed apart from this command's.
		/// </summary>
		public override object Clone()
		{
			ResizeImageCommand	c = new ResizeImageCommand( addRemoveBorders);

			c.SelectionInfo = (SelectionInfo) SelectionInfo.Clone();

			c.top			= top;
			c.bottom		= bottom;
			c.left			= left;
			c.right			= right;
			c.percentage	= percentage;
			c.width			= width;
			c.height		= height;
			c.resolutionH	= resolutionH;
			c.resolutionV	= resolutionV;
			c.canvas		= canvas;
			c.canvasColor	= canvasColor;
			c.filter		= filter;

			return c;
		}


        public override bool CreateControl(ref IImageCommandControl commandCtrl)
        {
			if (addRemoveBorders)
			{
				commandCtrl = new AddRemoveBordersImageCommandDialog(this);
			}
			else
			{
				commandCtrl = new ResizeImageCommandDialog(this);
			}

			return true;
		}


		public override BitmapJobSingle CreateJob()
		{
			return new ResizeImageJob();
		}


		/// <summary>
		/// Names match those in CurrentPreset; an unknown name is ignored. Malformed text makes
		/// bool.Parse, int.Parse, double.Parse or float.Parse throw, leaving earlier fields already
		/// set.
		/// </summary>
		public override void SetValue(string name, string val)
		{
			switch (name)
			{
				case "addRemoveBorders":
					addRemoveBorders = bool.Parse(val);
					break;

				case "top":
					top = int.Parse(val);
					break;
				case "bottom":
					bottom = int.Parse(val);
					break;
				case "left":
					left = int.Parse(val);
					break;
				case "right":
					right = int.Parse(val);
					break;

				case "percentage":
					percentage = bool.Parse(val);
					break;

				case "width":
					width = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "height":
					height = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;

				case "resolutionH":
					resolutionH = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "resolutionV":
					ResolutionV = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;

				case "canvas":
					canvas = bool.Parse(val);
					break;
				case "canvasColor":
					// HexToColor is the inverse of the ColorToHex call CurrentPreset uses for this
					// entry.
					canvasColor = new ColorSpaceConverter().HexToColor(val);
					break;

				case "filter":
					// The stored integer is cast back as-is, mirroring Convert.ToString((int)
					// filter) in CurrentPreset.
					filter = (InterpolationFilter) int.Parse(val);
					break;
			}
		}
	}
}
