using System;
using System.Windows.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Units of page margins: 0 millimetres, 1 inches, 2 percent of the paper (when offered).
	/// </summary>
	public sealed class UnitsComboBox : ComboBox
	{
		private static readonly string[] UNITS = { "mm", "inch", "%" };

		public UnitsComboBox(bool percent)
		{
			this.Name = "UnitsComboBox";
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.Dock = DockStyle.Fill;
			int count = percent ? UNITS.Length : UNITS.Length - 1;
			for(int i = 0; i < count; i++)
				this.Items.Add(MainClass.Language.Translate(UNITS[i], this.Name));
		}
	}
}
