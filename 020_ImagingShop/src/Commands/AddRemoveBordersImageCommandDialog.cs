/*
 * Lets the user enter four border margins in pixels, percent, inches or centimeters, shows the
 * resulting output size, and on OK writes whole-pixel margins and a canvas color into the
 * ResizeImageCommand. Margins are kept internally in pixels in top, bottom, left and right; the
 * Size* properties convert between those fields and the unit selected in cbUnits. SetPreview must
 * run before editing, because it supplies the source size and resolution that every conversion
 * uses, and it resets all margins to zero. The updating flag keeps the TextChanged handlers from
 * reacting while the code itself rewrites the boxes. The symmetric, units and color choices are
 * read from settings in the constructor and saved back only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using CommandInterface;
using ViewerControls;
using Pictures;
using WelmeRa.Forms;
using WelmeRa.Components;

namespace ImagingShop.Commands
{
	public sealed class AddRemoveBordersImageCommandDialog : System.Windows.Forms.Form, IImageCommandControl, IImageCommandControlPreview
    {
        /// <summary>
        /// Bounds for the number typed in each box, checked in whatever unit is currently selected,
        /// not in pixels.
        /// </summary>
        private const int MIN_VALUE = -8192;

        private const int MAX_VALUE = 8192;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox2;        
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
		private System.Windows.Forms.CheckBox chbSymmetric;
        private System.Windows.Forms.TextBox tbLeft;
        private System.Windows.Forms.TextBox tbTop;
        private System.Windows.Forms.TextBox tbBottom;
		private System.Windows.Forms.Panel pColor;        
        private System.Windows.Forms.ComboBox cbUnits;
        private System.Windows.Forms.Label lInputSize;
		private System.Windows.Forms.Panel pDefaults;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.Panel pCancel;
        private System.Windows.Forms.TextBox tbRight;
        private System.Windows.Forms.Label lOutputSize;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Receives the rounded margins and color in ButtonOKOnClick and is exposed through
        /// Command.
        /// </summary>
        private ResizeImageCommand cmd;
        
        private TextBoxValidator textBoxValidator;

        /// <summary>
        /// Pixel size of the source bitmap, set in SetPreview; used as the divisor for percent
        /// conversion and as the base of NewSize.
        /// </summary>
        private Size oldSize;

        /// <summary>
        /// Source resolution in pixels per inch, set in SetPreview; used for the inch and
        /// centimeter conversions.
        /// </summary>
        private SizeF resolution;

        /// <summary>
        /// Margins in pixels as doubles, since unit conversion can give fractions; they are rounded
        /// only in NewSize and when written to the command.
        /// </summary>
        private double top;
        private double bottom;
        private double left;
        private double right;

        public ImageCommand Command
        {
            get 
            {
                return this.cmd;
            }
        }
        
        public bool AllowPreview 
        {
            get 
            {
                return true;
            }
        }
		
		/// <summary>
		/// Adds the margins to the source size, for example 800 × 600 with left = right = 10 and
		/// top = bottom = -5 gives 820 × 590; any result with a zero or negative side becomes
		/// Size.Empty.
		/// </summary>
		private Size NewSize
        {
			get
            {            
			    Size newSize = new Size((int)Math.Round(oldSize.Width + this.left + this.right), (int)Math.Round(oldSize.Height + this.top + this.bottom));
                return (newSize.Width <= 0 || newSize.Height <= 0) ? Size.Empty : newSize;
			}
		}

        /// <summary>
        /// The getter shows the pixel margin in the current unit, rounded to two decimals; the
        /// setter converts back to pixels and, when symmetric, copies the same pixel count to every
        /// side. Because only the vertical base is used, 10 percent on an 800 × 600 image sets all
        /// sides to 60 px, so left then reads 7.5 percent.
        /// </summary>
        private double SizeTop
        {
            get 
            {
                return Math.Round(this.ConvertToSize(this.top, true), 2);
            }
            set 
            {
                double tmp = this.ConvertToPixels(value, true);

                this.top = tmp;

                if (this.chbSymmetric.Checked)
                {
                    this.bottom = tmp;
                    this.left = tmp;
                    this.right = tmp;
                }
            }
        }

        private double SizeBottom
        {
            get 
            {
                return Math.Round(this.ConvertToSize(this.bottom, true), 2);
            }
            set 
            {
                double tmp = this.ConvertToPixels(value, true);

                this.bottom = tmp;

                if (this.chbSymmetric.Checked)
                {
                    this.top = tmp;
                    this.left = tmp;
                    this.right = tmp;
                }
            }
        }

        private double SizeLeft
        {
            get
            {
                return Math.Round(this.ConvertToSize(this.left, false), 2);
            }
            set
            {
                double tmp = this.ConvertToPixels(value, false);

                this.left = tmp;

                if (this.chbSymmetric.Checked)
                {
                    this.top = tmp;
                    this.bottom = tmp;
                    this.right = tmp;
                }
            }
        }

        private double SizeRight
        {
            get 
            {
                return Math.Round(this.ConvertToSize(this.right, false), 2);
            }
            set 
            {
                double tmp = this.ConvertToPixels(value, false);

                this.right = tmp;

                if (this.chbSymmetric.Checked)
                {
                    this.top = tmp;
                    this.bottom = tmp;
                    this.left = tmp;
                }
            }
        }

        /// <summary>
        /// Starts true so text changes before the first ResetTextBoxes are ignored; ResetTextBoxes
        /// is what first clears it.
        /// </summary>
        private bool updating = true;


        public AddRemoveBordersImageCommandDialog(ResizeImageCommand cmd)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.cmd = cmd;
			
			// ButtonOK and ButtonDefaults used below are obtained from this object, which is built
			// over the three placeholder panels.
			FenviriaForm form = new FenviriaForm(this, pOK, pCancel, pDefaults, null);
			
			string valid = "(" + MIN_VALUE.ToString() + " - " + MAX_VALUE.ToString() + ")";
			string verifyTextInvalid = MainClass.Language.Translate("Insert a valid number", this.Name) + " " + valid + ".";
			string wrongTextInvalid = MainClass.Language.Translate("Invalid text. Insert a number", this.Name) + " " + valid + ".";
			
			// One validator instance is shared by all four boxes, with the range text appended to
			// both error messages.
			NumberValidator validator = new NumberValidator(verifyTextInvalid, wrongTextInvalid);
            validator.Minimum = MIN_VALUE;
            validator.Maximum = MAX_VALUE;
			
			this.textBoxValidator = new TextBoxValidator();
			this.textBoxValidator.SetValidator(tbTop, validator);
			this.textBoxValidator.SetValidator(tbBottom, validator);
			this.textBoxValidator.SetValidator(tbLeft, validator);
			this.textBoxValidator.SetValidator(tbRight, validator);
					
			bool symmetric = (bool)MainClass.Settings.GetItemValue(this.Name, "Symmetric", typeof(bool), true);
			int unit= (int)MainClass.Settings.GetItemValue(this.Name, "Units", typeof(int), 0);
			Color color = (Color)MainClass.Settings.GetItemValue(this.Name, "CanvasColor", typeof(Color), Color.White);
			
			this.chbSymmetric.Checked = symmetric;
			// Clamps a stored unit index to the list, so a stored 7 becomes 3 and -1 becomes 0.
			this.cbUnits.SelectedIndex = Math.Min(Math.Max(unit, 0), this.cbUnits.Items.Count-1);
			this.pColor.BackColor = color;
			
			this.chbSymmetric.Checked = true;		
			MainClass.Language.Translate(this, this.Name);			

            // Handlers are attached only after the initial values are set, so setting
            // SelectedIndex above does not call ResetTextBoxes before any image size is known.
            this.tbTop.TextChanged += new EventHandler(this.TextBoxTopOnTextChanged);
            this.tbBottom.TextChanged += new EventHandler(this.TextBoxBottomOnTextChanged);
            this.tbLeft.TextChanged += new EventHandler(this.TextBoxLeftOnTextChanged);
            this.tbRight.TextChanged += new EventHandler(this.TextBoxRightOnTextChanged);
            this.chbSymmetric.Click += new EventHandler(this.CheckBoxSymmetricOnClick);
			this.cbUnits.SelectedIndexChanged += new EventHandler(ComboBoxUnitsOnSelectedIndexChanged);
            this.pColor.Click += new EventHandler(this.PanelColorOnClick);
            form.ButtonOK.Click += new EventHandler(this.ButtonOKOnClick);
			form.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);            
		}
		
		public void UpdateView()
		{
		}
		
		/// <summary>
		/// Captures the source size and resolution, zeroes the margins through SetDefaults, and
		/// fills both size labels.
		/// </summary>
		public void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask)
        {
            this.oldSize = picture.Bitmap.Size;
            this.resolution = picture.Resolution;
            this.SetDefaults();
            
            lInputSize.Text = GetSizeString(this.oldSize.Width, this.oldSize.Height);
            UpdateSizeLabel();
        }

        /// <summary>
        /// Returns at once while the boxes are being rewritten by code. Otherwise it parses the
        /// text with the validator held in the box's Tag, stores it as the top margin, and rewrites
        /// only the other three boxes, so symmetric copies appear without disturbing the text being
        /// typed. The flag is cleared before the output size label is refreshed.
        /// </summary>
        private void TextBoxTopOnTextChanged(object obj, EventArgs ea)
        {
            if (this.updating) { return; }
            this.updating = true;
            TextBox tb = (TextBox)obj;
            double val = ((NumberValidator)tb.Tag).GetCorrectValue(tb.Text);
            this.SizeTop = val;
            this.tbBottom.Text = this.SizeBottom.ToString();
            this.tbLeft.Text = this.SizeLeft.ToString();
            this.tbRight.Text = this.SizeRight.ToString();
            this.updating = false;
            UpdateSizeLabel();
        }

        /// <summary>
        /// Same sequence as the top handler, driven by the bottom margin.
        /// </summary>
        private void TextBoxBottomOnTextChanged(object obj, EventArgs ea)
        {
            if (this.updating) { return; }
            this.updating = true;
            TextBox tb = (TextBox)obj;
            double val = ((NumberValidator)tb.Tag).GetCorrectValue(tb.Text);
            this.SizeBottom = val;
            this.tbTop.Text = this.SizeTop.ToString();
            this.tbLeft.Text = this.SizeLeft.ToString();
            this.tbRight.Text = this.SizeRight.ToString();
            this.updating = false;
            UpdateSizeLabel();
        }

        /// <summary>
        /// Same sequence as the top handler, driven by the left margin.
        /// </summary>
        private void TextBoxLeftOnTextChanged(object obj, EventArgs ea)
        {
            if (this.updating) { return; }
            this.updating = true;
            TextBox tb = (TextBox)obj;
            double val = ((NumberValidator)tb.Tag).GetCorrectValue(tb.Text);
            this.SizeLeft = val;
            this.tbTop.Text = this.SizeTop.ToString();
            this.tbBottom.Text = this.SizeBottom.ToString();
            this.tbRight.Text = this.SizeRight.ToString();
            this.updating = false;
            UpdateSizeLabel();
        }

        /// <summary>
        /// Same sequence as the top handler, driven by the right margin.
        /// </summary>
        private void TextBoxRightOnTextChanged(object obj, EventArgs ea)
        {
            if (this.updating) { return; }
            this.updating = true;
            TextBox tb = (TextBox)obj;
            double val = ((NumberValidator)tb.Tag).GetCorrectValue(tb.Text);
            this.SizeRight = val;
            this.tbTop.Text = this.SizeTop.ToString();
            this.tbBottom.Text = this.SizeBottom.ToString();
            this.tbLeft.Text = this.SizeLeft.ToString();
            this.updating = false;
            UpdateSizeLabel();
        }

        /// <summary>
        /// Only redisplays the boxes; margins that already differ stay unequal until one of them is
        /// edited with symmetric checked.
        /// </summary>
        private void CheckBoxSymmetricOnClick(object obj, EventArgs ea)
        {
            this.ResetTextBoxes();
        }

		/// <summary>
		/// The stored pixel margins are kept and only their display changes, so 96 px at 96 pixels
		/// per inch shows as 1 after switching to inches.
		/// </summary>
		private void ComboBoxUnitsOnSelectedIndexChanged(object obj, EventArgs ea)
        {
			this.ResetTextBoxes();
		}

        private void PanelColorOnClick(object obj, EventArgs ea)
        {
            // The panel color changes only if the color dialog is confirmed, and the dialog is
            // disposed on either outcome.
            ColorDialog dialog = new ColorDialog();
            dialog.AllowFullOpen = true;
            dialog.AnyColor = true;
            dialog.Color = this.pColor.BackColor;
            
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.pColor.BackColor = dialog.Color;
            }
            dialog.Dispose();
        }

		/// <summary>
		/// Math.Round rounds halves to even here, so 10.5 px becomes 10 and 11.5 px becomes 12.
		/// </summary>
		private void ButtonOKOnClick(object obj, EventArgs ea)
        {
			this.cmd.Top = (int)Math.Round(this.top);
            this.cmd.Bottom = (int)Math.Round(this.bottom);
            this.cmd.Left = (int)Math.Round(this.left);
            this.cmd.Right = (int)Math.Round(this.right);
            this.cmd.CanvasColor = this.pColor.BackColor;
		}
		
		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
        {
			this.SetDefaults();
		}
		
		/// <summary>
		/// Clears every margin to zero pixels and refreshes the boxes; the output size label is
		/// left unchanged.
		/// </summary>
		private void SetDefaults()
        {
			this.top = 0;
            this.bottom = 0;
            this.left = 0;
            this.right = 0;
            this.ResetTextBoxes();
		}

        /// <summary>
        /// Sets updating so these assignments do not reach the TextChanged handlers, and leaves it
        /// false afterwards so that user edits are handled.
        /// </summary>
        private void ResetTextBoxes()
        {
            this.updating = true;
			this.tbTop.Text = this.SizeTop.ToString();
            this.tbBottom.Text = this.SizeBottom.ToString();
            this.tbLeft.Text = this.SizeLeft.ToString();
            this.tbRight.Text = this.SizeRight.ToString();
            this.updating = false;
        }

		private void UpdateSizeLabel()
        {
			Size newSize = this.NewSize;
			this.lOutputSize.Text = GetSizeString(newSize.Width, newSize.Height);			
		}
		
		/// <summary>
		/// Builds a string like "820 × 590 px", with each number passed through NumberFormatter.
		/// </summary>
		private string GetSizeString(int width, int height)
        {
			return NumberFormatter.Format(width.ToString()) + " × " + NumberFormatter.Format(height.ToString()) + " px";
		}

        /// <summary>
        /// Turns pixels into the selected unit: 60 px of a 600 px height is 10 percent; 150 px at
        /// 300 pixels per inch is 0.5 inch, which is 1.27 cm. An unknown index yields 0.
        /// </summary>
        private double ConvertToSize(double val, bool vertical)
        {
            switch(this.cbUnits.SelectedIndex)
            {
                case 0:
                    // pixels
                    return val;
                case 1:
                    // percent
                    return val * 100 / (vertical ? this.oldSize.Height : this.oldSize.Width);
                case 2:
                    // inches
                    return val / (vertical ? this.resolution.Height : this.resolution.Width);
                case 3:
                    // centimeters
                    return val * 2.54 / (vertical ? this.resolution.Height : this.resolution.Width);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The inverse of ConvertToSize: 10 percent of a 600 px height is 60 px; 1.27 cm at 300
        /// pixels per inch is 150 px. An unknown index yields 0.
        /// </summary>
        private double ConvertToPixels(double val, bool vertical)
        {
            switch(this.cbUnits.SelectedIndex)
            {
			    case 0:
				    // pixels
				    return val;
			    case 1:
				    // percent
				    return val * (vertical ? this.oldSize.Height : this.oldSize.Width) / 100;
			    case 2:
                    // inches
                    return val * (vertical ? this.resolution.Height : this.resolution.Width);
                case 3:
                    // centimeters
                    return val * (vertical ? this.resolution.Height : this.resolution.Width) / 2.54;
                default:
                    return 0;
            }
        }
			
		protected override void OnClosing(System.ComponentModel.CancelEventArgs cea)
        {
			base.OnClosing(cea);
			
			string text = "";
			// All boxes are validated only when closing with OK; on failure the message is shown
			// and cancelling the close keeps the dialog open for correction.
			if (this.DialogResult == DialogResult.OK && !this.textBoxValidator.ValidateAll(this, ref text))
            {
				MainClass.Msg.Show(this, text, MsgType.Error);
				cea.Cancel = true;
			}
		}
		
		protected override void OnClosed(EventArgs ea)
        {
			// Choices are saved only on OK, so cancelling leaves the stored symmetric, units and
			// color settings unchanged.
			if (this.DialogResult == DialogResult.OK)
            {
				MainClass.Settings.SetItemValue(this.Name, "Symmetric", this.chbSymmetric.Checked);
				MainClass.Settings.SetItemValue(this.Name, "Units", this.cbUnits.SelectedIndex);
				MainClass.Settings.SetItemValue(this.Name, "CanvasColor", this.pColor.BackColor);
			}
			
			base.OnClosed(ea);
		}


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on explicit disposal, then lets the base form
            // release its own resources.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code



        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chbSymmetric = new System.Windows.Forms.CheckBox();
            this.tbRight = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbLeft = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbTop = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbBottom = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pColor = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.cbUnits = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lOutputSize = new System.Windows.Forms.Label();
            this.lInputSize = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.pDefaults = new System.Windows.Forms.Panel();
            this.pOK = new System.Windows.Forms.Panel();
            this.pCancel = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chbSymmetric);
            this.groupBox1.Controls.Add(this.tbRight);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbLeft);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbTop);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbBottom);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 232);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Margins";
            // 
            // chbSymmetric
            // 
            this.chbSymmetric.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chbSymmetric.Location = new System.Drawing.Point(16, 200);
            this.chbSymmetric.Name = "chbSymmetric";
            this.chbSymmetric.Size = new System.Drawing.Size(176, 24);
            this.chbSymmetric.TabIndex = 8;
            this.chbSymmetric.Text = "symmetric";
            // 
            // tbRight
            // 
            this.tbRight.Location = new System.Drawing.Point(104, 104);
            this.tbRight.Name = "tbRight";
            this.tbRight.Size = new System.Drawing.Size(64, 20);
            this.tbRight.TabIndex = 7;
            this.tbRight.Text = "";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Location = new System.Drawing.Point(104, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 23);
            this.label4.TabIndex = 6;
            this.label4.Text = "Right:";
            // 
            // tbLeft
            // 
            this.tbLeft.Location = new System.Drawing.Point(16, 104);
            this.tbLeft.Name = "tbLeft";
            this.tbLeft.Size = new System.Drawing.Size(64, 20);
            this.tbLeft.TabIndex = 5;
            this.tbLeft.Text = "";
            // 
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(16, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 4;
            this.label3.Text = "Left:";
            // 
            // tbTop
            // 
            this.tbTop.Location = new System.Drawing.Point(56, 48);
            this.tbTop.Name = "tbTop";
            this.tbTop.Size = new System.Drawing.Size(64, 20);
            this.tbTop.TabIndex = 3;
            this.tbTop.Text = "";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(56, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "Top:";
            // 
            // tbBottom
            // 
            this.tbBottom.Location = new System.Drawing.Point(56, 160);
            this.tbBottom.Name = "tbBottom";
            this.tbBottom.Size = new System.Drawing.Size(64, 20);
            this.tbBottom.TabIndex = 1;
            this.tbBottom.Text = "";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Location = new System.Drawing.Point(56, 136);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Bottom:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pColor);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.cbUnits);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(216, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(232, 120);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            // 
            // pColor
            // 
            this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pColor.Location = new System.Drawing.Point(16, 80);
            this.pColor.Name = "pColor";
            this.pColor.Size = new System.Drawing.Size(96, 24);
            this.pColor.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label6.Location = new System.Drawing.Point(16, 56);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 23);
            this.label6.TabIndex = 2;
            this.label6.Text = "Canvas color:";
            // 
            // cbUnits
            // 
            this.cbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUnits.Items.AddRange(new object[] {
                                                         "pixels",
                                                         "percent",
                                                         "inches",
                                                         "centimeters"});
            this.cbUnits.Location = new System.Drawing.Point(120, 24);
            this.cbUnits.Name = "cbUnits";
            this.cbUnits.Size = new System.Drawing.Size(96, 21);
            this.cbUnits.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label5.Location = new System.Drawing.Point(16, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 23);
            this.label5.TabIndex = 0;
            this.label5.Text = "Units:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lOutputSize);
            this.groupBox3.Controls.Add(this.lInputSize);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(216, 136);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(232, 104);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Info";
            // 
            // lOutputSize
            // 
            this.lOutputSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lOutputSize.Location = new System.Drawing.Point(112, 48);
            this.lOutputSize.Name = "lOutputSize";
            this.lOutputSize.Size = new System.Drawing.Size(112, 23);
            this.lOutputSize.TabIndex = 3;
            // 
            // lInputSize
            // 
            this.lInputSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lInputSize.Location = new System.Drawing.Point(112, 24);
            this.lInputSize.Name = "lInputSize";
            this.lInputSize.Size = new System.Drawing.Size(112, 23);
            this.lInputSize.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label8.Location = new System.Drawing.Point(16, 48);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 23);
            this.label8.TabIndex = 1;
            this.label8.Text = "Output size:";
            // 
            // label7
            // 
            this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label7.Location = new System.Drawing.Point(16, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 23);
            this.label7.TabIndex = 0;
            this.label7.Text = "Input size:";
            // 
            // pDefaults
            // 
            this.pDefaults.Location = new System.Drawing.Point(216, 256);
            this.pDefaults.Name = "pDefaults";
            this.pDefaults.Size = new System.Drawing.Size(74, 24);
            this.pDefaults.TabIndex = 3;
            // 
            // pOK
            // 
            this.pOK.Location = new System.Drawing.Point(296, 256);
            this.pOK.Name = "pOK";
            this.pOK.Size = new System.Drawing.Size(74, 24);
            this.pOK.TabIndex = 4;
            // 
            // pCancel
            // 
            this.pCancel.Location = new System.Drawing.Point(376, 256);
            this.pCancel.Name = "pCancel";
            this.pCancel.Size = new System.Drawing.Size(74, 24);
            this.pCancel.TabIndex = 4;
            // 
            // AddRemoveBordersImageCommandDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(456, 286);
            this.Controls.Add(this.pOK);
            this.Controls.Add(this.pDefaults);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddRemoveBordersImageCommandDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add or Remove Borders";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
	    }
}
