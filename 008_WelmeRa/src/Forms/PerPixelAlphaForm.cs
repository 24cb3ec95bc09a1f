using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeRa.Forms
{
    ///<summary>
    ///Borderless form that shows one bitmap over its whole client area, at the given opacity.
    ///Without layered windows (Mono) the bitmap is the form's background and the opacity the form's.
    ///</summary>
    public class PerPixelAlphaForm : Form
    {
        public PerPixelAlphaForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
        }

        ///<summary>
        ///Shows the bitmap; opacity 255 is opaque, 0 invisible
        ///</summary>
        public void SetBitmap(Bitmap bitmap, byte opacity)
        {
            this.ClientSize = bitmap.Size;
            this.BackgroundImage = bitmap;
            this.Opacity = opacity / 255.0;
            this.Invalidate();
        }

        ///<summary>
        ///Paints at once: a splash is shown while its thread is busy and pumps no messages
        ///</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.DoEvents();
        }
    }
}
