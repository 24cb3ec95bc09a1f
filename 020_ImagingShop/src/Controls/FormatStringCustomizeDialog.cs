/*
 * Builds a resizable dialog that edits caption format text. A sorted list of the supported
 * metadata tags sits on the left and a multiline text box on the right. Insert, or a double-click
 * on a tag, replaces the current text selection with that tag's bracketed selector. The caller
 * reads FormatString after the dialog closes. Each list entry shows the translated tag name and
 * keeps the TagKey enum name in its Tag, and that name is what goes between the brackets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using AppInfo;
using WelmeRa.Controls;
using WelmeRa.Forms;

using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Edits a caption format: the text with metadata selectors [Tag] (see
	/// MetadataCollection.ToString), chosen from the list of known tags.
	/// </summary>
	public sealed class FormatStringCustomizeDialog : System.Windows.Forms.Form
	{
		private TextBox tbFormat;
		private ListBox lbTags;
		private Panel pInsert;
		private Panel pOK;
		private Panel pCancel;

		public string FormatString
		{
			get { return tbFormat.Text; }
		}

		public FormatStringCustomizeDialog(string formatString)
		{
			this.Name = "FormatStringCustomizeDialog";
			this.Text = "Customize Format";
			this.ShowInTaskbar = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(432, 288);
			this.MinimumSize = new Size(320, 240);

			lbTags = new ListBox();
			// With IntegralHeight off, the list keeps the exact height its anchors give it instead
			// of snapping to whole rows.
			lbTags.IntegralHeight = false;
			lbTags.Sorted = true;
			lbTags.Bounds = new Rectangle(8, 8, 176, 240);
			lbTags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			// Keys that have no TagKey name are skipped, because the selector is built from that
			// name and would be empty otherwise.
			foreach(int key in MetadataService.TranslationTable.SupportedTags)
			{
				string name = Enum.GetName(typeof(TagKey), key);
				if(name == null)
					continue;
				MetadataTranslationItem item = (MetadataTranslationItem)MetadataService.TranslationTable[key];
				// The visible text is the tag name translated in the "Exif" section; the
				// untranslated enum name rides along for the selector.
				lbTags.Items.Add(new ListBoxItem(MainClass.Language.Translate(item.Name, "Exif"), name));
			}
			lbTags.Parent = this;

			tbFormat = new TextBox();
			tbFormat.Multiline = true;
			// AcceptsReturn lets Enter start a new line in the format text.
			tbFormat.AcceptsReturn = true;
			tbFormat.ScrollBars = ScrollBars.Vertical;
			tbFormat.Bounds = new Rectangle(192, 8, 232, 240);
			tbFormat.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tbFormat.Text = formatString;
			tbFormat.Parent = this;

			pInsert = new Panel();
			pInsert.Bounds = new Rectangle(8, 256, 176, 24);
			pInsert.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			pInsert.Parent = this;
			PushButton bInsert = new PushButton("Insert");
			bInsert.Dock = DockStyle.Fill;
			bInsert.Parent = pInsert;

			pOK = new Panel();
			pOK.Bounds = new Rectangle(268, 256, 74, 24);
			pOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pOK.Parent = this;
			pCancel = new Panel();
			pCancel.Bounds = new Rectangle(350, 256, 74, 24);
			pCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pCancel.Parent = this;
			new FenviriaForm(this, pOK, pCancel, null, null);

			// Translation runs after every control has been created and parented, with the form
			// name as the section.
			MainClass.Language.Translate(this, this.Name);

			bInsert.Click += new EventHandler(ButtonInsertOnClick);
			// A double-click on a tag does the same as the Insert button.
			lbTags.DoubleClick += new EventHandler(ButtonInsertOnClick);
		}

		/// <summary>
		/// Puts the selector of the chosen tag at the caret.
		/// </summary>
		private void ButtonInsertOnClick(object obj, EventArgs ea)
		{
			if(lbTags.SelectedItem == null)
				return;
			// For an item whose Tag is Make, the selector is "[Make]".
			string selector = "[" + (string)((ListBoxItem)lbTags.SelectedItem).Tag + "]";
			int start = tbFormat.SelectionStart;
			// The selected text is removed first, so a selector replaces a selection; with no
			// selection the length is 0 and this is a plain insert. Example: text "ab" with the
			// caret at 1 and selector "[X]" gives "a[X]b".
			tbFormat.Text = tbFormat.Text.Remove(start, tbFormat.SelectionLength).Insert(start, selector);
			// Replacing Text moves the caret, so it is put back just after the selector; in the
			// example that is 1 + 3 = 4.
			tbFormat.SelectionStart = start + selector.Length;
			tbFormat.Focus();
		}
	}
}
