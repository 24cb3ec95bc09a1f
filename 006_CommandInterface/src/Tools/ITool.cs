using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommandInterface.Tools
{
	/// <summary>
	/// A tool of the image box (pan, zoom, dropper, selections, text, perspective, ...).
	/// </summary>
	public interface ITool
	{
		/// <summary>
		/// Unique name, also the group of the tool's settings.
		/// </summary>
		string Name { get; }

		string DisplayName { get; }

		/// <summary>
		/// Status text of the tool (for example the selected area).
		/// </summary>
		string Description { get; }

		Cursor DefaultCursor { get; }

		/// <summary>
		/// Creates the option controls of the tool; null when it has none.
		/// </summary>
		IToolControl[] CreateControls();

		void SaveSettings();
	}

	/// <summary>
	/// An option control of a tool, shown on a tab of the tool options window.
	/// </summary>
	public interface IToolControl
	{
		string TabName { get; }

		Size DefaultSize { get; }

		void Translate();
	}

	/// <summary>
	/// A tool that sets up its points when it is selected for an image of the given size.
	/// </summary>
	public interface IToolSelect
	{
		void SelectTool(int width, int height);
	}

	/// <summary>
	/// A tool that is applied to the image by an image command.
	/// </summary>
	public interface IToolApply
	{
		/// <summary>
		/// Raised when the user asks to apply the tool.
		/// </summary>
		event EventHandler Apply;

		void PerformApply();

		/// <summary>
		/// Creates the command that applies the tool; null when there is nothing to apply.
		/// </summary>
		ImageCommand CreateCommand();
	}

	/// <summary>
	/// What the cursor points at in a selection.
	/// </summary>
	public enum AimType
	{
		None,
		Point,
		Line,
		Area
	}

	/// <summary>
	/// The object the cursor aims at: its type, its index (point or line) and the points of the
	/// selection when the drag began.
	/// </summary>
	public struct Aim
	{
		public AimType type;
		public int index;
		public Point[] aptStart;
	}

	/// <summary>
	/// State of a selection tool.
	/// </summary>
	public enum ToolSelectionMode
	{
		/// <summary>
		/// No selection.
		/// </summary>
		Empty,
		/// <summary>
		/// The selection is being drawn.
		/// </summary>
		Creating,
		/// <summary>
		/// The selection is made.
		/// </summary>
		Done
	}

	/// <summary>
	/// Bounds of a set of points.
	/// </summary>
	public struct MinMax
	{
		public int min_x;
		public int max_x;
		public int min_y;
		public int max_y;
	}
}
