using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ViewerControls;
using WelmeRa.Controls;
using WelmeRa.Components;
using Database;
using Dataweb.Utilities.XML;
using AppInfo;
using CommandInterface;

using ImagingShop.Controls;
using ImagingShop.Dialogs;
using ImagingShop.Forms;

namespace ImagingShop.Services
{
	#region Enumerations
	
	/// <summary>
	/// ImagingShop scope holds the program's own data; the others follow EXIF groups.
	/// </summary>
	public enum MetadataScope
	{
		ImagingShop,
		Image,
		Photo,
		Iop,
		GPSInfo
	}

	/// <summary>
	/// What to do with a metadata entry when the collection is saved.
	/// </summary>
	public enum MetadataCollectionAction
	{
		None,
		Add,
		Delete,
		Update
	}

	#endregion
}
