namespace WelmeRa.Controls {
	/// <summary>
	/// Look of a PushButton: None leaves it to the pushed flag, Normal is flat, Over raised, Pushed sunken.
	/// </summary>
	public enum PushButtonState {
		None,
		Normal,
		Over,
		Pushed
	}
}
