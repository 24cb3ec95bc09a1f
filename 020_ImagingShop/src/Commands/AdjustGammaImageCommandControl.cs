/*
 * The constructor puts one TrackBoxText slider for gamma on the designer panel and fills it from
 * the command through UpdateView. The updating flag makes sure only user edits reach
 * PerformValueChanged. RandomizeParams stores a random gamma, shows it, and then notifies
 * subscribers through PerformValueChanged. Unlike the integer controls, the value is passed on
 * unrounded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits the gamma of an AdjustGammaImageCommand, from 0.1 to 5; 1 leaves the image unchanged. Each edit is written back to the command before
	/// ValueChanged is raised.
	/// </summary>
	public sealed class AdjustGammaImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Panel pGamma;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This delegate backs ValueChanged. It stays null while nothing is subscribed.
		/// </summary>
		event EventHandler ev;

		private TrackBoxText tbtGamma;

		private AdjustGammaImageCommand cmd;

		/// <summary>
		/// This flag is true only while UpdateView sets the slider, so TrackBoxOnValueChanged
		/// ignores that change.
		/// </summary>
		private bool updating;

		public ImageCommand Command
		{
			get { return this.cmd; }
		}

		public event EventHandler ValueChanged
		{
			add { this.ev += value; }
			remove { this.ev -= value; }
		}

		public AdjustGammaImageCommandControl(AdjustGammaImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			EventHandler a = new EventHandler(this.TrackBoxOnValueChanged);

			this.tbtGamma = new TrackBoxText("Gamma", 0.1, 5);
			// Round is 2 here, against 0 in the integer controls.
			this.tbtGamma.Round = 2;
			this.tbtGamma.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtGamma.Parent = this.pGamma;
			this.tbtGamma.ValueChanged += a;

			MainClass.Language.Translate(this, this.Name);

			// UpdateView runs after the handler is attached, and its updating flag keeps this fill
			// from raising ValueChanged.
			this.UpdateView();
		}

		public void UpdateView()
		{
			this.updating = true;

			this.tbtGamma.Value = cmd.Gamma;

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// NextDouble lies in [0, 1), so gamma lies in [0.1, 5). For example, 0.5 gives 0.1 +
			// 0.5 * 4.9 = 2.55.
			cmd.Gamma = (double)(0.1 + rnd.NextDouble() * (5 - (0.1)));

			UpdateView();
			// This call follows UpdateView because it reads the slider back into the command.
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// The slider value is copied unrounded.
			cmd.Gamma = (double)this.tbtGamma.Value;

			if (this.ev != null)
				this.ev(this, EventArgs.Empty);
		}

		private void TrackBoxOnValueChanged(object obj, EventArgs ea)
		{
			if (this.updating)
				return;

			PerformValueChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pGamma = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pGamma
			// 
			this.pGamma.Location = new System.Drawing.Point(8, 8);
			this.pGamma.Name = "pGamma";
			this.pGamma.Size = new System.Drawing.Size(384, 20);
			this.pGamma.TabIndex = 0;
			// 
			// AdjustGammaImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.pGamma});
			this.Name = "AdjustGammaImageCommandControl";
			this.Size = new System.Drawing.Size(400, 40);
			this.ResumeLayout(false);

		}
	}
}
