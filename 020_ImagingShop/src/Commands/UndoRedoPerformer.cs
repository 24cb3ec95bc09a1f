using System;
using System.Collections;
using CommandInterface;

namespace ImagingShop.Commands
{
	/// <summary>
	/// Undo and redo history of one tab. Commands reach it through CommandPerformedDelegate (Do);
	/// each command is carried out and undone by its own CommandPerformer.
	/// </summary>
	public sealed class UndoRedoPerformer
	{
		private ArrayList undoStack = new ArrayList();
		private ArrayList redoStack = new ArrayList();

		private HistoryChangedDelegate historyChanged;

		public event HistoryChangedDelegate HistoryChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { historyChanged += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { historyChanged -= value; }
		}

		public bool CanUndo
		{
			get { return undoStack.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redoStack.Count > 0; }
		}

		/// <summary>
		/// The command the next Undo takes back, or null.
		/// </summary>
		public ICommand FirstUndoCommand
		{
			get { return CanUndo ? (ICommand)undoStack[undoStack.Count - 1] : null; }
		}

		/// <summary>
		/// The command the next Redo carries out again, or null.
		/// </summary>
		public ICommand FirstRedoCommand
		{
			get { return CanRedo ? (ICommand)redoStack[redoStack.Count - 1] : null; }
		}

		/// <summary>
		/// Carries out the command through its performer when takeEffect is set, and records it
		/// for undo when toUndo is set and it succeeded; a new command clears the redo list.
		/// </summary>
		public bool Do(ICommand cmd, bool takeEffect, bool update, bool toUndo)
		{
			if (cmd == null)
				return false;

			bool done = true;
			if (takeEffect)
				done = cmd.CommandPerformer != null && cmd.CommandPerformer.DoCommand(cmd, update);

			if (done && toUndo)
			{
				undoStack.Add(cmd);
				redoStack.Clear();
				PerformHistoryChanged();
			}
			return done;
		}

		/// <summary>
		/// Takes back the last command through its performer, which refreshes its view.
		/// </summary>
		public void Undo(bool update)
		{
			if (!CanUndo)
				return;

			ICommand cmd = (ICommand)undoStack[undoStack.Count - 1];
			undoStack.RemoveAt(undoStack.Count - 1);
			if (cmd.CommandPerformer != null)
				cmd.CommandPerformer.UndoCommand(cmd);
			redoStack.Add(cmd);
			PerformHistoryChanged();
		}

		/// <summary>
		/// Carries out the last undone command again.
		/// </summary>
		public void Redo()
		{
			if (!CanRedo)
				return;

			ICommand cmd = (ICommand)redoStack[redoStack.Count - 1];
			redoStack.RemoveAt(redoStack.Count - 1);
			if (cmd.CommandPerformer != null)
				cmd.CommandPerformer.DoCommand(cmd, true);
			undoStack.Add(cmd);
			PerformHistoryChanged();
		}

		private void PerformHistoryChanged()
		{
			if (historyChanged != null)
				historyChanged(this);
		}
	}
}
