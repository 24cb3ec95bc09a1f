/*
 * Lists the ways a greyscale conversion may choose the grey level of a pixel.
 */
using System.Drawing.Imaging;
using CommandInterface;

using Pictures;

namespace ImagingShop.Commands
{
	public enum GreyscaleImageCommandMethod
	{
		WeightedAverageUser,
		ColorDistance,
		WeightedAverage,
		Average,
		Max,
		Min,
		Red,
		Greeen,
		Blue
	}
}
