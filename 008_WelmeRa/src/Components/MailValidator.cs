/*
 * Accepts text as an e-mail address when it matches one pattern: a local part of letters, digits,
 * '_', '-' or '.', an '@', then dotted domain labels or a bracketed numeric address, ending in a 2
 * to 4 letter or 1 to 3 digit part.
 */
namespace WelmeRa.Components
{
    using RE = System.Text.RegularExpressions;

    public sealed class MailValidator : TextValidator
    {
        const string STRING_REGEX = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

        RE.Regex regex;



        public MailValidator (string infoText, string errorText):
            base (infoText, errorText)
        {
            this.regex = new RE.Regex (STRING_REGEX);
        }

        public override bool Valid (string text)
        {
            if (this.regex.IsMatch (text)) return true;
            return false;
        }
    }
}
