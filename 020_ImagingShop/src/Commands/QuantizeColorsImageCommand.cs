/*
 * Lists colour reduction choices: the algorithm that builds the palette, where the palette comes
 * from, and the dithering method used when pixels are mapped to it.
 */
using System;
using System.Drawing.Imaging;
using CommandInterface;

using ViewerControls;
using Pictures;

namespace ImagingShop.Commands
{
	public enum QuantizationMethod
	{
		Octree,
		MedianCut,
		NeuQuant
	};

	public enum PaletteDetermination
	{
		Determine,
		Grayscale,
		Custom        
	}

	public enum DitheringMethod
	{
		NearestNeighbor,
		Random,
		Clustered3x3,Clustered5x5,
		Dispersed3x3, Dispersed4x4,
		Ordered2x2, Ordered4x4, Ordered8x8,
		MagicSquaresI, MagicSquaresII,
		DisplayMatrix, PrinterMatrix,
		FalseFloydSteinberg,
		FloydSteinberg,
		JarvisJudiceNinke,
		Stucki,
		Burkes,
		Sierra24A, Sierra2, Sierra3
	};
}
