/*
 * Fixed drop-down list of three alignments whose selected index maps to a TextAlignment value.
 */
using System.Drawing ;
using System.Windows.Forms;

using Pictures;

namespace ImagingShop.Dialogs {
	public sealed class TextAlignComboBox : ComboBox {

    public TextAlignment TextAlign {
      get {
        // Index 0 is left, 1 center, 2 right, matching the order items are added below; no
        // selection (-1) gives None.
        switch (this.SelectedIndex) {
          case 0 :
            return TextAlignment.Left;
          case 1 :
            return TextAlignment.Center;
          case 2 :
            return TextAlignment.Right;
          default :
            return TextAlignment.None;
        }
      }
    }

    public TextAlignComboBox() {
      this.DropDownStyle = ComboBoxStyle.DropDownList;
      this.Location = new Point(0, 0);
      this.Size = new Size(64, 21);

      this.Items.Add("left");
      this.Items.Add("center");
      this.Items.Add("right");
    }
	}
}
