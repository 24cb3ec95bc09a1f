#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Languages;

#endregion

namespace CommandInterface.Tools
{
	/// <summary>
	/// Freehand selection: the outline follows the mouse while the button is held; a finished
	/// selection is moved by dragging its inside.
	/// </summary>
	public sealed class FreehandSelectionTool : SelectionTool
	{
		#region Constructors

		public FreehandSelectionTool(Language language, Settings settings) : base(language, settings)
		{
		}

		#endregion

		#region Fields

		public const string NAME								= "FreehandSelection";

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
				return "Freehand Selection";
			}
		}
		public override string Description
		{
			get
			{
				if(points == null)
					return "-";
				Rectangle box		= BoundingBox;
				return SelectionTool.PointToString(box.Location) + ", w: " + box.Width + ", h: " + box.Height;
			}
		}
		public override Rectangle BoundingBox
		{
			get
			{
				if(points == null)
					return Rectangle.Empty;
				MinMax c			= pointMinMax.GetMinMax(points);

				// Inclusive pixel bounds, as the rectangle tool gives them.
				return new Rectangle(
					c.min_x,
					c.min_y,
					c.max_x - c.min_x + 1,
					c.max_y - c.min_y + 1);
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
			Point[] correctedPoints					= this.CorrectByPixelSize(apt, pixelSize);
			Aim aim									= new Aim();
			aim.type								= AimType.None;

			if(mode == ToolSelectionMode.Empty || correctedPoints == null)
				return aim;

			// While drawing, every mouse move adds to the outline.
			if(mode == ToolSelectionMode.Creating)
			{
				aim.type							= AimType.Point;
				aim.index							= 0;
				return aim;
			}

			if(IsInside(pt, correctedPoints))
			{
				aim.type							= AimType.Area;
				aim.index							= 0;
			}

			return aim;
		}

		public override Cursor GetCursor(Aim aim)
		{
			switch(aim.type)
			{
				case AimType.Point:
					return Cursors.Cross;
				case AimType.Area:
					return Cursors.SizeAll;
			}

			return Cursors.Default;
		}

		public override void SetPoint(Aim aim, int dx, int dy)
		{
			switch(aim.type)
			{
				case AimType.Point:
					if(mode == ToolSelectionMode.Creating && aim.aptStart != null)
					{
						// The new outline point is the press point moved by the drag; a point equal
						// to the last one is not added twice.
						Point pt				= new Point(aim.aptStart[0].X + dx, aim.aptStart[0].Y + dy);
						if(points[points.Length - 1] != pt)
						{
							Point[] apt			= new Point[points.Length + 1];
							points.CopyTo(apt, 0);
							apt[points.Length]	= pt;
							points				= apt;
						}
					}
					break;
				case AimType.Area:
					// The whole outline moves from where the drag began.
					for(int p=0; p<points.Length && p<aim.aptStart.Length; ++p)
						points[p]				= new Point(aim.aptStart[p].X + dx, aim.aptStart[p].Y + dy);
					break;
			}
		}

		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			if(apt == null)
				return;

			if(brush == null)
				CreateBrushPens();

			Point[] apt2		= this.CorrectByPixelSize(apt, pixelSize);

			grfx.SmoothingMode	= SmoothingMode.HighQuality;
			if(apt2.Length > 2)
			{
				// While drawing the outline stays open; a finished selection is closed and filled.
				if(mode == ToolSelectionMode.Creating)
				{
					grfx.DrawLines(pen1, apt2);
					grfx.DrawLines(pen2, apt2);
				}
				else
				{
					grfx.FillPolygon(brush, apt2);
					grfx.DrawPolygon(pen1, apt2);
					grfx.DrawPolygon(pen2, apt2);
				}
			}
			else if(apt2.Length == 2)
			{
				grfx.DrawLine(pen1, apt2[0], apt2[1]);
				grfx.DrawLine(pen2, apt2[0], apt2[1]);
			}
			grfx.SmoothingMode	= SmoothingMode.None;

			DrawPoint(grfx, apt2[0]);
		}

		public override void SelectAll(int imageWidth, int imageHeight)
		{
			if(mode == ToolSelectionMode.Creating)
				return;
			mode				= ToolSelectionMode.Done;
			points				= new Point[] {
				new Point(0, 0),
				new Point(imageWidth - 1, 0),
				new Point(imageWidth - 1, imageHeight - 1),
				new Point(0, imageHeight - 1)};
			RepaintSelection();
		}

		public override IToolControl[] CreateControls()
		{
			return new IToolControl[]{new SelectionToolControl(language, this)};
		}

		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			if(points == null)
				return;
			boundingBox									= BoundingBox;
			// The outline is drawn shifted so the box's top-left corner is (0,0); a mask with
			// fewer than three points stays black, meaning nothing is selected.
			Bitmap bmpMask								= new Bitmap(boundingBox.Width, boundingBox.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics grfx								= Graphics.FromImage(bmpMask);
			grfx.SmoothingMode							= SmoothingMode.HighQuality;
			grfx.Clear(Color.Black);

			if(points.Length > 2)
			{
				Point[] transformPoints					= new Point[points.Length];

				for(int ap=0; ap<transformPoints.Length; ++ap)
					transformPoints[ap]					= new Point(
						points[ap].X - boundingBox.X,
						points[ap].Y - boundingBox.Y);

				grfx.FillPolygon(Brushes.White, transformPoints);
			}

			mask										= ApplyOpacityBlur(bmpMask);
			grfx.Dispose();
			bmpMask.Dispose();
		}

		protected override bool IsInside(Point pt, Point[] apt)
		{
			if(apt == null || apt.Length < 3)
				return false;

			GraphicsPath path		= new GraphicsPath();
			path.AddPolygon(apt);
			bool inside				= path.IsVisible(pt);
			path.Dispose();

			return inside;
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
			if(apt == null)
				return;

			// inside image
			for(int p=0; p<apt.Length; ++p)
			{
				apt[p].X				= Math.Min(Math.Max(apt[p].X, 0), max_x);
				apt[p].Y				= Math.Min(Math.Max(apt[p].Y, 0), max_y);
			}
		}

		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			if(apt == null)
				return null;

			// Half a zoomed pixel, so the outline runs through pixel centres.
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
			// A right click inside a finished outline removes the selection.
			if(aim.type == AimType.Area)
				CancelSelection();
		}

		#endregion
	}
}
