/*
 * Holds the settings of the curves command and a small slider widget whose taps take values along
 * a 0..255 range. TapControl keeps two or three tap positions and lets the user drag one with the
 * mouse inside limits fixed at mouse-down, raising an event on each accepted move.
 * CurvesImageCommand stores a composite curve, one curve each for red, green and blue, and a
 * tension. It converts them to and from preset strings of the form "x,y;x,y", and creates a
 * CurvesImageCommandControl bound to itself plus a CurvesJob.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AppInfo;
using CommandInterface;

namespace ImagingShop.Commands
{
	#region CONTROLS
	/// <summary>
	/// Each tap is drawn as an 8-pixel-wide triangle whose left edge sits at the tap value, so the
	/// apex lies at value + 4.
	/// </summary>
	public sealed class TapControl : Panel
	{
		#region EVENTS
		public event EventHandler ValueChanged;
		public event EventHandler MiddleTapChanged;
		#endregion

		#region VARIABLES
		/// <summary>
		/// Index of the tap being dragged, or -1 when no drag is in progress; set on mouse-down and
		/// cleared on mouse-up.
		/// </summary>
		private int trackPoint = -1;
		/// <summary>
		/// Tap values in left-to-right order: two entries, or three when a middle tap exists, with
		/// the right tap always last.
		/// </summary>
		private int[] apt;
		/// <summary>
		/// Drag limits for the tracked tap, captured at mouse-down and not updated while dragging.
		/// </summary>
		private int lBorder;
		private int rBorder = 255;
		#endregion

		#region PROPERTIES
		public int TapLeft
		{
			get
			{
				return this.apt[0];
			}
			set
			{
				this.apt[0] = value;
			}
		}

		public int TapMiddle
		{
			get
			{
				// With only two taps there is no middle one, so the getter reports -1 and the
				// setter ignores the value.
				if(this.apt.Length == 3)
					return apt[1];
				else
					return -1;
			}
			set
			{
				if(this.apt.Length == 3)
					apt[1] = value;
			}
		}

		public int TapRight
		{
			get
			{
				if(this.apt.Length == 3)
					return this.apt[2];
				else
					return this.apt[1];
			}
			set
			{
				if(this.apt.Length == 3)
					this.apt[2] = value;
				else
					this.apt[1] = value;
			}
		}
		#endregion

		#region CREATION
		public TapControl(bool middleTap)
		{
			if(middleTap == true)
			{
				this.apt = new int[3];
				this.apt[0] = 0;
				this.apt[1] = 127;
				this.apt[2] = 255;
			}
			else
			{
				this.apt = new int[2];
				this.apt[0] = 0;
				this.apt[1] = 255;
			}

			// 264 pixels = 256 values plus the 8-pixel width of a tap triangle.
			this.Size = new Size(264, 8);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
		}//TapControl 
		#endregion

		#region PRIVATE METHODS
		private int GetPointIndex(int x)
		{
			int i;
			int pointIndex=-1;

			// Returns the first tap whose span apt[i]..apt[i]+8 contains x, so where taps overlap
			// the lower index wins. When both outer taps sit at 0, the check below returns the
			// right tap instead, since the left one cannot move further left.
			for(i=0; i<this.apt.Length; i++)
			{
				if((x>=this.apt[i]) && x<=this.apt[i]+8)
				{
					pointIndex = i;
					break;
				}
			}

			//Special Case, dragging the leftTap and the rightTop
			if((pointIndex == 0) && 
				(this.apt[0] == 0) &&  
				(this.apt[0] == this.apt[this.apt.Length-1]))
				pointIndex = this.apt.Length-1;

			//Special Case, dragging the rightTop and the leftTap
			if((pointIndex == this.apt.Length-1) && 
				(this.apt[this.apt.Length-1] == 255) &&  
				(this.apt[0] == this.apt[this.apt.Length-1]))
				pointIndex = 0;

			return pointIndex;
		}//GetPointIndex
		#endregion

		#region OVERRIDES
		protected override void OnMouseDown(MouseEventArgs mea)
		{
			this.trackPoint = this.GetPointIndex(mea.X);

			if(this.trackPoint == -1)
				return;

			// The left tap may move between 0 and the right tap, the right tap between the left
			// tap and 255, and a middle tap only between the two outer ones.
			if(this.trackPoint == 0)
				this.lBorder = 0;
			else
				this.lBorder = apt[0];

			if(this.trackPoint == this.apt.Length-1)
				this.rBorder = 255;
			else
				this.rBorder = this.apt[this.apt.Length-1];
		}//OnMouseDown

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			if(this.trackPoint == -1)
			{
				// Outside a drag, hovering with no button pressed only switches the cursor to show
				// whether a tap is under it.
				if(mea.Button == MouseButtons.None)
				{
					if(this.GetPointIndex(mea.X) == -1)
					{
						this.Cursor = System.Windows.Forms.Cursors.Default;
					}
					else
					{
						this.Cursor = System.Windows.Forms.Cursors.Hand;							
					}
				}

				return;
			}

			// The +4 offsets match the apex lying 4 pixels right of the tap value: with rBorder
			// 255, X 259 sets the tap to 255, while X 260 is ignored and the tap keeps its last
			// position.
			if((mea.X < this.lBorder+4) ||	(mea.X > this.rBorder+4))
				return;

			this.apt[this.trackPoint] = mea.X-4;

			// Moving the middle tap raises MiddleTapChanged if it has subscribers; every other
			// move, and a middle move with no such subscriber, raises ValueChanged.
			if(this.MiddleTapChanged != null && this.apt.Length == 3 && this.trackPoint == 1)
				this.MiddleTapChanged(this, EventArgs.Empty);
			else if(this.ValueChanged != null)
				this.ValueChanged(this, EventArgs.Empty);
		}//OnMouseMove

		protected override void OnMouseUp(MouseEventArgs e)
		{
			this.trackPoint = -1;
		}//OnMouseUp

		protected override void OnPaint(PaintEventArgs pea)
		{
            pea.Graphics.FillRectangle(SystemBrushes.Control, pea.ClipRectangle);
			pea.Graphics.DrawLine(Pens.Black, 4, 0, 260, 0);
			
			Point[] pts;


			pts = new Point[] {new Point(this.apt[0]+4, 0),
							   new Point(this.apt[0], 7),
							   new Point(this.apt[0]+8, 7)};


			pea.Graphics.FillPolygon(Brushes.Black, pts);
			pea.Graphics.DrawPolygon(Pens.Black, pts);

			// apt[1] is the middle tap when there are three (drawn gray) and the right tap when
			// there are two (drawn white).
			pts = new Point[] {new Point(this.apt[1]+4, 0),
							   new Point(this.apt[1], 7),
							   new Point(this.apt[1]+8, 7)};
			if(this.apt.Length == 3)
			{
				pea.Graphics.FillPolygon(Brushes.Gray, pts);
				pea.Graphics.DrawPolygon(Pens.Black, pts);
				

				pts = new Point[] {new Point(this.apt[2]+4, 0),
								  new Point(this.apt[2], 7),
								  new Point(this.apt[2]+8, 7)};

				pea.Graphics.FillPolygon(Brushes.White, pts);
				pea.Graphics.DrawPolygon(Pens.Black, pts);
			}
			else
			{
				pea.Graphics.FillPolygon(Brushes.White, pts);
				pea.Graphics.DrawPolygon(Pens.Black, pts);
			}
		}//OnPaint
		#endregion
	}//TapControl
	#endregion

	public sealed class CurvesImageCommand : ImageCommandSingle
	{
		#region CONSTANTS
		public const string NAME = "Curves";
		#endregion

		#region VARIABLES
		private Point[] aptRgb;
		private Point[] aptR;
		private Point[] aptG;
		private Point[] aptB;
		private double tension;
		#endregion

		#region PROPERTIES
		public override string Name
		{
			get
			{
				return CurvesImageCommand.NAME;
			}
		}

		public override string Text
		{
			get
			{
				return MainClass.Language.Translate(CurvesImageCommand.NAME, "ImageCommands");
			}
		}

		public override Preset DefaultPreset
		{
			get
			{
				// Each curve defaults to the straight line from (0,0) to (255,255), and tension
				// defaults to 0.25; the names match the cases in SetValue.
				return new Preset(new string[] {"aptRgb", "aptR", "aptG", "aptB", "tension"},
					new string[] {"0,0;255,255", "0,0;255,255", "0,0;255,255", "0,0;255,255", "0.25"});
			}
		}

		public override Preset CurrentPreset
		{
			get
			{
				// Tension is written in the invariant culture, so SetValue can read it back with
				// the same culture.
				return new Preset(new string[] {"aptRgb", "aptR", "aptG", "aptB", "tension"},
					new string[] {this.PointsToString(this.aptRgb), this.PointsToString(this.aptR),
					this.PointsToString(this.aptG), this.PointsToString(this.aptB), this.tension.ToString(System.Globalization.CultureInfo.InvariantCulture)});
			}
		}

		protected override bool RememberLastUsedPreset
		{
			get
			{
				return false;
			}
		}

		public Point[] AptRgb
		{
			get
			{
				return this.aptRgb;
			}
			set
			{
				this.aptRgb = value;
			}
		}

		public Point[] AptR
		{
			get
			{
				return this.aptR;
			}
			set
			{
				this.aptR = value;
			}
		}

		public Point[] AptG
		{
			get
			{
				return this.aptG;
			}
			set
			{
				this.aptG = value;
			}
		}

		public Point[] AptB
		{
			get
			{
				return this.aptB;
			}
			set
			{
				this.aptB = value;
			}
		}

		public double Tension
		{
			get
			{
				return this.tension;
			}
			set
			{
				this.tension = value;
			}
		}
		#endregion

		#region CREATION
		public CurvesImageCommand() :
			base(MainClass.Language, SelectionSupport.Optional)
		{
			this.SetPreset(this.DefaultPreset);
		}
		#endregion

		#region METHODS
		public override object Clone()
		{
			CurvesImageCommand command = new CurvesImageCommand();
			command.SelectionInfo = (SelectionInfo)this.SelectionInfo.Clone();
			// Point is a struct, so the cloned arrays hold their own copies of the points, and
			// editing an element in one command does not change the other.
			command.aptRgb = (Point[])this.aptRgb.Clone();
			command.aptR   = (Point[])this.aptR.Clone();
			command.aptG   = (Point[])this.aptG.Clone();
			command.aptB   = (Point[])this.aptB.Clone();
			command.tension = this.tension;
			return command;
		}

		public override bool CreateControl(ref IImageCommandControl commandCtrl)
		{
			commandCtrl = new CurvesImageCommandControl(this);

			return true;
		}

		public override BitmapJobSingle CreateJob()
		{
			return new CurvesJob();
		}

		//The points are stored in one string as x,y;x,y;...
		private string PointsToString(Point[] apt)
		{
			string str="";

			// Each point adds "x,y;" and the final ';' is then removed, so at least one point is
			// needed: (0,0),(255,255) gives "0,0;255,255".
			for(int i=0; i<apt.Length; i++)
				str += apt[i].X.ToString() + "," + apt[i].Y.ToString() + ";";

			str = str.Remove(str.Length-1, 1);
			return str;
		}

		private Point[] StringToPoints(string str)
		{
			string[] seg_pts = str.Split(new char[] {';'});
			Point[] apt = new Point[seg_pts.Length];
			string[] xy;

			for(int i=0; i<seg_pts.Length; i++)
			{
				xy = seg_pts[i].Split(new char[] {','});
				// Coordinates are parsed as bytes, so each must lie in 0..255 or Parse throws.
				apt[i] = new Point(byte.Parse(xy[0]), byte.Parse(xy[1]));
			}

			return apt;
		}	

		public override void SetValue(string name, string val)
		{
			// Unknown names are ignored.
			switch(name)
			{
				case("aptRgb"):
                    this.aptRgb = StringToPoints(val);
					break;
				case("aptR"):
                    this.aptR   = StringToPoints(val);
					break;
				case("aptG"):
                    this.aptG = StringToPoints(val);
					break;
				case("aptB"):
                    this.aptB = StringToPoints(val);
					break;
				case("tension"):
                    // Presets and scripts hold numbers in the invariant culture.
                    this.tension = double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
					break;
			}
		}
		#endregion
	}//CurvesImageCommandClass
}
