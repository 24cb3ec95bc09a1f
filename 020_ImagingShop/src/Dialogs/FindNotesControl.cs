/*
 * Builds the notes part of a search form: title, subject, author, keywords and comment criteria,
 * each switched on by a checkbox that enables its input panel. The constructor restores every
 * value from MainClass.Settings under keys scoped by the control's Name, places editors into
 * placeholder panels, and then wires the checkboxes to UpdateView. UpdateQuery copies the current
 * state into a SearchServiceData, SaveSettings writes back the same keys the constructor reads,
 * and SetDefaults clears everything. The keywords text box is read-only, so it can only be changed
 * through KeywordsDialog via the Change button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ImagingShop.Services;
using ImagingShop.Controls;
using WelmeRa.Controls;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Find Notes control.
	/// </summary>
	public sealed class FindNotesControl : UserControl, IFindControl
	{
		#region members

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel pTitle;
		private System.Windows.Forms.Panel pSubject;
		private System.Windows.Forms.Panel pAuthor;
		private System.Windows.Forms.TextBox tbKeywords;
		private System.Windows.Forms.Panel pChange;
		private System.Windows.Forms.Panel pComment;
		private System.Windows.Forms.CheckBox chbTitle;
		private System.Windows.Forms.CheckBox chbSubject;
		private System.Windows.Forms.CheckBox chbAuthor;
		private System.Windows.Forms.CheckBox chbKeywords;
		private System.Windows.Forms.CheckBox chbComment;
		private System.Windows.Forms.Panel pKeywords;
		private System.Windows.Forms.ComboBox cbCompType;

		/// <summary>
		/// Index 0 in cbCompType, the first item "all words (AND)". The constructor uses it as the
		/// fallback when no setting is stored, and SetDefaults uses it as the reset value.
		/// </summary>
		private const ushort DEFAULT_KEYWORD_COMP_TYPE = 0;

		/// <summary>
		/// Holds the value read once in the constructor. SaveSettings writes its own argument to
		/// settings but leaves this field unchanged.
		/// </summary>
		private bool isChecked;
		private CaseSensitiveBoxControl csbTitle;
		private CaseSensitiveBoxControl csbSubject;
		private CaseSensitiveBoxControl csbAuthor;
		private CaseSensitiveBoxControl csbComment;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Properties

		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
		}

		/// <summary>
		/// Used as the fallback for the stored "IsChecked" setting, so the section starts unchecked
		/// when nothing has been saved.
		/// </summary>
		public bool DefaultChecked
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Read by ToString, so any list that shows this control displays the translated "Notes"
		/// text.
		/// </summary>
		public string Caption
		{
			get
			{
				return MainClass.Language.Translate("Notes", this.Name);
			}
		}

		#endregion Porperties

		#region Constructors

		public FindNotesControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// InitializeComponent must run first because it sets Name to "FindNotesControl", and
			// every settings key here is scoped by that name.
			this.isChecked = (bool)MainClass.Settings.GetItemValue(this.Name, "IsChecked", typeof(bool),
				this.DefaultChecked);

			bool showTitle = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowTitle", typeof(bool), false);
			string title = (string)MainClass.Settings.GetItemValue(this.Name, "Title", typeof(string), string.Empty);
			bool titleCase = (bool)MainClass.Settings.GetItemValue(this.Name, "TitleCase", typeof(bool), false);
			bool showSubject = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowSubject", typeof(bool), false);
			string subject = (string)MainClass.Settings.GetItemValue(this.Name, "Subject", typeof(string), string.Empty);
			bool subjectCase = (bool)MainClass.Settings.GetItemValue(this.Name, "SubjectCase", typeof(bool), false);
			bool showAuthor = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowAuthor", typeof(bool), false);
			string author = (string)MainClass.Settings.GetItemValue(this.Name, "Author", typeof(string), string.Empty);
			bool authorCase = (bool)MainClass.Settings.GetItemValue(this.Name, "AuthorCase", typeof(bool), false);
			bool showKeywords = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowKeywords", typeof(bool), false);
			string keywords = (string)MainClass.Settings.GetItemValue(this.Name, "Keywords", typeof(string), string.Empty);
			// Read back as a ushort and later used as a combo index. The combo has four items, so
			// only 0 to 3 select an entry.
			ushort keywordCompType = (ushort)MainClass.Settings.GetItemValue(this.Name, "KeywordComparationType",
				typeof(ushort), FindNotesControl.DEFAULT_KEYWORD_COMP_TYPE);
			bool showComment = (bool)MainClass.Settings.GetItemValue(this.Name, "ShowComment", typeof(bool), false);
			string comment = (string)MainClass.Settings.GetItemValue(this.Name, "Comment", typeof(string), string.Empty);
			bool commentCase = (bool)MainClass.Settings.GetItemValue(this.Name, "CommentCase", typeof(bool), false);

			// The editors are created in code rather than by the designer and docked to fill their
			// panels. Because of this, UpdateView only has to disable a panel to disable the
			// editor inside it.
			this.csbTitle = new CaseSensitiveBoxControl(title, titleCase);
			this.csbTitle.Dock = DockStyle.Fill;
			this.csbTitle.Parent = this.pTitle;
			this.csbSubject = new CaseSensitiveBoxControl(subject, subjectCase);
			this.csbSubject.Dock = DockStyle.Fill;
			this.csbSubject.Parent = this.pSubject;
			this.csbAuthor = new CaseSensitiveBoxControl(author, authorCase);
			this.csbAuthor.Dock = DockStyle.Fill;
			this.csbAuthor.Parent = this.pAuthor;
			this.csbComment = new CaseSensitiveBoxControl(comment, commentCase);
			this.csbComment.Dock = DockStyle.Fill;
			this.csbComment.Parent = this.pComment;
			// The button lives in pChange inside pKeywords, so disabling the keywords panel also
			// disables it.
			PushButton butAttrs = new PushButton("Change...");
			butAttrs.Dock = DockStyle.Fill;
			butAttrs.Parent = this.pChange;

			this.chbTitle.Checked = showTitle;
			this.chbSubject.Checked = showSubject;
			this.chbAuthor.Checked = showAuthor;
			this.chbKeywords.Checked = showKeywords;
			this.tbKeywords.Text = keywords;
			// ComboBox throws ArgumentOutOfRangeException for an index outside -1 to 3, so the
			// stored value must stay within the four items.
			this.cbCompType.SelectedIndex = keywordCompType;
			this.chbComment.Checked = showComment;

			MainClass.Language.Translate(this, this.Name);
			// A single handler serves all five checkboxes. It is hooked to Click, which setting
			// Checked in code does not raise, so the constructor and SetDefaults call UpdateView
			// themselves afterwards.
			EventHandler updateViewHandler = new EventHandler(UpdateView);
			this.chbTitle.Click += updateViewHandler;
			this.chbSubject.Click += updateViewHandler;
			this.chbAuthor.Click += updateViewHandler;
			this.chbKeywords.Click += updateViewHandler;
			this.chbComment.Click += updateViewHandler;
			butAttrs.Click += new EventHandler(ButtonChangeOnClick);
			UpdateView(this, EventArgs.Empty);
		}

		#endregion Constructors

		/// <summary>
		/// Updates object of query.
		/// </summary>
		/// <param name="data">Query object.</param>
		public void UpdateQuery(ref SearchServiceData data)
		{
			// All five groups are passed, including the texts of unchecked ones, along with each
			// checkbox state. The keyword mode is the combo index cast straight to
			// KeywordComparationType, so the item order must match that enum's values.
			data.SetNotesCriteria(chbTitle.Checked, csbTitle.Text, csbTitle.CaseSensitive, chbSubject.Checked,
				csbSubject.Text, csbSubject.CaseSensitive, chbAuthor.Checked, csbAuthor.Text, csbAuthor.CaseSensitive,
				chbKeywords.Checked, tbKeywords.Text, (KeywordComparationType)cbCompType.SelectedIndex,
				chbComment.Checked, csbComment.Text, csbComment.CaseSensitive);
		}

		/// <summary>
		/// Set defaults.
		/// </summary>
		public void SetDefaults()
		{
			// Assigning Checked in code does not raise Click, which is why the panels are
			// refreshed explicitly at the end.
			this.chbTitle.Checked = false;
			this.csbTitle.Text = string.Empty;
			this.csbTitle.CaseSensitive = false;
			this.chbSubject.Checked = false;
			this.csbSubject.Text = string.Empty;
			this.csbSubject.CaseSensitive = false;
			this.chbAuthor.Checked = false;
			this.csbAuthor.Text = string.Empty;
			this.csbAuthor.CaseSensitive = false;
			this.chbKeywords.Checked = false;
			this.tbKeywords.Text = string.Empty;
			this.cbCompType.SelectedIndex = FindNotesControl.DEFAULT_KEYWORD_COMP_TYPE;
			this.chbComment.Checked = false;
			this.csbComment.Text = string.Empty;
			this.csbComment.CaseSensitive = false;
			UpdateView(this, EventArgs.Empty);
		}

		/// <summary>
		/// Save settings.
		/// </summary>
		/// <param name="isChecked">true if this contol is using for search</param>
		public void SaveSettings(bool isChecked)
		{
			// Each key and value here pairs with a read in the constructor. Renaming a key on only
			// one side makes the stored value fall back to its default on the next load.
			MainClass.Settings.SetItemValue(this.Name, "IsChecked", isChecked);
			MainClass.Settings.SetItemValue(this.Name, "ShowTitle", this.chbTitle.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Title", this.csbTitle.Text);
			MainClass.Settings.SetItemValue(this.Name, "TitleCase", this.csbTitle.CaseSensitive);
			MainClass.Settings.SetItemValue(this.Name, "ShowSubject", this.chbSubject.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Subject", this.csbSubject.Text);
			MainClass.Settings.SetItemValue(this.Name, "SubjectCase", this.csbSubject.CaseSensitive);
			MainClass.Settings.SetItemValue(this.Name, "ShowAuthor", this.chbAuthor.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Author", this.csbAuthor.Text);
			MainClass.Settings.SetItemValue(this.Name, "AuthorCase", this.csbAuthor.CaseSensitive);
			MainClass.Settings.SetItemValue(this.Name, "ShowKeywords", this.chbKeywords.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Keywords", this.tbKeywords.Text);
			// SelectedIndex is an int, while the constructor reads this key back with
			// typeof(ushort).
			MainClass.Settings.SetItemValue(this.Name, "KeywordComparationType", this.cbCompType.SelectedIndex);
			MainClass.Settings.SetItemValue(this.Name, "ShowComment", this.chbComment.Checked);
			MainClass.Settings.SetItemValue(this.Name, "Comment", this.csbComment.Text);
			MainClass.Settings.SetItemValue(this.Name, "CommentCase", this.csbComment.CaseSensitive);
		}

		#region Event Handlers

		/// <summary>
		/// Updates view.
		/// </summary>
		private void UpdateView(object obj, EventArgs ea)
		{
			// Disabling pKeywords disables the keywords text box, the Change button and the
			// comparison combo together.
			this.pTitle.Enabled = this.chbTitle.Checked;
			this.pSubject.Enabled = this.chbSubject.Checked;
			this.pAuthor.Enabled = this.chbAuthor.Checked;
			this.pKeywords.Enabled = this.chbKeywords.Checked;
			this.pComment.Enabled = this.chbComment.Checked;
		}

		private void ButtonChangeOnClick(object obj, EventArgs ea)
		{
			// The dialog starts from the current keywords, and the text changes only when the
			// dialog returns OK. Cancel keeps the old value.
			KeywordsDialog dialog = new KeywordsDialog(tbKeywords.Text);
			if (dialog.ShowDialog().Equals(DialogResult.OK)) {
				tbKeywords.Text = dialog.Keywords;
			}
			// Forms shown with ShowDialog are not disposed when they close, so the dialog is
			// released here on both the OK and the cancel path.
			dialog.Dispose();
		}

		#endregion

		#region Boilerplate

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components stays null in the code shown, so in practice only the base class releases
			// the child controls.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Object description.
		/// </summary>
		/// <returns>object description.</returns>
		public override string ToString()
		{
			return this.Caption;
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pTitle = new System.Windows.Forms.Panel();
			this.pSubject = new System.Windows.Forms.Panel();
			this.pAuthor = new System.Windows.Forms.Panel();
			this.pKeywords = new System.Windows.Forms.Panel();
			this.tbKeywords = new System.Windows.Forms.TextBox();
			this.pChange = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.cbCompType = new System.Windows.Forms.ComboBox();
			this.pComment = new System.Windows.Forms.Panel();
			this.chbTitle = new System.Windows.Forms.CheckBox();
			this.chbSubject = new System.Windows.Forms.CheckBox();
			this.chbAuthor = new System.Windows.Forms.CheckBox();
			this.chbKeywords = new System.Windows.Forms.CheckBox();
			this.chbComment = new System.Windows.Forms.CheckBox();
			this.pKeywords.SuspendLayout();
			this.SuspendLayout();
			// 
			// pTitle
			// 
			this.pTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pTitle.Location = new System.Drawing.Point(112, 8);
			this.pTitle.Name = "pTitle";
			this.pTitle.Size = new System.Drawing.Size(264, 24);
			this.pTitle.TabIndex = 1;
			// 
			// pSubject
			// 
			this.pSubject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pSubject.Location = new System.Drawing.Point(112, 32);
			this.pSubject.Name = "pSubject";
			this.pSubject.Size = new System.Drawing.Size(264, 24);
			this.pSubject.TabIndex = 3;
			// 
			// pAuthor
			// 
			this.pAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pAuthor.Location = new System.Drawing.Point(112, 56);
			this.pAuthor.Name = "pAuthor";
			this.pAuthor.Size = new System.Drawing.Size(264, 24);
			this.pAuthor.TabIndex = 5;
			// 
			// pKeywords
			// 
			this.pKeywords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pKeywords.Controls.Add(this.tbKeywords);
			this.pKeywords.Controls.Add(this.pChange);
			this.pKeywords.Controls.Add(this.label1);
			this.pKeywords.Controls.Add(this.cbCompType);
			this.pKeywords.Location = new System.Drawing.Point(112, 96);
			this.pKeywords.Name = "pKeywords";
			this.pKeywords.Size = new System.Drawing.Size(264, 56);
			this.pKeywords.TabIndex = 7;
			// 
			// tbKeywords
			// 
			this.tbKeywords.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbKeywords.Location = new System.Drawing.Point(0, 0);
			this.tbKeywords.Name = "tbKeywords";
			this.tbKeywords.ReadOnly = true;
			this.tbKeywords.Size = new System.Drawing.Size(184, 20);
			this.tbKeywords.TabIndex = 15;
			this.tbKeywords.Text = "";
			// 
			// pChange
			// 
			this.pChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pChange.Location = new System.Drawing.Point(192, 0);
			this.pChange.Name = "pChange";
			this.pChange.Size = new System.Drawing.Size(72, 24);
			this.pChange.TabIndex = 15;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(0, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 23);
			this.label1.TabIndex = 15;
			this.label1.Text = "Comparation type:";
			// 
			// cbCompType
			// 
			this.cbCompType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCompType.Items.AddRange(new object[] {
															"all words (AND)",
															"at least one word (OR)",
															"none of the words (NOT)",
															"without keywords"});
			this.cbCompType.Location = new System.Drawing.Point(128, 32);
			this.cbCompType.Name = "cbCompType";
			this.cbCompType.Size = new System.Drawing.Size(136, 21);
			this.cbCompType.TabIndex = 15;
			// 
			// pComment
			// 
			this.pComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pComment.Location = new System.Drawing.Point(112, 160);
			this.pComment.Name = "pComment";
			this.pComment.Size = new System.Drawing.Size(264, 56);
			this.pComment.TabIndex = 9;
			// 
			// chbTitle
			// 
			this.chbTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbTitle.Location = new System.Drawing.Point(8, 8);
			this.chbTitle.Name = "chbTitle";
			this.chbTitle.TabIndex = 10;
			this.chbTitle.Text = "Title:";
			// 
			// chbSubject
			// 
			this.chbSubject.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSubject.Location = new System.Drawing.Point(8, 32);
			this.chbSubject.Name = "chbSubject";
			this.chbSubject.TabIndex = 11;
			this.chbSubject.Text = "Subject:";
			// 
			// chbAuthor
			// 
			this.chbAuthor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbAuthor.Location = new System.Drawing.Point(8, 56);
			this.chbAuthor.Name = "chbAuthor";
			this.chbAuthor.TabIndex = 12;
			this.chbAuthor.Text = "Author:";
			// 
			// chbKeywords
			// 
			this.chbKeywords.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbKeywords.Location = new System.Drawing.Point(8, 96);
			this.chbKeywords.Name = "chbKeywords";
			this.chbKeywords.TabIndex = 13;
			this.chbKeywords.Text = "Keywords:";
			// 
			// chbComment
			// 
			this.chbComment.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbComment.Location = new System.Drawing.Point(8, 160);
			this.chbComment.Name = "chbComment";
			this.chbComment.TabIndex = 14;
			this.chbComment.Text = "Comment:";
			// 
			// FindNotesControl
			// 
			this.Controls.Add(this.chbComment);
			this.Controls.Add(this.chbKeywords);
			this.Controls.Add(this.chbAuthor);
			this.Controls.Add(this.chbSubject);
			this.Controls.Add(this.chbTitle);
			this.Controls.Add(this.pComment);
			this.Controls.Add(this.pKeywords);
			this.Controls.Add(this.pAuthor);
			this.Controls.Add(this.pSubject);
			this.Controls.Add(this.pTitle);
			this.Name = "FindNotesControl";
			this.Size = new System.Drawing.Size(384, 224);
			this.pKeywords.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
