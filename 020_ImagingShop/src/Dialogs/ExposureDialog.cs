/*
 * Shows an exposure picture zoomed to fit, with labels giving the underexposed and overexposed
 * pixel counts as shares of the picture's total pixel count. The picture passed in is kept and
 * disposed with the form, after the PictureBox has been detached from its bitmap. With a null
 * picture the box stays empty and both shares show "-".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Pictures;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Shows the exposure picture (clipped shadows blue, clipped highlights red) with the share
	/// of each. The dialog owns the picture.
	/// </summary>
	public sealed class ExposureDialog : System.Windows.Forms.Form
	{
		private Picture picture;
		private PictureBox pbExposure;
		private Label lUnder;
		private Label lOver;
		private Panel pOK;

		public ExposureDialog(Picture picture, int underexposedPixels, int overexposedPixels)
		{
			this.picture = picture;

			this.Name = "ExposureDialog";
			this.Text = "Exposure";
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(400, 352);
			this.MinimumSize = new Size(240, 200);

			pbExposure = new PictureBox();
			pbExposure.BorderStyle = BorderStyle.Fixed3D;
			pbExposure.SizeMode = PictureBoxSizeMode.Zoom;
			pbExposure.Bounds = new Rectangle(8, 8, 384, 264);
			pbExposure.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			if(picture != null)
				pbExposure.Image = picture.Bitmap;
			pbExposure.Parent = this;

			// The total the shares are measured against; a 400 by 300 picture gives 120000.
			int pixels = (picture == null) ? 0 : picture.Bitmap.Width * picture.Bitmap.Height;

			lUnder = new Label();
			lUnder.Bounds = new Rectangle(8, 280, 384, 16);
			lUnder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lUnder.ForeColor = Color.Blue;
			lUnder.Parent = this;

			lOver = new Label();
			lOver.Bounds = new Rectangle(8, 298, 384, 16);
			lOver.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lOver.ForeColor = Color.Red;
			lOver.Parent = this;

			pOK = new Panel();
			pOK.Bounds = new Rectangle(318, 320, 74, 24);
			pOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pOK.Parent = this;
			new FenviriaForm(this, pOK, null, null, null);

			MainClass.Language.Translate(this, this.Name);
			// Each label text is translated on its own after the form pass, and the share is
			// appended untranslated.
			lUnder.Text = MainClass.Language.Translate("Underexposed", this.Name) + ": " + GetShare(underexposedPixels, pixels);
			lOver.Text = MainClass.Language.Translate("Overexposed", this.Name) + ": " + GetShare(overexposedPixels, pixels);
		}

		/// <summary>
		/// Count and percentage, e.g. "1200 (2.5 %)".
		/// </summary>
		private static string GetShare(int count, int pixels)
		{
			// Keeps a missing or empty picture from dividing by zero.
			if(pixels <= 0)
				return "-";
			// For 3000 of 120000 pixels this gives 3000 * 100 / 120000 = 2.5, shown as "3000 (2.5
			// %)"; ToString follows the current culture, so the decimal separator can differ.
			return count.ToString() + " (" + Math.Round((double)count * 100 / pixels, 2).ToString() + " %)";
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The box lets go of the bitmap before the picture that owns it is disposed, so it
				// no longer refers to a disposed image.
				pbExposure.Image = null;
				if(picture != null)
					picture.Dispose();
				picture = null;
			}
			base.Dispose(disposing);
		}
	}
}
