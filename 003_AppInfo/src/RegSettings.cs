namespace AppInfo {
	/// <summary>
	/// This class holds possible registry settings.
	/// </summary>
	public sealed class RegSettings {
		/// <summary>
		/// Defaults used when no language or tray icon value has been stored.
		/// </summary>
		public const string DEFAULT_LANGUAGE = "en-US";
		public const string DEFAULT_LANGUAGE_NAME = "English";
		public const int DEFAULT_TRAY_ICON = 0;

		// Registry options
		public string appLanguage = DEFAULT_LANGUAGE;
		/// <summary>
		/// Index of the tray icon; 0 is also the fallback when the stored value is missing or
		/// cannot be parsed.
		/// </summary>
		public int trayIcon = DEFAULT_TRAY_ICON;
	}
}
