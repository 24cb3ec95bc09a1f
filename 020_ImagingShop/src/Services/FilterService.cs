/*
 * Comparison operators for numeric and keyword search criteria, aspect-ratio modes, and
 * ISearchFilter, which decides from a file's metadata and FileInfo whether the file matches.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using ViewerControls;
using WelmeRa.Controls;
using WelmeRa.Components;
using Pictures;
using AppInfo;
using CommandInterface;

namespace ImagingShop.Services
{
	#region Enumerations

	public enum NumberComparationType
	{
		Less,
		LessOrEqual,
		Equal,
		MoreOrEqual,
		More,
		NotEqual
	}

	public enum KeywordComparationType
	{
		AND,
		OR,
		NOT,
		NO
	}

	public enum AspectRatioMode
	{
		Width,
		Height,
		Custom
	}
	#endregion Enumerations

	#region Interfaces

	public interface ISearchFilter
	{
		bool Corresponds(MetadataCollection metadata, FileInfo fileInfo);
	}
	#endregion Interfaces
}
