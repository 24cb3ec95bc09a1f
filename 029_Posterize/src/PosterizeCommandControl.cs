/*
 * A WinForms control that edits the level count of a posterize command through a number box
 * limited to 2 to 128. Edits in the box go through PerformValueChanged, which stores the value in
 * the command as a byte and then raises ValueChanged. UpdateView copies the command's value back
 * into the box.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using Languages;

namespace Posterize
{
	public sealed class PosterizeCommandControl : UserControl, IImageCommandControl, IImageCommandControlValues
	{
		private System.Windows.Forms.Panel pLevels;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;
		private EventHandler EventValueChanged;
		private PosterizeCommand cmd;
		private NumberBox nbLevels;
		/// <summary>
		/// True only while UpdateView writes into the box, so PerformValueChanged neither writes
		/// the value back nor raises the event.
		/// </summary>
		private bool updating;

		public PosterizeCommandControl(PosterizeCommand cmd, Language language)
		{
			InitializeComponent();
			this.cmd = cmd;
			this.Text = cmd.Text;

			nbLevels = new NumberBox();
			nbLevels.Dock = DockStyle.Fill;
			nbLevels.Minimum = 2;
			nbLevels.Maximum = 128;
			nbLevels.Parent = pLevels;
			
			language.Translate(this, this.Name);
			
			// Hook up events
			nbLevels.ValueChanged += new EventHandler(NumberBoxLevelsOnValueChanged);
		}

		public ImageCommand Command { get { return cmd; } }

		public void UpdateView()
		{
			updating = true;
			nbLevels.Value = cmd.Levels;
			updating = false;
		}

		public void RandomizeParams()
		{
			Random random = new Random();
			// Random.Next excludes its upper bound, so this picks 2 to 127.
			nbLevels.Value = random.Next(2, 128);
		}

		public event EventHandler ValueChanged
		{
			// Synchronized locks the instance, so concurrent subscribe and unsubscribe calls take
			// turns.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				EventValueChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				EventValueChanged -= value;
			}
		}

		public void PerformValueChanged()
		{
			if (updating)
				return;
			// The box's 2 to 128 range fits in a byte.
			cmd.Levels = (byte)nbLevels.Value;
			if (EventValueChanged != null)
				EventValueChanged(this, EventArgs.Empty);
		}

		private void NumberBoxLevelsOnValueChanged(object obj, EventArgs ea)
		{
			PerformValueChanged();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.pLevels = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pLevels
			// 
			this.pLevels.Location = new System.Drawing.Point(72, 8);
			this.pLevels.Name = "pLevels";
			this.pLevels.Size = new System.Drawing.Size(60, 20);
			this.pLevels.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Levels:";
			// 
			// PosterizeCommandControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pLevels);
			this.Name = "PosterizeCommandControl";
			this.Size = new System.Drawing.Size(136, 40);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
