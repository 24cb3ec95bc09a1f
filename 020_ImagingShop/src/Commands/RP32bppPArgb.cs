namespace ImagingShop.Commands
{
	/// <summary>
	/// Byte offsets of the channels inside one pixel of a bitmap locked as Format32bppPArgb,
	/// which stores blue, green, red and alpha in that order.
	/// </summary>
	public sealed class RP32bppPArgb
	{
		public const int B = 0;
		public const int G = 1;
		public const int R = 2;
		public const int A = 3;

		private RP32bppPArgb()
		{
		}
	}
}
