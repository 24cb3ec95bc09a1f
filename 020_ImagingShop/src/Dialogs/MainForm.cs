/*
 * Shows a borderless, topmost splash image loaded from the application's Data folder, and defines
 * a named group of toolbar buttons with a per-button state array. The splash form appears only
 * when the image file exists at construction; otherwise FadeIn does nothing, while FadeOut still
 * closes the form.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using WelmeRa.Forms;
using WelmeRa.Controls;
using WelmeRa.Components;
using System.Drawing.Imaging;
using System.Resources;

namespace ImagingShop.Dialogs
{
	public sealed class SplashScreen : PerPixelAlphaForm
	{
        private const string FILE_SPLASH = "Splash.png";
		private const byte OPACITY = 255;

		private bool disableSplash = false;
		private Bitmap bmpSplash = null;

		public SplashScreen()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.TopMost = true;

			// load splash and set form position to its middle
            System.IO.FileInfo fi = new System.IO.FileInfo(System.Windows.Forms.Application.StartupPath + "\\Data\\" + FILE_SPLASH);
			// A missing file is not an error: the form stays unconfigured and disableSplash
			// suppresses showing it.
			if (fi.Exists)
			{
				this.bmpSplash = (Bitmap)Image.FromFile(fi.FullName);
				this.ClientSize = bmpSplash.Size;

				// Centres the image on the primary screen by halving the spare space; for example,
				// a 1920-wide screen and a 400-wide image give x = (1920 - 400) >> 1 = 760.
				this.Location = new Point(
					(Screen.PrimaryScreen.Bounds.Width - bmpSplash.Width) >> 1,
					(Screen.PrimaryScreen.Bounds.Height - bmpSplash.Height) >> 1);
				this.StartPosition = FormStartPosition.Manual;

				// set image
				this.SetBitmap(bmpSplash, OPACITY);
			}
			else
			{
				this.disableSplash = true;
			}
		}

		public void FadeIn()
		{
			if (this.disableSplash)
			{
				return;
			}
			base.Show();
		}

		public void FadeOut()
		{
			base.Close();
		}
		
		/// <summary>
		/// The splash bitmap stays referenced for the form's lifetime, so it is released only here,
		/// on explicit disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.bmpSplash != null)
				{
					this.bmpSplash.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
	
	public sealed class ButtonGroup
	{
		private string name;
		public string Name
		{
			get { return this.name; }
		}

		private ArrayList buttons = new ArrayList();
		public ArrayList Buttons
		{
			get { return this.buttons; }
		}

		private bool[] state;
		public bool[] State
		{
			get { return this.state; }
			set { this.state = value; }
		}

		public ButtonGroup(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
