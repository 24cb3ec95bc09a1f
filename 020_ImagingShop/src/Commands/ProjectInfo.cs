/*
 * Sets the assembly version, with build and revision numbers filled in at build time, and declares
 * delegates for optimizer results, history changes, palette changes and command editing.
 */
using System.Drawing;
using System.Reflection;

[assembly: AssemblyVersion("1.0.*")]

namespace ImagingShop.Commands
{
	public delegate void OptimizerJobFinishedDelegate(long inputSize,
		long outputSize);

	public delegate void HistoryChangedDelegate(
		Commands.UndoRedoPerformer undoRedoPerformer);

	public delegate void PaletteChangedDelegate(Color[] palette);
}

namespace ImagingShop.Forms
{
	public delegate void EditCommandDelegate(CommandInterface.ImageCommand cmdImage);
}
