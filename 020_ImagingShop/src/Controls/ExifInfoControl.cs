/*
 * Builds a read-only tab that lists a picture's EXIF metadata. The constructor decodes the
 * picture's property items through ExifService and looks up each property's ExifItem for its
 * display name and translated value. It sorts the rows by scope, then fills a group list box with
 * a header row and its rows for each non-empty group, in a fixed order. When no row is added, a
 * centered label replaces the list box. The editing members of the interface do nothing, since
 * nothing here can be changed.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using ImagingShop.Services;

namespace ImagingShop.Controls
{
	/// <summary>
	/// Summary description for ExifInfoControl.
	/// </summary>
	public sealed class ExifInfoControl : System.Windows.Forms.UserControl, IInfoProviderControl
	{
		/// <summary>
		/// Applied in InitializeComponent and reported through DefaultWidth and DefaultHeight.
		/// </summary>
		private const int DEFAULT_WIDTH = 648;
		private const int DEFAULT_HEIGHT = 312;
	
		private System.ComponentModel.Container components = null;

		private WelmeRa.Controls.GroupListBox listBox;
	
		#region IInfoProviderControl implementation
		public string TabName
		{
			get
			{
				return "EXIF";
			}
		}

		public int DefaultWidth
		{
			get
			{
				return DEFAULT_WIDTH;
			}
		}

		public int DefaultHeight
		{
			get
			{
				return DEFAULT_HEIGHT;
			}
		}

		public bool StretchMe
		{
			get
			{
				return true;
			}
		}
		#endregion IInfoProviderControl implementation
	
		public ExifInfoControl(Pictures.Picture picture)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Created in code, not by the designer, and added to Controls only at the end when it
			// holds items.
			listBox = new WelmeRa.Controls.GroupListBox(new int[] { 40, 60 });
			listBox.Dock = DockStyle.Fill;
			
			// Separate buckets keep the group order Image, Photo, Interoperability, GPS whatever
			// order the property keys enumerate in.
			ArrayList imageItems = new ArrayList();
			ArrayList photoItems = new ArrayList();
			ArrayList interoperabilityItems = new ArrayList();
			ArrayList GPSItems = new ArrayList();
			try
			{
				ExifService exif = new ExifService(picture.PropertyItems);
				
				foreach (object exifType in exif.Properties.Keys)
				{
					ExifItem item = (ExifItem)exif.Translation.ExifItems[exifType];
					string name = item.Name;
					// The raw property value is turned into display text through the translation
					// table, keyed by the tag name.
					string val = exif.Translation.GetValue(item.TagName, exif.Properties[exifType].ToString());

					WelmeRa.Controls.GroupListBoxItem it = new WelmeRa.Controls.GroupListBoxItem(new string[] { name, val });
					// A scope outside these four cases is left out of the list.
					switch (item.Scope)
					{
						case ExifScope.Image:
							imageItems.Add(it);
							break;
						case ExifScope.Photo:
							photoItems.Add(it);
							break;
						case ExifScope.Iop:
							interoperabilityItems.Add(it);
							break;
						case ExifScope.GPSInfo:
							GPSItems.Add(it);
							break;
					}
				}
								
				if (imageItems.Count != 0)
				{
					// Group headers are single-string items; the names are translated under this
					// control's Name, except "GPS", which stays literal.
					listBox.Items.Add(new WelmeRa.Controls.GroupListBoxItem(MainClass.Language.Translate("Image", this.Name)));
					listBox.Items.AddRange(imageItems.ToArray());
				}
				if (photoItems.Count != 0)
				{
					listBox.Items.Add(new WelmeRa.Controls.GroupListBoxItem(MainClass.Language.Translate("Photo", this.Name)));
					listBox.Items.AddRange(photoItems.ToArray());
				}
				if (interoperabilityItems.Count != 0)
				{
					listBox.Items.Add(new WelmeRa.Controls.GroupListBoxItem(MainClass.Language.Translate("Interoperability", this.Name)));
					listBox.Items.AddRange(interoperabilityItems.ToArray());
				}
				if (GPSItems.Count != 0)
				{
					listBox.Items.Add(new WelmeRa.Controls.GroupListBoxItem("GPS"));
					listBox.Items.AddRange(GPSItems.ToArray());
				}
			}
			catch
			{
				// Filling stops at the first exception; rows already added stay but are greyed
				// out, and if none were added the label branch below takes over.
				listBox.Enabled = false;
			}
			
			// Empty when the picture has no properties or filling failed before the first group
			// was added.
			if (listBox.Items.Count == 0)
			{
				listBox.Dispose();
				listBox = null;
				
				Label label = new Label();
				label.BackColor = SystemColors.Window;
				label.Dock = DockStyle.Fill;
				// Setting Parent adds the label to this control's Controls, so no Controls.Add
				// call is needed.
				label.Parent = this;
				label.Text = MainClass.Language.Translate("no viewable EXIF metadata found", this.Name);
				label.TextAlign = ContentAlignment.MiddleCenter;
				// Returning here keeps the disposed list box out of Controls.
				return;
			}
			this.Controls.Add(listBox);
		}
	
		#region IInfoProviderControl implementation
		/// <summary>
		/// Always valid, because the tab has no input.
		/// </summary>
		public bool Validate(ref string message)
		{
			return true;
		}

		public void ApplyChanges()
		{
		}

		public void CancelChanges()
		{
		}

		public void SetDefaults()
		{
		}
		#endregion IInfoProviderControl implementation
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// No designer components are created, so this stays null; child controls such as the
			// list box are disposed by base.Dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "ExifInfoControl";
			this.Size = new System.Drawing.Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);
		}
		#endregion
	}
}
