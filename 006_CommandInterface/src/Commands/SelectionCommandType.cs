namespace CommandInterface.Commands
{
	/// <summary>
	/// What a <see cref="SelectionCommand">SelectionCommand</see> does to the points of a
	/// selection.
	/// </summary>
	public enum SelectionCommandType
	{
		None,
		/// <summary>
		/// Replaces all points (OldPoints are restored on undo).
		/// </summary>
		SetPoints,
		/// <summary>
		/// Moves the points listed in Indexes (all when null) by Dx, Dy.
		/// </summary>
		MovePoints
	}
}
