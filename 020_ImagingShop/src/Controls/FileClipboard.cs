using System;
using System.Collections;
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Die Zwischenablage zur nicht nativ unterstützten Clipboardoperationen auf Bildern, Verzeichnissen und Nicht-Bildern.
	/// 
	/// Stand: 16.03.2007
	/// </summary>
	public sealed class FileClipboard
	{
		// Die enthaltenen Objekte.
		private FileItem[] fileItems;
		// Angabe, ob es sich um Ausschneiden handelt.
		private bool cut;

		/// <summary>
		/// Ermittelt ob die Sammlung Einträge enthält.
		/// </summary>
		public bool IsEmpty
		{
			get{ return this.fileItems == null || this.fileItems.Length == 0; }
		}

		/// <summary>
		/// Ermittelt die in der Sammlung enthaltenen Dateieinträge
		/// </summary>
		public FileItem[] FileItems
		{
			get{ return this.fileItems; }
		}

		/// <summary>
		/// Ermittelt, ob das Kopieren oder die Löschung vorgesehen ist.
		/// </summary>
		public bool Cut
		{
			get{ return this.cut; }
		}

		/// <summary>
		/// Ermittelt eine Sammlung der in der Dateisammlung enthaltenen Dateipfade.
		/// </summary>
		public string[] Paths
		{
			get
			{
				// Gibt es eine Liste?
				if( this.fileItems == null || this.fileItems.Length == 0 )
				{
					return null;
				}
				// Eine Liste erstellen.
				ArrayList pathList= new ArrayList();
				// Alle Einträge kopieren.
				foreach( FileItem fileItem in this.fileItems )
				{
					// Collapses doubled backslashes and lowercases, so callers can compare paths
					// case-insensitively.
					pathList.Add( fileItem.Path.Replace( @"\\" , @"\" ).ToLower() );
				}
				// Sammlung zurückgeben.
				return ( string[] ) pathList.ToArray( typeof( string ) );
			}
		}

		/// <summary>
		/// Die Methode erstellt die Sammlung an Dateieintragen anhand übergebener Einträge.
		/// </summary>
		/// <param name="fileItems">Die übergebene Sammlung an Dateieinträgen.</param>
		/// <param name="cut">Gibt an, ob Löschen- oder Kopieren- Befehl.</param>
		public void SetFileItems( FileItem[] fileItems , bool cut )
		{
			// Also: einfach kopieren.
			this.fileItems= fileItems;
			this.cut= cut;
		}

		/// <summary>
		/// Die Methode entfernt den bisherigen Inhalt der Sammlung.
		/// </summary>
		public void Empty()
		{
			// Sammlung löschen.
			this.fileItems= null;
			this.cut= false;
		}
	}
}
