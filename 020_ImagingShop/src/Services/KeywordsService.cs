/*
 * Enumerations for EXIF tag groups, flash values and EXIF commands, for conditions that limit a
 * copy or move to older, newer, smaller or larger files, and for the choices when a file already
 * exists at the destination.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ViewerControls;
using WelmeRa.Controls;
using WelmeRa.Components;
using AppInfo;
using CommandInterface;

using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;

namespace ImagingShop.Services
{
	#region Enumerations

	public enum ExifScope
	{
		Image,
		Photo,
		Iop,
		GPSInfo
	}

	public enum FlashValue
	{
		DidNotFire=0,
		Fired=1,
		StrobeLightNotDetected=5,
		StrobeLightDetected=7
	}

    public enum ExifCommandType
	{
		None,
		SetFileDateTime
	}

	public enum CopyMoveRestriction
	{
		No,
		Older,
		Newer,
		Smaller,
		Larger
	}

	public enum OverwriteMode
	{
		None,
		Overwrite,
		OverwriteAll,
		Skip,
		SkipAll,
		Rename,
		Cancel
	}

	#endregion
}
