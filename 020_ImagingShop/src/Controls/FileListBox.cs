/*
 * A multi-select list of file paths that shows only file names, skips paths it already holds when
 * adding, and offers a context menu to sort by name, path or extension and to select or clear all.
 * Each entry is a FileListBoxItem holding the path, name and extension. MenuSort stamps the chosen
 * mode on every item just before ArrayList.Sort calls their CompareTo.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ImagingShop.Controls
{
	public sealed class FileListBox : ListBox
	{
		#region Enums

		public enum SortType
		{
			Filename,
			Path,
			Extension
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Paths are returned in the list's current display order.
		/// </summary>
		public string[] Files
		{
			get
			{
				ArrayList items = new ArrayList();
				foreach (FileListBoxItem item in base.Items)
					items.Add(item.Path);
				return (string[]) items.ToArray(typeof(string));
			}
		}

		public FileListBox() : base()
		{
			this.Name = "FileListBox";

			this.SelectionMode = SelectionMode.MultiExtended;

			// MenuSort maps the clicked item's Index 0, 1 and 2 to Filename, Path and Extension,
			// so these three must stay first and in this order.
			MenuItem[] mnuItems = new MenuItem[] {
				new MenuItem("Sort by File Name",	new EventHandler(MenuSort)),
				new MenuItem("Sort by Path",		new EventHandler(MenuSort)),
				new MenuItem("Sort by Extension",	new EventHandler(MenuSort)),
				new MenuItem("-"),
				new MenuItem("Select All",			new EventHandler(MenuSelectAll)),
				new MenuItem("Deselect All",		new EventHandler(MenuDeselectAll))
			};

			// Each English caption is passed to Translate with the control's name and replaced by
			// the result.
			foreach (MenuItem mnuItem in mnuItems)
				mnuItem.Text = MainClass.Language.Translate(mnuItem.Text, this.Name);

			this.ContextMenu = new ContextMenu(mnuItems);
		}

		public void AddItems(string[] files, bool raw)
		{
			if (files == null || files.Length == 0)
				return;

			System.Collections.ArrayList arrPaths = new System.Collections.ArrayList();
			// Existing paths are lower-cased with doubled backslashes collapsed and then sorted,
			// because BinarySearch only works on a sorted list; new files are normalised the same
			// way before lookup.
			foreach (FileListBoxItem item in base.Items)
				arrPaths.Add(item.Path.Replace("\\\\", @"\").ToLower());
			arrPaths.Sort();
		
			base.BeginUpdate();
			foreach (string file in files)
				if (arrPaths.BinarySearch(file.Replace("\\\\", @"\").ToLower()) < 0)
					if (raw == false || Services.RawService.IsRaw(file))
						if (raw || Services.ImageFileService.IsImage(file))
							base.Items.Add(new FileListBoxItem(file));
			base.EndUpdate();
		}

		public void RemoveItems()
		{
			// After removal the old index is reselected if it still exists, otherwise the last
			// item; removing index 4 from 5 items selects index 3.
			int iIndex = this.SelectedIndex;

			base.BeginUpdate();
			// c advances only when an item stays, since RemoveAt moves the next item into position
			// c.
			for (int c = 0; c < base.Items.Count; )
				if (base.SelectedItems.Contains(base.Items[c]))
					base.Items.RemoveAt(c);
				else
					c++;
			base.EndUpdate();

			if (base.Items.Count > iIndex) 
				this.SelectedIndex = iIndex;
			else if (base.Items.Count > 0) 
				this.SelectedIndex = base.Items.Count - 1;
		}

		#endregion

		#region Private methods

		private void MenuSort(Object obj, EventArgs ea)
		{
			MenuItem mnuItem = (MenuItem) obj;
			ArrayList items = new ArrayList();

			// Every item gets the same mode, because CompareTo reads the mode of the item it is
			// called on.
			foreach (FileListBoxItem item in base.Items)
			{
				switch (mnuItem.Index)
				{
					case 0: item.Sort = SortType.Filename; break;
					case 1: item.Sort = SortType.Path; break;
					case 2: item.Sort = SortType.Extension; break;
				}
				items.Add(item);
			}

			base.BeginUpdate();
			base.Items.Clear();
			items.Sort();
			base.Items.AddRange((FileListBoxItem[]) items.ToArray(typeof (FileListBoxItem)));
			base.EndUpdate();
		}

		private void MenuSelectAll(Object obj, EventArgs ea)
		{
			base.BeginUpdate();
			for (int c = 0; c < base.Items.Count; c++)
				base.SetSelected(c, true);
			base.EndUpdate();
		}

		private void MenuDeselectAll(Object obj, EventArgs ea)
		{
			base.BeginUpdate();
			for (int c = 0; c < base.Items.Count; c++)
				base.SetSelected(c, false);
			base.EndUpdate();
		}

		#endregion
	}


	internal sealed class FileListBoxItem : IComparable
	{
		#region Fields

		string path;
		string filename;
		string extension;
		/// <summary>
		/// Defaults to Filename, the first enum value, until MenuSort sets it.
		/// </summary>
		FileListBox.SortType sort;

		#endregion

		#region Public methods

		public string Path
		{
			get { return this.path; }
		}

		public FileListBox.SortType Sort
		{
			set { this.sort = value; }
		}

		/// <summary>
		/// For "photo.JPG" the name is "photo.JPG" and the extension ".JPG", dot included; the list
		/// shows the name.
		/// </summary>
		public FileListBoxItem(string path) : base()
		{
			this.path = path;
			this.filename = System.IO.Path.GetFileName(path);
			this.extension = System.IO.Path.GetExtension(path);
		}

		public override string ToString()
		{
			return this.filename;
		}

		/// <summary>
		/// The argument is cast without a check, so it must be another FileListBoxItem.
		/// String.CompareTo compares by the current culture.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if (this.sort == FileListBox.SortType.Extension)
				return this.extension.CompareTo(((FileListBoxItem) obj).extension);
			else if (this.sort == FileListBox.SortType.Filename)
				return this.filename.CompareTo(((FileListBoxItem) obj).filename);
			else
				return this.path.CompareTo(((FileListBoxItem) obj).path);
		}

		#endregion
	}
}
