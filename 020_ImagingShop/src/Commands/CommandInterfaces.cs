/*
 * Enumerations for histogram channels, pixel arithmetic between two images, image information
 * views, resampling filters and toolbox commands. It also declares two interfaces: one for objects
 * that raise a ShowProgress event and one for objects that expose an UndoRedoPerformer.
 */
using CommandInterface;

namespace ImagingShop.Commands
{
	#region Enumerations

	public enum HistogramType
	{
		Lightness,
		Red,
		Green,
		Blue,
		Greyscale
	}

	public enum ImageFunction
	{
		Add,
		Subtract,
		Multiply,
		Average,
		AND,
		OR,
		XOR,
		Minimum,
		Maximum,
		Difference
	}

	public enum ImageInfoCommandType
	{
		Histogram,
		Exposure
	}

	public enum InterpolationFilter
	{
		NearestNeighbor,
		LowQuality,
		HighQuality,
		Bilinear,
		HighQualityBilinear,
		Bicubic,
		HighQualityBicubic,
		Box,
		Triangle,
		Hermite,
		Bell,
		CubicBSpline,
		Lanczos3,
		Mitchell,
		Cosine,
		CatmullRom,
		Quadratic,
		QuadraticBSpline,
		CubicConvolution,
		Lanczos8,
		None
	}

	public enum ToolboxCommandType
	{
		SetDefaultTool,
		ToolSwitch
	}

	#endregion Enumerations

	#region Interfaces

	public interface IStatusInfoProvider
	{
		event ShowProgressEventHandler ShowProgress;
	}

	public interface IUndoRedoPerformer
	{
		UndoRedoPerformer UndoRedoPerformer { get; }
	}

	#endregion Interfaces
}
