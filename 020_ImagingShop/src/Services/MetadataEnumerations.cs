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

	/// <summary>
	/// Types of the GDI+ property items (PropertyItem.Type).
	/// </summary>
	public enum TagType : short
	{
		Byte = 1,
		Ascii = 2,
		Short = 3,
		Long = 4,
		Rational = 5,
		Undefined = 7,
		SLong = 9,
		SRational = 10
	}

	/// <summary>
	/// Storage classes of the photo database; the names are the SQL column types.
	/// </summary>
	public enum TagDBType
	{
		INTEGER,
		REAL,
		TEXT,
		BLOB
	}

	#endregion
}
