namespace WelmeRa.Controls {
	/// <summary>
	/// What a TrackBox writes over its bar: nothing, its Text, its value as a percentage, or its value.
	/// </summary>
	public enum TrackBoxDisplayMode {
		None,
		Message,
		Percentage,
		Value
	}
}
