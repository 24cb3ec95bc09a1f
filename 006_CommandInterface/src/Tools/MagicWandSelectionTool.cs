/*
 * Defines a magic wand tool with a fixed name and display text, an empty description, the default
 * cursor and nothing to save.
 */
namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for MagicWandSelectionTool.
	/// </summary>
	public sealed class MagicWandSelectionTool : ITool
	{
		public const string NAME = "MagicWandSelection";

		#region ITool Members

		public string Name { get { return NAME; } }

		public string DisplayName { get { return "Magic Wand"; } }

		public string Description { get { return ""; } }

		public System.Windows.Forms.Cursor DefaultCursor { get { return System.Windows.Forms.Cursors.Default; } }

		/// <summary>
		/// Returns null, not an empty array, when asked for controls.
		/// </summary>
		public IToolControl[] CreateControls() { return null; }

		public void SaveSettings() {}

		public override string ToString() { return Name; }
		#endregion
	}
}
