/*
 * Validates text as a path or file name. The constructor merges the platform's invalid path
 * characters and/or invalid file-name characters into one sorted array. Valid rejects null text,
 * blank text unless it is allowed, and text containing any of those characters.
 */
using System;
using System.IO;

namespace WelmeRa.Components {
	public sealed class PathValidator: TextValidator {
		private char[] invalidChars;
		private bool allowEmptyPath;

		public PathValidator(string infoText, string errorText, bool allowEmptyPath, bool invalidPathChars, bool invalidFilenameChars): base(infoText, errorText) {
			this.allowEmptyPath = allowEmptyPath;

			char[] cPath = null;
			char[] cName = null;

			int total = 0;
			if(invalidPathChars) {
				cPath = Path.GetInvalidPathChars();
				total += cPath.Length;
			}
			if(invalidFilenameChars) {
				cName = Path.GetInvalidFileNameChars();
				total += cName.Length;
			}
			invalidChars = new Char[total];
			if(invalidPathChars) {
				Array.Copy(cPath, 0, invalidChars, 0, cPath.Length);
			}
			if(invalidFilenameChars) {
				Array.Copy(cName, 0, invalidChars, (invalidPathChars ? cPath.Length: 0), cName.Length);
			}
			// Sorting lets Valid binary-search each character. Characters found in both sets
			// appear twice, which the search tolerates. With both flags false the array is empty
			// and no character is rejected.
			Array.Sort(invalidChars);
		}

		public PathValidator(string infoText, string errorText, bool invalidPathChars, bool invalidFilenameChars): this(infoText, errorText, false, invalidPathChars, invalidFilenameChars) {
		}

		public override bool Valid(string text) {
			if(text == null || (!allowEmptyPath && text.Trim().Length == 0)) {
				return false;
			}

			for(int i = 0; i < text.Length; i++) {
				int j = Array.BinarySearch(invalidChars, text[i]);
				if(j >= 0 && j < invalidChars.Length) {
					return false;
				}
			}
			return true;
		}
	}
}
