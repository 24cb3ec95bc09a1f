/*
 * Edits a WatermarkCommand through a form. Init translates the labels and fills the font list with
 * one sample font per installed family. It then copies the command's settings into the controls
 * while loading is set, so the change events this fires are only counted. After that, each change
 * event calls Invalidate, which reads every control back into the command and calls Preview; the
 * whole form is copied, not only the changed field. Alignment code 1 to 9 maps to radioButtonXY,
 * where X is the column from left to right and Y is the row from top to bottom.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using Languages;
using CommonControls;

namespace Watermark
{
    public partial class WatermarkCommandControl : UserControl, IImageCommandControl
    {
        // the name of the current class, necessary for internationalization
        private const String CLASS_NAME = "WatermarkCommandControl";
		// number of invalid since init
		private Int32 invalidCnt = 0;

        private Language language;
		/// <summary>
		/// The command this control edits in place; Invalidate assigns its properties directly.
		/// </summary>
		private WatermarkCommand cmdImage;

		#region Constructors

		public WatermarkCommandControl(WatermarkCommand cmdImage, Language language)
		{
			InitializeComponent();

			this.cmd = cmdImage;
			this.cmdImage = cmdImage;
			this.language = language;
			// The preview dialog takes its caption from the control.
			this.Text = cmdImage.Text;
		}

		#endregion // Constructors


		#region Methods

		/// <summary>
		/// Nothing to do: the command is built with SelectionSupport.None.
		/// </summary>
		public void DoSelectLayer(object sender, EventArgs e)
        {
            // do nothing
        }

		public void Init()
		{
            // Resets the counter and marks the loading, so that the changes made while loading
            // settings below do not write back or preview.
            invalidCnt = 0;
            loading = true;

            // translate labels
            labelFont.Text = this.language.Translate(
                labelFont.Text, CLASS_NAME);
            // Each label's current text is the key looked up, together with CLASS_NAME.
            labelFontSizeInPoints.Text = this.language.Translate(
                labelFontSizeInPoints.Text, CLASS_NAME);
            checkBoxBold.Text = this.language.Translate(
                checkBoxBold.Text, CLASS_NAME);
            checkBoxItalics.Text = this.language.Translate(
                checkBoxItalics.Text, CLASS_NAME);
            checkBoxUnderline.Text = this.language.Translate(
                checkBoxUnderline.Text, CLASS_NAME);
            checkBoxStrikeout.Text = this.language.Translate(
                checkBoxStrikeout.Text, CLASS_NAME);
			labelFontColor.Text = this.language.Translate(
                labelFontColor.Text, CLASS_NAME);
			labelAlpha.Text = this.language.Translate(
                labelAlpha.Text, CLASS_NAME);
            checkBoxAntiAlias.Text = this.language.Translate(
                checkBoxAntiAlias.Text, CLASS_NAME);
            labelAlignment.Text = this.language.Translate(
                labelAlignment.Text, CLASS_NAME);
			labelHorizontal.Text = this.language.Translate(
                labelHorizontal.Text, CLASS_NAME);
			labelVertical.Text = this.language.Translate(
                labelVertical.Text, CLASS_NAME);
			labelHorizontalUnit.Text = this.language.Translate(
                labelHorizontalUnit.Text, CLASS_NAME);
			labelVerticalUnit.Text = this.language.Translate(
                labelVerticalUnit.Text, CLASS_NAME);
			labelText.Text = this.language.Translate(
                labelText.Text, CLASS_NAME);

			// add font families
			comboBoxFontFamily.MaxDropDownItems = 30;
			comboBoxFontFamily.DropDownWidth = 256;
            // Items are InstalledFont objects in FontFamily.Families order, so the combo index
            // matches that array.
            InstalledFont[] fonts = GetInstalledFonts();
            foreach (InstalledFont font in fonts)
            {
                comboBoxFontFamily.Items.Add(font);
            }

			// loads settings to the controls
			// The family is looked up by the name of the font it gives, which is the family the
			// job draws with where the named one is not installed.
			comboBoxFontFamily.SelectedIndex = GetIndexFontFamily(new Font(this.cmdImage.FontFamily, Font.Size).Name);
			// Each stored value must lie within its NumericUpDown's Minimum and Maximum, or
			// setting Value throws ArgumentOutOfRangeException; the same holds for alpha and the
			// offsets below.
			numericFontSize.Value = (Decimal)this.cmdImage.FontSize;
			// Each box reads one bit of the flag set, e.g. a stored 3 (Bold | Italic) checks Bold
			// and Italics only.
			Boolean isBold = (this.cmdImage.FontStyle & FontStyle.Bold) == FontStyle.Bold;
			Boolean isItalics = (this.cmdImage.FontStyle & FontStyle.Italic) == FontStyle.Italic;
			Boolean isUnderline = (this.cmdImage.FontStyle & FontStyle.Underline) == FontStyle.Underline;
			Boolean isStrikeout = (this.cmdImage.FontStyle & FontStyle.Strikeout) == FontStyle.Strikeout;
			checkBoxBold.Checked = isBold;
			checkBoxItalics.Checked = isItalics;
			checkBoxUnderline.Checked = isUnderline;
			checkBoxStrikeout.Checked = isStrikeout;
			labelFontColorSample.BackColor = this.cmdImage.FontColor;
			numericAlpha.Value = (Decimal)this.cmdImage.Alpha;
			checkBoxAntiAlias.Checked = this.cmdImage.AntiAlias;
			// Layout is suspended while one radio button is checked and then resumed without
			// forcing a layout pass. An alignment outside 1–9 leaves the buttons as they are.
			tableLayoutPanelAlignment.SuspendLayout();
			switch (this.cmdImage.Alignment)
			{
				case 1:
					radioButton11.Checked = true;
					break;
				case 2:
					radioButton21.Checked = true;
					break;
				case 3:
					radioButton31.Checked = true;
					break;
				case 4:
					radioButton12.Checked = true;
					break;
				case 5:
					radioButton22.Checked = true;
					break;
				case 6:
					radioButton32.Checked = true;
					break;
				case 7:
					radioButton13.Checked = true;
					break;
				case 8:
					radioButton23.Checked = true;
					break;
				case 9:
					radioButton33.Checked = true;
					break;
				default:
					break;
			}
			tableLayoutPanelAlignment.ResumeLayout(false);
			numericHorizontal.Value = (Decimal)this.cmdImage.HOffset;
			numericVertical.Value = (Decimal)this.cmdImage.VOffset;
			textBoxText.Text = this.cmdImage.StrText;
			// Cleared last, so only changes made after Init write back and preview.
			loading = false;
		}

		/// <summary>
		/// Builds one sample font per installed family in the control's own size. Each uses the
		/// first style the family offers, tried in the order Regular, Bold, Italic, Underline,
		/// Strikeout.
		/// </summary>
		private InstalledFont[] GetInstalledFonts()
        {
            FontFamily[] ffs = FontFamily.Families;
            InstalledFont[] ifs = new InstalledFont[ffs.Length];

            // styles in order of preference
            FontStyle[] styles = new FontStyle[] { FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.Underline, FontStyle.Strikeout };

            int i = 0;
            foreach (FontFamily ff in ffs)
            {
                InstalledFont f = new InstalledFont();

                foreach (FontStyle fs in styles)
                {
                    if (ff.IsStyleAvailable(fs))
                    {
                        f.Font = new Font(ff, Font.Size, fs);
                        f.FontStyle = fs;
                        // Stops at the first available style, e.g. a family lacking Regular but
                        // offering Bold gets Bold.
                        break;
                    }
                }
                // A family offering none of the five styles falls back to the control's own style.
                if (f.Font == null)
                {
                    f.Font = new Font(ff, Font.Size, this.Font.Style);
                    f.FontStyle = this.Font.Style;
                }

                ifs[i] = f;
                i++;
            }

            return (ifs);
        }

		/// <summary>
		/// Linear search comparing each sample font's Name exactly; the first match wins. A result
		/// of -1 means no match, which leaves the combo box without a selection.
		/// </summary>
		private Int32 GetIndexFontFamily(String name)
		{
			Int32 index = 0;
			foreach (InstalledFont ifamily in comboBoxFontFamily.Items)
			{
				if (ifamily.Font.Name.Equals(name))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		// invalidation management
		private void Invalidate()
		{
			// Changes made while Init loads the settings are only counted; every later change
			// writes the controls back and previews.
			if (!loading)
			{
				// The family is stored as the sample font's Name, the same value Init's lookup
				// compares, so reopening the control finds the entry again.
				this.cmdImage.FontFamily = ((InstalledFont)comboBoxFontFamily.SelectedItem).Font.Name;
				// Decimal values convert directly; the casts to Byte and UInt16 below drop any
				// fraction.
				this.cmdImage.FontSize = (Single)numericFontSize.Value;
				// Rebuilt from Regular, which has no bits, plus one flag per checked box, e.g.
				// Bold and Underline give 1 | 4 = 5.
				FontStyle style = FontStyle.Regular;
				if (checkBoxBold.Checked)
				{
					style |= FontStyle.Bold;
				}
				if (checkBoxItalics.Checked)
				{
					style |= FontStyle.Italic;
				}
				if (checkBoxUnderline.Checked)
				{
					style |= FontStyle.Underline;
				}
				if (checkBoxStrikeout.Checked)
				{
					style |= FontStyle.Strikeout;
				}
				this.cmdImage.FontStyle = style;
				this.cmdImage.FontColor = labelFontColorSample.BackColor;
				this.cmdImage.Alpha = (Byte)numericAlpha.Value;
				this.cmdImage.AntiAlias = checkBoxAntiAlias.Checked;
				// Buttons are tried in alignment order; if none is checked, Alignment keeps its
				// previous value.
				if (radioButton11.Checked)
				{
					this.cmdImage.Alignment = 1;
				}
				else if (radioButton21.Checked)
				{
					this.cmdImage.Alignment = 2;
				}
				else if (radioButton31.Checked)
				{
					this.cmdImage.Alignment = 3;
				}
				else if (radioButton12.Checked)
				{
					this.cmdImage.Alignment = 4;
				}
				else if (radioButton22.Checked)
				{
					this.cmdImage.Alignment = 5;
				}
				else if (radioButton32.Checked)
				{
					this.cmdImage.Alignment = 6;
				}
				else if (radioButton13.Checked)
				{
					this.cmdImage.Alignment = 7;
				}
				else if (radioButton23.Checked)
				{
					this.cmdImage.Alignment = 8;
				}
				else if (radioButton33.Checked)
				{
					this.cmdImage.Alignment = 9;
				}
				this.cmdImage.HOffset = (UInt16)numericHorizontal.Value;
				this.cmdImage.VOffset = (UInt16)numericVertical.Value;
				this.cmdImage.StrText = textBoxText.Text;

				// Preview runs after every field has been written, so it sees the whole form.
				Preview();
			}
			// Counted whether or not loading is set.
			invalidCnt++;
		}

		#endregion // Methods

		#region Events

        /// <summary>
        /// All the handlers here lead to Invalidate, which rereads every control, so which one
        /// changed does not matter.
        /// </summary>
        public void numeric_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

		private void buttonFontColorSample_Click(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
            cd.Color = labelFontColorSample.BackColor;
			// Cancelling leaves the colour and the command unchanged; only OK applies the new
			// colour and refreshes.
			if (cd.ShowDialog() == DialogResult.OK)
			{
				labelFontColorSample.BackColor = cd.Color;
				Invalidate();
			}
		}

		private void comboBoxFontFamily_SelectedIndexChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void textBoxText_TextChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		#endregion

        private void labelFontColorSample_Click(object sender, EventArgs e)
        {

        }
	}
}
