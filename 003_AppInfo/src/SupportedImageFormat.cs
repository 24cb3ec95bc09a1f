namespace AppInfo
{
	/// <summary>
	/// Defines the supported image formats.
	/// </summary>
	public enum SupportedImageFormat: int
	{
        /// <summary>
        /// Values start at 1, so 0 is no member; adding a member shifts later values, including
        /// Unknown (29).
        /// </summary>
        BMP = 1,
        CUT,
        DDS,
        EMF,
        G3,
        GIF,
        HDR,
        ICO,
        IFF,
        JNG,
        JPEG,
        KOALA,
        MNG,
        PBM,
        PCD,
        PCX,
        PGM,
        PNG,
        PPM,
        PSD,
        RAS,
        SGI,
        TARGA,
        TIFF,
        WBMP,
        WMF,
        XBM,
        XPM,
		/// <summary>
		/// Unknown image format.
		/// </summary>
		Unknown,
    }
}
