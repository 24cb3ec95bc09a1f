/*
 * Edits three shared text-filter settings in MainClass.CommonSettings: a case-change mode chosen
 * by three radio buttons, and two accent-removal flags. The constructor copies the current
 * settings into the controls. The Defaults button resets only the controls. OnClosed writes the
 * controls back to the settings only when the dialog closed with OK, so Cancel leaves the settings
 * untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using WelmeRa.Forms;
using Languages;
using CommandInterface;

namespace ImagingShop.Dialogs
{
	public sealed class FiltersDialog : Form
	{
		#region Components
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.Panel pCancel;
		private System.Windows.Forms.RadioButton rbToLower;
		private System.Windows.Forms.RadioButton rbToUpper;
		private System.Windows.Forms.RadioButton rbNoChange;
		private System.Windows.Forms.CheckBox chbGermanAccents;
		private System.Windows.Forms.CheckBox chbCzechAccents;
		private System.Windows.Forms.Panel pDefaults;
		private System.ComponentModel.Container components=null;
		#endregion

		#region Constructors
		public FiltersDialog()
		{
			InitializeComponent();
			// FenviriaForm is given the three placeholder panels, and its ButtonDefaults is later
			// cast to Control to hook the reset handler, so this must run after
			// InitializeComponent has created the panels.
			FenviriaForm form=new FenviriaForm(this,pOK,pCancel,pDefaults,null);

			// Any CaseChange value other than ToUpper or ToLower falls to the default branch and
			// selects rbNoChange, so one of the three buttons always starts checked.
			switch(MainClass.CommonSettings.CaseChange)
			{
				case CaseChange.ToUpper:
					rbToUpper.Checked=true;
					break;
				case CaseChange.ToLower:
					rbToLower.Checked=true;
					break;
				default:
					rbNoChange.Checked=true;
					break;
			}
			chbCzechAccents.Checked=MainClass.CommonSettings.RemoveCzechAccents;
			chbGermanAccents.Checked=MainClass.CommonSettings.RemoveGermanAccents;

			MainClass.Language.Translate(this,this.Name);

			((Control)form.ButtonDefaults).Click+=new EventHandler(ButtonDefaultsOnClick);
		}
		#endregion	

		#region Methods
		/// <summary>
		/// Resets the controls only; nothing reaches CommonSettings until OnClosed sees an OK
		/// result.
		/// </summary>
		private void ButtonDefaultsOnClick(object obj,EventArgs ea)
		{
			CaseChange defaultCaseChange=CaseChange.NoChange;
			// With the fixed NoChange value, this always lands on the default branch and checks
			// rbNoChange.
			switch(defaultCaseChange)
			{
				case CaseChange.ToUpper:
					rbToUpper.Checked=true;
					break;
				case CaseChange.ToLower:
					rbToLower.Checked=true;
					break;
				default:
					rbNoChange.Checked=true;
					break;
			}
			
			chbCzechAccents.Checked=false;
			chbGermanAccents.Checked=false;
		}

		protected override void OnClosed(EventArgs ea)
		{
			if(DialogResult==DialogResult.OK)
			{
				// Upper is tested first, then Lower; anything else saves NoChange.
				if(rbToUpper.Checked)
				{
					MainClass.CommonSettings.CaseChange=CaseChange.ToUpper;
				}
				else if(rbToLower.Checked)
				{
					MainClass.CommonSettings.CaseChange=CaseChange.ToLower;
				}
				else
				{
					MainClass.CommonSettings.CaseChange=CaseChange.NoChange;
				}

				MainClass.CommonSettings.RemoveCzechAccents=chbCzechAccents.Checked;
				MainClass.CommonSettings.RemoveGermanAccents=chbGermanAccents.Checked;
			}
		}
		#endregion
		
		#region Designer
		/// <summary>
		/// Disposes the designer container only when it exists; InitializeComponent never assigns
		/// it, so it stays null here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbToLower = new System.Windows.Forms.RadioButton();
			this.rbToUpper = new System.Windows.Forms.RadioButton();
			this.rbNoChange = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chbGermanAccents = new System.Windows.Forms.CheckBox();
			this.chbCzechAccents = new System.Windows.Forms.CheckBox();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbToLower);
			this.groupBox1.Controls.Add(this.rbToUpper);
			this.groupBox1.Controls.Add(this.rbNoChange);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(336, 104);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Character casing";
			// 
			// rbToLower
			// 
			this.rbToLower.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbToLower.Location = new System.Drawing.Point(16, 72);
			this.rbToLower.Name = "rbToLower";
			this.rbToLower.Size = new System.Drawing.Size(312, 24);
			this.rbToLower.TabIndex = 2;
			this.rbToLower.Text = "change to lower case ( e.g. \"AbC\" -> \"abc\" )";
			// 
			// rbToUpper
			// 
			this.rbToUpper.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbToUpper.Location = new System.Drawing.Point(16, 48);
			this.rbToUpper.Name = "rbToUpper";
			this.rbToUpper.Size = new System.Drawing.Size(312, 24);
			this.rbToUpper.TabIndex = 1;
			this.rbToUpper.Text = "change to upper case ( e.g. \"aBc\" -> \"ABC\" )";
			// 
			// rbNoChange
			// 
			this.rbNoChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbNoChange.Location = new System.Drawing.Point(16, 24);
			this.rbNoChange.Name = "rbNoChange";
			this.rbNoChange.Size = new System.Drawing.Size(312, 24);
			this.rbNoChange.TabIndex = 0;
			this.rbNoChange.Text = "don\'t change case";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chbGermanAccents);
			this.groupBox2.Controls.Add(this.chbCzechAccents);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 120);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(336, 80);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Accent marks";
			// 
			// chbGermanAccents
			// 
			this.chbGermanAccents.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbGermanAccents.Location = new System.Drawing.Point(16, 48);
			this.chbGermanAccents.Name = "chbGermanAccents";
			this.chbGermanAccents.Size = new System.Drawing.Size(312, 24);
			this.chbGermanAccents.TabIndex = 1;
			this.chbGermanAccents.Text = "remove german accent marks ( e.g. \"ÄüO\" -> \"AuO\" )";
			// 
			// chbCzechAccents
			// 
			this.chbCzechAccents.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCzechAccents.Location = new System.Drawing.Point(16, 24);
			this.chbCzechAccents.Name = "chbCzechAccents";
			this.chbCzechAccents.Size = new System.Drawing.Size(312, 24);
			this.chbCzechAccents.TabIndex = 0;
			this.chbCzechAccents.Text = "remove czech accent marks ( e.g. \"ÁcĎ\" -> \"AcD\" )";
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(192, 208);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 4;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(272, 208);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 5;
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(112, 208);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 6;
			// 
			// FiltersDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 238);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FiltersDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Filters";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
