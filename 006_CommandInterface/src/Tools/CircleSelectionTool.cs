/*
 * Implements a circle selection stored as five points: top (0), left (1), right (2), bottom (3)
 * and centre (4). The radius is read as the horizontal distance from the centre to the right
 * point. GetAim hit-tests the mouse against the four edge handles and then the interior, and
 * SetPoint then moves points relative to the snapshot in aim.aptStart, which CreateSelection fills
 * at the first click. Dragging a handle resizes symmetrically about the fixed centre, and dragging
 * the area moves all five points. CreateMask renders the circle into a bitmap the size of
 * BoundingBox and turns it into a byte mask.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Languages;

namespace CommandInterface.Tools
{	
	public sealed class CircleSelectionTool : SelectionTool
	{
		public const string NAME = "CircleSelection";
        
        public override string Name
		{
        	get { return NAME; }
		}
        
        public override string DisplayName
        {
        	get { return "Circle Selection"; }
        }

        public override string Description
        {
        	get
			{
        		// With centre (50,40) and right point (80,40) this reports the centre followed by
        		// ", r: 30".
        		return points == null ? ""
        			: PointToString(points[4]) + ", r: " + Convert.ToString(Math.Abs(points[2].X - points[4].X));
			}
        }

		public override Rectangle BoundingBox
		{
			get
			{
				// Both edge pixels are counted: left 20, right 80, top 10 and bottom 70 give
				// Rectangle(20, 10, 61, 61).
				return points == null ? Rectangle.Empty
					: new Rectangle(Math.Min(points[1].X, points[2].X), Math.Min(points[0].Y, points[3].Y),
					                Math.Abs(points[2].X - points[1].X + 1), Math.Abs(points[3].Y - points[0].Y + 1));
			}
		}

		public override bool CanCreateMask
		{
			get { return true; }
		}
		
		public CircleSelectionTool(Language language, Settings settings)
			: base(language, settings)
		{
		}

		public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
		{
			// Hit-testing uses the copy whose edge handles are pushed one pixel outward, so the
			// interior test sees a radius one larger than the one stored.
			Point[] aptPixel = CorrectByPixelSize(apt, pixelSize);
			Aim aim = new Aim();
			
			if(mode == ToolSelectionMode.Empty || points == null)
			{
				aim.type = AimType.None;
				return aim;
			}

			// While a circle is still being drawn, any position counts as a point hit and the tool
			// keeps resizing.
			if(mode == ToolSelectionMode.Creating)
			{
				aim.type = AimType.Point;
				return aim;
			}
			
			if(aptPixel != null)
			{
				// Handles are tested before the interior, so a handle lying on the circle wins
				// over an area drag.
				if(IsAround(pt, aptPixel[0]))
				{
					aim.type = AimType.Point;
					aim.index = 0;
					return aim;
				}
				else if(IsAround(pt, aptPixel[1]))
				{
					aim.type = AimType.Point;
					aim.index = 1;
					return aim;
				}
				else if(IsAround(pt, aptPixel[2]))
				{
					aim.type = AimType.Point;
					aim.index = 2;
					return aim;
				}
				else if(IsAround(pt, aptPixel[3]))
				{
					aim.type = AimType.Point;
					aim.index = 3;
					return aim;
				}
				else if(IsInside(pt, aptPixel))
				{
					aim.type = AimType.Area;
					aim.index = 0;
					return aim;
				}
			}
			
			aim.type = AimType.None;
			return aim;
		}

		public override Cursor GetCursor(Aim aim)
		{
			switch(aim.type)
			{
				case AimType.Point:
					if(aim.index == 0 || aim.index == 3)
						return Cursors.SizeNS;
					else if(aim.index == 1 || aim.index == 2)
						return Cursors.SizeWE;
					// Point hits with any other index fall through to the default cursor.
					break;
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
					// Top and bottom handles follow vertical motion and left and right follow
					// horizontal motion. The sign is flipped for top and left so that moving any
					// handle outward grows the circle. For example, dragging left by dx = -5 gives
					// d = 5, and every edge moves 5 outward.
					int d = aim.index == 0 || aim.index == 3 ? dy : dx;
					if(aim.index == 0 || aim.index == 1) d = -d;
					points[0].Y = aim.aptStart[0].Y - d;
					points[1].X = aim.aptStart[1].X - d;
					points[2].X = aim.aptStart[2].X + d;
					points[3].Y = aim.aptStart[3].Y + d;
					break;
				case AimType.Area:
					// An area drag shifts all five points, centre included, from their start
					// positions.
					for(int i = 0; i < 5; i++)
						points[i] = new Point(aim.aptStart[i].X + dx, aim.aptStart[i].Y + dy);
					break;
			}
		}

		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			// apt must be non-null here, because the padded copy is indexed without a check.
			Point[] aptPixel = CorrectByPixelSize(apt, pixelSize);
			grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			int x = Math.Min(aptPixel[1].X, aptPixel[2].X);
			int y = Math.Min(aptPixel[0].Y, aptPixel[3].Y);
			int w = Math.Abs(aptPixel[2].X - aptPixel[1].X);
			int h = Math.Abs(aptPixel[3].Y - aptPixel[0].Y);
			grfx.FillEllipse(brush, x, y, w, h);
			grfx.DrawEllipse(pen1, x, y, w, h);
			grfx.DrawEllipse(pen2, x, y, w, h);
			// Smoothing is reset before the handles are drawn, so they are drawn without
			// antialiasing.
			grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			
			for(int i = 0; i < 4; i++)
				DrawPoint(grfx, aptPixel[i]);
			// The centre handle is placed at the midpoints; left 20 and right 80 give x = 50.
			DrawPoint(grfx, (aptPixel[1].X + aptPixel[2].X) >> 1, (aptPixel[0].Y + aptPixel[3].Y) >> 1);
		}

		public override void SelectAll(int imageWidth, int imageHeight)
		{
			// Ignored while a circle is being drawn, so the drag in progress is not overwritten.
			if(mode == ToolSelectionMode.Creating) return;
			mode = ToolSelectionMode.Done;
			
			// The largest centred circle is used: a 200 x 100 image gives centre (100,50) and r =
			// 50, touching the top and bottom edges.
			Point pt = new Point(imageWidth >> 1, imageHeight >> 1);
			int r = Math.Min(imageWidth, imageHeight) >> 1;
			
			if(points == null) points = new Point[5];
			points[0] = new Point(pt.X, pt.Y - r);
			points[1] = new Point(pt.X - r, pt.Y);
			points[2] = new Point(pt.X + r, pt.Y);
			points[3] = new Point(pt.X, pt.Y + r);
			points[4] = new Point(pt.X, pt.Y);
			
			RepaintSelection();
		}

		public override IToolControl[] CreateControls()
		{
			IToolControl[] tcs = new IToolControl[1];
			tcs[0] = new SelectionToolControl(language, this);
			return tcs;
		}
		
		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			// With no selection, both ref arguments are left as the caller passed them.
			if(points == null) return;
			
			boundingBox = this.BoundingBox;
			
			Bitmap bmp = new Bitmap(boundingBox.Width, boundingBox.Height,
			                        System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics grfx = Graphics.FromImage(bmp);
			grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			grfx.Clear(Color.Black);
			// White marks the inside of the circle and black the outside; the ellipse fills the
			// whole bounding-box bitmap.
			grfx.FillEllipse(Brushes.White, 0, 0, boundingBox.Width, boundingBox.Height);
			mask = ApplyOpacityBlur(bmp);

			grfx.Dispose();
			bmp.Dispose();
		}

		protected override bool IsInside(Point pt, Point[] apt)
		{
			// This uses a strict Euclidean test: with centre (50,40) and r = 30, point (70,60)
			// lies about 28.3 away and counts as inside.
			return Math.Sqrt(Math.Pow(pt.X - apt[4].X, 2) + Math.Pow(pt.Y - apt[4].Y, 2)) < Math.Abs(apt[2].X - apt[4].X);
		}

		protected override Aim CreateSelection(Point pt)
		{
			// All five points start at the click, giving radius zero.
			points = new Point[5];
			for(int i = 0; i < 5; i++)
				points[i] = new Point(pt.X, pt.Y);
			
			Aim aim = new Aim();
			aim.type = AimType.Point;
			// The returned aim targets the right handle, so later horizontal drags through
			// SetPoint set the radius.
			aim.index = 2;
			// The clone keeps the start positions fixed while points is edited during the drag.
			aim.aptStart = (Point[])points.Clone();
			return aim;
		}

		protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
		{
			if(apt == null) return;
			
			// The radius is read before the centre is clamped, so only the centre is kept within
			// 0..max. The four edge points are rebuilt from it and may extend past the image.
			int r = Math.Abs(apt[2].X - apt[4].X);
			
			apt[4].X = Math.Min(Math.Max(apt[4].X, 0), max_x);
			apt[4].Y = Math.Min(Math.Max(apt[4].Y, 0), max_y);
			apt[0].X = apt[4].X;
			apt[0].Y = apt[4].Y - r;
			apt[1].X = apt[4].X - r;
			apt[1].Y = apt[4].Y;
			apt[2].X = apt[4].X + r;
			apt[2].Y = apt[4].Y;
			apt[3].X = apt[4].X;
			apt[3].Y = apt[4].Y + r;
		}
		
		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			if(apt == null) return null;

			// This works on a copy and moves each edge handle one pixel away from its opposite;
			// top 10 and bottom 70 become 9 and 71, and the centre is unchanged.
			Point[] r = (Point[])apt.Clone();
			
			r[0].Y += r[0].Y < r[3].Y ? -1 : 1;
			r[1].X += r[1].X < r[2].X ? -1 : 1;
			r[2].X += r[2].X < r[1].X ? -1 : 1;
			r[3].Y += r[3].Y < r[0].Y ? -1 : 1;
			
			return r;
		}

		protected override void CancelPoints(ref Aim aim)
		{
		}
	}
}
