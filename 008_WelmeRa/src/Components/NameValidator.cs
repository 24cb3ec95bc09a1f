/*
 * Accepts a name when it is non-empty and not equal to any entry in a forbidden list, optionally
 * ignoring case.
 */
using System;

namespace WelmeRa.Components
{
    public sealed class NameValidator : TextValidator
    {
        string[] forbiddenStrings = null;
        bool caseSensitive;



        public NameValidator (string infoText, string errorText, String[] forbiddenStrings, bool caseSensitive):
            base (infoText, errorText)
        {
            if (forbiddenStrings != null)
            {
                // The caller's array is lowercased and sorted in place, because the BinarySearch
                // in Valid needs sorted entries in the same case as the probe.
                if (!caseSensitive) for (int i = 0; i < forbiddenStrings.Length; i++)
                    forbiddenStrings [i] = forbiddenStrings [i].ToLower ();

                Array.Sort (forbiddenStrings);
            }
            this.forbiddenStrings = forbiddenStrings;
            this.caseSensitive = caseSensitive;
        }

        public override bool Valid (string text)
        {
            if (text.Length == 0) return false;

            if (this.forbiddenStrings == null) return true;

            int index = Array.BinarySearch (this.forbiddenStrings, this.caseSensitive ? text : text.ToLower ());
            return (index < 0) || (index >= this.forbiddenStrings.Length);
        }
    }
}
