namespace ImagingShop.Controls
{
	/// <summary>
	/// Ein einzelnes Element welches in einer Datenklasse.
	/// 
	/// Stand: 16.03.2007
	/// </summary>
	public sealed class FileItem
	{
		// Der im Eintrag enthaltene Pfad.
		private string path;
		// Angabe ob es sich um ein Verzeichnis handelt.
		private bool directory;

		/// <summary>
		/// Ermittelt den Dateipfad.
		/// </summary>
		public string Path
		{
			get { return this.path; }
		}

		/// <summary>
		/// Ermittelt die Angabe ob es sich um ein Verzeichnis handelt.
		/// </summary>
		public bool Directory
		{
			get { return this.directory; }
		}

		/// <summary>
		/// Der Konstruktor erzeugt einen neuen Dateieintrag.
		/// </summary>
		/// <param name="path">Der benutzte Dateipfad für den Eintrag.</param>
		/// <param name="directory">Die Angabe ob es sich um ein Verzeichnis handelt.</param>
		public FileItem( string path , bool directory )
		{
			// Infos zum Objekt aufnehmen.
			this.path= path;
			this.directory= directory;
		}
	}
}
