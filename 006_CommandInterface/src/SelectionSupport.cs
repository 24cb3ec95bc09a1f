namespace CommandInterface
{
	/// <summary>
	/// How an image command works with the selection of the image.
	/// </summary>
	public enum SelectionSupport
	{
		/// <summary>
		/// The command ignores the selection and changes the whole image.
		/// </summary>
		None,
		/// <summary>
		/// The command works inside the bounding box of the selection (the whole image without
		/// one); no mask.
		/// </summary>
		Rectangle,
		/// <summary>
		/// The command works inside the bounding box of the selection, if any, and its result is
		/// blended back through the selection mask.
		/// </summary>
		Optional,
		/// <summary>
		/// The command works with a selection only (bounding box and mask).
		/// </summary>
		Required
	}
}
