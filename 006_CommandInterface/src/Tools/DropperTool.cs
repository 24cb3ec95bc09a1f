using System.Drawing;
using System.Windows.Forms;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Picks a colour from the image: the image box hands the clicked image point to
	/// <see cref="PickColor">PickColor</see>, which raises ColorPicked with that pixel's colour.
	/// </summary>
	public sealed class DropperTool : ITool
	{
		public delegate void ColorPickedDelegate(Color color);

		private ColorPickedDelegate colorPicked;

		public string Name { get { return "Dropper"; } }
		public string DisplayName { get { return "Dropper"; } }
		public string Description { get { return ""; } }
		public Cursor DefaultCursor { get { return Cursors.Cross; } }

		public event ColorPickedDelegate ColorPicked
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { colorPicked += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { colorPicked -= value; }
		}

		public IToolControl[] CreateControls() { return null; }
		public void SaveSettings() { }

		/// <summary>
		/// Raises ColorPicked with the colour of the pixel (x, y) of the bitmap; a point outside
		/// the bitmap picks nothing.
		/// </summary>
		public void PickColor(Bitmap bitmap, int x, int y)
		{
			if (bitmap == null || x < 0 || y < 0 || x >= bitmap.Width || y >= bitmap.Height)
				return;
			if (colorPicked != null)
				colorPicked(bitmap.GetPixel(x, y));
		}

		public override string ToString() { return Name; }
	}
}
