/*
 * Edits the settings of a MotionBlurCommand: linear or radial type, a one-way flag, an angle and
 * radii. The constructor places an angle picker and three number boxes into designer panels,
 * translates the texts, wires each input's change to UpdateControls and then loads the command's
 * values through UpdateView. UpdateControls enables the options that fit the chosen type,
 * refreshes the angle label and calls PerformValueChanged, which copies every input back into the
 * command and raises ValueChanged. The updating flag blocks that copy while UpdateView is filling
 * the inputs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Languages;
using WelmeRa.Controls;

namespace MotionBlur {
	public sealed class MotionBlurCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbLinear;
		private System.Windows.Forms.CheckBox chbOneWay;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel pAngleCtrls;
		private System.Windows.Forms.Panel pAngle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lAngle;
		private System.Windows.Forms.Panel pRadiusCtrls;
		private System.Windows.Forms.Panel pRadiusMinMaxCtrls;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel pRadius;
		private System.Windows.Forms.Panel pRadiusMin;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel pRadiusMax;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.RadioButton rbRadial;
		///<summary>
		/// Required designer variable
		///</summary>
		private System.ComponentModel.Container components = null;

		public event EventHandler ValueChanged;

		private MotionBlurCommand cmd;
		private WelmeRa.Controls.AngleControl angleCtrl;
		private WelmeRa.Controls.NumberBox nbRadius;
		private WelmeRa.Controls.NumberBox nbRadiusMin;
		private WelmeRa.Controls.NumberBox nbRadiusMax;
		/// <summary>
		/// True only inside UpdateView, so partly loaded inputs never overwrite the command's
		/// remaining values.
		/// </summary>
		private bool updating = false;

		public ImageCommand Command {
			get { return cmd; }
		}

		/// <summary>
		/// InitializeComponent must run first because the created pickers are parented to its
		/// panels; all three radius boxes accept 1 to 1000.
		/// </summary>
		public MotionBlurCommandControl(MotionBlurCommand cmd, Language language) {
			InitializeComponent();
			this.cmd = cmd;
			this.Text = cmd.Text;

			angleCtrl = new AngleControl();
			angleCtrl.Dock = DockStyle.Fill;
			angleCtrl.Parent = pAngle;

			nbRadius = new WelmeRa.Controls.NumberBox();
			nbRadius.Dock = DockStyle.Fill;
			nbRadius.Parent = pRadius;
			nbRadius.Minimum = 1; nbRadius.Maximum = 1000;

			nbRadiusMin = new WelmeRa.Controls.NumberBox();
			nbRadiusMin.Dock = DockStyle.Fill;
			nbRadiusMin.Parent = pRadiusMin;
			nbRadiusMin.Minimum = 1; nbRadiusMin.Maximum = 1000;

			nbRadiusMax = new WelmeRa.Controls.NumberBox();
			nbRadiusMax.Dock = DockStyle.Fill;
			nbRadiusMax.Parent = pRadiusMax;
			nbRadiusMax.Minimum = 1; nbRadiusMax.Maximum = 1000;

			language.Translate(this, this.Name);

			EventHandler updateHandler = new EventHandler(UpdateControls);
			rbLinear.Click += updateHandler;
			chbOneWay.Click += updateHandler;
			rbRadial.Click += updateHandler;
			angleCtrl.AngleChanged += updateHandler;
			nbRadius.ValueChanged += updateHandler;
			nbRadiusMin.ValueChanged += updateHandler;
			nbRadiusMax.ValueChanged += updateHandler;

			// Runs after the handlers are wired, so the panel states and angle label are set from
			// the command's values.
			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			// Type 0 selects linear; any other value selects radial.
			if (cmd.Type == 0) rbLinear.Checked = true;
			else rbRadial.Checked = true;
			chbOneWay.Checked = cmd.OneWay;
			angleCtrl.Angle = cmd.Angle;
			nbRadius.Value = (int) cmd.Radius;
			nbRadiusMin.Value = (int) cmd.MinRadius;
			nbRadiusMax.Value = (int) cmd.MaxRadius;
			// Setting Checked in code does not raise Click, so the enabled states are refreshed
			// here; its PerformValueChanged call returns early because updating is still true.
			UpdateControls(this, EventArgs.Empty);
			updating = false;
		}

		public void RandomizeParams() {
			Random r = new Random();
			// Values 51 to 99 give linear, so linear comes up 49 times in 100.
			int type = r.Next(100);
			if (type > 50) rbLinear.Checked = true;
			else rbRadial.Checked = true;
			chbOneWay.Checked = r.Next(100) > 50;
			// NextDouble is in [0, 1), so the angle falls in [-π, 0) radians.
			angleCtrl.Angle = (r.NextDouble() - 1) * Math.PI;
			// The upper bound of Next is exclusive, so radii range from 1 to 999.
			nbRadius.Value = r.Next(nbRadius.Minimum, nbRadius.Maximum);
			nbRadiusMin.Value = r.Next(nbRadiusMin.Minimum, nbRadiusMin.Maximum);
			nbRadiusMax.Value = r.Next(nbRadiusMax.Minimum, nbRadiusMax.Maximum);
		}

		public void PerformValueChanged() {
			if (updating) return;
			// Stored back with the same mapping UpdateView reads: 0 for linear, 1 for radial.
			if (rbLinear.Checked) cmd.Type = 0;
			else cmd.Type = 1;
			cmd.OneWay = chbOneWay.Checked;
			cmd.Angle = angleCtrl.Angle;
			cmd.Radius = (uint) nbRadius.Value;
			cmd.MinRadius = (uint) nbRadiusMin.Value;
			cmd.MaxRadius = (uint) nbRadiusMax.Value;
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Linear enables the one-way box and the single radius; radial enables only the min and
		/// max radius panel.
		/// </summary>
		private void UpdateControls(object obj, EventArgs ea) {
			chbOneWay.Enabled = rbLinear.Checked;
			pRadiusCtrls.Enabled = rbLinear.Checked;
			pRadiusMinMaxCtrls.Enabled = !rbLinear.Checked;
			// Degrees are rounded to one decimal, so 12.345 shows as 12.3° and 45.04 as 45°.
			lAngle.Text = Convert.ToString(Math.Round(angleCtrl.AngleDegrees, 1)) + "\u00B0";
			PerformValueChanged();
		}

		///<summary>
		/// Clean up any resources being used.
		///</summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbRadial = new System.Windows.Forms.RadioButton();
			this.chbOneWay = new System.Windows.Forms.CheckBox();
			this.rbLinear = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pRadiusMinMaxCtrls = new System.Windows.Forms.Panel();
			this.pRadiusMax = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.pRadiusMin = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.pRadiusCtrls = new System.Windows.Forms.Panel();
			this.pRadius = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.pAngleCtrls = new System.Windows.Forms.Panel();
			this.lAngle = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pAngle = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.pRadiusMinMaxCtrls.SuspendLayout();
			this.pRadiusCtrls.SuspendLayout();
			this.pAngleCtrls.SuspendLayout();
			this.SuspendLayout();
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.rbRadial);
			this.groupBox1.Controls.Add(this.chbOneWay);
			this.groupBox1.Controls.Add(this.rbLinear);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(160, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Type";
			//
			// rbRadial
			//
			this.rbRadial.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbRadial.Location = new System.Drawing.Point(16, 80);
			this.rbRadial.Name = "rbRadial";
			this.rbRadial.Size = new System.Drawing.Size(136, 24);
			this.rbRadial.TabIndex = 2;
			this.rbRadial.Text = "radial";
			//
			// chbOneWay
			//
			this.chbOneWay.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbOneWay.Location = new System.Drawing.Point(32, 48);
			this.chbOneWay.Name = "chbOneWay";
			this.chbOneWay.Size = new System.Drawing.Size(120, 24);
			this.chbOneWay.TabIndex = 1;
			this.chbOneWay.Text = "one-way motion";
			//
			// rbLinear
			//
			this.rbLinear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbLinear.Location = new System.Drawing.Point(16, 24);
			this.rbLinear.Name = "rbLinear";
			this.rbLinear.Size = new System.Drawing.Size(136, 24);
			this.rbLinear.TabIndex = 0;
			this.rbLinear.Text = "linear";
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.pRadiusMinMaxCtrls);
			this.groupBox2.Controls.Add(this.pRadiusCtrls);
			this.groupBox2.Controls.Add(this.pAngleCtrls);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(176, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(256, 152);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options";
			//
			// pRadiusMinMaxCtrls
			//
			this.pRadiusMinMaxCtrls.Controls.Add(this.pRadiusMax);
			this.pRadiusMinMaxCtrls.Controls.Add(this.label5);
			this.pRadiusMinMaxCtrls.Controls.Add(this.pRadiusMin);
			this.pRadiusMinMaxCtrls.Controls.Add(this.label4);
			this.pRadiusMinMaxCtrls.Location = new System.Drawing.Point(96, 64);
			this.pRadiusMinMaxCtrls.Name = "pRadiusMinMaxCtrls";
			this.pRadiusMinMaxCtrls.Size = new System.Drawing.Size(144, 48);
			this.pRadiusMinMaxCtrls.TabIndex = 2;
			//
			// pRadiusMax
			//
			this.pRadiusMax.Location = new System.Drawing.Point(88, 24);
			this.pRadiusMax.Name = "pRadiusMax";
			this.pRadiusMax.Size = new System.Drawing.Size(50, 20);
			this.pRadiusMax.TabIndex = 5;
			//
			// label5
			//
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(0, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 23);
			this.label5.TabIndex = 4;
			this.label5.Text = "Max. radius:";
			//
			// pRadiusMin
			//
			this.pRadiusMin.Location = new System.Drawing.Point(88, 0);
			this.pRadiusMin.Name = "pRadiusMin";
			this.pRadiusMin.Size = new System.Drawing.Size(50, 20);
			this.pRadiusMin.TabIndex = 3;
			//
			// label4
			//
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(0, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 23);
			this.label4.TabIndex = 2;
			this.label4.Text = "Min. radius:";
			//
			// pRadiusCtrls
			//
			this.pRadiusCtrls.Controls.Add(this.pRadius);
			this.pRadiusCtrls.Controls.Add(this.label3);
			this.pRadiusCtrls.Location = new System.Drawing.Point(96, 24);
			this.pRadiusCtrls.Name = "pRadiusCtrls";
			this.pRadiusCtrls.Size = new System.Drawing.Size(144, 24);
			this.pRadiusCtrls.TabIndex = 1;
			//
			// pRadius
			//
			this.pRadius.Location = new System.Drawing.Point(88, 0);
			this.pRadius.Name = "pRadius";
			this.pRadius.Size = new System.Drawing.Size(50, 20);
			this.pRadius.TabIndex = 1;
			//
			// label3
			//
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(0, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 23);
			this.label3.TabIndex = 0;
			this.label3.Text = "Radius:";
			//
			// pAngleCtrls
			//
			this.pAngleCtrls.Controls.Add(this.lAngle);
			this.pAngleCtrls.Controls.Add(this.label1);
			this.pAngleCtrls.Controls.Add(this.pAngle);
			this.pAngleCtrls.Location = new System.Drawing.Point(16, 24);
			this.pAngleCtrls.Name = "pAngleCtrls";
			this.pAngleCtrls.Size = new System.Drawing.Size(64, 112);
			this.pAngleCtrls.TabIndex = 0;
			//
			// lAngle
			//
			this.lAngle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lAngle.Location = new System.Drawing.Point(0, 88);
			this.lAngle.Name = "lAngle";
			this.lAngle.Size = new System.Drawing.Size(64, 23);
			this.lAngle.TabIndex = 2;
			this.lAngle.Text = "lAngle";
			//
			// label1
			//
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Angle:";
			//
			// pAngle
			//
			this.pAngle.Location = new System.Drawing.Point(0, 24);
			this.pAngle.Name = "pAngle";
			this.pAngle.Size = new System.Drawing.Size(64, 64);
			this.pAngle.TabIndex = 0;
			//
			// MotionBlurCommandControl
			//
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "MotionBlurCommandControl";
			this.Size = new System.Drawing.Size(440, 168);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.pRadiusMinMaxCtrls.ResumeLayout(false);
			this.pRadiusCtrls.ResumeLayout(false);
			this.pAngleCtrls.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
