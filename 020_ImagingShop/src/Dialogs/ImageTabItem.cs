/*
 * Wraps an ImageTab so that ToString returns the tab's Text, letting the item show under the tab's
 * caption wherever objects are displayed by their string.
 */
using ImagingShop.Controls;

namespace ImagingShop.Dialogs
{
	public sealed class ImageTabItem
	{
		#region Fields

		private ImageTab		imageTab	= null;			// Shared data

		#endregion

		#region Properties

		public ImageTab ImageTab
		{
			get { return imageTab; }
		}

		#endregion

		#region Constructor

		public ImageTabItem(ImageTab imageTab)
		{
			this.imageTab = imageTab;
		}

		#endregion

		#region Public Methods

		public override string ToString()
		{
			// Throws if the item was built with a null tab.
			return imageTab.Text;
		}

		#endregion
	}
}
