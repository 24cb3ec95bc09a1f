/*
 * Records one selection edit, either setting or moving points, as a command object. It carries the
 * performer, the new and previous point arrays, the affected indexes and the values dx, dy and
 * index (each -1 until set), and builds a translated label. The class only stores data; every
 * field can be read and written through a property, except Type, which the constructor fixes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pictures;
using Languages;

namespace CommandInterface.Commands
{
	/// <summary>
	/// Summary description for SelectionCommand.
	/// </summary>
	public sealed class SelectionCommand : ICommand
	{
		private const string CLASS_NAME = "SelectionCommand";

		private SelectionCommandType type = SelectionCommandType.None;
		private Language language;
		private ICommandPerformer commandPerformer;

		private Point[] points = null;
		private Point[] oldPoints = null;
		private int[] indexes = null;
		private int dx = -1;
		private int dy = -1;
		private int index = -1;

		//----------------------------------------------

		public string Text
		{
			get 
			{
				// Each word is translated with CLASS_NAME as the second argument and joined with
				// spaces, giving labels such as set, 4, points; a null array is shown as the
				// translated all, and any other type yields the untranslated none.
				string set = language.Translate("set", CLASS_NAME);
				string move = language.Translate("move", CLASS_NAME);
				string all = language.Translate("all", CLASS_NAME);
				string pts = language.Translate("points", CLASS_NAME);

				switch (type)
				{
					case SelectionCommandType.SetPoints:
						return set + " " + (points == null ? all : points.Length.ToString()) + " " + pts;
					case SelectionCommandType.MovePoints:
						return move + " " + (indexes == null ? all : indexes.Length.ToString()) + " " + pts;
					default:
						return "none";
				}
			}
		}

		public ICommandPerformer CommandPerformer { get { return commandPerformer; } set { commandPerformer = value; } }
		public SelectionCommandType Type { get { return type; } }

		public Point[] Points { get { return points; } set { points = value; } }

		public Point[] OldPoints { get { return oldPoints; } set { oldPoints = value; } }

		public int[] Indexes { get { return indexes; } set { indexes = value; } }

		public int Dx { get { return dx; } set { dx = value; } }
		public int Dy { get { return dy; } set { dy = value; } }
		public int Index { get { return index; } set { index = value; } }

		//----------------------------------------------

		public SelectionCommand(Language language, ICommandPerformer cmdPerformer, SelectionCommandType type)
		{
			this.language = language;
			this.commandPerformer = cmdPerformer;
			this.type = type;
		}
	}
}
