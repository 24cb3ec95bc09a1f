namespace ViewerControls {
	/// <summary>
	/// The viewer's tool bar.
	/// </summary>
	public sealed class ViewerToolBar {
		/// <summary>
		/// Image indexes of the ViewerStripe icons, in the order of ViewerForm's buttons.
		/// </summary>
		public enum ImageIndex {
			Open,
			Previous,
			Next,
			ZoomIn,
			ZoomOut,
			OriginalSize,
			RotateClockwise,
			RotateCounterClockwise,
			Delete,
			Slideshow,
			ImageInfo,
			OpenImagingShop,
			Help,
			Associations
		}
	}
}
