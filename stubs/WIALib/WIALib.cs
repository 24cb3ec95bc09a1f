// Stand-in for the COM library WIALib (Windows Image Acquisition), a device host this machine
// lacks: only the members ImagingShop's WiaService calls. It offers one virtual device whose
// single item, when transferred, is a picture drawn here and written to the requested file.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace WIALib
{
	public enum WiaFlag
	{
		SingleImage = 2
	}

	public enum WiaIntent
	{
		ImageTypeColor = 1
	}

	/// <summary>
	/// The WIA manager: lists the devices and connects to one.
	/// </summary>
	public class WiaClass
	{
		public object Devices
		{
			get
			{
				CollectionClass devices = new CollectionClass();
				devices.Add("Virtual Camera");
				return devices;
			}
		}

		/// <summary>
		/// Connects to the given device (Missing.Value: the first one) and returns its root item.
		/// </summary>
		public object Create(ref object device)
		{
			return new ItemClass("Virtual Camera");
		}
	}

	public class CollectionClass : IEnumerable
	{
		private ArrayList items = new ArrayList();

		public int Count
		{
			get { return this.items.Count; }
		}

		public object this[int index]
		{
			get { return this.items[index]; }
		}

		internal void Add(object item)
		{
			this.items.Add(item);
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
	}

	/// <summary>
	/// A device item: the root of the device or a picture on it.
	/// </summary>
	public class ItemClass
	{
		private string name;

		internal ItemClass(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The virtual device holds one picture, which is chosen without asking.
		/// </summary>
		public object GetItemsFromUI(WiaFlag flags, WiaIntent intent)
		{
			CollectionClass items = new CollectionClass();
			items.Add(new ItemClass(this.name + " image"));
			return items;
		}

		/// <summary>
		/// Writes the picture of this item as a PNG file to the given path.
		/// </summary>
		public void Transfer(string filename, bool asyncTransfer)
		{
			using (Bitmap bitmap = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
					using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.SkyBlue, Color.DarkGreen, LinearGradientMode.Vertical))
						g.FillRectangle(brush, rect);
					g.FillEllipse(Brushes.Gold, 460, 40, 120, 120);
					g.DrawString(DateTime.Now.ToString(), SystemFonts.DefaultFont, Brushes.White, 10, 450);
				}
				// Written through a FileStream, so MONO_IOMAP maps the Windows path.
				using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
					bitmap.Save(stream, ImageFormat.Png);
			}
		}
	}
}
