/*
 * A Windows Forms control that edits a lens-correction command's Amount and HighQuality settings.
 * The constructor builds the layout, docks a -100..100 track box into a panel, translates the
 * control, wires both inputs to one handler and then loads the command's current values.
 * UpdateView pushes command values into the inputs while the updating flag is set, so
 * PerformValueChanged ignores any change events raised meanwhile. User edits go through
 * PerformValueChanged, which writes the values into the command and raises ValueChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LensCorrection
{
	public sealed class LensCorrectionCommandControl : System.Windows.Forms.UserControl, CommandInterface.IImageCommandControl, CommandInterface.IImageCommandControlValues
	{
		#region IImageCommandControlValues Members
		private Panel pAmount;
		private CheckBox chbHighQuality;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Backing delegate for ValueChanged; the synchronized accessors lock on this instance
		/// while adding or removing handlers.
		/// </summary>
		private EventHandler EventValueChanged;

		public event EventHandler ValueChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				EventValueChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				EventValueChanged -= value;
			}
		}

		#endregion
		public LensCorrectionCommandControl(LensCorrectionCommand cmd, Languages.Language language) : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.cmd = cmd;
			this.Text = cmd.Text;

			tbtAmount = new WelmeRa.Controls.TrackBoxText("Amount", -100, 100);
			tbtAmount.Dock = DockStyle.Fill;
			tbtAmount.Parent = pAmount;
			tbtAmount.Round = 3;

			language.Translate(this, Name);

			EventHandler eventHandler = new EventHandler(ControlOnValueChanged);
			tbtAmount.ValueChanged += eventHandler;
			// Click fires when the user toggles the box, not when Checked is set in code as
			// UpdateView and RandomizeParams do.
			chbHighQuality.Click +=eventHandler;

			// Runs after wiring, so only the updating flag stops this initial load from writing
			// back into the command.
			UpdateView();
		}

		#region IImageCommandControl Members

		public CommandInterface.ImageCommand Command
		{
			get
			{
				return cmd;
			}
		}

		#endregion


		private LensCorrectionCommand cmd;

		#region IImageCommandControlValues Members

		private WelmeRa.Controls.TrackBoxText tbtAmount;
		private bool updating;

		public void UpdateView()
		{
			updating = true;
			tbtAmount.Value = cmd.Amount;
			chbHighQuality.Checked = cmd.HighQuality;
			updating = false;

		}


		public void RandomizeParams()
		{
			Random r=new Random();
			// The upper bound is exclusive, giving -100..99; Next(100)>50 is true for 49 of its
			// 100 values.
			tbtAmount.Value=r.Next(-100,100);
			chbHighQuality.Checked=r.Next(100)>50;
		}


		public void PerformValueChanged()
		{
			if (updating)
				return;
			// The track box range -100..100 fits in a short.
			cmd.Amount = (short) tbtAmount.Value;
			cmd.HighQuality = chbHighQuality.Checked;

			if (EventValueChanged != null)
			{
				EventValueChanged(this, EventArgs.Empty);
			}
		}


		private void ControlOnValueChanged(object obj, EventArgs ea)
		{
			PerformValueChanged();
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur de composants

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pAmount = new System.Windows.Forms.Panel();
			this.chbHighQuality = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// pAmount
			// 
			this.pAmount.Location = new System.Drawing.Point(8, 8);
			this.pAmount.Name = "pAmount";
			this.pAmount.Size = new System.Drawing.Size(320, 20);
			this.pAmount.TabIndex = 0;
			// 
			// chbHighQuality
			// 
			this.chbHighQuality.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbHighQuality.Location = new System.Drawing.Point(8, 40);
			this.chbHighQuality.Name = "chbHighQuality";
			this.chbHighQuality.Size = new System.Drawing.Size(320, 24);
			this.chbHighQuality.TabIndex = 1;
			this.chbHighQuality.Text = "high quality (bicubic filtering)";
			// 
			// LensCorrectionCommandControl
			// 
			this.Controls.Add(this.chbHighQuality);
			this.Controls.Add(this.pAmount);
			this.Name = "LensCorrectionCommandControl";
			this.Size = new System.Drawing.Size(336, 72);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
