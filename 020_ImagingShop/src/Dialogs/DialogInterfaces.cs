/*
 * Contracts for controls hosted in a dialog, which give a caption, size, icon and validity, raise
 * Updated and save their settings. Further contracts cover optional defaults and close requests,
 * and search criteria controls that add their part to a SearchServiceData query passed by
 * reference.
 */
using System;
using System.Drawing;

using ImagingShop.Services;

namespace ImagingShop.Dialogs
{
	#region Interfaces

	public interface IDialogControl
	{
		string Caption { get; }

		int DefaultWidth { get; }

		int DefaultHeight { get; }

		bool AllowResize { get; }

		Icon Icon { get; }

		bool IsValid { get; }

		event EventHandler Updated;

		void SaveSettings();
	}

	public interface IDialogControlDefaults
	{
		void SetDefaults();
	}

	public interface IDialogControlWantClose
	{
		event EventHandler WantClose;
	}

	public interface IFindControl
	{
		bool IsChecked { get; }

		bool DefaultChecked { get; }

		string Caption { get; }

		void UpdateQuery(ref SearchServiceData data);

		void SetDefaults();

		void SaveSettings(bool isChecked);
	}

	#endregion Interfaces
}
