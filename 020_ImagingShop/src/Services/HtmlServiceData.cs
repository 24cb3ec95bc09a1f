using System;
using System.Drawing;

namespace ImagingShop.Services
{
	/// <summary>
	/// Settings of an HTML album export (HtmlService): the pictures, the output folders, the
	/// thumbnails, the page layout and its texts. The export wizard sets the folders and
	/// thumbnails; the layout keeps the defaults given here.
	/// </summary>
	public sealed class HtmlServiceData
	{
		#region Files
		/// <summary>Pictures of the album, in page order.</summary>
		public string[] InputFiles;
		/// <summary>Folder the album pages are written to.</summary>
		public string HtmlDir = string.Empty;
		/// <summary>Subfolder of HtmlDir for the pictures.</summary>
		public string ImagesSubdir = "img";
		/// <summary>Subfolder of HtmlDir for the thumbnails.</summary>
		public string ThumbnailsSubdir = "thumb";
		/// <summary>True: the pages link to the original files, which are not copied.</summary>
		public bool Link = false;
		/// <summary>When set, the pictures are copied optimized (JPEG) instead of as they are.</summary>
		public FileOptimizerData OptimizerData = null;
		#endregion

		#region Thumbnails
		/// <summary>JPEG quality of the thumbnails (0-100).</summary>
		public long ThumbnailsQuality = 85;
		/// <summary>Longer side of a thumbnail in pixels.</summary>
		public int ThumbnailSize = 200;
		/// <summary>Small pictures are enlarged to the thumbnail size.</summary>
		public bool ThumbnailUpscale = false;
		/// <summary>Every thumbnail is a square of ThumbnailSize filled with ThumbnailBackground.</summary>
		public bool ThumbnailFixed = false;
		public Color ThumbnailBackground = Color.Black;
		/// <summary>Caption under a thumbnail, a metadata format string (MetadataCollection.ToString).</summary>
		public string ThumbnailText = "[Filename][FileExtension]";
		/// <summary>Alternative text of a thumbnail, a metadata format string.</summary>
		public string ThumbnailAlternativeText = "[Filename][FileExtension]";
		#endregion

		#region Layout
		/// <summary>True: pages of Rows x Columns thumbnails; false: one page with all of them.</summary>
		public bool Multipage = false;
		public int Columns = 4;
		public int Rows = 5;
		/// <summary>Link target: 0 none, 1 _self, 2 _blank, 3 _parent.</summary>
		public int Target = 2;
		public Color BackgroundColor = Color.White;
		public bool InvisibleTable = true;
		public Color TableForegroundColor = Color.Gray;
		public Color TableBackgroundColor = Color.White;
		public int CellPadding = 4;
		public int CellSpacing = 4;
		#endregion

		#region Texts
		/// <summary>Heading of the pages; empty for none.</summary>
		public string Header = string.Empty;
		public string HeaderFontFamily = "Tahoma";
		/// <summary>HTML font size 1-7; 0 for the browser's default.</summary>
		public int HeaderFontSize = 5;
		public FontStyle HeaderFontStyle = FontStyle.Bold;
		public Color HeaderColor = Color.Black;
		public string CaptionTextFontFamily = "Tahoma";
		public int CaptionTextFontSize = 2;
		public FontStyle CaptionTextFontStyle = FontStyle.Regular;
		public Color CaptionTextColor = Color.Black;
		/// <summary>Text at the bottom of the pages; empty for none.</summary>
		public string Footer = string.Empty;
		public string FooterFontFamily = "Tahoma";
		public int FooterFontSize = 2;
		public FontStyle FooterFontStyle = FontStyle.Regular;
		public Color FooterColor = Color.Black;
		/// <summary>Writes the program's credit line under the pages.</summary>
		public bool DefaultFooter = true;
		#endregion

		public HtmlServiceData(string[] inputFiles)
		{
			this.InputFiles = inputFiles;
		}
	}
}
