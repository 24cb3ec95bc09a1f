/*
 * The constructor fills the function list from the ImageFunction names and puts a TrackBoxText
 * slider for the weight on a panel. It attaches the change handlers and then selects the command's
 * values through UpdateView. Any edit copies both controls into the command, and the weight panel
 * is enabled only while Average is chosen. RandomizeParams picks a random function and weight,
 * shows them, and then reuses the same path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Chooses the function of an ArithmeticImageCommand and, for Average, the weight of the second
	/// image in percent. Each edit is written back to the command before ValueChanged is raised.
	/// </summary>
	public sealed class ArithmeticImageCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbFunction;
		private System.Windows.Forms.Panel pWeight;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This delegate backs ValueChanged. It stays null while nothing is subscribed.
		/// </summary>
		event EventHandler ev;

		private TrackBoxText tbtWeight;

		private ArithmeticImageCommand cmd;

		/// <summary>
		/// Set while the controls are filled from the command, so their change events are not
		/// echoed back.
		/// </summary>
		private bool updating;

		public ImageCommand Command
		{
			get { return this.cmd; }
		}

		public event EventHandler ValueChanged
		{
			add { this.ev += value; }
			remove { this.ev -= value; }
		}

		public ArithmeticImageCommandControl(ArithmeticImageCommand cmd)
		{
			this.InitializeComponent();
			this.cmd = cmd;

			this.Text = cmd.Text;

			// The items follow the order of ImageFunction, so the index is the function.
			this.cbFunction.Items.AddRange(Enum.GetNames(typeof(ImageFunction)));

			// The weight slider runs from 0 to 100 in whole steps, matching the ushort the command
			// stores.
			this.tbtWeight = new TrackBoxText("Weight", 0, 100);
			this.tbtWeight.Round = 0;
			this.tbtWeight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbtWeight.Parent = this.pWeight;

			MainClass.Language.Translate(this, this.Name);

			// The handlers are attached only after the items are added and the form is translated,
			// so changes made during setup do not reach the command.
			this.cbFunction.SelectedIndexChanged += new EventHandler(this.ControlOnValueChanged);
			this.tbtWeight.ValueChanged += new EventHandler(this.ControlOnValueChanged);

			this.UpdateView();
		}

		public void UpdateView()
		{
			this.updating = true;

			this.cbFunction.SelectedIndex = (int)cmd.Function;
			this.tbtWeight.Value = cmd.Weight;
			// The panel holding the weight slider is enabled only while the function is Average.
			this.pWeight.Enabled = cmd.Function == ImageFunction.Average;

			this.updating = false;
		}

		public void RandomizeParams()
		{
			Random rnd = new System.Random();

			// Next(count) gives 0 to count - 1, so any listed function can come up. Next(0, 101)
			// gives a weight from 0 to 100.
			cmd.Function = (ImageFunction)rnd.Next(this.cbFunction.Items.Count);
			cmd.Weight = (ushort)rnd.Next(0, 101);

			UpdateView();
			PerformValueChanged();
		}

		public void PerformValueChanged()
		{
			// Math.Max turns a SelectedIndex of -1 (no selection) into 0, the first function.
			cmd.Function = (ImageFunction)Math.Max(this.cbFunction.SelectedIndex, 0);
			// The slider value is rounded half to even, so 33.4 becomes 33 and 32.5 becomes 32.
			cmd.Weight = (ushort)Math.Round(this.tbtWeight.Value);
			// The enabled state is updated here too, so choosing a function in the list changes it
			// at once.
			this.pWeight.Enabled = cmd.Function == ImageFunction.Average;

			if (this.ev != null)
				this.ev(this, EventArgs.Empty);
		}

		private void ControlOnValueChanged(object obj, EventArgs ea)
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
			this.label1 = new System.Windows.Forms.Label();
			this.cbFunction = new System.Windows.Forms.ComboBox();
			this.pWeight = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Function:";
			// 
			// cbFunction
			// 
			this.cbFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFunction.Location = new System.Drawing.Point(88, 8);
			this.cbFunction.Name = "cbFunction";
			this.cbFunction.Size = new System.Drawing.Size(304, 21);
			this.cbFunction.TabIndex = 1;
			// 
			// pWeight
			// 
			this.pWeight.Location = new System.Drawing.Point(8, 40);
			this.pWeight.Name = "pWeight";
			this.pWeight.Size = new System.Drawing.Size(384, 20);
			this.pWeight.TabIndex = 2;
			// 
			// ArithmeticImageCommandControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
					this.pWeight,
					this.cbFunction,
					this.label1});
			this.Name = "ArithmeticImageCommandControl";
			this.Size = new System.Drawing.Size(400, 72);
			this.ResumeLayout(false);

		}
	}
}
