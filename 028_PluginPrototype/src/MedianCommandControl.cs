using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Languages;
using WelmeRa.Controls;

namespace PluginPrototype {
	/// <summary>
	/// Settings control of the median command: the edge length of the square window.
	/// </summary>
	public sealed class MedianCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {
		/// <summary>
		/// Window sizes offered: 3 by 3 up to 15 by 15 (225 samples per channel and pixel).
		/// </summary>
		private const int MIN_SIZE = 3;
		private const int MAX_SIZE = 15;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pSize;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private EventHandler ValueChangedObject;
		private MedianCommand cmd;
		private WelmeRa.Controls.NumberBox nbSize;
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

		public MedianCommandControl(MedianCommand cmd, Language language) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;

			nbSize = new WelmeRa.Controls.NumberBox();
			nbSize.Dock = DockStyle.Fill;
			nbSize.Minimum = MIN_SIZE;
			nbSize.Maximum = MAX_SIZE;
			nbSize.Parent = pSize;

			language.Translate(this, Name);

			nbSize.ValueChanged += new EventHandler(NumberBoxSizeOnValueChanged);

			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			nbSize.Value = Math.Min(Math.Max((int)cmd.Size, MIN_SIZE), MAX_SIZE);
			updating = false;
		}

		public void RandomizeParams() {
			Random rand = new Random();

			updating = true;
			nbSize.Value = rand.Next(MIN_SIZE, MAX_SIZE + 1);
			updating = false;

			PerformValueChanged();
		}

		/// <summary>
		/// Copies the window size into the command and tells the host; skipped while the view is
		/// being filled.
		/// </summary>
		public void PerformValueChanged() {
			if(updating)
				return;

			cmd.Size = (ushort)nbSize.Value;

			if(ValueChangedObject != null)
				ValueChangedObject(this, EventArgs.Empty);
		}

		private void NumberBoxSizeOnValueChanged(object obj, EventArgs ea) {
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
			this.label1 = new System.Windows.Forms.Label();
			this.pSize = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Window size:";
			// 
			// pSize
			// 
			this.pSize.Location = new System.Drawing.Point(112, 8);
			this.pSize.Name = "pSize";
			this.pSize.Size = new System.Drawing.Size(60, 20);
			this.pSize.TabIndex = 1;
			// 
			// MedianCommandControl
			// 
			this.Controls.Add(this.pSize);
			this.Controls.Add(this.label1);
			this.Name = "MedianCommandControl";
			this.Size = new System.Drawing.Size(176, 40);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
