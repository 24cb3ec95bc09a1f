using System;
using System.Collections;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Die Klasse ermittelt die ausgewählten Seiten anhand der Auswahlart, der Einschränkung und des Auswahltextes.
	/// </summary>
	public sealed class PageSelection
	{
		/// <summary>
		/// Caps the end of a typed range. Larger ends drop the whole range.
		/// </summary>
		private const int MAX_PAGE_COUNT= 1000;
		private string selectionText= "";
		private char[] selectionSplitters= new char[]{','};
		private char[] rangeSplitters= new char[]{'-'};
		private PageSelectionType selectionType;
		private PageRestriction restriction;
		private bool[] selection;
		private int currentPage;

		public int PageCount
		{
			set
			{
				// A new length replaces the array. The same length keeps it.
				if( this.selection != null && this.selection.Length == value )
				{
					return;
				}
				this.selection= new bool[ value ];
			}
		}

		public int CurrentPage
		{
			set { this.currentPage= value; }
		}

		public PageSelectionType SelectionType
		{
			get{ return this.selectionType; }
			set{ this.selectionType= value; }
		}

		public PageRestriction Restriction
		{
			get{ return restriction; }
			set{ this.restriction= value; }
		}

		public int[] Selection
		{
			get
			{
				// Gbit es das Array schon?
				if( this.selection == null )
				{
					return new int[0];
				}

				// For All the array is filled with true, and the restriction below still applies.
				if( this.selectionType == PageSelectionType.All )
				{
					// Alles auswählen.
					for( int i= 0; i < this.selection.Length; i++ )
					{
						this.selection[i]= true;
					}
				}
				else if( this.selectionType == PageSelectionType.Current )
				{
					// Nur die aktuelle Seite auswählen.
					return new int[]{ this.currentPage };
				}
				else
				{
					// Spezielle Lösung.
					// Ist der Text leer?
					if( this.selectionText == "" )
					{
						return new int[0];
					}
					
					// Alles deselektieren.
					for( int i= 0; i < this.selection.Length; i++ )
					{
						this.selection[i]= false;
					}

					// Den Text in seine einzelteile zerlegen.
					string[] all= this.selectionText.Split( this.selectionSplitters );

					// Für alle Elemente .....
					foreach( string text in all )
					{
						// Eigentliche Trennung.
						if( text.IndexOf( this.rangeSplitters[0] ) >= 0 )
						{
							// Die Abschnittsgrenzenzerlegung.
							string[] section= text.Split( this.rangeSplitters );
							// DIe Abschnittsgrenzen.
							int startPage= 0;
							int endPage= 0;
							// Erste Zahl lesen.
							try
							{
								// Spaces are stripped from range bounds but not from single pages.
								// Typed pages are 1-based, so "3-5" selects indexes 2 to 4.
								startPage= int.Parse( section[0].Replace( " " , "" ) );
							}
							catch
							{
								// Der Projektabschnitt ist falsch.
								continue;
							}
							// Zweite Zahl lesen.
							try
							{
								// "5-" leaves an empty string, parsing fails and the range is
								// skipped. Extra parts like "1-2-3" are ignored.
								endPage= int.Parse( section[1].Replace( " " , "" ) );
							}
							catch
							{
								// Der Projektabschnitt ist falsch.
								continue;
							}

							// Überprüfung der Grenzen.
							if( startPage <= endPage && endPage <= MAX_PAGE_COUNT )
							{
								// Die Auswahlergebnisse setzen.
								for( int i= Math.Max( startPage - 1 , 0 ); i < Math.Min( endPage , this.selection.Length ); i++ )
								{
									this.selection[i]= true;
								}
							}
						}
						else
						{
							// Die Seitennummer.
							int pageNum= 0;
							// Zahl auslesen.
							try
							{
								pageNum= int.Parse( text );
							}
							catch
							{
								// Fehler in der Eingabe.
								continue;
							}

							// Prüfung der Grenzen.
							if( pageNum >= 1 && pageNum - 1 < this.selection.Length )
							{
								// Die Auswahl setzen.
								this.selection[pageNum - 1]= true;
							}
						}
					}
				}

				// Einschränkungen beachten.
				ArrayList selectedPages= new ArrayList();

				if( this.restriction == PageRestriction.All )
				{
					for( int i= 0; i < this.selection.Length; i++ )
					{
						if( this.selection[i] )
							selectedPages.Add( i + 1 );
					}
				}
				else if( this.restriction == PageRestriction.Even )
				{
					// Odd indexes are even page numbers.
					for( int i= 1; i < this.selection.Length; i+= 2 )
					{
						if( this.selection[i] )
							selectedPages.Add( i + 1 );
					}
				}
				else if( this.restriction == PageRestriction.Odd )
				{
					for( int i= 0; i < this.selection.Length; i+= 2 )
					{
						if( this.selection[i] )
							selectedPages.Add( i + 1 );
					}
				}
				return ( int[] ) selectedPages.ToArray( typeof( int ) );
			}
		}

		public string SelectionText
		{
			get
			{
				return selectionText;
			}
			set
			{
				selectionText= value;
			}
		}
	}
}
