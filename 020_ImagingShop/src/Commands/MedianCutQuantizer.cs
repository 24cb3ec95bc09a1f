using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Median cut quantizer: the colours, reduced to 5 bits per channel, are split again and again
	/// at the median of the longest side of the fullest box until there are as many boxes as
	/// colours wanted. Each box gives the mean colour of its pixels.
	/// </summary>
	public sealed unsafe class MedianCutQuantizer : Quantizer
	{
		private const int HISTOGRAM_SIZE = 32768;

		private int[] histogram;
		private long[] sumR, sumG, sumB;
		/// <summary>
		/// Distinct 15 bit colours; a cube covers the range lower..upper of this list.
		/// </summary>
		private int[] colorList;

		public MedianCutQuantizer(Bitmap input) : base(input) {}

		protected override Color[] DoQuantization(int colors)
		{
			histogram = new int[HISTOGRAM_SIZE];
			sumR = new long[HISTOGRAM_SIZE];
			sumG = new long[HISTOGRAM_SIZE];
			sumB = new long[HISTOGRAM_SIZE];

			int skip = BitmapData.Stride - BitmapData.Width * 4;
			byte* p = (byte*)BitmapData.Scan0;
			for (int y = 0; y < BitmapData.Height; y++)
			{
				for (int x = 0; x < BitmapData.Width; x++)
				{
					int index = ((p[2] >> 3) << 10) | ((p[1] >> 3) << 5) | (p[0] >> 3);
					histogram[index]++;
					sumR[index] += p[2];
					sumG[index] += p[1];
					sumB[index] += p[0];
					p += 4;
				}
				p += skip;
				if (PerformCheckStop())
					return null;
			}

			ArrayList list = new ArrayList();
			for (int i = 0; i < HISTOGRAM_SIZE; i++)
				if (histogram[i] > 0)
					list.Add(i);
			colorList = (int[])list.ToArray(typeof(int));
			if (colorList.Length == 0)
				return new Color[0];

			ArrayList cubes = new ArrayList();
			Cube first = new Cube();
			first.lower = 0;
			first.upper = colorList.Length - 1;
			first.count = BitmapData.Width * BitmapData.Height;
			first.level = 0;
			Shrink(first);
			cubes.Add(first);

			while (cubes.Count < colors)
			{
				if (PerformCheckStop())
					return null;

				// The fullest cube that still holds more than one colour is split next.
				Cube cube = null;
				foreach (Cube c in cubes)
					if (c.upper > c.lower && (cube == null || c.count > cube.count))
						cube = c;
				if (cube == null)
					break;

				int lengthR = cube.rmax - cube.rmin;
				int lengthG = cube.gmax - cube.gmin;
				int lengthB = cube.bmax - cube.bmin;
				int shift = (lengthR >= lengthG && lengthR >= lengthB) ? 10 : (lengthG >= lengthB ? 5 : 0);

				int[] keys = new int[cube.upper - cube.lower + 1];
				int[] items = new int[keys.Length];
				for (int i = 0; i < keys.Length; i++)
				{
					items[i] = colorList[cube.lower + i];
					keys[i] = (items[i] >> shift) & 31;
				}
				Array.Sort(keys, items);
				Array.Copy(items, 0, colorList, cube.lower, items.Length);

				// The median is where half of the cube's pixels lie below; both halves keep at
				// least one colour.
				int half = cube.count / 2;
				int counted = 0;
				int median = cube.lower;
				for (; median < cube.upper - 1; median++)
				{
					counted += histogram[colorList[median]];
					if (counted >= half)
						break;
				}

				Cube upperCube = new Cube();
				upperCube.lower = median + 1;
				upperCube.upper = cube.upper;
				upperCube.level = cube.level + 1;
				cube.upper = median;
				cube.level++;

				cube.count = 0;
				for (int i = cube.lower; i <= cube.upper; i++)
					cube.count += histogram[colorList[i]];
				for (int i = upperCube.lower; i <= upperCube.upper; i++)
					upperCube.count += histogram[colorList[i]];

				Shrink(cube);
				Shrink(upperCube);
				cubes.Add(upperCube);
			}

			Color[] palette = new Color[cubes.Count];
			for (int c = 0; c < cubes.Count; c++)
			{
				Cube cube = (Cube)cubes[c];
				long r = 0, g = 0, b = 0, n = 0;
				for (int i = cube.lower; i <= cube.upper; i++)
				{
					int index = colorList[i];
					r += sumR[index];
					g += sumG[index];
					b += sumB[index];
					n += histogram[index];
				}
				palette[c] = Color.FromArgb((int)(r / n), (int)(g / n), (int)(b / n));
			}
			return palette;
		}

		/// <summary>
		/// Sets the cube's bounds to the smallest box around its colours.
		/// </summary>
		private void Shrink(Cube cube)
		{
			cube.rmin = cube.gmin = cube.bmin = 31;
			cube.rmax = cube.gmax = cube.bmax = 0;
			for (int i = cube.lower; i <= cube.upper; i++)
			{
				int color = colorList[i];
				int r = (color >> 10) & 31, g = (color >> 5) & 31, b = color & 31;
				cube.rmin = Math.Min(cube.rmin, r);
				cube.rmax = Math.Max(cube.rmax, r);
				cube.gmin = Math.Min(cube.gmin, g);
				cube.gmax = Math.Max(cube.gmax, g);
				cube.bmin = Math.Min(cube.bmin, b);
				cube.bmax = Math.Max(cube.bmax, b);
			}
		}
	}
}
