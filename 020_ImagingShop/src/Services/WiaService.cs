/*
 * Acquires one image from a WIA scanner or camera through the WIALib COM wrapper and returns the
 * path of a temporary file holding it. Acquire selects a device on first use and keeps its root
 * item for later calls. It then shows the device UI for a single colour image and transfers it to
 * an unused name in the temp directory. Finally it reads the file to find its format and renames
 * it with the matching extension. COM objects are released in finally blocks, and Dispose releases
 * the manager and the device root.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WIALib;

using CommandInterface;

namespace ImagingShop.Services {
	/// <summary>
	/// Provides methods to acquire a bitmap from a WIA device.
	/// </summary>
	public sealed class WiaService:IDisposable {
		#region " Constant Fields "

		private const string CLASS_NAME="WiaService";

		#endregion

		#region " Instance Fields "

		private System.Windows.Forms.Control parentCtrl;
		/// <summary>
		/// Created with the service and released in Dispose.
		/// </summary>
		private WiaClass wiaManager=new WiaClass();
		/// <summary>
		/// Set by SelectDevice and reused by later Acquire calls, so a device is selected only
		/// once.
		/// </summary>
		private WIALib.ItemClass wiaRoot;

		#endregion

		#region " Constructors "

		/// <summary>
		/// Initializes a new instance of the WiaService class.
		/// </summary>
		/// <param name="parentCtrl">The Control to use as parent in a dialog.</param>
		public WiaService(System.Windows.Forms.Control parentCtrl) {
			this.parentCtrl=parentCtrl;
		}

		#endregion

		#region " Methods "

		/// <summary>
		/// Returns true and sets path only on success. A cancel, no device or an error returns
		/// false, errors being shown to the user, and path is left unchanged.
		/// </summary>
		public bool Acquire(ref string path) {
			if(wiaRoot==null) {
				if(!SelectDevice()) {
					return false;
				}
			}
			CollectionClass col=null;
			ItemClass item=null;
			string tmpwiapath="";
			try {
				// A cancelled or empty selection returns false without a message.
				col=wiaRoot.GetItemsFromUI(WiaFlag.SingleImage,WiaIntent.ImageTypeColor) as CollectionClass;
				if(col==null || col.Count==0) {
					return false;
				}
				// A raw COM object is wrapped as ItemClass before use.
				item=Marshal.IsComObject(col[0]) ? (System.Runtime.InteropServices.Marshal.CreateWrapperOfType(col[0],typeof(WIALib.ItemClass)) as WIALib.ItemClass) : (col[0] as WIALib.ItemClass);
				if(!Directory.Exists(MainClass.TempDirectory)) Directory.CreateDirectory(MainClass.TempDirectory);
				string inname=MainClass.Language.Translate("image",CLASS_NAME);
				int cnt=0;
				// Picks the first unused name, e.g. image1, then image2. The extension is added once
				// the format is known, so a name taken with any extension counts as used.
				do {
					cnt++;
					tmpwiapath=MainClass.TempDirectory+inname+cnt.ToString();
				} while(File.Exists(tmpwiapath) || Directory.GetFiles(MainClass.TempDirectory,inname+cnt.ToString()+".*").Length!=0);
				// Shows a wait cursor during the transfer. The finally block restores it.
				if(parentCtrl!=null) {
					parentCtrl.Cursor=Cursors.WaitCursor;
					parentCtrl.FindForm().Refresh();
					parentCtrl.Refresh();
				}
				// Transfers to the name without an extension. The format is read afterwards.
				item.Transfer(tmpwiapath,false);
				foreach(object wiaitem in col) {
					if(Marshal.IsComObject(wiaitem)) Marshal.ReleaseComObject(wiaitem);
				}
			} catch(Exception ex) {
				MainClass.Msg.Show(this,MainClass.Language.Translate("Acquire failed.",CLASS_NAME),ex);
				return false;
			} finally {
				if(col!=null && Marshal.IsComObject(col)) Marshal.ReleaseComObject(col);
				if(item!=null && Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
				if(parentCtrl!=null) parentCtrl.Cursor=Cursors.Default;
			}
			try {
				string inext="";
				// The format is taken from the file contents, not from a name.
				FileStream fs=new FileStream(tmpwiapath,FileMode.Open,FileAccess.Read,FileShare.Read);
				try {
					Image tmpimg=Image.FromStream(fs,false,false);
					if(tmpimg.RawFormat.Equals(ImageFormat.Bmp)) inext=".bmp";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Emf)) inext=".emf";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Gif)) inext=".gif";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Icon)) inext=".ico";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Jpeg)) inext=".jpg";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Png)) inext=".png";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Tiff)) inext=".tif";
					else if(tmpimg.RawFormat.Equals(ImageFormat.Wmf)) inext=".wmf";
					else {
						// Caught below, so Acquire returns false and the extension-less temp file
						// stays.
						throw new Exception(MainClass.Language.Translate("Unknown image format.",CLASS_NAME));
					}
					fs.Close();
				} finally {
					if(fs!=null) fs.Dispose();
				}
				// For example, image3 holding a JPEG becomes image3.jpg.
				path=tmpwiapath+inext;
				File.Move(tmpwiapath,path);
			} catch(Exception ex) {
				MainClass.Msg.Show(this,ex);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns false when there are no devices (with a message), when Create returns null, or
		/// on an error.
		/// </summary>
		public bool SelectDevice() {
			CollectionClass col=null;
			try {
				col=(wiaManager.Devices as CollectionClass);
				if(col==null || col.Count==0) {
					MainClass.Msg.Show(this,MainClass.Language.Translate("No devices found.",CLASS_NAME),MsgType.Critical);
					return false;
				}
				// Missing.Value stands in for the omitted optional COM argument.
				object missing=Missing.Value;
				wiaRoot=((ItemClass)wiaManager.Create(ref missing));
				if(wiaRoot==null) {
					return false;
				}
			} catch(Exception ex) {
				MainClass.Msg.Show(this,"Device selection failed.",ex);
				return false;
			} finally {
				if(col!=null && Marshal.IsComObject(col)) Marshal.ReleaseComObject(col);
			}
			return true;
		}
		/// <summary>
		/// Releases the COM objects without setting the fields to null.
		/// </summary>
		public void Dispose() {
			if(wiaManager!=null && Marshal.IsComObject(wiaManager)) {
				Marshal.ReleaseComObject(wiaManager);
			}
			if(wiaRoot!=null && Marshal.IsComObject(wiaRoot)) {
				Marshal.ReleaseComObject(wiaRoot);
			}
		}

		#endregion
	}
}
