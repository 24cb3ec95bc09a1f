/*
 * Holds one image format together with its file extensions and a display label, which ToString
 * returns.
 */
namespace AppInfo {
	/// <summary>
	/// A class holding file extensions.
	/// </summary>
	public sealed class ExtensionItem {

		private string[] extensions;
		private string name;

		private SupportedImageFormat format;

		public string[] Extensions { get { return this.extensions; } }
		public SupportedImageFormat Format { get { return this.format; } }

		public ExtensionItem(string name, string[] extensions, SupportedImageFormat format) {
			this.extensions = extensions;
			this.name = name + " ( ";
			// Joins the extensions with ", " inside the brackets, so "Truevision Targa" with .tga
			// and .targa gives "Truevision Targa ( .tga, .targa )"; an empty array gives
			// "Truevision Targa (  )".
			for(int i=0; i<extensions.Length; i++) {
				this.name += extensions[i];
				if (i < extensions.Length - 1)
					this.name += ", ";
			}
			this.name += " )";
			this.format = format;
		}

		public override string ToString() {
			return this.name;
		}
	}
}
