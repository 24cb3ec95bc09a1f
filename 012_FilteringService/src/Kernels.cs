/*
 * Builds Gaussian blur kernels, either a single column or a square, with weights centred at index
 * radius, and returns in factor the reciprocal of the weight sum, so scaling a convolution by it
 * keeps overall brightness.
 */
using System;

namespace FilteringService
{
    public sealed class Kernels
    {
        public void GetGaussian1D(float radiusF, ref double[,] kernel, ref double factor)
        {
            // Radius 1.5 gives radius 2, n = 5 and sigma 0.5, so the kernel spans indices 0 to 4
            // with its peak at 2.
            int radius = (int)Math.Ceiling(radiusF);
            int n = radius * 2 + 1;

            kernel = new double[n, 1];

            double sigma = radiusF / 3.0;

            factor = 0.0;

            for (int x = 0; x < n; x++)
			{
                kernel[x, 0] = (Math.Exp(-Math.Pow(x - radius, 2) / (2.0 * (sigma * sigma))) / (Math.Sqrt(2.0 * Math.PI) * sigma));
                factor += kernel[x, 0];
			}

            factor = 1.0 / factor;
        }

        public void GetGaussian2D(float radiusF, ref double[,] kernel, ref double factor)
        {
            int radius = (int)Math.Ceiling(radiusF);
            int n = radius * 2 + 1;

            kernel = new double[n, n];

            double sigma = radiusF / 3.0;

            factor = 0.0;

            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
				{
                    kernel[x, y] = (Math.Exp(-(Math.Pow(x - radius, 2) + Math.Pow(y - radius, 2)) / (2.0 * (sigma * sigma))) / (2.0 * Math.PI * (sigma * sigma)));
                    factor += kernel[x, y];
				}

            factor = 1.0 / factor;
        }
    }
}
