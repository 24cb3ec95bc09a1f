using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Languages;
using WelmeRa.Controls;

namespace Jitter {
	/// <summary>
	/// Settings control of the jitter command: the maximum offset a pixel is taken from.
	/// </summary>
	public sealed class JitterCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {
		/// <summary>
		/// Largest offset offered by the control.
		/// </summary>
		private const int MAX_OFFSET = 100;

		private System.Windows.Forms.Panel pOffset;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private EventHandler ValueChangedObject;
		private JitterCommand cmd;
		private TrackBoxText tbtOffset;
		private bool updating;

		public ImageCommand Command {
			get {
				return cmd;
			}
		}

		public event EventHandler ValueChanged {
			add { ValueChangedObject += value; }
			remove { ValueChangedObject -= value; }
		}

		public JitterCommandControl(JitterCommand cmd, Language language) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;

			tbtOffset = new TrackBoxText("Offset", 0, MAX_OFFSET);
			tbtOffset.Dock = DockStyle.Fill;
			tbtOffset.Round = 0;
			tbtOffset.Parent = pOffset;

			language.Translate(this, Name);

			tbtOffset.ValueChanged += new EventHandler(TrackBoxTextOffsetOnValueChanged);

			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			tbtOffset.Value = Math.Min((int)cmd.Offset, MAX_OFFSET);
			updating = false;
		}

		public void RandomizeParams() {
			Random rand = new Random();

			updating = true;
			tbtOffset.Value = rand.Next(0, MAX_OFFSET + 1);
			updating = false;

			PerformValueChanged();
		}

		/// <summary>
		/// Copies the offset into the command and tells the host; skipped while the view is being
		/// filled.
		/// </summary>
		public void PerformValueChanged() {
			if(updating)
				return;

			cmd.Offset = (ushort)tbtOffset.Value;

			if(ValueChangedObject != null)
				ValueChangedObject(this, EventArgs.Empty);
		}

		private void TrackBoxTextOffsetOnValueChanged(object obj, EventArgs ea) {
			PerformValueChanged();
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.pOffset = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pOffset
			// 
			this.pOffset.Location = new System.Drawing.Point(8, 8);
			this.pOffset.Name = "pOffset";
			this.pOffset.Size = new System.Drawing.Size(344, 45);
			this.pOffset.TabIndex = 0;
			// 
			// JitterCommandControl
			// 
			this.Controls.Add(this.pOffset);
			this.Name = "JitterCommandControl";
			this.Size = new System.Drawing.Size(360, 64);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
