using System;
using System.IO;
using System.Windows.Forms;

namespace ImagingShop.Controls {
	/// <summary>
	/// This class represents a node on the directory tree that will have functionality to sort all children by alphabetical
	/// order. It will also have access to its full path. 
	/// </summary>
	public sealed class SortableTreeNode: TreeNode, IComparable {
		#region VARIABLES
		private bool isSpecialNode;
		private Environment.SpecialFolder specialFolder; 
		#endregion

		#region PROPERTIES
		public string FullPath {
			get {
				if (isSpecialNode) {
					return Environment.GetFolderPath(specialFolder);
				} else {
					// Joined with the system's separator; a root that ends in one ("C:\", "/")
					// gets no second separator.
					if (Parent == null) return Text;
					else return Path.Combine(((SortableTreeNode)Parent).FullPath, Text);
				}
			}
		}
		
		public bool IsSpecialNode {
			get {
				return isSpecialNode;
			}
		}

		/// <summary>
		/// A node is virtual when it or any ancestor is a special folder.
		/// </summary>
		public bool IsVirtual {
			get {
				if (isSpecialNode) {
					return true;
				} else {
					if (Parent == null)
						return false; 
					else 
						return ((SortableTreeNode)Parent).IsVirtual;
				}
			}
		}

		public Environment.SpecialFolder SpecialFolder {
			get {
				return specialFolder; 
			}
		}
		#endregion

		#region CONSTRUCTORS
		public SortableTreeNode(string text, int imageIndex, int selectedImageIndex): base() {
			isSpecialNode	   = false; 
			Text			   = text;
			ImageIndex		   = imageIndex;
			SelectedImageIndex = selectedImageIndex; 
		}

		public SortableTreeNode(Environment.SpecialFolder specialFolder, int imageIndex): base() {
			isSpecialNode	   = true; 
			this.specialFolder = specialFolder; 
			// The node text is the special folder's last path segment.
			Text			   = Path.GetFileName(Environment.GetFolderPath(specialFolder));
			ImageIndex		   = imageIndex; 
			SelectedImageIndex = imageIndex; 
		}
		#endregion

		#region EVENT-HANDLING METHODS
		public int CompareTo(object obj) {
			// Comparison by text works both against another node and against a plain folder name,
			// which AddDirectories searches with.
			return Text.CompareTo(obj.ToString());
		}

		public override string ToString() {
			return Text;
		}
		#endregion
	}
}
