/*
 * An ITool with the fixed name and display name "Stamp Tool", an empty description and the default
 * cursor. CreateControls returns null, SaveSettings does nothing, and ToString returns Name.
 */
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for StampTool.
	/// </summary>
	public sealed class StampTool : ITool
	{
		#region ITool Members

		#region Properties

		public string Name
		{
			get
			{
				return "Stamp Tool";
			}
		}
		public string DisplayName
		{
			get
			{
				return "Stamp Tool";
			}
		}
		public string Description
		{
			get
			{
				return "";
			}
		}
		public Cursor DefaultCursor
		{
			get
			{
				return Cursors.Default;
			}
		}

		#endregion

		#region Methods

		public IToolControl[] CreateControls()
		{
			return null;
		}

		public void SaveSettings()
		{
		}

		#endregion

		#endregion

		#region Object Members

		public override string ToString()
		{
			return Name;
		}

		#endregion
	}
}
