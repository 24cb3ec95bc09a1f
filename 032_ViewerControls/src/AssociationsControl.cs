using System;
using System.Drawing;
using System.Windows.Forms;
using Languages;
using Microsoft.Win32;

namespace ViewerControls
{
	/// <summary>
	/// Lists the image file types (AppInfo.ExtensionItems), checked where they are associated with
	/// ImagingShop. SaveChanges associates the checked ones, opening in ImagingShop (associationsApp)
	/// or in the viewer, and drops the unchecked ones that were associated.
	/// </summary>
	public sealed class AssociationsControl : UserControl
	{
		private string iconPath;
		private string imagingShopPath;
		private string viewerPath;
		private bool associationsApp;
		private AppInfo.AppInfo appInfo = new AppInfo.AppInfo();

		private CheckedListBox clbTypes;
		private bool[] associated;

		public AssociationsControl(string iconPath, string imagingShopPath, string viewerPath, bool associationsApp, Language language)
		{
			this.iconPath = iconPath;
			this.imagingShopPath = imagingShopPath;
			this.viewerPath = viewerPath;
			this.associationsApp = associationsApp;

			Name = "AssociationsControl";
			Size = new Size(312, 404);

			Label lTypes = new Label();
			lTypes.Text = "Open these file types with ImagingShop:";
			lTypes.Bounds = new Rectangle(8, 8, 296, 20);
			lTypes.Parent = this;

			clbTypes = new CheckedListBox();
			clbTypes.CheckOnClick = true;
			clbTypes.IntegralHeight = false;
			clbTypes.Bounds = new Rectangle(8, 32, 296, 332);
			clbTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			clbTypes.Parent = this;

			Button bAll = new Button();
			bAll.Text = "Select All";
			bAll.Bounds = new Rectangle(8, 372, 96, 24);
			bAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			bAll.Parent = this;
			bAll.Click += new EventHandler(ButtonAllOnClick);

			Button bNone = new Button();
			bNone.Text = "Select None";
			bNone.Bounds = new Rectangle(112, 372, 96, 24);
			bNone.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			bNone.Parent = this;
			bNone.Click += new EventHandler(ButtonNoneOnClick);

			AppInfo.ExtensionItem[] items = appInfo.ExtensionItems;
			associated = new bool[items.Length];
			for (int n = 0; n < items.Length; n++)
				{
				associated[n] = IsAssociated(items[n]);
				clbTypes.Items.Add(items[n], associated[n]);
				}

			if (language != null)
				language.Translate(this, Name);
		}

		/// <summary>
		/// True when every extension of the item points at its ImagingShop file type.
		/// </summary>
		private static bool IsAssociated(AppInfo.ExtensionItem item)
		{
			try
				{
				foreach (string extension in item.Extensions)
					{
					RegistryKey rk = Registry.ClassesRoot.OpenSubKey(extension);
					if (rk == null)
						return false;
					object value = rk.GetValue("");
					rk.Close();
					if (!("ImagingShop" + extension).Equals(value))
						return false;
					}
				return true;
				}
			catch
				{
				return false;
				}
		}

		/// <summary>
		/// Writes the checked associations (again, so they open in the chosen program) and removes
		/// those unchecked since; types never associated are left to their programs.
		/// </summary>
		public void SaveChanges()
		{
			for (int n = 0; n < clbTypes.Items.Count; n++)
				{
				bool add = clbTypes.GetItemChecked(n);
				if (!add && !associated[n])
					continue;
				foreach (string extension in ((AppInfo.ExtensionItem)clbTypes.Items[n]).Extensions)
					appInfo.AddRemoveExtension(extension, add, iconPath, imagingShopPath, viewerPath, associationsApp);
				associated[n] = add;
				}
		}

		private void ButtonAllOnClick(object obj, EventArgs ea)
		{
			for (int n = 0; n < clbTypes.Items.Count; n++)
				clbTypes.SetItemChecked(n, true);
		}

		private void ButtonNoneOnClick(object obj, EventArgs ea)
		{
			for (int n = 0; n < clbTypes.Items.Count; n++)
				clbTypes.SetItemChecked(n, false);
		}
	}
}
