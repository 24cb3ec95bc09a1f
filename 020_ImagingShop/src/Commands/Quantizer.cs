using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Base of the palette quantizers: locks the input bitmap as 32 bit BGRA for the time of
	/// DoQuantization and lets the caller stop the work through CheckStopEvent.
	/// </summary>
	public abstract class Quantizer
	{
		private Bitmap input;
		private BitmapData bitmapData;
		private CheckStopDelegate ceh;

		public event CheckStopDelegate CheckStopEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { ceh += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { ceh -= value; }
		}

		/// <summary>
		/// Pixels of the input, four bytes each in B, G, R, A order; valid only inside
		/// DoQuantization.
		/// </summary>
		protected BitmapData BitmapData
		{
			get { return bitmapData; }
		}

		protected Quantizer(Bitmap input)
		{
			this.input = input;
		}

		/// <summary>
		/// Returns a palette of at most the given number of colours, or null when stopped.
		/// </summary>
		public Color[] Quantize(int colors)
		{
			bitmapData = input.LockBits(new Rectangle(0, 0, input.Width, input.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				return DoQuantization(Math.Max(colors, 1));
			}
			finally
			{
				input.UnlockBits(bitmapData);
				bitmapData = null;
			}
		}

		protected bool PerformCheckStop()
		{
			return (ceh != null && ceh());
		}

		protected abstract Color[] DoQuantization(int colors);
	}
}
