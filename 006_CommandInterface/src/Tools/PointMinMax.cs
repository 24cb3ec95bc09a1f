/*
 * Geometry helpers over point arrays: the extreme coordinates of a set of points, and the polygon
 * edge nearest a given point.
 */
#region Using directives

using System;
using System.Drawing;

#endregion

namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for PointMinMax.
	/// </summary>
	public sealed class PointMinMax
	{
		#region Methods

		public MinMax GetMinMax(Point[] apt)
		{
			MinMax minMax			= new MinMax();
			minMax.min_x			= minMax.max_x = minMax.min_y = minMax.max_y = -1;

			// Null or empty input returns all four values as -1.
			if(apt == null || apt.Length == 0)
				return minMax;

			minMax.min_x			= minMax.max_x = apt[0].X;
			minMax.min_y			= minMax.max_y = apt[0].Y;

			for(int p=1; p<apt.Length; ++p)
			{
				if(apt[p].X < minMax.min_x)
					minMax.min_x	= apt[p].X;
				if(apt[p].X > minMax.max_x)
					minMax.max_x	= apt[p].X;
				if(apt[p].Y < minMax.min_y)
					minMax.min_y	= apt[p].Y;
				if(apt[p].Y > minMax.max_y)
					minMax.max_y	= apt[p].Y;
			}

			return minMax;
		}

		/// <summary>
		/// Measures pt against the integer midpoint of each edge, with the last edge closing back
		/// to apt[0]. It returns the index after that edge's start, so the closing edge gives
		/// apt.Length. Example: for the square (0,0),(10,0),(10,10),(0,10) and pt (5,-1), edge 0
		/// has midpoint (5,0) at distance 1, so the result is 1. If no distance falls below 1000000
		/// it returns 0.
		/// </summary>
		public int GetMinDistanceIndex(Point pt, Point[] apt)
		{
			if(apt == null || apt.Length == 0)
				return -1;

			double min_dist			= 1000000;
			int min_index			= 0;

			for(int a=0; a<apt.Length; ++a)
			{
				Point p1			= Point.Empty;
				Point p2			= Point.Empty;
				
				if(a == apt.Length - 1)
				{
					p1				= apt[0];
					p2				= apt[apt.Length - 1];
				}
				else
				{
					p1				= apt[a];
					p2				= apt[a + 1];
				}
				
				double d	= Math.Sqrt(Math.Pow(pt.X - ((p1.X + p2.X) >> 1), 2) + 
					Math.Pow(pt.Y - ((p1.Y + p2.Y) >> 1), 2));

				if(d < min_dist)
				{
					min_dist	= d;
					min_index	= a + 1;
				}
			}

			return min_index;
		}

		#endregion
	}
}
