/*
 * Provides the tool panel for entering text: a multiline text box above three push buttons hosted
 * in designer panels. Every text change is pushed to the TextTool through SetText. Options opens a
 * modal TextImageCommandDialog for the same tool. Format passes the current text to the WantFormat
 * subscribers and writes their result back, and Apply raises Apply with this control as the
 * sender.
 */
namespace CommandInterface.Tools
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CommandInterface;
	using CommandInterface.Commands;
	using Languages;

	using WelmeRa.Controls;

	public sealed class TextToolControl : UserControl, IToolControl
	{
		private const int DEFAULT_WIDTH = 256;
		private const int DEFAULT_HEIGHT = 144;

		private System.Windows.Forms.TextBox tbText;
		private System.Windows.Forms.Panel pOptions;
		private System.Windows.Forms.Panel pApply;
		private System.Windows.Forms.Panel pFormat;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Event handler.
		/// </summary>
		private TextTool.WantFormatDelegate wantFormat;

		/// <summary>
		/// Event handler.
		/// </summary>
		private EventHandler apply;

		private Language language;
		private TextTool tool;

		private PushButton bOptions;
		private PushButton bFormat;
		private PushButton bApply;

		public ITool Tool
		{
			get
			{
				return tool;
			}
		}

		public string TabName
		{
			get
			{
				// The control's Name, set to TextToolControl in InitializeComponent, is used as
				// the translation context.
				return this.language.Translate("Text", this.Name);
			}
		}

		public Size DefaultSize
		{
			get
			{
				return new Size(TextToolControl.DEFAULT_WIDTH, TextToolControl.DEFAULT_HEIGHT);
			}
		}

		public bool AllowColorPick
		{
			get
			{
				return false;
			}
		}

		public bool AllowReset
		{
			get
			{
				return false;
			}
		}

		public bool AllowApply
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The explicit add and remove keep subscribers in the private field so ButtonFormatOnClick
		/// can invoke the delegate and use its return value. With several subscribers, only the
		/// last one's result is kept.
		/// </summary>
		public event TextTool.WantFormatDelegate WantFormat
		{
			add
			{
				wantFormat += value;
			}
			remove
			{
				wantFormat -= value;
			}
		}

		public event EventHandler Apply
		{
			add
			{
				apply += value;
			}
			remove
			{
				apply -= value;
			}
		}

		/// <summary>
		/// InitializeComponent must run first because the buttons are parented to its panels, and
		/// Translate needs the buttons to exist. TextChanged is hooked afterwards, so the
		/// designer's empty Text assignment does not reach the tool.
		/// </summary>
		public TextToolControl(Language language, TextTool tool)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize variables.
			this.language = language;
			this.tool = tool;

			// Bottom controls
			this.bOptions = new PushButton();
			this.bOptions.Dock = DockStyle.Fill;
			this.bOptions.Parent = this.pOptions;

			this.bFormat = new PushButton();
			this.bFormat.Dock = DockStyle.Fill;
			this.bFormat.Parent = this.pFormat;

			this.bApply = new PushButton();
			this.bApply.Dock = DockStyle.Fill;
			this.bApply.Parent = this.pApply;

			// Update texts
			this.Translate();

			// Declare tool events
			this.tbText.TextChanged += new EventHandler(this.TextBoxTextOnTextChanged);

			this.bOptions.Click += new EventHandler(this.ButtonOptionsOnClick);
			this.bFormat.Click += new EventHandler(this.ButtonFormatOnClick);
			this.bApply.Click += new EventHandler(this.ButtonApplyOnClick);
		}

		public void Translate()
		{
			this.bOptions.Text = this.language.Translate("Options...", this.Name);
			this.bFormat.Text = this.language.Translate("Format...", this.Name);
			this.bApply.Text = this.language.Translate("Apply", this.Name);
		}

		private void TextBoxTextOnTextChanged(object obj, EventArgs ea)
		{
			tool.SetText(tbText.Text);
		}

		private void ButtonOptionsOnClick(object obj, EventArgs ea)
		{
			TextImageCommandDialog form = new TextImageCommandDialog(this.tool, this.language);
			form.ShowDialog();
			// ShowDialog hides the form on close instead of disposing it, so the form is disposed
			// here.
			form.Dispose();
		}

		private void ButtonFormatOnClick(object obj, EventArgs ea)
		{
			if (this.wantFormat != null)
			{
				// Assigning the result raises TextChanged when the text differs, so the formatted
				// text also reaches the tool through SetText.
				tbText.Text = this.wantFormat(tbText.Text);
			}
		}

		private void ButtonApplyOnClick(object obj, EventArgs ea)
		{
			if (this.apply != null)
			{
				// The event is raised only when there is a subscriber, and the sender is this
				// control rather than the Apply button.
				this.apply(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbText = new System.Windows.Forms.TextBox();
			this.pOptions = new System.Windows.Forms.Panel();
			this.pApply = new System.Windows.Forms.Panel();
			this.pFormat = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			//
			// tbText
			//
			this.tbText.Location = new System.Drawing.Point(8, 8);
			this.tbText.Multiline = true;
			this.tbText.Name = "tbText";
			this.tbText.Size = new System.Drawing.Size(240, 96);
			this.tbText.TabIndex = 0;
			this.tbText.Text = "";
			//
			// pOptions
			//
			this.pOptions.Location = new System.Drawing.Point(8, 112);
			this.pOptions.Name = "pOptions";
			this.pOptions.Size = new System.Drawing.Size(72, 24);
			this.pOptions.TabIndex = 1;
			//
			// pApply
			//
			this.pApply.Location = new System.Drawing.Point(168, 112);
			this.pApply.Name = "pApply";
			this.pApply.Size = new System.Drawing.Size(80, 24);
			this.pApply.TabIndex = 2;
			//
			// pFormat
			//
			this.pFormat.Location = new System.Drawing.Point(88, 112);
			this.pFormat.Name = "pFormat";
			this.pFormat.Size = new System.Drawing.Size(74, 24);
			this.pFormat.TabIndex = 3;
			//
			// TextToolControl
			//
			this.Controls.Add(this.pFormat);
			this.Controls.Add(this.pApply);
			this.Controls.Add(this.pOptions);
			this.Controls.Add(this.tbText);
			this.Name = "TextToolControl";
			this.Size = new System.Drawing.Size(256, 144);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
