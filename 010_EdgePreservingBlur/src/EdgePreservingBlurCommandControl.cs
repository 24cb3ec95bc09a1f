/*
 * A WinForms control that edits the radius and threshold of an EdgePreservingBlurCommand through
 * two TrackBoxText sliders. The constructor places the sliders in the designer panels, translates
 * the control, wires both sliders to one handler, and then loads the command's current values.
 * Slider changes are written back to the command and reported through ValueChanged. While
 * UpdateView is loading values, the updating flag blocks any write-back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using Languages;

namespace EdgePreservingBlur {
	public sealed class EdgePreservingBlurCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues {
		private System.Windows.Forms.GroupBox groupBox2;
		private EventHandler valueChanged;
		private System.Windows.Forms.Panel pTreshold;
		private System.Windows.Forms.Panel pRadius;
		private System.ComponentModel.Container components = null;
		
		private EdgePreservingBlurCommand cmd;
		private WelmeRa.Controls.TrackBoxText tbtRadius;
		private WelmeRa.Controls.TrackBoxText tbtTreshold;
		/// <summary>
		/// Set only inside UpdateView, so that slider changes caused by loading values are not
		/// written back to the command.
		/// </summary>
		private bool updating;
		public ImageCommand Command { get { return cmd; } }
		public event EventHandler ValueChanged { 
		  // Synchronized locks the instance, so adding and removing handlers from several threads
		  // cannot lose a subscription.
		  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { valueChanged += value; }
		  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { valueChanged -= value; }
		}
		
		public EdgePreservingBlurCommandControl(EdgePreservingBlurCommand cmd, Language language) {
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;
			
			tbtRadius=new TrackBoxText("Radius", 1.0, 11.0);
			tbtRadius.Dock = DockStyle.Fill;
			tbtRadius.Parent = pRadius;
			tbtRadius.Round = 2;
			
			tbtTreshold=new TrackBoxText("Treshold", 0.0, 255.0);
			tbtTreshold.Dock = DockStyle.Fill;
			tbtTreshold.Parent = pTreshold;
			tbtTreshold.Round = 0;
			
			language.Translate(this, Name);
			EventHandler eh = new EventHandler(ControlOnValueChanged);
			tbtRadius.ValueChanged += eh;
			tbtTreshold.ValueChanged+= eh;
			
			// Runs after the handler is attached, so the updating flag is what keeps this first
			// load from raising ValueChanged.
			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			tbtRadius.Value = cmd.Radius;
			tbtTreshold.Value=cmd.Treshold;
			updating = false;
		}

		public void RandomizeParams() {
			Random R = new Random();
			// Random.Next excludes its upper bound, so the radius gets a whole number from 1 to 10
			// and the threshold one from 0 to 254.
			tbtRadius.Value=R.Next(1, 11);
			tbtTreshold.Value=R.Next(0, 255);
		}

		public void PerformValueChanged() {
			if (updating) return;
			cmd.Radius=(float)tbtRadius.Value;
			cmd.Treshold=(ushort)tbtTreshold.Value;
			if (valueChanged != null) valueChanged(this, EventArgs.Empty);
		}

		private void ControlOnValueChanged(object obj, EventArgs ea) {
			PerformValueChanged();
		}
	

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pTreshold = new System.Windows.Forms.Panel();
			this.pRadius = new System.Windows.Forms.Panel();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pRadius);
			this.groupBox2.Controls.Add(this.pTreshold);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(288, 80);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options";
			// 
			// pTreshold
			// 
			this.pTreshold.Location = new System.Drawing.Point(16, 48);
			this.pTreshold.Name = "pTreshold";
			this.pTreshold.Size = new System.Drawing.Size(256, 20);
			this.pTreshold.TabIndex = 0;
			// 
			// pRadius
			// 
			this.pRadius.Location = new System.Drawing.Point(16, 24);
			this.pRadius.Name = "pRadius";
			this.pRadius.Size = new System.Drawing.Size(256, 20);
			this.pRadius.TabIndex = 1;
			// 
			// EdgePreservingBlurCommandControl
			// 
			this.Controls.Add(this.groupBox2);
			this.Name = "EdgePreservingBlurCommandControl";
			this.Size = new System.Drawing.Size(304, 96);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
