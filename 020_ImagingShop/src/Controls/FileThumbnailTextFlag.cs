/*
 * Numbers, from zero, the file details a file thumbnail can show as text.
 */
namespace ImagingShop.Controls
{
	public enum FileThumbnailTextFlag
	{
		Filename = 0,
		Extension = 1,
		FilenameFull = 2,
		FileDate = 3,
		FileSize = 4
	}
}
