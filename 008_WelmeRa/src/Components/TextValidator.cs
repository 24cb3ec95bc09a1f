/*
 * Base for text validators: holds an info message and an error message set at construction, and
 * leaves the acceptance test to subclasses through Valid.
 */
using System.Windows.Forms;

namespace WelmeRa.Components {
	public abstract class TextValidator {
		private string infoText = "";
		private string errorText = "";

		public string InfoText {
			get {
				return infoText;
			}
		}

		public string ErrorText {
			get {
				return errorText;
			}
		}

		public TextValidator(string infoText, string errorText) {
			this.infoText = infoText;
			this.errorText = errorText;
		}

		public abstract bool Valid(string text);
	}
}
