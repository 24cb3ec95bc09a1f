using System;
using System.IO;
using ViewerControls;

namespace ImagingShop.Controls {

	/// <summary>
	/// Holds basic information about a file or directory.
	/// </summary>
	public sealed class FileInfo : IInfoProvider {
		/// <summary>
		/// path is the location on disk at construction time; newPath is the pending name, written
		/// only by SaveChanges.
		/// </summary>
		private string path;
		private string newPath;
		private bool isArchive;
		private bool isDirectory;
		private bool isReadOnly;
		private DateTime creationTime;
		/// <summary>
		/// For directories lastWriteTime stays at DateTime.MinValue and length at -1, since only
		/// files read them.
		/// </summary>
		private DateTime lastWriteTime = DateTime.MinValue;
		private long length = -1;
		/// <summary>
		/// The changed flags make SaveChanges write only attributes and times the caller actually
		/// altered.
		/// </summary>
		private bool isArchiveChanged;
		private bool isReadOnlyChanged;
		private bool creationTimeChanged;


		#region init

		/// <summary>
		/// Initializes an object that holds basic file or directory information.
		/// </summary>
		/// <param name="path">The path to the file or directory.</param>
		/// <param name="directory">True if path points to a directory, false if path specifies a file.</param>
		public FileInfo(string path, bool directory) {
			this.path = path;
			this.newPath = path;
			System.IO.FileInfo info = new System.IO.FileInfo(path);
			// The attributes are read for directories too, through System.IO.FileInfo; only length
			// and last write time are skipped for them.
			this.isArchive = (info.Attributes & System.IO.FileAttributes.Archive) == System.IO.FileAttributes.Archive;
			this.isDirectory = directory;
			this.isReadOnly = (info.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly;
			try {
				this.creationTime = info.CreationTime;
			} catch {
				this.creationTime = DateTime.Now;
			}
			if(!directory) {
				this.lastWriteTime = info.LastWriteTime;
				this.length = info.Length;
			}
		}

		#endregion Init


		#region Public methods

		/// <summary>
		/// Saves the file changes.
		/// </summary>
		public void SaveChanges() {
			// get a list of attributes the file should have later on
			FileAttributes attributes = 0;
			// Files are set to Normal first so a read-only file can still have its creation time
			// changed and be moved; the saved attributes are restored afterwards.
			if(!isDirectory) {
				attributes = File.GetAttributes(path);

				// force the file to be normal while editing
				File.SetAttributes(path, FileAttributes.Normal);
			}

			// save the change of creation date
			if(creationTimeChanged) {
				// change creation time
				if(isDirectory)
					Directory.SetCreationTime(path, creationTime);
				else
					File.SetCreationTime(path, creationTime);
			}

			// save the changes of path
			if(newPath.Replace("\\\\", "\\").ToLower() != this.path.Replace("\\\\", "\\").ToLower()) {
				// move the file
				if(isDirectory)
					Directory.Move(this.path, this.newPath);
				else
					File.Move(this.path, this.newPath);
			}

			// set the file attributes
			if(!isDirectory) {
				// save the changes of archive attribute
				if(isArchiveChanged) {
					// Only the altered bits are changed; other attributes read at the start, such
					// as Hidden or System, are written back unchanged.
					if(isArchive)
						attributes |= FileAttributes.Archive;
					else
						attributes &= ~FileAttributes.Archive;
				}
				// save the changes of read-only attribute
				if(isReadOnlyChanged) {
					if(isReadOnly)
						attributes |= FileAttributes.ReadOnly;
					else
						attributes &= ~FileAttributes.ReadOnly;
				}
				// save the attributes
				File.SetAttributes(newPath, attributes);
			}
		}

		#endregion


		#region Public properties

		/// <summary>
		/// Gets or sets the current path.
		/// </summary>
		public string Path {
			get { return this.newPath; }
			set { this.newPath = value; }
		}

		/// <summary>
		/// Gets or sets the archive's value.
		/// </summary>
		public bool IsArchive {
			get { return this.isArchive; }
			set {
				if(this.isArchive == value)
					return;
				this.isArchive = value;
				this.isArchiveChanged = true;
			}
		}

		/// <summary>
		/// Gets a boolean value specifying whether the file information object is
		/// representing a directory.
		/// </summary>
		public bool IsDirectory {
			get { return this.isDirectory; }
		}

		/// <summary>
		/// Gets or sets the read only attribute.
		/// </summary>
		public bool IsReadOnly {
			get { return this.isReadOnly; }
			set {
				if(this.isReadOnly == value)
					return;
				this.isReadOnly = value;
				this.isReadOnlyChanged = true;
			}
		}

		/// <summary>
		/// Gets the creation time of the file object.
		/// </summary>
		public DateTime CreationTime {
			get { return this.creationTime; }
		}

		/// <summary>
		/// Gets or sets the creation time date component.
		/// </summary>
		public DateTime CreationTimeDate {
			// The date setter keeps the hour, minute and second, but milliseconds are lost
			// whenever either part is set.
			get { return new DateTime(creationTime.Year, creationTime.Month, creationTime.Day); }
			set {
				// check whether to save
				if(creationTime.Year == value.Year && creationTime.Month == value.Month && creationTime.Day == value.Day)
					return;
				// save
				this.creationTime = new DateTime(value.Year, value.Month, value.Day, creationTime.Hour, creationTime.Minute, creationTime.Second);
				this.creationTimeChanged = true;
			}
		}

		/// <summary>
		/// Gets or sets the creation time time component.
		/// </summary>
		public DateTime CreationTimeTime {
			get { return new DateTime(1, 1, 1, creationTime.Hour, creationTime.Minute, creationTime.Second); }
			set {
				// check whether to save
				if(creationTime.Hour == value.Hour && creationTime.Minute == value.Minute && creationTime.Second == value.Second)
					return;
				// save
				this.creationTime = new DateTime(creationTime.Year, creationTime.Month, creationTime.Day, value.Hour, value.Minute, value.Second);
				this.creationTimeChanged = true;
			}
		}

		/// <summary>
		/// Gets the last write time of the file.
		/// </summary>
		public DateTime LastWriteTime {
			get { return this.lastWriteTime; }
		}

		/// <summary>
		/// Gets the length of the file.
		/// </summary>
		public long Length {
			get { return this.length; }
		}

		/// <summary>
		/// Gets a boolean value specifying whether the path specified by this file information object
		/// is a root.
		/// </summary>
		public bool IsRoot {
			get {
				// get all root directories
				string[] roots = Directory.GetLogicalDrives();
				// check if the path matches any root directory
				foreach(string root in roots) {
					// Doubled backslashes are collapsed and case is ignored so "c:\\" matches the
					// drive root "C:\".
					if(root.Replace("\\\\", "\\").ToLower() == this.path.Replace("\\\\", "\\").ToLower())
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets a boolean value specifying whether the directory is an album or not.
		/// </summary>
		public bool IsAlbum {
			// A directory counts as an album only when it contains an Album.xml file.
			get { return isDirectory && File.Exists(path + "\\Album.xml"); }
		}

		#endregion


		#region Overrides

		/// <summary>
		/// Returns a text representing this object.
		/// </summary>
		/// <returns>The string representing the current object.</returns>
		public override string ToString() {
			// For example, a file of 2048 bytes gives the long date, the short time, then ", " and
			// the text RawSize produces for 2048; directories show date and time only.
			string result = "";
			// add date
			result += creationTime.ToLongDateString() + " ";
			// add time
			result += creationTime.ToShortTimeString();
			// add size of file
			if(!isDirectory)
				result += ", " + RawSize.GetRawSize(length);

			return result;
		}

		#endregion
	}

}
