/*
 * Gives a docked splitter a grip, centred along its length, that hides or shows the control it
 * sizes. Clicks in the grip go to ToggleSplitter. It optionally shrinks the control in steps
 * before hiding it, restores its size, flips Visible and raises SplitterToggled. Clicks elsewhere
 * start the ordinary drag unless the control is hidden. The mouse handlers keep a hot flag and the
 * cursor current, and painting reads Dock, the hot flag and the collapsed state to draw the grip,
 * its dots and two direction arrows.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelmeRa.Controls
{
    /// <summary>
    /// Look of the grip of a CollapsibleSplitter: Office shows flat dots, Office2003 a shaded bar.
    /// </summary>
    public enum VisualStyles
    {
        Office,
        Office2003
    }

    /// <summary>
    /// Splitter with a grip in its middle: clicking the grip (or ToggleSplitter) hides the control
    /// it sizes and clicking again shows it at its former size. Outside the grip it drags as usual,
    /// except while collapsed.
    /// </summary>
    public sealed class CollapsibleSplitter : Splitter
    {
        const int THICKNESS = 8;
        const int GRIP_LENGTH = 80;
        const int ANIMATION_STEPS = 8;

        Control controlToHide;
        bool useAnimations = true;
        VisualStyles visualStyle = VisualStyles.Office;
        bool hot = false;

        public event EventHandler SplitterToggled;

        public Control ControlToHide
        {
            get { return this.controlToHide; }
            set { this.controlToHide = value; }
        }

        public bool UseAnimations
        {
            get { return this.useAnimations; }
            set { this.useAnimations = value; }
        }

        public VisualStyles VisualStyle
        {
            get { return this.visualStyle; }
            set
            {
                this.visualStyle = value;
                this.Invalidate ();
            }
        }

        /// <summary>
        /// True while the control to hide is hidden.
        /// </summary>
        public bool IsCollapsed
        {
            // False with no control set; true whenever that control is hidden, whether by this
            // splitter or by other code.
            get { return (this.controlToHide != null) && !this.controlToHide.Visible; }
        }

        bool Horizontal
        {
            get { return (this.Dock == DockStyle.Top) || (this.Dock == DockStyle.Bottom); }
        }

        Rectangle GripRect
        {
            get
            {
                // The grip is centred: a 300-wide horizontal splitter puts it at x 110 to 190 over
                // its full height. A splitter shorter than 80 gets a negative offset, and the grip
                // runs past both ends.
                if (this.Horizontal)
                    return new Rectangle ((this.Width - GRIP_LENGTH) / 2, 0, GRIP_LENGTH, this.Height);
                return new Rectangle (0, (this.Height - GRIP_LENGTH) / 2, this.Width, GRIP_LENGTH);
            }
        }

        public CollapsibleSplitter ()
        {
            this.SetStyle (ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            // Docking stretches the length, so the 8 remains the thickness.
            this.Size = new Size (THICKNESS, THICKNESS);
        }

        /// <summary>
        /// Hides the control to hide when it shows, shows it when it is hidden.
        /// </summary>
        public void ToggleSplitter ()
        {
            if (this.controlToHide == null) return;

            bool collapse = this.controlToHide.Visible;

            // Only collapsing animates, and only once the control has a window handle; showing it
            // is immediate.
            if (this.useAnimations && collapse && this.controlToHide.IsHandleCreated)
            {
                Size full = this.controlToHide.Size;
                // Steps i = 7 down to 1 give 7/8 down to 1/8 of the full size: a 200-wide panel
                // goes 175, 150, ..., 25, each step repainted at once through Parent.Refresh.
                for (int i = ANIMATION_STEPS - 1; i > 0; i--)
                {
                    if (this.Horizontal) this.controlToHide.Height = full.Height * i / ANIMATION_STEPS;
                    else this.controlToHide.Width = full.Width * i / ANIMATION_STEPS;
                    this.controlToHide.Parent.Refresh ();
                }
                // The size goes back before hiding, so showing the control again returns it at the
                // size it had.
                this.controlToHide.Size = full;
            }

            this.controlToHide.Visible = !collapse;
            // A collapsed splitter shows the default cursor, since it no longer drags.
            this.Cursor = collapse ? Cursors.Default : (this.Horizontal ? Cursors.HSplit : Cursors.VSplit);
            this.Invalidate ();

            if (this.SplitterToggled != null)
                this.SplitterToggled (this, EventArgs.Empty);
        }

        protected override void OnMouseDown (MouseEventArgs mea)
        {
            // A grip click never reaches the base Splitter, so no drag starts from it.
            if ((this.controlToHide != null) && (mea.Button == MouseButtons.Left) && this.GripRect.Contains (mea.X, mea.Y))
            {
                this.ToggleSplitter ();
                return;
            }
            // A collapsed splitter does not drag.
            if (this.IsCollapsed) return;

            base.OnMouseDown (mea);
        }

        protected override void OnMouseMove (MouseEventArgs mea)
        {
            bool inGrip = this.GripRect.Contains (mea.X, mea.Y);
            // Repaints only when the pointer crosses the grip's edge; hot changes the picture only
            // in the Office style.
            if (inGrip != this.hot)
            {
                this.hot = inGrip;
                this.Invalidate ();
            }
            // The hand shows over the grip, and over the whole bar while collapsed, where dragging
            // is off.
            if (inGrip || this.IsCollapsed) this.Cursor = Cursors.Hand;
            else this.Cursor = this.Horizontal ? Cursors.HSplit : Cursors.VSplit;

            base.OnMouseMove (mea);
        }

        protected override void OnMouseLeave (EventArgs ea)
        {
            this.hot = false;
            this.Invalidate ();
            base.OnMouseLeave (ea);
        }

        protected override void OnPaint (PaintEventArgs pea)
        {
            Graphics g = pea.Graphics;
            g.Clear (SystemColors.Control);

            Rectangle grip = this.GripRect;
            if (this.visualStyle == VisualStyles.Office2003)
            {
                // Shades across the thickness: light at the top or left edge, dark at the other.
                LinearGradientBrush brush = new LinearGradientBrush (grip, SystemColors.ControlLightLight, SystemColors.ControlDark, this.Horizontal ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);
                g.FillRectangle (brush, grip);
                brush.Dispose ();
            }
            else if (this.hot)
            {
                g.FillRectangle (SystemBrushes.ControlLight, grip);
            }

            // A row of dots along the grip, with an arrow at each end pointing where a click moves
            // the edge.
            int dots = (GRIP_LENGTH - 2 * THICKNESS) / 3;
            // With these constants, (80 - 16) / 3 gives 21 dots, 3 pixels apart, starting 8 in
            // from the grip's start. Each dot is a dark pixel with a light one diagonally below
            // and to the right.
            for (int i = 0; i < dots; i++)
            {
                int x = this.Horizontal ? grip.X + THICKNESS + 3 * i : grip.X + grip.Width / 2 - 1;
                int y = this.Horizontal ? grip.Y + grip.Height / 2 - 1 : grip.Y + THICKNESS + 3 * i;
                g.FillRectangle (SystemBrushes.ControlLightLight, x + 1, y + 1, 1, 1);
                g.FillRectangle (SystemBrushes.ControlDarkDark, x, y, 1, 1);
            }

            // The arrow points towards the hidden control when it shows, away from it when hidden.
            bool towards = !this.IsCollapsed;
            int sign;
            // Example: docked Left and showing, sign is -1. On an 8-wide bar c is 4, so the base
            // sits at x 5 and the tip at x 2, pointing left. When collapsed, sign flips and the
            // tip points right.
            if (this.Dock == DockStyle.Left || this.Dock == DockStyle.Top) sign = towards ? -1 : 1;
            else sign = towards ? 1 : -1;

            int c = (this.Horizontal ? grip.Height : grip.Width) / 2;
            for (int end = 0; end < 2; end++)
            {
                int along = (end == 0) ? grip.X + 2 + THICKNESS / 2 : grip.Right - 2 - THICKNESS / 2;
                if (!this.Horizontal) along = (end == 0) ? grip.Y + 2 + THICKNESS / 2 : grip.Bottom - 2 - THICKNESS / 2;
                Point[] arrow;
                if (this.Horizontal)
                    arrow = new Point[] { new Point (along - 3, c - sign * 1), new Point (along + 3, c - sign * 1), new Point (along, c + sign * 2) };
                else
                    arrow = new Point[] { new Point (c - sign * 1, along - 3), new Point (c - sign * 1, along + 3), new Point (c + sign * 2, along) };
                g.FillPolygon (SystemBrushes.ControlText, arrow);
            }

            // Edge lines, light on the top or left side and dark on the opposite one, frame the
            // bar.
            if (this.Horizontal)
            {
                g.DrawLine (SystemPens.ControlLightLight, 0, 0, this.Width - 1, 0);
                g.DrawLine (SystemPens.ControlDark, 0, this.Height - 1, this.Width - 1, this.Height - 1);
            }
            else
            {
                g.DrawLine (SystemPens.ControlLightLight, 0, 0, 0, this.Height - 1);
                g.DrawLine (SystemPens.ControlDark, this.Width - 1, 0, this.Width - 1, this.Height - 1);
            }
        }
    }
}
