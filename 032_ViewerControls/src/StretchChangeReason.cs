/*
 * Distinguishes a default stretch change from one caused by zooming.
 */
namespace ViewerControls {
	public enum StretchChangeReason {
		Default,
		Zoom
	}
}
