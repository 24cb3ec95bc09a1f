/*
 * Defines a selection tool for marking two eyes, each drawn as two ellipses, plus a small options
 * panel for that tool. The tool works on an 18-point array: indices 0–7 belong to the first eye,
 * 8–15 to the second, and 16 and 17 are single points for the first and second eye. Within each
 * ellipse the four handles are ordered top, left, right, bottom. The firstEyeSelected flag picks
 * which group is drawn in white and which one MovePoints shifts. CreateControls pairs the generic
 * selection control with EyeSelectionToolControl, which holds the tool it was created for.
 */
#region Using

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using CommandInterface.Commands;
using Languages;

#endregion

namespace CommandInterface.Tools
{
    /// <summary>
    /// Summary description for EyeSelectionTool.
    /// </summary>
    public sealed class EyeSelectionTool : SelectionTool
    {
        public const string NAME = "EyeSelection";

        public override string Name
        {
            get { return NAME; }
        }

        public override string DisplayName
        {
            get { return "Eye Selection"; }
        }

        public override string Description
        {
            get { return ""; }
        }

        public override Rectangle BoundingBox
        {
            get { return Rectangle.Empty; }
        }

        /// <summary>
        /// When true, points 0–7 and 16 are drawn white and are the ones moved; when false, points
        /// 8–15 and 17 are.
        /// </summary>
        bool firstEyeSelected = true;

        public EyeSelectionTool(Language language)
            : base(language)
        {
        }

        private void Flip(ref Point a, ref Point b)
        {
            Point c = a;
            a = b;
            b = c;
        }



        #region ITool implementation

        /// <summary>
        /// Hit-tests pt against the handles. Inside the loop, apt must hold at least 18 points.
        /// </summary>
        public override Aim GetAim(Point pt, Point[] apt, int pixelSize)
        {
            // The override below returns apt unchanged, so coordinates are tested as given.
            apt = CorrectByPixelSize(apt, pixelSize);

            Aim aim = new Aim();

            if (mode == ToolSelectionMode.None || points == null)
            {
                aim.type = AimType.None;
                return aim;
            }


            // While creating, the aim is a point with the default index.
            if (mode == ToolSelectionMode.Creating)
            {
                aim.type = AimType.Point;
                return aim;
            }


            if (apt != null)
            {
                // Handles are tested in index order and the first match wins. If apt[3] and
                // apt[16] are both near pt, index 3 is returned.
                for (int i = 0; i < 18; ++i)
                {
                    if (IsAround(pt, apt[i]))
                    {
                        aim.type = AimType.Point;
                        aim.index = i;
                        return aim;
                    }
                }
            }

            aim.type = AimType.None;
            return aim;
        }

        /// <summary>
        /// Top and bottom handles get a vertical-resize cursor and left and right handles a
        /// horizontal one. Indices 16 and 17, or any other point index, get SizeAll.
        /// </summary>
        public override Cursor GetCursor(Aim aim)
        {
            if (aim.type == AimType.Point)
            {
                if (aim.index == 0 || aim.index == 3 || aim.index == 8 || aim.index == 11 ||
                    aim.index == 4 || aim.index == 7 || aim.index == 12 || aim.index == 15)
                    return Cursors.SizeNS;

                if (aim.index == 1 || aim.index == 2 || aim.index == 9 || aim.index == 10 ||
                    aim.index == 5 || aim.index == 6 || aim.index == 13 || aim.index == 14)
                    return Cursors.SizeWE;

                return Cursors.SizeAll;
            }
            return Cursors.Default;
        }

        #endregion



        #region SelectionTool implementation

        /// <summary>
        /// The second eye is drawn first and the first eye over it, so overlapping outlines show
        /// the first eye on top. The two single points are drawn last.
        /// </summary>
        public override void OnPaintPoints(
            Graphics grfx, Point[] apt, int pixelSize)
        {
            apt = CorrectByPixelSize(apt, pixelSize);

            DrawEllipse(grfx,
                apt[8], apt[9], apt[10], apt[11], !firstEyeSelected);

            DrawEllipse(grfx,
                apt[12], apt[13], apt[14], apt[15], !firstEyeSelected);

            DrawEllipse(grfx,
                apt[0], apt[1], apt[2], apt[3], firstEyeSelected);

            DrawEllipse(grfx,
                apt[4], apt[5], apt[6], apt[7], firstEyeSelected);

            DrawPoint(grfx, apt[17], !firstEyeSelected);
            DrawPoint(grfx, apt[16], firstEyeSelected);
        }

        public override void SelectAll(int imageWidth, int imageHeight)
        {
        }

        public override IToolControl[] CreateControls()
        {
            return new IToolControl[] {
                new SelectionToolControl(language, this),
                new EyeSelectionToolControl(this)
            };
        }

        public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
        {
        }

        #endregion



        /// <summary>
        /// Always returns false, so no position counts as inside this selection; hits come only
        /// from GetAim's handle test.
        /// </summary>
        protected override bool IsInside(Point pt, Point[] apt)
        {
            return false;
        }

        /// <summary>
        /// Only points 16 and 17 are clamped to 0..max. The ellipse handles are not clamped; each
        /// opposite pair is swapped so top lies above bottom and left lies left of right. For
        /// example, apt[0].Y=50 and apt[3].Y=20 swap whole points, X included.
        /// </summary>
        protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
        {
            if (apt != null)
            {
                apt[16].X = Math.Min(Math.Max(apt[16].X, 0), max_x);
                apt[16].Y = Math.Min(Math.Max(apt[16].Y, 0), max_y);
                apt[17].X = Math.Min(Math.Max(apt[17].X, 0), max_x);
                apt[17].Y = Math.Min(Math.Max(apt[17].Y, 0), max_y);

                if (apt[0].Y > apt[3].Y)
                    Flip(ref apt[0], ref apt[3]);

                if (apt[1].X > apt[2].X)
                    Flip(ref apt[1], ref apt[2]);

                if (apt[4].Y > apt[7].Y)
                    Flip(ref apt[4], ref apt[7]);

                if (apt[5].X > apt[6].X)
                    Flip(ref apt[5], ref apt[6]);

                if (apt[8].Y > apt[11].Y)
                    Flip(ref apt[8], ref apt[11]);

                if (apt[9].X > apt[10].X)
                    Flip(ref apt[9], ref apt[10]);

                if (apt[12].Y > apt[15].Y)
                    Flip(ref apt[12], ref apt[15]);

                if (apt[13].X > apt[14].X)
                    Flip(ref apt[13], ref apt[14]);
            }
        }

        protected override Point[] CorrectByPixelSize(Point[] apt, int pixelSize)
        {
            return apt;
        }

        /// <summary>
        /// Wraps the move in a SelectionCommand listing the selected eye's nine indices, then hands
        /// it to PerformCommand.
        /// </summary>
        public override void MovePoints(int dx, int dy)
        {
            SelectionCommand command =
                new SelectionCommand(language, this, SelectionCommandType.MovePoints);

            command.Indexes = firstEyeSelected ?
                new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 16 } :
                new int[] { 8, 9, 10, 11, 12, 13, 14, 15, 17 };
            command.Dx = dx;
            command.Dy = dy;
            PerformCommand(command, true, true);
        }

        /// <summary>
        /// The bounding box takes its horizontal span from pt1/pt2 and its vertical span from
        /// pt0/pt3. Min and Abs keep it valid even when pairs are unordered: pt1.X=40 and pt2.X=10
        /// give x=10, width=30.
        /// </summary>
        private void DrawEllipse(Graphics grfx,
            Point pt0, Point pt1, Point pt2, Point pt3, bool light)
        {
            Rectangle rect = new Rectangle(
                Math.Min(pt1.X, pt2.X), Math.Min(pt0.Y, pt3.Y),
                Math.Abs(pt2.X - pt1.X), Math.Abs(pt3.Y - pt0.Y));

            // Anti-aliasing is on only for the ellipse and is reset to None before the handles are
            // drawn.
            grfx.SmoothingMode = SmoothingMode.HighQuality;
            grfx.DrawEllipse(light ? Pens.White : Pens.Black, rect);
            grfx.SmoothingMode = SmoothingMode.None;

            DrawPoint(grfx, pt0, light);
            DrawPoint(grfx, pt1, light);
            DrawPoint(grfx, pt2, light);
            DrawPoint(grfx, pt3, light);
        }

        protected override void CancelPoints(ref Aim aim)
        {
        }
    }



    /// <summary>
    /// Summary description for EyeSelectionToolControl.
    /// </summary>
    public sealed class EyeSelectionToolControl : UserControl, IToolControl
    {
        /// <summary>
        /// These match the 168×96 size that InitializeComponent gives the control.
        /// </summary>
        private const int DEFAULT_WIDTH = 168;
        private const int DEFAULT_HEIGHT = 96;

        private System.Windows.Forms.RadioButton rbInnerSelection;
        private System.Windows.Forms.RadioButton rbOuterSelection;
        private System.Windows.Forms.CheckBox chbSingleEye;

        private EyeSelectionTool tool;

        public ITool Tool
        {
            get { return tool; }
        }

        /// <summary>
        /// The tab title is the tool's Name, "EyeSelection".
        /// </summary>
        public string TabName
        {
            get { return tool.Name; }
        }

        public Size DefaultSize
        {
            get { return new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT); }
        }

        public bool AllowColorPick
        {
            get { return false; }
        }

        public bool AllowReset
        {
            get { return false; }
        }

        public bool AllowApply
        {
            get { return false; }
        }

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Child controls are built before the tool reference is stored.
        /// </summary>
        public EyeSelectionToolControl(EyeSelectionTool tool)
        {
            InitializeComponent();
            this.tool = tool;
        }

        /// <summary>
        /// Disposes the designer container only during explicit disposal, then lets the base class
        /// release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two radio buttons and a check box down the left edge at y=8, 32 and 64, each
        /// 152×24.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbInnerSelection = new System.Windows.Forms.RadioButton();
            this.rbOuterSelection = new System.Windows.Forms.RadioButton();
            this.chbSingleEye = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // rbInnerSelection
            // 
            this.rbInnerSelection.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.rbInnerSelection.Location = new System.Drawing.Point(8, 8);
            this.rbInnerSelection.Name = "rbInnerSelection";
            this.rbInnerSelection.Size = new System.Drawing.Size(152, 24);
            this.rbInnerSelection.TabIndex = 0;
            this.rbInnerSelection.Text = "inner selection (lens)";
            // 
            // rbOuterSelection
            // 
            this.rbOuterSelection.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.rbOuterSelection.Location = new System.Drawing.Point(8, 32);
            this.rbOuterSelection.Name = "rbOuterSelection";
            this.rbOuterSelection.Size = new System.Drawing.Size(152, 24);
            this.rbOuterSelection.TabIndex = 1;
            this.rbOuterSelection.Text = "outer selection (retina)";
            // 
            // chbSingleEye
            // 
            this.chbSingleEye.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.chbSingleEye.Location = new System.Drawing.Point(8, 64);
            this.chbSingleEye.Name = "chbSingleEye";
            this.chbSingleEye.Size = new System.Drawing.Size(152, 24);
            this.chbSingleEye.TabIndex = 2;
            this.chbSingleEye.Text = "single eye only";
            // 
            // EyeSelectionToolControl
            // 
            this.Controls.Add(this.chbSingleEye);
            this.Controls.Add(this.rbOuterSelection);
            this.Controls.Add(this.rbInnerSelection);
            this.Name = "EyeSelectionToolControl";
            this.Size = new System.Drawing.Size(168, 96);
            this.ResumeLayout(false);
        }
    }
}
