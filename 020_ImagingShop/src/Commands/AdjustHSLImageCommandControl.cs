/*
 * The constructor puts three TrackBoxText sliders, for hue, saturation and lightness, on the
 * designer panels. Their bounds and Round settings come from the AdjustHSLImageCommand constants,
 * so the control and the command share one range. All three sliders feed one handler, which copies
 * every slider into the command and raises ValueChanged. UpdateView fills the sliders under the
 * updating flag. RandomizeParams draws new values, shows them, and then reuses the path that a
 * user edit takes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Edits hue, saturation and lightness of an AdjustHSLImageCommand in the ranges the command sets. Each edit is written back to the command before
	/// ValueChanged is raised.
	/// </summary>
	public sealed class AdjustHSLImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Panel pH;
		private System.Windows.Forms.Panel pS;
		private System.Windows.Forms.Panel pL;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This delegate backs ValueChanged. It stays null while nothing is subscribed.
		/// </summary>
		event EventHandler ev;

		private TrackBoxText tbtH;
		private TrackBoxText tbtS;
		private TrackBoxText tbtL;

		private AdjustHSLImageCommand cmd;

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

		public AdjustHSLImageCommandControl(AdjustHSLImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			// One shared handler means that moving any slider writes all three values back.
			EventHandler a = new EventHandler(this.TrackBoxOnValueChanged);

			// MIN_H and MAX_H bound the slider, and ROUND_H sets its Round, so the limits stay in
			// one place in the command.
			this.tbtH = new TrackBoxText("Hue", AdjustHSLImageCommand.MIN_H, AdjustHSLImageCommand.MAX_H);
			this.tbtH.Round = AdjustHSLImageCommand.ROUND_H;
			this.tbtH.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtH.Parent = this.pH;
			this.tbtH.ValueChanged += a;

			this.tbtS = new TrackBoxText("Saturation", AdjustHSLImageCommand.MIN_S, AdjustHSLImageCommand.MAX_S);
			this.tbtS.Round = AdjustHSLImageCommand.ROUND_S;
			this.tbtS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtS.Parent = this.pS;
			this.tbtS.ValueChanged += a;

			this.tbtL = new TrackBoxText("Lightness", AdjustHSLImageCommand.MIN_L, AdjustHSLImageCommand.MAX_L);
			this.tbtL.Round = AdjustHSLImageCommand.ROUND_L;
			this.tbtL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtL.Parent = this.pL;
			this.tbtL.ValueChanged += a;

			MainClass.Language.Translate(this, this.Name);

			this.UpdateView();
		}

		public void UpdateView()
		{
			// If setting a slider raises ValueChanged, the flag stops PerformValueChanged.
			// Otherwise, setting tbtH would copy the not-yet-updated S and L sliders into the
			// command and overwrite the values about to be shown.
			this.updating = true;

			this.tbtH.Value = cmd.H;
			this.tbtS.Value = cmd.S;
			this.tbtL.Value = cmd.L;

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// Each value is drawn uniformly from its minimum up to, but never including, its
			// maximum.
			cmd.H = (double)(AdjustHSLImageCommand.MIN_H + rnd.NextDouble() * (AdjustHSLImageCommand.MAX_H - (AdjustHSLImageCommand.MIN_H)));
			cmd.S = (double)(AdjustHSLImageCommand.MIN_S + rnd.NextDouble() * (AdjustHSLImageCommand.MAX_S - (AdjustHSLImageCommand.MIN_S)));
			cmd.L = (double)(AdjustHSLImageCommand.MIN_L + rnd.NextDouble() * (AdjustHSLImageCommand.MAX_L - (AdjustHSLImageCommand.MIN_L)));

			UpdateView();
			// PerformValueChanged reads the sliders, not the random numbers, so UpdateView must
			// run first. Otherwise the old slider values would overwrite the new ones.
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// All three values are copied unrounded, whichever slider changed.
			cmd.H = (double)this.tbtH.Value;
			cmd.S = (double)this.tbtS.Value;
			cmd.L = (double)this.tbtL.Value;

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
			this.pH = new System.Windows.Forms.Panel();
			this.pS = new System.Windows.Forms.Panel();
			this.pL = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pH
			// 
			this.pH.Location = new System.Drawing.Point(8, 8);
			this.pH.Name = "pH";
			this.pH.Size = new System.Drawing.Size(384, 20);
			this.pH.TabIndex = 0;
			// 
			// pS
			// 
			this.pS.Location = new System.Drawing.Point(8, 32);
			this.pS.Name = "pS";
			this.pS.Size = new System.Drawing.Size(384, 20);
			this.pS.TabIndex = 1;
			// 
			// pL
			// 
			this.pL.Location = new System.Drawing.Point(8, 56);
			this.pL.Name = "pL";
			this.pL.Size = new System.Drawing.Size(384, 20);
			this.pL.TabIndex = 2;
			// 
			// AdjustHSLImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.pH,
					this.pS,
					this.pL});
			this.Name = "AdjustHSLImageCommandControl";
			this.Size = new System.Drawing.Size(400, 88);
			this.ResumeLayout(false);

		}
	}
}
