/*
 * Ellipse selection tool that keeps its selection as four corners of an axis-aligned box enclosing
 * the ellipse: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right, once CorrectSelection has
 * ordered them. The inherited points array and mode are the shared state. CreateSelection starts a
 * drag with all corners at the click, and GetAim classifies a mouse position as a corner, edge,
 * interior or nothing. GetCursor turns that aim into a resize cursor, and SetPoint applies the
 * drag offset while keeping the four points a rectangle. CreateMask draws the ellipse into a
 * bitmap the size of BoundingBox and turns it into a byte mask.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace CommandInterface.Tools
{
    /// <summary>
    /// Creates a selection of an ellipse.
    /// </summary>
    public sealed class EllipseSelectionTool : SelectionTool
    {
        /// <summary>
        /// Name of this tool.
        /// </summary>
        public const string NAME = "EllipseSelection";

        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        public override string Name
        {
            get { return NAME; }
        }

        /// <summary>
        /// Gets the display name of the tool.
        /// </summary>
        public override string DisplayName
        {
            get { return "Ellipse Selection"; }
        }

        /// <summary>
        /// Gets a description for this tool.
        /// </summary>
        public override string Description
        {
            get
            {
                // Width comes from corners 0 and 1 and height from corners 0 and 3; for example
                // points[0]=(10,20), points[1]=(50,20), points[3]=(50,80) gives "w: 40, h: 60".
                if (points == null)
                {
                    return "";
                }
                else
                {
                    return PointToString(points[0]) + ", w: " + Convert.ToString(
                        Math.Abs(points[1].X - points[0].X)) + ", h: " + Convert.ToString(
                        Math.Abs(points[3].Y - points[0].Y));
                }
            }
        }

        /// <summary>
        /// Gets the bounding box around the selection.
        /// </summary>
        public override Rectangle BoundingBox
        {
            get
            {
                if (points == null)
                {
                    return Rectangle.Empty;
                }
                else
                {
                    // The +1 counts both edge pixels, so corners at x 10 and 50 give a width of 41
                    // and a box that includes column 50.
                    return new Rectangle(Math.Min(points[0].X, points[1].X), Math.Min(
                        points[0].Y, points[2].Y), Math.Abs(points[3].X - points[0].X + 1),
                        Math.Abs(points[3].Y - points[0].Y + 1));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the mask is computed by CreateMask() or is null.
        /// </summary>
        public override bool CanCreateMask
        {
            get { return true; }
        }

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the EllipseSelectionTool class.
        /// </summary>
        /// <param name="language">Language.</param>
        /// <param name="settings">Settings.</param>
        public EllipseSelectionTool(Languages.Language language, Settings settings)
            : base(language, settings)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Flips two points.
        /// </summary>
        /// <param name="a">Point a.</param>
        /// <param name="b">Point b.</param>
        private void Flip(ref Point a, ref Point b)
        {
            Point tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// Gets the aim for specified point.
        /// </summary>
        /// <param name="pt">Point.</param>
        /// <param name="apt">Points.</param>
        /// <param name="pixelSize">Pixel size.</param>
        /// <returns>Aim.</returns>
        public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
        {
            // Hit-testing uses the same enlarged copy of the screen points that OnPaintPoints
            // draws, so the handles and the areas that react to the mouse line up.
            Point[] aptCorrect = CorrectByPixelSize(apt, pixelSize);
            Aim aim = new Aim();
            if (mode == ToolSelectionMode.Empty || points == null)
            {
                aim.type = AimType.None;
                return aim;
            }
            // While the selection is still being created, every position reports a point aim,
            // whatever the mouse is over.
            if (mode == ToolSelectionMode.Creating)
            {
                aim.type = AimType.Point;
                return aim;
            }
            if (aptCorrect != null)
            {
                // Corners are tested before edges, so a position near a corner resizes both axes
                // rather than one edge.
                for (int k = 0; k < 4; k++)
                {
                    if (IsAround(pt, aptCorrect[k]))
                    {
                        aim.type = AimType.Point;
                        aim.index = k;
                        return aim;
                    }
                }
                // Horizontal edges count only strictly between the x of corners 0 and 1, within 2
                // pixels vertically. Index 0 is the top edge and 1 the bottom; SetPoint and
                // GetCursor rely on this numbering.
                if (pt.X > aptCorrect[0].X && pt.X < aptCorrect[1].X)
                {
                    if (Math.Abs(pt.Y - aptCorrect[0].Y) < 3)
                    {
                        aim.type = AimType.Line;
                        aim.index = 0;
                        return aim;
                    }
                    if (Math.Abs(pt.Y - aptCorrect[2].Y) < 3)
                    {
                        aim.type = AimType.Line;
                        aim.index = 1;
                        return aim;
                    }
                }
                // Vertical edges follow the same rule, with index 2 for the left edge and 3 for
                // the right.
                if (pt.Y > aptCorrect[0].Y && pt.Y < aptCorrect[2].Y)
                {
                    if (Math.Abs(pt.X - aptCorrect[0].X) < 3)
                    {
                        aim.type = AimType.Line;
                        aim.index = 2;
                        return aim;
                    }
                    if (Math.Abs(pt.X - aptCorrect[1].X) < 3)
                    {
                        aim.type = AimType.Line;
                        aim.index = 3;
                        return aim;
                    }
                }
                // The interior test uses the whole box, not the ellipse, so clicking the box
                // corners outside the curve still moves the selection.
                if (IsInside(pt, aptCorrect))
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
        /// Gets the cursor for specified aim.
        /// </summary>
        /// <param name="aim">Aim.</param>
        /// <returns>Cursor.</returns>
        public override Cursor GetCursor(Aim aim)
        {
            switch (aim.type)
            {
                case AimType.Point:
                    // Corners 0 and 3 lie on the top-left to bottom-right diagonal; 1 and 2 lie on
                    // the other diagonal.
                    if (aim.index == 0 || aim.index == 3)
                    {
                        return Cursors.SizeNWSE;
                    }
                    else
                    {
                        return Cursors.SizeNESW;
                    }
                case AimType.Line:
                    if (aim.index == 0 || aim.index == 1)
                    {
                        return Cursors.SizeNS;
                    }
                    else
                    {
                        return Cursors.SizeWE;
                    }
                case AimType.Area:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Default;
            }
        }

        /// <summary>
        /// Sets a point.
        /// </summary>
        /// <param name="aim">Aim.</param>
        /// <param name="dx">Displacement in X.</param>
        /// <param name="dy">Displacement in Y.</param>
        public override void SetPoint(Aim aim, int dx, int dy)
        {
            switch(aim.type)
            {
                case AimType.Point:
                    // The new position is the snapshot in aim.aptStart plus dx,dy, so the
                    // displacement is measured from where the drag began, not from the previous
                    // call.
                    points[aim.index].X = aim.aptStart[aim.index].X + dx;
                    points[aim.index].Y = aim.aptStart[aim.index].Y + dy;
                    // The two corners sharing an edge with the dragged one follow it. For example,
                    // moving corner 0 from (10,20) by (5,-3) gives (15,17), so points[2].X becomes
                    // 15 and points[1].Y becomes 17.
                    switch(aim.index)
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
                case AimType.Line:
                    // An edge drag changes only one coordinate, copied to both corners on that
                    // edge.
                    switch(aim.index)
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
                case AimType.Area:
                    // A move shifts all four corners by the same offset; no clamping happens here.
                    for (int k = 0; k < 4; k++)
                    {
                        points[k] = new Point(aim.aptStart[k].X + dx, aim.aptStart[k].Y + dy);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the points.
        /// </summary>
        /// <param name="grfx">Graphics.</param>
        /// <param name="apt">Points.</param>
        /// <param name="pixelSize">Pixel size.</param>
        public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
        {
            Point[] aptCorrect = CorrectByPixelSize(apt, pixelSize);
            // The drawn rectangle spans corner 0 to corner 3 in corrected screen points, without
            // the +1 that BoundingBox adds.
            Rectangle rect = new Rectangle(Math.Min(aptCorrect[0].X, aptCorrect[1].X),
                Math.Min(aptCorrect[0].Y, aptCorrect[2].Y),
                Math.Abs(aptCorrect[3].X - aptCorrect[0].X),
                Math.Abs(aptCorrect[3].Y - aptCorrect[0].Y));
            grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grfx.FillEllipse(brush, rect);
            grfx.DrawEllipse(pen1, rect);
            grfx.DrawEllipse(pen2, rect);
            // Smoothing is switched back to None before the handles are drawn, so the high-quality
            // setting applies only to the ellipse.
            grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            for (int k = 0; k < 4; k++)
            {
                DrawPoint(grfx, aptCorrect[k]);
            }
            // Halving by shift gives the midpoints, for example x 10 and 50 give cx 30. Handles
            // are drawn at the four edge midpoints and the centre, in addition to the corners.
            int cx = (aptCorrect[0].X + aptCorrect[1].X) >> 1;
            int cy = (aptCorrect[0].Y + aptCorrect[2].Y) >> 1;
            DrawPoint(grfx, cx, aptCorrect[0].Y);
            DrawPoint(grfx, aptCorrect[0].X, cy);
            DrawPoint(grfx, aptCorrect[1].X, cy);
            DrawPoint(grfx, cx, aptCorrect[2].Y);
            DrawPoint(grfx, cx, cy);
        }

        /// <summary>
        /// Selects entire image.
        /// </summary>
        /// <param name="imageWidth">Image width.</param>
        /// <param name="imageHeight">Image height.</param>
        public override void SelectAll(int imageWidth, int imageHeight)
        {
            // SelectAll has no effect during creation. Otherwise the corners go to the last pixel
            // of each axis: a 640x480 image gives corner 3 at (639,479), and BoundingBox then
            // yields 640x480.
            if (mode == ToolSelectionMode.Creating)
            {
                return;
            }
            mode = ToolSelectionMode.Done;
            if (points == null)
            {
                // An existing array is reused; only a missing one is allocated.
                points = new Point[4];
            }
            points[0] = new Point(0, 0);
            points[1] = new Point(imageWidth - 1, 0);
            points[2] = new Point(0, imageHeight - 1);
            points[3] = new Point(imageWidth - 1, imageHeight - 1);
            RepaintSelection();
        }

        /// <summary>
        /// Returns an array of controls.
        /// </summary>
        /// <returns>Controls.</returns>
        public override IToolControl[] CreateControls()
        {
            IToolControl[] ctrls = new IToolControl[1];
            ctrls[0] = new SelectionToolControl(language, this);
            return ctrls;
        }

        /// <summary>
        /// Creates a mask of specified size.
        /// </summary>
        /// <param name="boundingBox">Bounding box.</param>
        /// <param name="mask">Mask.</param>
        public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
        {
            // With no selection, both ref arguments are left as they were.
            if (points == null)
            {
                return;
            }
            // The caller's boundingBox is overwritten with the selection's box, and the bitmap has
            // exactly that size. A black background with a white ellipse filling the whole bitmap
            // inscribes the ellipse in the box.
            boundingBox = BoundingBox;
            Bitmap bitmap = new Bitmap(boundingBox.Width, boundingBox.Height,
                PixelFormat.Format32bppPArgb);
            Graphics grfx = Graphics.FromImage(bitmap);
            grfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            grfx.Clear(Color.Black);
            grfx.FillEllipse(Brushes.White, 0, 0, boundingBox.Width,
                boundingBox.Height);
            // The mask is taken from the bitmap before the graphics object and bitmap are
            // disposed.
            mask = ApplyOpacityBlur(bitmap);
            grfx.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Gets a value indicating whether specified point is inside the aim polygon.
        /// </summary>
        /// <param name="pt">Point.</param>
        /// <param name="apt">Points.</param>
        /// <returns>True if the point is inside, false otherwise.</returns>
        protected override bool IsInside(Point pt, Point[] apt)
        {
            // The bounds are inclusive and assume apt[0] is top-left and apt[3] is bottom-right,
            // the order CorrectSelection produces.
            return (pt.X >= apt[0].X && pt.Y >= apt[0].Y &&
                pt.X <= apt[3].X && pt.Y <= apt[3].Y);
        }

        /// <summary>
        /// Creates a selection.
        /// </summary>
        /// <param name="pt">Point.</param>
        /// <returns>Aim.</returns>
        protected override Aim CreateSelection(Point pt)
        {
            // All four corners start at the click, and the aim is set on corner 3, so later
            // SetPoint calls drag the bottom-right corner away from the fixed top-left one. The
            // aptStart copy fixes the reference that the offsets are added to.
            points = new Point[4];
            for (int i = 0; i < 4; i++)
            {
                points[i] = new Point(pt.X, pt.Y);
            }
            Aim aim = new Aim();
            aim.type = AimType.Point;
            aim.index = 3;
            aim.aptStart = (Point[])points.Clone();
            return aim;
        }

        /// <summary>
        /// Corrects points of the selection so they are inside specified bounds.
        /// </summary>
        /// <param name="apt">Points.</param>
        /// <param name="max_x">Width.</param>
        /// <param name="max_y">Height.</param>
        protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
        {
            if (apt == null)
            {
                return;
            }
            // Each coordinate is clamped to [0, max]; with max_x 639, x -5 becomes 0 and x 700
            // becomes 639.
            for (int k = 0; k < apt.Length; k++)
            {
                apt[k].X = Math.Min(Math.Max(apt[k].X, 0), max_x);
                apt[k].Y = Math.Min(Math.Max(apt[k].Y, 0), max_y);
            }
            // If the left and right sides have crossed, as when the creation drag went leftwards,
            // the left and right corner pairs swap so 0 and 2 are on the left. The vertical test
            // below does the same for top and bottom, so a drag up and to the left triggers both
            // swaps.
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
        /// Corrects points by pixel size.
        /// </summary>
        /// <param name="apt">Points.</param>
        /// <param name="pixelSize">Pixel size.</param>
        /// <returns>Corrected points.</returns>
        protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
        {
            if (apt == null)
            {
                return null;
            }
            // Corrections go into a copy, so the caller's points stay in their original
            // coordinates.
            Point[] aptReturn = (Point[])apt.Clone();
            // When an image pixel covers more than one screen pixel, the right and bottom corners
            // are pushed out by one pixel's width so the outline encloses the far pixel. With
            // pixelSize 4, corner 1 at x 100 becomes 104; a fractional size such as 2.5 is
            // truncated to 2.
            if (pixelSize > 1)
            {
                aptReturn[1].X += (int)pixelSize;
                aptReturn[2].Y += (int)pixelSize;
                aptReturn[3].X += (int)pixelSize;
                aptReturn[3].Y += (int)pixelSize;
            }
            return aptReturn;
        }

        /// <summary>
        /// Cancels points.
        /// </summary>
        /// <param name="aim">Aim.</param>
        protected override void CancelPoints(ref Aim aim)
        {

        }

        #endregion
    }
}
