// Stand-in for CommonControls.InstalledFont of the outside CommonControls library, which is not in
// the repo. Written from its only caller, 033_Watermark's WatermarkCommandControl: one entry of the
// font family list, holding the family rendered in a style it supports. The list box shows the
// entry by its family name.
using System.Drawing;

namespace CommonControls
{
	public sealed class InstalledFont
	{
		private Font font;
		private FontStyle fontStyle;

		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		public FontStyle FontStyle
		{
			get { return fontStyle; }
			set { fontStyle = value; }
		}

		public override string ToString()
		{
			return font == null ? "" : font.Name;
		}
	}
}
