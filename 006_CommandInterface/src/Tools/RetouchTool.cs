namespace CommandInterface.Tools
{
	using System.Windows.Forms;
	using CommandInterface.Commands;
	using Languages;
	/// <summary>
	/// Retouch Tool, can be assigned to the Right Mouse Button
	/// </summary>
	public sealed class RetouchTool: ITool
	{
		/// <summary>
		/// Gets unique name of Tool
		/// </summary>
		public string Name
		{
			get
			{
				// Same value as DisplayName; this one is the identifier and DisplayName the
				// default label.
				return "Retouch";
			}
		}

		/// <summary>
		/// Gets default display name of Tool
		/// </summary>
		public string DisplayName
		{
			get
			{
				return "Retouch";
			}
		}

		/// <summary>
		/// Gets localized description of Tool
		/// </summary>
		public string Description
		{
			get
			{
				// No description text is provided.
				return "";
			}
		}
		/// <summary>
		/// Gets default Cursor of Tool
		/// </summary>
		public Cursor DefaultCursor
		{
			get
			{
				return Cursors.Default;
			}
		}

		/// <summary>
		/// Create tool controls
		/// </summary>
		/// <returns></returns>
		public IToolControl[] CreateControls()
		{
			// Returns null, not an empty array, so this tool has no controls.
			return null;
		}

		/// <summary>
		/// Save tool setting to file
		/// </summary>
		public void SaveSettings()
		{
		}

		/// <summary>
		/// String representation of tool
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Lists and combo boxes show the tool by its Name.
			return Name;
		}
	}
}
