using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using WelmeRa.Components;

namespace ImagingShop.Controls
{
	/// <summary>
    /// Summary description for DirectoryControl.
	/// </summary>
    public sealed class DirectoryControl : UserControl
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private Container components = null;

        /// <summary>
        /// Directory control
        /// </summary>
        private DirectoryTreeView dirTree;
        /// <summary>
        /// These members pass straight through to the inner tree, which is created in the
        /// constructor, so they must not be used before construction finishes.
        /// </summary>
        public bool Updating { get { return dirTree.Updating; } set { dirTree.Updating = value; } }
        public bool DirTreeFocused { get { return dirTree.Focused; } }
        public string LastActiveDirectory { get { return dirTree.LastActiveDirectory; } }
        public string[] SelectedDirectories { get { return dirTree.SelectedDirectories; } }

        #region Directory-tree related events

        /// <summary>
        /// FilesTab part delegates
        /// </summary>
        private FilesTab.DirectoryChangedDelegate																												dirChanged = null;
        /// <summary>
        /// The events are kept in private delegate fields so the control can check for null, raise
        /// them itself, and pass on what the tree reports.
        /// </summary>
        private FilesTab.RenameFileDelegate																														renameFile = null;
        private FilesTab.CopyMoveDelegate																														copyMove = null;
        /// <summary>
        /// Handlers attached here receive the tree's events in turn; the control adds no filtering
        /// of its own.
        /// </summary>
        public event FilesTab.DirectoryChangedDelegate																											DirectoryChanged			{ add { dirChanged += value; }	remove { dirChanged -= value; } }
        public event FilesTab.RenameFileDelegate																												RenameFile					{ add { renameFile += value; }	remove { renameFile -= value; } }
        public event FilesTab.CopyMoveDelegate																													CopyMove					{ add { copyMove += value; }	remove { copyMove -= value; } }

        /// <summary>
        /// Directory control events
        /// </summary>
        private EventHandler																																	attachEditAlbum				= null;
        /// <summary>
        /// Each menu command only raises its matching event; the owner does the actual work.
        /// </summary>
        private EventHandler																																	createDirectory				= null;
        private EventHandler																																	copyFiles					= null;							
        private EventHandler																																	moveFiles					= null;
        private EventHandler																																	stopUpdating				= null;
        private EventHandler																																	showProperties				= null;
        private EventHandler																																	afterRefresh				= null;
        private EventHandler																																	wantDelete					= null;

        /// <summary>
        /// Directory control events
        /// </summary>
        public event EventHandler																																AttachEditAlbum				{ add { attachEditAlbum += value; }				remove { attachEditAlbum -= value; } }
        /// <summary>
        /// The sender is the menu item that was clicked, not this control.
        /// </summary>
        public event EventHandler																																CreateDirectory				{ add { createDirectory += value; }				remove { createDirectory -= value; } }
        public event EventHandler																																CopyFiles					{ add { copyFiles += value; }					remove { copyFiles -= value; } }
        public event EventHandler																																MoveFiles					{ add { moveFiles += value; }					remove { moveFiles -= value; } }
        /// <summary>
        /// Stop and AfterRefresh are raised with this control as the sender, unlike the other menu
        /// events.
        /// </summary>
        public event EventHandler																																StopUpdating				{ add { stopUpdating += value; }				remove { stopUpdating -= value; } }
        public event EventHandler																																ShowProperties				{ add { showProperties += value; }				remove { showProperties -= value; } }
        public event EventHandler																																AfterRefresh				{ add { afterRefresh += value; }				remove { afterRefresh -= value; } }
        public event EventHandler																																WantDelete					{ add { wantDelete += value; }					remove { wantDelete -= value; } }  
          
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public DirectoryControl()
        {
            // constructor
			InitializeComponent();

            // internal parameters
            bool lastVirtual = (bool)MainClass.Settings.GetItemValue(this.Name, "LastVirtual", typeof(bool), false);

            // create panel for directory tree view
            Panel panel;

            // create icon menu items for the panel
            IconMenuItem[] menuItems = new IconMenuItem[] {
                new IconMenuItem("Attach Album...", -1, new EventHandler(MenuAttachAlbum)),
                new IconMenuItem("Create Directory...", -1, new EventHandler(MenuCreateDirectory)),
                new IconMenuItem("Copy...", -1, new EventHandler(MenuCopy)),
                new IconMenuItem("Move...", -1, new EventHandler(MenuMove)),
                new IconMenuItem("-"),
                new IconMenuItem("Properties...", -1, new EventHandler(MenuProperties)),
                new IconMenuItem("-"),
                new IconMenuItem("Refresh", -1, new EventHandler(MenuRefresh)),
                new IconMenuItem("Stop", -1, new EventHandler(MenuStop)) };

            // create panel
            panel = new Panel();
            // The panel caption is set only so the translation pass below can pick it up.
            panel.BorderStyle = BorderStyle.Fixed3D;
            panel.Text = "Folders";

            // The menu items must exist before the tree is built, since the tree receives them in
            // its constructor; separator entries use "-".
            dirTree = new DirectoryTreeView(menuItems);
            dirTree.BorderStyle = BorderStyle.None;
            dirTree.Dock = DockStyle.Fill;
            // This restores the virtual-folder flag that was saved; it defaults to false the first
            // time, and SaveState writes it back.
            dirTree.LastVirtual = lastVirtual;
            dirTree.Parent = panel;

            // place menu panel parent
            panel.Dock = DockStyle.Fill;
            // The tree is placed inside the panel before the panel is attached to this control, so
            // Translate below can reach every child.
            panel.Parent = this;
            
            // translate
            Translate();

            // set directory control event handlers
            dirTree.DirectoryChanged += new FilesTab.DirectoryChangedDelegate(DirectoryTreeViewOnDirectoryChanged);
            // The tree's handlers are attached last, so nothing is raised to owners while
            // construction is still going on.
            dirTree.RenameFile += new FilesTab.RenameFileDelegate(DirectoryTreeViewOnRenameFile);
            // A copy or move reported by the tree is passed on with its source list, destination
            // and move flag unchanged.
            dirTree.CopyMove += new FilesTab.CopyMoveDelegate(DirectoryTreeViewOnCopyMove);
            // Delete requests from the tree are passed on only; this control never deletes
            // anything itself.
            dirTree.WantDelete += new EventHandler(DirectoryTreeViewOnWantDelete);
        }

        /// <summary>
        /// Renew directory control component
        /// </summary>
        public void Renew()
        {
            // Renew, Drill and RefreshTree all act on the shared tree instance.
            dirTree.Renew();
        }

        /// <summary>
        /// Transate directory control panels
        /// </summary>
        public void Translate()
        {
            // translate
            MainClass.Language.Translate(this, this.Name);
        }

        /// <summary>
        /// Set directory
        /// </summary>
        /// <param name="path"></param>
        public void SetCurrentDirectory(string path)
        {
            // This opens the tree down to the given path.
            dirTree.Drill(path);
        }

        /// <summary>
        /// Save states
        /// </summary>
        public void SaveState()
        {
            // Only the virtual-folder flag is stored, under this control's Name, matching what the
            // constructor reads back.
            MainClass.Settings.SetItemValue(this.Name, "LastVirtual", dirTree.LastVirtual);
        }

        #region Directory control panel event handlers

        /// <summary>
        /// Menu attach album
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuAttachAlbum(object obj, EventArgs ea)
        {
            // raise event
            if (attachEditAlbum != null) attachEditAlbum(obj, ea);
        }

        /// <summary>
        /// Menu create directory
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuCreateDirectory(object obj, EventArgs ea)
        {
            // raise event
            if (createDirectory != null) createDirectory(obj, ea);
        }

        /// <summary>
        /// Menu copy
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuCopy(object obj, EventArgs ea)
        {
            // raise event
            if (copyFiles != null) copyFiles(obj, ea);
        }

        /// <summary>
        /// Menu move
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuMove(object obj, EventArgs ea)
        {
            // raise event
            if (moveFiles != null) moveFiles(obj, ea);
        }

        /// <summary>
        /// MenuFileProperties
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuProperties(object obj, EventArgs ea)
        {
            // raise event
            if (showProperties != null) showProperties(obj, ea);
        }

        /// <summary>
        /// Menu refresh handler
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuRefresh(object obj, EventArgs ea)
        {
            // refresh tree
            dirTree.RefreshTree();

            // raise event
            if (afterRefresh != null) afterRefresh(this, ea);
        }

        /// <summary>
        /// Menu stop button handler
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void MenuStop(object obj, EventArgs ea)
        {
            // raise event
            if (stopUpdating != null) stopUpdating(this, ea);
        }

        #endregion

        #region Directory tree event handlers

        /// <summary>
        /// Directory changed
        /// </summary>
        /// <param name="path"></param>
        private void DirectoryTreeViewOnDirectoryChanged(object obj, string path)
        {
            // raise event
            if (dirChanged != null) dirChanged(obj, path);
        }

        /// <summary>
        /// User wants to rename file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="newName"></param>
        private bool DirectoryTreeViewOnRenameFile(object obj, string path, string newName, bool directory)
        {
            // if no event binded, return not renamed
            if (renameFile == null) return false;

            // call binded event
            return renameFile(this, path, newName, directory);
        }

        /// <summary>
        /// User wants to copy or move one or more files
        /// </summary>
        /// <param name="sources"></param>
        /// <param name="destination"></param>
        private void DirectoryTreeViewOnCopyMove(string[] source, string destination, bool move)
        {
            // raise event
            if (copyMove != null) copyMove(source, destination, move);
        }

        /// <summary>
        /// User has pressed delete key
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="ea"></param>
        private void DirectoryTreeViewOnWantDelete(object obj, EventArgs ea)
        {
            // raise event
            if (wantDelete != null) wantDelete(obj, ea);
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; the base call follows
			// either way.
			if( disposing )	{
				if(components != null) components.Dispose();
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// DirectoryControl
			// 
			this.Name = "DirectoryControl";
			this.Size = new Size(248, 448);
		}
		#endregion
	}
}
