/*
 * Inverts the red, green and blue bytes of each pixel inside the bounding box in place, using a
 * lookup table of 255 - value, and leaves alpha untouched. Progress is reported and stop requests
 * are honoured while it runs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using ImagingShop;
using CommandInterface;

namespace ImagingShop.Commands
{
	public sealed class NegativeJob : BitmapJobSingle
	{
		#region CONSTANTS
		private const string CLASS_NAME = "NegativeJob";
		#endregion

		#region METHODS
		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			string msg;
			int delta;
			BitmapData bmData;
			int[] rawOffsets = null;
			int[] colOffsets = null;
			int posRow;
			int posCol;
			byte[] lutArr;
			byte* pixel;

			if((cmdImage == null) || !(cmdImage is NegativeImageCommand))
				return;
			
			msg = MainClass.Language.Translate("Creating negative image...", CLASS_NAME);
			this.spea.Covered = 0;
			this.spea.Total = boundingBox.Width * boundingBox.Height;
			this.spea.Message = msg;

			// Progress and stop checks happen about ten times: a 100x50 box gives Total 5000 and
			// delta 500.
			delta = Math.Max(this.spea.Total / 10, 1);
			this.PerformShowProgress();

			// The whole bitmap is locked as 32bpp ARGB, so each pixel is four bytes ordered blue,
			// green, red, alpha. Pixels are found by adding the per-row and per-column offsets
			// from ComputeOffsets to Scan0.
			bmData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);			
			this.ComputeOffsets(bmData, ref colOffsets, ref rawOffsets);
			lutArr = new byte[256];
			for(int i=0; i<256; i++)		
				lutArr[i] = (byte)((255 - i));

			for(posRow=boundingBox.Y; posRow<boundingBox.Bottom; posRow++)
			{
				for(posCol=boundingBox.X; posCol<boundingBox.Right; posCol++)
				{
					pixel = (byte*)(void*)bmData.Scan0 + rawOffsets[posRow] + colOffsets[posCol];

					pixel[2] = lutArr[pixel[2]];
					pixel[1] = lutArr[pixel[1]];
					pixel[0] = lutArr[pixel[0]];

					if((this.spea.Covered % delta) == 0)
					{
						if(this.PerformCheckStop() == true)
							break;
						this.PerformShowProgress();
					}
					this.spea.Covered++;					
				}// for col
				
				// The break above only leaves the column loop; this check ends the row loop too,
				// leaving the box partly inverted, and UnlockBits still runs.
				if(this.PerformCheckStop() == true)
					break;
			}//for row

			bitmap.UnlockBits(bmData);
		}	
		#endregion
	}
}
