using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

using ViewerControls;
using WelmeRa.Controls;
using WelmeRa.Components;
using AppInfo;
using CommandInterface;

using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;

namespace ImagingShop.Services
{
	#region Enumerations
	#endregion

	/// <summary>
	/// Prints image files: the user picks the pictures, their copies and turns
	/// (ImageSelectionControl), a print size (SizesDialog), the printer and the page setup. Each
	/// copy is printed at the print size, turned to the picture's orientation, as many to a page as
	/// fit within the margins; without a size, one picture per page fills the margins.
	/// </summary>
	public sealed class PrintService
	{
		#region Fields
		private const string CLASS_NAME = "PrintService";
		private const double MILLIMETRES_PER_HUNDREDTH = 0.254;

		private ArrayList items;
		private Size printSize;
		private ArrayList pages;
		private int[] selectedPages;
		private int page;
		#endregion

		/// <summary>
		/// One printed copy: the file, its turn and its place on its page.
		/// </summary>
		private sealed class PrintItem
		{
			public string Path;
			public int Rotation;
			public Rectangle Bounds;
		}

		#region Methods
		/// <summary>
		/// Runs the dialogs and prints the files; nothing is printed when one is cancelled.
		/// </summary>
		public void RunPrintProcess(string[] files)
		{
			ThumbnailCollection thumbnails = new ThumbnailCollection();
			foreach (string file in files)
				thumbnails.Add(new PrintThumbnail(file, false));

			ControlDialog selectionDialog = new ControlDialog(new ImageSelectionControl(thumbnails));
			DialogResult result = selectionDialog.ShowDialog();
			selectionDialog.Dispose();
			if (result != DialogResult.OK)
				return;

			SizesDialog sizesDialog = new SizesDialog();
			result = sizesDialog.ShowDialog();
			Size size = sizesDialog.SelectedSize;
			sizesDialog.Dispose();
			if (result != DialogResult.OK)
				return;

			PrintDocument document = new PrintDocument();
			document.DocumentName = MainClass.Language.Translate("ImagingShop pictures", CLASS_NAME);
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = document;
			printDialog.AllowSomePages = true;
			printDialog.UseEXDialog = true;
			try
			{
				if (printDialog.ShowDialog() != DialogResult.OK)
					return;

				ImagingShop.Dialogs.PageSetupDialog pageSetupDialog = new ImagingShop.Dialogs.PageSetupDialog(document);
				result = pageSetupDialog.ShowDialog();
				pageSetupDialog.Dispose();
				if (result != DialogResult.OK)
					return;

				Print(document, thumbnails, size);
			}
			catch (Exception ex)
			{
				MainClass.Msg.Show(this, ex);
			}
			finally
			{
				printDialog.Dispose();
				document.Dispose();
			}
		}

		/// <summary>
		/// Prints the copies of the thumbnails' files at printSize (millimetres; Size.Empty for one
		/// picture per page) on the document's printer, within the page range it asks for.
		/// </summary>
		public void Print(PrintDocument document, ThumbnailCollection thumbnails, Size printSize)
		{
			this.items = new ArrayList();
			foreach (PrintThumbnail thumb in thumbnails)
			{
				for (int i = 0; i < thumb.Copies; i++)
				{
					PrintItem item = new PrintItem();
					item.Path = thumb.Path;
					item.Rotation = thumb.Rotation;
					this.items.Add(item);
				}
			}
			this.printSize = printSize;
			this.pages = null;

			PrintPageEventHandler handler = new PrintPageEventHandler(DocumentOnPrintPage);
			document.PrintPage += handler;
			try
			{
				document.Print();
			}
			finally
			{
				document.PrintPage -= handler;
			}
		}

		/// <summary>
		/// Places the copies in rows on pages of the given printable area (hundredths of an inch).
		/// </summary>
		private void Layout(Rectangle area)
		{
			this.pages = new ArrayList();
			ArrayList current = null;
			int x = 0, y = 0, rowHeight = 0;
			foreach (PrintItem item in this.items)
			{
				Size picture = GetPictureSize(item);
				Size cell = area.Size;
				if (!this.printSize.IsEmpty)
				{
					int longSide = (int)Math.Round(Math.Max(this.printSize.Width, this.printSize.Height) / MILLIMETRES_PER_HUNDREDTH);
					int shortSide = (int)Math.Round(Math.Min(this.printSize.Width, this.printSize.Height) / MILLIMETRES_PER_HUNDREDTH);
					cell = (picture.Width >= picture.Height) ? new Size(longSide, shortSide) : new Size(shortSide, longSide);
					// a size larger than the page is shrunk to it
					if (cell.Width > area.Width || cell.Height > area.Height)
						cell = Pictures.IsotropicSize.GetIsotropicSize(cell, area.Size, false);
				}

				if (current != null && x + cell.Width > area.Width)
				{
					x = 0;
					y += rowHeight;
					rowHeight = 0;
				}
				if (current == null || y + cell.Height > area.Height)
				{
					current = new ArrayList();
					this.pages.Add(current);
					x = 0;
					y = 0;
					rowHeight = 0;
				}

				// the picture is centred in its cell, as large as fits
				Size size = picture.IsEmpty ? cell : Pictures.IsotropicSize.GetIsotropicSize(picture, cell, true);
				item.Bounds = new Rectangle(area.X + x + ((cell.Width - size.Width) >> 1), area.Y + y + ((cell.Height - size.Height) >> 1), size.Width, size.Height);
				current.Add(item);
				x += cell.Width;
				rowHeight = Math.Max(rowHeight, cell.Height);
			}
		}

		/// <summary>
		/// The size of the file's picture after its turn; empty when it cannot be read.
		/// </summary>
		private static Size GetPictureSize(PrintItem item)
		{
			Image image = SafeLoader.LoadImage(item.Path, true);
			if (image == null)
				return Size.Empty;
			Size size = image.Size;
			image.Dispose();
			return (item.Rotation % 2 == 1) ? new Size(size.Height, size.Width) : size;
		}

		/// <summary>
		/// Draws the next page of the range; the layout is made on the first page, when the
		/// printable area is known.
		/// </summary>
		private void DocumentOnPrintPage(object obj, PrintPageEventArgs ppea)
		{
			if (this.pages == null)
			{
				Layout(ppea.MarginBounds);
				PrinterSettings settings = ((PrintDocument)obj).PrinterSettings;
				PageSelection selection = new PageSelection();
				selection.PageCount = this.pages.Count;
				selection.SelectionType = (settings.PrintRange == PrintRange.SomePages) ? PageSelectionType.Selected : PageSelectionType.All;
				selection.SelectionText = settings.FromPage.ToString() + "-" + settings.ToPage.ToString();
				this.selectedPages = selection.Selection;
				this.page = 0;
			}

			if (this.page < this.selectedPages.Length)
			{
				ppea.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				foreach (PrintItem item in (ArrayList)this.pages[this.selectedPages[this.page] - 1])
				{
					Image image = SafeLoader.LoadImage(item.Path, true);
					if (image == null)
						continue;
					for (int i = 0; i < item.Rotation; i++)
						image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					ppea.Graphics.DrawImage(image, item.Bounds);
					image.Dispose();
				}
			}
			this.page++;
			ppea.HasMorePages = this.page < this.selectedPages.Length;
		}
		#endregion
	}
}
