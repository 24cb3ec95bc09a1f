/*
 * Edits an OptimizerImageCommand through a quality track box and a keep-EXIF check box, and shows
 * the input and output byte sizes reported when the optimizer job finishes. The constructor builds
 * the layout, subscribes to the job and to both inputs, then loads the command's values with
 * UpdateView. Both input handlers go through PerformValueChanged, which writes the two values back
 * into the command before raising ValueChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using CommandInterface;
using ViewerControls;
using WelmeRa;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	public sealed class OptimizerImageCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues
	{
		 // Required designer variable.
		private Panel pQuality;
		private System.Windows.Forms.CheckBox chbKeepExif;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lInput;
		private System.Windows.Forms.Label lOutput;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Backing delegate for ValueChanged; the accessors are synchronized, so adding and
		/// removing handlers lock on this control instance.
		/// </summary>
		private EventHandler bc;
		private OptimizerImageCommand cmd;

		private TrackBoxText tbtQuality;

		public ImageCommand Command
		{
			get
			{ return cmd; }
		}

		public event EventHandler ValueChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add    { bc += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bc -= value; }
		}

		public OptimizerImageCommandControl(OptimizerImageCommand cmd, OptimizerJob optimizerJob)
		{
			InitializeComponent();
			this.cmd = cmd;
			Text = "Image Optimizer";

			tbtQuality = new TrackBoxText("Quality", 0, 99);
			tbtQuality.Dock = DockStyle.Fill;
			tbtQuality.Round = 0;
			tbtQuality.Parent = pQuality;

			MainClass.Language.Translate(this, Name);

			optimizerJob.JobFinished += new OptimizerJobFinishedDelegate(OptimizerJobOnFinished);

			tbtQuality.ValueChanged += new EventHandler(TrackBoxTextQualityOnValueChanged);
			chbKeepExif.Click += new EventHandler(CheckBoxKeepExifOnClick);

			// Handlers are attached before this call, so any change event raised while loading the
			// command's values also passes through PerformValueChanged.
			UpdateView();
		}

		public void UpdateView()
		{
			tbtQuality.Value   = (double)cmd.Quality;
			chbKeepExif.Checked = cmd.KeepExif;
		}

		public void RandomizeParams()
		{
			Random r = new Random();
			// Random.Next excludes its upper bound, so this picks a quality from 0 to 98.
			tbtQuality.Value = r.Next(0, 99);
		}

		/// <summary>
		/// The command is updated before listeners are notified, so handlers read the new Quality
		/// and KeepExif; the track box's double is truncated when cast to long.
		/// </summary>
		public void PerformValueChanged()
		{
			// input values
			cmd.Quality = (long)tbtQuality.Value;
			cmd.KeepExif = chbKeepExif.Checked;
			// eventing
			if (bc != null)
				bc(this, EventArgs.Empty);
		}

		// ======================================================= Private

		private void OptimizerJobOnFinished(long inputSize, long outputSize)
		{
			SetSizeText(lInput, inputSize);
			SetSizeText(lOutput, outputSize);
		}

		// Events
		private void TrackBoxTextQualityOnValueChanged(object obj, EventArgs ea)
		{
			PerformValueChanged();
		}

		private void CheckBoxKeepExifOnClick(object obj, EventArgs ea)
		{
			PerformValueChanged();
		}

		// Update size on screen
		private void SetSizeText(Label label, long size)
		{
			// Zero or negative sizes show a dash; otherwise, for 2048, the text is the RawSize
			// result followed by " (2048 B)".
			if (size <= 0)
			{
				label.Text = "-";
				return;
			}
			label.Text = RawSize.GetRawSize(size) + " (" + size.ToString() + " B)";
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{ components.Dispose(); }
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			pQuality = new Panel();
			chbKeepExif = new CheckBox();
			label1 = new Label();
			lInput = new Label();
			lOutput = new Label();
			label3 = new Label();
			SuspendLayout();
			// 
			// pQuality
			// 
			pQuality.Location = new Point(8, 8);
			pQuality.Name = "pQuality";
			pQuality.Size = new Size(384, 20);
			pQuality.TabIndex = 0;
			// 
			// chbKeepExif
			// 
			chbKeepExif.FlatStyle = FlatStyle.System;
			chbKeepExif.Location = new Point(8, 40);
			chbKeepExif.Name = "chbKeepExif";
			chbKeepExif.Size = new Size(384, 24);
			chbKeepExif.TabIndex = 2;
			chbKeepExif.Text = "keep EXIF tags";
			// 
			// label1
			// 
			label1.FlatStyle = FlatStyle.System;
			label1.Location = new Point(8, 72);
			label1.Name = "label1";
			label1.Size = new Size(88, 23);
			label1.TabIndex = 3;
			label1.Text = "Input size:";
			// 
			// lInput
			// 
			lInput.FlatStyle = FlatStyle.System;
			lInput.Location = new Point(104, 72);
			lInput.Name = "lInput";
			lInput.Size = new Size(288, 23);
			lInput.TabIndex = 4;
			// 
			// lOutput
			// 
			lOutput.FlatStyle = FlatStyle.System;
			lOutput.Location = new Point(104, 96);
			lOutput.Name = "lOutput";
			lOutput.Size = new Size(288, 23);
			lOutput.TabIndex = 6;
			// 
			// label3
			// 
			label3.FlatStyle = FlatStyle.System;
			label3.Location = new Point(8, 96);
			label3.Name = "label3";
			label3.Size = new Size(88, 23);
			label3.TabIndex = 5;
			label3.Text = "Output size:";
			// 
			// OptimizerImageCommandControl
			// 
			Controls.Add(lOutput);
			Controls.Add(label3);
			Controls.Add(lInput);
			Controls.Add(label1);
			Controls.Add(chbKeepExif);
			Controls.Add(pQuality);
			Name = "OptimizerImageCommandControl";
			Size = new Size(400, 128);
			ResumeLayout(false);
		}
	}
}
