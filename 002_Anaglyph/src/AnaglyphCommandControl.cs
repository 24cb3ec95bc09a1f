using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommandInterface;
using Languages;

namespace Anaglyph {
	/// <summary>
	/// Settings control of the anaglyph command: chooses the colour mode (type 1 to 5) that
	/// AnaglyphJob knows. The list holds the modes in type order, so item i is type i + 1.
	/// </summary>
	public sealed class AnaglyphCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbType;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private EventHandler ValueChangedObject;
		private AnaglyphCommand cmd;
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

		public AnaglyphCommandControl(AnaglyphCommand cmd, Language language) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;
			Text = cmd.Text;

			language.Translate(this, Name);

			cbType.SelectedIndexChanged += new EventHandler(ComboBoxTypeOnSelectedIndexChanged);

			UpdateView();
		}

		public void UpdateView() {
			updating = true;
			// Types outside 1 to 4 are the red/blue mode in the job, the last item.
			if(cmd.Type >= 1 && cmd.Type <= 4)
				cbType.SelectedIndex = cmd.Type - 1;
			else
				cbType.SelectedIndex = cbType.Items.Count - 1;
			updating = false;
		}

		public void RandomizeParams() {
			Random rand = new Random();

			updating = true;
			cbType.SelectedIndex = rand.Next(0, cbType.Items.Count);
			updating = false;

			PerformValueChanged();
		}

		/// <summary>
		/// Copies the chosen mode into the command and tells the host; skipped while the view is
		/// being filled.
		/// </summary>
		public void PerformValueChanged() {
			if(updating)
				return;

			cmd.Type = (ushort)(cbType.SelectedIndex + 1);

			if(ValueChangedObject != null)
				ValueChangedObject(this, EventArgs.Empty);
		}

		private void ComboBoxTypeOnSelectedIndexChanged(object obj, EventArgs ea) {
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
			this.cbType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Type:";
			// 
			// cbType
			// 
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Items.AddRange(new object[] {
				"gray (red/cyan)",
				"color (red/cyan)",
				"half color (red/cyan)",
				"optimized (red/cyan)",
				"gray (red/blue)"});
			this.cbType.Location = new System.Drawing.Point(112, 8);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(160, 21);
			this.cbType.TabIndex = 1;
			// 
			// AnaglyphCommandControl
			// 
			this.Controls.Add(this.cbType);
			this.Controls.Add(this.label1);
			this.Name = "AnaglyphCommandControl";
			this.Size = new System.Drawing.Size(280, 40);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
