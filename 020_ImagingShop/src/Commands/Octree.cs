using System;
using System.Collections;
using System.Drawing;

namespace ImagingShop.Commands
{
	/// <summary>
	/// One node of the colour octree. Children are indexed by one bit of red, green and blue
	/// (red 4, green 2, blue 1, set for the upper half); tag holds the leaf data.
	/// </summary>
	public sealed class OctCube
	{
		public OctCube[] children = new OctCube[8];
		public object tag;
	}

	/// <summary>
	/// Colour octree eight levels deep, one level per bit of a channel. OctreeQuantizer fills it
	/// colour by colour; IndexedJob fills it with a palette and looks up the nearest entry.
	/// </summary>
	public sealed class Octree
	{
		private const int DEPTH = 8;

		private OctCube root = new OctCube();
		private OctCube node;
		private ArrayList palette = new ArrayList();
		private Hashtable nearest = new Hashtable();

		public OctCube Root
		{
			get { return root; }
		}

		/// <summary>
		/// The node reached by the last AddForQuantization.
		/// </summary>
		public OctCube Node
		{
			get { return node; }
		}

		private static int ChildIndex(byte r, byte g, byte b, int depth)
		{
			int shift = 7 - depth;
			return (((r >> shift) & 1) << 2) | (((g >> shift) & 1) << 1) | ((b >> shift) & 1);
		}

		/// <summary>
		/// Walks down to the colour's leaf, stopping at the first node that already holds data (a
		/// leaf or a merged node). Returns true when a new leaf was opened; Node is that leaf,
		/// without data yet. addState gets the depth reached.
		/// </summary>
		public bool AddForQuantization(byte r, byte g, byte b, ref int addState)
		{
			OctCube current = root;
			bool created = false;
			for (int depth = 0; depth < DEPTH; depth++)
			{
				if (current.tag != null)
				{
					node = current;
					addState = depth;
					return false;
				}
				int i = ChildIndex(r, g, b, depth);
				if (current.children[i] == null)
				{
					current.children[i] = new OctCube();
					created = true;
				}
				current = current.children[i];
			}
			node = current;
			addState = DEPTH;
			return created || current.tag == null;
		}

		/// <summary>
		/// Adds a palette entry for FindNearest.
		/// </summary>
		public void AddForSearch(byte r, byte g, byte b, byte index)
		{
			OctCube current = root;
			for (int depth = 0; depth < DEPTH; depth++)
			{
				int i = ChildIndex(r, g, b, depth);
				if (current.children[i] == null)
					current.children[i] = new OctCube();
				current = current.children[i];
			}
			// The first entry of a colour wins, as in a palette search from the start.
			if (current.tag == null)
				current.tag = index;
			palette.Add(new object[] {Color.FromArgb(r, g, b), index});
		}

		/// <summary>
		/// Returns the palette index of the colour: an exact entry from the tree, otherwise the
		/// entry with the least squared distance (remembered for the next call).
		/// </summary>
		public byte FindNearest(byte r, byte g, byte b)
		{
			OctCube current = root;
			for (int depth = 0; depth < DEPTH && current != null; depth++)
				current = current.children[ChildIndex(r, g, b, depth)];
			if (current != null && current.tag != null)
				return (byte)current.tag;

			int key = (r << 16) | (g << 8) | b;
			object cached = nearest[key];
			if (cached != null)
				return (byte)cached;

			byte best = 0;
			int bestDistance = int.MaxValue;
			foreach (object[] entry in palette)
			{
				Color c = (Color)entry[0];
				int dr = c.R - r, dg = c.G - g, db = c.B - b;
				int distance = dr * dr + dg * dg + db * db;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = (byte)entry[1];
				}
			}
			nearest[key] = best;
			return best;
		}
	}
}
