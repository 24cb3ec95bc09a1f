using System;
using System.Collections;
using System.IO;
using ImagingShop.Controls;
using FileInfo = System.IO.FileInfo;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ImagingShop.Dialogs;

namespace ImagingShop.Services
{
	/// <summary>
	/// ZusätzlicheARgumente, welche an eine Datensammlung laufender Angelegenheiten übergeben werden.
	/// </summary>
	public sealed class MetadataLoaderData
	{
		/// <summary>
		/// Index of the next file to process. MetadataLoader resumes from here when a run continues
		/// after switching to the background.
		/// </summary>
		int covered;
		int total;
		ThumbnailCollection directoryThumbnails= new ThumbnailCollection();
		ThumbnailCollection imageThumbnails= new ThumbnailCollection();
		ThumbnailCollection fileThumbnails= new ThumbnailCollection();
		FileInfo[] aFileInfo;
		ArrayList oldMetadata= new ArrayList();
		/// <summary>
		/// These three arrays run parallel to AFileInfo: entry i belongs to the file at index i.
		/// </summary>
		string[] aHash;
		string[] aVolumeName;
		long[] aVolumeSN;
		/// <summary>
		/// Defaults to true. Nothing in this class reads it.
		/// </summary>
		bool doDelete= true;
		ISearchFilter searchFilter;
		bool background= false;
		bool deleting= false;

		/// <summary>
		/// Ermittelt die Nummer der im Moment durchsuchten Datei.
		/// </summary>
		public int Covered
		{ 
			get { return this.covered; }
			set { this.covered= value; }
		}

		/// <summary>
		/// Ermittelt die Anzahl der zu durchsuchenden Dateian.
		/// </summary>
		public int Total
		{ 
			get { return this.total; }
			set { this.total= value; }
		}

		/// <summary>
		/// Ermittelt eine Sammlung der bereits gefundenen Verzeichnisminiaturansichten.
		/// </summary>
		public ThumbnailCollection DirectoryThumbnails
		{
			get { return this.directoryThumbnails; }
		}

		/// <summary>
		/// Ermittelt eine Sammlung der bereits gefundenen Bildminiaturansichten.
		/// </summary>
		public ThumbnailCollection ImageThumbnails
		{
			get { return this.imageThumbnails; }
		}

		/// <summary>
		/// Ermittelt eine Sammlung der bereits gefundenen Dateiminiaturansichten.
		/// </summary>
		public ThumbnailCollection FileThumbnails
		{
			get { return this.fileThumbnails; }
		}

		/// <summary>
		/// Ermittelt ine Sammlung der bereits gefundenen Dateiinformationen.
		/// </summary>
		public FileInfo[] AFileInfo
		{
			get { return this.aFileInfo; }
		}

		/// <summary>
		/// Ermittelt eine Sammlung der alten gefundenen Metadaten.
		/// </summary>
		public ArrayList OldMetadata
		{
			get { return this.oldMetadata; }
		}

		/// <summary>
		/// Ermittelt ine Sammlung der bereits gefundenen Verzeichnishashs.
		/// </summary>
		public string[] AHash
		{
			get { return this.aHash; }
		}

		/// <summary>
		/// Ermittelt ine Sammlung der bereits gefundenen Datenträgernamen.
		/// </summary>
		public string[] AVolumeName
		{
			get { return this.aVolumeName; }
		}

		/// <summary>
		/// Ermittelt ine Sammlung der bereits gefundenen Datenträgerseriennummern.
		/// </summary>
		public long[] AVolumeSN
		{
			get { return this.aVolumeSN; }
		}

		/// <summary>
		/// Ermittelt den Wert, welcher angibt ob alte Metadaten gelöscht werden sollen.
		/// </summary>
		public bool DoDelete
		{
			get { return this.doDelete; }
			set { this.doDelete= value; }
		}

		/// <summary>
		/// Ermittelt den Wert, welcher angibt ob der Ladeprozess im Hintergrund läuft.
		/// </summary>
		public bool Background
		{
			get { return this.background; }
			set { this.background= value; }
		}

		/// <summary>
		/// Ermittelt den Wert, welcher angibt ob der Ladeprozess nur noch die Löschung alter Metadaten ausführt.
		/// </summary>
		public bool Deleting
		{
			get { return this.deleting; }
			set { this.deleting= value; }
		}

		/// <summary>
		/// Die Methode dient zur Ermittlung der Dateiinformationen des Laufwergs, auf dem sich die Datei befindet.
		/// 
		/// Stand: 16.03.2007
		/// </summary>
		/// <param name="RootPathName">Der Wurzelpfad</param>
		/// <param name="VolumeNameBuffer">Eine Zeichenfolge, welche nach Aufruf der Methode den Namen des Datenträgers enthalten wird.</param>
		/// <param name="VolumeNameSize">Die Länge der Zeichenfolge, welche den Namen des Datenträgers enthalten wird.</param>
		/// <param name="VolumeSerialNumber">Eine Variable, welche nach Aufruf der Methode die Seriennummer des Datenträgers enthalten wird.</param>
		/// <param name="MaximumComponentLength">Der maximal Länge einer Komponente einer Datei auf dem Datenträger.</param>
		/// <param name="FileSystemFlags">Eigenschaften des Dateisystems.</param>
		/// <param name="FileSystemNameBuffer">Der Name des Dateisystems.</param>
		/// <param name="FileSystemNameSize">Die Länge der Zeichenfolge des Namens des Dateisystems.</param>
		/// <returns>TRUE, wenn die Fune erfolgreich war, ansonsten FALSE.</returns>
		[ DllImport( "kernel32.dll", EntryPoint= "GetVolumeInformation" ) ]
	    private static extern long GetVolumeInformation( string RootPathName,
	    	StringBuilder VolumeNameBuffer , uint VolumeNameSize ,
	    	ref uint VolumeSerialNumber , ref uint MaximumComponentLength ,
	    	ref uint FileSystemFlags , StringBuilder FileSystemNameBuffer ,
	    	uint FileSystemNameSize) ;
		
		/// <summary>
		/// Der Konstruktor erzeugt eine neue Datensammlung für den Datenauflauf anhand eines Verzeichnises.
		/// </summary>
		/// <param name="pathDirectory">Der Pfad des Verzeichnises.</param>
		/// <param name="searchFilter">Der Suchfilter für diese Datensammlung.</param>
		public MetadataLoaderData( string pathDirectory , ISearchFilter searchFilter )
		{
			this.searchFilter= searchFilter;
			string hash= this.GetHash( pathDirectory );
			string volumeName= string.Empty;
			long volumeSN= 0;
			// The volume lookup runs before the existence check, so it also runs for a path that
			// does not exist.
			this.GetVolumeInfo( pathDirectory , ref volumeName , ref volumeSN );

			try
			{
				// Gibt es das Verzeichnis?
				if( ! Directory.Exists( pathDirectory ) )
				{
					// Nicht gefunden, d. h., Ergebnis leeren.
					this.directoryThumbnails.Clear();
					this.imageThumbnails.Clear();
					this.fileThumbnails.Clear();
					// Und raus hier.
					return;
				}

				// Die Verzeichnisse ermitteln.
				string[] paths= Directory.GetDirectories( pathDirectory );
				if( paths != null )
				{
					// Für jedes Verzeichnis ....
					foreach( string path in paths )
					{
						// Verzeichnisminiaturansicht zusammenbauen.
						this.directoryThumbnails.Add( new DirectoryThumbnail( path , true ) );
					}
				}

				// Die Bilddateien und anderen Dateien ermitteln.
				string[] pathsImages= null;
				string[] paths2= null;
				ImageFileService imageFileService= new ImageFileService();
				imageFileService.GetImageFiles( pathDirectory , true , ref pathsImages , ref paths2 );
				imageFileService= null;

				// Throws if GetImageFiles left pathsImages null. The catch below then clears the
				// thumbnails and returns.
				this.aHash= new string[ pathsImages.Length ];
				this.aVolumeName= new string[ pathsImages.Length ];
				this.aVolumeSN= new long[ pathsImages.Length ];

				// All files come from one folder, so every slot gets the same folder hash and
				// volume.
				for( int i= 0; i < pathsImages.Length; i++ )
				{
					this.aHash[i]= hash;
					this.aVolumeName[i]= volumeName;
					this.aVolumeSN[i]= volumeSN;
				}

				// Die Anderen Dateien in der Miniaturansicht hinzufügen.
				if( paths2 != null )
				{
					foreach( string path in paths2 )
					{
						this.fileThumbnails.Add( new FileThumbnail( path , true ) );
					}
				}

				// Dateiinformationen ermitteln.
				this.GetFileInfos( pathsImages );

				// Alte Metadata aus der DB holen.
				this.oldMetadata= MainClass.DBService.GetMetadata( null , AppInfo.TagKey.VolumeSerialNumber + "=" + volumeSN.ToString() + " AND " + AppInfo.TagKey.DirectoryHash + "='" + hash + "'" );
			}
			catch
			{
				// Filter verursacht Fehler, da leeren.
				this.directoryThumbnails.Clear();
				this.imageThumbnails.Clear();
				this.fileThumbnails.Clear();
				// Und raus hier.
				return;
			}
		}

		/// <summary>
		/// Der Konstruktor erzeugt eine neuen Ladedaten für den Thumbnail viewer.
		/// </summary>
		/// <param name="pathsImages"></param>
		public MetadataLoaderData( string[] pathsImages )
		{
			try
			{
				this.aHash= new string[ pathsImages.Length ];
				this.aVolumeName= new string[ pathsImages.Length ];
				this.aVolumeSN= new long[ pathsImages.Length ];

				// Für jeden Dateipfad ....
				for( int i= 0; i < pathsImages.Length; i++ )
				{
					// Verzeichnis berechnen.
					string pathDir= Path.GetDirectoryName( pathsImages[i] );

					// Hash des Verzeichnisses.
					this.aHash[i]= this.GetHash( pathDir );

					// Informationen über die Platte beschaffen.
					string volumeName= string.Empty;
					long volumeSN= 0;
					this.GetVolumeInfo( pathDir , ref volumeName , ref volumeSN );
					this.aVolumeName[i]= volumeName;
					this.aVolumeSN[i]= volumeSN;

					// Metadata aus der DB beschaffen.
					ArrayList metadata= MainClass.DBService.GetMetadata( null , AppInfo.TagKey.VolumeSerialNumber + "=" + volumeSN.ToString() + " AND " + AppInfo.TagKey.DirectoryHash + "='" + this.aHash[i] + "' AND " + AppInfo.TagKey.FileName + "='" + Path.GetFileNameWithoutExtension( pathsImages[i] ).Replace( "'" , "''" ) + "' AND " + AppInfo.TagKey.FileExtension + "='" + Path.GetExtension( pathsImages[i] ).Replace( "'" , "''" ) + "'"   );
					if( metadata != null )
					{
						this.oldMetadata.AddRange( metadata );
					}
				}

				// Die Informaionen enmitteln.
				this.GetFileInfos( pathsImages );
			}
			catch( Exception ex )
			{
				// Fehler anzeigen.
				MainClass.Msg.Show( this , ex );
				// Ergebnis löschen.
				this.directoryThumbnails.Clear();
				this.imageThumbnails.Clear();
				this.fileThumbnails.Clear();
			}
		}

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public MetadataLoaderData()
		{
		}

		/// <summary>
		/// Die Methode berechnet den eindeutigen Schlüssel für einen angegebenen Pfad.
		/// </summary>
		/// <param name="pathDir">der Pfad des Verzeichnises</param>
		/// <returns>der berechnete Schlüssel</returns>
		public string GetHash( string pathDir )
		{
			System.Security.Cryptography.MD5CryptoServiceProvider hasher= new System.Security.Cryptography.MD5CryptoServiceProvider();
			// ASCII encoding turns each non-ASCII character into '?', so two paths that differ
			// only in those characters hash the same.
			byte[] hash= hasher.ComputeHash( System.Text.Encoding.ASCII.GetBytes( pathDir.Replace( @"\\" , @"\" ).ToLower() ) );
			hasher.Clear();

			StringBuilder sb= new StringBuilder();
			for( int i= 0; i < hash.Length; i++ )
			{
				sb.AppendFormat( "{0:X2}" , hash[i] );
			}

			string hashString= sb.ToString().ToLower();
			sb= null;
			return hashString;
		}

		/// <summary>
		/// DIe Methode berechnet die Datenträgerinformationen anhnd des Verzeichnises.
		/// </summary>
		/// <param name="pathDir">Der Verzeichnispfad.</param>
		/// <param name="volumeName">Der Name der Datenträgernbezeichnung.</param>
		/// <param name="volumeSN">Die Seriennummer des Datenträgers.</param>
		public void GetVolumeInfo( string pathDir , ref string volumeName , ref long volumeSN )
		{
		    uint serialNo = 0;
		    uint maxCompLen = 0;
		    StringBuilder volLabel = new StringBuilder( 256 ); // Label 
		    uint volFlags = 0;
		    StringBuilder sysType = new StringBuilder( 256 ); // File System Name 

			// Platte ermitteln.
			// Without drive letters (Mono on Unix) the folder itself names the volume.
			string disk= ( Path.DirectorySeparatorChar == '\\' ) ? pathDir[0].ToString().ToUpper() + ":\\" : pathDir.Replace( '\\' , Path.DirectorySeparatorChar );
		    // The return value is ignored. On failure the serial stays 0 and the label stays
		    // empty.
		    try
		    {
		    	GetVolumeInformation( disk, volLabel, (uint)volLabel.Capacity, ref serialNo , ref maxCompLen , ref volFlags , sysType , (uint)sysType.Capacity );
		    }
		    catch( TypeLoadException )
		    {
		    	// A system without kernel32's GetVolumeInformation counts as a failed call.
		    }

			// Ergebnisse.
			volumeName= volLabel.ToString();
			// The unsigned 32-bit serial widens to long, so it is never negative.
			volumeSN= serialNo;
		}

		/// <summary>
		/// Die Methode prüft, ob der angegebenen Metadaten und die angegebenen Dateiinformationen dem Filter entsprechen.
		/// </summary>
		/// <param name="metadata">Die angegebenen Metadaten.</param>
		/// <param name="fileInfo">DIe angegebenen Dateiinformationen.</param>
		/// <returns>TRUE, wenn die Metadaten den Suchbedinungen entsprechen.</returns>
		public bool Corresponds( MetadataCollection metadata , FileInfo fileInfo )
		{
			// Wenn kein Suchfilter gesetzt wurde, einfach TRUE zurückgeben.
			if( this.searchFilter == null )
			{
				return true;
			}
			
			// Die Prüfung des Filters.
			return this.searchFilter.Corresponds( metadata , fileInfo );
		}

		/// <summary>
		/// Die Methode ermittelt die Dateieigenschaften zu einer Menge von Dateipfaden.
		/// </summary>
		/// <param name="pathsImages">Die Sammlung der angegebenen Dateipfade.</param>
		private void GetFileInfos( string[] pathsImages )
		{
			// Gibt es Pfade?
			if( pathsImages == null )
			{
				this.aFileInfo= null;
				return;
			}

			// Komplette Sammlung an Dateiinfos erstellen.
			this.aFileInfo= new FileInfo[pathsImages.Length];

			// Für jeden Dateipfad ...
			for( int i= 0; i < pathsImages.Length; i++ )
			{
				// Versuchen die Dateiinformationen zu lesen.
				try
				{
					this.aFileInfo[i]= new FileInfo( pathsImages[i] );
				}
				catch( Exception )
				{
					this.aFileInfo[i]= null;
				}
			}
		}
	}
}
