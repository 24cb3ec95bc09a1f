/*
 * A WinForms user control that edits the R, G and B offsets of an AdjustRGBImageCommand with three
 * track boxes, each ranging from -255 to 255. Values move in both directions. UpdateView copies
 * the command's values into the track boxes while the updating flag is set, so the boxes' change
 * events do not write back. A change made by the user goes from TrackBoxOnValueChanged to
 * PerformValueChanged, which rounds the track values into the command and raises ValueChanged.
 * ColorPicked and RandomizeParams set the command first, then call UpdateView, and only then
 * PerformValueChanged, because PerformValueChanged reads the track boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Languages;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	public sealed class AdjustRGBImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues, IImageCommandControlColorPick
	{
		private Panel pR;
		private Panel pG;
		private Panel pB;
		
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Backing delegate for the ValueChanged event.
		/// </summary>
		event EventHandler ev;

		private WelmeRa.Controls.TrackBox tbR;
		private WelmeRa.Controls.TrackBox tbG;
		private WelmeRa.Controls.TrackBox tbB;
		
		private AdjustRGBImageCommand cmd;
		
		/// <summary>
		/// True only while UpdateView writes the track boxes. It stops their ValueChanged events
		/// from feeding back into the command.
		/// </summary>
		private bool updating;

		#region Properties
		public ImageCommand Command
		{
			get
			{
				return this.cmd;
			}
		}

		public bool AllowColorPick
		{
			get
			{
				return true;
			}
		}
		#endregion Properties

		public event EventHandler ValueChanged
		{
			add
			{
				this.ev += value;
			}
			remove
			{
				this.ev -= value;
			}
		}

		public AdjustRGBImageCommandControl(AdjustRGBImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;
			
			this.tbR = new TrackBox();
			this.tbR.DisplayMode = TrackBoxDisplayMode.None;
			this.tbR.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbR.Parent = this.pR;
			this.tbR.Minimum = -255;
			this.tbR.Maximum = 255;
			this.tbR.Round = 0;

			this.tbG = new TrackBox();
			this.tbG.DisplayMode = TrackBoxDisplayMode.None;
			this.tbG.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbG.Parent = this.pG;
			this.tbG.Minimum = -255;
			this.tbG.Maximum = 255;
			this.tbG.Round = 0;
			
			this.tbB = new TrackBox();
			this.tbB.DisplayMode = TrackBoxDisplayMode.None;
			this.tbB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbB.Parent = this.pB;
			this.tbB.Minimum = -255;
			this.tbB.Maximum = 255;
			this.tbB.Round = 0;
			
			MainClass.Language.Translate(this, this.Name);

			EventHandler a = new EventHandler(this.TrackBoxOnValueChanged);

			this.tbR.ValueChanged += a;
			this.tbG.ValueChanged += a;
			this.tbB.ValueChanged += a;
		}
		
		public void UpdateView()
		{
			this.updating = true;

			this.tbR.Value = cmd.R;
			this.tbG.Value = cmd.G;
			this.tbB.Value = cmd.B;
			
			this.updating = false;
		}
		
		public void ColorPicked(Color color)
		{
			// A picked colour becomes an offset centred on 128. A red of 200 gives 72 and a red of
			// 0 gives -128, so picked offsets span -128 to 127.
			cmd.R = (short)(color.R - 128);
			cmd.G = (short)(color.G - 128);
			cmd.B = (short)(color.B - 128);
			
			UpdateView();
			PerformValueChanged();
		}
		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// The upper bound of Random.Next is exclusive, so each offset falls between -255 and
			// 254.
			cmd.R = (short)rnd.Next(-255, 255);
			cmd.G = (short)rnd.Next(-255, 255);
			cmd.B = (short)rnd.Next(-255, 255);

			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// Overwrites the command from the track boxes, so any caller must have pushed its
			// values into the boxes first.
			cmd.R = (short)Math.Round(this.tbR.Value);
			cmd.G = (short)Math.Round(this.tbG.Value);
			cmd.B = (short)Math.Round(this.tbB.Value);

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
			this.pR = new System.Windows.Forms.Panel();
			this.pG = new System.Windows.Forms.Panel();
			this.pB = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pR
			// 
			this.pR.Location = new System.Drawing.Point(72, 8);
			this.pR.Name = "pR";
			this.pR.Size = new System.Drawing.Size(320, 20);
			this.pR.TabIndex = 0;
			// 
			// pG
			// 
			this.pG.Location = new System.Drawing.Point(72, 32);
			this.pG.Name = "pG";
			this.pG.Size = new System.Drawing.Size(320, 20);
			this.pG.TabIndex = 1;
			// 
			// pB
			// 
			this.pB.Location = new System.Drawing.Point(72, 56);
			this.pB.Name = "pB";
			this.pB.Size = new System.Drawing.Size(320, 20);
			this.pB.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Red:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 4;
			this.label2.Text = "Green:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 23);
			this.label3.TabIndex = 5;
			this.label3.Text = "Blue:";
			// 
			// AdjustRGBImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.label3,
					this.label2,
					this.label1,
					this.pB,
					this.pG,
					this.pR});
			this.Name = "AdjustRGBImageCommandControl";
			this.Size = new System.Drawing.Size(400, 88);
			this.ResumeLayout(false);

		}
	}
}
