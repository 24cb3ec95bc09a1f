/*
 * A selection tool lets the user drag an axis-aligned rectangle and reports it through the
 * ZoomSelected event instead of keeping a selection. CreateSelection starts four equal corner
 * points, and SetPoint moves the dragged corner along with its neighbours. OnMouseUp clamps and
 * reorders the corners, raises ZoomSelected with zoomOut false and the rectangle, then clears the
 * points. CancelSelection raises the event with zoomOut true and an empty rectangle. Masks, the
 * bounding box, select-all and the inside test do nothing or return empty or false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Languages;

namespace CommandInterface.Tools
{
    /// <summary>
    /// Summary description for ZoomTool.
    /// </summary>
    public sealed class ZoomTool : SelectionTool
    {
        private const string PATH_CURSOR = "CommandInterface.Resources.Zoom.cur";

        public delegate void ZoomSelectedDelegate(bool zoomOut, Rectangle zoomRect);
        public event ZoomSelectedDelegate ZoomSelected;

        private Cursor zoomCursor;

        // overrides

        public override string Name { get { return "Zoom"; } }
        public override string DisplayName { get { return "Zoom"; } }
        public override string Description { get { return ""; } }
        public override Rectangle BoundingBox { get { return Rectangle.Empty; } }
        public override bool CanCreateMask { get { return false; } }

        //----------------------------------------------

        public ZoomTool(Language language, Settings settings)
            : base(language, settings)
        {
            // The cursor is read from a resource embedded in this assembly; GetCursor returns it
            // for every aim.
            zoomCursor = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream(PATH_CURSOR));
        }

        private void Flip(ref Point a, ref Point b)
        {
            Point tmp = a;
            a = b;
            b = tmp;
        }

        //-----------------------------------------------------

        public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
        {
            Aim aim;

            CorrectByPixelSize(apt, pixelSize);

            aim = new Aim();

            // Only a selection being created yields a Point aim; with no points, an empty mode or
            // any other mode, the aim is None.
            if (mode == ToolSelectionMode.Empty || points == null)
            {
                aim.type = AimType.None;

                return aim;
            }

            if (mode == ToolSelectionMode.Creating)
            {
                aim.type = AimType.Point;

                return aim;
            }

            aim.type = AimType.None;

            return aim;
        }

        public override Cursor GetCursor(Aim aim)
        {
            return zoomCursor;
        }

        public override void OnMouseUp(ref Aim aim, int max_x, int max_y, Point ptCursor)
        {
            // Clamping and reordering first make points[0] the top-left corner, with points[1] to
            // its right and points[2] below it, so the width and height below are at least 1.
            CorrectSelection(points, max_x, max_y);

            if (aim.type == AimType.Point && points != null)
            {
                if (ZoomSelected != null)
                    ZoomSelected(false, new Rectangle(points[0].X, points[0].Y, points[1].X - points[0].X + 1, points[2].Y - points[0].Y + 1));
            }

            // The drag always ends here: the aim, mode and points are cleared and the selection is
            // repainted.
            aim.type = AimType.None;
            mode = ToolSelectionMode.Empty;
            points = null;

            RepaintSelection();
        }

        public override void CancelSelection()
        {
            if (ZoomSelected != null)
                ZoomSelected(true, Rectangle.Empty);
        }

        public override void SetPoint(Aim aim, int dx, int dy)
        {
            // In the layout CorrectSelection restores, corner 0 is top-left, 1 top-right, 2
            // bottom-left and 3 bottom-right. The dragged corner moves by dx, dy from its start
            // position, and the corners sharing its column and row follow so the shape stays a
            // rectangle. Example: with all four at (10,10), dragging corner 3 by (20,5) gives
            // (10,10), (30,10), (10,15), (30,15).
            if (aim.type == AimType.Point)
            {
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
            }
        }

        public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
        {
            Point[] aptc = CorrectByPixelSize(apt, pixelSize);

            // Left and top come from the smaller coordinates, so a rectangle dragged up or left
            // still draws; it is drawn twice, with pen1 and then pen2.
            int xleft = Math.Min(aptc[0].X, aptc[1].X);
            int ytop = Math.Min(aptc[0].Y, aptc[2].Y);
            int cx = Math.Abs(aptc[3].X - aptc[0].X);
            int cy = Math.Abs(aptc[3].Y - aptc[0].Y);

            grfx.DrawRectangle(pen1, xleft, ytop, cx, cy);
            grfx.DrawRectangle(pen2, xleft, ytop, cx, cy);

        }

        public override void SelectAll(int imageWidth, int imageHeight)
        {
        }

        public override IToolControl[] CreateControls()
        {
            return null;
        }
 
        public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
        {
        }

        protected override bool IsInside(Point pt, Point[] apt)
        {
            return false;
        }

        protected override Aim CreateSelection(Point pt)
        {
            Aim aim = new Aim();

            // A new selection starts as four identical points at the click, with corner 3 as the
            // one being dragged and aptStart recording where every corner started.
            points = new Point[4];

            for (int i = 0; i < 4; i++)
                points[i] = new Point(pt.X, pt.Y);

            aim.type = AimType.Point;
            aim.index = 3;
            aim.aptStart = (Point[])points.Clone();

            return aim;

        }

        protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
        {
            int i;

            if (apt == null)
                return;

            // Each point is clamped into 0..max_x and 0..max_y.
            for (i = 0; i < apt.Length; i++)
            {
                apt[i].X = Math.Min(Math.Max(apt[i].X, 0), max_x);
                apt[i].Y = Math.Min(Math.Max(apt[i].Y, 0), max_y);
            }

            // If the drag crossed over, swapping the left and right pairs and then the top and
            // bottom pairs restores the layout. Example: (30,15), (10,15), (30,10), (10,10)
            // becomes (10,10), (30,10), (10,15), (30,15).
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

        protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
        {
            if (apt == null)
                return null;

            // Shifts a copy of the points by half the pixel size, cast to int before the shift, so
            // 5.0 gives 2 and 1.0 gives 0; the input array is left unchanged.
            int delta = (int)pixelSize >> 1;

            Point[] aptc = (Point[])apt.Clone();

            for (int i = 0; i < aptc.Length; i++)
            {
                aptc[i].X += delta;
                aptc[i].Y += delta;
            }

            return aptc;
        }

        protected override void CancelPoints(ref Aim aim)
        {
        }
    }
}
