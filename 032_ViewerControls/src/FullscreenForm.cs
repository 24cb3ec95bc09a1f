using System;
using System.Drawing;
using System.Windows.Forms;

namespace ViewerControls
{
	/// <summary>
	/// A borderless black form covering the whole screen. With closeOnClick, a click or Esc closes
	/// it; otherwise its owner decides when it closes.
	/// </summary>
	public sealed class FullscreenForm : Form
	{
		private bool closeOnClick;

		public FullscreenForm(bool closeOnClick)
		{
			this.closeOnClick = closeOnClick;

			BackColor = Color.Black;
			BackgroundImageLayout = ImageLayout.Zoom;
			FormBorderStyle = FormBorderStyle.None;
			KeyPreview = closeOnClick;
			Name = "FullscreenForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
			WindowState = FormWindowState.Maximized;

			if (closeOnClick)
				Click += new EventHandler(CloseClick);
		}

		/// <summary>
		/// Closes the form; meant as a Click handler of the controls on it.
		/// </summary>
		public void CloseClick(object obj, EventArgs ea)
		{
			Close();
		}

		protected override void OnKeyDown(KeyEventArgs kea)
		{
			if (closeOnClick && kea.KeyCode == Keys.Escape)
				Close();
			base.OnKeyDown(kea);
		}
	}
}
