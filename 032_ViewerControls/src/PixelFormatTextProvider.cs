/*
 * Turns a GDI+ pixel format value into a short label for display through a single static lookup
 * that keeps no state.
 */
using System.Drawing.Imaging;

namespace ViewerControls
{
    /// <summary>
    /// Gets an user friendly pixel format for the given <see cref="PixelFormat"/>.
    /// </summary>
    public sealed class PixelFormatTextProvider
    {
        /// <summary>
        /// Gets an user friendly pixel format for the given <see cref="PixelFormat"/>.
        /// </summary>
        /// <param name="pixelFormat">The pixel format to get an user readable string for.</param>
        public static string GetText(PixelFormat pixelFormat)
        {
            // A case matches only on exact equality, so a value not listed here, such as Undefined
            // or Canonical, falls through to the default label.
            switch (pixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    return "1 bpp (2 colors)";
                case PixelFormat.Alpha:
                    return "Alpha";
                case PixelFormat.Format16bppArgb1555:
                    return "16 bpp RGBA (5-5-5-1)";
                case PixelFormat.Format16bppGrayScale:
                    return "16 bpp greyscale";
                case PixelFormat.Format16bppRgb555:
                    return "16 bpp (5-5-5)";
                // Two formats get names instead of bit counts: 565 shows as Highcolor and 24 bpp
                // RGB as Truecolor.
                case PixelFormat.Format16bppRgb565:
                    return "Highcolor";
                case PixelFormat.Format24bppRgb:
                    return "Truecolor";
                case PixelFormat.Format32bppArgb:
                    return "32 bpp RGBA";
                case PixelFormat.Format32bppPArgb:
                    return "32 bpp RGBA premultiplied";
                case PixelFormat.Format32bppRgb:
                    return "32 bpp RGB";
                case PixelFormat.Format48bppRgb:
                    return "48 bpp RGB";
                case PixelFormat.Format4bppIndexed:
                    return "4 bpp (16 colors)";
                case PixelFormat.Format64bppArgb:
                    return "64 bpp RGBA";
                case PixelFormat.Format64bppPArgb:
                    return "64 bpp RGBA premultiplied";
                case PixelFormat.Format8bppIndexed:
                    return "8 bpp (256 colors)";
                // Gdi, Indexed and PAlpha, like Alpha above, are flag bits. They match only when
                // the value is that bare flag, so a full format such as Format8bppIndexed, which
                // carries the Indexed bit, still matches its own case.
                case PixelFormat.Gdi:
                    return "GDI colors";
                case PixelFormat.Indexed:
                    return "indexed";
                case PixelFormat.PAlpha:
                    return "alpha premultiplied";
                // Returns a fixed string instead of throwing, so callers always get a non-null
                // label.
                default:
                    return "unknown format";
            }
        }
    }
}
