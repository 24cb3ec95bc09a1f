/*
 * Shows the facts about one image file as property and value rows in a two-column list inside a
 * resizable tool window. The constructor lays out the list and the close button, translates the
 * form when a language is given, and then calls Fill. Fill adds every row through Add, so each
 * property name is translated and each value is shown as it is. A missing file stops the list
 * after the folder, with "-" as its size. An image that cannot be loaded stops the list after the
 * format row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Languages;

namespace ViewerControls
{
	/// <summary>
	/// Lists what is known of one image file: name, folder, size, dates, format, dimensions, pixel
	/// format, resolution and the number of metadata entries.
	/// </summary>
	public sealed class ImageInfoDialog : Form
	{
		private ListView lvInfo;
		private Button bClose;
		private Language language;

		public ImageInfoDialog(string path, Language language)
		{
			this.language = language;

			Name = "ImageInfoDialog";
			Text = "Image information";
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(392, 312);

			lvInfo = new ListView();
			lvInfo.View = View.Details;
			lvInfo.FullRowSelect = true;
			lvInfo.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lvInfo.Columns.Add("Property", 128, HorizontalAlignment.Left);
			lvInfo.Columns.Add("Value", 240, HorizontalAlignment.Left);
			lvInfo.Bounds = new Rectangle(8, 8, 376, 264);
			lvInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvInfo.Parent = this;

			bClose = new Button();
			bClose.Text = "Close";
			bClose.DialogResult = DialogResult.OK;
			bClose.Bounds = new Rectangle(308, 280, 76, 24);
			bClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			bClose.Parent = this;
			// Enter and Esc both press Close, so the dialog ends with OK either way.
			AcceptButton = bClose;
			CancelButton = bClose;

			if (language != null)
				language.Translate(this, Name);

			// Fill runs last because Add needs lvInfo, language and Name to be set already.
			Fill(path);
		}

		private void Add(string property, string value)
		{
			if (language != null)
				property = language.Translate(property, Name);
			lvInfo.Items.Add(new ListViewItem(new string[] {property, value}));
		}

		private void Fill(string path)
		{
			FileInfo fi = new FileInfo(path);
			Add("File name", fi.Name);
			Add("Folder", fi.DirectoryName);
			if (!fi.Exists)
				{
				Add("File size", "-");
				return;
				}
			// The byte count is grouped by NumberFormatter, e.g. a length of 1234567 shows
			// "(1,234,567 B)" after the RawSize text.
			Add("File size", RawSize.GetRawSize(fi.Length) + " (" + NumberFormatter.Format(fi.Length.ToString()) + " B)");
			Add("Created", fi.CreationTime.ToString());
			Add("Modified", fi.LastWriteTime.ToString());
			Add("Format", SafeLoader.GetImageFormat(path).ToString());

			// true lets FreeImage read formats that GDI+ cannot; null means the image could not be
			// read, and the file rows already added stay.
			Image image = SafeLoader.LoadImage(path, true);
			if (image == null)
				return;
			Add("Width", NumberFormatter.Format(image.Width.ToString()) + " px");
			Add("Height", NumberFormatter.Format(image.Height.ToString()) + " px");
			Add("Pixel format", PixelFormatTextProvider.GetText(image.PixelFormat));
			Add("Resolution", Math.Round(image.HorizontalResolution, 2).ToString() + " x " + Math.Round(image.VerticalResolution, 2).ToString() + " dpi");
			Add("Metadata entries", image.PropertyIdList.Length.ToString());
			image.Dispose();
		}
	}
}
