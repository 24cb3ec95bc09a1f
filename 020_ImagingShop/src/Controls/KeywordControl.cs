using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Text;
using CommandInterface;
using WelmeRa.Controls;
using ImagingShop;
using ViewerControls;

namespace ImagingShop.Controls {

	/// <summary>
	/// Defines a user control for keywords selection and inclusion.
	/// </summary>
	public sealed class KeywordControl : UserControl {
		/// <summary>
		/// Image indices into the stripe loaded from KeywordStripe.png; 0 is the group icon and 1
		/// the keyword icon, so the stripe's order must match these values.
		/// </summary>
		public const int INDEX_GROUP = 0;
		public const int INDEX_KEYWORD = 1;
		/// <summary>
		/// Element and attribute names form the on-disk format; LoadKeywords and SaveKeywords must
		/// agree on them, and renaming one makes existing keyword files load empty.
		/// </summary>
		private const string FILE_KEYWORDS = "Keywords.xml";
		private const string NAME_KEYWORDS = "Keywords";
		private const string NAME_GROUP = "KeywordGroup";
		private const string NAME_KEYWORD = "Keyword";
		private const string ATTR_NAME = "value";
		private const string ATTR_EXPANDED = "expanded";
		private const string FILE_STRIPE = "KeywordStripe.png";
		private const int SIZE_STRIPE = 16;
		private Panel pAdd;
		private Panel pRemove;
		private TreeView tvKeywords;
		private System.ComponentModel.Container components = null;
		private EventHandler selectedKeywordChangedHandler;
		private EventHandler wantAddKeywordHandler;


		#region init

		/// <summary>
		/// Initializes the control.
		/// </summary>
		public KeywordControl() {
			// initialize designer components
			InitializeComponent();
			// load images
			SafeLoader safeLoader = new SafeLoader();
			// The stripe is cut into square images of SIZE_STRIPE pixels, so a 32 pixel wide file
			// yields two images, matching INDEX_GROUP and INDEX_KEYWORD.
			tvKeywords.ImageList = safeLoader.LoadImageList(Application.StartupPath + "\\\\Data\\" + FILE_STRIPE, SIZE_STRIPE);
			safeLoader = null;

			PushButton button = new PushButton("Add...");	// hardcoded
			button.Dock = DockStyle.Fill;
			button.Parent = pAdd;

			PushButton button2 = new PushButton("Remove...");	// hardcoded
			button2.Dock = DockStyle.Fill;
			button2.Parent = pRemove;
			// load translations
			MainClass.Language.Translate(this, this.Name);


			// set treeview event handlers
			tvKeywords.AfterSelect += new TreeViewEventHandler(TreeViewKeywordsOnAfterSelect);
			// A double click on a keyword raises WantAddKeyword, while Insert and Delete on the
			// keyboard mirror the Add and Remove buttons.
			tvKeywords.DoubleClick += new EventHandler(TreeViewKeywordsOnDoubleClick);
			tvKeywords.KeyDown += new KeyEventHandler(TreeViewKeywordsOnKeyDown);

			// set button event handlers
			button.Click += new EventHandler(ButtonAddOnClick);
			button2.Click += new EventHandler(ButtonRemoveOnClick);

			// Loading runs last so the image list is already set when nodes are created with image
			// indices.
			LoadKeywords();
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Saves the keywords data to the file.
		/// </summary>
		public void SaveKeywords() {
			// Any write error is swallowed, so a failed save leaves a partial or truncated file
			// that the next load discards as a whole.
			XmlTextWriter xmlWriter = null;
			try {
				// open an xml writer
				xmlWriter = new XmlTextWriter(PathKeywords, Encoding.UTF8);
				// set formatting indented
				xmlWriter.Formatting = Formatting.Indented;
				// start writing the document
				xmlWriter.WriteStartDocument();
				// write the keywords group
				xmlWriter.WriteStartElement(NAME_KEYWORDS);
				// write each keyword group
				foreach(TreeNode groupNode in tvKeywords.Nodes) {
					// write the keyword group
					xmlWriter.WriteStartElement(NAME_GROUP);
					// write the name of the group
					xmlWriter.WriteAttributeString(ATTR_NAME, groupNode.Text);
					// write whether the nodes are expanded
					xmlWriter.WriteAttributeString(ATTR_EXPANDED, groupNode.IsExpanded.ToString());
					// write each keyword
					foreach(TreeNode keywordNode in groupNode.Nodes) {
						// write the keyword
						xmlWriter.WriteStartElement(NAME_KEYWORD);
						// write the value
						xmlWriter.WriteAttributeString(ATTR_NAME, keywordNode.Text);
						// close the keyword
						xmlWriter.WriteEndElement();
					}
					// close the keyword group
					xmlWriter.WriteEndElement();
				}
				// close the keywords element
				xmlWriter.WriteEndElement();
				// close the document
				xmlWriter.WriteEndDocument();
			} catch {
			} finally {
				if(xmlWriter != null)
					xmlWriter.Close();
			}
		}

		/// <summary>
		/// Gets the treeview's imagelist.
		/// </summary>
		public ImageList ImageList {
			get { return tvKeywords.ImageList; }
		}

		/// <summary>
		/// Gets the name of the selected keyword. If no keyword is selected,
		/// String.Empty will be returned.
		/// </summary>
		public string SelectedKeyword {
			// Only second-level nodes count as keywords; a selected group returns String.Empty,
			// just as no selection does.
			get {
				// check for selection
				if(tvKeywords.SelectedNode == null)
					return String.Empty;
				// check if the node is a keyword
				if(tvKeywords.SelectedNode.Parent == null)
					return String.Empty;
				return tvKeywords.SelectedNode.Text;
			}
		}

		/// <summary>
		/// Occurs when the selected keyword has changed.
		/// </summary>
		public event EventHandler SelectedKeywordChanged {
			add { selectedKeywordChangedHandler += value; }
			remove { selectedKeywordChangedHandler -= value; }
		}

		/// <summary>
		/// Occurs when the user wants to add a keyword to the selection.
		/// </summary>
		public event EventHandler WantAddKeyword {
			add { wantAddKeywordHandler += value; }
			remove { wantAddKeywordHandler -= value; }
		}

		#endregion


		#region Nonpublic properties

		/// <summary>
		/// Gets the path to the keywords data file.
		/// </summary>
		private string PathKeywords {
			// The file lives in the per-user application data folder, so each user keeps an
			// independent keyword list.
			get { return MainClass.ApplicationInfo.GetApplicationDataPath(true) + FILE_KEYWORDS; }
		}

		#endregion


		#region Events

		/// <summary>
		/// Invoked after the selection has changed.
		/// </summary>
		private void TreeViewKeywordsOnAfterSelect(object obj, TreeViewEventArgs tvea) {
			// Raised for every selection change, including selecting a group, so listeners must
			// check SelectedKeyword for String.Empty.
			if(selectedKeywordChangedHandler != null)
				selectedKeywordChangedHandler(this, tvea);
		}

		/// <summary>
		/// Invoked when the user doubleclicks the current keyword.
		/// </summary>
		private void TreeViewKeywordsOnDoubleClick(object obj, EventArgs ea) {
			// check for current keyword
			if(tvKeywords.SelectedNode == null)
				return;
			// check if it is a keyword node
			if(tvKeywords.SelectedNode.Parent == null)
				return;
			// send the want-add-keyword event
			if(wantAddKeywordHandler != null)
				wantAddKeywordHandler(this, ea);
		}

		/// <summary>
		/// Invoked when the user uses the keyboard to add or remove items from the tree view.
		/// </summary>
		private void TreeViewKeywordsOnKeyDown(object obj, KeyEventArgs kea) {
			// check for insert key
			if(kea.KeyCode.Equals(Keys.Insert)) {
				// mark event as handled
				kea.Handled = true;
				// add an item
				AddItem();
			}
			// check for remove key
			if(kea.KeyCode.Equals(Keys.Delete)) {
				// mark event as handled
				kea.Handled = true;
				// remove item
				RemoveItem();
			}
		}

		/// <summary>
		/// Invoked when the user wants to add an item.
		/// </summary>
		private void ButtonAddOnClick(object obj, EventArgs ea) {
			AddItem();
		}

		/// <summary>
		/// Invoked when the user wants to remove an item.
		/// </summary>
		private void ButtonRemoveOnClick(object obj, EventArgs ea) {
			RemoveItem();
		}

		#endregion


		#region Nonpublic methods

		/// <summary>
		/// Loads the keywords form the file.
		/// </summary>
		private void LoadKeywords() {
			// get the path of the keyword file
			string path = PathKeywords;
			// check if the file exist
			if(!File.Exists(path))
				return;
			// begin updating
			tvKeywords.BeginUpdate();
			// clear current content
			tvKeywords.Nodes.Clear();

			// Reading is a forward-only stream; a group node is only added to the tree when its
			// end element is reached, so keywords read before that attach to the pending group.
			XmlTextReader xmlReader = null;
			try {
				// open an xml reader over the specified path
				xmlReader = new XmlTextReader(path);
				// do not resolve external resources
				xmlReader.XmlResolver = null;
				// surpress whitespaces
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				// current keyword group
				TreeNode groupNode = null;
				// A missing or non-boolean expanded attribute makes Boolean.Parse throw, which
				// clears the whole tree through the catch below.
				bool groupExpanded = false;
				// read the document
				while(xmlReader.Read()) {
					// check node
					if(xmlReader.NodeType.Equals(XmlNodeType.Element)) {
						// check element
						if(xmlReader.Name.Equals(NAME_GROUP)) {
							groupNode = new TreeNode(xmlReader.GetAttribute(ATTR_NAME), INDEX_GROUP, INDEX_GROUP);
							groupExpanded = Boolean.Parse(xmlReader.GetAttribute(ATTR_EXPANDED));
						}
						// Keywords outside any group are ignored because groupNode is still null
						// until the first group element.
						if(xmlReader.Name.Equals(NAME_KEYWORD) && groupNode != null)
							groupNode.Nodes.Add(new TreeNode(xmlReader.GetAttribute(ATTR_NAME), INDEX_KEYWORD, INDEX_KEYWORD));
					} else if(xmlReader.NodeType.Equals(XmlNodeType.EndElement)) {
						// check element
						if(xmlReader.Name.Equals(NAME_GROUP)) {
							// Expand is called before the node joins the tree; the flag is stored
							// on the node and takes effect once it is added.
							if(groupExpanded)
								groupNode.Expand();
							tvKeywords.Nodes.Add(groupNode);
						}
					}
				}
			} catch {
				// on error, clear all
				tvKeywords.Nodes.Clear();
			} finally {
				if(xmlReader != null)
					xmlReader.Close();
			}

			// enable sort mode
			tvKeywords.Sorted = true;
			// end update
			tvKeywords.EndUpdate();
		}

		/// <summary>
		/// Adds a new keyword to the tree.
		/// </summary>
		private void AddItem() {
			// get a list of all existing keyword groups
			ArrayList groups = new ArrayList();
			// Stays -1 when nothing is selected, letting the dialog choose its own initial group;
			// selecting a group or any of its keywords picks that group's index.
			int initialGroup = -1;
			for(int i = 0; i < tvKeywords.Nodes.Count; i++) {
				groups.Add(tvKeywords.Nodes[i].Text);
				if(tvKeywords.Nodes[i].IsSelected)
					initialGroup = i;
				if(tvKeywords.Nodes[i].Nodes.Count != 0) {
					foreach(TreeNode n in tvKeywords.Nodes[i].Nodes) {
						if(n.IsSelected)
							initialGroup = i;
					}
				}
			}

			// open a dialog for new keyword input
			AddKeywordDialog addKeywordDialog = new AddKeywordDialog(tvKeywords.ImageList, groups, initialGroup);
			// check if the dialog returned OK
			if(addKeywordDialog.ShowDialog().Equals(DialogResult.OK)) {
				// begin updating
				tvKeywords.BeginUpdate();
				// get the keyword group
				TreeNode groupNode = null;
				// Group names compare case-insensitively, so entering "travel" reuses an existing
				// "Travel" group instead of creating a second one.
				foreach(TreeNode n in tvKeywords.Nodes) {
					if(n.Text.ToLower().Equals(addKeywordDialog.TextGroup.ToLower())) {
						groupNode = n;
						break;
					}
				}
				// check keyword group
				if(groupNode == null) {
					// add a new keyword group
					groupNode = new TreeNode(addKeywordDialog.TextGroup, INDEX_GROUP, INDEX_GROUP);
					tvKeywords.Nodes.Add(groupNode);
				}

				// add the keyword if it does not already exist
				bool existing = false;
				// check keywords for duplicated keywords
				foreach(TreeNode n in groupNode.Nodes) {
					// Duplicate keywords within the same group are dropped silently with the same
					// case-insensitive rule; the same word may still exist in other groups.
					if(n.Text.ToLower().Equals(addKeywordDialog.TextKeyword.ToLower())) {
						existing = true;
						break;
					}
				}
				// check if it already exists
				if(!existing)
					groupNode.Nodes.Add(new TreeNode(addKeywordDialog.TextKeyword, INDEX_KEYWORD, INDEX_KEYWORD));

				// Setting Sorted again re-sorts the tree so the newly added group or keyword
				// appears in order.
				tvKeywords.Sorted = true;
				// end updating
				tvKeywords.EndUpdate();
			}
			// dispose
			addKeywordDialog.Dispose();
		}

		/// <summary>
		/// Removes the currently selected item.
		/// </summary>
		private void RemoveItem() {
			// Removing a group removes all of its keywords with it; the change is kept in memory
			// until SaveKeywords is called.
			TreeNode node = tvKeywords.SelectedNode;
			// check for a selected node
			if(node == null)
				return;
			// ask whether item should be removed
			string msg = "Remove " + (node.Parent == null ? "group?" : "keyword?");
			// check result
			if(MainClass.Msg.Show(this, msg, MsgType.YesNo, this.Name).Equals(DialogResult.No))
				return;
			// remove keyword
			tvKeywords.BeginUpdate();
			node.Remove();
			tvKeywords.EndUpdate();
		}

		#endregion


		#region Dispose

		/// <summary>
		/// Disposes the used resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// check
			if(disposing && components != null) {
				// dispose
				components.Dispose();
			}
			// dispose base
			base.Dispose(disposing);
		}

		#endregion


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.tvKeywords = new System.Windows.Forms.TreeView();
			this.pAdd = new Panel();
			this.pRemove = new Panel();
			this.SuspendLayout();
			this.tvKeywords.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tvKeywords.ImageIndex = -1;
			this.tvKeywords.Location = new Point(0, 0);
			this.tvKeywords.Name = "tvKeywords";
			this.tvKeywords.SelectedImageIndex = -1;
			this.tvKeywords.Size = new System.Drawing.Size(152, 192);
			this.tvKeywords.TabIndex = 0;
			this.pAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.pAdd.Location = new Point(0, 200);
			this.pAdd.Name = "pAdd";
			this.pAdd.Size = new System.Drawing.Size(74, 24);
			this.pAdd.TabIndex = 1;
			this.pRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.pRemove.Location = new Point(80, 200);
			this.pRemove.Name = "pRemove";
			this.pRemove.Size = new System.Drawing.Size(72, 24);
			this.pRemove.TabIndex = 2;
			this.Controls.Add(this.pRemove);
			this.Controls.Add(this.pAdd);
			this.Controls.Add(this.tvKeywords);
			this.Name = "KeywordControl";
			this.Size = new System.Drawing.Size(152, 224);
			this.ResumeLayout(false);
		}

		#endregion

	}

}
