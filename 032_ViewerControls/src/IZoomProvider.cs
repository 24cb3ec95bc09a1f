/*
 * Exposes an integer zoom level, its bounds, and each level's scale factor.
 */
namespace ViewerControls {
	public interface IZoomProvider {
		int MinZoom {
			get;
		}
		int MaxZoom {
			get;
		}
		int ZoomInt {
			get;
			set;
		}
		double GetFactor(int zoom);
	}
}
