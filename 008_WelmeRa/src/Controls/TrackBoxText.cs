/*
 * Couples a TrackBox, docked in pTrackBox, with a number text box checked by NumberValidator, so
 * either control can edit one value. An edit in whichever control has focus is copied to the other
 * and raises ValueChanged. The Value setter writes both controls under the updating flag so the
 * change handlers return early, then raises ValueChanged once itself. Minimum, Maximum and Round
 * keep the track box and the validator in step.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using WelmeRa.Components;

namespace WelmeRa.Controls {
	public sealed class TrackBoxText: System.Windows.Forms.UserControl {
		private System.Windows.Forms.Panel pTrackBox;
		private System.Windows.Forms.TextBox tbNumber;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event System.EventHandler ValueChanged;
		private TrackBox trackBox;
		private NumberValidator numberValidator;
		private bool updating = false;

		public string Text {
			set {
				// Assigning a caption switches the track box to show it as a message.
				trackBox.DisplayMode = TrackBoxDisplayMode.Message;
				trackBox.Text = value;
			}
		}

		public double Minimum {
			set {
				trackBox.Minimum = value;
				numberValidator.Minimum = value;
			}
			get {
				return trackBox.Minimum;
			}
		}

		public double Maximum {
			set {
				trackBox.Maximum = value;
				numberValidator.Maximum = value;
			}
			get {
				return trackBox.Maximum;
			}
		}

		public double Value {
			set {
				updating = true;
				trackBox.Value = value;
				tbNumber.Text = Convert.ToString(Math.Round(value, Round)).ToString();
				updating = false;
				PerformValueChanged();
			}
			get {
				// Read from the text box through the validator rather than from the track box.
				return numberValidator.GetCorrectValue(tbNumber.Text);
			}
		}

		public ushort Round {
			set {
				trackBox.Round = value;
				numberValidator.Round = value;
			}
			get {
				return trackBox.Round;
			}
		}

		public TrackBoxText(string text, double minimum, double maximum) {
			InitializeComponent();

			bool msgE = (text != null && text != "");

			trackBox = new TrackBox();
			trackBox.DisplayMode = (msgE ? TrackBoxDisplayMode.Message : TrackBoxDisplayMode.Value);
			trackBox.Dock = DockStyle.Fill;
			trackBox.Parent = pTrackBox;
			if(msgE) {
				trackBox.Text = text;
			}

			// The range hint, for example "(0 - 100)", serves as both the info text and the error
			// text.
			string sClue = "(" + minimum.ToString() + " - " + maximum.ToString() + ")";
			string sError = sClue;
			numberValidator = new NumberValidator(sClue, sError);
			TextBoxValidator tbVal = new TextBoxValidator();
			tbVal.SetValidator(tbNumber, numberValidator);

			// Must follow the creation of the validator, since these setters also update
			// numberValidator.
			Minimum = minimum;
			Maximum = maximum;

			// Subscribed only after the initial range is applied, so the handlers do not run
			// during construction.
			trackBox.ValueChanged += new EventHandler(TrackBoxOnValueChanged);
			tbNumber.TextChanged += new EventHandler(TextBoxNumberOnValueChanged);
		}

		/// <summary>
		/// Without a caption or range: the caller sets Text, Minimum and Maximum afterwards.
		/// </summary>
		public TrackBoxText(): this(null, 0, 100) {
		}

		private void TrackBoxOnValueChanged(object obj, EventArgs ea) {
			if(updating) {
				return;
			}
			
			// Only the control the user is working in pushes its value to the other, so a
			// programmatic change does not bounce back and forth.
			if(trackBox.Focused) {
				tbNumber.Text = trackBox.Value.ToString();
			}
			PerformValueChanged();
		}

		private void TextBoxNumberOnValueChanged(object obj, EventArgs ea) {
			if(updating) {
				return;
			}
			if(tbNumber.Focused) {
				trackBox.Value = numberValidator.GetCorrectValue(tbNumber.Text);
			}
			PerformValueChanged();
		}

		private void PerformValueChanged() {
			if(ValueChanged != null) {
				ValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pTrackBox = new System.Windows.Forms.Panel();
			this.tbNumber = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// pTrackBox
			// 
			this.pTrackBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pTrackBox.Location = new System.Drawing.Point(0, 0);
			this.pTrackBox.Name = "pTrackBox";
			this.pTrackBox.Size = new System.Drawing.Size(100, 20);
			this.pTrackBox.TabIndex = 0;
			// 
			// tbNumber
			// 
			this.tbNumber.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.tbNumber.Location = new System.Drawing.Point(106, 0);
			this.tbNumber.Name = "tbNumber";
			this.tbNumber.Size = new System.Drawing.Size(36, 20);
			this.tbNumber.TabIndex = 1;
			this.tbNumber.Text = "";
			// 
			// TrackBoxText
			// 
			this.Controls.Add(this.tbNumber);
			this.Controls.Add(this.pTrackBox);
			this.Name = "TrackBoxText";
			this.Size = new System.Drawing.Size(160, 20);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
