using System;
using CommandInterface;
using ImagingShop.Controls;

namespace ImagingShop.Commands
{
	/// <summary>
	/// A command of the Files tab: a change of directory (undoable, OldPath to NewPath) or a copy
	/// or move of file items into Destination (CopyService runs it).
	/// </summary>
	public sealed class FileCommand : ICommand
	{
		private const string CLASS_NAME = "FileCommand";

		private ICommandPerformer commandPerformer;
		private FileCommandType type;
		private string oldPath = "";
		private string newPath = "";
		private string currentDirectory = "";
		private FileItem[] source;
		private string destination = "";
		private bool move;
		private bool paste;

		public string Text
		{
			get
			{
				switch (type)
				{
					case FileCommandType.ChangeDirectory:
						return MainClass.Language.Translate("Change directory", CLASS_NAME) + " (" + newPath + ")";
					case FileCommandType.CopyMove:
						return MainClass.Language.Translate(move ? "Move" : "Copy", CLASS_NAME);
					default:
						return "";
				}
			}
		}

		public ICommandPerformer CommandPerformer
		{
			get { return commandPerformer; }
			set { commandPerformer = value; }
		}

		public FileCommandType Type
		{
			get { return type; }
		}

		/// <summary>
		/// The directory before the change.
		/// </summary>
		public string OldPath
		{
			get { return oldPath; }
		}

		public string NewPath
		{
			get { return newPath; }
		}

		/// <summary>
		/// For a copy or move, the directory it was started in; it may be empty.
		/// </summary>
		public string CurrentDirectory
		{
			get { return currentDirectory; }
		}

		public FileItem[] Source
		{
			get { return source; }
		}

		public string Destination
		{
			get { return destination; }
		}

		public bool Move
		{
			get { return move; }
		}

		/// <summary>
		/// Set when the items come from the file clipboard, which is emptied after the job.
		/// </summary>
		public bool Paste
		{
			get { return paste; }
		}

		public FileCommand(ICommandPerformer commandPerformer, FileCommandType type, string oldPath, string newPath)
		{
			this.commandPerformer = commandPerformer;
			this.type = type;
			this.oldPath = oldPath;
			this.newPath = newPath;
		}

		public FileCommand(ICommandPerformer commandPerformer, FileCommandType type, string currentDirectory, FileItem[] source, string destination, bool move, bool paste)
		{
			this.commandPerformer = commandPerformer;
			this.type = type;
			this.currentDirectory = currentDirectory;
			this.source = source;
			this.destination = destination;
			this.move = move;
			this.paste = paste;
		}
	}
}
