/*
 * Lists the given image tabs as checkable items and enables OK only while the number of checked
 * items lies between minimum and maximum, both inclusive. The ItemCheck handler fires before the
 * list changes, so it adds the pending change to the current CheckedItems count. SelectedTabs
 * reads the checked items each time it is asked, so it shows the list as it stands when read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;

using ImagingShop.Controls;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Chooses the image tabs a multi input command works on; OK needs between the minimum and
	/// maximum number of checked tabs.
	/// </summary>
	public sealed class ImageTabSelectionDialog : System.Windows.Forms.Form
	{
		private uint minimum;
		private uint maximum;
		private CheckedListBox clbTabs;
		private Label lInfo;
		private Panel pOK;
		private Panel pCancel;
		private FenviriaForm fenviriaForm;

		/// <summary>
		/// The checked tabs in the listed order.
		/// </summary>
		public ImageTab[] SelectedTabs
		{
			get
			{
				ArrayList tabs = new ArrayList();
				// CheckedItems keeps the list order, which is the order of the tabs array given to
				// the constructor.
				foreach(ImageTabItem item in clbTabs.CheckedItems)
					tabs.Add(item.ImageTab);
				return (ImageTab[])tabs.ToArray(typeof(ImageTab));
			}
		}

		public ImageTabSelectionDialog(uint minimum, uint maximum, ImageTab[] tabs)
		{
			this.minimum = minimum;
			this.maximum = maximum;

			this.Name = "ImageTabSelectionDialog";
			this.Text = "Select Images";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(288, 256);

			lInfo = new Label();
			lInfo.Bounds = new Rectangle(8, 8, 272, 16);
			lInfo.Parent = this;

			clbTabs = new CheckedListBox();
			clbTabs.CheckOnClick = true;
			clbTabs.IntegralHeight = false;
			clbTabs.Bounds = new Rectangle(8, 28, 272, 188);
			foreach(ImageTab tab in tabs)
				clbTabs.Items.Add(new ImageTabItem(tab));
			clbTabs.Parent = this;

			pOK = new Panel();
			pOK.Bounds = new Rectangle(124, 224, 74, 24);
			pOK.Parent = this;
			pCancel = new Panel();
			pCancel.Bounds = new Rectangle(206, 224, 74, 24);
			pCancel.Parent = this;
			fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			// the first tabs up to the minimum are offered checked
			for(int i = 0; i < Math.Min((int)minimum, clbTabs.Items.Count); i++)
				clbTabs.SetItemChecked(i, true);

			MainClass.Language.Translate(this, this.Name);
			lInfo.Text = MainClass.Language.Translate("Select images", this.Name) + " (" + minimum.ToString() + " - " + maximum.ToString() + "):";

			// The handler is attached after the pre-checking, so those checks do not reach it; the
			// explicit UpdateView call covers them.
			clbTabs.ItemCheck += new ItemCheckEventHandler(ListOnItemCheck);
			UpdateView(clbTabs.CheckedItems.Count);
		}

		private void ListOnItemCheck(object obj, ItemCheckEventArgs icea)
		{
			// the event comes before the check changes
			int count = clbTabs.CheckedItems.Count + (icea.NewValue == CheckState.Checked ? 1 : 0) - (icea.CurrentValue == CheckState.Checked ? 1 : 0);
			// With 2 items checked and an unchecked one being checked, count is 2 + 1 - 0 = 3; for
			// a maximum of 2 this turns OK off.
			UpdateView(count);
		}

		private void UpdateView(int count)
		{
			// A minimum of 0 with no items checked still enables OK.
			fenviriaForm.ButtonOK.Enabled = count >= minimum && count <= maximum;
		}
	}
}
