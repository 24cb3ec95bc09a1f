/*
 * Mutable holder of public integer fields with no behaviour of its own; the constructor only sets
 * count to zero, which the field default already is.
 */
namespace ImagingShop.Commands
{
	internal class Cube
	{
		public int lower;
		public int upper;
		public int count;
		public int level;

		public int rmin;
		public int gmin;
		public int bmin;
		public int rmax;
		public int gmax;
		public int bmax;

		public Cube()
		{
			this.count = 0;
		}
	}

}
