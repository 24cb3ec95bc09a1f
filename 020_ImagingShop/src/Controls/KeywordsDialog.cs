/*
 * Edits a keyword list shown as a sorted tree of keyword nodes. The constructor splits the
 * incoming string on comma or semicolon, trims each piece and adds it, skipping empty pieces. The
 * embedded KeywordControl supplies the candidate keyword: it can be added with the Add button or
 * its WantAddKeyword event, and removed with the Remove button or the Delete key. UpdateView runs
 * after every selection change to enable the two buttons, and closing with OK tells the keyword
 * control to save its keywords.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Controls 
{
	public class KeywordsDialog : Form 
	{
		public const char KEYWORD_SEPARATOR_1 = ',';
		public const char KEYWORD_SEPARATOR_2 = ';';

		private Panel pKeywordCtrl;
		private Panel pAdd;
		private Panel pRemove;
		private TreeView tvKeywords;
		private Panel pOK;
		private Panel pCancel;
		private System.ComponentModel.Container components = null;
		private KeywordControl keywordCtrl;
		private PushButton bAdd;
		private PushButton bRemove;

		/// <summary>
		/// Joins node texts in display order with commas only, so "b; a" passed in comes back as
		/// "a,b". An empty tree gives an empty string.
		/// </summary>
		public string Keywords
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < this.tvKeywords.Nodes.Count; i++)
				{
					sb.Append(this.tvKeywords.Nodes[i].Text);
					if (i < this.tvKeywords.Nodes.Count - 1)
					{
						sb.Append(',');
					}
				}
				return sb.ToString();
			}
		}

		public KeywordsDialog(string keywords) 
		{
			this.InitializeComponent();

			FenviriaForm datawebForm = new FenviriaForm(this, this.pOK, this.pCancel, null, null);

			this.bAdd = new PushButton("Add");
			this.bAdd.Dock = DockStyle.Fill;
			this.bAdd.Parent = this.pAdd;
			
			this.bRemove = new PushButton("Remove");
			this.bRemove.Dock = DockStyle.Fill;
			this.bRemove.Parent = this.pRemove;

			this.keywordCtrl = new KeywordControl();
			this.keywordCtrl.Dock = DockStyle.Fill;
			this.keywordCtrl.Parent = this.pKeywordCtrl;
			
			// New nodes use image index 1, which refers to this shared list.
			this.tvKeywords.ImageList = this.keywordCtrl.ImageList;
			
			// keywords must not be null. Empty input or doubled separators yield empty items,
			// which AddKeyword ignores.
			string[] keywordItems = keywords.Split(new char[] {KEYWORD_SEPARATOR_1, KEYWORD_SEPARATOR_2});
			foreach (string keywordItem in keywordItems)
			{
				this.AddKeyword(keywordItem.Trim());
			}

			MainClass.Language.Translate(this, this.Name);

			this.keywordCtrl.SelectedKeywordChanged += new EventHandler(this.KeywordControlOnSelectedKeywordChanged);
			this.keywordCtrl.WantAddKeyword += new EventHandler(this.KeywordControlOnWantAddKeyword);
			this.tvKeywords.AfterSelect += new TreeViewEventHandler(this.TreeViewKeywordsOnAfterSelect);
			this.tvKeywords.KeyDown += new KeyEventHandler(this.TreeViewKeywordsOnKeyDown);
			this.bAdd.Click += new EventHandler(this.ButtonAddOnClick);
			this.bRemove.Click += new EventHandler(this.ButtonRemoveOnClick);

			// Sets the initial enabled state of both buttons.
			this.UpdateView();
		}
		
		private void KeywordControlOnSelectedKeywordChanged(object obj, EventArgs ea)
		{
			this.UpdateView();
		}
		
		private void KeywordControlOnWantAddKeyword(object obj, EventArgs ea)
		{
			this.AddKeyword(this.keywordCtrl.SelectedKeyword);
		}

		private void TreeViewKeywordsOnAfterSelect(object obj, TreeViewEventArgs tvea)
		{
			this.UpdateView();
		}

		private void TreeViewKeywordsOnKeyDown(object obj, KeyEventArgs kea) 
		{
			if (kea.KeyCode == Keys.Delete)
			{
				this.RemoveKeyword();
			}
		}
		
		private void ButtonAddOnClick(object obj, EventArgs ea) 
		{
			this.AddKeyword(this.keywordCtrl.SelectedKeyword);
		}

		private void ButtonRemoveOnClick(object obj, EventArgs ea) 
		{
			this.RemoveKeyword();
		}

		private void UpdateView() 
		{
			// SelectedKeyword must not be null, since Equals is called on it.
			this.bAdd.Enabled = !this.keywordCtrl.SelectedKeyword.Equals(string.Empty);
			this.bRemove.Enabled = (this.tvKeywords.SelectedNode != null);
		}

		/// <summary>
		/// Skips empty input and any keyword already present with different case, e.g. "Sunset"
		/// blocks "sunset". Setting Sorted re-sorts the list after each add.
		/// </summary>
		private void AddKeyword(string keyword) 
		{
			if (keyword.Equals(string.Empty))
			{
				return;
			}

			this.tvKeywords.BeginUpdate();
			bool exists = false;
			foreach (TreeNode node in this.tvKeywords.Nodes)
			{
				if (node.Text.ToLower().Equals(keyword.ToLower()))
				{
					exists = true;
					break;
				}
			}
			if (!exists) 
			{
				this.tvKeywords.Nodes.Add(new TreeNode(keyword, 1, 1));
			}
			this.tvKeywords.Sorted = true;
			this.tvKeywords.EndUpdate();
		}

		/// <summary>
		/// Does nothing without a selected node.
		/// </summary>
		private void RemoveKeyword() 
		{
			if (this.tvKeywords.SelectedNode == null)
			{
				return;
			}

			this.tvKeywords.BeginUpdate();
			this.tvKeywords.SelectedNode.Remove();
			this.tvKeywords.EndUpdate();
		}

		/// <summary>
		/// Saves the keyword control's keywords only when the dialog closes with OK. Cancel
		/// discards changes.
		/// </summary>
		protected override void OnClosed(EventArgs ea)
		{
			if (this.DialogResult.Equals(DialogResult.OK))
			{
				this.keywordCtrl.SaveKeywords();
			}
			base.OnClosed(ea);
		}

		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer
		private void InitializeComponent()
		{
			this.pKeywordCtrl = new System.Windows.Forms.Panel();
			this.pAdd = new System.Windows.Forms.Panel();
			this.pRemove = new System.Windows.Forms.Panel();
			this.tvKeywords = new System.Windows.Forms.TreeView();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pKeywordCtrl
			// 
			this.pKeywordCtrl.Location = new System.Drawing.Point(8, 8);
			this.pKeywordCtrl.Name = "pKeywordCtrl";
			this.pKeywordCtrl.Size = new System.Drawing.Size(152, 224);
			this.pKeywordCtrl.TabIndex = 0;
			// 
			// pAdd
			// 
			this.pAdd.Location = new System.Drawing.Point(168, 80);
			this.pAdd.Name = "pAdd";
			this.pAdd.Size = new System.Drawing.Size(74, 24);
			this.pAdd.TabIndex = 1;
			// 
			// pRemove
			// 
			this.pRemove.Location = new System.Drawing.Point(168, 112);
			this.pRemove.Name = "pRemove";
			this.pRemove.Size = new System.Drawing.Size(74, 24);
			this.pRemove.TabIndex = 2;
			// 
			// tvKeywords
			// 
			this.tvKeywords.ImageIndex = -1;
			this.tvKeywords.Location = new System.Drawing.Point(248, 8);
			this.tvKeywords.Name = "tvKeywords";
			this.tvKeywords.SelectedImageIndex = -1;
			this.tvKeywords.Size = new System.Drawing.Size(152, 224);
			this.tvKeywords.TabIndex = 3;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(248, 248);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 4;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(328, 248);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 5;
			// 
			// KeywordsDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 278);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.tvKeywords);
			this.Controls.Add(this.pRemove);
			this.Controls.Add(this.pAdd);
			this.Controls.Add(this.pKeywordCtrl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KeywordsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Keywords";
			this.ResumeLayout(false);
		}
		#endregion

	}
}
