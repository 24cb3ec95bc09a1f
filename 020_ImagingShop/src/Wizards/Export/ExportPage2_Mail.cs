/*
 * Wizard page that composes the mail carrying the exported files, sent either through Outlook or
 * through an SMTP server. The constructor restores the last-used settings, attaches validators to
 * the From and port boxes, creates the contact buttons and wires the inputs to UpdateView.
 * UpdateView enables the SMTP-only controls and raises Updated, so the wizard can re-read
 * AllowNext and LastPage. Reading Package saves the settings and stores a MailServiceData built
 * from the fields into the ExportPackage, so Package must be set before it is read. NextPage leads
 * to the optimizer page, which follows only when optimization is checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelmeRa.Controls;
using WelmeRa.Components;
using ImagingShop;
using ImagingShop.Services;

namespace ImagingShop.Wizards.Export
{
	public sealed class ExportPage2_Mail: UserControl, IWizardPage, IWizardPageUpdate
	{
		#region Members -------------------------------------------------

		private Label label5;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private Panel panel1;
		private Label label6;
		private Label label7;
		private Label label8;
		private Label label9;
		private Panel panel3;
		private Label label10;
		private TextBox tbFrom;
		private TextBox tbTo;
		private TextBox tbBody;
		private TextBox tbSubject;
		private CheckBox chbAuthorization;
		private TextBox tbHost;
		private TextBox tbLogin;
		private TextBox tbPassword;
		private RadioButton rbSmtp;
		private RadioButton rbOutlook;
		private Label label1;
		private CheckBox chbOptimize;
		private TextBox tbCC;
		private TextBox tbBCC;
		private Label label2;
		private RadioButton rbAscii;
		private RadioButton rbUnicode;
		private Panel pTo;
		private Panel pCc;
		private Panel pBcc;
		private TextBox tbPort = null;
		private Panel pDefault;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Port written by the default button and used when no port setting is stored.
		/// </summary>
		private const int DEFAULT_PORT = 25;

		/// <summary>
		/// Listeners added through the Updated event, raised by UpdateView and by clicks on the
		/// optimize box.
		/// </summary>
		EventHandler updated;
		
		private ushort stepNumber  = 1;
		IWizardPage previousPage;
		object package;

		TextBoxValidator textBoxValidator;

		WelmeRa.Controls.PushButton bTo;
		WelmeRa.Controls.PushButton bCc;
		WelmeRa.Controls.PushButton bBcc;
		#endregion
		public string Caption { get {return MainClass.Language.Translate("Create mail message", this.Name);} }
		public bool LastPage 
		{
			get
			{
				// Unchecking optimization ends the wizard on this page, since the optimizer page
				// is the only next step.
				return !chbOptimize.Checked;
			}
		}
		public bool AllowNext
		{
			get
			{
				// Requires a valid From address; a To address unless Outlook is chosen; with SMTP,
				// a host and a port the validator accepts; with SMTP authorization, both login and
				// password. For example, Outlook with an empty To passes, while SMTP with an empty
				// To fails.
				if (!textBoxValidator.Validate(tbFrom))
					return false;
				if (tbTo.Text == "" && !rbOutlook.Checked)
					return false;
				if (rbSmtp.Checked)
				{
					if (tbHost.Text == "" || !textBoxValidator.Validate(tbPort))
						return false;
				}
				if (rbSmtp.Checked && chbAuthorization.Checked)
				{
					if (tbLogin.Text == "" || tbPassword.Text == "")
						return false;
				}
				return true;
			}
		}
		public ushort StepNumber
		{
			get {return stepNumber;}
			set {stepNumber = value;}
		}

		public IWizardPage PreviousPage 
		{
			get
			{
				return previousPage;
			}
			set
			{
				previousPage = value;
			}
		}
 
		public IWizardPage NextPage 
		{
			get 
			{
				// A fresh optimizer page is built on each read, numbered one step after this page.
				IWizardPage wizardPageNext = new ExportPage4_Optimizer();
				wizardPageNext.StepNumber = (ushort)(stepNumber + 1);
				return wizardPageNext;
			}
		}

		public event EventHandler Updated 
		{
			add {updated += value;}
			remove {updated -= value;}
		}

		public object Package
		{
			get
			{
				// save every settings
				MainClass.Settings.SetItemValue(Name, "From", tbFrom.Text);
				MainClass.Settings.SetItemValue(Name, "Optimize", chbOptimize.Checked);
				MainClass.Settings.SetItemValue(Name, "Outlook", rbOutlook.Checked);
				MainClass.Settings.SetItemValue(Name, "Host", tbHost.Text);
				// The cast needs tbPort.Tag to hold the NumberValidator.
				MainClass.Settings.SetItemValue(Name, "Port", (int)((NumberValidator)tbPort.Tag).GetCorrectValue(tbPort.Text));
				MainClass.Settings.SetItemValue(Name, "Authorization", chbAuthorization.Checked);
				MainClass.Settings.SetItemValue(Name, "Login", tbLogin.Text);
				MainClass.Settings.SetItemValue(Name, "Encoding", rbUnicode.Checked);
				// process information
				ExportPackage exportPackage = (ExportPackage)package;
				char[] separators = {','};
				exportPackage.mailServiceData =	new ImagingShop.Services.MailServiceData(
				exportPackage.Files,
				tbFrom.Text,
				(tbTo.Text == "") ? new string[]{";"} : tbTo.Text.Replace(" ", "").Split(separators),
				tbCC.Text.Replace(" ", "").Split(separators),
				tbBCC.Text.Replace(" ", "").Split(separators),
				tbSubject.Text,
				tbBody.Text,
				rbOutlook.Checked,
				tbHost.Text,
				(int)((NumberValidator)tbPort.Tag).GetCorrectValue(tbPort.Text),
				chbAuthorization.Checked,
				tbLogin.Text,
				tbPassword.Text,
				rbUnicode.Checked);
				
				return package;
			}
			set
			{
				package = value;
			}
		}

		public ExportPage2_Mail() {
			// Must run first, because the settings, validators and buttons below all use the
			// controls it creates.
			InitializeComponent();

			// load settings
			string from = (string)MainClass.Settings.GetItemValue(Name, "From", typeof(string), "");
			bool optimize = (bool)MainClass.Settings.GetItemValue(Name, "Optimize", typeof(bool), true);
			bool outlook = (bool)MainClass.Settings.GetItemValue(Name, "Outlook", typeof(bool), true);
			string host = (string)MainClass.Settings.GetItemValue(Name, "Host", typeof(string), "");
			int port = (int)MainClass.Settings.GetItemValue(Name, "Port", typeof(int), DEFAULT_PORT);
			bool authorization = (bool)MainClass.Settings.GetItemValue(Name, "Authorization", typeof(bool), false);
			string login = (string)MainClass.Settings.GetItemValue(Name, "Login", typeof(string), "");
			bool unicode = (bool)MainClass.Settings.GetItemValue(Name, "Encoding", typeof(bool), true);

			// set validators
			string messageIncorrect = "Insert valid E-Mail address.";
			string messageCorrect = "Invalid E-Mail address.";
			MailValidator mailValidator = new MailValidator(messageIncorrect, messageCorrect);
			// Both port messages show the allowed range, 0 to 65536.
			messageIncorrect = messageCorrect = "(0-65536)";
			NumberValidator portValidator = new NumberValidator(messageIncorrect, messageCorrect);
			portValidator.Minimum = 0;
			portValidator.Maximum = 65536;
			portValidator.Round = 0;
			textBoxValidator = new TextBoxValidator();
			textBoxValidator.SetValidator(tbFrom, mailValidator);
			textBoxValidator.SetValidator(tbPort, portValidator);

			// set buttons
			bTo = new PushButton("To...");
			bTo.Dock = DockStyle.Fill;
			bTo.Parent = pTo;
			bCc = new PushButton("Cc...");
			bCc.Dock = DockStyle.Fill;
			bCc.Parent = pCc;
			bBcc = new PushButton("Bcc...");
			bBcc.Dock = DockStyle.Fill;
			bBcc.Parent = pBcc;
			PushButton bDefault = new PushButton("D");
			bDefault.Dock = DockStyle.Fill;
			bDefault.Parent = pDefault;

			tbFrom.Text = from;
			chbOptimize.Checked = optimize;
			// Setting one radio button of each pair clears its partner, so exactly one sending
			// mode and one encoding is chosen.
			if (outlook)
				rbOutlook.Checked = true;
			else
				rbSmtp.Checked = true;
			tbHost.Text = host;
			tbLogin.Text = login;
			tbPort.Text = port.ToString();
			chbAuthorization.Checked = authorization;
			if (unicode)
				rbUnicode.Checked = true;
			else
				rbAscii.Checked = true;
			
			// add event handlers
			EventHandler eventHandlerUpdate = new EventHandler(UpdateView);
			EventHandler eventHandlerContactsOnClick = new EventHandler(ButtonContactsOnClick);

			tbFrom.TextChanged += eventHandlerUpdate;
			tbTo.TextChanged += eventHandlerUpdate;
			tbCC.TextChanged += eventHandlerUpdate;
			tbBCC.TextChanged += eventHandlerUpdate;
			tbBody.TextChanged += eventHandlerUpdate;
			rbOutlook.Click += eventHandlerUpdate;
			rbSmtp.Click += eventHandlerUpdate;
			tbHost.TextChanged += eventHandlerUpdate;
			tbPort.TextChanged += eventHandlerUpdate;
			chbAuthorization.Click += eventHandlerUpdate;
			chbOptimize.CheckedChanged += eventHandlerUpdate;
			tbLogin.TextChanged += eventHandlerUpdate;
			tbPassword.TextChanged += eventHandlerUpdate;

			bTo.Click += eventHandlerContactsOnClick;
			bCc.Click += eventHandlerContactsOnClick;
			bBcc.Click += eventHandlerContactsOnClick;
			
			chbOptimize.Click += new EventHandler(CheckBoxOptimizeOnClick);
			bDefault.Click += new EventHandler(ButtonDefaultOnClick);

			// set language
			MainClass.Language.Translate(this, Name);
			ToolTip toolTip = new ToolTip();
			toolTip.SetToolTip(bDefault, MainClass.Language.Translate("default", Name));

			// update
			UpdateView(null, EventArgs.Empty);
		}

		void UpdateView(object obj, EventArgs ea)
		{
			// CC, BCC, their buttons and the host, port, authorization and encoding panel work
			// only for SMTP; the login panel also needs authorization checked.
			bCc.Enabled = bBcc.Enabled = tbCC.Enabled = tbBCC.Enabled = rbSmtp.Checked;
			panel1.Enabled = rbSmtp.Checked;
			panel3.Enabled = chbAuthorization.Checked;
			if (updated != null) updated(obj, ea);
		}

		/// <summary>
		/// Joins the chosen contacts' addresses with commas, the separator Package splits on, and
		/// writes them into the field of the clicked button; any sender other than the To or Cc
		/// button fills BCC. A cancelled dialog or an empty choice leaves the fields unchanged.
		/// </summary>
		void ButtonContactsOnClick(object obj, EventArgs ea)
		{
			ContactsDialog dialog = new ContactsDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				ImagingShop.Services.Contact[] contacts = dialog.SelectedContacts;
				if (contacts == null || contacts.Length == 0)
					return;
				string s = contacts[0].EMail;
				for (int i = 1; i < contacts.Length; i++)
					s += ("," + contacts[i].EMail);
				if (obj == bTo)
					tbTo.Text = s;
				else if (obj == bCc)
					tbCC.Text = s;
				else
					tbBCC.Text = s;
			}
			dialog.Dispose();
		}

		void CheckBoxOptimizeOnClick(object obj, EventArgs ea)
		{
			if (updated != null) updated(obj, ea);
		}

		void ButtonDefaultOnClick(object obj, EventArgs ea)
		{
			// Refreshing afterwards lets listeners re-check AllowNext against the restored port.
			tbPort.Text = DEFAULT_PORT.ToString();
			UpdateView(obj, ea);
		}

		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.tbFrom = new System.Windows.Forms.TextBox();
			this.tbTo = new System.Windows.Forms.TextBox();
			this.tbCC = new System.Windows.Forms.TextBox();
			this.tbBCC = new System.Windows.Forms.TextBox();
			this.chbOptimize = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tbBody = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pBcc = new System.Windows.Forms.Panel();
			this.pCc = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.tbSubject = new System.Windows.Forms.TextBox();
			this.pTo = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.rbUnicode = new System.Windows.Forms.RadioButton();
			this.rbAscii = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.chbAuthorization = new System.Windows.Forms.CheckBox();
			this.tbHost = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.tbLogin = new System.Windows.Forms.TextBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.tbPort = new System.Windows.Forms.TextBox();
			this.pDefault = new System.Windows.Forms.Panel();
			this.rbSmtp = new System.Windows.Forms.RadioButton();
			this.rbOutlook = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbFrom
			// 
			this.tbFrom.Location = new System.Drawing.Point(88, 24);
			this.tbFrom.Name = "tbFrom";
			this.tbFrom.Size = new System.Drawing.Size(272, 20);
			this.tbFrom.TabIndex = 2;
			this.tbFrom.Text = "tbFrom";
			// 
			// tbTo
			// 
			this.tbTo.Location = new System.Drawing.Point(88, 48);
			this.tbTo.Name = "tbTo";
			this.tbTo.Size = new System.Drawing.Size(288, 20);
			this.tbTo.TabIndex = 3;
			// 
			// tbCC
			// 
			this.tbCC.Location = new System.Drawing.Point(88, 72);
			this.tbCC.Name = "tbCC";
			this.tbCC.Size = new System.Drawing.Size(288, 20);
			this.tbCC.TabIndex = 5;
			// 
			// tbBCC
			// 
			this.tbBCC.Location = new System.Drawing.Point(88, 96);
			this.tbBCC.Name = "tbBCC";
			this.tbBCC.Size = new System.Drawing.Size(288, 20);
			this.tbBCC.TabIndex = 7;
			// 
			// chbOptimize
			// 
			this.chbOptimize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbOptimize.Location = new System.Drawing.Point(72, 216);
			this.chbOptimize.Name = "chbOptimize";
			this.chbOptimize.Size = new System.Drawing.Size(304, 24);
			this.chbOptimize.TabIndex = 8;
			this.chbOptimize.Text = "optimize attached images (recommended)";
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 152);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 23);
			this.label5.TabIndex = 9;
			this.label5.Text = "Body:";
			// 
			// tbBody
			// 
			this.tbBody.Location = new System.Drawing.Point(72, 152);
			this.tbBody.Multiline = true;
			this.tbBody.Name = "tbBody";
			this.tbBody.Size = new System.Drawing.Size(304, 64);
			this.tbBody.TabIndex = 10;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pBcc);
			this.groupBox1.Controls.Add(this.pCc);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.tbSubject);
			this.groupBox1.Controls.Add(this.tbTo);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.tbCC);
			this.groupBox1.Controls.Add(this.tbFrom);
			this.groupBox1.Controls.Add(this.tbBody);
			this.groupBox1.Controls.Add(this.chbOptimize);
			this.groupBox1.Controls.Add(this.tbBCC);
			this.groupBox1.Controls.Add(this.pTo);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 248);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Message";
			// 
			// pBcc
			// 
			this.pBcc.Location = new System.Drawing.Point(8, 96);
			this.pBcc.Name = "pBcc";
			this.pBcc.Size = new System.Drawing.Size(74, 24);
			this.pBcc.TabIndex = 20;
			// 
			// pCc
			// 
			this.pCc.Location = new System.Drawing.Point(8, 72);
			this.pCc.Name = "pCc";
			this.pCc.Size = new System.Drawing.Size(74, 24);
			this.pCc.TabIndex = 19;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 18;
			this.label1.Text = "From:";
			// 
			// label10
			// 
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Location = new System.Drawing.Point(16, 128);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(56, 23);
			this.label10.TabIndex = 12;
			this.label10.Text = "Subject:";
			// 
			// tbSubject
			// 
			this.tbSubject.Location = new System.Drawing.Point(72, 128);
			this.tbSubject.Name = "tbSubject";
			this.tbSubject.Size = new System.Drawing.Size(304, 20);
			this.tbSubject.TabIndex = 13;
			// 
			// pTo
			// 
			this.pTo.Location = new System.Drawing.Point(8, 48);
			this.pTo.Name = "pTo";
			this.pTo.Size = new System.Drawing.Size(74, 24);
			this.pTo.TabIndex = 14;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.panel1);
			this.groupBox2.Controls.Add(this.rbSmtp);
			this.groupBox2.Controls.Add(this.rbOutlook);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 264);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(384, 176);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Service";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.rbUnicode);
			this.panel1.Controls.Add(this.rbAscii);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.chbAuthorization);
			this.panel1.Controls.Add(this.tbHost);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.label6);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.tbPort);
			this.panel1.Controls.Add(this.pDefault);
			this.panel1.Location = new System.Drawing.Point(32, 72);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(344, 96);
			this.panel1.TabIndex = 14;
			// 
			// rbUnicode
			// 
			this.rbUnicode.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbUnicode.Location = new System.Drawing.Point(144, 72);
			this.rbUnicode.Name = "rbUnicode";
			this.rbUnicode.Size = new System.Drawing.Size(128, 24);
			this.rbUnicode.TabIndex = 19;
			this.rbUnicode.Text = "UTF-8 (Unicode)";
			// 
			// rbAscii
			// 
			this.rbAscii.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbAscii.Location = new System.Drawing.Point(72, 72);
			this.rbAscii.Name = "rbAscii";
			this.rbAscii.Size = new System.Drawing.Size(72, 24);
			this.rbAscii.TabIndex = 18;
			this.rbAscii.Text = "ASCII";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(0, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 23);
			this.label2.TabIndex = 17;
			this.label2.Text = "Encoding:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chbAuthorization
			// 
			this.chbAuthorization.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbAuthorization.Location = new System.Drawing.Point(0, 24);
			this.chbAuthorization.Name = "chbAuthorization";
			this.chbAuthorization.Size = new System.Drawing.Size(336, 24);
			this.chbAuthorization.TabIndex = 16;
			this.chbAuthorization.Text = "authorization needed";
			// 
			// tbHost
			// 
			this.tbHost.Location = new System.Drawing.Point(80, 0);
			this.tbHost.Name = "tbHost";
			this.tbHost.Size = new System.Drawing.Size(72, 20);
			this.tbHost.TabIndex = 4;
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Location = new System.Drawing.Point(160, 0);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(80, 23);
			this.label7.TabIndex = 1;
			this.label7.Text = "Port:";
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(0, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 23);
			this.label6.TabIndex = 0;
			this.label6.Text = "Host:";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.tbLogin);
			this.panel3.Controls.Add(this.tbPassword);
			this.panel3.Controls.Add(this.label9);
			this.panel3.Controls.Add(this.label8);
			this.panel3.Location = new System.Drawing.Point(16, 48);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(328, 24);
			this.panel3.TabIndex = 14;
			// 
			// tbLogin
			// 
			this.tbLogin.Location = new System.Drawing.Point(80, 0);
			this.tbLogin.Name = "tbLogin";
			this.tbLogin.Size = new System.Drawing.Size(88, 20);
			this.tbLogin.TabIndex = 6;
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(256, 0);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(72, 20);
			this.tbPassword.TabIndex = 7;
			// 
			// label9
			// 
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Location = new System.Drawing.Point(176, 0);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(80, 23);
			this.label9.TabIndex = 3;
			this.label9.Text = "Password:";
			// 
			// label8
			// 
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Location = new System.Drawing.Point(0, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(80, 23);
			this.label8.TabIndex = 2;
			this.label8.Text = "Login:";
			// 
			// tbPort
			// 
			this.tbPort.Location = new System.Drawing.Point(240, 0);
			this.tbPort.Name = "tbPort";
			this.tbPort.Size = new System.Drawing.Size(56, 20);
			this.tbPort.TabIndex = 14;
			// 
			// pDefault
			// 
			this.pDefault.Location = new System.Drawing.Point(320, 0);
			this.pDefault.Name = "pDefault";
			this.pDefault.Size = new System.Drawing.Size(24, 24);
			this.pDefault.TabIndex = 14;
			// 
			// rbSmtp
			// 
			this.rbSmtp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSmtp.Location = new System.Drawing.Point(16, 48);
			this.rbSmtp.Name = "rbSmtp";
			this.rbSmtp.Size = new System.Drawing.Size(360, 24);
			this.rbSmtp.TabIndex = 13;
			this.rbSmtp.Text = "send via SMTP";
			// 
			// rbOutlook
			// 
			this.rbOutlook.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbOutlook.Location = new System.Drawing.Point(16, 24);
			this.rbOutlook.Name = "rbOutlook";
			this.rbOutlook.Size = new System.Drawing.Size(360, 24);
			this.rbOutlook.TabIndex = 12;
			this.rbOutlook.Text = "send via MS Outlook";
			// 
			// ExportPage2_Mail
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "ExportPage2_Mail"; 
			this.Size = new System.Drawing.Size(400, 448);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
