/*
 * An integer spin box: a text box with '+' and '-' buttons, whose value is kept within the
 * Minimum..Maximum range held in a NumberValidator. Setting Value clamps the number, rewrites the
 * text, refreshes the buttons and raises ValueChanged. Typed text updates the value only when the
 * validator accepts it, and the buttons step from the number currently in the text box.
 */
using System.Drawing;

using System.Windows.Forms;

using WelmeRa.Components;

namespace WelmeRa.Controls
{
    public sealed class NumberBox : Panel
    {
        int value;

        TextBox tbNumber;
        PushButton bPlus, bMinus;

        bool updating = false;

        NumberValidator numberValidator;
        TextBoxValidator textBoxValidator;

        public int Minimum
        {
            get { return (int) this.numberValidator.Minimum; }
            set
            {
                // The tooltip shows the bound; reassigning Value afterwards re-clamps the current
                // value to the new range.
                this.bMinus.SetToolTipText ("..." + value.ToString ());
                this.numberValidator.Minimum = value;
                this.Value = this.value;
            }
        }

        public int Maximum
        {
            get { return (int) this.numberValidator.Maximum; }
            set
            {
                this.bPlus.SetToolTipText ("..." + value.ToString ());
                this.numberValidator.Maximum = value;
                this.Value = this.value;
            }
        }

        public int Value
        {
            get { return this.value; }
            set
            {
                // ValueChanged is raised even when the clamped value equals the old one.
                if (value < this.Minimum) this.value = this.Minimum;
                else if (value > this.Maximum) this.value = this.Maximum;
                else this.value = value;

                // The flag makes TextBoxNumberOnTextChanged ignore this programmatic text change.
                this.updating = true;
                this.tbNumber.Text = this.value.ToString ();
                this.updating = false;

                this.UpdatePlusMinus ();
                this.PerformValueChanged ();
            }
        }

        public event System.EventHandler ValueChanged;



        public NumberBox ():
            base ()
        {
            this.tbNumber = new TextBox ();
            this.tbNumber.Parent = this;
            // The text is set before TextChanged is hooked up, and the validator is configured
            // directly, because the Minimum and Maximum setters use the buttons, which do not
            // exist yet.
            this.tbNumber.Text = this.value.ToString ();

            this.numberValidator = new NumberValidator ("", "");
            this.numberValidator.Minimum = 0;
            this.numberValidator.Maximum = 100;
            this.textBoxValidator = new TextBoxValidator ();
            this.textBoxValidator.SetValidator (this.tbNumber, this.numberValidator);

            this.bPlus = new PushButton ("+");
            this.bPlus.TabStop = false;
            this.bPlus.Parent = this;

            this.bMinus = new PushButton ("-");
            this.bMinus.TabStop = false;
            this.bMinus.Parent = this;

            this.bPlus.Click += new System.EventHandler (this.ButtonPlusOnClick);
            this.bMinus.Click += new System.EventHandler (this.ButtonMinusOnClick);
            this.tbNumber.TextChanged += new System.EventHandler (this.TextBoxNumberOnTextChanged);
        }

        void TextBoxNumberOnTextChanged (object obj, System.EventArgs ea)
        {
            // Text that is out of range or cannot be parsed is ignored, and Value stays as it was.
            if (this.updating || !this.numberValidator.Valid (this.tbNumber.Text)) return;
            this.value = this.GetTextBoxNumber ();
            this.UpdatePlusMinus ();
            this.PerformValueChanged ();
        }

        void ButtonPlusOnClick (object obj, System.EventArgs ea)
        {
            this.Value = this.GetTextBoxNumber () + 1;
        }

        void ButtonMinusOnClick (object obj, System.EventArgs ea)
        {
            this.Value = this.GetTextBoxNumber () - 1;
        }

        void UpdatePlusMinus ()
        {
            this.bMinus.Enabled = this.value != this.Minimum;
            this.bPlus.Enabled = this.value != this.Maximum;
        }

        /// <summary>
        /// Falls back to the current value when the text is not an int, e.g. empty text or "2.5",
        /// which the validator accepts but int.Parse rejects.
        /// </summary>
        int GetTextBoxNumber ()
        {
            int num = -1;
            try
            {
                num = int.Parse (this.tbNumber.Text);
            }
            catch
            {
                num = this.value;
            }
            return num;
        }

        void PerformValueChanged ()
        {
            if (this.ValueChanged != null)
                this.ValueChanged (this, System.EventArgs.Empty);
        }

        protected override void OnResize (System.EventArgs ea)
        {
            // The buttons are squares half the height, stacked at the right: for Height 20, the
            // text box is Width-12 wide, '+' spans y 0..9, and '-' starts at y 9, overlapping it
            // by one pixel.
            int size = this.Height >> 1;
            this.tbNumber.Bounds = new Rectangle (0, 0, this.Width - size - 2, this.Height);
            this.bPlus.Bounds = new Rectangle (this.Width - size, 0, size, size);
            this.bMinus.Bounds = new Rectangle (this.Width - size, size - 1, size, size);
        }
    }
}
