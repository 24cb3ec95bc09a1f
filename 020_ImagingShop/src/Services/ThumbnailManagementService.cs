/*
 * Measures and clears the thumbnail cache kept as files directly inside MainClass.HashDirectory.
 * Both public methods start from GetSourceFiles, which returns null when the directory is missing
 * or listing it fails, after showing that error. GetTotalCost sums the file lengths in bytes.
 * ClearAllThumbnails asks for confirmation, deletes each file while ignoring failures on any
 * single file, and can then remove the directory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using System.Drawing.Imaging;

namespace ImagingShop.Services {
	/// <summary>
	/// Summary description for ThumbnailManagementService.
	/// </summary>
	public sealed class ThumbnailManagementService {
		private const string CLASS_NAME = "ThumbnailManagementService";

		public long GetTotalCost() {
			// get source
            string[] sourceFiles = GetSourceFiles();

			// A missing or unreadable directory counts as zero bytes.
			if (sourceFiles == null)
				return 0;

			// calculate the total size
			long totalCost = 0;
            for (int t = 0; t < sourceFiles.Length; t ++)
                totalCost += new FileInfo(sourceFiles[t]).Length;

			return totalCost;
		} //GetTotalCost

		public void ClearAllThumbnails(bool deleteDirectory) {
			// warning!
            string[] sourceFiles = GetSourceFiles();

            // With no files, the method returns before the prompt, so deleteDirectory has no
            // effect then.
            if (sourceFiles == null || sourceFiles.Length == 0)
                return;

            if (MainClass.Msg.Show(this, "Clear all thumbnails?",
                MsgType.YesNo, CLASS_NAME) == DialogResult.Yes)
                for (int t = 0; t < sourceFiles.Length; t ++)
                    try {
                        File.Delete(sourceFiles[t]);
                    } catch {
                    } //catch

			// delete directory
			if (deleteDirectory)
				try {
					// Runs whether or not the user confirmed; Directory.Delete without recursion
					// throws on a non-empty directory, and the catch swallows that, so after a No
					// the directory stays.
					Directory.Delete(MainClass.HashDirectory);
				} catch {
				} //cath
		} //ClearAllThumbnails

        private string[] GetSourceFiles() {
            string[] sourceFiles = null;

			// get the files
			try {
                if (!Directory.Exists(MainClass.HashDirectory))
				    return null;
				// Lists only top-level files; subdirectories are neither counted nor deleted.
				sourceFiles = Directory.GetFiles(MainClass.HashDirectory);
			} catch (Exception ex) {
				MainClass.Msg.Show(this, ex);
				return null;
			} //catch

            return sourceFiles;
        } //GetSourceFiles
	} //ThumbnailManagementService
} //ImagingShop.Services
