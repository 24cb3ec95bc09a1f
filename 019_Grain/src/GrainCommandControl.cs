/*
 * Edits a GrainCommand through a WinForms panel that holds an amount track box, a size number box
 * and a lightness check box. The constructor places the two custom inputs into designer panels,
 * loads the command's current values and routes every input change to PerformValueChanged.
 * PerformValueChanged copies all three values back into the command and raises ValueChanged. The
 * updating flag keeps programmatic loads from writing back partial values.
 */
using System;
using CommandInterface;
using System.Windows.Forms;
using System.Drawing;
using Languages;
using WelmeRa.Controls;


namespace Grain
{
	/// <summary>
	/// Summary description for GrainCommandControl.
	/// </summary>
	public sealed class GrainCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues
	{

		private System.Windows.Forms.Panel pAmount;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chbLightness;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        public event EventHandler ValueChanged;
        private GrainCommand cmd;
        private TrackBoxText tbtAmount;
        private NumberBox nbSize;
        /// <summary>
        /// Set while UpdateView or RandomizeParams assign control values, so the ValueChanged
        /// handlers they trigger return early instead of copying half-loaded values into cmd.
        /// </summary>
        private bool updating = false;

        #region IImageCommandControl Member

        public ImageCommand Command
        {
            get
            {
                return cmd;
            }
        }

        #endregion

        public GrainCommandControl(GrainCommand cmd, Language language)
		{
			InitializeComponent();
            this.cmd = cmd;
            this.Text = cmd.Text;
            tbtAmount = new TrackBoxText("Amount", 1, 100);
            tbtAmount.Dock = System.Windows.Forms.DockStyle.Fill;
            tbtAmount.Parent = pAmount;
            tbtAmount.Round = 0;
            nbSize = new NumberBox();
            nbSize.Dock = System.Windows.Forms.DockStyle.Fill;
            nbSize.Minimum = 1;
            // These bounds keep the value within the ushort range that PerformValueChanged casts
            // it to.
            nbSize.Maximum = 65535;
            nbSize.Parent = pSize;
            language.Translate(this, this.Name);

            EventHandler handler = new EventHandler(ControlOnValueChanged);
            tbtAmount.ValueChanged += handler;
            nbSize.ValueChanged += handler;
            // Click fires only on user interaction, not when UpdateView sets Checked, so loading
            // the check box never writes back.
            chbLightness.Click += handler;
            // Runs after the handlers are attached; the updating flag stops them from echoing the
            // loaded values back into cmd.
            UpdateView();
		}

        public void UpdateView()
        {
            updating = true;
            tbtAmount.Value = cmd.Amount;
            nbSize.Value = cmd.Size;
            chbLightness.Checked = cmd.Lightness;
            updating = false;
        }

		public void RandomizeParams()
		{
			Random random = new Random();
			updating = true;
			// Next's upper bound is exclusive, so amount falls in 1..99 and size in 1..65534;
			// lightness is left unchanged.
			tbtAmount.Value = random.Next(1, 100);
			nbSize.Value = random.Next(1, 65535);
            updating = false;
            // Called after updating is cleared, so the command is updated and the event raised
            // once rather than per control.
            PerformValueChanged();
		}

        public void PerformValueChanged()
        {
            if (updating) return;
            cmd.Amount = (ushort)tbtAmount.Value;
            cmd.Size = (ushort)nbSize.Value;
            cmd.Lightness = chbLightness.Checked;
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        private void ControlOnValueChanged(object obj, EventArgs ea)
        {
            PerformValueChanged();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pAmount = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pSize = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.chbLightness = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // pAmount
            // 
            this.pAmount.Location = new System.Drawing.Point(8, 8);
            this.pAmount.Name = "pAmount";
            this.pAmount.Size = new System.Drawing.Size(320, 20);
            this.pAmount.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(8, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Size:";
            // 
            // pSize
            // 
            this.pSize.Location = new System.Drawing.Point(80, 40);
            this.pSize.Name = "pSize";
            this.pSize.Size = new System.Drawing.Size(60, 20);
            this.pSize.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(144, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = "pixels";
            // 
            // chbLightness
            // 
            this.chbLightness.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbLightness.Location = new System.Drawing.Point(8, 64);
            this.chbLightness.Name = "chbLightness";
            this.chbLightness.Size = new System.Drawing.Size(320, 24);
            this.chbLightness.TabIndex = 4;
            this.chbLightness.Text = "lightness only";
            // 
            // GrainCommandControl
            // 
            this.Controls.Add(this.chbLightness);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pSize);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pAmount);
            this.Name = "GrainCommandControl";
            this.Size = new System.Drawing.Size(336, 96);
            this.ResumeLayout(false);
        }
		#endregion
	}
}
