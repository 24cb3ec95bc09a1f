using System;
using System.Drawing;

namespace Pictures {
    /// <summary>Provides functionality to deal with scaling of images in an isotropic way.</summary>
    public sealed class IsotropicSize {
        /// <summary>Gets the isotropic size which will allow for scaling of a size into a new size while 
        /// preserving the original aspect ratio.</summary>
        /// <param name="srcSize">The original size.</param>
        /// <param name="destSize">The size to be scaled into.</param>
        /// <param name="upscale">Specifies whether an upscaling is permitted.</param>
        /// <returns>The isotropic size. Width and height are never larger than destSize.Width and destSize.Height.</returns>
        public static Size GetIsotropicSize(Size srcSize, Size destSize, bool upscale) {
            // Without upscaling, a source that already fits inside the destination is returned
            // unchanged.
            if (!upscale && srcSize.Width <= destSize.Width && srcSize.Height <= destSize.Height) {
                return srcSize;
            }
            SizeF result = new SizeF(srcSize.Width, srcSize.Height);
            // The smaller ratio picks the limiting side. For example, 400x200 into 100x100 gives
            // min(0.25, 0.5) = 0.25, so the result is 100x50.
            float scaleBy = Math.Min(destSize.Width/result.Width, destSize.Height/result.Height);
            result.Width *= scaleBy;
            result.Height *= scaleBy;
            // Rounding down keeps both sides from exceeding destSize.
            return new Size((int) Math.Floor(result.Width), (int) Math.Floor(result.Height));
        }
    }
}
