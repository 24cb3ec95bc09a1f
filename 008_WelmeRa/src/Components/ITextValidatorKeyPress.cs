using System.Windows.Forms;

namespace WelmeRa.Components {
	/// <summary>
	/// A validator that also filters the keys typed into its text box.
	/// </summary>
	public interface ITextValidatorKeyPress {
		void OnKeyPress(object obj, KeyPressEventArgs kpea);
	}
}
