/*
 * Numbers, from zero, the thumbnail properties usable as a key, including a numeric filename form.
 */
namespace ImagingShop.Controls
{
	public enum ThumbnailKey
	{
		Filename = 0,
		FilenameNumeric = 1,
		Extension = 2,
		ExifDate = 3,
		Date = 4,
		FileSize = 5,
		ImageSize = 6
	}
}
