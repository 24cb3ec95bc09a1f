/*
 * Reduces a 32-bit bitmap to a palette of at most the requested number of colors with an octree.
 * DoQuantization adds each pixel's color to the tree, giving new colors a Reducible that sums
 * their channels and pixel count. Whenever the count of leaf colors exceeds the limit,
 * CountReferences picks one subtree, which is collapsed into a single leaf holding its summed
 * totals. CreatePalette then reads the leaves in child order and turns each into its average
 * color.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImagingShop.Commands
{
	public sealed unsafe class OctreeQuantizer : Quantizer
	{
		public OctreeQuantizer(Bitmap input) : base(input) {}

		private float tr2,tg2,tb2;
		/// <summary>
		/// Half-widths of a node's color cube per depth; with a root center of 127.5, child 0 of
		/// the root (all mask flags true) is centered at 63.5 and child 7 at 191.5.
		/// </summary>
		private float []tresholds={64f,
								  32f,
								  16f,
								  8f,
								  4f,
								  2f,
								  1f,
								  .5f };

		//note: tr stands for 'treshold Red' i.e. the node must be within +tr...-tr 
		private bool [,]mask=new bool[8,3]{{true,true,true}
								,{true,true,false}
								,{true,false,true}
								,{true,false,false}
								,{false,true,true}
								,{false,true,false}
								,{false,false,true}
								,{false,false,false}
								};
		/// <summary>
		/// Returns the summed totals of a subtree; `children` counts its leaves. Among nodes with
		/// more than one leaf, it keeps the one whose average color lies closest (summed absolute
		/// difference) to its cube center. A candidate must beat both the best distance and the
		/// best reference count so far.
		/// </summary>
		private Reducible CountReferences(OctCube node,ref OctCube BestNode, ref Reducible BestReducible,ref float MinDst, ref long MinRefs, float tr, float tg, float tb,int depth)
		{	
			if(node.tag==null)
			{Reducible redc=new Reducible();
			 for(int i=0; i<8; i++)
			 {if(node.children[i]!=null)
			  {Reducible temp;
				 
				  if(mask[i,0])
					 tr2=tr-tresholds[depth];
				  else
					 tr2=tr+tresholds[depth];
				  if(mask[i,1])
					 tg2=tg-tresholds[depth];
				  else
					 tg2=tg+tresholds[depth];
				  if(mask[i,2])
					 tb2=tb-tresholds[depth];
				  else
					 tb2=tb+tresholds[depth];
				  temp=CountReferences(node.children[i],ref BestNode,ref BestReducible, ref MinDst, ref MinRefs, tr2, tg2, tb2,depth+1);
				
				  // A leaf, including one made by an earlier collapse, counts as one color.
				  if(node.children[i].tag==null)
				    redc.children+=temp.children;
				  else
				    redc.children++;

				  redc.r+=temp.r;
				  redc.g+=temp.g;
				  redc.b+=temp.b;
				  redc.references+=temp.references;
			}
			}
			float Dst=0;
			Dst=(float)(Math.Abs(redc.r/redc.references-tr)
					   +Math.Abs(redc.g/redc.references-tg)
					   +Math.Abs(redc.b/redc.references-tb));
				
			if(redc.children>1&&Dst<MinDst&&redc.references<MinRefs)
			{MinDst=Dst; MinRefs=redc.references;BestReducible=redc;BestNode=node;}
			return redc;}
			else
			{
				Reducible r=(Reducible)node.tag;
				return r;
			}

		}

		private void CreatePalette(OctCube node, ref int index, ref Color[] palette)
		{
			if(node.tag==null)
			{
				for(int i=0;i<8;i++)
				   if(node.children[i]!=null)
				   CreatePalette(node.children[i],ref index, ref palette);
				return;
			}
			else
			{
				Reducible reduc=(Reducible)node.tag;
				palette[index]=Color.FromArgb(   (int) Math.Min(reduc.r/reduc.references,255),
												 (int) Math.Min(reduc.g/reduc.references,255),
												 (int) Math.Min(reduc.b/reduc.references,255));
				// Once the last slot is reached, later leaves overwrite it instead of growing the
				// index.
				if(index<palette.Length-1)//make sure we don't go out of bounds
				  index++;
				return;
			}
		}
		

		protected override Color[] DoQuantization(int colors)
		{
			//sometimes the octree will have fewer than "colors"
			//so tell how many there are in a variable
			int actual_colors=0;
			int addState=0;
			
			Octree octree=new Octree();
			// Padding bytes at the end of each row, skipped after every line.
			int stride=BitmapData.Stride-(BitmapData.Width*4);
			int dim=BitmapData.Height*BitmapData.Width+1;

			byte *Im=(byte*)BitmapData.Scan0;
			for(int y=0;y<BitmapData.Height;y++)
			{	
				for(int x=0;x<BitmapData.Width;x++)
				{	
					// Bytes are in blue, green, red, alpha order, so index 2 is red.
					if(octree.AddForQuantization(Im[2],Im[1],Im[0],ref addState))
					{Reducible r=new Reducible(Im[2],Im[1],Im[0]);
					 octree.Node.tag=r;
							  
					 actual_colors++;
					if(actual_colors>colors)
					{
						OctCube BestNode=null;
						Reducible BestReducible=new Reducible();
						BestReducible.references=dim;
						float MinDst=1000;
						// Starts above any possible pixel count so that any subtree can qualify.
						long MinRefs=BitmapData.Width*BitmapData.Height+1;
						CountReferences(octree.Root,ref BestNode, ref BestReducible,
									ref MinDst, ref MinRefs,127.5f, 127.5f,127.5f,0);
						if(BestNode!=octree.Root)//if we get the root we don't need to remove anything
						{actual_colors-=(BestReducible.children-1);
						BestReducible.children=0;
						BestNode.tag=BestReducible;
						for(int i=0;i<8;i++)BestNode.children[i]=null;
						}
					}
					}
					else
					{	 
						Reducible r=(Reducible)octree.Node.tag;
						r.r+=Im[2];
						r.g+=Im[1];
						r.b+=Im[0];
						r.references++;
					}
					Im+=4;
				}//end x
				Im+=stride;
			}

			int Index=0;
			Color []palette=new Color[colors];
			CreatePalette(octree.Root,ref Index,ref palette);
			// Fills the slots left unused when the tree holds fewer colors than requested.
			for(int i=Index+1; i<palette.Length;i++)
				palette[i]=Color.Black;
			
			return palette;
		}
	}
	
	class Reducible
	{
		public long r,g,b,references;
		/// <summary>
		/// Number of leaf colors beneath a node, used when choosing and collapsing one.
		/// </summary>
		public byte children;
		public Reducible()
		{
			this.references=this.r=this.g=this.b=this.children=0;
		}
		public Reducible(byte r, byte g, byte b)
		{
			this.r=r;
			this.g=g;
			this.b=b;
			this.references=1;
			this.children=0;
		}
		
	}
}
