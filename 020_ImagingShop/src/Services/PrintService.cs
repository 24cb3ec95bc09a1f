using System;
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
	/// Prints image files, one picture per page, fitted into the page margins: the user picks the
	/// printer, then the page setup.
	/// </summary>
	public sealed class PrintService
	{
		#region Fields
		private const string CLASS_NAME = "PrintService";

		private string[] files;
		private int page;
		#endregion

		#region Methods
		/// <summary>
		/// Shows the printer and page setup dialogs and prints the files; nothing is printed when
		/// either dialog is cancelled.
		/// </summary>
		public void RunPrintProcess(string[] files)
		{
			this.files = files;
			this.page = 0;

			PrintDocument document = new PrintDocument();
			document.DocumentName = MainClass.Language.Translate("ImagingShop pictures", CLASS_NAME);
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = document;
			printDialog.UseEXDialog = true;
			try
			{
				if (printDialog.ShowDialog() != DialogResult.OK)
					return;

				ImagingShop.Dialogs.PageSetupDialog pageSetupDialog = new ImagingShop.Dialogs.PageSetupDialog(document);
				DialogResult result = pageSetupDialog.ShowDialog();
				pageSetupDialog.Dispose();
				if (result != DialogResult.OK)
					return;

				document.PrintPage += new PrintPageEventHandler(DocumentOnPrintPage);
				document.Print();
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
		/// Draws the next file centred in the margins, as large as fits; a file that cannot be
		/// read leaves its page empty.
		/// </summary>
		private void DocumentOnPrintPage(object obj, PrintPageEventArgs ppea)
		{
			Image image = SafeLoader.LoadImage(files[page], true);
			if (image != null)
			{
				Rectangle bounds = ppea.MarginBounds;
				Size size = Pictures.IsotropicSize.GetIsotropicSize(image.Size, bounds.Size, true);
				Rectangle rect = new Rectangle(bounds.X + ((bounds.Width - size.Width) >> 1), bounds.Y + ((bounds.Height - size.Height) >> 1), size.Width, size.Height);
				ppea.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				ppea.Graphics.DrawImage(image, rect);
				image.Dispose();
			}
			page++;
			ppea.HasMorePages = page < files.Length;
		}
		#endregion
	}
}
