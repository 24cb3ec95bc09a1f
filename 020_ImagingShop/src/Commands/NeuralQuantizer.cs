using System;
using System.Drawing;
using System.Drawing.Imaging;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// NeuQuant Neural-Net Quantization Algorithm
	/// ------------------------------------------
	///
	/// Kohonen neural network based colour quantization.
	/// </summary>
	public class NeuralQuantizer : Quantizer
	{
		// four primes near 500 - assume no image has a length so large
		// that it is divisible by all four primes
		private const int PRIME1 = 499;
		private const int PRIME2 = 491;
		private const int PRIME3 = 487;
		private const int PRIME4 = 503;

		/// <summary>
		/// 1509 bytes, i.e. 503 pixels of 3 bytes; smaller images are rejected before sampling.
		/// </summary>
		private const int MINPICTUREBYTES = 3 * PRIME4;

		private const int SAMPLEFAC = 10;   // sampling factor 1..30
		private const int NETBIASSHIFT = 4;   // bias for colour values
		private const int NCYCLES = 100;	// no. of learning cycles

		// defs for freq and bias
		private const int INTBIASSHIFT = 16;                  // bias for fractions
		/// <summary>
		/// 65536, the fixed-point one for freq and bias.
		/// </summary>
		private const int INTBIAS = (((int)1) << INTBIASSHIFT);
		private const int GAMMASHIFT = 10;                    // gamma = 1024
		private const int INTGAMMA = (((int)1) << GAMMASHIFT);
		private const int BETASHIFT = 10;
		private const int BETA = (INTBIAS >> BETASHIFT);      // beta = 1/1024
		/// <summary>
		/// Equals INTBIAS, 65536: BETA (64) times INTGAMMA (1024).
		/// </summary>
		private const int BETAGAMMA = (INTBIAS << (GAMMASHIFT - BETASHIFT));

		// defs for decreasing radius factor
		private const int RADIUSBIASSHIFT = 6;                // at 32.0 biased by 6 bits
		private const int RADIUSBIAS = (1 << RADIUSBIASSHIFT);
		private const int RADIUSDEC = 30;                     // factor of 1/30 each cycle

		// defs for decreasing alpha factor
		private const int ALPHABIASSHIFT = 10;                // alpha starts at 1.0
		private const int INITALPHA = (1 << ALPHABIASSHIFT);

		// defs for radBias and alphaRadBias
		private const int RADBIASSHIFT = 8;
		private const int RADBIAS = (1 << RADBIASSHIFT);
		private const int ALPHARADBSHIFT = (ALPHABIASSHIFT + RADBIASSHIFT);
		private const int ALPHARADBIAS = (1 << ALPHARADBSHIFT);

		/// <summary>
		/// Number of colors used
		/// </summary>
		private int netSize;
		
		private int maxNetPos;
		private int initRad;
		private int initRadius;
		private int alphaDec;

		/// <summary>
		/// The image's pixels as an array of bytes
		/// </summary>
		private byte[] thepicture; 

		/// <summary> 
		/// Length of thepicture
		/// </summary>
		private int lengthCount;

        /* Types and Global Variables
		-------------------------- */
		private int[,] network; // The network itself
		private int[] netIndex; // For network lookup - really 256
		private int[] bias; // Bias and freq arrays for learning
		private int[] freq;
		private int[] radPower; // Radpower for precomputation

		/// <summary>
		/// Constructor: wrapper for the neural net quantizer
		/// </summary>
		/// <param name="input">Image to process</param>
		public NeuralQuantizer(Bitmap input)
			: base(input)
		{
		}

		/// <summary>
		/// Initialises network in range (0,0,0) to (255,255,255) and sets parameters
		/// </summary>
		private void InitNet()
		{
			for (int i = 0; i < netSize; i++)
			{
				// Spreads the colours along the grey axis with 4 bits of extra precision; with
				// netSize 256, entry 128 gets 128*4096/256 = 2048, which is 128 after unbiasing.
				network[i, 2] = network[i, 1] = network[i, 0] = (i << (NETBIASSHIFT + 8)) / netSize;
				freq[i] = INTBIAS / netSize; // 1/netsize
				bias[i] = 0;
			}
		}

		/// <summary>
		/// Unbiases network to give byte values 0..255 and record position i to prepare for sort
		/// </summary>
		private void UnbiasNet()
		{
			for (int i = 0; i < netSize; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					int x = (network[i, j] + (1 << (NETBIASSHIFT - 1))) >> NETBIASSHIFT;
					if (x > 255) x = 255;
					network[i, j] = x;
				}
				// Column 3 keeps the original index so InxBuild's sort does not lose which palette
				// entry a colour is.
				network[i, 3] = i; // Record colour number
			}
		}

		/// <summary>
		/// Returns the network's colors map
		/// </summary>
		private Color[] GetColourMap()
		{
			Color[] map = new Color[netSize];

			for (int i = 0; i < netSize; i++)
				map[i] = Color.FromArgb(network[i, 2], network[i, 1], network[i, 0]);

			return map;
		}

		/// <summary>
		/// Insertion sort of network and building of netIndex[0..255]
		/// </summary>
		private void InxBuild()
		{
			int i, j, smallpos, smallval;
			int previouscol = 0, startpos = 0;

			for (i = 0; i < netSize; i++)
			{
				smallpos = i;
				smallval = network[i, 1];			// Index on g

				// Find smallest in i..netsize-1
				for (j = i + 1; j < netSize; j++)
				{
					if (network[j, 1] < smallval)
					{       // Found smaller?
						smallpos = j;
						smallval = network[j, 1];	// Index on g
					}
				}

				// Swap words
				if (i != smallpos)
				{
					j = network[smallpos, 0];
					network[smallpos, 0] = network[i, 0];
					network[i, 0] = j;

					j = network[smallpos, 1];
					network[smallpos, 1] = network[i, 1];
					network[i, 1] = j;

					j = network[smallpos, 2];
					network[smallpos, 2] = network[i, 2];
					network[i, 2] = j;

					j = network[smallpos, 3];
					network[smallpos, 3] = network[i, 3];
					network[i, 3] = j;
				}

				// Smallval entry is now in position i
				if (smallval != previouscol)
				{
					// For the previous green value, the index points midway into the run of
					// entries that share it.
					netIndex[previouscol] = (startpos + i) >> 1;
					for (j = previouscol + 1; j < smallval; j++) 
						netIndex[j] = i;
					previouscol = smallval;
					startpos = i;
				}
			}
			// Entries above the largest green value in the network point at the last entry.
			netIndex[previouscol] = (startpos + maxNetPos) >> 1;
			for (j = previouscol + 1; j < RADBIAS; j++) 
				netIndex[j] = maxNetPos; // really 256
		}

		/// <summary>
		/// Search for BGR values 0..255 (after net is unbiased)
		/// and return colour index
		/// </summary>
		private int InxSearch(int b, int g, int r)
		{
			int i, j, dist, a, bestd;
			int best;

			bestd = 1000; // biggest possible dist is 256*3
			best = -1;

			i = netIndex[g]; // index on g
			j = i - 1; // start at netIndex[g] and work outwards

			// Walks outward both ways from the entries nearest in green; a side stops once its
			// green difference alone reaches the best distance found.
			while ((i < netSize) || (j >= 0))
			{
				if (i < netSize)
				{
					dist = network[i, 1] - g; // Inx key
					if (dist >= bestd) 
						i = netSize; // Stop search
					else
					{
						if (dist < 0) 
							dist = -dist;
						a = network[i, 0] - b;
						if (a < 0) 
							a = -a;
						dist += a;

						if (dist < bestd)
						{
							a = network[i, 2] - r;
							if (a < 0) 
								a = -a;
							dist += a;

							if (dist < bestd)
							{
								bestd = dist;
								best = network[i, 3];
							}
						}
						i++;
					}
				}

				if (j >= 0)
				{
					dist = g - network[j, 1]; // Inx key
					if (dist >= bestd) 
						j = -1; // Stop search
					else
					{
						if (dist < 0) 
							dist = -dist;
						a = network[j, 0] - b;
						if (a < 0) 
							a = -a;
						dist += a;

						if (dist < bestd)
						{
							a = network[j, 2] - r;
							if (a < 0) 
								a = -a;
							dist += a;

							if (dist < bestd)
							{
								bestd = dist;
								best = network[j, 3];
							}
						}
						j--;
					}
				}
			}

			return best;
		}

		/// <summary>
		/// Search for biased BGR values
		/// </summary>
		private int Contest(int b, int g, int r)
		{
			int i, dist, a, biasdist, betafreq;
			int bestpos, bestbiaspos, bestd, bestbiasd;

			// int.MaxValue, so the first entry always becomes best.
			bestd = ~(((int)1) << 31);
			bestbiasd = bestd;

			bestpos = -1;
			bestbiaspos = bestpos;
			int n = 0, f = 0;

			for (i = 0; i < netSize; i++)
			{
				dist = network[i, 0] - b;
				if (dist < 0) 
					dist = -dist;
				a = network[i, 1] - g;
				if (a < 0) 
					a = -a;
				dist += a;
				a = network[i, 2] - r;
				if (a < 0) 
					a = -a;
				dist += a;
				if (dist < bestd)
				{
					bestd = dist;
					bestpos = i;
				}

				// A frequently winning entry builds up a smaller bias and loses future contests,
				// which spreads use across all entries.
				biasdist = dist - (bias[n] >> (INTBIASSHIFT - NETBIASSHIFT));
				if (biasdist < bestbiasd)
				{
					bestbiasd = biasdist;
					bestbiaspos = i;
				}
				betafreq = freq[f] >> BETASHIFT;
				freq[f++] -= betafreq;
				bias[n++] += betafreq << GAMMASHIFT;
			}
			// Only the nearest entry by raw distance gains frequency and loses bias; the returned
			// winner is the biased one.
			freq[bestpos] += BETA;
			bias[bestpos] -= BETAGAMMA;

			return bestbiaspos;
		}

		/// <summary>
		/// Alter neighbour
		/// </summary>
		private void AlterSingle(int alpha, int i, int b, int g, int r)
		{
			// Dividing by INITALPHA (1024) turns alpha into a fraction; at alpha 1024 the entry
			// moves all the way to the sample.
			network[i, 0] -= alpha * (network[i, 0] - b) / INITALPHA;
			network[i, 1] -= alpha * (network[i, 1] - g) / INITALPHA;
			network[i, 2] -= alpha * (network[i, 2] - r) / INITALPHA;
		}

		/// <summary>
		/// Alter neighbours
		/// </summary>
		private void AlterNeigh(int rad, int i, int b, int g, int r)
		{
			int j, k, lo, hi;
			
			lo = i - rad;
			// lo and hi are exclusive bounds, so -1 and netSize let entries 0 and netSize-1 still
			// be altered.
			if (lo < -1) 
				lo = -1;
			hi = i + rad;
			if (hi > netSize) 
				hi = netSize;

			j = i + 1;
			k = i - 1;
			int q = 0;

			while ((j < hi) || (k > lo))
			{
				// q starts at 1, so radPower[0], the strongest weight, is never used for
				// neighbours.
				q++;
				
				if (j < hi)
				{
					network[j, 0] -= radPower[q] * (network[j, 0] - b) / ALPHARADBIAS; // A_R_B
					network[j, 1] -= radPower[q] * (network[j, 1] - g) / ALPHARADBIAS;
					network[j, 2] -= radPower[q] * (network[j, 2] - r) / ALPHARADBIAS;
					j++;
				}
				if (k > lo)
				{
					network[k, 0] -= radPower[q] * (network[k, 0] - b) / ALPHARADBIAS; // A_R_B
					network[k, 1] -= radPower[q] * (network[k, 1] - g) / ALPHARADBIAS;
					network[k, 2] -= radPower[q] * (network[k, 2] - r) / ALPHARADBIAS;
					k--;
				}
			}
		}

		/// <summary>
		/// Learn - Main Learning loop
		/// </summary>
		private void Learn()
		{
			// 33 with SAMPLEFAC 10; alpha loses 1/33 of itself every delta samples.
			alphaDec = 30 + ((SAMPLEFAC - 1) / 3);
			int i, j, b, g, r, radius, rad, alpha, step, delta, samplepixels;
			int p = 0;
			int lim = lengthCount;
			// Samples one pixel in ten; a 100x100 image gives 30000/30 = 1000 samples and delta
			// 10.
			samplepixels = lengthCount / (3 * SAMPLEFAC); // samplefac
			delta = samplepixels / NCYCLES;
			if (delta == 0)
				delta = 1;
			alpha = INITALPHA;
			radius = initRadius;

			rad = radius >> RADIUSBIASSHIFT;
			// A radius of one or less alters no neighbours.
			if (rad <= 1) 
				rad = 0;
			
			for (i = 0; i < rad; i++) 
				radPower[i] = alpha * (((rad * rad - i * i) * RADBIAS) / (rad * rad));

			// first, pick a step size that is not zero
			if (lengthCount % PRIME1 != 0)
				step = 3 * PRIME1;
			else if (lengthCount % PRIME2 != 0)
				step = 3 * PRIME2;
			else if (lengthCount % PRIME3 != 0)
				step = 3 * PRIME3;
			else
				step = MINPICTUREBYTES;

			i = 0;
			while (i < samplepixels)
			{
				// switch to byte
				b = thepicture[p] << NETBIASSHIFT;
				g = thepicture[p + 1] << NETBIASSHIFT;
				r = thepicture[p + 2] << NETBIASSHIFT;
			
				j = Contest(b, g, r);

				AlterSingle(alpha, j, b, g, r);
				if (rad > 0) 
					AlterNeigh(rad, j, b, g, r); // alter neighbours

				p += step;

				// Each step is a multiple of 3, so wrapping keeps p on a pixel boundary.
				if (p >= lim) 
					p -= lengthCount;

				i++;
				
				if (i % delta == 0)
				{
					alpha -= alpha / alphaDec;
					radius -= radius / RADIUSDEC;
					rad = radius >> RADIUSBIASSHIFT;
					
					if (rad <= 1) 
						rad = 0;
					
					for (j = 0; j < rad; j++) 
						radPower[j] = alpha * ((rad * rad - j * j) * RADBIAS / (rad * rad));
				}
			}
		}

		#region Quantizer implementation

		/// <summary>
		/// Quantize the image
		/// </summary>
		protected unsafe override Color[] DoQuantization(int colors)
		{
			// Parameters for NeuralNetQuantizer
			netSize = Math.Min(Math.Max(colors, 2), RADBIAS);
			maxNetPos = netSize - 1;
			initRad = (netSize >> 3); // For 256 cols, radius starts
			initRadius = (initRad * RADIUSBIAS); // and decreases by a factor of 1/30 each cycle
			
			// Dimension arrays
			lengthCount = base.BitmapData.Width * base.BitmapData.Height * 3;
			if (lengthCount < MINPICTUREBYTES) 
				throw new Exception("Image is too small");

			network = new int[netSize, 4];
			netIndex = new int[RADBIAS];
			bias = new int[netSize];
			freq = new int[netSize];
			// Sized from initRad; the radius only shrinks, so later rad values fit.
			radPower = new int[initRad];

			int x, y;
			// Pixels are read as 4 bytes each (BGRA), so the base bitmap data must be 32 bits per
			// pixel; this skips row padding.
			int nextPixelStep = base.BitmapData.Stride - base.BitmapData.Width * 4;
			int p = 0;

			thepicture = new byte[lengthCount];
			int count = 0;
			// Read in the image
			byte* pBGRA = (byte*)((IntPtr)BitmapData.Scan0);
			
			for (y = 0; y < BitmapData.Height; y++)
			{
				for (x = 0; x < BitmapData.Width; x++)
				{
					thepicture[p++] = *pBGRA;
					thepicture[p++] = *(pBGRA + 1);
					thepicture[p++] = *(pBGRA + 2);
					pBGRA += 4;
					
					// count is never incremented here, so this check runs on every pixel.
					if (count % 1000 == 0 && PerformCheckStop())
						return null;
				}
				pBGRA += nextPixelStep;
			}

			// Run Neural Net algorithm/quantization
			InitNet();

			Learn();

			// Must follow Learn and precede InxBuild, which sorts by unbiased green values.
			UnbiasNet();
			InxBuild();

			Color[] ret = GetColourMap();

			return ret;
		}

		#endregion
	}
}
