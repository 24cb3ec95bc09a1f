using System;
using System.Text;

using CommandInterface;

using ImagingShop.Controls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Generuje html šablonu "výchozí album".
	/// </summary>
	public sealed class ClassicAlbumWriter : HtmlTextWriter
	{
		// Název výstupního souboru bez koncovky (koncovka je stanovena v metodě BeginOutput(); HTML).
		private const string FILENAME			= "album_page";

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="data">Data pro export.</param>
		public ClassicAlbumWriter(
			HtmlServiceData data, 
			ThumbnailCollection thumbnails, string[] outputThumbFiles, string[] outputImageFiles
			) : base(data, thumbnails, outputThumbFiles, outputImageFiles)
		{
		}

		/// <summary>
		/// Výstup metody WriteFile je soubor s html kódem.
		/// </summary>
		public override void WriteFile()
		{
			ColorSpaceConverter converter = new ColorSpaceConverter();

			// spočítám počet iterací výstupního cyklu (tolik kolik výstupních stránek) - stanoví se buď z data.Rows
			// na základě data.Multipage, nebo pokud nebude zapnuto data.Multipage, program si vypočítá optimální počet
			// řádků (aby tabulka nebyla na více stránek zobrazena)
			int pages = 0, rows = 0, cols = 0;
			if(data.Multipage)
			{
				// Example: 25 files in 4 columns and 3 rows give 12 per page, so ceil(25/12) = 3
				// pages.
				pages = (int) Math.Ceiling((double) data.InputFiles.Length / (double) (data.Columns * data.Rows));
				rows = data.Rows;
				cols = data.Columns;
			}else{
				pages = 1;
				// výpočet celkového počtu řádků výstupní tabulky
				rows = (int) Math.Ceiling((double) data.InputFiles.Length / (double) data.Columns);

				// pokud je obrázků méně než <data.Columns> a zároveň se vyexportuje pouze jeden řádek, je nastaven <cols> 
				// na jeho hodnotu
				if(rows == 1 && data.InputFiles.Length < data.Columns)
					cols = data.InputFiles.Length;
				else
					cols = data.Columns;
			}

			// popisek a alternativní text miniatur
			string altText = data.ThumbnailAlternativeText;
			string text = data.ThumbnailText;

			for(int i=0; i<pages; i++)
				WritePage(i, pages, rows, cols, converter, altText, text);
		}

		// Vygeneruje výstupní stránku.
		private void WritePage(int page, int pages, int rows, int cols, ColorSpaceConverter converter, string altText, string text)
		{
			string filename = FILENAME;

			// v one-page exportu se vynechává číselná označovací přípona
			if(pages > 1)
				filename += "_" + Convert.ToString(page+1);

			BeginOutput(filename, Encoding.UTF8);
			OpenTag("html", true);
				Flush();

				// The page title is the header text, even when the header is empty.
				WriteHead(data.Header, Encoding.UTF8);

				OpenTag("body", false);
					AddAttr("bgcolor",	"#" + converter.ColorToHex(data.BackgroundColor));
					string clr = "#" + converter.ColorToHex(data.CaptionTextColor);
					AddAttr("link",		clr);
					AddAttr("vlink",	clr);
					AddAttr("alink",	clr);
				CloseTag();
				Flush();

					WriteHeader(converter);
					// The base name is passed so that WriteLinks can number the targets itself.
					WriteLinks(converter, FILENAME, page, pages);

					OpenTag("div", false);
						AddAttr("align", "center");
					CloseTag();

					OpenTag("table", false);
						AddAttr("border",			data.InvisibleTable ? "0" : "1");
						AddAttr("bordercolor",		"#" + converter.ColorToHex(data.TableForegroundColor));
						AddAttr("cellpadding",		Convert.ToString(data.CellPadding));
						AddAttr("cellspacing",		Convert.ToString(data.CellSpacing));
						AddAttr("bgcolor",			"#" + converter.ColorToHex(data.TableBackgroundColor));
					CloseTag();
					Flush();

					OpenTag("tbody", true);
					Flush();

						// jedna stránka html šablony pojme <data.Columns * data.Rows> obrázků
						int index = page * cols * rows;
						for(int row=0; row<rows; row++)
						{
							OpenTag("tr", true);
							Flush();

							for(int col=0; col<cols; col++)
							{
								// nejsme-li mimo <InputFiles[]>
								if(index < data.InputFiles.Length)
								{
									OpenTag("td", false);
										AddAttr("align", "center");
									CloseTag();

									WriteThumbnail(index, converter, altText, text);

									CloseTag("td");
									Flush();

									index++;
								}else{
									// Empty cells pad the last row so that every row has cols
									// cells.
									OpenTag("td", true);
									CloseTag("td");
									Flush();
								}
							}

							CloseTag("tr");
							Flush();
						}

					CloseTag("tbody");
					CloseTag("table");

					CloseTag("div");
					Flush();
					
					WriteLinks(converter, FILENAME, page, pages);

					WriteFooter(converter);

				CloseTag("body");
				Flush();

			CloseTag("html");
			Flush();

			EndOutput();
		}
	}
}
