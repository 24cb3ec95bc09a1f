/*
 * Edits a SharpenCommand's single Grays flag through one check box. The constructor builds and
 * translates the controls, then loads the command's current value via UpdateView. A user click
 * runs PerformValueChanged, which writes the box's state back into the command and raises
 * ValueChanged. RandomizeParams follows the same path with a random value.
 */
using Languages;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sharpen {
	public sealed class SharpenCommandControl : UserControl, CommandInterface.IImageCommandControl, CommandInterface.IImageCommandControlValues {
		private System.Windows.Forms.CheckBox chbGrays;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		
		public CommandInterface.ImageCommand Command { get { return cmd; } }

		private event System.EventHandler c;
		public event System.EventHandler ValueChanged {
			add {
				lock(this) { c += value; }
			}
			remove {
				lock(this) { c -= value; }
			}
		}
		
		public SharpenCommandControl(SharpenCommand cmd, Language language) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;
			// Runs after InitializeComponent, so the check box exists and Name is already set when
			// the translation runs.
			language.Translate(this, Name);
			chbGrays.Click += new System.EventHandler(CheckBoxGraysOnClick);
			UpdateView();
		}
		private bool updating;
		private SharpenCommand cmd;
		public void UpdateView() {
			updating = true;
			chbGrays.Checked = cmd.Grays;
			updating = false;
		}
		public void RandomizeParams() {
			Random r = new Random();
			// Next(100) gives 0 to 99, so only 51 through 99, 49 of the 100 values, check the box.
			chbGrays.Checked = r.Next(100) > 50;
			PerformValueChanged();
		}
		public void PerformValueChanged() {
			// While UpdateView is loading, this returns without touching the command or raising
			// the event.
			if(updating) return;
			cmd.Grays = chbGrays.Checked;
			if(c != null) c(this, EventArgs.Empty);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if (components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows.Forms Designer generated
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.chbGrays = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chbGrays
			// 
			this.chbGrays.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbGrays.Location = new System.Drawing.Point(8, 8);
			this.chbGrays.Name = "chbGrays";
			this.chbGrays.Size = new System.Drawing.Size(160, 24);
			this.chbGrays.TabIndex = 0;
			this.chbGrays.Text = "apply to grays";
			// 
			// SharpenCommandControl
			// 
			this.Controls.Add(this.chbGrays);
			this.Name = "SharpenCommandControl";
			this.Size = new System.Drawing.Size(176, 40);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
		private void CheckBoxGraysOnClick(object obj, EventArgs ea) {
			PerformValueChanged();
		}
	}
}
