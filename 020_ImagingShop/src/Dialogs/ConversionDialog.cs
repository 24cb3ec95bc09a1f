/*
 * Lets the user choose the output format of a batch conversion, the JPEG quality and the indexed
 * colour option. The values are read from MainClass.CommonSettings when the dialog is built and
 * are written back only when it closes with OK. UpdateView runs once at the end of the constructor
 * and again on each format change. It enables the quality slider only for JPEG and the indexed box
 * only for formats other than JPEG and GIF. Defaults resets the controls to JPEG at quality 85
 * without indexing; the stored settings still change only on OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Chooses the output format of a batch conversion (the index of CommonSettings.ConversionFormat),
	/// the JPEG quality and whether the output is indexed (GIF always is).
	/// </summary>
	public sealed class ConversionDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// In the order of the conversion format index (BatchBox lists them so).
		/// </summary>
		private static readonly string[] FORMATS = { "Windows Bitmap (.bmp)", "Graphics Interchange Format (.gif)", "JPEG - JFIF Compliant (.jpg)", "Portable Network Graphics (.png)", "Tagged Image File Format (.tif)" };
		/// <summary>
		/// Indexes into FORMATS, so they must follow its order.
		/// </summary>
		private const int FORMAT_GIF = 1;
		private const int FORMAT_JPEG = 2;

		private ComboBox cbFormat;
		private TrackBoxText tbtQuality;
		private CheckBox chbIndexed;
		private Panel pOK;
		private Panel pCancel;
		private Panel pDefaults;

		public ConversionDialog()
		{
			this.Name = "ConversionDialog";
			this.Text = "Conversion";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(312, 152);

			Label lFormat = new Label();
			lFormat.Text = "Format:";
			lFormat.Bounds = new Rectangle(8, 8, 296, 16);
			lFormat.Parent = this;

			cbFormat = new ComboBox();
			cbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			cbFormat.Bounds = new Rectangle(8, 26, 296, 21);
			cbFormat.Items.AddRange(FORMATS);
			cbFormat.Parent = this;

			Panel pQuality = new Panel();
			pQuality.Bounds = new Rectangle(8, 56, 296, 20);
			pQuality.Parent = this;
			tbtQuality = new TrackBoxText("Quality", 1, 99);
			tbtQuality.Round = 0;
			tbtQuality.Dock = DockStyle.Fill;
			tbtQuality.Parent = pQuality;

			chbIndexed = new CheckBox();
			chbIndexed.Name = "chbIndexed";
			chbIndexed.Text = "Indexed colors (256)";
			chbIndexed.Bounds = new Rectangle(8, 84, 296, 20);
			chbIndexed.Parent = this;

			pDefaults = CreatePanel(8, 120);
			pOK = CreatePanel(148, 120);
			pCancel = CreatePanel(230, 120);
			FenviriaForm form = new FenviriaForm(this, pOK, pCancel, pDefaults, null);

			// A stored format beyond the list is clamped to its last entry; a stored 7 selects
			// index 4, the TIFF entry.
			cbFormat.SelectedIndex = Math.Min((int)MainClass.CommonSettings.ConversionFormat, FORMATS.Length - 1);
			tbtQuality.Value = MainClass.CommonSettings.JpegQuality;
			chbIndexed.Checked = MainClass.CommonSettings.IndexedFormat;

			MainClass.Language.Translate(this, this.Name);

			// The handler is attached only after the initial values are set, so the explicit call
			// below does the first enabling.
			cbFormat.SelectedIndexChanged += new EventHandler(UpdateView);
			form.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);
			UpdateView(this, EventArgs.Empty);
		}

		private Panel CreatePanel(int x, int y)
		{
			Panel panel = new Panel();
			panel.Bounds = new Rectangle(x, y, 74, 24);
			panel.Parent = this;
			return panel;
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			tbtQuality.Enabled = cbFormat.SelectedIndex == FORMAT_JPEG;
			chbIndexed.Enabled = cbFormat.SelectedIndex != FORMAT_JPEG && cbFormat.SelectedIndex != FORMAT_GIF;
		}

		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
		{
			// Setting SelectedIndex raises SelectedIndexChanged, so UpdateView re-enables the
			// quality slider for the JPEG default.
			cbFormat.SelectedIndex = FORMAT_JPEG;
			tbtQuality.Value = 85;
			chbIndexed.Checked = false;
		}

		protected override void OnClosed(EventArgs ea)
		{
			if(this.DialogResult == DialogResult.OK)
			{
				// The combo index is stored directly as the format number, so the order of FORMATS
				// fixes the stored values.
				MainClass.CommonSettings.ConversionFormat = (ushort)cbFormat.SelectedIndex;
				MainClass.CommonSettings.JpegQuality = (ushort)tbtQuality.Value;
				MainClass.CommonSettings.IndexedFormat = chbIndexed.Checked;
			}
			base.OnClosed(ea);
		}
	}
}
