/*
 * Numbers, from zero, the text items a directory thumbnail can show.
 */
namespace ImagingShop.Controls
{
	public enum DirectoryThumbnailTextFlag
	{
		Caption = 0,
		Name = 1,
		Author = 2,
		DateAlbum = 3,
		Date = 4,
		Description = 5

	}
}
