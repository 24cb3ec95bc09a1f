using System;
using System.Collections;
using ImagingShop.Controls;
using FileInfo = System.IO.FileInfo;
using System.IO;
using CommandInterface;
using System.Windows.Forms;
using WelmeRa;
using ViewerControls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Der Auftrag lädt die Metadaten der Bilder und entfernt veraltete Einträge aus der Datenbank.
	/// </summary>
	public sealed class MetadataLoader : CommandInterface.Job
	{
		// Der Klassenname.
		private const string CLASS_NAME= "MetadataLoader";

		/// <summary>
		/// After this many milliseconds in the foreground, the job switches to the background and
		/// returns early.
		/// </summary>
		private const int FOREGROUND_TIMEOUT= 2000;

		protected override void Run()
		{
			if( this.spea != null )
			{
				if( this.spea.Data != null )
				{
					if( this.spea.Data is MetadataLoaderData )
					{
						MetadataLoaderData data= (MetadataLoaderData) this.spea.Data;
						string message= string.Empty;

						// Alte Metadaten einlesen.
						Hashtable oldMetadata= new Hashtable();
						DateTime startTime= DateTime.Now;
						TimeSpan span= new TimeSpan( 0 );

						// Neue Bilder analysieren und hinzufügen.
						if( ! data.Deleting )
						{
							if( data.AFileInfo != null && data.AFileInfo.Length > 0 )
							{
								// Resets the counters only on a foreground start. A background
								// rerun resumes from Covered.
								if( ! data.Background )
								{
									data.Covered= 0;
									data.Total= data.AFileInfo.Length;
								}
								message= MainClass.Language.Translate( "Loading image info..." , CLASS_NAME );

								// Die Hashtable aufbauen.
								foreach( MetadataCollection metadataCollection in data.OldMetadata )
								{
									// The key is title plus extension, lowercased, e.g. "Img" +
									// ".JPG" gives "img.jpg". Duplicate keys keep the first
									// record.
									string check= string.Concat( ( ( string ) metadataCollection.GetTag( AppInfo.TagKey.FileName ).Data ).ToLower() , ( ( string ) metadataCollection.GetTag( AppInfo.TagKey.FileExtension ).Data ).ToLower() );
									if( ! oldMetadata.ContainsKey( check ) )
									{
										oldMetadata.Add( check , metadataCollection );
									}
								}

								// Für alle angegebenen Bilder ...
								while( data.Covered < data.AFileInfo.Length )
								{
									// Dateiinformationen vorhanden?
									if( data.AFileInfo[ data.Covered ] != null )
									{
										// Suchschlüssel bilden.
										string check= Path.GetFileName( data.AFileInfo[ data.Covered ].FullName ).ToLower();
										MetadataCollection metadataCollection= null;
										// Metadaten schon in der Hashtable vorhanden?
										if( oldMetadata.ContainsKey( check ) )
										{
											// Metadaten entnehmen.
											MetadataCollection oldCollection=( MetadataCollection ) oldMetadata[ check ];
											metadataCollection= oldCollection;
											// Prüfung - hat sich die Datei verändert?
											long fileAlter= Convert.ToInt64( metadataCollection.GetTag( AppInfo.TagKey.FileWriteTime ).Data );
											// The stored write time in ticks decides reuse. Any
											// difference reloads the metadata from the file.
											if( fileAlter.Equals( data.AFileInfo[ data.Covered ].LastWriteTime.Ticks ) )
											{
												// Keine Veränderung.
												metadataCollection.Action= MetadataCollectionAction.None;
											}
											else
											{
												// Veränderung: the stored row goes, the reloaded one takes its place.
												oldCollection.Action= MetadataCollectionAction.Delete;
												MainClass.DBService.UpdateMetadata( oldCollection );
												metadataCollection= MetadataService.LoadMetadata( data.AFileInfo[ data.Covered ].FullName );
												metadataCollection.Action = MetadataCollectionAction.Update;
												this.SetImportantTags( metadataCollection , data.AHash[ data.Covered ] , data.AVolumeName[ data.Covered ] , data.AVolumeSN[ data.Covered ] , data.AFileInfo[ data.Covered ] );
											}
											// Eintrag aus der alten Sammlung löschen (the stored one, not a reloaded one).
											data.OldMetadata.Remove( oldCollection );
										}
										else
										{
											// Metadaten laden und einfügen.
											metadataCollection= MetadataService.LoadMetadata( data.AFileInfo[ data.Covered ].FullName );
											metadataCollection.Action = MetadataCollectionAction.Add;
											this.SetImportantTags( metadataCollection , data.AHash[ data.Covered ] , data.AVolumeName[ data.Covered ] , data.AVolumeSN[ data.Covered ] , data.AFileInfo[ data.Covered ] );
										}
										// New and changed rows go into the catalogue.
										MainClass.DBService.UpdateMetadata( metadataCollection );

										// Prüfung auf Suchkriterium.
										if( data.Corresponds( metadataCollection , data.AFileInfo[ data.Covered ] ) )
										{
											// Nur Einträge einfügen, welche dem Suchkriterium entsprechen.
											ImageThumbnail imageThumbnail= new ImageThumbnail( data.AFileInfo[ data.Covered ].FullName , true );
											imageThumbnail.Metadata= metadataCollection;
											data.ImageThumbnails.Add( imageThumbnail );
										}
									}

									// Anzeige aktualisieren.
									PerformShowProgress( ++data.Covered , data.Total , this.spea.Message );

									// Stopptaste gedrückt?
									if( this.CheckStop() )
									{
										// Zurück an den Aufrufer.
										this.PerformFinish( true );
										return;
									}

									// Im Vordergrund laufen lassen?
									if( ! data.Background )
									{
										span=  DateTime.Now.Subtract( startTime );
										if( span.TotalMilliseconds >= FOREGROUND_TIMEOUT )
										{
											// Ends this run and leaves Covered in place so the
											// background continuation resumes at the next file.
											data.Background= true;
											this.PerformFinish( true );
											return;
										}
									}
								}
							}
						}

						// Alte Metadaten entfernen.
						if( ! data.Deleting )
						{
							data.Covered= 0;
							data.Total= data.OldMetadata.Count;
							message= MainClass.Language.Translate( "Deleting old items..." , CLASS_NAME );
							// Flags the delete phase so that a resumed run skips the add phase and
							// keeps the counters.
							data.Deleting= true;
						}

						// Alte Metadaten löschen.
						foreach( MetadataCollection metadataCollection in data.OldMetadata )
						{
							metadataCollection.Action= MetadataCollectionAction.Delete;
							MainClass.DBService.UpdateMetadata( metadataCollection );

							// Anzeige aktualisieren.
							PerformShowProgress( ++data.Covered , data.Total , message );

							// Im Vordergrund laufen lassen?
							if( ! data.Background )
							{
								span= DateTime.Now.Subtract( startTime );
								if( span.TotalMilliseconds >= FOREGROUND_TIMEOUT )
								{
									data.Background= true;
									break;
								}
							}
						}
					}
				}
			}

			// Raus hier.
			this.PerformFinish( true );
		}

		/// <summary>
		/// Die Methode setzt die wichtigsten Schlüssel in die Befehlssammlung.
		/// </summary>
		/// <param name="tags">DIe bearbeitetet Befehlssammlung.</param>
		/// <param name="path">Der vollständige Dateipfad.</param>
		public void SetImportantTags( MetadataCollection tags , string path )
		{
			string pathDir= Path.GetDirectoryName( path );
			MetadataLoaderData data= new MetadataLoaderData();

			FileInfo fileInfo= new FileInfo( path );
			string hash= data.GetHash( pathDir );

			// Datei-Platten-Informationen.
			string volumeName= string.Empty;
			long volumeSN= 0;
			data.GetVolumeInfo( pathDir , ref volumeName , ref volumeSN );

			this.SetImportantTags( tags , hash , volumeName , volumeSN , fileInfo );
		}

		/// <summary>
		/// Die Methode setzt die wichtigsten Schlüssel in die Befehlssammlung.
		/// </summary>
		/// <param name="tags">Die zu bearbeitende Befehlssammlung.</param>
		/// <param name="hash">Der Verzeichnishash.</param>
		/// <param name="volumeName">Der Datenträger-Name.</param>
		/// <param name="volumeSN">Die Datenträger-Seriennummer.</param>
		/// <param name="fi">Die Dateiinformationen.</param>
		private void SetImportantTags( MetadataCollection tags , string hash , string volumeName , long volumeSN , FileInfo fi )
		{
			// Das Verzeichnis.
			string pathDir= Path.GetDirectoryName( fi.FullName );
			// Stored with doubled backslashes collapsed (past the first character, which keeps a
			// network path's leading pair) and always a trailing separator.
			pathDir= pathDir.Substring( 0 , 1 ) + pathDir.Substring( 1 ).Replace( @"\\" , @"\" );
			if( pathDir[ pathDir.Length - 1 ] != Path.DirectorySeparatorChar )
			{
				pathDir= pathDir + Path.DirectorySeparatorChar;
			}
			
			// Die Metadata-Befehle.
			tags.SetTag( AppInfo.TagKey.DirectoryHash , TagDBType.TEXT , hash );
			tags.SetTag( AppInfo.TagKey.VolumeName , TagDBType.TEXT , volumeName );
			tags.SetTag( AppInfo.TagKey.VolumeSerialNumber , TagDBType.INTEGER , volumeSN );
			tags.SetTag( AppInfo.TagKey.FilePath , TagDBType.TEXT , pathDir );
			tags.SetTag( AppInfo.TagKey.FileName , TagDBType.TEXT , Path.GetFileNameWithoutExtension( fi.FullName ) );
			tags.SetTag( AppInfo.TagKey.FileExtension , TagDBType.TEXT , Path.GetExtension( fi.FullName ) );
			tags.SetTag( AppInfo.TagKey.FileWriteTime , TagDBType.INTEGER , fi.LastWriteTime.Ticks );
			tags.SetTag( AppInfo.TagKey.Raw , TagDBType.TEXT , RawService.IsRaw( fi.FullName ).ToString() );
			tags.SetTag( AppInfo.TagKey.FileSize , TagDBType.INTEGER , fi.Length );
			tags.SetTag( AppInfo.TagKey.ImageFormat , TagDBType.INTEGER , (int) SafeLoader.GetImageFormat( fi.FullName ) );
			// Set after the other tags so the row size counts them.
			tags.SetTag( AppInfo.TagKey.RowSize , TagDBType.INTEGER , MetadataService.GetRowSize( tags ) );

			// Keeps an existing creation time and only fills it when missing.
			if(! tags.ContainsTag(AppInfo.TagKey.FileCreationTime)){
				tags.SetTag( AppInfo.TagKey.FileCreationTime , TagDBType.INTEGER , fi.CreationTime.Ticks );
			}

		}
	}
}
