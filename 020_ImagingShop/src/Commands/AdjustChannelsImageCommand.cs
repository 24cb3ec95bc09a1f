using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CommandInterface;

using ViewerControls;
using Pictures;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Colour spaces whose channels a channel command can work on.
	/// </summary>
	public enum ColorSpace
	{
		RGB,
		CMY,
		CMYK,
		HSL,
		YCbCr,
		YIQ,
		XYZ
	};

	/// <summary>
	/// Command that applies an algorithm on given channels (color space) of an image.
	/// </summary>
	public interface IChannelsCommand
	{
		ColorSpace Space { get; set; }

		/// <summary>
		/// Color chooses coloured or single-channel output.
		/// </summary>
		bool Color { get; set; }
	}
}
