/*
 * A user control of seven checkboxes that edits one byte of text flags. The constructor translates
 * the shared MainClass.CommonSettings.TextFlags captions in place, sets each checkbox from
 * HtmlService.GetFlags(textByte), labels it from TextFlags, and only then wires every click to
 * raise FlagChanged. TextByte rebuilds the byte from the current check states, with checkBox1 as
 * value 64 down to checkBox7 as value 1, so bit 128 is never set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImagingShop.Services;

namespace ImagingShop.Dialogs {
	/// <summary>
	/// Summary description for FlagControl.
	/// </summary>
	public sealed class FlagControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.CheckBox checkBox7;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Backing delegate for FlagChanged; the add and remove accessors change it under
		/// lock(this).
		/// </summary>
		private EventHandler ew = null;

		public byte TextByte {
			get {
                // Example: only checkBox1 and checkBox7 checked gives 64 + 1 = 65; all seven
                // checked gives 127.
                int t7 = (checkBox1.Checked == true) ? 64 : 0;
                int t6 = (checkBox2.Checked == true) ? 32 : 0;
                int t5 = (checkBox3.Checked == true) ? 16 : 0;
                int t4 = (checkBox4.Checked == true) ? 8 : 0;
                int t3 = (checkBox5.Checked == true) ? 4 : 0;
                int t2 = (checkBox6.Checked == true) ? 2 : 0;
                int t1 = (checkBox7.Checked == true) ? 1 : 0;

				return (byte) (t7 + t6 + t5 + t4 + t3 + t2 + t1);
			}
		}
 
        public event EventHandler FlagChanged {
            add {
                lock(this) {
                    ew += value;
                } //lock
            } //add
            remove {
                lock(this) {
                    ew -= value;
                } //lock
            } //remove
        }

		public FlagControl(byte textByte) {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// translate flags
			for (int t = 0; t < MainClass.CommonSettings.TextFlags.Length; t ++) {
				// Overwrites the shared TextFlags array with translated text, so every new
				// FlagControl translates the already translated entries again.
				MainClass.CommonSettings.TextFlags[t] = MainClass.Language.Translate(MainClass.CommonSettings.TextFlags[t], "CommonSettings");
			} //for
			
			// set
			CheckBox[] cbs = new CheckBox[] {checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7};
			// Both r and TextFlags need at least seven entries, or the loop below throws
			// IndexOutOfRangeException.
			bool[] r = HtmlService.GetFlags(textByte);

			for (int t = 0; t < cbs.Length; t ++) {
				((Control) cbs[t]).Text = MainClass.Language.Translate(MainClass.CommonSettings.TextFlags[t], "CommonSettings");
				cbs[t].Checked = r[t];				
			} //for

			MainClass.Language.Translate(this, this.Name);	

			// The click handlers are attached after the initial Checked values are set, so setting
			// up the control raises no FlagChanged.
			EventHandler eh = new EventHandler(CheckBoxOnClick);
			foreach (CheckBox cb in cbs) {
				((Control) cb).Click += eh;
			} //foreach
		} //FlagControl

        /// <summary>
        /// Forwards the clicked checkbox as the sender, not this control.
        /// </summary>
        private void CheckBoxOnClick(object obj, EventArgs ea) {
            if (ew != null)
                ew(obj, ea);
        } //CheckBoxOnClick


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				} //if
			} //if
			base.Dispose(disposing);
		} //Dispose

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.checkBox7 = new System.Windows.Forms.CheckBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBox7
			// 
			this.checkBox7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox7.Location = new System.Drawing.Point(0, 144);
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.Size = new System.Drawing.Size(152, 24);
			this.checkBox7.TabIndex = 14;
			// 
			// checkBox6
			// 
			this.checkBox6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox6.Location = new System.Drawing.Point(0, 120);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size(152, 24);
			this.checkBox6.TabIndex = 13;
			// 
			// checkBox5
			// 
			this.checkBox5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox5.Location = new System.Drawing.Point(0, 96);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(152, 24);
			this.checkBox5.TabIndex = 12;
			// 
			// checkBox4
			// 
			this.checkBox4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox4.Location = new System.Drawing.Point(0, 72);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(152, 24);
			this.checkBox4.TabIndex = 11;
			// 
			// checkBox3
			// 
			this.checkBox3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox3.Location = new System.Drawing.Point(0, 48);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(152, 24);
			this.checkBox3.TabIndex = 10;
			// 
			// checkBox2
			// 
			this.checkBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox2.Location = new System.Drawing.Point(0, 24);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(152, 24);
			this.checkBox2.TabIndex = 9;
			// 
			// checkBox1
			// 
			this.checkBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox1.Location = new System.Drawing.Point(0, 0);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(152, 24);
			this.checkBox1.TabIndex = 8;
			// 
			// FlagControl
			// 
			this.Controls.Add(this.checkBox7);
			this.Controls.Add(this.checkBox6);
			this.Controls.Add(this.checkBox5);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Name = "FlagControl";
			this.Size = new System.Drawing.Size(152, 168);
			this.ResumeLayout(false);

		} //InitializeComponent
		#endregion
	} //FlagControl
} //ImagingShop.Dialogs
