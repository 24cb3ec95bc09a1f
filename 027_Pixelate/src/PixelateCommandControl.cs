/*
 * Provides the settings panel for a pixelate command: pixel width and height boxes limited to 1
 * through UInt16.MaxValue, plus a square-pixels check box. UpdateView copies the command's values
 * into the controls, and PerformValueChanged writes them back and raises ValueChanged. The shared
 * updating flag stops programmatic changes from being written back or echoed. With square checked,
 * editing either box copies its value into the other.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Languages;
using WelmeRa.Controls;
using System.Resources;

namespace Pixelate {
	/// <summary>
	/// Summary description for CommandControl.
	/// </summary>
	public sealed class PixelateCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {
		private System.Windows.Forms.CheckBox chbSquare;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pWidth;
		private System.Windows.Forms.Panel pHeight;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Backing delegate for the ValueChanged event, null until a handler is added.
		/// </summary>
		private EventHandler ValueChangedObject;
		private PixelateCommand cmd;
		private WelmeRa.Controls.NumberBox nbWidth;
		private WelmeRa.Controls.NumberBox nbHeight;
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

		/// <summary>
		/// Handlers are attached before UpdateView, so the updating flag is what keeps the initial
		/// fill from being written back to the command.
		/// </summary>
		public PixelateCommandControl(PixelateCommand cmd, Language language) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;

			nbWidth = new WelmeRa.Controls.NumberBox();
			nbWidth.Dock = DockStyle.Fill;
			nbWidth.Minimum = 1;
			nbWidth.Maximum = UInt16.MaxValue;
			nbWidth.Parent = pWidth;

			nbHeight = new WelmeRa.Controls.NumberBox();
			nbHeight.Dock = DockStyle.Fill;
			nbHeight.Minimum = 1;
			nbHeight.Maximum = UInt16.MaxValue;
			nbHeight.Parent = pHeight;

			language.Translate(this, Name);

			EventHandler ehValueChanged = new EventHandler(NumberBoxOnValueChanged);
			nbWidth.ValueChanged += ehValueChanged;
			nbHeight.ValueChanged += ehValueChanged;
			chbSquare.Click += new EventHandler(CheckBoxSquareOnClick);

			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			nbWidth.Value = cmd.Width;
			nbHeight.Value = cmd.Height;
			chbSquare.Checked = cmd.Square;
			updating = false;
		}		

		public void RandomizeParams() {
			Random rand = new Random();

			updating = true;
			// Random.Next excludes its upper bound, so values fall between 1 and 65534.
			nbWidth.Value = rand.Next(nbWidth.Minimum, nbWidth.Maximum);
			nbHeight.Value = rand.Next(nbHeight.Minimum, nbHeight.Maximum);
			updating = false;

			PerformValueChanged();
		}

		public void PerformValueChanged() {
			if(updating)
				return;			
			
			// The casts cannot overflow because both boxes are capped at UInt16.MaxValue.
			cmd.Width = (ushort)nbWidth.Value;
			cmd.Height = (ushort)nbHeight.Value;
			cmd.Square = chbSquare.Checked;

			if(ValueChangedObject != null)
				ValueChangedObject(this, EventArgs.Empty);
		}

		private void NumberBoxOnValueChanged(object obj, EventArgs ea) {
			if(updating)
				return;
			// Set while mirroring so the change to the other box does not re-enter this handler;
			// with square checked, typing 8 for width makes height 8.
			updating = true;
			if(chbSquare.Checked) {
				if(obj.Equals(nbWidth))
					nbHeight.Value = nbWidth.Value;
				else
					nbWidth.Value = nbHeight.Value;
			}
			updating = false;

			PerformValueChanged();
		}

		private void CheckBoxSquareOnClick(object obj, EventArgs ea) {
			// Checking square makes height equal the current width, so 4 by 9 becomes 4 by 4.
			if(chbSquare.Checked)
				nbHeight.Value = nbWidth.Value;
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
			this.chbSquare = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pWidth = new System.Windows.Forms.Panel();
			this.pHeight = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// chbSquare
			// 
			this.chbSquare.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSquare.Location = new System.Drawing.Point(8, 64);
			this.chbSquare.Name = "chbSquare";
			this.chbSquare.Size = new System.Drawing.Size(160, 24);
			this.chbSquare.TabIndex = 0;
			this.chbSquare.Text = "square pixels";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Pixel width:";
			// 
			// pWidth
			// 
			this.pWidth.Location = new System.Drawing.Point(112, 8);
			this.pWidth.Name = "pWidth";
			this.pWidth.Size = new System.Drawing.Size(60, 20);
			this.pWidth.TabIndex = 2;
			// 
			// pHeight
			// 
			this.pHeight.Location = new System.Drawing.Point(112, 32);
			this.pHeight.Name = "pHeight";
			this.pHeight.Size = new System.Drawing.Size(60, 20);
			this.pHeight.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Pixel height:";
			// 
			// PixelateCommandControl
			// 
			this.Controls.Add(this.pHeight);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pWidth);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chbSquare);
			this.Name = "PixelateCommandControl";
			this.Size = new System.Drawing.Size(176, 96);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
