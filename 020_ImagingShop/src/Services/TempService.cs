/*
 * Keeps PNG copies of pictures in MainClass.TempDirectory. SavePicture writes a picture's bitmap
 * there, RemovePicture deletes one such file after asking the user, and ClearTemp empties or
 * removes the whole folder. Paths are built by appending the name and ".png" straight onto
 * TempDirectory, so that path must end with a separator. SavePicture and ClearTemp report failure
 * by returning false; RemovePicture ignores errors.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using Pictures;

namespace ImagingShop.Services {
    public sealed class TempService {
		#region Consts
		private const string	CLASS_NAME				= "TempService";
		private const string	MSG_TEMP_NOT_EMPTY		= "Delete temporary file(s)?";
		#endregion

		#region Methods (public)
        public bool SavePicture(string filename, Picture picture, ref string pathTemp) {
            Bitmap bitmap;

            try {
                // The bitmap is cloned so that setting its resolution leaves the picture's own
                // bitmap unchanged.
                bitmap	= (Bitmap) picture.Bitmap.Clone();
                // pathTemp is set before the folder is made and the file is written, so after a
                // later failure the caller still holds a path that has no file.
                pathTemp = MainClass.TempDirectory + filename + ".png";
                if (!Directory.Exists(MainClass.TempDirectory))
                    Directory.CreateDirectory(MainClass.TempDirectory);
                // The picture's resolution becomes the DPI stored in the PNG.
                bitmap.SetResolution(picture.Resolution.Width, picture.Resolution.Height);
                // Saved through a FileStream, which maps the backslash path on every system.
                using (FileStream stream = new FileStream(pathTemp, FileMode.Create))
                    bitmap.Save(stream, ImageFormat.Png);
            }
            catch(Exception e) {
                MainClass.Msg.Show(this, e);
                return false;
            }
            return true;
        }

        public void RemovePicture(string filename) {
            string path = MainClass.TempDirectory + filename + ".png";
            try {
                if (File.Exists(path)) {
                    // Answering No keeps the file, and any other answer deletes it.
                    if (MainClass.Msg.Show(this, MSG_TEMP_NOT_EMPTY, MsgType.ExclamationYesNo, CLASS_NAME) == DialogResult.No) return;
                    File.Delete(path);
                }
            }
            catch {}
        }

        public bool ClearTemp(bool directory) {
            // A missing folder counts as already cleared.
            if (!Directory.Exists(MainClass.TempDirectory)) return true;
            if (directory) {
                try {
                    // This recursive delete also removes subfolders and never asks the user.
                    Directory.Delete(MainClass.TempDirectory, true);
                    return true;
                }
                catch {
                    return false;
                }
            }
            else {
                // Only top-level files are listed, so subfolders are left in place.
                string[] files = Directory.GetFiles(MainClass.TempDirectory);
                if (files.Length == 0) return true;
                // Declining returns false, the same result as a failed delete.
                if (MainClass.Msg.Show(this, MSG_TEMP_NOT_EMPTY, MsgType.ExclamationYesNo, CLASS_NAME) == DialogResult.Yes) {
                    // If one deletion throws, the remaining files are skipped and the error is
                    // shown.
                    try {
                        foreach(string file in files)
                            File.Delete(file);
                    }
                    catch (Exception e) {
                        MainClass.Msg.Show(this, e);
                        return false;
                    }
                }
                else return false;
                return true;
            }
        }
		#endregion
	}
}
