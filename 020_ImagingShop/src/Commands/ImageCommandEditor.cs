using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using ImagingShop.Dialogs;
using Pictures;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Lets the user set up an image command before it runs: a command that brings its own dialog
	/// shows it, any other settings control is shown in the preview dialog on the given pictures.
	/// </summary>
	public sealed class ImageCommandEditor
	{
		/// <summary>
		/// Returns false when the user cancels. A command without settings returns true at once.
		/// boundingBox and mask describe the selection the preview of the control shows.
		/// </summary>
		public bool EditCommand(ImageCommand cmdImage, Picture[] pictures, string[] names, Rectangle boundingBox, byte[,] mask)
		{
			if (cmdImage == null)
				return false;

			IImageCommandControl control = null;
			if (!cmdImage.CreateControl(ref control) || control == null)
				return true;

			if (control is IImageCommandControlPreview && pictures != null && pictures.Length > 0)
				((IImageCommandControlPreview)control).SetPreview(pictures[0], boundingBox, mask);

			DialogResult result;
			if (control is Form)
			{
				Form form = (Form)control;
				result = form.ShowDialog();
				form.Dispose();
			}
			else
			{
				PreviewDialog dlg = new PreviewDialog(pictures, names, control);
				result = dlg.ShowDialog();
				if (dlg.PictureOutput != null)
					dlg.PictureOutput.Dispose();
				dlg.Dispose();
			}

			return result == DialogResult.OK;
		}
	}
}
