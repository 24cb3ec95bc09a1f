/*
 * Base for floating tool windows owned by the main form. Closing only hides the window. Whenever
 * the window becomes visible while WasShown is false, it is placed relative to the owner, shifted
 * right by Offset. The IToolForm members map straight onto Form's Visible, Show and Hide, and a
 * TransparentForm helper is created for subclasses to use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using WelmeRa.Forms;

namespace ImagingShop.Forms
{
	public abstract class ToolForm : Form, IToolForm
	{
        protected TransparentForm transparentFrm;

		private MenuItem menuItem;
        /// <summary>
        /// Extra horizontal shift in pixels, added to the window's position when it is placed on
        /// showing.
        /// </summary>
        private int offset = 0;
        /// <summary>
        /// Cleared on close and set only through WasShown; while it is false, every time the window
        /// becomes visible it is moved back to its default spot.
        /// </summary>
        private bool wasShown;

        public MenuItem MenuItem
        {
            get
            {
                return this.menuItem;
            }
        }

        public int Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                this.offset = value;
            }
        }

        public bool WasShown
        {
            get
            {
                return this.wasShown;
            }

            set
            {
                this.wasShown = value;
            }
        }

		public ToolForm(MenuItem menuItem, bool sizable)
		{
			this.menuItem = menuItem;

			this.FormBorderStyle = (sizable ? FormBorderStyle.SizableToolWindow : FormBorderStyle.FixedToolWindow);
			this.ShowInTaskbar = false;

            this.transparentFrm = new TransparentForm(this);
        }

		/// <summary>
		/// Cancelling the close keeps the form and its controls alive so they can be shown again.
		/// Clearing wasShown makes the next show place the window afresh.
		/// </summary>
		protected override void OnClosing(CancelEventArgs cea)
		{
			base.OnClosing(cea);

            // in the case that a user closes the form it should be only hidden
            cea.Cancel = true;
            this.wasShown = false;

            this.Hide();
        }

        protected override void OnVisibleChanged(EventArgs ea)
        {
            if (this.Visible && !this.wasShown)
            {
                int x, y;

                // Owner must be set before the window first becomes visible. For example, a
                // non-maximized owner at (100, 50) with client origin (0, 0) and Offset 200 gives
                // (100+44+200, 50+112) = (344, 162); the same owner when maximized gives (244,
                // 112).
                if (this.Owner.WindowState != FormWindowState.Maximized)
                    x = this.Owner.Location.X + this.Owner.ClientRectangle.Left;
                else
                    x = this.Owner.ClientRectangle.Left;

                if (this.Owner.WindowState != FormWindowState.Maximized)
                    y = this.Owner.Location.Y + this.Owner.ClientRectangle.Top;
                else
                    y = this.Owner.ClientRectangle.Top;

                this.Location = new Point(x + 44 + this.offset, y + 112);
            }

            base.OnVisibleChanged(ea);
        }

        bool IToolForm.Visible
        {
            get
            {
                return this.Visible;
            }

            set
            {
                this.Visible = value;
            }
        }

        void IToolForm.Show()
        {
            this.Show();
        }

        void IToolForm.Hide()
        {
            this.Hide();
        }
	}
}
