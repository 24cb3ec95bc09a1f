/*
 * Shows the desktop, its special folders and each logical drive as a folder tree whose subfolders
 * are read on demand: a root when it is first selected, a node's children and grandchildren when
 * it expands, and each level passed while drilling to a path. It reports the chosen folder,
 * renames, Delete key presses and drag-and-drop copies or moves through its four events.
 * AddDirectories reuses existing child nodes by binary search, so loaded subtrees and expansion
 * survive a reload. RefreshTree rebuilds the roots, carries over what the old tree had loaded and
 * expanded, and then reselects the old path through Drill. While the updating flag is set, the
 * select, expand and collapse handlers do nothing, so RefreshTree and a refreshing Drill set it
 * first and clear it last.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WelmeRa.Components;

namespace ImagingShop.Controls {
	/* This class represents the directory tree in the
	 * FilesTab, where the user can navigate between 
	 * different directories. */
	public sealed class DirectoryTreeView: System.Windows.Forms.TreeView {
		#region CONSTANTS
		// Without drive letters (Mono on Unix) the one root "/" is the default drive.
		public static readonly string DEFAULT_DRIVE_PATH		= Path.DirectorySeparatorChar == '\\' ? @"C:\" : "/";
		private const string CLASS_NAME							= "DirectoryTreeView";
		private const string PATH_DIRTREESTRIPE					= "ImagingShop.Resources.DirTreeStripe.png";
		/// <summary>
		/// Indexes into the 16-pixel icon strip loaded in the constructor; folder and album icons
		/// come in closed/opened pairs, and UpdateNode relies on the opened icon being the closed
		/// one plus one.
		/// </summary>
		private const int ICON_DIRECTORY_CLOSED					= 0;
		private const int ICON_DIRECTORY_OPENED					= 1;
		private const int ICON_ALBUM_CLOSED						= 2;
		private const int ICON_ALBUM_OPENED						= 3;
		private const int ICON_REMOVABLE_DISK_1					= 4;
		private const int ICON_REMOVABLE_DISK_2					= 5;
		private const int ICON_LOCAL_DISK						= 6;
		private const int ICON_NETWORK_DRIVE					= 7;
		private const int ICON_COMPACT_DISK						= 8;
		private const int ICON_RAM_DISK							= 9;
		private const int ICON_DESKTOP							= 10;
		private const int ICON_FAVORITES						= 11;
		private const int ICON_MYMUSIC							= 12;
		private const int ICON_MYPICTURES						= 13;
		private const int ICON_PERSONAL							= 14;
		/// <summary>
		/// Compared with the value GetDriveType returns for a drive root; any other value,
		/// including a fixed disk, gets the local-disk icon.
		/// </summary>
		private const int TYPE_REMOVABLE_DISK					= 2;
		private const int TYPE_NETWORK_DRIVE					= 4;
		private const int TYPE_COMPACT_DISK						= 5;
		private const int TYPE_RAM_DISK							= 6; 
		#endregion

		#region VARIABLES
		/// <summary>
		/// Win32 drive-type query; RecreateRootNodes calls it only outside safe mode.
		/// </summary>
		[DllImport("kernel32", EntryPoint="GetDriveType")]
		private static extern int GetDriveType(string path);
		/// <summary>
		/// Set while the tree is rebuilt or drilled in code, so the select, expand and collapse
		/// overrides skip their disk reads and event raising.
		/// </summary>
		private bool updating; 
		private FilesTab.DirectoryChangedDelegate directoryChanged;
		private FilesTab.RenameFileDelegate renameFile;
		private FilesTab.CopyMoveDelegate copyMove;
		private EventHandler wantDelete;
		private IconMenuItem miShowHideCheckBoxes;
		private IconMenuItem miUncheckAll;
		/// <summary>
		/// True when the node the user last selected lies under a special folder; Drill then
		/// searches the desktop branch before the drive roots.
		/// </summary>
		private bool lastVirtual; 
		/// <summary>
		/// Path of the node under the mouse when the context menu last opened, or empty; cleared
		/// again on each selection.
		/// </summary>
		private string lastActiveDirectory; 
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Gets or sets the value of the 'Updating' flag.
		/// </summary>
		public bool Updating {
			get {
				return updating;
			}
			set {
				updating = value;
			}
		}

		/// <summary>
		/// Gets an array with the selected directories.
		/// </summary>
		public string[] SelectedDirectories {
			get {
				// With check boxes shown, the checked folders win; if none is checked the single
				// selected folder is used instead, and null comes back when nothing is selected.
				if (CheckBoxes) {
					ArrayList results = new ArrayList(); 
					// Results come depth first, each checked parent before its checked
					// descendants.
					GetSelectedDirectories(Nodes, ref results); 
					if (results.Count != 0)
						return (string[])results.ToArray(typeof(string)); 
				}
				return SelectedDirectory == null ? null : new string[] {SelectedDirectory};
			}
		}

		/// <summary>
		/// Gets the path associated to the selected node.
		/// </summary>
		public string SelectedDirectory {
			get {
				// The cast is needed because SortableTreeNode declares its own FullPath, which
				// resolves special folders, while TreeNode.FullPath would only join node labels.
				return SelectedNode == null ? null : ((SortableTreeNode)SelectedNode).FullPath;
			}
		}

		/// <summary>
		/// Gets or sets the value of the 'LastVirtual' flag.
		/// </summary>
		public bool LastVirtual {
			get {
				return lastVirtual;
			}
			set {
				lastVirtual = value;
			}
		}

		/// <summary>
		/// Lets handlers of the menu items passed to the constructor read the folder under the
		/// mouse rather than the selected one.
		/// </summary>
		public string LastActiveDirectory {
			get {
				return lastActiveDirectory;
			}
		}

		private int RootNodeCount {
			get {
				// One root per logical drive plus the desktop node; Renew and RecreateRootNodes
				// compare this with Nodes.Count to notice a drive being added or removed.
				return Directory.GetLogicalDrives().Length + 1; 
			}
		}
		#endregion

		#region EVENTS
		public event FilesTab.DirectoryChangedDelegate DirectoryChanged {
			add {
				directoryChanged += value;
			}
			remove {
				directoryChanged -= value;
			}
		}

		public event FilesTab.RenameFileDelegate RenameFile {
			add {
				renameFile += value;
			}
			remove {
				renameFile -= value;
			}
		}

		public event FilesTab.CopyMoveDelegate CopyMove {
			add {
				copyMove += value;
			}
			remove {
				copyMove -= value;
			}
		}

		public event EventHandler WantDelete {
			add {
				wantDelete += value;
			}
			remove {
				wantDelete -= value;
			}
		}
		#endregion

		#region CONSTRUCTORS
		/// <summary>
		/// The constructor.
		/// </summary>
		public DirectoryTreeView(IconMenuItem[] ami): base() {
			AllowDrop = true; 
			HideSelection = false; 
			LabelEdit = true; 
			// Makes the base class join node labels with the same separator the file system uses.
			PathSeparator = Path.DirectorySeparatorChar.ToString();
			Scrollable = true; 
			ShowLines = true; 
			miShowHideCheckBoxes = new IconMenuItem("Show/Hide check boxes",
													-1,
													new EventHandler(MenuShowHideCheckBoxes));
			miUncheckAll = new IconMenuItem("Uncheck all nodes",
											-1,
											new EventHandler(MenuUncheckAll));
			{
				// The caller's items come first, followed by a separator only when there are some,
				// then the two check-box items.
				ArrayList ar = new ArrayList();
				if (ami != null && ami.Length != 0) {
					ar.AddRange(ami);
					ar.Add(new IconMenuItem("-"));
				}
				ar.Add(miShowHideCheckBoxes);
				ar.Add(miUncheckAll);
				ContextMenu = new TContextMenu((IconMenuItem[])ar.ToArray(typeof(IconMenuItem)),
											   MainClass.Language,
											   CLASS_NAME,
											   !MainClass.SafeMode);
			}
			SetStyle(ControlStyles.DoubleBuffer, true); 
			ImageList = new ImageList(); 
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			// ImageSize must be set before AddStrip, which cuts the strip into 16-pixel-wide icons
			// in the order the ICON_ constants index.
			ImageList.ImageSize = new System.Drawing.Size(16, 16);
			ImageList.Images.AddStrip(System.Drawing.Image.FromStream(MainClass.ThisExe.GetManifestResourceStream(PATH_DIRTREESTRIPE))); 
			// MenuOnPopup records the folder under the mouse and syncs the check-box items each
			// time the menu opens.
			ContextMenu.Popup += new EventHandler(MenuOnPopup); 
			// Builds the roots and, with nothing selected yet, selects the default drive.
			RefreshTree(); 
		}
		#endregion

		#region METHODS
		/* This method checks if some directories has been
		 * added or removed in the current drill. If it's
		 * true, the tree is refreshed. */
		public void Renew() {
			// A changed root count means a drive came or went, so everything is rebuilt; otherwise
			// only expanded roots are walked, and Renew(node) rebuilds at the first difference it
			// finds.
			if (Nodes.Count != RootNodeCount) { 
				RefreshTree(); 
			} else { 
				foreach (TreeNode tn in Nodes) { 
					if (tn != null && tn.IsExpanded) { 
						Renew(tn); 
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the tree.
		/// </summary>
		public void RefreshTree() {
			// Handlers are muted and drawing suspended for the whole rebuild.
			updating = true; 
			BeginUpdate();
			// Path of the current selection, reselected through Drill once the roots are
			// recreated.
			string aux = ""; 
			if (SelectedNode != null)
				aux = ((SortableTreeNode)SelectedNode).FullPath;
			// The old roots are copied out before RecreateRootNodes clears the collection, so
			// their loaded and expanded subtrees can be compared with the new ones.
			TreeNode[] oldNodes = null; 
			if (Nodes.Count != 0) { 
				oldNodes = new SortableTreeNode[Nodes.Count]; 
				for (int i = 0; i < oldNodes.Length; i++) { 
					oldNodes[i] = Nodes[i]; 
				}
			}
			RecreateRootNodes(true);
			if (oldNodes != null) { 
				foreach (TreeNode tn in Nodes) { 
					for (int i = 0; i < oldNodes.Length; i++) { 
						// Roots are paired by label; RefreshTree(old, new) then loads the new root
						// only if the old one had been loaded.
						if (tn.Text == oldNodes[i].Text) 
							RefreshTree(oldNodes[i], tn); 
					}
				}
			}
			// Drill without its own refresh, since a refreshing Drill would call RefreshTree
			// again.
			if (aux != "") { 
				Drill(aux, false); 
			} else { 
				SelectDefaultDrive(); 
			}
			EndUpdate();
			updating = false; 
		}

		/// <summary>
		/// Drills the tree with the specified path.
		/// </summary>
		/// <param name="path"></param>
		public void Drill(string path) {
			// Does nothing when the path is already selected; otherwise drills and rebuilds the
			// tree. Because updating is set throughout, the selection it makes does not raise
			// DirectoryChanged.
			if (SelectedNode == null || ((SortableTreeNode)SelectedNode).FullPath != path)
				Drill(path, true); 
		}

		private void GetSelectedDirectories(TreeNodeCollection nodes, ref ArrayList directories) {
			if (nodes == null || nodes.Count == 0)
				return; 
			foreach (TreeNode tn in nodes) { 
				if (tn.Checked)
					directories.Add(((SortableTreeNode)tn).FullPath); 
				GetSelectedDirectories(tn.Nodes, ref directories); 
			}
		}

		private void MenuOnPopup(object obj, EventArgs ea) {
			// MousePosition is in screen coordinates, hence PointToClient before the hit test; a
			// menu opened away from any node yields an empty LastActiveDirectory.
			TreeNode node = GetNodeAt(PointToClient(System.Windows.Forms.Control.MousePosition));
			lastActiveDirectory = node == null ? string.Empty : ((SortableTreeNode)node).FullPath;
			// The items follow the current check-box mode; Uncheck all is only enabled while boxes
			// are shown.
			miShowHideCheckBoxes.Checked = CheckBoxes; 
			miUncheckAll.Enabled = CheckBoxes; 
		}

		private void MenuShowHideCheckBoxes(object obj, EventArgs ea) {
			CheckBoxes = !CheckBoxes; 
		}

		private void MenuUncheckAll(object obj, EventArgs ea) {
			BeginUpdate();
			UncheckAllNodes(Nodes);
			EndUpdate();
		}
		#endregion

		#region PRIVATE METHODS
		/* This method checks if some directories has been
		 * removed in the parameter node and its subfolders.
		 * If it's true, the tree is refreshed. */
		private bool Renew(TreeNode node) {
			// The icon is refreshed first so an album created or removed since the last pass
			// shows.
			UpdateNode(node);
			try {
				// The first difference found rebuilds the whole tree and returns true, which stops
				// the recursion, because RefreshTree replaces the nodes being walked.
				if (!Directory.Exists(((SortableTreeNode)node).FullPath)) { 
					RefreshTree();
					return true; 
				} else if (node.Nodes.Count != Directory.GetDirectories(((SortableTreeNode)node).FullPath).Length) {  
					RefreshTree();
					return true; 
				} else if (node.IsExpanded) {
					foreach (TreeNode tn in node.Nodes) { 
						if (Renew(tn)) {
							return true; 
						}
					}
				}
			} catch {
				RefreshTree();
				return true; 
			}
			return false; 
		}

		/* This method drills the tree with the
		 * parameter path. If specified, the tree
		 * is refreshed. */
		private void Drill(string path, bool refresh) {
			// An empty path only makes sure something is selected.
			if (path == null || path == "") { 
				if (SelectedNode == null)
					SelectDefaultDrive(); 
				return; 
			} else if (refresh) { 
				updating = true; 
				BeginUpdate();
			}
			bool selected = false; 
			// After a selection under a special folder, the path is first matched against the
			// desktop node and its direct children, so a folder reached through that branch is
			// found there again rather than under its drive.
			if (LastVirtual) { 
				// Doubled backslashes are collapsed and case is ignored; each candidate path below
				// is normalised the same way.
				path = path.Replace(@"\\", @"\").ToLower();
				ArrayList al = new ArrayList(); 
				al.Add(Nodes[0]); 
				al.AddRange(Nodes[0].Nodes);
				TreeNodeCollection tnc = null; 
				foreach (SortableTreeNode node in al) {
					string spath = node.FullPath.Replace(@"\\", @"\").ToLower(); 
					// A candidate matches when its path occurs in the target, and the first hit
					// wins, the desktop before its children. For example, candidate
					// c:\docs\pictures against c:\docs\pictures\trip\day1 leaves \trip\day1 to
					// walk below.
					if (path.IndexOf(spath) >= 0) {
						if (path.Length == spath.Length) {
							SelectedNode = node; 
							selected = true; 
							break; 
						} else {
							// Children are loaded before descending, because the Expand calls in
							// this method run while handlers are muted and would not load them.
							if (node.Nodes.Count == 0)
								AddDirectories(node); 
							tnc = node.Nodes; 
							path = path.Remove(0, spath.Length); 
							break; 
						}
					}
				}
				// Neither an exact match nor a matching branch: the path is walked from the root
				// nodes below (on Linux the desktop branch holds no "/").
				if (path.Length != 0 && tnc != null) {
					// The remainder is split into names, dropping the empty piece before the
					// leading separator: \trip\day1 gives trip and day1.
					string[] frags = path.Split(Path.PathSeparator, Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
					ArrayList ar = new ArrayList(); 
					foreach (string frag in frags) {
						if (frag != "") ar.Add(frag); 
					} 
					frags = (string[])ar.ToArray(typeof(string));
					for (int i = 0; i < frags.Length; i++) {
						int selectedIndex = -1; 
						for (int j = 0; j < tnc.Count; j++) {
							// Names match case-insensitively; if two children differ only in case,
							// the later one wins.
							if (tnc[j].Text.ToLower().Equals(frags[i].ToLower())) { 
								selectedIndex = j; 
							}
						}
						// A missing name ends the drill with the partial expansion left in place,
						// undoes the muting if this call set it, and falls back to the default
						// drive when nothing is selected.
						if (selectedIndex == -1) { 
							if (refresh) { 
								EndUpdate();
								updating = false;
							}
							if (SelectedNode == null)
								SelectDefaultDrive(); 
							return; 
						} else {
							// The last name is selected; each earlier one is loaded if needed,
							// expanded and descended into.
							if (i == frags.Length - 1) {
								SelectedNode = tnc[selectedIndex]; 
								selected = true; 
							} else {
								if (tnc[selectedIndex].Nodes.Count == 0)
									AddDirectories(tnc[selectedIndex]); 
								tnc[selectedIndex].Expand(); 
								tnc = tnc[selectedIndex].Nodes; 
							}
						}
					}
				}
			}
			// Drive-based walk, also reached when no desktop-branch candidate matched. The volume
			// separator splits off the drive letter: D:\Photos\Trip gives D, Photos and Trip.
			if (!selected) {
				string[] frags = path.Split(Path.PathSeparator, Path.VolumeSeparatorChar, Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				ArrayList ar = new ArrayList(); 
				foreach (string frag in frags) {
					if (frag != "") ar.Add(frag);
				}
				// A Unix path begins with its root "/", which the split drops.
				if (path.StartsWith("/"))
					ar.Insert(0, "/");
				frags = (string[])ar.ToArray(typeof(string));
				// Roots are rebuilt only if the drive count changed; otherwise the existing roots
				// and their loaded subtrees are kept.
				RecreateRootNodes(false); 
				TreeNodeCollection tnc = Nodes;
				for (int i = 0; i < frags.Length; i++) {
					int selectedIndex = -1; 
					if (i == 0) { 
						for (int j = 0; j < tnc.Count; j++) { 
							// Root nodes are matched on the first letter only; the desktop node
							// may match too, but a later drive with that letter overrides it
							// because the last match wins. The Unix root "/" matches only its own
							// node, as every mount point begins with "/".
							if (tnc[j].Text[0].ToString().ToLower() == frags[i][0].ToString().ToLower() && (frags[i] != "/" || tnc[j].Text == "/")) { 
								selectedIndex = j; 
							}
						}
					} else { 
						for (int j = 0; j < tnc.Count; j++) {
							if (tnc[j].Text.ToLower().Equals(frags[i].ToLower())) { 
								selectedIndex = j;  
							}
						}
					}
					if (selectedIndex == -1) { 
						if (refresh) { 
							EndUpdate();
							updating = false;
						}
						if (SelectedNode == null)
							SelectDefaultDrive(); 
						return; 
					} else {
						if (i == frags.Length - 1) { 
							SelectedNode = tnc[selectedIndex]; 
						} else {
							if (tnc[selectedIndex].Nodes.Count == 0)
								AddDirectories(tnc[selectedIndex]); 
							tnc[selectedIndex].Expand(); 
							tnc = tnc[selectedIndex].Nodes; 
						}
					}
				}
			}
			// A refreshing drill ends by rebuilding the whole tree, and RefreshTree then finds the
			// node just chosen again by its path among the new nodes.
			if (refresh) { 
				RefreshTree(); 
				EndUpdate();
				updating = false; 
			} else { 
				if (SelectedNode == null)
					SelectDefaultDrive(); 
			}
		}

		/// <summary>
		/// Selects the root whose label equals DEFAULT_DRIVE_PATH, ignoring case, after loading its
		/// subfolders; without such a drive the selection is left unchanged.
		/// </summary>
		private void SelectDefaultDrive() {
			foreach (TreeNode tn in Nodes) { 
				if (tn.Text.ToLower() == DEFAULT_DRIVE_PATH.ToLower()) { 
					if (tn.Nodes.Count == 0)
						AddDirectories(tn); 
					SelectedNode = tn; 
					break; 
				}
			}
		}

		/// <summary>
		/// Roots are recognised by icon, not position: every drive icon and the desktop icon count,
		/// while the special folders under the desktop do not.
		/// </summary>
		private bool IsRoot(TreeNode node) {
			return node.ImageIndex == ICON_REMOVABLE_DISK_1 ||
				   node.ImageIndex == ICON_REMOVABLE_DISK_2 ||
				   node.ImageIndex == ICON_LOCAL_DISK ||
				   node.ImageIndex == ICON_NETWORK_DRIVE ||
				   node.ImageIndex == ICON_COMPACT_DISK ||
				   node.ImageIndex == ICON_RAM_DISK ||
			       node.ImageIndex == ICON_DESKTOP; 
		}

		private void RecreateRootNodes(bool forced) {
			// Without forcing, an unchanged drive count leaves the existing roots and their
			// subtrees alone.
			if (!forced && RootNodeCount == Nodes.Count) return; 
			Nodes.Clear(); 
			// The desktop node always comes first; the desktop-branch search in Drill reads it as
			// Nodes[0].
			SortableTreeNode desktopNode = new SortableTreeNode(Environment.SpecialFolder.DesktopDirectory,
																ICON_DESKTOP);
			// A special folder the system lacks (Favorites on Unix) has an empty path and gets no node.
			if (Environment.GetFolderPath(Environment.SpecialFolder.Favorites) != "")
				desktopNode.Nodes.Add(new SortableTreeNode(Environment.SpecialFolder.Favorites,
														   ICON_FAVORITES));
			desktopNode.Nodes.Add(new SortableTreeNode(Environment.SpecialFolder.MyMusic,
													   ICON_MYMUSIC));
			desktopNode.Nodes.Add(new SortableTreeNode(Environment.SpecialFolder.MyPictures,
													   ICON_MYPICTURES));
			desktopNode.Nodes.Add(new SortableTreeNode(Environment.SpecialFolder.Personal,
													   ICON_PERSONAL));
			Nodes.Add(desktopNode);
			// Drive roots follow in the order GetLogicalDrives reports them.
			string[] drives = System.IO.Directory.GetLogicalDrives();
			// Safe mode gives every drive the local-disk icon without calling the kernel32
			// drive-type query.
			if (MainClass.SafeMode) {
				foreach (string drive in drives) {
					Nodes.Add(new SortableTreeNode(drive, ICON_LOCAL_DISK, ICON_LOCAL_DISK));
				}
				return; 
			} 
			foreach (string drive in drives) { 
				int type = GetDriveType(drive); 
				int imageIndex = -1;
				switch(type) {
					case TYPE_REMOVABLE_DISK:
						// Any removable drive whose root contains an a, such as A:\, takes the
						// first removable icon; other removable drives take the second.
						if (drive.ToLower().IndexOf("a") >= 0) { 
							imageIndex = ICON_REMOVABLE_DISK_1; 
						} else { 
							imageIndex = ICON_REMOVABLE_DISK_2; 
						}
						break;
					case TYPE_NETWORK_DRIVE:
						imageIndex = ICON_NETWORK_DRIVE;
						break;
					case TYPE_COMPACT_DISK:
						imageIndex = ICON_COMPACT_DISK;
						break;
					case TYPE_RAM_DISK:
						imageIndex = ICON_RAM_DISK;
						break; 
					default:
						imageIndex = ICON_LOCAL_DISK; 
						break; 
				}
				Nodes.Add(new SortableTreeNode(drive,
											   imageIndex,
											   imageIndex));
			}
		}

		private bool IsAlbum(string path) {
			// A folder counts as an album when an Album.xml file sits directly in it.
			string albumXml = path + @"\Album.xml";
			return System.IO.File.Exists(albumXml);			
		}

		/// <summary>
		/// Carries state from an old subtree to the rebuilt one. A root that had never been loaded
		/// stays unloaded; otherwise the new node is read from disk and, if the old one was
		/// expanded, each new child is paired by name with an old child and handled the same way.
		/// </summary>
		private void RefreshTree(TreeNode oldNode, TreeNode newNode) {
			if (oldNode != null && IsRoot(oldNode) && oldNode.Nodes.Count == 0)
				return; 
			UpdateNode(newNode); 
			AddDirectories(newNode); 
			if (oldNode != null && oldNode.IsExpanded && newNode.Nodes.Count != 0) { 
				// The binary search relies on the old children being in name order, as
				// AddDirectories adds them; it compares their labels through
				// SortableTreeNode.CompareTo.
				ArrayList ar = new ArrayList(oldNode.Nodes);
				foreach (TreeNode tn in newNode.Nodes) { 
					int index = ar.BinarySearch(tn); 
					if (index >= 0 && index < ar.Count) { 
						RefreshTree((TreeNode)ar[index], tn); 
					} else { 
						// A child with no old counterpart gets its own subfolders read so it shows
						// an expand marker.
						AddDirectories(tn); 
					}
				}
				if (oldNode.IsExpanded)
					newNode.Expand(); 
			}
		}
	
		/// <summary>
		/// Reloads a node's children from disk, keeping existing child nodes whose names still
		/// exist so their subtrees and expansion survive; returns false when the folder cannot be
		/// read.
		/// </summary>
		private bool AddDirectories(TreeNode node) {
			// The desktop node's children are the fixed special folders, never the desktop's real
			// subfolders.
			if (((SortableTreeNode)node).IsSpecialNode && ((SortableTreeNode)node).SpecialFolder.Equals(Environment.SpecialFolder.DesktopDirectory))
				return true;
			ArrayList al = new ArrayList(node.Nodes); 
			// Children are cleared before the read, so a failed read leaves the node empty.
			node.Nodes.Clear(); 
			string[] dirs = null; 
			try { 
				dirs = System.IO.Directory.GetDirectories(((SortableTreeNode)node).FullPath); 
			} catch { 
				return false; 
			}
			// Siblings share the parent's prefix, so sorting the full paths puts them in name
			// order, which the binary searches here and in RefreshTree assume.
			Array.Sort(dirs); 
			foreach (string dir in dirs) { 
				// Searches the old children by folder name: for example, Trip finds the existing
				// Trip node, which is reused together with its subtree.
				int index = al.BinarySearch(Path.GetFileName(dir)); 
				if (index >= 0 && index < al.Count) { 
					node.Nodes.Add(((TreeNode)al[index])); 
				} else {
					TreeNode tn = new SortableTreeNode(Path.GetFileName(dir), 
													   ICON_DIRECTORY_CLOSED, 
													   ICON_DIRECTORY_OPENED);
					node.Nodes.Add(tn); 
					// UpdateNode runs after Add because FullPath, which the album check needs, is
					// built through the parent.
					UpdateNode(tn); 
				}
			}
			return true;
		}

		private void UpdateNode(TreeNode node) { 
			if (node == null) return; 
			// Drive, desktop and special-folder nodes keep their fixed icons. Ordinary folders get
			// the album or folder icon, with the opened variant one index higher: an album gets 2
			// and 3, a folder 0 and 1.
			if (!IsRoot(node) && !((SortableTreeNode)node).IsSpecialNode) {
				int index = IsAlbum(((SortableTreeNode)node).FullPath) ? ICON_ALBUM_CLOSED : ICON_DIRECTORY_CLOSED; 
				node.ImageIndex = index; 
				node.SelectedImageIndex = index + 1; 
			}
		}

		private bool GetLeafPaths(TreeNode node, ArrayList paths) {
			if (node.IsExpanded) { 
				bool modified = false;
				foreach (TreeNode tn in node.Nodes) { 
					modified = modified || GetLeafPaths(tn, paths); 
				}
				if (!modified) {
					foreach (TreeNode tn in node.Nodes) { 
						paths.Add(((SortableTreeNode)tn).FullPath); 
					}
					modified = true; 
				}
				return modified; 
			}
			return false; 
		}

		private void SetDropEffect(DragEventArgs dea) {
			KeyState ks = (KeyState)dea.KeyState; 
			// Ctrl held during the drag event means move and anything else means copy; OnDragDrop
			// reads the effect last set here.
			if ((ks & KeyState.CtrlKey) == KeyState.CtrlKey) { 
				dea.Effect = DragDropEffects.Move; 
			} else { 
				dea.Effect = DragDropEffects.Copy; 
			}
		}

		private void UncheckAllNodes(TreeNodeCollection nodes) {
			if (nodes == null || nodes.Count == 0) 
				return; 
			foreach (TreeNode tn in nodes) { 
				tn.Checked = false; 
				UncheckAllNodes(tn.Nodes); 
			}
		}
		#endregion

		#region EVENT-HANDLING METHODS
		protected override void OnAfterSelect(TreeViewEventArgs tvea) {
			base.OnAfterSelect(tvea);
			// Cleared on every selection, including muted ones, so LastActiveDirectory only refers
			// to a menu opened since.
			lastActiveDirectory = string.Empty;
			if (updating) return; 
			// Remembered so the next Drill can search the desktop branch first.
			lastVirtual = ((SortableTreeNode)tvea.Node).IsVirtual;
			bool success = true;
			// Roots are loaded on their first selection; if reading fails, for example on a drive
			// with no medium, DirectoryChanged is not raised.
			if (IsRoot(tvea.Node) && !tvea.Node.IsExpanded) {
				BeginUpdate();
				UpdateNode(tvea.Node);
				success = AddDirectories(tvea.Node); 
				EndUpdate();
			}
			if (success && directoryChanged != null)
				directoryChanged(this, ((SortableTreeNode)tvea.Node).FullPath);
		}

		protected override void OnAfterExpand(TreeViewEventArgs tvea) {
			base.OnAfterExpand(tvea);
			// Skipped while updating, so an Expand done in code does not read the disk; Drill
			// loads the children itself beforehand.
			if (updating) return;
			BeginUpdate();
			bool success = false; 
			// A folder that does not exist (a special folder the system lacks) is reloaded without
			// reading it; throws if the folder cannot be read.
			if (!Directory.Exists(((SortableTreeNode)tvea.Node).FullPath) || tvea.Node.Nodes.Count != Directory.GetDirectories(((SortableTreeNode)tvea.Node).FullPath).Length) {
				UpdateNode(tvea.Node);
				AddDirectories(tvea.Node);
				success = true; 
			} 
			// When the counts agree, the children are checked one by one, and a single vanished
			// folder is enough to reload.
			if (!success) {
				foreach (TreeNode tn in tvea.Node.Nodes) {
					if (!Directory.Exists(((SortableTreeNode)tn).FullPath)) {
						UpdateNode(tvea.Node);
						AddDirectories(tvea.Node);
						break; 
					}
				}
			}
			// Each child's icon is then refreshed and its own subfolders read, so every child with
			// subfolders shows an expand marker.
			foreach (TreeNode tn in tvea.Node.Nodes)
				UpdateNode(tn);
			foreach (TreeNode tn in tvea.Node.Nodes)
				AddDirectories(tn);
			EndUpdate();
		}

		protected override void OnAfterCollapse(TreeViewEventArgs tvea) {
			if (updating) return;
			BeginUpdate();
			// Only the children of collapsed child nodes are dropped. The collapsed node keeps its
			// direct children, expanded children keep everything, and OnAfterExpand reloads the
			// dropped level when the node opens again.
			foreach (TreeNode tn in tvea.Node.Nodes) {
				if (!tn.IsExpanded)
					tn.Nodes.Clear();
			}
			EndUpdate();
		}

		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs nleea) {
			// Drives and the desktop cannot be renamed.
			if (IsRoot(nleea.Node))
				nleea.CancelEdit = true; 
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs nleea) {
			// Nothing is done when the edit was cancelled, ended with no label or an empty one, or
			// kept the same name.
			if (nleea.CancelEdit || nleea.Label == null || nleea.Label == "" || Path.GetFileName(((SortableTreeNode)nleea.Node).FullPath) == nleea.Label)
				return;
			// The handler does the renaming, and a false result cancels the edit so the node shows
			// its old name again; without a handler, the new label simply stays.
			if (renameFile != null && !renameFile(this, ((SortableTreeNode)nleea.Node).FullPath, nleea.Label, true))
				nleea.CancelEdit = true; 
		}

		protected override void OnMouseDown(MouseEventArgs mea) {
			// Makes sure a selection exists before the click is processed.
			if (SelectedNode == null)
				SelectDefaultDrive(); 
			// Focused first: a click on the selected node opens the label's edit box (Mono),
			// which the tree must not take the focus from.
			Focus();
			base.OnMouseDown(mea);
		}

		protected override void OnKeyDown(KeyEventArgs kea) {
			// Delete is reported before the base handling, and only when a handler is attached.
			if (kea.KeyCode == Keys.Delete && wantDelete != null) { 
				wantDelete(this, EventArgs.Empty); 
			}
			base.OnKeyDown(kea);
		}

		protected override void OnItemDrag(ItemDragEventArgs idea) {
			// The node itself is the drag data, so OnDragDrop can recognise it as a
			// SortableTreeNode.
			DoDragDrop(idea.Item, DragDropEffects.Copy | DragDropEffects.Move);
		}

		protected override void OnDragEnter(DragEventArgs dea) {
			SetDropEffect(dea);
		}

		protected override void OnDragOver(DragEventArgs dea) {
			SetDropEffect(dea);
		}

		protected override void OnDragDrop(DragEventArgs dea) {
            // Drop coordinates are screen-based; a drop that hits no node finds no target and does
            // nothing.
            TreeNode node = GetNodeAt(PointToClient(new System.Drawing.Point(dea.X, dea.Y)));
            string[] sources = null; 
            string destination = null; 
            // Three data formats are tried in turn, and a later one that is present replaces the
            // earlier sources: a dragged tree node, then a thumbnail collection, then a file drop
            // list.
            if (dea.Data.GetDataPresent(typeof(SortableTreeNode))) {
                SortableTreeNode tn = (SortableTreeNode)dea.Data.GetData(typeof(SortableTreeNode));
                // Dropping a folder on itself is ignored.
                if (tn == node)
                    return;
                sources = new string[] { tn.FullPath };
            }
            if (dea.Data.GetDataPresent(typeof(ThumbnailCollection))) {
                ThumbnailCollection thumbnails = (ThumbnailCollection)dea.Data.GetData(typeof(ThumbnailCollection));
                sources = new string[thumbnails.Count];
                for (int i = 0; i < sources.Length; i++) {
                    sources[i] = thumbnails[i].Path;
                }
            }
            if (dea.Data.GetDataPresent(DataFormats.FileDrop)) {
                sources = (string[])dea.Data.GetData(DataFormats.FileDrop);
            }

            if (sources == null || node == null)
                return;

            destination = ((SortableTreeNode)node).FullPath;
            if (copyMove != null) {
                // Moves when the last drag effect was Move (Ctrl held) and copies otherwise.
                copyMove(sources, destination, dea.Effect == DragDropEffects.Move);
            }
		}
		#endregion
	}
}
