using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Controls;
using WelmeRa.Components;
using AlphaBlending;
using ViewerControls;
using Pictures;
using CommandInterface;
using AppInfo;

using ImagingShop.Commands;

namespace ImagingShop.Controls
{
	#region Enumerations

	/// <summary>
	/// LoadedWrong marks a thumbnail whose load did not give a correct image.
	/// </summary>
	public enum ThumbnailState
	{
		None,
		Loaded,
		LoadedWrong
	}

	/// <summary>
	/// None follows the real modes and means no mode chosen.
	/// </summary>
	public enum ThumbnailLoadingMode
	{
		Light,
		Smart,
		Heavy,
		None
	}

	public enum ThumbnailSelectionMode
	{
		Single,
		Multi,
		None 
	}

	/// <summary>
	/// Ranges choose which entries a folder listing includes.
	/// </summary>
	public enum FileItemRange
	{
		Directories,
		Images,
		ImagesRaw,
		Files,
		All
	}

	public enum ToolboxItems
	{
		Pan,
		Zoom,
		Dropper,
		RectangleSelection,
		CircleSelection,
		EllipseSelection,
		FreehandSelection,
		PolygoneSelection,
		Text,
		Horizon,
		Perspective,
		ToolOptions,
		NextImage,
		PreviousImage,
		FirstImage,
		LastImage,
		Close
	}

	public enum MaskType
	{
		None,
		Mask,
		Preview
	}

	public enum CommandType
	{
		Image,
		Filter,
		Script
	}
	#endregion Enumerations
}
