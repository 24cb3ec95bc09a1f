using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ViewerControls
{
	/// <summary>
	/// Deletes files and folders as the desktop shell does: after asking, into the trash where the
	/// desktop has one (the freedesktop.org trash of the user's data folder), else for good.
	/// Stand-in for the Windows shell file operation, which this host lacks.
	/// </summary>
	public sealed class ShellFileDelete
	{
		private const string TITLE = "Delete";

		private IntPtr owner;
		private string[] paths;

		public ShellFileDelete(IntPtr owner, string[] paths)
		{
			this.owner = owner;
			this.paths = paths;
		}

		/// <summary>
		/// Asks, then deletes; a path that cannot be deleted is reported and the rest go on.
		/// </summary>
		public void DoOperation()
		{
			if (paths == null || paths.Length == 0)
				return;

			string trash = GetTrashDirectory();
			string what = (paths.Length == 1) ? "'" + Path.GetFileName(paths[0].TrimEnd('\\', '/')) + "'"
				: paths.Length.ToString() + " items";
			string question = (trash != null) ? "Are you sure you want to move " + what + " to the trash?"
				: "Are you sure you want to delete " + what + " permanently?";

			IWin32Window window = (owner == IntPtr.Zero) ? null : Control.FromHandle(owner);
			if (MessageBox.Show(window, question, TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			foreach (string path in paths)
				{
				try
					{
					if (trash != null)
						MoveToTrash(path, trash);
					else if (Directory.Exists(path))
						Directory.Delete(path, true);
					else
						File.Delete(path);
					}
				catch (Exception e)
					{
					MessageBox.Show(window, e.Message, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}
		}

		/// <summary>
		/// The user's trash ($XDG_DATA_HOME/Trash, by default ~/.local/share/Trash) if it exists.
		/// </summary>
		private static string GetTrashDirectory()
		{
			string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			if (dataHome == null || dataHome == "")
				dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local/share");
			string trash = Path.Combine(dataHome, "Trash");
			return Directory.Exists(trash) ? trash : null;
		}

		/// <summary>
		/// Moves path to trash/files under a free name and writes its trash/info/NAME.trashinfo.
		/// </summary>
		private static void MoveToTrash(string path, string trash)
		{
			string fullPath = Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
			bool isDirectory = Directory.Exists(fullPath);
			if (!isDirectory && !File.Exists(fullPath))
				throw new FileNotFoundException("File does not exist.", path);

			string files = Path.Combine(trash, "files");
			string info = Path.Combine(trash, "info");
			Directory.CreateDirectory(files);
			Directory.CreateDirectory(info);

			string name = Path.GetFileName(fullPath.TrimEnd(Path.DirectorySeparatorChar));
			string baseName = Path.GetFileNameWithoutExtension(name);
			string extension = Path.GetExtension(name);
			string trashName = name;
			for (int n = 2; File.Exists(Path.Combine(info, trashName + ".trashinfo"))
				|| File.Exists(Path.Combine(files, trashName)) || Directory.Exists(Path.Combine(files, trashName)); n++)
				trashName = baseName + "." + n.ToString() + extension;

			string infoPath = Path.Combine(info, trashName + ".trashinfo");
			File.WriteAllText(infoPath, "[Trash Info]\nPath=" + Uri.EscapeUriString(fullPath) + "\nDeletionDate="
				+ DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\n", new UTF8Encoding(false));
			try
				{
				string target = Path.Combine(files, trashName);
				if (isDirectory)
					Directory.Move(fullPath, target);
				else
					File.Move(fullPath, target);
				}
			catch
				{
				File.Delete(infoPath);
				throw;
				}
		}
	}
}
