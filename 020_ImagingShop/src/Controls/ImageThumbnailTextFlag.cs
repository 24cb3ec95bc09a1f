/*
 * Numbers, from zero, the text items an image thumbnail can show, including EXIF date and sizes.
 */
namespace ImagingShop.Controls
{
	public enum ImageThumbnailTextFlag
	{
		Filename = 0,
		Extension = 1,
		FilenameFull = 2,
		ExifDate = 3,
		FileDate = 4,
		FileSize = 5,
		ImageSize = 6,
		UncompressedSize = 7
	}
}
