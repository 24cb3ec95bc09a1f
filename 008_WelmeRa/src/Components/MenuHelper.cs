/*
 * Sizes and paints one owner-drawn menu item on a Graphics the caller supplies. CalcWidth and
 * CalcHeight serve measuring. For painting, DrawBackground comes first, since it fills the whole
 * bounds, and then DrawSeparator or DrawMenu draws on top. An item whose TText is a single dash is
 * a separator. Each row is a 22-pixel icon column (16 plus 3 on each side), then the text between
 * 6-pixel margins, then, when shown, the shortcut right-aligned after a 24-pixel gap.
 */
namespace WelmeRa.Components
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Measures and paints one owner-drawn IconMenuItem: an icon column on the left, the displayed
    /// text, and the shortcut right-aligned.
    /// </summary>
    public sealed class MenuHelper
    {
        const int ICON_SIZE = 16;
        const int ICON_MARGIN = 3;
        const int TEXT_MARGIN = 6;
        const int SHORTCUT_GAP = 24;
        const int SEPARATOR_HEIGHT = 5;

        IconMenuItem item;
        Graphics graphics;

        public MenuHelper (IconMenuItem item, Graphics graphics)
        {
            this.item = item;
            this.graphics = graphics;
        }

        int IconColumn
        {
            get { return ICON_SIZE + 2 * ICON_MARGIN; }
        }

        /// <summary>
        /// When Bold, each read makes a new Font that the reader must dispose, as CalcWidth and
        /// DrawMenu do by testing Bold; otherwise it is the shared system menu font, which is left
        /// undisposed.
        /// </summary>
        Font ItemFont
        {
            get { return this.item.Bold ? new Font (SystemInformation.MenuFont, FontStyle.Bold) : SystemInformation.MenuFont; }
        }

        string ShortcutText
        {
            get
            {
                if (!this.item.ShowShortcut || (this.item.Shortcut == Shortcut.None)) return "";
                // Shortcut values are key combinations, so the Keys converter turns one into
                // display text such as "Ctrl+O".
                return TypeDescriptor.GetConverter (typeof (Keys)).ConvertToString ((Keys) this.item.Shortcut);
            }
        }

        public bool IsSeparator ()
        {
            return this.item.TText == "-";
        }

        public int CalcWidth ()
        {
            if (this.IsSeparator ()) return this.IconColumn;

            Font font = this.ItemFont;
            // Ampersands are dropped because DrawMenu shows them as underlines, not characters.
            // Example: "&Open" measuring 30.2 gives 22 + 6 + 31 + 6 = 65, and a shortcut measuring
            // 35.4 adds 24 + 36, making 125.
            int width = this.IconColumn + TEXT_MARGIN + (int) Math.Ceiling (this.graphics.MeasureString (this.item.TText.Replace ("&", ""), font).Width) + TEXT_MARGIN;
            string shortcut = this.ShortcutText;
            if (shortcut.Length > 0)
                width += SHORTCUT_GAP + (int) Math.Ceiling (this.graphics.MeasureString (shortcut, font).Width);
            if (this.item.Bold) font.Dispose ();

            return width;
        }

        public int CalcHeight ()
        {
            if (this.IsSeparator ()) return SEPARATOR_HEIGHT;

            // With a menu font 13 high, 13 + 4 = 17 loses to the icon's 22, so rows are 22 high.
            return Math.Max (ICON_SIZE + 2 * ICON_MARGIN, SystemInformation.MenuFont.Height + 4);
        }

        public void DrawBackground (Rectangle bounds, bool selected)
        {
            // A selected row is highlighted across the icon column too; separators never highlight
            // and keep the column shading.
            if (selected && !this.IsSeparator ())
            {
                this.graphics.FillRectangle (SystemBrushes.Highlight, bounds);
                return;
            }

            this.graphics.FillRectangle (SystemBrushes.Menu, bounds);
            Rectangle column = new Rectangle (bounds.X, bounds.Y, this.IconColumn, bounds.Height);
            this.graphics.FillRectangle (SystemBrushes.Control, column);
        }

        public void DrawSeparator (Rectangle bounds)
        {
            // Two lines, dark over light and one pixel apart, run from just past the text margin
            // to the right edge.
            int y = bounds.Y + bounds.Height / 2;
            int x = bounds.X + this.IconColumn + TEXT_MARGIN;
            this.graphics.DrawLine (SystemPens.ControlDark, x, y, bounds.Right - 1, y);
            this.graphics.DrawLine (SystemPens.ControlLightLight, x, y + 1, bounds.Right - 1, y + 1);
        }

        public void DrawMenu (Rectangle bounds, bool selected, ImageList imageList, int imageIndex)
        {
            bool enabled = this.item.Enabled;

            if ((imageList != null) && (imageIndex >= 0) && (imageIndex < imageList.Images.Count))
            {
                int x = bounds.X + ICON_MARGIN;
                int y = bounds.Y + (bounds.Height - ICON_SIZE) / 2;
                // A disabled item's icon is greyed by ControlPaint, unless the list given is the
                // item's ImageListDisabled, whose images are drawn as they are. In a 22-high row,
                // y sits 3 below the top.
                if (enabled || (imageList == this.item.ImageListDisabled))
                    imageList.Draw (this.graphics, x, y, ICON_SIZE, ICON_SIZE, imageIndex);
                else
                    ControlPaint.DrawImageDisabled (this.graphics, imageList.Images [imageIndex], x, y, SystemColors.Menu);
            }
            else if (this.item.Checked)
            {
                Rectangle check = new Rectangle (bounds.X + ICON_MARGIN, bounds.Y + (bounds.Height - ICON_SIZE) / 2, ICON_SIZE, ICON_SIZE);
                ControlPaint.DrawMenuGlyph (this.graphics, check, this.item.RadioCheck ? MenuGlyph.Bullet : MenuGlyph.Checkmark);
            }

            Font font = this.ItemFont;
            Brush brush = !enabled ? SystemBrushes.GrayText : (selected ? SystemBrushes.HighlightText : SystemBrushes.MenuText);
            Rectangle textRect = new Rectangle (bounds.X + this.IconColumn + TEXT_MARGIN, bounds.Y, bounds.Width - this.IconColumn - 2 * TEXT_MARGIN, bounds.Height);

            StringFormat format = new StringFormat ();
            format.LineAlignment = StringAlignment.Center;
            // Shows the & prefix as an underline on the next letter, which is why CalcWidth
            // measures the text without it.
            format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            this.graphics.DrawString (this.item.TText, font, brush, textRect, format);

            string shortcut = this.ShortcutText;
            if (shortcut.Length > 0)
            {
                // The shortcut shares the text rectangle, aligned to its far side; the gap counted
                // in CalcWidth keeps it apart from the text.
                format.Alignment = StringAlignment.Far;
                this.graphics.DrawString (shortcut, font, brush, textRect, format);
            }

            format.Dispose ();
            if (this.item.Bold) font.Dispose ();
        }
    }
}
