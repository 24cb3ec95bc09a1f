using System;
using System.Drawing;
using Pictures;

namespace CommandInterface
{
	/// <summary>
	/// Handles the progress of a job; spea.Message, Covered and Total describe the step.
	/// </summary>
	public delegate void ShowProgressEventHandler(object obj, ShowProgressEventArgs spea);

	/// <summary>
	/// Asks the owner of a job whether it should stop; true stops.
	/// </summary>
	public delegate bool CheckStopDelegate();

	/// <summary>
	/// Raised when a command has been performed. takeEffect tells whether the performer must still
	/// carry it out, update whether the view is refreshed, toUndo whether it joins the undo list.
	/// </summary>
	public delegate bool CommandPerformedDelegate(ICommand cmd, bool takeEffect, bool update, bool toUndo);

	/// <summary>
	/// A command that can be performed, undone and listed by its text.
	/// </summary>
	public interface ICommand
	{
		string Text { get; }

		ICommandPerformer CommandPerformer { get; set; }
	}

	/// <summary>
	/// Carries out and undoes commands.
	/// </summary>
	public interface ICommandPerformer
	{
		event CommandPerformedDelegate CommandPerformed;

		bool DoCommand(ICommand cmd, bool update);

		void UndoCommand(ICommand cmd);
	}

	/// <summary>
	/// A command that runs on image files.
	/// </summary>
	public interface ICommandFileItems
	{
		string[] InputFiles { get; }

		string CurrentDirectory { get; }

		string BasePath { get; }

		bool Rename { get; }

		bool Conversion { get; }

		ConversionInfo ConversionInfo { get; }

		bool Delete { get; }
	}

	/// <summary>
	/// A plug-in the main program loads.
	/// </summary>
	public interface IPlugin
	{
		string InterfaceVersion { get; }

		string Name { get; }
	}

	/// <summary>
	/// A job that runs in the caller's thread and reports to it.
	/// </summary>
	public interface ISyncJob
	{
		bool IsSync { get; }

		event CheckStopDelegate CheckStopEvent;

		event ShowProgressEventHandler ShowProgress;
	}

	/// <summary>
	/// The settings control (or dialog) of an image command.
	/// </summary>
	public interface IImageCommandControl
	{
		ImageCommand Command { get; }

		string Text { get; }

		void UpdateView();
	}

	/// <summary>
	/// A command control whose values change while it is shown.
	/// </summary>
	public interface IImageCommandControlValues
	{
		event EventHandler ValueChanged;

		void PerformValueChanged();

		void RandomizeParams();
	}

	/// <summary>
	/// A command control that shows its own preview of the picture.
	/// </summary>
	public interface IImageCommandControlPreview
	{
		void SetPreview(Picture picture, Rectangle boundingBox, byte[,] mask);
	}

	/// <summary>
	/// A command control that takes a colour picked from the image.
	/// </summary>
	public interface IImageCommandControlColorPick
	{
		bool AllowColorPick { get; }

		void ColorPicked(Color color);
	}

	/// <summary>
	/// A colour-pick control that tells when AllowColorPick changes.
	/// </summary>
	public interface IImageCommandControlAllowColorPickChanged
	{
		event EventHandler AllowColorPickChanged;
	}

	/// <summary>
	/// A command that works on a box of the image and so cannot run on files.
	/// </summary>
	public interface IImageCommandBoundingBox
	{
		Rectangle BoundingBox { get; set; }
	}

	/// <summary>
	/// A command whose text is formatted for each image before its job runs; BakTextValue keeps
	/// the text as entered.
	/// </summary>
	public interface IImageCommandFormat
	{
		string TextValue { get; set; }

		string BakTextValue { get; set; }
	}

	/// <summary>
	/// A bitmap job that works through the selection mask itself (indexed [x, y] in the bounding
	/// box).
	/// </summary>
	public interface IBitmapJobMask
	{
		byte[,] Mask { set; }
	}
}
