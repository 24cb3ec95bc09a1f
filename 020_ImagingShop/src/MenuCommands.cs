/*
 * Declares the kinds of batch, export and import jobs, the mouse and modifier bits reported during
 * a drag, the identifiers of the menu entries, and one interface per menu. The edit, file, filter,
 * image, script and view interfaces each name the operations that menu calls. Several interfaces
 * repeat FilesTabActive or UndoRedoPerformer, so each carries what it needs on its own.
 */
using System;

using AppInfo;
using CommandInterface;

using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Forms;

namespace ImagingShop
{
	#region Enumerations

	public enum BatchType
	{
		Rename,
		Process,
		Raw
	}

	public enum ExportType
	{
		Email,
		Html,
		Wallpaper
	}

	public enum ImportType
	{
		Files,
		Wia
	}

	/// <summary>
	/// The values match the bits of DragEventArgs.KeyState, so a mask test such as (KeyState &amp;
	/// (int)CtrlKey) != 0 tells whether Ctrl is held. For example, the left button with Ctrl gives
	/// 9, which has bit 8 set; ThumbnailControl uses this test to choose a copy over a move.
	/// </summary>
	[Flags]
	public enum KeyState
	{
		LeftMouse = 1,
		RightMouse = 2,
		ShiftKey = 4,
		CtrlKey = 8,
		MiddleMouse = 16,
		AltKey = 32
	}

	/// <summary>
	/// No values are given, so Blank is 0 and each entry counts up by one; inserting or reordering
	/// entries changes the numbers of all entries after it.
	/// </summary>
	public enum MenuItems
	{
		Blank,
		FileOpen,
		FileSave,
		FileSaveAs,
		FileProperties,
		FileImportFiles,
		FileImportWIA,
		FileExportEMail,
		FileExportHTML,
		FileExportWallpaper,
		FileExifRotateImageCW,
		FileExifRotateImageCCW,
		FileBatchRename,
		FileBatchProcess,
		FileBatchRAW,
		FileOptimize,
		FileSlideshow,
		FilePrint,
		EditUndo,
		EditRedo,
		EditCut,
		EditCopy,
		EditPaste,
		EditSelectAll,
		EditPasteNewImage,
		EditFind,
		EditSort,
		ViewZoomIn,
		ViewZoomOut,
		ViewZoomOriginal,
		ViewImagePrevious,
		ViewImageNext,
		ViewImageFirst,
		ViewImageLast,
		ImageInformation,
		ImageCropAuto,
		ImageCropSelection,
		ImageCropAddRemoveBorders,
		ImageRotateCW,
		ImageRotateCCW,
		ImageRotateCustom,
		ImageFlipH,
		ImageFlipV,
		ImageAdjustBrightnessContrast,
		ImageAdjustHSL,
		ImageAdjustRGB,
		ImageAdjustGamma,
		ImageAdjustNegative,
		ImageAdjustTemperature,
		ImageAdjustGreyscale,
		ImageAdjustSepia,
		ImageAdjustCurves,
		ImageAdjustLevels,
		ImageResize,
		ImageThumbnail,
		ImageRedEye,
		ImageArithmetic,
		ImageShowHistogram,
		ImageShowExposure,
		ImageClone,
		ScriptStartRecording,
		ScriptStopRecording,
		ScriptLoadScript,
		ScriptSaveScript,
		ScriptClearLog,
		HelpUserGuide,
		HelpOnlineImagingShop,
		HelpOnlineDataweb,
		HelpCheckUpdates,
		HelpSendFeedback,
		HelpAbout
	}

	#endregion Enumerations

	#region Interfaces

	public interface IMenuEditCmds
	{
		bool FilesTabActive { get; }

		UndoRedoPerformer UndoRedoPerformer { get; }

		void Undo();

		void Cut();

		void Copy();

		void Paste();

		void SelectAll();

		void PasteNewImage();

		void Find(IImagingMainForm imagingMainForm);

		/// <summary>
		/// Takes the same key, direction and numeric flag as ThumbnailControl.Sort.
		/// </summary>
		void Sort(TagKey key, bool descending, bool numeric);
	}

	public interface IMenuFileCmds
	{
		bool FilesTabActive { get; }

		void SetCurrentDirectory(string path);

		void OpenImage();

		void OpenImages(string[] paths);

		void Save();

		void SaveAs();

		void RunSlideshow();

		void AttachEditAlbum();

		void DetachAlbum();

		bool CloseTab(ImageTab tab);

		bool CloseAllTabs();

		void DoImport(ImportType importType);

		void DoExport(ExportType exportType);

		void DoBatch(IFilterScriptProvider filterScriptProvider, BatchType batchType);

		void DoOptimization();

		void DoPrint();

		void Rename();

		void CreateDirectory();

		void CopyMove(bool move);

		void ShowProperties();

		void DoLosslessRotationCommand(LosslessRotationCommand cmdLosslessRotation);

		void ExifSetFileDateTime();
	}

	public interface IMenuFilterCmds
	{
		void DoImageCommand(ImageCommand cmd);

		void AllFilters();
	}

	public interface IMenuImageCmds
	{
		bool FilesTabActive { get; }

		event ImagingTabControl.CommandFinishedDelegate CommandFinished;

		void ShowImageInfo();

		void DoImageCommand(ImageCommand cmdImage);

		void DoImageInfoCommand(ImageInfoCommandType type);

		void DoClone();
	}

	public interface IMenuScriptCmds
	{
		bool CanRepeatAction { get; }

		UndoRedoPerformer UndoRedoPerformer { get; }

		void RepeatLastAction();

		void DoScriptCommand(ScriptCommand cmdScript);
	}

	public interface IMenuViewCmds
	{
		bool FilesTabActive { get; }

		bool ImageVisible { get; }

		CommandInterface.Tools.ITool CurrentTool { get; }

		IShowThumbnailsFilesControl ShowThumbnailsFilesControl { get; }

		bool QuickPreviewVisible { get; }

		bool QuickNotesVisible { get; }

		event EventHandler UpdateView;

		event ImagingTabControl.ShowHideToolOptionsDelegate ShowHideToolOptions;

		void Renew();

		void ToggleQuickPreview();

		void ToggleQuickNotes();

		void DoScriptCommand(ScriptCommand cmdScript);

		void EditCommand(ImageCommand cmdImage);

		void ViewPrevious();

		void ViewNext();

		void ViewFirst();

		void ViewLast();
	}

	#endregion Interfaces
}
