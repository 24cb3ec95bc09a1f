/*
 * Builds a read-only information page for one picture and its file, shown as a grouped list. The
 * image group shows pixel size, DPI, print size in inches and centimetres, and uncompressed size;
 * the file group shows values read from disk. The constructor collects every row into an ArrayList
 * and hands the list box all rows in one call. Each label and note is translated with the
 * control's Name as context. As an IInfoProviderControl page it has nothing to apply, cancel or
 * reset, and it stretches to fill its tab.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using WelmeRa.Controls;
using WelmeRa.Components;
using Pictures;
using ViewerControls;

namespace ImagingShop.Controls
{
	/// <summary>
	/// User control to show image information.
	/// </summary>
	public sealed class ImageInfoControl : UserControl, IInfoProviderControl
	{
		#region Fields

		// Static

		const int DEFAULT_WIDTH = 648;

		const int DEFAULT_HEIGHT = 312;

		private System.ComponentModel.Container components = null;

		GroupListBox listBox;

		#endregion

		#region Properties

		// IInfoProviderControl implementation

		public string TabName
		{
			get
			{
				return MainClass.Language.Translate("Image", this.Name);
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

		#endregion

		#region Constructors

		public ImageInfoControl(Picture picture, string path)
		{
			// InitializeComponent runs first because it sets Name, which AddItem and TabName pass
			// to Translate as the context.
			InitializeComponent();
			listBox = new GroupListBox(new int[] { 20, 30, 50 });
			listBox.Dock = DockStyle.Fill;
			listBox.Parent = this;
			ArrayList items = new ArrayList();
			items.Add(new GroupListBoxItem(
				MainClass.Language.Translate("Image information", this.Name)));
			// Print size is pixels divided by dots per inch. For example, 3000×2000 pixels at
			// 300×300 DPI give 10 × 6.667 inches, and multiplying by 2.54 gives 25.4 × 16.933
			// centimetres, each rounded to three decimals.
			SizeF resolution = picture.Resolution;
			AddItem("Size", picture.Bitmap.Width.ToString() + " × " + picture.Bitmap.Height.ToString(),
				"pixels", ref items);
			AddItem("Resolution", resolution.Width.ToString() + " × " + resolution.Height.ToString(),
				"DPI (Dots Per Inch)", ref items);
			SizeF printSize = new SizeF(
				picture.Bitmap.Width / resolution.Width,
				picture.Bitmap.Height / resolution.Height);
			AddItem("Print size",
				Convert.ToString(Math.Round(printSize.Width,3)) + " × " +
				Convert.ToString(Math.Round(printSize.Height,3)),
				"inches", ref items);
			AddItem("", Convert.ToString(Math.Round(printSize.Width * 2.54,3)) + " × " +
				Convert.ToString(Math.Round(printSize.Height * 2.54,3)), "centimeters", ref items);
			// Counts three bytes per pixel whatever the bitmap's pixel format, so 3000×2000 passes
			// 18,000,000 to RawSize for formatting.
			AddItem("Uncompressed size", RawSize.GetRawSize(
				picture.Bitmap.Width * picture.Bitmap.Height * 3), "", ref items);
			items.Add(new GroupListBoxItem(MainClass.Language.Translate("File information", this.Name)));
			// Read file information
			try
			{
				// A path that is not an existing file adds only the "File information" header. An
				// exception while reading is swallowed, and the finally still adds every row
				// collected up to that point.
				if (File.Exists(path))
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
					AddItem("File name", fileInfo.Name, "", ref items);
					AddItem("Path", fileInfo.DirectoryName, "", ref items);
					long len = fileInfo.Length;
					// This row shows the file's length on disk, formatted by RawSize like the
					// uncompressed size, so the two can be compared.
					AddItem("Memory cost", RawSize.GetRawSize(len), "", ref items);
					// Both date rows share one label and are told apart by their notes;
					// ToLongDateString shows the date without the time of day.
					AddItem("Date/time (file)", fileInfo.CreationTime.ToLongDateString(), "Creation Time", ref items);
					AddItem("Date/time (file)", fileInfo.LastAccessTime.ToLongDateString(), "Last Access Time", ref items);
				}
			}
			catch {}
			finally
			{
				listBox.Items.AddRange(items.ToArray());
			}
		}

		#endregion

		#region Methods

		// IInfoProviderControl implementation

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

		#endregion

		#region Utils

		private void AddItem(string property, string val, string comment, ref ArrayList items)
		{
			// Label and note are translated with the control's Name as context, while the value is
			// shown exactly as given.
			property = MainClass.Language.Translate(property, this.Name);
			comment = MainClass.Language.Translate(comment, this.Name);
			items.Add(new GroupListBoxItem(property, val, comment));
		}



		#endregion

		#region utils

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			// 
			// ImageInfoControl
			// 
			this.Name = "ImageInfoControl";
			this.Size = new System.Drawing.Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);
		}
		#endregion utils
	}
}
