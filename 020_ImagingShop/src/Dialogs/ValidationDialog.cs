/*
 * Shows a serial-entry dialog with a trial option. It displays the remaining trial days reported
 * by `TrialInfo` and enables OK only while `ValidationService` accepts the typed key. `Trial` and
 * `Serial` report the outcome to the caller after it closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WelmeRa;
using WelmeRa.Forms;
using WelmeRa.Controls;
using AppInfo;

namespace ImagingShop.Dialogs
{
	public sealed class ValidationDialog : Form
	{		
		private GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pTrial;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.Panel pCancel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lTime;
		private System.ComponentModel.Container components;
		private FenviriaForm datawebForm;
		private System.Windows.Forms.MaskedTextBox tbSerial;
		
		ValidationService validationService = new ValidationService();
		/// <summary>
		/// Starts true, so only a click on OK clears it.
		/// </summary>
		bool trial = true;
		
		public bool Trial
		{
			get { return trial; }
		}
		
		public string Serial
		{
			// Removes the mask's dashes and lowercases the key, so "ABCD-EFGH-…" is returned as
			// "abcdefgh…".
			get { return tbSerial.Text.Replace("-", "").ToLower(); }
		}

		public ValidationDialog( int days_ )
		{
			InitializeComponent();
			
			datawebForm = new FenviriaForm( this, pOK, pCancel, null, null );
			PushButton bTrial = new PushButton( "Trial Run" );
			// The trial button also closes with OK, so the caller must read `Trial` to tell a
			// trial run from a validated serial.
			bTrial.DialogResult = DialogResult.OK;
			bTrial.Dock = DockStyle.Fill;
			bTrial.Parent = pTrial;

			int left = -1;
			TrialInfo trialInfo = new TrialInfo();
			// `left` is filled through `ref`; when the check fails the trial button's panel is
			// disabled and "expired" is shown.
			if( trialInfo.CheckExpiration( days_, ref left ) )
				lTime.Text = left.ToString() + " " + MainClass.Language.Translate( "day(s)", this.Name );
			else
			{
				lTime.Text = MainClass.Language.Translate( "expired", this.Name );
				pTrial.Enabled = false;
			}
			trialInfo = null;
			
			MainClass.Language.Translate( this, this.Name );
			
			tbSerial.TextChanged += new EventHandler( UpdateView );
			bTrial.Click += new EventHandler( ButtonTrialOnClick );
			datawebForm.ButtonOK.Click += new EventHandler( ButtonOKOnClick );
			// Run once at startup so OK begins disabled until the mask's text validates.
			UpdateView( this, new EventArgs() );
		}

		private void UpdateView( object obj, EventArgs ea )
		{
			datawebForm.ButtonOK.Enabled = validationService.ValidateKey( tbSerial.Text );
		}
		
		private void ButtonOKOnClick( object obj, EventArgs ea )
		{
			trial = false;
		}
		
		private void ButtonTrialOnClick( object obj, EventArgs ea )
		{
			trial = true;
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
				components.Dispose();
				}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbSerial = new System.Windows.Forms.MaskedTextBox();
			this.pTrial = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lTime = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbSerial);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 64);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "serial number";
			// 
			// tbSerial
			// 
			this.tbSerial.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.tbSerial.Location = new System.Drawing.Point(40, 24);
			this.tbSerial.Mask = "AAAA-AAAA-AAAA-AAAA";
			this.tbSerial.Name = "tbSerial";
			this.tbSerial.Size = new System.Drawing.Size(160, 22);
			this.tbSerial.TabIndex = 0;
			// 
			// pTrial
			// 
			this.pTrial.Location = new System.Drawing.Point(8, 224);
			this.pTrial.Name = "pTrial";
			this.pTrial.Size = new System.Drawing.Size(80, 24);
			this.pTrial.TabIndex = 12;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(96, 224);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 13;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(176, 224);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 14;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(240, 48);
			this.label1.TabIndex = 15;
			this.label1.Text = "If you bought this product, please enter serial number placed inside the product" + 
				" box or written in the text file on poduct CD.";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(8, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(240, 48);
			this.label5.TabIndex = 16;
			this.label5.Text = "Otherwise, you can continue by clicking \"Trial Run\" button. This will run the tr" + 
				"ial version, which is ltime imited.";
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(8, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(144, 23);
			this.label6.TabIndex = 17;
			this.label6.Text = "Time left for trial version:";
			// 
			// lTime
			// 
			this.lTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lTime.Location = new System.Drawing.Point(152, 120);
			this.lTime.Name = "lTime";
			this.lTime.Size = new System.Drawing.Size(96, 23);
			this.lTime.TabIndex = 18;
			this.lTime.Text = "lTime";
			// 
			// ValidationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(258, 256);
			this.ControlBox = false;
			this.Controls.Add(this.lTime);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pTrial);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ValidationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Validation";
			this.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
