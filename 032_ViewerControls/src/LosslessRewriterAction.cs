/*
 * Names the two kinds of lossless rewrite: rotation and notes.
 */
namespace ViewerControls {
	public enum LosslessRewriterAction {
		Rotate,
		Notes
	}
}
