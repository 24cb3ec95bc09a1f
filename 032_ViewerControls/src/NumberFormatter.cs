using System.Globalization;
using System.Text;

namespace ViewerControls {
	/// <summary>
	/// Groups the digits of a whole number by thousands, e.g. "1234567" gives "1,234,567" (with the
	/// group separator of the current culture).
	/// </summary>
	public sealed class NumberFormatter {
		public static string Format(string number) {
			if (number == null)
				return "";
			string separator = NumberFormatInfo.CurrentInfo.NumberGroupSeparator;
			int start = (number.StartsWith("-") || number.StartsWith("+")) ? 1 : 0;
			StringBuilder sb = new StringBuilder(number);
			for (int i = number.Length - 3; i > start; i -= 3)
				sb.Insert(i, separator);
			return sb.ToString();
		}
	}
}
