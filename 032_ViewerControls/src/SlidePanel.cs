using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Languages;
using Pictures;

namespace ViewerControls
{
	/// <summary>
	/// Shows one picture centred and fitted into the panel (enlarged only with upscale). SetSlide may
	/// be called from a loading thread.
	/// </summary>
	public sealed class SlidePanel : Panel
	{
		private const string TEXT_NO_IMAGE = "No image";

		private bool upscale;
		private Language language;
		private Image image;
		private bool empty = true;

		public SlidePanel(bool upscale, Language language)
		{
			this.upscale = upscale;
			this.language = language;
			Name = "SlidePanel";
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		public Image Image
		{
			get
			{
				return image;
			}
		}

		/// <summary>
		/// Shows image; null shows that there is no image.
		/// </summary>
		public void SetSlide(Image image)
		{
			lock (this)
				{
				this.image = image;
				empty = false;
				}
			Redraw();
		}

		/// <summary>
		/// Shows nothing.
		/// </summary>
		public void Clear()
		{
			lock (this)
				{
				image = null;
				empty = true;
				}
			Redraw();
		}

		private void Redraw()
		{
			if (InvokeRequired)
				{
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(Invalidate));
				}
			else
				Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			base.OnPaint(pea);
			Image shown;
			bool showText;
			lock (this)
				{
				shown = image;
				showText = !empty && image == null;
				}

			Rectangle client = ClientRectangle;
			if (shown != null)
				{
				try
					{
					Size size = IsotropicSize.GetIsotropicSize(shown.Size, client.Size, upscale);
					Rectangle dest = new Rectangle(client.X + (client.Width - size.Width) / 2,
						client.Y + (client.Height - size.Height) / 2, size.Width, size.Height);
					pea.Graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
					pea.Graphics.DrawImage(shown, dest);
					}
				catch (ArgumentException)
					{
					// A picture disposed by its owner is not shown.
					}
				}
			else if (showText)
				{
				string text = (language == null) ? TEXT_NO_IMAGE : language.Translate(TEXT_NO_IMAGE, Name);
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				using (Brush brush = new SolidBrush(SystemColors.GrayText))
					pea.Graphics.DrawString(text, Font, brush, client, sf);
				sf.Dispose();
				}
		}
	}
}
