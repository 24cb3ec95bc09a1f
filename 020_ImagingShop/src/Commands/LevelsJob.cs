/*
 * Applies a levels adjustment in place to the pixels inside a bounding box of a bitmap locked as
 * 32bpp ARGB. Each colour channel goes first through its own lookup table, then through a shared
 * RGB table. GenerateLut builds every table as a straight line through (in1, out1) and (in2,
 * out2), clamped to 0..255. Progress is reported and stop requests are checked about every tenth
 * of the pixels, with a further stop check after each row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Languages;
using CommandInterface;

namespace ImagingShop.Commands
{
	//Adjust Levels

	public sealed class LevelsJob : BitmapJobSingle
	{
		const string CLASS_NAME = "LevelsJob";

		public override unsafe void Run(ref Bitmap bitmap, ImageCommandSingle cmdImage, Rectangle boundingBox)
		{
			if (cmdImage == null || !(cmdImage is LevelsImageCommand))
				return;
			
			LevelsImageCommand cmd = (LevelsImageCommand)cmdImage;

			string msg = MainClass.Language.Translate("Adjusting image...", CLASS_NAME);

			spea.Covered = 0;
			spea.Total = boundingBox.Width * boundingBox.Height;
			spea.Message = msg;

			int spe_mod = Math.Max(spea.Total / 10, 1);
			
			PerformShowProgress();

			BitmapData sourceData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			
			int[] columnOffset = null, rowOffset = null;
			
			ComputeOffsets(sourceData, ref columnOffset, ref rowOffset);
			
			byte[] rgbLut = GenerateLut(cmd.RgbIn1, cmd.RgbIn2, cmd.RgbOut1, cmd.RgbOut2);
			byte[] rLut = GenerateLut(cmd.RIn1, cmd.RIn2, cmd.ROut1, cmd.ROut2);
			byte[] gLut = GenerateLut(cmd.GIn1, cmd.GIn2, cmd.GOut1, cmd.GOut2);
			byte[] bLut = GenerateLut(cmd.BIn1, cmd.BIn2, cmd.BOut1, cmd.BOut2);

			//////////////////////////////////////////////////////////////////////
			//Source: 32bppArgb

			for (int y = boundingBox.Y; y < boundingBox.Bottom; y++)
			{
				for (int x = boundingBox.X; x < boundingBox.Right; x++)
				{
					byte* pGet = (byte*)sourceData.Scan0 + rowOffset[y] + columnOffset[x];
					// The channel table is applied first and the combined RGB table second, so
					// per-channel levels take effect before the master curve.
					pGet[RP32bppPArgb.R] = rgbLut[rLut[pGet[RP32bppPArgb.R]]];
					pGet[RP32bppPArgb.G] = rgbLut[gLut[pGet[RP32bppPArgb.G]]];
					pGet[RP32bppPArgb.B] = rgbLut[bLut[*pGet]];
					
					if ((spea.Covered % spe_mod) == 0)
					{
						if (PerformCheckStop())
							break;

						PerformShowProgress();
					}

					spea.Covered++;
				}
				
				if (PerformCheckStop())
					break;
			}
			//////////////////////////////////////////////////////////////////////

			bitmap.UnlockBits(sourceData);
		}
		
		private byte[] GenerateLut(int in1, int in2, int out1, int out2)
		{
			// When the two input points are equal, the slope is 0 and the table stays flat at out1
			// instead of dividing by zero. Example: in 50..200 to out 0..255 gives m = 1.7 and o =
			// -85. Then i=50 gives 0, i=125 gives 127.5, truncated to 127, i=200 gives 255, and
			// inputs below 50 clamp to 0.
			double m = in1 == in2 ? 0 : (double)(out1 - out2) / (double)(in1 - in2);
			double o = (double)out1 - m * (double)in1;
			
			byte[] lut = new byte[256];

			for (int i = 0; i < 256; i++)
				lut[i] = ClampByte(m * i + o);

			return lut;
		}
		
		/// <summary>
		/// Results between 0 and 255 are truncated by the cast, not rounded.
		/// </summary>
		private byte ClampByte(double val)
		{
			if (val < 0)
				return 0;

			if (val > 255)
				return 255;

			return (byte)val;
		}
	}
}
