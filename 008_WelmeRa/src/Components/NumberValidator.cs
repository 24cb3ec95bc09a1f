/*
 * Validates and clamps decimal text against a Minimum..Maximum range, 0 to 100 by default, using
 * its own parser that takes '.' or ',' as the decimal mark, and filters key presses down to
 * characters a number can contain.
 */
using System;

using System.Windows.Forms;

namespace WelmeRa.Components
{
    public sealed class NumberValidator : TextValidator, ITextValidatorKeyPress
    {
        double minimum;
        double maximum = 100;
        ushort round = 2;



        public double Minimum
        {
            get { return this.minimum; }
            set
            {
                // Minimum can never exceed Maximum and vice versa, so the order of setting
                // matters: raising both bounds above 100 needs Maximum set first.
                this.minimum = Math.Min (value, this.maximum);
            }
        }

        public double Maximum
        {
            get { return this.maximum; }
            set
            {
                this.maximum = Math.Max (value, this.minimum);
            }
        }

        public ushort Round
        {
            get { return this.round; }
            set { this.round = value; }
        }



        public NumberValidator (string infoText, string errorText):
            base (infoText, errorText)
        {
        }

        public override bool Valid (string text)
        {
            double num = -1;
            return this.ParseDouble (text, ref num);
        }

        public void OnKeyPress (object obj, KeyPressEventArgs kpea)
        {
            // Only single characters are filtered here; the position and count of '-' or
            // separators are left to Valid.
            if (!char.IsDigit (kpea.KeyChar) && (kpea.KeyChar != '-') && (kpea.KeyChar != (char) Keys.Back) && (kpea.KeyChar != ',') && (kpea.KeyChar != '.'))
                kpea.Handled = true;
        }

        public string GetCorrectValue (double val)
        {
            // Clamps first, then rounds to Round decimals: with 0..100 and Round 2, 3.14159 gives
            // "3.14" and 123.4 gives "100".
            return Convert.ToString (Math.Round (Math.Min (Math.Max (val, this.minimum), this.maximum), this.round));
        }

        public double GetCorrectValue (string text)
        {
            double num = -1;
            if (!this.ParseDouble (text, ref num))
                return this.minimum;
            return Math.Min (Math.Max (num, this.minimum), this.maximum);
        }

        bool ParseDouble (string str, ref double num)
        {
            num = 0;
            // Empty, null or a lone '-' count as 0 and pass without the range check, so partial
            // input stays valid while the user is typing.
            if ((str == null) || (str.Length == 0) || ((str.Length == 1) && (str [0] == '-')))
                return true;

            double count = -1;
            bool dot = false;

            int start = (str [0] == '-') ? 1 : 0;

            // Example "-1,25": the integer part gives 1, then count steps to 0.1 and 0.01 and adds
            // 0.2 and 0.05, giving 1.25; this is negated to -1.25 and then rejected by the default
            // minimum of 0.
            for (int i = start; i < str.Length; i++)
            {
                if ((str [i] == '.') || (str [i] == ','))
                {
                    if (dot) return false;
                    dot = true;
                    count = 1;
                    continue;
                }
                if ((str [i] >= '0') && (str [i] <= '9'))
                {
                    if (dot)
                    {
                        count *= 0.1;
                        num += (str [i] - '0') * count;
                    }
                    else num = num * 10 + (str [i] - '0');

                    continue;
                }
                return false;
            }

            if (start == 1) num = -num;
            return (num >= this.minimum) && (num <= this.maximum);
        }
    }
}
