/*
 * Enumerations for dialogs: which pages to process, an even or odd restriction, text alignment,
 * preview work state and measurement units.
 */
using System.Windows.Forms;

using WelmeRa.Controls;
using WelmeRa.Components;
using ViewerControls;
using Pictures;
using AppInfo;
using CommandInterface;

using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Forms;
using ImagingShop.Services;

namespace ImagingShop.Dialogs
{
	#region Enumerations

	public enum PageSelectionType
	{
		All,
		Current,
		Selected
	};

	public enum PageRestriction
	{
		All,
		Even,
		Odd
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right,
		None
	}

	/// <summary>
	/// The explicit values 0, 1 and 2 keep the numbers fixed even if the members are reordered.
	/// </summary>
	public enum PreviewWorkState
	{
		None = 0,
		Working = 1,
		Pending = 2
	}

	public enum Units
	{
		Millimeters,
		Inches,
		Percent,
		None
	}
	#endregion Enumerations
}
