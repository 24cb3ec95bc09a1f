/*
 * Hosts a PreviewControl in a resizable dialog that runs an ImageProcessor job on the given
 * pictures and shows the result, which is exposed through PictureOutput. The constructor attaches
 * the job before it creates the control, because the control is handed CurrentJob. The control
 * stays hidden until OnLoad shows and starts it. Progress and finish events from the job may
 * arrive off the UI thread and are marshalled there before they touch the control. OnClosed stops
 * the control's timer, releases the input picture and saves the control's settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using CommandInterface;
using WelmeRa.Forms;
using ImagingShop.Commands;
using ImagingShop.Services;
using Pictures;
using ViewerControls;

namespace ImagingShop.Dialogs
{
	public sealed class PreviewDialog : ProgressProvider
	{
		#region Constant

		private const int		DEFAULT_CLIENT_WIDTH = 800;							// Form Size
		private const int		DEFAULT_CLIENT_HEIGHT = 640;

		#endregion

		#region Fields

		private string			caption = null;										// Form Title
		
		private PreviewControl	previewCtrl = null;									// Preview Control

		#endregion

		#region Properties

		public Picture PictureOutput
		{
			get { return previewCtrl.PictureOutput; }
		}

		#endregion

		#region Constructor

		public PreviewDialog(Picture[] input, string[] names, IImageCommandControl commandCtrl)
		{
			// Caption
			caption = commandCtrl.Text;

			// Form
			ClientSize = new Size(DEFAULT_CLIENT_WIDTH, DEFAULT_CLIENT_HEIGHT);
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimizeBox = false;
			SizeGripStyle = SizeGripStyle.Hide;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;

			// Icon
			SafeLoader	SafeLoader = new SafeLoader();
			Icon		icon = SafeLoader.LoadIcon(Application.StartupPath + @"\Data\Dialog.Properties.ico");

			SafeLoader = null;

			// If the icon can't be loaded, the form keeps its default icon.
			if (icon != null)
			{
				Icon = icon;
			}

			// Services
			AttachJob(new ImageProcessor());

			// Preview Control
			previewCtrl = new PreviewControl(input, names, commandCtrl, CurrentJob);
			previewCtrl.SuspendLayout();
			// Not docked; its size is set by hand here and kept equal to ClientSize by OnResize.
			previewCtrl.Dock = DockStyle.None;
			previewCtrl.Location = new Point(0, 0);
			previewCtrl.Parent = this;
			previewCtrl.Size = ClientSize;
			// Hidden until OnLoad shows it and starts the preview.
			previewCtrl.Visible = false;

			// The form can't shrink below the size the control needs.
			MinimumSize = previewCtrl.MinimumSize;

			// Set Caption / OK / Cancel Buttons
			new FenviriaForm(this, previewCtrl.PanelOK, previewCtrl.PanelCancel, null, null);
			MainClass.Language.Translate(this, Name);
			previewCtrl.Translate();

			// Events
			previewCtrl.UpdateCaption += new EventHandler(PreviewControlOnUpdateCaption);
		}

		#endregion

		#region Event Functions

		private void PreviewControlOnUpdateCaption(object obj, EventArgs ea)
		{
			string		text = caption;

			// At zoom 1.0 the caption stays bare. For example, Zoom 0.33333 is rounded to 33.33
			// and gives the caption plus " (33.33 %)".
			if (previewCtrl.ImageBoxInput.Zoom != 1.0)
			{
				text += " (" + Convert.ToString(Math.Round(previewCtrl.ImageBoxInput.Zoom * 100, 2)) + " %)";
			}

			Text = text;
		}

		#endregion

		#region Protected Override Methods

		protected override void JobOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			// Progress that arrives after the window is gone is ignored.
			if (IsHandleDestroyed)
			{
				return;
			}

			if (InvokeRequired)
			{
				ShowProgressEventHandler d = new ShowProgressEventHandler(JobOnShowProgress);
				// Invoke is synchronous, so the job thread waits until the control has shown this
				// step.
				Invoke(d, new object[] {obj, spea});
			}
			else
			{
				previewCtrl.TrackBoxPercentage = spea.Percentage;
				previewCtrl.TrackBoxText = spea.Message;
			}
		}

		protected override void JobOnStarted(object obj, EventArgs ea)
		{
			
		}

		protected override void JobOnFinished(object obj, ShowProgressEventArgs spea)
		{
			ShowProgressEventHandler	call;

			// The closed dialog has let go of its job; a call queued before that is dropped.
			if (CurrentJob == null)
			{
				return;
			}

			if (InvokeRequired)
			{
				call = new ShowProgressEventHandler(JobOnFinished);
				// Queued without waiting, so the job thread isn't blocked. When the queued call
				// runs, it re-checks CurrentJob.
				BeginInvoke(call, new object[] {obj, spea});
            }
			else
            {
				// If WaitToEnd returns false, the output and work state are left unchanged, but
				// the controls are still re-enabled.
				if (CurrentJob.WaitToEnd())
				{
					if (spea.OK)
					{
						ImageProcessorData	processorData = (ImageProcessorData)spea.Data;

						// Only the first bitmap of the processor's result is used.
						previewCtrl.PictureOutput.Bitmap = (System.Drawing.Bitmap)processorData.Bitmaps[0];
						previewCtrl.ImageBoxOutput.Picture = previewCtrl.PictureOutput;
					}
					else
					{
						previewCtrl.ImageBoxOutput.Picture = null;
					}

					// A failed run leaves its message (an error's reason) in the track box.
					previewCtrl.TrackBoxText = spea.OK ? "" : spea.Message;
					// Clears the progress bar and puts the control back into Pending, ready for
					// another run.
					previewCtrl.TrackBoxPercentage = 0;
					previewCtrl.WorkState = PreviewWorkState.Pending;
				}

				previewCtrl.EnableControls();
			}
		}

		protected override void OnLoad(EventArgs ea)
		{
			base.OnLoad(ea);

			// Show and Start run only after base.OnLoad, so the preview begins once the form is
			// loading.
			previewCtrl.Show();
			previewCtrl.Start();
		}

		protected override void OnResize(EventArgs ea)
		{
			base.OnResize(ea);

			// OnResize already fires in the constructor when ClientSize is set, before previewCtrl
			// exists.
			if (previewCtrl != null)
			{
				previewCtrl.Size = ClientSize;
			}
		}

		protected override void OnClosed(EventArgs ea)
		{
			// The timer is stopped and disposed first so it can't fire against a closing dialog.
			previewCtrl.Timer.Stop();
			previewCtrl.Timer.Dispose();

			previewCtrl.ImageBoxInput.Picture = null;

			// Only on OK is the output box emptied. PictureOutput itself stays readable through
			// the property.
			if (DialogResult == DialogResult.OK)
			{
				previewCtrl.ImageBoxOutput.Picture = null;
			}

			previewCtrl.SaveSettings();

			base.OnClosed(ea);
		}

		#endregion
	}
}
