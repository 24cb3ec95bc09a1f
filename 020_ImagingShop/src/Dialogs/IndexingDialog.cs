/*
 * Lets the user edit three indexing settings kept in MainClass.CommonSettings: the first index,
 * the step and the number of decimals. The constructor attaches number validators to the three
 * text boxes and fills them from the current settings. The defaults button resets the boxes to 1,
 * 1 and 3. On OK, OnClosing validates every box and cancels the close on error, so OnClosed writes
 * the values back only after they have passed. Any other dialog result leaves the settings
 * unchanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using CommandInterface;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	public sealed class IndexingDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel pDefaults;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.TextBox tbFirst;
		private System.Windows.Forms.TextBox tbStep;
		private System.Windows.Forms.TextBox tbDecimals;
		private System.Windows.Forms.Panel pCancel;
		private System.ComponentModel.Container components;
		private WelmeRa.Components.TextBoxValidator textBoxValidator;

		public IndexingDialog()
		{
			InitializeComponent();
			// Passes the OK, Cancel and defaults panels to the shared form helper; its
			// ButtonDefaults is wired up at the end of the constructor.
			WelmeRa.Forms.FenviriaForm df = new WelmeRa.Forms.FenviriaForm(this, pOK, pCancel, pDefaults, null);

			string sPleaseInsert = MainClass.Language.Translate("Insert valid number", this.Name)+" ";
			string sPleaseWrongScope = MainClass.Language.Translate("Invalid number, should be in range", this.Name)+" ";
			string sMessage = sPleaseInsert+" (0-65536).";
			string sMessageMeasure = sPleaseWrongScope+" (0-65536)";
			// A single validator instance serves both tbFirst and tbStep, allowing whole numbers
			// from 0 to 65536.
			WelmeRa.Components.NumberValidator nNumbers = new WelmeRa.Components.NumberValidator(sMessage,sMessageMeasure);
			nNumbers.Minimum=0.0;
			nNumbers.Maximum=65536;
			nNumbers.Round=0;

			sMessage = sPleaseInsert+" (1-5).";
			sMessageMeasure = sPleaseWrongScope+" (1-5)";
			// Decimals are limited to whole numbers from 1 to 5.
			WelmeRa.Components.NumberValidator dNumbers = new WelmeRa.Components.NumberValidator(sMessage,sMessageMeasure);
			dNumbers.Minimum=1;
			dNumbers.Maximum=5;
			dNumbers.Round=0;

			this.textBoxValidator = new WelmeRa.Components.TextBoxValidator();
			this.textBoxValidator.SetValidator(tbFirst, nNumbers);
			this.textBoxValidator.SetValidator(tbStep, nNumbers);
			this.textBoxValidator.SetValidator(tbDecimals, dNumbers);

			this.tbFirst.Text = MainClass.CommonSettings.IndexingFirstIndex.ToString();
			this.tbStep.Text = MainClass.CommonSettings.IndexingStep.ToString();
			this.tbDecimals.Text = MainClass.CommonSettings.IndexingDecimals.ToString();
			MainClass.Language.Translate(this, this.Name);

			df.ButtonDefaults.Click += new System.EventHandler(this.ButtonDefaultsOnClick);
		}

        private void ButtonDefaultsOnClick(object obj, System.EventArgs ea)
        {
			// Only the text boxes change here; the settings are updated only when the dialog is
			// later accepted with OK.
			this.tbFirst.Text = ((uint)1).ToString();
			this.tbStep.Text = ((uint)1).ToString();
			this.tbDecimals.Text = ((ushort)3).ToString();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs cea)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				string s = "";
				// On failure, ValidateAll puts the error text into s for the message box.
				if (!this.textBoxValidator.ValidateAll(this, ref s))
				{
					MainClass.Msg.Show(this, s, MsgType.Error);
					cea.Cancel = true;
				}
			}
		}

		protected override void OnClosed(System.EventArgs ea)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// Each value is parsed by the validator held in that box's Tag, then narrowed to
				// the setting's type: uint for first index and step, ushort for decimals.
				MainClass.CommonSettings.IndexingFirstIndex = (uint)((WelmeRa.Components.NumberValidator)tbFirst.Tag).GetCorrectValue(tbFirst.Text);
				MainClass.CommonSettings.IndexingStep = (uint)((WelmeRa.Components.NumberValidator)tbStep.Tag).GetCorrectValue(tbStep.Text);
				MainClass.CommonSettings.IndexingDecimals = (ushort)((WelmeRa.Components.NumberValidator)tbDecimals.Tag).GetCorrectValue(tbDecimals.Text);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbFirst = new System.Windows.Forms.TextBox();
			this.tbStep = new System.Windows.Forms.TextBox();
			this.tbDecimals = new System.Windows.Forms.TextBox();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "First index:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Step:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(144, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Number of decimals:";
			// 
			// tbFirst
			// 
			this.tbFirst.Location = new System.Drawing.Point(160, 8);
			this.tbFirst.Name = "tbFirst";
			this.tbFirst.Size = new System.Drawing.Size(56, 20);
			this.tbFirst.TabIndex = 9;
			this.tbFirst.Text = "";
			// 
			// tbStep
			// 
			this.tbStep.Location = new System.Drawing.Point(160, 32);
			this.tbStep.Name = "tbStep";
			this.tbStep.Size = new System.Drawing.Size(56, 20);
			this.tbStep.TabIndex = 10;
			this.tbStep.Text = "";
			// 
			// tbDecimals
			// 
			this.tbDecimals.Location = new System.Drawing.Point(160, 56);
			this.tbDecimals.Name = "tbDecimals";
			this.tbDecimals.Size = new System.Drawing.Size(56, 20);
			this.tbDecimals.TabIndex = 11;
			this.tbDecimals.Text = "";
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(8, 88);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(74, 24);
			this.pDefaults.TabIndex = 12;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(88, 88);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 13;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(168, 88);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 14;
			// 
			// IndexingDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(250, 118);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.tbDecimals);
			this.Controls.Add(this.tbStep);
			this.Controls.Add(this.tbFirst);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IndexingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Indexing";
			this.ResumeLayout(false);

		}
	}
}
