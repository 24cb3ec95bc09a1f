/*
 * Formats a byte count as a B, KB, MB or GB string with up to two decimals.
 */
using System;
namespace ViewerControls {
	public sealed class RawSize {
		public static string GetRawSize(long size) {
			long num = 1L;
			string text = "";
			bool flag = size < 1024L;
			if (flag) {
				num = 1L;
				text = " B";
			} else {
				bool flag2 = size < 1048576L;
				if (flag2) {
					num = 1024L;
					text = " KB";
				} else {
					bool flag3 = size < 1073741824L;
					if (flag3) {
						num = 1048576L;
						text = " MB";
					} else {
						num = 1073741824L;
						text = " GB";
					}
				}
			}
			// The cast truncates, so the whole part is formatted alone and the decimals appended:
			// 1536 gives "1" and "1.5", then Format("1") + ".5" + " KB".
			string text2 = Convert.ToString((long)Math.Round((double)size / (double)num, 2));
			string text3 = Convert.ToString(Math.Round((double)size / (double)num, 2));
			return NumberFormatter.Format(text2) + text3.Substring(text2.Length) + text;
		}
	}
}
