/*
 * The constructor puts two TrackBoxText sliders on the designer panels, sends both of their
 * ValueChanged events to one handler, and fills the sliders from the command through UpdateView.
 * While UpdateView sets slider values, the updating flag blocks the handler. RandomizeParams
 * writes random values into the command, shows them, and then goes through the same
 * PerformValueChanged path that a user edit takes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits brightness and contrast of an AdjustBrightnessContrastImageCommand, each from -100 to 100. Each edit is written back to the command before
	/// ValueChanged is raised.
	/// </summary>
	public sealed class AdjustBrightnessContrastImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Panel pBrightness;
		private System.Windows.Forms.Panel pContrast;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This delegate backs ValueChanged. It stays null while nothing is subscribed.
		/// </summary>
		event EventHandler ev;

		private TrackBoxText tbtBrightness;
		private TrackBoxText tbtContrast;

		private AdjustBrightnessContrastImageCommand cmd;

		/// <summary>
		/// This flag is true only while UpdateView runs. TrackBoxOnValueChanged returns at once
		/// while it is set.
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

		public AdjustBrightnessContrastImageCommandControl(AdjustBrightnessContrastImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			// Both sliders share this handler, so a change to either one writes both values back.
			EventHandler a = new EventHandler(this.TrackBoxOnValueChanged);

			this.tbtBrightness = new TrackBoxText("Brightness", -100, 100);
			// Round is 0 because the command holds whole numbers, as the int casts in
			// PerformValueChanged show.
			this.tbtBrightness.Round = 0;
			this.tbtBrightness.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtBrightness.Parent = this.pBrightness;
			this.tbtBrightness.ValueChanged += a;

			this.tbtContrast = new TrackBoxText("Contrast", -100, 100);
			this.tbtContrast.Round = 0;
			this.tbtContrast.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtContrast.Parent = this.pContrast;
			this.tbtContrast.ValueChanged += a;

			MainClass.Language.Translate(this, this.Name);

			// UpdateView runs after the handlers are attached, and its updating flag keeps this
			// first fill from raising ValueChanged.
			this.UpdateView();
		}

		public void UpdateView()
		{
			this.updating = true;

			this.tbtBrightness.Value = cmd.Brightness;
			this.tbtContrast.Value = cmd.Contrast;

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// The upper bound of Next is exclusive, so the + 1 makes 100 reachable and each value
			// lies from -100 to 100.
			cmd.Brightness = (int)rnd.Next((int)-100, (int)100 + 1);
			cmd.Contrast = (int)rnd.Next((int)-100, (int)100 + 1);

			// PerformValueChanged reads the sliders, not the random numbers, so UpdateView must
			// run first. Otherwise the old slider values would overwrite the new ones.
			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// Math.Round rounds halves to even: 12.6 becomes 13, and 12.5 becomes 12.
			cmd.Brightness = (int)Math.Round(this.tbtBrightness.Value);
			cmd.Contrast = (int)Math.Round(this.tbtContrast.Value);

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
			this.pBrightness = new System.Windows.Forms.Panel();
			this.pContrast = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pBrightness
			// 
			this.pBrightness.Location = new System.Drawing.Point(8, 8);
			this.pBrightness.Name = "pBrightness";
			this.pBrightness.Size = new System.Drawing.Size(384, 20);
			this.pBrightness.TabIndex = 0;
			// 
			// pContrast
			// 
			this.pContrast.Location = new System.Drawing.Point(8, 32);
			this.pContrast.Name = "pContrast";
			this.pContrast.Size = new System.Drawing.Size(384, 20);
			this.pContrast.TabIndex = 1;
			// 
			// AdjustBrightnessContrastImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.pBrightness,
					this.pContrast});
			this.Name = "AdjustBrightnessContrastImageCommandControl";
			this.Size = new System.Drawing.Size(400, 64);
			this.ResumeLayout(false);

		}
	}
}
