/*
 * A toolbar that lays PushButtons out in wrapping rows, or in columns when Vertical. It is built
 * either from a menu tree, turning IconMenuItems that have images into buttons whose clicks
 * perform the menu item, or from a ready button array whose clicks are re-raised through
 * ButtonClick. Large picks the image lists and the button size. Every resize hides separators that
 * would lead, trail or follow another separator, then positions the visible buttons. ButtonState
 * reads and writes the availability of the non-separator buttons as one array.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using System.Runtime.CompilerServices;

using WelmeRa.Components;

namespace WelmeRa.Controls
{
    public sealed class ToolBarControl : Control, IAvailable
    {
        public delegate void ButtonClickDelegate (PushButton button);



        public const int BUTTON_SMALL_SIZE = 16;
        public const int BUTTON_LARGE_SIZE = 24;

        public const int SEPARATOR_SIZE = 4;

        /// <summary>
        /// SPACING is padding added to each icon size in ButtonSize; OFFSET is the margin before
        /// the first button in a row or column.
        /// </summary>
        const int SPACING = 6;
        const int OFFSET = 2;

        bool available = true;



        /// <summary>
        /// Hiding the toolbar also marks it unavailable; setting Visible alone does not change this
        /// flag.
        /// </summary>
        public bool Available
        {
            get { return this.available; }
            set
            {
                this.available = value;
                this.Visible = value;
            }
        }

        public PushButton[] Buttons
        {
            get { return this.buttons; }
        }

        public int ButtonCount
        {
            get
            {
                if (this.buttons == null) return 0;

                int count = 0;
                foreach (PushButton button in this.buttons)
                    if (!button.Separator) count++;

                return count;
            }
        }

        /// <summary>
        /// Slot 0 is unused and always false; slots 1..ButtonCount follow the non-separator buttons
        /// in order, e.g. [A, separator, B] gives {false, A.Available, B.Available}. Returns null
        /// when there are no such buttons.
        /// </summary>
        public bool[] ButtonState
        {
            get
            {
                int count = this.ButtonCount;

                if ((this.buttons == null) || (count == 0)) return null;

                bool[] state = new bool[count+1];
                state [0] = false;

                int index = 1;
                foreach (PushButton button in this.buttons)
                    if (!button.Separator) state [index++] = button.Available;

                return state;
            }
            set
            {
                // An array whose length is not ButtonCount + 1 is ignored entirely.
                if ((this.buttons == null) || (value == null) || (value.Length == 0) || (this.ButtonCount != value.Length - 1)) return;

                int index = 1;

                PushButton first = null;
                PushButton last = null;

                foreach (PushButton button in this.buttons)
                {
                    // A separator is shown only after a visible normal button: for [sep, A, sep,
                    // sep, B, sep] with A on and B off, only A and the separator after it survive
                    // the loop, and that trailing separator is then hidden below.
                    if (button.Separator)
                    {
                        if (last == null) button.Available = false;
                        else button.Available = !last.Separator;
                    }
                    else if (index == value.Length) button.Available = false;
                    else button.Available = value [index++];

                    if (button.Available)
                    {
                        if (first == null) first = button;
                        last = button;
                    }
                }

                if ((first != null) && first.Separator) first.Available = false;
				if ((last != null) && last.Separator) last.Available = false;
            }
        }

        public int ButtonSize
        {
			// Large gives 24 + 6 = 30 pixels, small gives 16 + 6 = 22.
			get { return (this.large ? BUTTON_LARGE_SIZE : BUTTON_SMALL_SIZE) + SPACING; }
        }

        bool large = true;

        public bool Large
        {
            get { return this.large; }
            set
            {
                // Switching gives every button the matching normal and disabled image lists and
                // then resizes the buttons.
                this.large = value;

				if (this.buttons == null) return;

                foreach (PushButton button in this.buttons)
                {
                    button.ImageList = (this.large ? this.largeImageList : this.smallImageList);
                    button.ImageListDisabled = (this.large ? this.largeImageListDisabled : this.smallImageListDisabled);
                }

                this.UpdateButtonsSizes ();
            }
        }
        
        /// <summary>
        /// Sums the widths of all buttons, hidden ones included.
        /// </summary>
        public int FullWidth
        {
            get
            {
                if (this.buttons == null) return 0;

                int fullWidth = 0;
                foreach (PushButton button in this.buttons)
                    fullWidth += (button.Width);

                return fullWidth;
            }
        }
        
        public int FullHeight
        {
            get
            {
                if (this.buttons == null) return 0;

                int onormal = 0;
                int oseps = 0;

                int i;
                for (i = 0; i < this.buttons.Length; i++)
                    if (this.buttons [i].Available)
                    {
                        if (this.buttons [i].Separator) oseps++;
                        else onormal++;
                    }

                // Estimates the row count by spreading the visible widths over the control width:
                // large, 5 buttons and 1 separator at Width 100 give ceil(158 / 100) = 2 rows, so
                // 2 * 30 + 4 = 64, plus 1 for the border lines.
                if (onormal == 0) return 0;
                
                int height = ((int) Math.Ceiling ((this.ButtonSize * onormal + 4 * oseps + 4) / (double) this.Width)) * this.ButtonSize + 4;
                if (this.drawLines) height++;

                return height;
            }
        }

        bool vertical = false;

        public bool Vertical
        {
            get { return this.vertical; }
            set
            {
                // Propagates to the buttons, then resizes them and lays them out again; with no
                // buttons, only the flag changes.
                this.vertical = value;
                if (this.buttons != null)
                {
                    foreach (PushButton button in this.buttons)
                        button.Vertical = value;

                    this.UpdateButtonsSizes ();
                    this.PerformResize ();
                }
            }
        }

		int spacing = 0;
		
		public int Spacing
		{
			get { return this.spacing; }
			// Extra gap after each button in the layout; negative values become 0.
			set { this.spacing = Math.Max (0, value); }
		}

        bool drawLines = true;

        public bool DrawLines
        {
            get { return this.drawLines; }
            set { this.drawLines = value; }
        }

        ButtonClickDelegate pePushButtonClick;
        PushButton[] buttons = null;

        ImageList smallImageList;
        ImageList smallImageListDisabled;

        ImageList largeImageList;
        ImageList largeImageListDisabled;

        /// <summary>
        /// Add and remove lock on the instance through MethodImplOptions.Synchronized.
        /// </summary>
        public event ButtonClickDelegate ButtonClick
        {
            [MethodImpl (MethodImplOptions.Synchronized)]
            add { this.pePushButtonClick += value; }			
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove{ this.pePushButtonClick -= value; }			
        }
        
        public ToolBarControl (bool large, Menu.MenuItemCollection menuItems, ImageList smallImageList, ImageList smallImageListDisabled, ImageList largeImageList, ImageList largeImageListDisabled, bool extended)
        {
            this.smallImageList = smallImageList;
            this.smallImageListDisabled = smallImageListDisabled;

            this.largeImageList = largeImageList;
            this.largeImageListDisabled = largeImageListDisabled;
            
            // Buttons are made only when both normal image lists and the menu items exist;
            // otherwise the bar stays empty.
            if ((this.smallImageList != null) && (this.largeImageList != null) && (menuItems != null))
            {
                ArrayList buttonsList = new ArrayList ();

                EventHandler eh = new EventHandler (this.ButtonOnClick);
                this.AddButtons (menuItems, buttonsList, eh, 0, extended);

                this.buttons = (PushButton[]) buttonsList.ToArray (typeof (PushButton));
            }

            // Setting Large after the buttons exist gives them their image lists and sizes.
            this.Large = large;

            this.ResizeRedraw = true;
        }
        
        public ToolBarControl (bool large, ImageList imageList, PushButton[] buttons)
        {
            // The single image list serves as both the normal and the disabled list for the chosen
            // size; the other size gets no lists.
            if (large)
				this.largeImageList = this.largeImageListDisabled = imageList;
			else
                this.smallImageList = this.smallImageListDisabled = imageList;

            this.buttons = buttons;

			EventHandler ehClick = new EventHandler (this.PerformButtonClick);

            int i;
            PushButton button;

            // Only non-separator buttons get the click handler that re-raises ButtonClick.
            for (i = 0; i < buttons.Length; i++)
                if (!(button= buttons [i]).Separator) button.Click += ehClick;

            for (i = 0; i < buttons.Length; i++)
            {
                this.Controls.Add (buttons [i]);
            }

            this.Large = large;
        }

        public void PerformResize ()
        {
            OnResize (EventArgs.Empty);
        }
        
        void AddButtons (Menu.MenuItemCollection menuItems, ArrayList aButtons, EventHandler ehButtonClick, int level, bool extended)
        {
            PushButton menuButton;

            foreach (IconMenuItem imi in menuItems)
            {
                // Items whose Translatable is false are skipped together with their submenus.
                if (!imi.Translatable) continue;

                if (imi.MenuItems.Count != 0)
                {
                    this.AddButtons (imi.MenuItems, aButtons, ehButtonClick, level + 1, extended);

                    // After the buttons of a top-level submenu, a separator is added unless the
                    // list is empty, already ends with a separator, or this item is the last in
                    // its collection.
                    if ((level == 0) && (aButtons.Count > 0) && !((PushButton) aButtons [aButtons.Count-1]).Separator && (imi.Index < menuItems.Count-1))
                    {
                        menuButton = new PushButton (true);
                        menuButton.Parent = this;
                        aButtons.Add (menuButton);
                    }

                    continue;
                }

                // Owner drawing is turned on only for items below the main menu bar, and only when
                // extended is set.
                if (!(imi.Parent is MainMenu))
					if (extended) imi.Extend ();

                // An item needs an image index from 1 to the small list's count minus one; index 0
                // and out-of-range indexes get no button.
                if ((imi.ImageIndex <= 0) || (imi.ImageIndex >= this.smallImageList.Images.Count)) continue;

                // The menu item draws with the small lists, while the button gets its lists from
                // Large.
                imi.ImageList = this.smallImageList;
                if (this.smallImageListDisabled != null) imi.ImageListDisabled = this.smallImageListDisabled;

                menuButton = new PushButton (imi.Text, null, imi.ImageIndex, false);
                menuButton.Click += ehButtonClick;

                menuButton.Parent = this;
                // The two-way link lets the button perform the menu click and lets
                // IconMenuItem.Available enable or disable the button.
                menuButton.MenuItem = imi;
                imi.Button = menuButton;

                aButtons.Add (menuButton);
            }
        }

        /// <summary>
        /// Clicking a button built from the menu runs the linked menu item's Click handlers.
        /// </summary>
        void ButtonOnClick (object obj, EventArgs ea)
        {
            ((PushButton) obj).MenuItem.PerformClick ();
        }

        void PerformButtonClick (object obj, EventArgs ea)
        {
            if (this.pePushButtonClick != null)
                this.pePushButtonClick ((PushButton) obj);
        }
        
        /// <summary>
        /// Separators are SEPARATOR_SIZE thin along the flow direction and ButtonSize across it;
        /// other buttons are ButtonSize squares.
        /// </summary>
        void UpdateButtonsSizes ()
        {
            if (this.buttons == null) return;

            foreach (PushButton button in this.buttons)
            {
                if (button.Separator)
                {
                    button.Width = this.vertical ? this.ButtonSize : SEPARATOR_SIZE;
                    button.Height = this.vertical ? SEPARATOR_SIZE : this.ButtonSize;
                }
                else
                {
                    button.Width = this.ButtonSize;
                    button.Height = this.ButtonSize;
                }
            }
        }
        
        protected override void OnResize (EventArgs ea)
        {
            base.OnResize (ea);
            // Mono loses the first paint of a bar that is sized after it is shown; repaint it whole.
            this.Invalidate (true);

            if (this.buttons == null) return;


            // Applies the same separator rule as the ButtonState setter, using the buttons'
            // current availability.
            PushButton first = null;
            PushButton last = null;

            foreach (PushButton button in this.buttons)
            {
                if (button.Separator)
                {
                    if (last == null) button.Available = false;
                    else button.Available = !last.Separator;
                }

                if (button.Available)
                {
                    if (first == null) first = button;
                    last = button;
                }
            }

            if ((first != null) && first.Separator) first.Available = false;
            if ((last != null) && last.Separator) last.Available = false;


			if (this.buttons == null) return;

			// Example, horizontal with Width 100, ButtonSize 30 and Spacing 0: buttons go at x 2,
			// 32 and 62; x then reaches 92, and 92 + 30 reaches the width, so the next row starts
			// at x 2, y 32. The wrap test always uses ButtonSize, even before a separator.
			int x = OFFSET;
            int y = OFFSET;

			foreach (PushButton button in this.buttons)
			{
				if (!button.Available) continue;

				button.Location = new Point (x, y);
				
				if (this.vertical)
				{
					y += (button.Separator ? SEPARATOR_SIZE : this.ButtonSize) + this.spacing;
					if (y + this.ButtonSize >= this.Height)
					{
						y = OFFSET;
						x += this.ButtonSize;
					}
				}
				else
				{
					x += (button.Separator ? SEPARATOR_SIZE : this.ButtonSize) + this.spacing;
					if (x + this.ButtonSize >= this.Width)
					{
						x = OFFSET;
						y += this.ButtonSize;
					}
				}
			}
        }
        
        protected override void OnPaint (PaintEventArgs pea)
        {
            base.OnPaint (pea);

            // Draws a dark top line and a light-over-dark pair at the bottom; FullHeight adds one
            // pixel when these lines are drawn.
            if (this.drawLines)
            {
                pea.Graphics.DrawLine (SystemPens.ControlDark, 0, 0, this.Width-1, 0);
                pea.Graphics.DrawLine (SystemPens.ControlLightLight, 0, this.Height-2, this.Width-1, this.Height-2);
                pea.Graphics.DrawLine (SystemPens.ControlDark, 0, this.Height-1, this.Width-1, this.Height-1);
            }
        }
    }
}
