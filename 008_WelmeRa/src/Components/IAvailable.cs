namespace WelmeRa.Components {
	/// <summary>
	/// A part of the window (button, tool bar, status bar) that can be shown or hidden as a whole.
	/// </summary>
	public interface IAvailable {
		bool Available {
			get;
			set;
		}
	}
}
