/*
 * Contracts for the application's controls. One is a provider that saves changes. Another is a
 * page of an information dialog that states its tab name, default size and stretching, and takes
 * part in validate, apply, cancel and reset. The last is a main tab that carries out menu, batch,
 * print, navigation, undo and script actions.
 */
using System.Windows.Forms;

using CommandInterface;

using ImagingShop.Commands;
using ImagingShop.Forms;

namespace ImagingShop.Controls
{
	#region Interfaces

	public interface IInfoProvider
	{
		void SaveChanges();
	}

	/// <summary>
	/// ImageInfoControl implements this as a read-only page: Validate always returns true, and
	/// apply, cancel and reset do nothing.
	/// </summary>
	public interface IInfoProviderControl
	{
		string TabName { get; }

		int DefaultWidth { get; }

		int DefaultHeight { get; }

		bool StretchMe { get; }

		bool Validate(ref string message);

		void ApplyChanges();

		void CancelChanges();

		void SetDefaults();
	}

	public interface IMainControlTab
	{
		event ProgressProvider.DoJobDelegate DoJob;

		bool CanClose { get; }

		bool CanRepeatAction { get; }

		UndoRedoPerformer UndoRedoPerformer { get; }

		void Translate();

		void Rename();

		void Undo();

		void Copy();

		void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType);

		void DoOptimization();

		void DoPrint();

		void ShowImageInfo();

		void ViewPrevious();

		void ViewNext();

		void ViewFirst();

		void ViewLast();

		void DoImageCommand(ImageCommand cmdImage);

		void DoLosslessRotationCommand(LosslessRotationCommand cmdLosslessRotation);

		void AllFilters();

		void DoScriptCommand(ScriptCommand cmdScript);

		void DoImageInfoCommand(ImageInfoCommandType type);

		void EditCommand(ImageCommand cmdImage);

		void RepeatLastAction();

		void KeyDown_(KeyEventArgs kea);

		void SaveState();
	}

	#endregion Interfaces
}
