using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Languages;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Tool for block selection (rectangle)
	/// </summary>
	public sealed class RectangleSelectionTool : SelectionTool
	{
		/// <summary>
		/// Internal name
		/// </summary>
		public const string NAME = "RectangleSelection";

		/// <summary>
		/// Gets the internal name
		/// </summary>
		public override string Name
		{
			get { return NAME; }
		}

		/// <summary>
		/// Gets the name to display
		/// </summary>
		public override string DisplayName
		{
			get { return "Rectangle Selection"; }
		}

		/// <summary>
		/// Gets the description to display
		/// </summary>
		public override string Description
		{
			get
			{
				// Without a selection the description is a placeholder dash.
				if (points == null)
					return "-";
				// The corners are inclusive pixel coordinates, hence the +1. For example, x from
				// 10 to 19 reads as w: 10.
				return SelectionTool.PointToString(points[0]) +
					", w: " + Convert.ToString(Math.Abs(points[1].X - points[0].X + 1)) +
					", h: " + Convert.ToString(Math.Abs(points[3].Y - points[0].Y + 1));
			}
		}

		/// <summary>
		/// Indicates if the tool can create a mask
		/// </summary>
		public override bool CanCreateMask
		{
			get { return true; }
		}

		/// <summary>
		/// Gest the bounding box
		/// </summary>
		public override Rectangle BoundingBox
		{
			get
			{
				if (points == null)
					return Rectangle.Empty;
				// The size is inclusive, like the description, so a one-pixel selection has size 1
				// x 1.
				return new Rectangle(
					Math.Min(points[0].X, points[1].X),
					Math.Min(points[0].Y, points[2].Y),
					Math.Abs(points[3].X - points[0].X + 1),
					Math.Abs(points[3].Y - points[0].Y + 1));
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="language">The interface language</param>
		/// <param name="settings">The current settings</param>
		public RectangleSelectionTool(Language language, Settings settings)
			: base(language, settings)
		{
		}

		/// <summary>
		/// Flips two points
		/// </summary>
		/// <param name="a">First points</param>
		/// <param name="b">Second point</param>
		private void Flip(ref Point a, ref Point b)
		{
			Point p = a;
			a = b;
			b = p;
		}

		/// <summary>
		/// Gets amessured point
		/// </summary>
		/// <param name="pt">The current point</param>
		/// <param name="apt">The current selection</param>
		/// <param name="pixelSize">The real pixel size</param>
		/// <returns>The aimed object and the source point</returns>
		public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
		{
			// correction
			Point[] cpt = CorrectByPixelSize(apt, pixelSize);
			Aim aim = new Aim();
			// no selection
			if (mode == ToolSelectionMode.Empty || points == null)
			{
				aim.type = AimType.None;
				return aim;
			}
			// creating
			if (mode == ToolSelectionMode.Creating)
			{
				aim.type = AimType.Point;
				return aim;
			}
			// if not empty
			if (cpt != null)
			{
				// look for points
				for (int n = 0; n < 4; n++)
				{
					if (IsAround(pt, cpt[n]))
					{
						aim.type = AimType.Point;
						aim.index = n;
						return aim;
					}
				}
				// horizontal lines
				if (pt.X > cpt[0].X && pt.X < cpt[1].X)
				{
					if (Math.Abs(pt.Y - cpt[0].Y) < 3)
					{
						aim.type = AimType.Line;
						aim.index = 0;
						return aim;
					}
					if (Math.Abs(pt.Y - cpt[2].Y) < 3)
					{
						aim.type = AimType.Line;
						aim.index = 1;
						return aim;
					}
				}
				// vertical lines
				if (pt.Y > cpt[0].Y && pt.Y < cpt[2].Y)
				{
					if (Math.Abs(pt.X - cpt[0].X) < 3)
					{
						aim.type = AimType.Line;
						aim.index = 2;
						return aim;
					}
					if (Math.Abs(pt.X - cpt[1].X) < 3)
					{
						aim.type = AimType.Line;
						aim.index = 3;
						return aim;
					}
				}
				// area
				if (IsInside(pt, cpt))
				{
					aim.type = AimType.Area;
					aim.index = 0;
					return aim;
				}
			}
			aim.type = AimType.None;
			return aim;
		}

		/// <summary>
		/// Gest the cursor
		/// </summary>
		/// <param name="aim">The aimed object</param>
		/// <returns>The cursor</returns>
		public override Cursor GetCursor(Aim aim)
		{
			switch (aim.type)
			{
				case AimType.Point:
					// Corners 0 and 3 are top-left and bottom-right, which take the diagonal NW-SE
					// cursor.
					if (aim.index == 0 || aim.index == 3)
						return Cursors.SizeNWSE;
					else
						return Cursors.SizeNESW;
				case AimType.Line:
					if (aim.index == 0 || aim.index == 1)
						return Cursors.SizeNS;
					else
						return Cursors.SizeWE;
				case AimType.Area:
					return Cursors.SizeAll;
				default:
					return Cursors.Default;
			}
		}

		/// <summary>
		/// Modifies a point
		/// </summary>
		/// <param name="aim">The aimed point</param>
		/// <param name="dx">Horizontal difference</param>
		/// <param name="dy">Vertical difference</param>
		public override void SetPoint(Aim aim, int dx, int dy)
		{
			// depending on the aimed object
			switch (aim.type)
			{
				// point
				case AimType.Point:
					// drag one point
					points[aim.index].X = aim.aptStart[aim.index].X + dx;
					points[aim.index].Y = aim.aptStart[aim.index].Y + dy;
					switch (aim.index)
					{
						case 0:
							points[2].X = points[0].X;
							points[1].Y = points[0].Y;
							break;
						case 1:
							points[3].X = points[1].X;
							points[0].Y = points[1].Y;
							break;
						case 2:
							points[0].X = points[2].X;
							points[3].Y = points[2].Y;
							break;
						case 3:
							points[1].X = points[3].X;
							points[2].Y = points[3].Y;
							break;
					}
					break;
				// line
				case AimType.Line:
					// one line
					switch (aim.index)
					{
						case 0:
							points[0].Y = aim.aptStart[0].Y + dy;
							points[1].Y = points[0].Y;
							break;
						case 1:
							points[2].Y = aim.aptStart[2].Y + dy;
							points[3].Y = points[2].Y;
							break;
						case 2:
							points[0].X = aim.aptStart[0].X + dx;
							points[2].X = points[0].X;
							break;
						case 3:
							points[1].X = aim.aptStart[1].X + dx;
							points[3].X = points[1].X;
							break;
					}
					break;
				// area
				case AimType.Area:
					// move the whole rectangle
					for (int n = 0; n < 4; n++)
						points[n] = new Point(aim.aptStart[n].X + dx, aim.aptStart[n].Y + dy);
					break;
			}
		}

		/// <summary>
		/// Paint istructions
		/// </summary>
		/// <param name="grfx">The graphics object</param>
		/// <param name="apt">The selection points</param>
		/// <param name="pixelSize">The real pixel size</param>
		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			// correction
			Point[] cpt = CorrectByPixelSize(apt, pixelSize);
			// dimensions
			int x = Math.Min(cpt[0].X, cpt[1].X);
			int y = Math.Min(cpt[0].Y, cpt[2].Y);
			int w = Math.Abs(cpt[3].X - cpt[0].X);
			int h = Math.Abs(cpt[3].Y - cpt[0].Y);
			// rectangle
			grfx.FillRectangle(brush, x, y, w, h);
			grfx.DrawRectangle(pen1, x, y, w, h);
			grfx.DrawRectangle(pen2, x, y, w, h);
			// draw points
			for (int n = 0; n < 4; n++)
				DrawPoint(grfx, cpt[n]);
		}

		/// <summary>
		/// Selects all image
		/// </summary>
		/// <param name="imageWidth">The image width</param>
		/// <param name="imageHeight">The image height</param>
		public override void SelectAll(int imageWidth, int imageHeight)
		{
			// Select-all is ignored while a selection is being drawn, so the drag in progress is
			// not disturbed.
			if (mode == ToolSelectionMode.Creating)
				return;
			mode = ToolSelectionMode.Done;
			if (points == null)
					points = new Point[4];
			// Coordinates are inclusive, so the last pixel is at width - 1.
			points[0] = new Point(0, 0);
			points[1] = new Point(imageWidth - 1, 0);
			points[2] = new Point(0, imageHeight - 1);
			points[3] = new Point(imageWidth - 1, imageHeight - 1);
			RepaintSelection();
		}

		/// <summary>
		/// Creates its controls
		/// </summary>
		/// <returns>The array of controls</returns>
		public override IToolControl[] CreateControls()
		{
			return new IToolControl[1] { new SelectionToolControl(language, this) };
		}

		/// <summary>
		/// Creates its mask
		/// </summary>
		/// <param name="boundingBox">The output bounding box</param>
		/// <param name="mask">The output mask</param>
		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			if (points == null)
				return;
			boundingBox = this.BoundingBox;
			// The rectangle fills its whole bounding box, so an all-white bitmap of the box size
			// is the full mask before the opacity blur.
			Bitmap bmp = new Bitmap(boundingBox.Width, boundingBox.Height, PixelFormat.Format32bppPArgb);
			Graphics grfx = Graphics.FromImage(bmp);
			grfx.Clear(Color.White);
			mask = ApplyOpacityBlur(bmp);
			grfx.Dispose();
			bmp.Dispose();
		}

		/// <summary>
		/// Inidcates if a point is inside a selection
		/// </summary>
		/// <param name="pt">The point to check</param>
		/// <param name="apt">The selection points</param>
		/// <returns>The inclusion</returns>
		protected override bool IsInside(Point pt, Point[] apt)
		{
			// rectangle points
			return pt.X >= apt[0].X && pt.Y >= apt[0].Y && pt.X <= apt[3].X && pt.Y <= apt[3].Y;
		}

		/// <summary>
		/// Creates the selection
		/// </summary>
		/// <param name="pt">The begin point</param>
		/// <returns>The aimed objecZt</returns>
		protected override Aim CreateSelection(Point pt)
		{
			// All four corners start at the click point. Returning corner 3 makes the first drag
			// grow the rectangle from the bottom-right. aptStart is a copy, so later edits to
			// points do not move the drag origin.
			points = new Point[4];
			for (int n = 0; n < 4; n++)
				points[n] = new Point(pt.X, pt.Y);
			Aim aim = new Aim();
			aim.type = AimType.Point;
			aim.index = 3;
			aim.aptStart = (Point[])points.Clone();
			return aim;
		}

		/// <summary>
		/// Corrects a selection
		/// </summary>
		/// <param name="apt">The selction points</param>
		/// <param name="max_x">The max x</param>
		/// <param name="max_y">The max y</param>
		protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
		{
			if (apt == null)
				return;
			// inside image
			for (int n = 0; n < apt.Length; n++)
			{
				apt[n].X = Math.Min(Math.Max(apt[n].X, 0), max_x);
				apt[n].Y = Math.Min(Math.Max(apt[n].Y, 0), max_y);
			}
			// correct points order
			if (apt[0].X > apt[1].X)
			{
				Flip(ref apt[0], ref apt[1]);
				Flip(ref apt[2], ref apt[3]);
			}
			if (apt[0].Y > apt[2].Y)
			{
				Flip(ref apt[0], ref apt[2]);
				Flip(ref apt[1], ref apt[3]);
			}
		}

		/// <summary>
		/// Corrects public points returned by EvaluatePoints
		/// </summary>
		/// <param name="apt">The selevtion points</param>
		/// <param name="pixelSize">The real pixel size</param>
		/// <returns>The corrected points</returns>
		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			if (apt == null)
				return apt;
			// The clone leaves the stored selection untouched.
			Point[] cpt = (Point[])apt.Clone();
			// When zoomed in, one image pixel spans pixelSize screen pixels. Pushing the right and
			// bottom corners out by that amount makes the outline cover the last row and column.
			// For example, at pixelSize 4 a point at x = 40 becomes 44.
			if (pixelSize > 1)
			{
				cpt[1].X += (int)pixelSize;
				cpt[2].Y += (int)pixelSize;
				cpt[3].X += (int)pixelSize;
				cpt[3].Y += (int)pixelSize;
			}
			return cpt;
		}

		/// <summary>
		/// Cancels the selection
		/// </summary>
		/// <param name="aim">The current aimed object</param>
		protected override void CancelPoints(ref Aim aim)
		{
		}
	}
}
