/*
 * Holds program-wide preferences as fields with defaults and copies them to and from
 * MainClass.Settings under one section name. Load passes each field's current value as the
 * fallback, so a missing item keeps the value from the field initializer. Save writes the items
 * back under the same keys. Enums are stored as int and the last update time as a tick count. Load
 * and Save must therefore agree on every key and type: a key renamed in only one of them makes
 * Load fall back to the default.
 */
using System;

using AppInfo;

namespace ImagingShop
{
	/// <summary>
	/// Settings shared by the whole program. They live in the program settings (MainClass.Settings)
	/// under the name "CommonSettings": Load after those are read, Save before they are written.
	/// </summary>
	public sealed class CommonSettings
	{
		#region Constants

		/// <summary>
		/// The section name for every item; values saved under a different name are not found by
		/// Load, which then keeps the defaults.
		/// </summary>
		private const string NAME = "CommonSettings";

		#endregion

		#region Fields

		private bool showSplash = true;
		private bool showWizard = true;
		/// <summary>
		/// Save does not change this field, so FirstRun stays true for the rest of a run even after
		/// saving, and becomes false only when Load reads the stored item.
		/// </summary>
		private bool firstRun = true;
		private UpdatePeriod updatePeriod = UpdatePeriod.EveryWeek;
		/// <summary>
		/// MinValue has 0 ticks, which is also what Save stores until a time is set.
		/// </summary>
		private DateTime lastUpdate = DateTime.MinValue;
		private TagKey sortKey = TagKey.FileName;
		private bool sortDescending = false;
		private bool sortNumeric = false;
		private bool associationsApp = true;
		private ushort jpegQuality = 90;
		private ushort thumbnailQuality = 75;
		/// <summary>
		/// Names of the text items of an album page (HtmlService.GetFlags order).
		/// </summary>
		private string[] textFlags = new string[] { "File name", "Title", "Subject", "Author", "Keywords", "Comment", "Date" };
		private CaseChange caseChange = CaseChange.NoChange;
		private bool removeCzechAccents = false;
		private bool removeGermanAccents = false;
		private string renamePattern = ":N";
		private uint indexingFirstIndex = 1;
		private uint indexingStep = 1;
		private ushort indexingDecimals = 3;
		/// <summary>
		/// The default 2 selects JPEG in the ConversionFormat list.
		/// </summary>
		private ushort conversionFormat = 2;
		private bool indexedFormat = false;
		private int histogramStep = 1;

		#endregion

		#region Properties

		public bool ShowSplash { get { return showSplash; } set { showSplash = value; } }
		public bool ShowWizard { get { return showWizard; } set { showWizard = value; } }
		/// <summary>
		/// True until the settings have been saved once.
		/// </summary>
		public bool FirstRun { get { return firstRun; } }
		public UpdatePeriod UpdatePeriod { get { return updatePeriod; } set { updatePeriod = value; } }
		public DateTime LastUpdate { get { return lastUpdate; } set { lastUpdate = value; } }
		public TagKey SortKey { get { return sortKey; } set { sortKey = value; } }
		public bool SortDescending { get { return sortDescending; } set { sortDescending = value; } }
		public bool SortNumeric { get { return sortNumeric; } set { sortNumeric = value; } }
		public bool AssociationsApp { get { return associationsApp; } set { associationsApp = value; } }
		public ushort JpegQuality { get { return jpegQuality; } set { jpegQuality = value; } }
		public ushort ThumbnailQuality { get { return thumbnailQuality; } set { thumbnailQuality = value; } }
		/// <summary>
		/// Has no setter and is neither read by Load nor written by Save, so it starts every run
		/// with the initializer's list.
		/// </summary>
		public string[] TextFlags { get { return textFlags; } }
		public CaseChange CaseChange { get { return caseChange; } set { caseChange = value; } }
		public bool RemoveCzechAccents { get { return removeCzechAccents; } set { removeCzechAccents = value; } }
		public bool RemoveGermanAccents { get { return removeGermanAccents; } set { removeGermanAccents = value; } }
		public string RenamePattern { get { return renamePattern; } set { renamePattern = value; } }
		public uint IndexingFirstIndex { get { return indexingFirstIndex; } set { indexingFirstIndex = value; } }
		public uint IndexingStep { get { return indexingStep; } set { indexingStep = value; } }
		public ushort IndexingDecimals { get { return indexingDecimals; } set { indexingDecimals = value; } }
		/// <summary>
		/// Index of the output format: 0 BMP, 1 GIF, 2 JPEG, 3 PNG, 4 TIFF.
		/// </summary>
		public ushort ConversionFormat { get { return conversionFormat; } set { conversionFormat = value; } }
		public bool IndexedFormat { get { return indexedFormat; } set { indexedFormat = value; } }
		public int HistogramStep { get { return histogramStep; } set { histogramStep = value; } }

		#endregion

		#region Methods

		/// <summary>
		/// Reads the values from the program settings; missing values keep their defaults.
		/// </summary>
		public void Load()
		{
			CommandInterface.Settings settings = MainClass.Settings;
			// The fallback is the literal true and not the field, so a settings store without this
			// item always counts as a first run.
			firstRun = (bool)settings.GetItemValue(NAME, "FirstRun", typeof(bool), true);
			showSplash = (bool)settings.GetItemValue(NAME, "ShowSplash", typeof(bool), showSplash);
			showWizard = (bool)settings.GetItemValue(NAME, "ShowWizard", typeof(bool), showWizard);
			// The int is cast to the enum without a check, so a stored number that matches no
			// member still loads as that number.
			updatePeriod = (UpdatePeriod)(int)settings.GetItemValue(NAME, "UpdatePeriod", typeof(int), (int)updatePeriod);
			// The DateTime is rebuilt from ticks; a missing item passes the field's own ticks and
			// so keeps MinValue.
			lastUpdate = new DateTime((long)settings.GetItemValue(NAME, "LastUpdate", typeof(long), lastUpdate.Ticks));
			sortKey = (TagKey)(int)settings.GetItemValue(NAME, "SortKey", typeof(int), (int)sortKey);
			sortDescending = (bool)settings.GetItemValue(NAME, "SortDescending", typeof(bool), sortDescending);
			sortNumeric = (bool)settings.GetItemValue(NAME, "SortNumeric", typeof(bool), sortNumeric);
			associationsApp = (bool)settings.GetItemValue(NAME, "AssociationsApp", typeof(bool), associationsApp);
			// The (ushort) cast is an unboxing, so it succeeds only when GetItemValue returns a
			// boxed ushort. The requested type and the cast must match exactly, and the same holds
			// for the uint and int items below.
			jpegQuality = (ushort)settings.GetItemValue(NAME, "JpegQuality", typeof(ushort), jpegQuality);
			thumbnailQuality = (ushort)settings.GetItemValue(NAME, "ThumbnailQuality", typeof(ushort), thumbnailQuality);
			caseChange = (CaseChange)(int)settings.GetItemValue(NAME, "CaseChange", typeof(int), (int)caseChange);
			removeCzechAccents = (bool)settings.GetItemValue(NAME, "RemoveCzechAccents", typeof(bool), removeCzechAccents);
			removeGermanAccents = (bool)settings.GetItemValue(NAME, "RemoveGermanAccents", typeof(bool), removeGermanAccents);
			renamePattern = (string)settings.GetItemValue(NAME, "RenamePattern", typeof(string), renamePattern);
			indexingFirstIndex = (uint)settings.GetItemValue(NAME, "IndexingFirstIndex", typeof(uint), indexingFirstIndex);
			indexingStep = (uint)settings.GetItemValue(NAME, "IndexingStep", typeof(uint), indexingStep);
			indexingDecimals = (ushort)settings.GetItemValue(NAME, "IndexingDecimals", typeof(ushort), indexingDecimals);
			conversionFormat = (ushort)settings.GetItemValue(NAME, "ConversionFormat", typeof(ushort), conversionFormat);
			indexedFormat = (bool)settings.GetItemValue(NAME, "IndexedFormat", typeof(bool), indexedFormat);
			histogramStep = (int)settings.GetItemValue(NAME, "HistogramStep", typeof(int), histogramStep);
		}

		/// <summary>
		/// Writes the values into the program settings, which are then saved with them.
		/// </summary>
		public void Save()
		{
			CommandInterface.Settings settings = MainClass.Settings;
			// Writes the constant false and not the field; this is what ends the first run at the
			// next Load.
			settings.SetItemValue(NAME, "FirstRun", false);
			settings.SetItemValue(NAME, "ShowSplash", showSplash);
			settings.SetItemValue(NAME, "ShowWizard", showWizard);
			// Written as int so that it matches the typeof(int) read and the cast back to the enum
			// in Load.
			settings.SetItemValue(NAME, "UpdatePeriod", (int)updatePeriod);
			// Only the tick count is kept, and new DateTime(ticks) in Load gives an Unspecified
			// kind, so the DateTimeKind of the value is lost.
			settings.SetItemValue(NAME, "LastUpdate", lastUpdate.Ticks);
			settings.SetItemValue(NAME, "SortKey", (int)sortKey);
			settings.SetItemValue(NAME, "SortDescending", sortDescending);
			settings.SetItemValue(NAME, "SortNumeric", sortNumeric);
			settings.SetItemValue(NAME, "AssociationsApp", associationsApp);
			// The field type ushort is written as it is; changing it here without changing the
			// typeof(ushort) in Load would break the unboxing there.
			settings.SetItemValue(NAME, "JpegQuality", jpegQuality);
			settings.SetItemValue(NAME, "ThumbnailQuality", thumbnailQuality);
			settings.SetItemValue(NAME, "CaseChange", (int)caseChange);
			settings.SetItemValue(NAME, "RemoveCzechAccents", removeCzechAccents);
			settings.SetItemValue(NAME, "RemoveGermanAccents", removeGermanAccents);
			settings.SetItemValue(NAME, "RenamePattern", renamePattern);
			settings.SetItemValue(NAME, "IndexingFirstIndex", indexingFirstIndex);
			settings.SetItemValue(NAME, "IndexingStep", indexingStep);
			settings.SetItemValue(NAME, "IndexingDecimals", indexingDecimals);
			settings.SetItemValue(NAME, "ConversionFormat", conversionFormat);
			settings.SetItemValue(NAME, "IndexedFormat", indexedFormat);
			settings.SetItemValue(NAME, "HistogramStep", histogramStep);
		}

		#endregion
	}
}
