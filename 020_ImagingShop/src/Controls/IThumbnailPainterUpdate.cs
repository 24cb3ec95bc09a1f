/*
 * Contract for objects that update a given thumbnail view.
 */
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	#region Interfaces

	public interface IThumbnailPainterUpdate
	{
		void Update(ThumbnailControl thumbnailCtrl);
	}
	#endregion Interfaces
}
