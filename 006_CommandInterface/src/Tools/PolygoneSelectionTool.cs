/*
 * Implements polygon selection on top of SelectionTool, using its points, mode, brush and pens.
 * CreateSelection starts a one-vertex polygon, and each release on empty space appends the cursor
 * as a vertex. SetPoint drags a vertex from positions saved in aim.aptStart, and CancelPoints
 * deletes the aimed vertex. Hit-testing and painting use copies shifted by half a pixel, while
 * CreateMask rasterizes the unshifted points into a mask over the bounding box.
 */
#region Using directives

using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Languages;

#endregion

namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for PolygoneSelectionTool.
	/// </summary>
	public sealed class PolygoneSelectionTool : SelectionTool
	{
		#region Constructors

		public PolygoneSelectionTool(Language language, Settings settings) : base(language, settings)
		{
			font					= new Font(FONT_FAMILY_NAME, FONT_SIZE);
		}

		#endregion

		#region Fields

		public const string NAME								= "PolygoneSelection";

		private const string FONT_FAMILY_NAME					= "Tahoma";
		private const float FONT_SIZE							= 8;
	
		private Font font										= null;
		private PointMinMax pointMinMax							= new PointMinMax();

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				return NAME;
			}
		}
		public override string DisplayName
		{
			get
			{
				return "Polygone Selection";
			}
		}
		public override string Description
		{
			get
			{
				if(points == null)
					return "-";
				return "n: " + points.Length;
			}
		}
		/// <summary>
		/// Spans from the smallest to the largest coordinates. For example, vertices
		/// (2,3),(10,3),(6,9) give Rectangle(2,3,8,6), and with no points GetMinMax's -1 values
		/// give (-1,-1,0,0).
		/// </summary>
		public override Rectangle BoundingBox
		{
			get
			{
				MinMax c			= pointMinMax.GetMinMax(points);

				return new Rectangle(
					c.min_x,
					c.min_y,
					c.max_x - c.min_x,
					c.max_y - c.min_y);
			}
		}
		public override bool CanCreateMask
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Methods

		public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
		{
			Point[] correctedCorners				= this.CorrectByPixelSize(apt, pixelSize);
			Aim aim									= new Aim();
			aim.type								= AimType.None;

			if(mode == ToolSelectionMode.Empty || correctedCorners == null)
				return aim;
			
			// Creating
			if(mode == ToolSelectionMode.Creating)
			{
				// While the polygon is still being built, every position aims at a point, without
				// checking which vertex is near.
				aim.type							= AimType.Point;
				
				return aim;
			}

			// Points
			for(int ap=0; ap<correctedCorners.Length; ++ap)
			{
				// Vertices are tested in order, so when handles overlap the lowest index wins.
				if(IsAround(pt, correctedCorners[ap]))
				{
					aim.type	= AimType.Point;
					aim.index	= ap;

					return aim;
				}
			}

			aim.type	= AimType.None;
			aim.index	= -1;

			return aim;
		}
		
		public override Cursor GetCursor(Aim aim)
		{
			switch(aim.type)
			{
				case AimType.Point:
				{
					if(aim.index == -1)
						return Cursors.Default;
					return Cursors.SizeAll;
				}
			}
			
			return Cursors.Default;
		}

		public override void OnMouseUp(ref Aim aim, int max_x, int max_y, Point ptCursor)
		{
			// Nothing aimed (type None, index -1) means a click on empty space, which appends the
			// cursor position as the newest vertex. Otherwise the index is cleared so the finished
			// drag no longer targets a vertex.
			if(aim.type == AimType.None && aim.index == -1)
			{
				ArrayList aptCoordinates	= points == null ? new ArrayList() : new ArrayList(points);
				aptCoordinates.Add(ptCursor);
				points						= (Point[]) aptCoordinates.ToArray(typeof(Point));
			}
			else
				aim.index = -1;

			base.OnMouseUp (ref aim, max_x, max_y, ptCursor);
		}

		public override void SetPoint(Aim aim, int dx, int dy)
		{
			switch(aim.type)
			{
				case AimType.Point:
					if(aim.index != -1)
					{
						// Each move adds the total offset to the start position, so repeated calls
						// during one drag don't add up. For example, start (4,4) with dx 3 and dy
						// -1 gives (7,3).
						points[aim.index].X	= aim.aptStart[aim.index].X + dx;
						points[aim.index].Y	= aim.aptStart[aim.index].Y + dy;
					}
					break;
			}
		}
		
		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			if(apt == null)
				return;

			Point[] apt2		= this.CorrectByPixelSize(apt, pixelSize);

			// Fewer than three vertices enclose no area, so only the handles and labels are drawn.
			if(apt2.Length > 2)
			{
				grfx.FillPolygon(brush, apt2);

				grfx.SmoothingMode	= SmoothingMode.HighQuality;
				grfx.DrawPolygon(pen1, apt2);
				grfx.DrawPolygon(pen2, apt2);
				grfx.SmoothingMode	= SmoothingMode.None;
			}

			for(int ap=0; ap<apt2.Length; ++ap)
			{
				DrawPoint(grfx, apt2[ap]);
				// The black label, one pixel further right and down, sits behind the white one as
				// a shadow, so the index stays readable on light and dark backgrounds.
				grfx.DrawString(ap.ToString(), font, Brushes.Black,	apt2[ap].X + 3 + 1, apt2[ap].Y + 3 + 1);
				grfx.DrawString(ap.ToString(), font, Brushes.White,	apt2[ap].X + 3, apt2[ap].Y + 3);
			}
		}

		public override void SelectAll(int imageWidth, int imageHeight)
		{
			// We have no rectangle
		}
		public override IToolControl[] CreateControls()
		{
			return new IToolControl[]{new SelectionToolControl(language, this)};
		}
		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			boundingBox									= BoundingBox;
			// A box without area (no points, or all on one line) selects nothing, and no bitmap
			// can be made for it.
			if(boundingBox.Width == 0 || boundingBox.Height == 0)
			{
				mask									= new byte[boundingBox.Width, boundingBox.Height];
				return;
			}
			Bitmap bmpMask								= new Bitmap(boundingBox.Width, boundingBox.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics grfx								= Graphics.FromImage(bmpMask);
			grfx.SmoothingMode							= SmoothingMode.HighQuality;
			// Black marks unselected pixels. The polygon is filled white after its vertices are
			// moved into the bounding box's own coordinates.
			grfx.Clear(Color.Black);

			if(points.Length > 2)
			{
				Point[] transformPoints						= new Point[points.Length];

				for(int ap=0; ap<transformPoints.Length; ++ap)
					transformPoints[ap]						= new Point(
						points[ap].X - boundingBox.X,
						points[ap].Y - boundingBox.Y);

				grfx.FillPolygon(Brushes.White, transformPoints);
			}

			mask										= ApplyOpacityBlur(bmpMask);
			// The Graphics and bitmap are released only after ApplyOpacityBlur has read the
			// bitmap.
			grfx.Dispose();
			bmpMask.Dispose();
		}

		protected override bool IsInside(Point pt, Point[] apt)
		{
			return false;
		}

		protected override Aim CreateSelection(Point pt)
		{
			points				= new Point[]{pt};

			Aim aim				= new Aim();
			aim.type			= AimType.Point;
			aim.index			= 0;
			aim.aptStart		= (Point[]) this.points.Clone();

			return aim;
		}

		protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
		{
			// We don't have a rectangle
		}

		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			if(apt == null)
				return null;

			// The double is cast to int before the shift, so pixelSize 5.7 gives 5 >> 1 = 2.
			// Because Point is a struct, the cloned array's points move without touching apt.
			int size					= (int) pixelSize >> 1; 
			Point[] apt2				= (Point[]) apt.Clone();

			for(int p=0; p<apt2.Length; ++p)
			{
				apt2[p].X				+= size;
				apt2[p].Y				+= size;
			}

			return apt2;
		}

		protected override void CancelPoints(ref Aim aim)
		{
			if(points == null)
				return;

			switch(aim.type)
			{
				case AimType.Point:
				{
					ArrayList aptCoordinates		= new ArrayList();

					if(points != null && 
						aim.index >= 0 && aim.index < points.Length)
					{
						aptCoordinates.AddRange(points);
						aptCoordinates.RemoveAt(aim.index);
					}

					// The list stays empty both when the only vertex is removed and when aim.index
					// is out of range, and either case cancels the whole selection.
					if(aptCoordinates.Count == 0)
						CancelSelection();
					else
						points						= (Point[]) aptCoordinates.ToArray(typeof(Point));

					break;
				}
			}
		}
		
		#endregion
	}
}
