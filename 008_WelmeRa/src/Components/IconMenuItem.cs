/*
 * A WinForms menu item that carries an image index, help text, a tag, a bold flag and a link to a
 * toolbar PushButton, and can switch itself to owner drawing. The caption and help text given at
 * construction are kept apart from the live values: Text and HelpText return the constructor
 * values, while TText and THelpText return what was set later. After Extend, the measure and draw
 * events hand sizing and painting to MenuHelper, choosing the normal or disabled image list by
 * Enabled.
 */
namespace WelmeRa.Components
{
	using System;
	using System.Windows.Forms;

    using WelmeRa.Controls;

	public sealed class IconMenuItem : MenuItem, IComparable
	{
        bool extended = false;

        int imageIndex = -1;
        string baseText = "";
        string baseHelpText = "";
        string helpText = "";

        ImageList imageList = null;
        ImageList imageListDisabled = null;

        object tag = null;

        bool bold = false;
        bool translatable = true;

        PushButton button = null;



        /// <summary>
        /// Enabling or disabling also applies to the linked toolbar button, if one was set, so the
        /// menu item and its button stay in step.
        /// </summary>
        public bool Available
        {
            get { return this.Enabled; }
            set
            {
                if (this.button != null)
                    this.button.Enabled = value;
                this.Enabled = value;
            }
        }

        public int ImageIndex
        {
            get { return this.imageIndex; }
        }

        public ImageList ImageList
        {
            get { return this.imageList; }
            set { this.imageList = value; }
        }

        public ImageList ImageListDisabled
        {
            get { return this.imageListDisabled; }
            set { this.imageListDisabled = value; }
        }

        /// <summary>
        /// Hides MenuItem.Text: the setter changes the displayed text, but the getter keeps
        /// returning the caption stored at construction; read TText for the current value.
        /// </summary>
        public new string Text
        {
            get { return this.baseText; }
            set { base.Text = value; }
        }

        public string TText
        {
            get { return base.Text; }
        }

        /// <summary>
        /// Works like Text: setting changes only THelpText, and the getter keeps the help text
        /// passed to the constructor, which is empty for constructors without one.
        /// </summary>
        public string HelpText
        {
            get { return this.baseHelpText; }
            set { this.helpText = value; }
        }

        public string THelpText
        {
            get { return this.helpText; }
        }

        /// <summary>
        /// Hides MenuItem.Tag with its own field, so a value set here is not visible through the
        /// base Tag.
        /// </summary>
        public new object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public bool Bold
        {
            get { return this.bold; }
            set { this.bold = value; }
        }

        public PushButton Button
        {
            get { return this.button; }
            set { this.button = value; }
        }

        public bool Translatable
        {
            get { return this.translatable; }
            set { this.translatable = value; }
        }



		public IconMenuItem (string caption)
		{
            // The Text setter writes base.Text, and the value of that assignment, the caption, is
            // then stored as baseText.
            this.baseText = this.Text = caption;
            this.baseHelpText="";
        }

		public IconMenuItem (string caption, int imageIndex, EventHandler eventHandler)
		{
            this.baseText = this.Text = caption;
            this.imageIndex = imageIndex;
            this.baseHelpText = this.helpText = "";

            // Wrapping eventHandler.Invoke means a null handler throws here, at construction,
            // rather than on click.
            this.Click += new EventHandler (eventHandler.Invoke);
        }

		public IconMenuItem (string caption, int imageIndex, EventHandler eventHandler, bool bold)
		{
            this.baseText = this.Text = caption;
            this.imageIndex = imageIndex;
            this.baseHelpText = this.helpText = "";
			this.bold = bold;

            this.Click += new EventHandler (eventHandler.Invoke);
        }

        public IconMenuItem (string caption, int imageIndex, EventHandler eventHandler, object tag)
		{
            this.baseText = this.Text = caption;
            this.imageIndex = imageIndex;
            this.baseHelpText = this.helpText = "";
			this.tag = tag;

            this.Click += new EventHandler (eventHandler.Invoke);
		}

		public IconMenuItem (string caption, int imageIndex, string helpText, EventHandler eventHandler)
		{
            this.baseText = this.Text = caption;
            this.imageIndex = imageIndex;
            this.baseHelpText = this.helpText = helpText;

            this.Click += new EventHandler (eventHandler.Invoke);
        }

        public IconMenuItem (string caption, int imageIndex, string helpText, EventHandler eventHandler, Shortcut shortcut)
		{
            this.baseText = this.Text = caption;
            this.imageIndex = imageIndex;
            this.baseHelpText = this.helpText = helpText;

            this.Click += new EventHandler (eventHandler.Invoke);
            this.Shortcut = shortcut;
        }

        /// <summary>
        /// Runs only once, so the measure and draw handlers are never attached twice.
        /// </summary>
        public void Extend ()
        {
            if (this.extended) return;
            this.extended = true;

            this.OwnerDraw = true;

            this.MeasureItem += new MeasureItemEventHandler (this.OnMeasureItem);
            this.DrawItem += new DrawItemEventHandler (this.OnDrawItem);
        }

        /// <summary>
        /// Strips every '&amp;' mnemonic marker from the live text or live help text, e.g.
        /// "&amp;Open" becomes "Open".
        /// </summary>
        public string ToString (bool helpText)
        {
            if (helpText) return this.helpText.Replace ("&", "");

            return this.TText.Replace ("&", "");
        }

        /// <summary>
        /// Orders items by their live text, so sorting a list of menu items arranges them by
        /// caption; obj must be an IconMenuItem or the cast throws.
        /// </summary>
        public int CompareTo (Object obj)
        {
            return this.TText.CompareTo (((IconMenuItem) obj).TText);
        }

        void OnMeasureItem (object obj, MeasureItemEventArgs meia)
        {
            IconMenuItem item = (IconMenuItem) obj;

            MenuHelper helper = new MenuHelper (item, meia.Graphics);

            meia.ItemWidth = helper.CalcWidth ();
            meia.ItemHeight = helper.CalcHeight ();
        }

        void OnDrawItem (object obj, DrawItemEventArgs diea)
        {
            IconMenuItem item = (IconMenuItem) obj;
            MenuHelper helper = new MenuHelper (item, diea.Graphics);
            
            // Tests the Selected bit of the combined state flags.
            bool selected = (((int) diea.State) & ((int) DrawItemState.Selected)) > 0;
            
            // The background is painted first for every item, separators included; a separator
            // then gets its line and nothing else.
            helper.DrawBackground (diea.Bounds, selected);
            
            if (helper.IsSeparator ())
            {
                helper.DrawSeparator (diea.Bounds);
                return;
            }
            
			// Disabled items use imageListDisabled at the same image index.
			if (this.Enabled)
				helper.DrawMenu (diea.Bounds, selected, this.imageList, this.imageIndex);
			else
				helper.DrawMenu (diea.Bounds, selected, this.imageListDisabled, this.imageIndex);
        }
	}
}
