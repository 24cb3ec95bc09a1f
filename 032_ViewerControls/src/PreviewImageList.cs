/*
 * Loads two image lists from resources embedded in this assembly, one for enabled and one for
 * disabled preview toolbar icons, and exposes them through read-only properties.
 */
using System.Reflection;
using System.Windows.Forms;
namespace ViewerControls {
	public enum PreviewImageListIcon {
		Pan,
		ZoomIn,
		ZoomOut,
		Zoom,
		OriginalSize,
		StretchImage,
		ShowScrollBars,
		PickColor,
		RandomizeParameters,
		Proof,
		SavePreset,
		RemovePreset,
		SetDefaults
	}
	public sealed class PreviewImageList {
		private const string PATH_IMAGELIST = "ViewerControls.Resources.PreviewStripe.png";
		private const string PATH_IMAGELIST_DISABLED = "ViewerControls.Resources.PreviewStripeDisabled.png";
		private const int IMAGELIST_IMAGE_SIZE = 16;
		private ImageList imageList;
		private ImageList imageListDisabled;
		public ImageList ImageList {
			get {
				return this.imageList;
			}
		}
		public ImageList ImageListDisabled {
			get {
				return this.imageListDisabled;
			}
		}
		/// <summary>
		/// Both lists are loaded here, once, through the same loader with the same size of 16, so
		/// each instance holds its own pair.
		/// </summary>
		public PreviewImageList() {
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			SafeLoader safeLoader = new SafeLoader();
			this.imageList = safeLoader.LoadImageList("ViewerControls.Resources.PreviewStripe.png", 16, executingAssembly);
			this.imageListDisabled = safeLoader.LoadImageList("ViewerControls.Resources.PreviewStripeDisabled.png", 16, executingAssembly);
		}
	}
}
