/*
 * Shows a modal page setup form that edits a PrintDocument's paper size, paper source, orientation
 * and margins, starting from values saved in MainClass.Settings under the form's Name. Edits go
 * into a cloned PageSettings and into the four margin text boxes. PaperSizeChanged recomputes the
 * paper size in hundredths of an inch for the chosen orientation, and UpdateView mirrors margins
 * in symmetric mode and repaints a scaled preview. GetMarginsInHundreths and SetMargins convert
 * margins between the selected units and hundredths. The document's DefaultPageSettings change,
 * and the inputs are saved, only when OnClosing sees a non-Cancel result and margins inside the
 * page.
 */
namespace ImagingShop.Dialogs {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Printing;

	public sealed class PageSetupDialog : Form {
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private Label label1;
		private Label label2;
		private ComboBox comboBox1;
		private ComboBox comboBox2;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label7;
		private Panel panel6;
		private CheckBox checkBox1;
		private PictureBox pictureBox1;
		private System.ComponentModel.Container components = null;
		private WelmeRa.Components.TextBoxValidator textBoxValidator;

		private UnitsComboBox marginsUnits;
		private TextBox tbTop;
		private TextBox tbLeft;
		private TextBox tbRight;
		private Label label8;
		private Label label9;
		private TextBox tbBottom;
		private Panel pOK;
		private Panel pCancel;
		/// <summary>
		/// Shown when OnClosing finds a margin out of range; answering Yes clamps the margins into
		/// the page and keeps the dialog open.
		/// </summary>
		private const string MSG_MARGINS = "Margins are too large or out of page. Correct?";

		private PrintDocument document;
		/// <summary>
		/// Working copy cloned from the document's defaults, so paper, source and orientation
		/// changes reach the document only when OnClosing accepts the dialog.
		/// </summary>
		private PageSettings newPageSettings;
		/// <summary>
		/// Outlines the area inside the margins in the preview with a 50 percent black and white
		/// hatch.
		/// </summary>
		private Pen marginPen = new Pen(new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, Color.Black, Color.White), 1f);
		/// <summary>
		/// Light grey fill for the area inside the margins, drawn over the white page.
		/// </summary>
		private Brush pageBrush = new SolidBrush(Color.FromArgb(240, 240, 240));
		/// <summary>
		/// Selected paper in hundredths of an inch, with width and height already swapped for
		/// landscape. It is Size.Empty until PaperSizeChanged first runs at the end of the
		/// constructor, and the preview and the percent conversions divide by it.
		/// </summary>
		private Size paperSize = Size.Empty;

		public PageSetupDialog(PrintDocument document) {
			// Must run first: it creates the controls used below and sets Name to
			// "PageSetupDialog", which keys every settings read and the translation.
			InitializeComponent();

			this.document = document;
			this.newPageSettings = (PageSettings)document.DefaultPageSettings.Clone();

			// Margins are stored as typed, in the saved units and not in hundredths; a PaperSize
			// of -1 means no size was saved.
			double top = (double)MainClass.Settings.GetItemValue(this.Name, "Top", typeof(double), 0.0d);
			double bottom = (double)MainClass.Settings.GetItemValue(this.Name, "Bottom", typeof(double), 0.0d);
			double left = (double)MainClass.Settings.GetItemValue(this.Name, "Left", typeof(double), 0.0d);
			double right = (double)MainClass.Settings.GetItemValue(this.Name, "Right", typeof(double), 0.0d);
			int units = (int)MainClass.Settings.GetItemValue(this.Name, "Units", typeof(int), 0);
			int paperSize = (int)MainClass.Settings.GetItemValue(this.Name, "PaperSize", typeof(int), -1);
			int paperSource = (int)MainClass.Settings.GetItemValue(this.Name, "PaperSource", typeof(int), 0);
			bool paperPortrait = (bool)MainClass.Settings.GetItemValue(this.Name, "Orientation", typeof(bool), false);
			bool symmetric = (bool)MainClass.Settings.GetItemValue(this.Name, "Symmetric", typeof(bool), true);
	
			WelmeRa.Forms.FenviriaForm datawebForm = new WelmeRa.Forms.FenviriaForm(this, this.pOK, this.pCancel, null, null);

			string invalid = "Insert valid number (0-1000)";
			string message = "Invalid number, should be (0-1000)";
			WelmeRa.Components.NumberValidator nv = new WelmeRa.Components.NumberValidator(invalid, message);
			nv.Minimum = 0;
			nv.Maximum = 1000;
			nv.Round = 3;

			textBoxValidator = new WelmeRa.Components.TextBoxValidator();
			textBoxValidator.SetValidator(tbTop, nv);
			textBoxValidator.SetValidator(tbBottom, nv);
			textBoxValidator.SetValidator(tbLeft, nv);
			textBoxValidator.SetValidator(tbRight, nv);

			marginsUnits = new UnitsComboBox(true);
			marginsUnits.Parent = panel6;
			marginsUnits.SelectedIndex = units;

			// The boxes are filled before any TextChanged handler is attached, so these
			// assignments do not run UpdateView.
			tbTop.Text = top.ToString();
			tbBottom.Text = bottom.ToString();
			tbLeft.Text = left.ToString();
			tbRight.Text = right.ToString();

			// Looks for an entry named A4, compared in lower case; with several matches the last
			// one wins. It is used only when no paper size was saved.
			int defaultIndex = -1;
			for (int i = 0; i < document.DefaultPageSettings.PrinterSettings.PaperSizes.Count; i++) {
				System.Drawing.Printing.PaperSize size = document.DefaultPageSettings.PrinterSettings.PaperSizes[i];
				comboBox1.Items.Add(size.PaperName);
				if (size.PaperName.ToLower() == "a4") {
					defaultIndex = i;
				}
			}
			if (paperSize == -1) {
				if (defaultIndex == -1) {
					paperSize = 0;
				}
				else {
					paperSize = defaultIndex;
				}
			}
			// Clamps the index into the list, so a saved 7 with 5 sizes selects 4; with no sizes
			// at all the result is -1 and nothing is selected.
			comboBox1.SelectedIndex = Math.Min(Math.Max(paperSize, 0), comboBox1.Items.Count - 1);

			foreach (System.Drawing.Printing.PaperSource source in document.DefaultPageSettings.PrinterSettings.PaperSources) {
				comboBox2.Items.Add(source.SourceName);
			}
			// With no sources the combo stays empty and its index stays -1.
			if (comboBox2.Items.Count != 0) {
				comboBox2.SelectedIndex = Math.Min(Math.Max(paperSource, 0), comboBox2.Items.Count - 1);
			}

			// A stored true selects radioButton2, the landscape button, which matches OnClosing
			// saving !radioButton1.Checked.
			if (paperPortrait) {
				radioButton2.Checked = true;
			} else {
				radioButton1.Checked = true;
			}

			checkBox1.Checked = symmetric;

			MainClass.Language.Translate(this, this.Name);

			// comboBox1 and both radio buttons get UpdateView before PaperSizeChanged. This order
			// works because UpdateView only invalidates the preview, and the repaint happens
			// later, after paperSize has been updated. The radio buttons use Click, so setting
			// Checked in code raises neither handler.
			EventHandler updateHandler = new EventHandler(this.UpdateView);
			comboBox1.SelectedIndexChanged += updateHandler;
			radioButton1.Click += updateHandler;
			radioButton2.Click += updateHandler;
			tbLeft.TextChanged += updateHandler;
			tbRight.TextChanged += updateHandler;
			tbTop.TextChanged += updateHandler;
			tbBottom.TextChanged += updateHandler;
			marginsUnits.SelectedIndexChanged += updateHandler;
			checkBox1.Click += updateHandler;

			EventHandler paperHandler = new EventHandler(this.PaperSizeChanged);
			comboBox1.SelectedIndexChanged += paperHandler;
			comboBox2.SelectedIndexChanged += paperHandler;
			radioButton1.Click += paperHandler;
			radioButton2.Click += paperHandler;
			pictureBox1.Paint += new PaintEventHandler(PictureBoxOnPaint);

			// Sets newPageSettings, paperSize and the size label, then requests the first preview
			// paint, because no event has fired yet.
			PaperSizeChanged(null, EventArgs.Empty);
			UpdateView(null, EventArgs.Empty);
		}

		/// <summary>
		/// Reads the four boxes through their validators and returns the margins in hundredths of
		/// an inch through the ref parameters; any incoming values are ignored. units is a
		/// marginsUnits index, so 10 with index 0 becomes about 39.37.
		/// </summary>
		public void GetMarginsInHundreths(ref double left, ref double right, ref double top, ref double bottom, int units) {
			left = this.GetCurrentValue(this.tbLeft);
			right = this.GetCurrentValue(this.tbRight);
			top = this.GetCurrentValue(this.tbTop);
			bottom = this.GetCurrentValue(this.tbBottom);

			// Index 0 (millimetres) divides by 0.254 and index 1 (inches) scales by 100. Index 2 reads the value as a percent of
			// the page side, so 10 on a width of 827 gives 82.7. Any other index leaves the values
			// unscaled.
			switch (units) {
				case 0:
					left /= 0.254;
					right /= 0.254;
					top /= 0.254;
					bottom /= 0.254;
					break;
				case 1:
					left *= 100;
					right *= 100;
					top *= 100;
					bottom *= 100;
					break;
				case 2:
					left = this.paperSize.Width * left / 100.0;
					right = this.paperSize.Width * right / 100.0;
					top = this.paperSize.Height * top / 100.0;
					bottom = this.paperSize.Height * bottom / 100.0;
					break;
			}
		}

		/// <summary>
		/// In symmetric mode, copies the focused box's value to the other three. When right, top
		/// and bottom are all unfocused, for example after a click on the checkbox or a change of
		/// units, left is the source. Each Text assignment raises that box's TextChanged and enters
		/// this method again.
		/// </summary>
		private void UpdateView(object obj, EventArgs ea) {
			if (this.checkBox1.Checked) {
				if (this.tbRight.Focused) {
					this.tbLeft.Text = this.GetCurrentValue(this.tbRight).ToString();
					this.tbTop.Text = this.GetCurrentValue(this.tbRight).ToString();
					this.tbBottom.Text = this.GetCurrentValue(this.tbRight).ToString();
				} else if (this.tbTop.Focused) {
					this.tbLeft.Text = this.GetCurrentValue(this.tbTop).ToString();
					this.tbRight.Text = this.GetCurrentValue(this.tbTop).ToString();
					this.tbBottom.Text = this.GetCurrentValue(this.tbTop).ToString();
				} else if (this.tbBottom.Focused) {
					this.tbLeft.Text = this.GetCurrentValue(this.tbBottom).ToString();
					this.tbRight.Text = this.GetCurrentValue(this.tbBottom).ToString();
					this.tbTop.Text = this.GetCurrentValue(this.tbBottom).ToString();
				} else {
					this.tbRight.Text = this.GetCurrentValue(this.tbLeft).ToString();
					this.tbTop.Text = this.GetCurrentValue(this.tbLeft).ToString();
					this.tbBottom.Text = this.GetCurrentValue(this.tbLeft).ToString();
				}
			}

			this.pictureBox1.Invalidate();
		}

		/// <summary>
		/// Centres the page rectangle by halving the leftover width and height. The box size is
		/// reduced by one pixel because DrawRectangle's right and bottom edges fall one pixel
		/// outside the rectangle. Margins go from hundredths to pixels and are floored: a page
		/// drawn 123 pixels wide for an 827-wide sheet with a left margin of 100 gives 123*100/827
		/// = 14.87, so 14 pixels.
		/// </summary>
		private void PictureBoxOnPaint(object obj, PaintEventArgs pea) {
			Size imageSize = Pictures.IsotropicSize.GetIsotropicSize(this.paperSize, new Size(this.pictureBox1.Width - 1, this.pictureBox1.Height - 1), false);
			Rectangle imageRectangle = new Rectangle(new Point((this.pictureBox1.Width - imageSize.Width) >> 1, (this.pictureBox1.Height - imageSize.Height) >> 1), imageSize);
			pea.Graphics.FillRectangle(System.Drawing.Brushes.White, imageRectangle);
			pea.Graphics.DrawRectangle(System.Drawing.Pens.Black, imageRectangle);

			double left = 0;
			double right = 0;
			double top = 0;
			double bottom = 0;
			this.GetMarginsInHundreths(ref left, ref right, ref top, ref bottom, this.marginsUnits.SelectedIndex);

			Point startPosition = new Point((int)Math.Floor(imageRectangle.Width * left / this.paperSize.Width), (int)Math.Floor(imageRectangle.Height * top / this.paperSize.Height));
			// The inner rectangle starts at the scaled left and top margins and ends short of the
			// page edges by the scaled right and bottom margins.
			Rectangle spaceRectangle = new Rectangle(imageRectangle.X + startPosition.X, imageRectangle.Y + startPosition.Y, imageRectangle.Width - startPosition.X - (int)Math.Floor(imageRectangle.Width * right / this.paperSize.Width), imageRectangle.Height - startPosition.Y - (int)Math.Floor(imageRectangle.Height * bottom / this.paperSize.Height));

			pea.Graphics.FillRectangle(this.pageBrush, spaceRectangle);
			pea.Graphics.DrawRectangle(this.marginPen, spaceRectangle);
		}

		/// <summary>
		/// Indexes the printer's collections with the combo indexes, which works because the
		/// constructor filled each combo in collection order. An empty collection is skipped and
		/// leaves the clone's value unchanged.
		/// </summary>
		private void PaperSizeChanged(object obj, EventArgs ea) {
			if (document.DefaultPageSettings.PrinterSettings.PaperSizes.Count != 0) {
				this.newPageSettings.PaperSize = document.DefaultPageSettings.PrinterSettings.PaperSizes[this.comboBox1.SelectedIndex];
			}
			if (document.DefaultPageSettings.PrinterSettings.PaperSources.Count != 0) {
				this.newPageSettings.PaperSource = document.DefaultPageSettings.PrinterSettings.PaperSources[this.comboBox2.SelectedIndex];
			}
			this.newPageSettings.Landscape = this.radioButton2.Checked;

			// The paper size is in hundredths of an inch, width and height swapped for landscape
			// (Mono's Bounds leaves the margins out). The label below converts with 0.254 and
			// rounds up, so 827 gives 211 mm.
			System.Drawing.Printing.PaperSize selectedSize = this.newPageSettings.PaperSize;
			this.paperSize = this.newPageSettings.Landscape ? new Size(selectedSize.Height, selectedSize.Width) : new Size(selectedSize.Width, selectedSize.Height);

			// En mm
			this.label9.Text = System.Convert.ToString(Math.Ceiling((double)this.paperSize.Width * 0.254)) + " mm x " + System.Convert.ToString(Math.Ceiling((double)this.paperSize.Height * 0.254)) + " mm";
		
		}

		/// <summary>
		/// Runs on every close; a Cancel result closes the dialog without checking or saving
		/// anything.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs cea) {
			base.OnClosing(cea);

			if (this.DialogResult == DialogResult.Cancel) {
				return;
			}

			bool invalidMargins = false;

			double left = 0, top = 0, right = 0, bottom = 0;
			string s = "";

			// When validation fails the margins stay at 0, so answering Yes writes zeros into all
			// four boxes.
			if (!this.textBoxValidator.ValidateAll(this, ref s)) {
				invalidMargins = true;
			} else {
				this.GetMarginsInHundreths(ref left, ref right, ref top, ref bottom, this.marginsUnits.SelectedIndex);
				left = Math.Floor(left);
				top = Math.Floor(top);
				right = Math.Floor(right);
				bottom = Math.Floor(bottom);

				// Each margin, floored to whole hundredths, must lie between 0 and half of the
				// matching paper side. >> 1 halves by integer division, so a width of 827 allows
				// at most 413.
				if (left < 0 || left > (this.paperSize.Width >> 1)) {
					invalidMargins = true;
				} else if (right < 0 || right > (this.paperSize.Width >> 1)) {
					invalidMargins = true;
				} else if (top < 0 || top > (this.paperSize.Height >> 1)) {
					invalidMargins = true;
				} else if (bottom < 0 || bottom > (this.paperSize.Height >> 1)) {
					invalidMargins = true;
				}
			}

			if (invalidMargins) {
				// The close is cancelled before the question is asked; answering No leaves the
				// dialog open with the entries untouched.
				cea.Cancel = true;
				if (MainClass.Msg.Show(this, MSG_MARGINS, CommandInterface.MsgType.ExclamationYesNo, this.Name) == DialogResult.No) {
					return;
				}
			}

			// Clamps into the same range checked above, so a left margin of 500 on a width of 827
			// becomes 413.
			left = Math.Max(Math.Min(left, paperSize.Width >> 1), 0);
			right = Math.Max(Math.Min(right, paperSize.Width >> 1), 0);
			top = Math.Max(Math.Min(top, paperSize.Height >> 1), 0);
			bottom = Math.Max(Math.Min(bottom, paperSize.Height >> 1), 0);

			Margins margins = new Margins((int)left, (int)right, (int)top, (int)bottom);

			// After a Yes answer, the clamped margins are written back in the selected units and
			// the dialog stays open, so OK must be pressed again to apply them.
			if (invalidMargins) {
				SetMargins(margins.Left, margins.Right, margins.Top, margins.Bottom);
				return;
			}

			// Only accepted margins reach this point: the clone's paper, source and orientation,
			// plus the floored margins, go into the document's DefaultPageSettings.
			this.document.DefaultPageSettings.Landscape = this.newPageSettings.Landscape;
			this.document.DefaultPageSettings.Margins = margins;
			this.document.DefaultPageSettings.PaperSize = this.newPageSettings.PaperSize;
			this.document.DefaultPageSettings.PaperSource = this.newPageSettings.PaperSource;

			// Saves the margins in the selected units, as the boxes show them, together with the
			// unit index, so the constructor restores them in the same units.
			MainClass.Settings.SetItemValue(this.Name, "Top", this.GetCurrentValue(this.tbTop));
			MainClass.Settings.SetItemValue(this.Name, "Bottom", this.GetCurrentValue(this.tbBottom));
			MainClass.Settings.SetItemValue(this.Name, "Left", this.GetCurrentValue(this.tbLeft));
			MainClass.Settings.SetItemValue(this.Name, "Right", this.GetCurrentValue(this.tbRight));
			MainClass.Settings.SetItemValue(this.Name, "PaperSize", this.comboBox1.SelectedIndex);
			MainClass.Settings.SetItemValue(this.Name, "PaperSource", this.comboBox2.SelectedIndex);
			MainClass.Settings.SetItemValue(this.Name, "Orientation", !this.radioButton1.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Units", this.marginsUnits.SelectedIndex);
			MainClass.Settings.SetItemValue(this.Name, "Symmetric", this.checkBox1.Checked);
		}

		/// <summary>
		/// Reverses GetMarginsInHundreths: converts hundredths back to the selected units and
		/// rounds to three decimals, so 413 in millimetres becomes 104.902. An unknown units index
		/// returns without touching the boxes.
		/// </summary>
		private void SetMargins(double left, double right, double top, double bottom) {
			switch (this.marginsUnits.SelectedIndex) {
				case 0:
					left *= 0.254;
					right *= 0.254;
					top *= 0.254;
					bottom *= 0.254;
					break;
				case 1:
					left /= 100;
					right /= 100;
					top /= 100;
					bottom /= 100;
					break;
				case 2:
					left = left * 100 / this.paperSize.Width;
					right = right * 100 / this.paperSize.Width;
					top = top * 100 / this.paperSize.Height;
					bottom = bottom * 100 / this.paperSize.Height;
					break;
				default:
					return;
			}

			this.tbLeft.Text = System.Convert.ToString(Math.Round(left, 3));
			this.tbRight.Text = System.Convert.ToString(Math.Round(right, 3));
			this.tbTop.Text = System.Convert.ToString(Math.Round(top, 3));
			this.tbBottom.Text = System.Convert.ToString(Math.Round(bottom, 3));
		}

		/// <summary>
		/// Expects each box's Tag to hold a NumberValidator. The value comes from its
		/// GetCorrectValue applied to the current text, not from parsing the text here.
		/// </summary>
		private double GetCurrentValue(TextBox textBox) {
			return ((WelmeRa.Components.NumberValidator)textBox.Tag).GetCorrectValue(textBox.Text);
		}

		/// <summary>
		/// Disposes the designer components container when it exists, then the base form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Lays out three group boxes for paper, orientation and margins, the preview box, the
		/// paper size label, and the pOK and pCancel panels that the constructor passes to
		/// FenviriaForm.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox1 = new GroupBox();
			this.comboBox2 = new ComboBox();
			this.comboBox1 = new ComboBox();
			this.label2 = new Label();
			this.label1 = new Label();
			this.groupBox2 = new GroupBox();
			this.radioButton2 = new RadioButton();
			this.radioButton1 = new RadioButton();
			this.groupBox3 = new GroupBox();
			this.checkBox1 = new CheckBox();
			this.panel6 = new Panel();
			this.label7 = new Label();
			this.label6 = new Label();
			this.label5 = new Label();
			this.label4 = new Label();
			this.label3 = new Label();
			this.pictureBox1 = new PictureBox();
			label8 = new Label();
			label9 = new Label();
			this.tbTop = new TextBox();
			this.tbLeft = new TextBox();
			this.tbRight = new TextBox();
			this.tbBottom = new TextBox();
			this.pOK = new Panel();
			this.pCancel = new Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.comboBox2);
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = FlatStyle.System;
			this.groupBox1.Location = new Point(8, 192);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(216, 88);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Paper";
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox2.Location = new Point(80, 56);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new Size(121, 21);
			this.comboBox2.TabIndex = 3;
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new Point(80, 24);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new Size(121, 21);
			this.comboBox1.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.FlatStyle = FlatStyle.System;
			this.label2.Location = new Point(16, 56);
			this.label2.Name = "label2";
			this.label2.Size = new Size(64, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Source:";
			// 
			// label1
			// 
			this.label1.FlatStyle = FlatStyle.System;
			this.label1.Location = new Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new Size(64, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Size:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButton2);
			this.groupBox2.Controls.Add(this.radioButton1);
			this.groupBox2.FlatStyle = FlatStyle.System;
			this.groupBox2.Location = new Point(8, 288);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(216, 80);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Orientation";
			// 
			// radioButton2
			// 
			this.radioButton2.FlatStyle = FlatStyle.System;
			this.radioButton2.Location = new Point(16, 48);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new Size(192, 24);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "landscape";
			// 
			// radioButton1
			// 
			this.radioButton1.FlatStyle = FlatStyle.System;
			this.radioButton1.Location = new Point(16, 24);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new Size(192, 24);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.Text = "portrait";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.checkBox1);
			this.groupBox3.Controls.Add(this.panel6);
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.tbTop);
			this.groupBox3.Controls.Add(this.tbLeft);
			this.groupBox3.Controls.Add(this.tbRight);
			this.groupBox3.Controls.Add(this.tbBottom);
			this.groupBox3.FlatStyle = FlatStyle.System;
			this.groupBox3.Location = new Point(232, 192);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(272, 176);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Margins";
			// 
			// checkBox1
			// 
			this.checkBox1.FlatStyle = FlatStyle.System;
			this.checkBox1.Location = new Point(168, 144);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new Size(96, 24);
			this.checkBox1.TabIndex = 10;
			this.checkBox1.Text = "symmetric";
			// 
			// panel6
			// 
			this.panel6.Location = new Point(72, 144);
			this.panel6.Name = "panel6";
			this.panel6.Size = new Size(48, 21);
			this.panel6.TabIndex = 9;
			// 
			// label7
			// 
			this.label7.FlatStyle = FlatStyle.System;
			this.label7.Location = new Point(16, 144);
			this.label7.Name = "label7";
			this.label7.Size = new Size(56, 23);
			this.label7.TabIndex = 8;
			this.label7.Text = "Units:";
			// 
			// label6
			// 
			this.label6.FlatStyle = FlatStyle.System;
			this.label6.Location = new Point(104, 120);
			this.label6.Name = "label6";
			this.label6.Size = new Size(56, 23);
			this.label6.TabIndex = 3;
			this.label6.Text = "Bottom";
			this.label6.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.FlatStyle = FlatStyle.System;
			this.label5.Location = new Point(104, 24);
			this.label5.Name = "label5";
			this.label5.Size = new Size(56, 23);
			this.label5.TabIndex = 2;
			this.label5.Text = "Top";
			this.label5.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.FlatStyle = FlatStyle.System;
			this.label4.Location = new Point(224, 72);
			this.label4.Name = "label4";
			this.label4.Size = new Size(40, 23);
			this.label4.TabIndex = 1;
			this.label4.Text = "Right";
			this.label4.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.FlatStyle = FlatStyle.System;
			this.label3.Location = new Point(16, 72);
			this.label3.Name = "label3";
			this.label3.Size = new Size(40, 23);
			this.label3.TabIndex = 0;
			this.label3.Text = "Left";
			this.label3.TextAlign = ContentAlignment.MiddleRight;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new Point(168, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(176, 176);
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// label8
			// 
			label8.FlatStyle = FlatStyle.System;
			label8.Location = new Point(8, 376);
			label8.Name = "label8";
			label8.Size = new Size(128, 23);
			label8.TabIndex = 7;
			label8.Text = "Selected paper size:";
			// 
			// label9
			// 
			label9.FlatStyle = FlatStyle.System;
			label9.Location = new Point(136, 376);
			label9.Name = "label9";
			label9.Size = new Size(208, 23);
			label9.TabIndex = 8;
			label9.Text = "label9";
			// 
			// tbTop
			// 
			this.tbTop.Location = new Point(104, 48);
			this.tbTop.Name = "tbTop";
			this.tbTop.Size = new Size(56, 20);
			this.tbTop.TabIndex = 9;
			this.tbTop.Text = "";
			// 
			// tbLeft
			// 
			this.tbLeft.Location = new Point(64, 72);
			this.tbLeft.Name = "tbLeft";
			this.tbLeft.Size = new Size(56, 20);
			this.tbLeft.TabIndex = 10;
			this.tbLeft.Text = "";
			// 
			// tbRight
			// 
			this.tbRight.Location = new Point(144, 72);
			this.tbRight.Name = "tbRight";
			this.tbRight.Size = new Size(56, 20);
			this.tbRight.TabIndex = 11;
			this.tbRight.Text = "";
			// 
			// tbBottom
			// 
			this.tbBottom.Location = new Point(104, 96);
			this.tbBottom.Name = "tbBottom";
			this.tbBottom.Size = new Size(56, 20);
			this.tbBottom.TabIndex = 12;
			this.tbBottom.Text = "";
			// 
			// pOK
			// 
			this.pOK.Location = new Point(352, 376);
			this.pOK.Name = "pOK";
			this.pOK.Size = new Size(74, 24);
			this.pOK.TabIndex = 9;
			// 
			// pCancel
			// 
			this.pCancel.Location = new Point(432, 376);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new Size(74, 24);
			this.pCancel.TabIndex = 10;
			// 
			// PageSetupDialog
			// 
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(512, 406);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(label9);
			this.Controls.Add(label8);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PageSetupDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Page Setup";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
