/*
 * Two minimal tools, Pan and Fill, implement ITool with fixed names, an empty description and the
 * default cursor. Neither has option controls, since CreateControls returns null, nor any settings
 * to store, and ToString returns Name.
 */
using System.Windows.Forms;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for PanTool.
	/// </summary>
	public sealed class PanTool : ITool
	{
		public string Name { get { return "Pan"; } }
		public string DisplayName { get { return "Pan"; } }
		public string Description { get { return ""; } }
		public Cursor DefaultCursor { get { return Cursors.Default; } }

		public IToolControl[] CreateControls() { return null; }
		public void SaveSettings() { }

		public override string ToString() { return Name; }

	}

	/// <summary>
	/// Summary description for FillTool.
	/// </summary>
	public sealed class FillTool : ITool
	{
		public string Name { get { return "Fill"; } }
		public string DisplayName { get { return "Fill"; } }
		public string Description { get { return ""; } }
		public Cursor DefaultCursor { get { return Cursors.Default; } }

		public IToolControl[] CreateControls() { return null; }
		public void SaveSettings() { }

		public override string ToString() { return Name; }

	}
}
