/*
 * Hosts one TrackBoxText slider inside the panel pAmount and keeps it in step with the command's
 * Amount in both directions. UpdateView copies the command value into the slider with the updating
 * flag set, so the slider's own change event does not write back. A user edit goes through
 * TrackBoxOnValueChanged to PerformValueChanged, which rounds the slider value into the command
 * and raises ValueChanged. RandomizeParams sets the command first and then runs the same refresh
 * and notify path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits the amount of a TemperatureImageCommand in percent, from 0 to 200. Each edit is written back to the command before
	/// ValueChanged is raised.
	/// </summary>
	public sealed class TemperatureImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Panel pAmount;

		private System.ComponentModel.Container components = null;
		event EventHandler ev;

		private TrackBoxText tbtAmount;

		private TemperatureImageCommand cmd;

		/// <summary>
		/// Set only while UpdateView writes into the slider, so TrackBoxOnValueChanged ignores the
		/// change that this write causes.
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

		public TemperatureImageCommandControl(TemperatureImageCommand cmd)
		{
			// Must run before the slider is built, because the slider's Parent is pAmount, which
			// only InitializeComponent creates.
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			EventHandler a = new EventHandler(this.TrackBoxOnValueChanged);

			this.tbtAmount = new TrackBoxText("Amount", 0, 200);
			this.tbtAmount.Round = 0;
			this.tbtAmount.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtAmount.Parent = this.pAmount;
			this.tbtAmount.ValueChanged += a;

			MainClass.Language.Translate(this, this.Name);

			this.UpdateView();
		}

		public void UpdateView()
		{
			this.updating = true;

			this.tbtAmount.Value = cmd.Amount;

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// The upper bound of Next is exclusive, so 200 + 1 gives amounts from 0 to 200
			// inclusive, the slider's range.
			cmd.Amount = (ushort)rnd.Next((int)0, (int)200 + 1);

			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// Math.Round rounds halves to even by default, so a slider value of 100.5 is stored as
			// 100 and 101.5 as 102.
			cmd.Amount = (ushort)Math.Round(this.tbtAmount.Value);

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
			this.pAmount = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pAmount
			// 
			this.pAmount.Location = new System.Drawing.Point(8, 8);
			this.pAmount.Name = "pAmount";
			this.pAmount.Size = new System.Drawing.Size(384, 20);
			this.pAmount.TabIndex = 0;
			// 
			// TemperatureImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.pAmount});
			this.Name = "TemperatureImageCommandControl";
			this.Size = new System.Drawing.Size(400, 40);
			this.ResumeLayout(false);

		}
	}
}
