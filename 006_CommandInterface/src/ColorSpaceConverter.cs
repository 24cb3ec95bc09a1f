#region Using directives

using System;
using System.Drawing;
using System.Globalization;

#endregion

namespace CommandInterface
{
	/// <summary>
	/// Summary description for ColorSpaceConverter.
	/// </summary>
	public sealed class ColorSpaceConverter
	{
		#region Constants

		/// <summary>
		/// XYZ values of the D65 white point on a 0..100 scale.
		/// </summary>
		public const double XYZ_MAX_X		= 95.047;
		public const double XYZ_MAX_Y		= 100;
		public const double XYZ_MAX_Z		= 108.883;

		#endregion

		#region Convert

		#region RGB - CMY

		/// <summary>
		/// Converts a color from RGB to CMY.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		public void RGBToCMY(double r, double g, double b, ref double c, ref double m, ref double y)
		{
			c				= 255 - r;
			m				= 255 - g;
			y				= 255 - b;
		}
		/// <summary>
		/// Converts a color from CMY to RGB.
		/// </summary>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void CMYToRGB(double c, double m, double y, ref double r, ref double g, ref double b)
		{
			r				= 255 - c;
			g				= 255 - m;
			b				= 255 - y;
		}

		#endregion

		#region RGB - CMYK

		/// <summary>
		/// Converts a color from RGB to CMYK.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="k">(0 - 255)</param>
		public void RGBToCMYK(double r, double g, double b, ref double c, ref double m, ref double y, ref double k)
		{
			double c2, m2, y2;
			c2				= m2 = y2 = 0;
			RGBToCMY(r, g, b, ref c2, ref m2, ref y2);
			CMYToCMYK(c2, m2, y2, ref c, ref m, ref y, ref k);
		}
		/// <summary>
		/// Converts a color from CMYK to RGB.
		/// </summary>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="k">(0 - 255)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void CMYKToRGB(double c, double m, double y, double k, ref double r, ref double g, ref double b)
		{
			double r2, g2, b2;
			r2				= g2 = b2 = 0;
			CMYKToCMY(c, m, y, k, ref r2, ref g2, ref b2);
			CMYToRGB(r2, g2, b2, ref r, ref g, ref b);
		}

		#endregion

		#region RGB - HSL

		/// <summary>
		/// Converts a color from RGB to HSL.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="h">(0 - 360)</param>
		/// <param name="s">(0 - 100)</param>
		/// <param name="l">(0 - 100)</param>
		public void RGBToHSL(double r, double g, double b, ref double h, ref double s, ref double l)
		{
			// Inputs are truncated to int. Every output is in 0..1, not in the ranges given in the
			// comments above: h is hue/360, and s and l come from the HSB brightness model.
			Color col		= Color.FromArgb((int) r, (int) g, (int) b);
			h				= col.GetHue() / 360f;
			s				= col.GetSaturation();
			l				= col.GetBrightness();
		}
		/// <summary>
		/// Converts a color from HSL to RGB.
		/// </summary>
		/// <param name="h">(0 - 360)</param>
		/// <param name="s">(0 - 100)</param>
		/// <param name="l">(0 - 100)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void HSLToRGB(double h, double s, double l, ref double r, ref double g, ref double b)
		{
			// Expects h, s and l all in 0..1. Lightness 0 is black whatever the hue.
			if(l == 0) 
			{
				r			= g = b = 0;
				return;
			}

			if(s==0) 
				r			= g = b = l * 255;
			else
			{
				double temp1;
				// For example, l=0.25 and s=1 give temp2 0.5 and temp1 0.0.
				double temp2		= l <= 0.5 ? l * (1 + s) : l + s - (l * s);
				temp1				= 2 * l - temp2;
				double[] temp3, rgb;

				{
					double[] temp	= new double[3];
					temp[0]			= h + ((double) 1 / 3);
					temp[1]			= h;
					temp[2]			= h - ((double) 1 / 3);
					temp3			= temp;
				}
				{
					double[] temp	= new double[3];
					rgb				= temp;

					for(int i=0; i<3; ++i) 
					{
						// Each channel's hue offset is wrapped back into 0..1 before the piecewise
						// ramp is applied.
						if(temp3[i] < 0)
							++temp3[i];
						if(temp3[i] > 1)
							--temp3[i];
						
						if(6 * temp3[i] < 1)
							rgb[i]	= temp1 + ((temp2 - temp1) * temp3[i]) * 6;
						else if(2 * temp3[i] < 1)
							rgb[i]	= temp2;
						else if(3 * temp3[i] < 2)
							rgb[i]	= temp1 + ((temp2 - temp1) * (((double) 2 / 3) - temp3[i])) * 6;
						else
							rgb[i]			= temp1;
					}
	
					r	= rgb[0] * 255;
					g	= rgb[1] * 255;
					b	= rgb[2] * 255;
				}
			}
		}

		#endregion

		#region RGB - YCbCr

		/// <summary>
		/// Converts a color from RGB to YCbCr.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="cb">(0 - 255)</param>
		/// <param name="cr">(0 - 255)</param>
		public void RGBToYCbCr(double r, double g, double b, ref double y, ref double cb, ref double cr)
		{
			y				= 0.299 * r + 0.587 * g + 0.114 * b;
			// Chroma is offset by 128 so that grey maps to 128. For example, white (255,255,255)
			// gives y 255, cb 128 and cr 128.
			cb				= -0.1687 * r - 0.3313 * g + 0.5 * b + 128;
			cr				= 0.5 * r - 0.4187 * g - 0.0813 * b + 128;
		}
		/// <summary>
		/// Converts a color from YCbCr to RGB.
		/// </summary>
		/// <param name="y">(0 - 255)</param>
		/// <param name="cb">(0 - 255)</param>
		/// <param name="cr">(0 - 255)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void YCbCrToRGB(double y, double cb, double cr, ref double r, ref double g, ref double b)
		{
			r				= y + 1.402 * (cr - 128);
			g				= y - 0.34414 * (cb - 128) - 0.71414 * (cr - 128);
			b				= y + 1.772 * (cb - 128);
		}

		#endregion

		#region RGB - YIQ

		/// <summary>
		/// Converts a color from RGB to YIQ.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="i">(0 - 255)</param>
		/// <param name="q">(0 - 255)</param>
		public void RGBToYIQ(double r, double g, double b, ref double y, ref double i, ref double q)
		{
			y				= 0.2992 * r + 0.5868 * g + 0.114 * b;
			i				= 0.596 * r - 0.2742 * g - 0.3219 * b + 128;
			q				= 0.2109 * r - 0.5229 * g + 0.312 * b + 128;
		}
		/// <summary>
		/// Converts a color from YIQ to RGB.
		/// </summary>
		/// <param name="y">(0 - 255)</param>
		/// <param name="i">(0 - 255)</param>
		/// <param name="q">(0 - 255)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void YIQToRGB(double y, double i, double q, ref double r, ref double g, ref double b)
		{
			i -= 128;
			q -= 128;

			r				= y + 0.956 * i + 0.621 * q;
			g				= y - 0.273 * i - 0.647 * q; 
			b				= y - 1.104 * i + 1.701 * q;
		}

		#endregion

		#region RGB - XYZ

		/// <summary>
		/// Converts a color from RGB to XYZ.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="x">(0 - 95,047)</param>
		/// <param name="y">(0 - 100)</param>
		/// <param name="z">(0 - 108,883)</param>
		public void RGBToXYZ(double r, double g, double b, ref double x, ref double y, ref double z)
		{
			// Normalize
			r				/= 255;
			g				/= 255;
			b				/= 255;

			// Gamma correction
			if(r <= 0.04045)
				r			/= 12.92;
			else
				r			= Math.Pow((r + 0.055) / 1.055, 2.4);
			
			if(g <= 0.04045)
				g			/= 12.92;
			else
				g			= Math.Pow((g + 0.055) / 1.055, 2.4);
			
			if(b <= 0.04045)
				b			/= 12.92;
			else
				b			= Math.Pow((b + 0.055) / 1.055, 2.4);

			// D65 illuminant
			x				= 0.412424 * r + 0.357579 * g + 0.180464 * b;
			y				= 0.212656 * r + 0.715158 * g + 0.0721856 * b;
			z				= 0.0193324 * r + 0.119193 * g + 0.950444 * b;
		}
		/// <summary>
		/// Converts a color from XYZ to RGB.
		/// </summary>
		/// <param name="x">(0 - 95,047)</param>
		/// <param name="y">(0 - 100)</param>
		/// <param name="z">(0 - 108,883)</param>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		public void XYZToRGB(double x, double y, double z, ref double r, ref double g, ref double b)
		{
			// D65 illuminant
			r				= 3.24071 * x - 1.53726 * y - 0.498571 * z;
			g				= -0.969258 * x + 1.87599 * y + 0.0415557 * z;
			b				= 0.0556352 * x - 0.203996 * y + 1.05707 * z;

			// Gamma correction
			if(r <= 0.0031308)
				r			= 12.92 * r;
			else
				r			= 1.055 * Math.Pow(r, (double) 1 / 2.4) - 0.055;
			
			if(g <= 0.0031308)
				g			= 12.92 * g;
			else
				g			= 1.055 * Math.Pow(g, (double) 1 / 2.4) - 0.055;
			
			if(b <= 0.0031308)
				b			= 12.92 * b;
			else
				b			= 1.055 * Math.Pow(b, (double) 1 / 2.4) - 0.055;

			// Denormalize
			r				= r * 255;
			g				= g * 255;
			b				= b * 255;
		}

		#endregion

		#region RGB - Lab

		/// <summary>
		/// Converts a color from RGB to Lab.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="l_">(0 - 100)</param>
		/// <param name="a_">(0 - 100)</param>
		/// <param name="b_">(0 - 100)</param>
		public void RGBToLab(double r, double g, double b, ref double l_, ref double a_, ref double b_)
		{
			double x		= 0, y = 0, z = 0;
			RGBToXYZ(r, g, b, ref x, ref y, ref z);
			// XYZToLab does not divide by the white point, so on this scale Y=1 gives L=100 but a
			// and b are not zero for white.
			XYZToLab(x, y, z, ref l_, ref a_, ref b_);
		}
		/// <summary>
		/// Converts a color from Lab to RGB.
		/// </summary>
		/// <param name="l">(0 - 100)</param>
		/// <param name="a">(0 - 100)</param>
		/// <param name="b">(0 - 100)</param>
		/// <param name="r_">(0 - 255)</param>
		/// <param name="g_">(0 - 255)</param>
		/// <param name="b_">(0 - 255)</param>
		public void LabToRGB(double l, double a, double b, ref double r_, ref double g_, ref double b_)
		{
			double x		= 0, y = 0, z = 0;
			LabToXYZ(l, a, b, ref x, ref y, ref z);
			XYZToRGB(x, y, z, ref r_, ref g_, ref b_);
		}

		#endregion

		#region RGB - Grayscale

		/// <summary>
		/// Converts a color from RGB to gray.
		/// </summary>
		/// <param name="r">(0 - 255)</param>
		/// <param name="g">(0 - 255)</param>
		/// <param name="b">(0 - 255)</param>
		/// <param name="gray">(0 - 255)</param>
		public void RGBToGray(double r, double g, double b, ref double gray)
		{
			gray			= 0.299 * r + 0.587 * g + 0.114 * b;
		}

		#endregion

		#region CMY - CMYK

		/// <summary>
		/// Converts a color from CMY to CMYK.
		/// </summary>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="c_">(0 - 255)</param>
		/// <param name="m_">(0 - 255)</param>
		/// <param name="y_">(0 - 255)</param>
		/// <param name="k_">(0 - 255)</param>
		public void CMYToCMYK(double c, double m, double y, ref double c_, ref double m_, ref double y_, ref double k_)
		{
			// Normalize
			c				/= 255;
			m				/= 255;
			y				/= 255;

			// K is the smallest of C, M and Y. For example, CMY (0.2,0.5,0.8) gives K 0.2 and C'
			// 0.
			k_				= Math.Min(Math.Min(c, m), y);
			// Pure black gives k=1, and C, M and Y are then zero.
			c_				= k_ == 1 ? 0 : (c - k_) / (1 - k_);
			m_				= k_ == 1 ? 0 : (m - k_) / (1 - k_);
			y_				= k_ == 1 ? 0 : (y - k_) / (1 - k_);
			
			// Denormalize
			c_				= c_ * 255;
			m_				= m_ * 255;
			y_				= y_ * 255;
			k_				= k_ * 255; 
		}
		/// <summary>
		/// Converts a color from CMYK to CMY.
		/// </summary>
		/// <param name="c">(0 - 255)</param>
		/// <param name="m">(0 - 255)</param>
		/// <param name="y">(0 - 255)</param>
		/// <param name="k">(0 - 255)</param>
		/// <param name="c_">(0 - 255)</param>
		/// <param name="m_">(0 - 255)</param>
		/// <param name="y_">(0 - 255)</param>
		public void CMYKToCMY(double c, double m, double y, double k, ref double c_, ref double m_, ref double y_)
		{
			// Normalize
			c				/= 255;
			m				/= 255;
			y				/= 255;
			k				/= 255;

			// The inverse of CMYToCMYK: the colour is scaled back into the range that remains
			// after K, and K is then added.
			c_				= c * (1 - k) + k;
			m_				= m * (1 - k) + k;
			y_				= y * (1 - k) + k;

			// Denormalize
			c_				= c_ * 255;
			m_				= m_ * 255;
			y_				= y_ * 255;
		}

		#endregion

		#region XYZ - Lab (CIE-L*ab)

		/// <summary>
		/// Converts a color from XYZ to Lab.
		/// </summary>
		/// <param name="x">(0 - 95,047)</param>
		/// <param name="y">(0 - 100)</param>
		/// <param name="z">(0 - 108,883)</param>
		/// <param name="l">(0 - 100)</param>
		/// <param name="a">(0 - 100)</param>
		/// <param name="b">(0 - 100)</param>
		public void XYZToLab(double x, double y, double z, ref double l, ref double a, ref double b)
		{
			double x2, y2, z2;
			x2 = y2 = z2	= 0;

			// Nonlinearization
			if(x > 0.008856)
				x2			= Math.Pow(x, (double) 1 / 3);
			else
				x2			= (903.3 * x + 16) / 116;
			
			if(y > 0.008856)
				y2			= Math.Pow(y, (double) 1 / 3);
			else
				y2			= (903.3 * y + 16) / 116;
			
			if(z > 0.008856)
				z2			= Math.Pow(z, (double) 1 / 3);
			else
				z2			= (903.3 * z + 16) / 116;

			// Final calculations
			l				= 116 * y2 - 16;
			a				= 500 * (x2 - y2);
			b				= 200 * (y2 - z2);
		}
		/// <summary>
		/// Converts a color from Lab to XYZ.
		/// </summary>
		/// <param name="l">(0 - 100)</param>
		/// <param name="a">(0 - 100)</param>
		/// <param name="b">(0 - 100)</param>
		/// <param name="x">(0 - 95,047)</param>
		/// <param name="y">(0 - 100)</param>
		/// <param name="z">(0 - 108,883)</param>
		public void LabToXYZ(double l, double a, double b, ref double x, ref double y, ref double z)
		{
			double x2, y2, z2;
			x2 = y2 = z2	= 0;

			// First calcs
			if(l > 7.9996248)
				y			= Math.Pow((l + 16) / 116, 3);
			else
				y			= l / 903.3;

			if(y > 0.008856)
				y2			= (l + 16) / 116;
			else
				y2			= (903.3 * y + 16) / 116;
			
			x2				= a / 500 + y2;
			z2				= y2 - b / 200;
			
			// Nonlinearization
			double x3		= x2 * x2 * x2;
			if(x3 > 0.008856)
				x			= x3;
			else
				x			= (116 * x2 - 16) / 903.3;
			
			double z3		= z2 * z2 * z2;
			if(z3 > 0.008856)
				z			= z3;
			else
				z			= (116 * z2 - 16) / 903.3;
		}

		#endregion

		#endregion

		#region Misc

		/// <summary>
		/// Only R, G and B are written, as six uppercase hex digits. Alpha is dropped.
		/// </summary>
		public string ColorToHex(Color col)
		{
			char[] HEX_CHARS			= new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
			int[] vals					= new int[]{col.R, col.G, col.B};
			char[] hex					= new char[6];

			for(int v=0; v<3; ++v)
			{
				hex[v << 1]				= HEX_CHARS[vals[v] >> 4];
				hex[(v << 1) + 1]		= HEX_CHARS[vals[v] & 0xF];
			}

			return new string(hex);
		}
		/// <summary>
		/// Expects at least six hex digits with no leading '#'. The resulting colour is always
		/// fully opaque.
		/// </summary>
		public Color HexToColor(string hex)
		{
			int r			= int.Parse(hex.Substring(0, 2), NumberStyles.AllowHexSpecifier);
			int g			= int.Parse(hex.Substring(2, 2), NumberStyles.AllowHexSpecifier);
			int b			= int.Parse(hex.Substring(4, 2), NumberStyles.AllowHexSpecifier);

			return Color.FromArgb(r, g, b);
		}
		public Color DeriveColor(Color baseColor, Color newColor, Color inputColor)
		{
			// Applies the change from baseColor to newColor on top of inputColor, clamped to a
			// byte. For example, base 100, new 150 and input 220 give 255.
			int color1		= ClampByte(inputColor.R + (newColor.R - baseColor.R));
			int color2		= ClampByte(inputColor.G + (newColor.G - baseColor.G));
			int color3		= ClampByte(inputColor.B + (newColor.B - baseColor.B));

			return Color.FromArgb(color1, color2, color3);
		}
		public Color MixColors(Color col1, Color col2)
		{
			// Averages each channel with integer truncation. Alpha is not mixed, so the result is
			// opaque.
			return Color.FromArgb(
				(col1.R + col2.R) >> 1,
				(col1.G + col2.G) >> 1,
				(col1.B + col2.B) >> 1);
		}
		public byte ClampByte(double val)
		{
			if(val < 0)
				return 0;
			if(val > 255)
				return 255;

			// The cast truncates, so 12.9 becomes 12.
			return (byte) val;
		}

		#endregion
	}
}
