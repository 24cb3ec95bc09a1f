using System;
using System.IO;
using System.Text;
using System.Drawing;

using CommandInterface;

using ImagingShop.Controls;

namespace ImagingShop.Services
{
	/// <summary>
	/// Abstraktní třída, která generuje html kód.
	/// </summary>
	public abstract class HtmlTextWriter
	{
		/// <summary>
		/// Data pro export.
		/// </summary>
		protected HtmlServiceData data;

		/// <summary>
		/// Miniatury exportovaných souborů.
		/// </summary>
		protected ThumbnailCollection thumbnails;

		/// <summary>
		/// Cesty k miniaturám exportovaných souborů.
		/// </summary>
		protected string[] outputThumbFiles;

		/// <summary>
		/// Výstupní soubory (plnoobrazové).
		/// </summary>
		protected string[] outputImageFiles;

		/// <summary>
		/// Výstupní proud.
		/// </summary>
		protected StreamWriter sw;

		/// <summary>
		/// Sem se postupně garbuje text a pak se zas vyprázdní.
		/// </summary>
		protected string text = "";

		/// <summary>
		/// Výstup metody WriteFile je soubor s html kódem.
		/// </summary>
		public abstract void WriteFile();

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="data">Data pro export.</param>
		public HtmlTextWriter(HtmlServiceData data, ThumbnailCollection thumbnails, string[] outputThumbFiles, string[] outputImageFiles)
		{
			this.data = data;
			this.thumbnails = thumbnails;
			this.outputThumbFiles = outputThumbFiles;
			this.outputImageFiles = outputImageFiles;
		}

		/// <summary>
		/// Konstruktor proudu.
		/// </summary>
		/// <param name="filename">Koncovka je doplňována sama.</param>
		protected void BeginOutput(string filename, Encoding encoding)
		{
			// The page name gets ".htm" appended, and any existing file of that name is
			// overwritten.
			sw = new StreamWriter(data.HtmlDir+"\\"+filename+".htm", false, encoding);
		}

		/// <summary>
		/// Vygeneruje začátek html dokumentu včetně elementu 'head'.
		/// </summary>
		protected void WriteHead(string title, Encoding encoding)
		{
			OpenTag("head", true);
			Flush();

			OpenTag("meta", false);
				AddAttr("http-equiv",	"Content-Type");
				// For UTF-8 the BodyName is "utf-8", so the declared charset matches the writer's
				// encoding.
				AddAttr("content",		"text/html; charset=" + encoding.BodyName);
			CloseTag();
			Flush();
			
			OpenTag("meta", false);
				AddAttr("name",		"GENERATOR");
				AddAttr("content",	"Fenviria ImagingShop 1.00");
			CloseTag();
			Flush();

			OpenTag("title", true);
				text += title;
			CloseTag("title");
			Flush();

			CloseTag("head");
			Flush();
		}

		/// <summary>
		/// Generuje hlavičku html stránky.
		/// </summary>
		protected void WriteHeader(ColorSpaceConverter converter)
		{
			// An empty header writes nothing at all, not even the paragraph.
			if(data.Header == "")
				return;

			// do funkce se předávují již nahozené konvertory stylů, je tedy možné přejít přímo k nastavení atributů
			OpenTag("p", false);
				// centrovaný paragraf
				AddAttr("align", "center");
			CloseTag();
			OpenTag("font", false);
				AddAttr("face",	data.HeaderFontFamily);
				AddFontSize((byte) data.HeaderFontSize);
				AddAttr("color", "#" + converter.ColorToHex(data.HeaderColor));
			CloseTag();

			OpenTextTags(data.HeaderFontStyle);
				text += data.Header;
			CloseTextTags(data.HeaderFontStyle);

			CloseTag("p");
			Flush();
		}

		/// <summary>
		/// Hyperlinky.
		/// </summary>
		protected void WriteLinks(ColorSpaceConverter converter, string filename, int page, int pages)
		{
			// Navigation is written only when there is more than one page and data.Link is set.
			if(pages <= 1 || !data.Link)
				return;

			// do funkce se předávají již nahozené konvertory stylů, je tedy možné přejít přímo k nastavení atributů
			OpenTag("p", false);
				// centrovaný paragraf
				AddAttr("align", "center");
			CloseTag();

			OpenTag("font", false);
				AddAttr("face",	data.CaptionTextFontFamily);
				AddAttr("size", "4");
				AddAttr("color", "#" + converter.ColorToHex(data.CaptionTextColor));
			CloseTag();

			if(page > 0)
			{
				// page is zero-based but file numbers start at 1. On page index 2 (the third
				// page), "Previous" points to filename_2.htm.
				OpenReference(filename + "_" + page + ".htm", "_self");
					text += "« Previous";
				CloseReference();

				text += " ";
			}else
				text += "« Previous ";

			for(int i=0; i<pages; i++)
			{
				if(i == page)
				{
					OpenTag("b", true);
						text += " " + Convert.ToString(i+1) + " ";
					CloseTag("b");
				}else{
					text += " ";

					OpenReference(filename + "_" + Convert.ToString(i+1) + ".htm", "_self");
						text += Convert.ToString(i+1);
					CloseReference();

					text += " ";
				}
			}

			if(page < pages - 1)
			{
				text += " ";

				// page+2 converts the zero-based index to the next one-based number; from index 0
				// this gives filename_2.htm.
				OpenReference(filename + "_" + Convert.ToString(page+2) + ".htm", "_self");
					text += "Next »";
				CloseReference();
			}else
				text += " Next »";

			CloseTag("font");

			CloseTag("p");
			Flush();
		}

		/// <summary>
		/// Vygeneruje miniaturu.
		/// </summary>
		protected void WriteThumbnail(int index, ColorSpaceConverter converter, string altText, string text)
		{
			OpenTag("div", false);
				AddAttr("align", "center");
			CloseTag();

				OpenTag("center", true);
				OpenTag("table", false);
					AddAttr("width", data.ThumbnailSize.ToString());
					AddAttr("height", data.ThumbnailSize.ToString());
					AddAttr("cellpadding", "0");
					AddAttr("cellspacing", "0");
				CloseTag();	// table

					OpenTag("tr", true);
					OpenTag("td", true);
						OpenTag("p", false);
							AddAttr("align", "center");
						CloseTag();
						Flush();

						// odkaz (nejdeli o fullscreen)
						if(data.Link)
							OpenReference(GetFileReference(outputImageFiles[index]), "");
						else
							OpenReference(data.ImagesSubdir + "/" + Path.GetFileName(outputImageFiles[index]), "");

							OpenTag("img", false);
								AddAttr("src", data.ThumbnailsSubdir + "/" + Path.GetFileName(outputThumbFiles[index]));
								// The alt text is built without <br>, since markup does not belong
								// inside an attribute.
								AddAttr("alt", GetTextFromThumbnail(altText, (ImageThumbnail) thumbnails[index], false));
								AddAttr("border", "0");
							CloseTag();	// img
						CloseReference();
						Flush();

					CloseTag("p");
					CloseTag("td");
				CloseTag("tr");

				CloseTag("table");
			CloseTag("center");
			CloseTag("div");

			OpenTag("font", false);
				AddAttr("face",	data.CaptionTextFontFamily);
				AddFontSize((byte) data.CaptionTextFontSize);
				AddAttr("color", "#" + converter.ColorToHex(data.CaptionTextColor));
			CloseTag();

			OpenTextTags(data.CaptionTextFontStyle);
				this.text += GetTextFromThumbnail(text, (ImageThumbnail) thumbnails[index], true);
			CloseTextTags(data.CaptionTextFontStyle);

			CloseTag("font");
			Flush();
		}

		/// <summary>
		/// Hyperlinky, footer.
		/// </summary>
		protected void WriteFooter(ColorSpaceConverter converter)
		{
			// výchozí footer
			if(data.DefaultFooter)
			{
				OpenTag("p", false);
					// centrovaný paragraf
					AddAttr("align", "center");
				CloseTag();

				OpenTag("font", false);
					AddAttr("face",	"Tahoma");
					AddAttr("size", "1");
					Color clr = data.BackgroundColor;
					// Footer text is white on dark backgrounds (brightness below 0.5) and black
					// otherwise, to keep contrast.
					if(clr.GetBrightness() < 0.5)
						clr = Color.White;
					else
						clr = Color.Black;
					AddAttr("color", "#" + converter.ColorToHex(clr));
				CloseTag();

				this.text += "created in ";

				OpenReference("http://www.fenviria.example", "_blank");
					this.text += "Fenviria";
				CloseReference();

				this.text += " ";

				OpenReference("http://www.imagingshop.example", "_blank");
					this.text += " ImagingShop";
				CloseReference();

				CloseTag("font");

				CloseTag("p");
				Flush();
				return;
			}
		
			// položka footeru je prázdná, nic není vygenerováno
			if(data.Footer == "")
				return;

			OpenTag("p", false);
				// centrovaný paragraf
				AddAttr("align", "center");
			CloseTag();

			OpenTag("font", false);
				AddAttr("face",	data.FooterFontFamily);
				AddFontSize((byte) data.FooterFontSize);
				AddAttr("color", "#" + converter.ColorToHex(data.FooterColor));
			CloseTag();

			OpenTextTags(data.FooterFontStyle);
				text += data.Footer;
			CloseTextTags(data.FooterFontStyle);

			CloseTag("p");
			Flush();
		}

		/// <summary>
		/// Otevře tag pro hypertextový odkaz.
		/// </summary>
		protected void OpenReference(string path, string target)
		{
			OpenTag("a", false);
				AddAttr("href", path);

				// pokud se <target> nenastavoval manuálně, učiní se tak pomocí nastavení hodnoty uvnitř <HtmlServiceData>
				if(target == "")
				{
					// Targets 1 to 3 map to frame names; any other value adds no target attribute.
					switch(data.Target)
					{
						case 1:
							AddAttr("target", "_self");
							break;
						case 2:
							AddAttr("target", "_blank");
							break;
						case 3:
							AddAttr("target", "_parent");
							break;
					}
				}else
					AddAttr("target", target);
			CloseTag();
		}

		/// <summary>
		/// Uzavře tag hyperlinku.
		/// </summary>
		protected void CloseReference()
		{
			CloseTag("a");
		}

		/// <summary>
		/// Otevírá se tag.
		/// </summary>
		protected void OpenTag(string name, bool pair)
		{
			if(pair)
				text += "<" + name + ">";
			else
				text += "<" + name;
		}

		/// <summary>
		/// Přidá atribut 'size' k textovému tagu v závislosti na hodnotě <size>.
		/// </summary>
		protected void AddFontSize(byte size)
		{
			if(size == 0)
				return;
			// 0 means no size attribute; larger values are capped at the HTML maximum of 7, so 9
			// becomes 7.
			AddAttr("size", Convert.ToString(Math.Min((int) size, 7)));
		}

		/// <summary>
		/// Přidá atribut 'name'='val' k posledně otevřenému tagu a ponechává jej otevřený. O uzavření se stará metoda
		/// CloseTag().
		/// </summary>
		protected void AddAttr(string name, string val)
		{
			// Ampersands, quotes and angle brackets in the value are written as entities.
			text += " " + name + "=\"" + (val == null ? "" : val.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;")) + "\"";
		}

		/// <summary>
		/// Otevírá tagy dle nastavení fontu v <style>.
		/// </summary>
		protected void OpenTextTags(FontStyle style)
		{
			// Each check tests a single flag, so a combined style such as Bold|Italic emits
			// a tag for every flag set.
			if((style & FontStyle.Bold) != 0)
				text += "<b>";

			if((style & FontStyle.Italic) != 0)
				text += "<i>";

			if((style & FontStyle.Underline) != 0)
				text += "<u>";

			if((style & FontStyle.Strikeout) != 0)
				text += "<strike>";
		}

		/// <summary>
		/// Uzavírá tagy dle nastavení fontu v <style>.
		/// </summary>
		protected void CloseTextTags(FontStyle style)
		{
			// Tags are closed in the reverse order of OpenTextTags to keep them nested.
			if((style & FontStyle.Strikeout) != 0)
				text += "</strike>";

			if((style & FontStyle.Underline) != 0)
				text += "</u>";

			if((style & FontStyle.Italic) != 0)
				text += "</i>";

			if((style & FontStyle.Bold) != 0)
				text += "</b>";
		}

		/// <summary>
		/// Uzavírá tag.
		/// </summary>
		protected void CloseTag(string name)
		{
			text += "</" + name + ">";
		}

		/// <summary>
		/// Uzavírá tag a ukončuje mu otevírající element.
		/// </summary>
		protected void CloseTag()
		{
			text += ">";
		}

		/// <summary>
		/// Zapíše text do proudu a vyprázdní <text>.
		/// </summary>
		protected void Flush()
		{
			// Every Flush ends the buffered text with a line break.
			sw.WriteLine(text);
			text = "";
		}

		/// <summary>
		/// Vygeneruje text z miniatury dle formátovacího řetězce.
		/// </summary>
		protected string GetTextFromThumbnail(string strfmt, ImageThumbnail thumbnail, bool breaks)
		{
			StringBuilder builder = new StringBuilder();
			string[] lines = thumbnail.GetLines(strfmt);
			if(lines != null)
			{
				foreach(string line in lines)
				{
					// With breaks, every line is preceded by <br>, including the first. When
					// GetLines returns null the result is an empty string.
					builder.Append(breaks ? "<br>" : "");

					builder.Append(line);
					builder.Append("\r\n");
				}
			}
			
			return builder.ToString();
		}

		/// <summary>
		/// Převede lokální cestu na syntaxi pro vložení odkazu.
		/// </summary>
		/// <param name="path">Parametr <path> je lokální cesta v platformě Windows.</param>
		protected string GetFileReference(string path)
		{
			return "file:///" + path.Replace("\\", "/");
		}

		/// <summary>
		/// Zavře proud.
		/// </summary>
		protected void EndOutput()
		{
			sw.Close();
		}
	}
}
