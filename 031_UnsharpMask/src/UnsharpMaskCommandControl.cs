/*
 * Editing panel for an UnsharpMaskCommand, made of three TrackBoxText sliders docked into designer
 * panels plus a checkbox, kept in sync with the command in both directions. UpdateView copies
 * command values into the controls while the updating flag is set, so the change events this
 * raises do not write back. A user change calls PerformValueChanged, which copies all four values
 * into the command, where the setters clamp them, and then raises ValueChanged.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;

using Languages;
using CommandInterface;

#endregion

namespace UnsharpMask 
{
    #region UnsharpMaskCommandControl class

    public sealed class UnsharpMaskCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues  
    {
#region Private data

		private Panel pAmount;
		private CheckBox chbGrays;
		private Panel pRadius;
		private Panel pTreshold;
		private Container components = null;

		private UnsharpMaskCommand cmd;
		private bool updating;

		private TrackBoxText tbtAmount;
		private TrackBoxText tbtRadius;
		private TrackBoxText tbtTreshold;

#endregion

		public ImageCommand Command {
			get { return cmd; 
			}
		}

		public UnsharpMaskCommandControl(UnsharpMaskCommand cmd, Language language): base() 
		{
			InitializeComponent();

			this.cmd = cmd;
			this.Text = cmd.Text;

			// tracks

			tbtAmount = new TrackBoxText("Amount", 0, 200);
			tbtAmount.Dock = DockStyle.Fill;
			tbtAmount.Parent = pAmount; 
			tbtAmount.Round = 0;

			// Slider ranges mirror the command's MIN/MAX constants. Radius is the only slider with
			// a nonzero Round, matching the float radius; the other two feed ushort properties.
			tbtRadius = new TrackBoxText("Radius", 1, 16);
			tbtRadius.Dock = DockStyle.Fill;
			tbtRadius.Parent = pRadius; 
			tbtRadius.Round = 2;

			tbtTreshold = new TrackBoxText("Treshold", 0, 255);
			tbtTreshold.Dock = DockStyle.Fill;
			tbtTreshold.Parent = pTreshold; 
			tbtTreshold.Round = 0;

			// translation

			language.Translate(this, this.Name);

			// tracks events handlers

			EventHandler eh = new EventHandler(ControlOnValueChanged);

			// Handlers are attached before UpdateView runs, and the updating flag is what keeps
			// its value changes from writing back.
			tbtAmount.ValueChanged += eh;
			tbtRadius.ValueChanged += eh;
			tbtTreshold.ValueChanged += eh;
			// The checkbox uses Click rather than a value event, so setting Checked in code does
			// not raise it.
			chbGrays.Click += eh;

			UpdateView();
		}

		public void UpdateView() {
			updating = true;

			tbtAmount.Value = cmd.Amount;
			tbtRadius.Value = cmd.Radius;
			tbtTreshold.Value = cmd.Treshold;
			chbGrays.Checked = cmd.Grays;

			updating = false;
		}

		/// <summary>
		/// Random.Next excludes its upper bound, so amount is drawn from 0..199, threshold from
		/// 0..254 and radius only from whole values 1..15. Next(100) &gt; 50 is true for 49 of the
		/// 100 possible values.
		/// </summary>
		public void RandomizeParams() {
			Random r = new Random();

			tbtAmount.Value = r.Next((int)tbtAmount.Minimum, (int)tbtAmount.Maximum);
			tbtRadius.Value = r.Next((int)tbtRadius.Minimum, (int)tbtRadius.Maximum);
			tbtTreshold.Value = r.Next((int)tbtTreshold.Minimum, (int)tbtTreshold.Maximum);
			chbGrays.Checked = (r.Next(100) > 50);
		}

#region IImageCommandControlValues Members

		public void PerformValueChanged() {
			// Without this guard, setting the amount slider in UpdateView would fire this method
			// and copy the still-old radius slider into cmd.Radius before UpdateView reads it,
			// losing the command's value.
			if (updating) return;

			cmd.Amount = (ushort)tbtAmount.Value;
			cmd.Radius = (float)tbtRadius.Value;
			cmd.Treshold = (ushort)tbtTreshold.Value;
			cmd.Grays = chbGrays.Checked;

			EventArgs ea = EventArgs.Empty;
			if (ValueChanged != null) {
				ValueChanged(this, ea);
			}
		}

		private void ControlOnValueChanged(object obj, EventArgs ea) {
			PerformValueChanged();
		}

		public event EventHandler ValueChanged;

#endregion

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

#region Component Designer generated code

		private void InitializeComponent() {
			this.pAmount = new Panel();
			this.chbGrays = new CheckBox();
			this.pRadius = new Panel();
			this.pTreshold = new Panel();
			this.SuspendLayout();
			// 
			// pAmount
			// 
			this.pAmount.Location = new Point(8, 8);
			this.pAmount.Name = "pAmount";
			this.pAmount.Size = new Size(320, 20);
			this.pAmount.TabIndex = 0;
			// 
			// chbGrays
			// 
			this.chbGrays.FlatStyle = FlatStyle.System;
			this.chbGrays.Location = new Point(8, 88);
			this.chbGrays.Name = "chbGrays";
			this.chbGrays.Size = new Size(320, 24);
			this.chbGrays.TabIndex = 4;
			this.chbGrays.Text = "apply to grays";
			// 
			// pRadius
			// 
			this.pRadius.Location = new Point(8, 32);
			this.pRadius.Name = "pRadius";
			this.pRadius.Size = new Size(320, 20);
			this.pRadius.TabIndex = 5;
			// 
			// pTreshold
			// 
			this.pTreshold.Location = new Point(8, 56);
			this.pTreshold.Name = "pTreshold";
			this.pTreshold.Size = new Size(320, 20);
			this.pTreshold.TabIndex = 6;
			// 
			// UnsharpMaskCommandControl
			// 
			this.Controls.Add(this.pTreshold);
			this.Controls.Add(this.pRadius);
			this.Controls.Add(this.chbGrays);
			this.Controls.Add(this.pAmount);
			this.Name = "UnsharpMaskCommandControl";
			this.Size = new Size(336, 120);
			this.ResumeLayout(false);
		}

#endregion

	}

    #endregion

}
