using System;
using System.Drawing.Imaging;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections;
using Microsoft.Win32;

namespace AppInfo {
	/// <summary>
	/// Provides read and write access to a specific file types,
	/// get common information about the application and the
	/// underlying framework and platform.
	/// </summary>
	public sealed class AppInfo {

		// Version control
		public const string VERSION = "1.32";
		public const string VERSION_INTERFACE = "1.10";
		public const int LAST_BUILD_YEAR = 2007;
		public const int LAST_BUILD_MONTH = 5;
		public const int LAST_BUILD_DAY = 28;

		// Image Filters
		public const string FILTER_INPUT = "All images|*.bmp;*.dib;*.rle;*.cut;*.dds;*.emf;*.g3;*.gif;*.hdr;*.ico;*.iff;*.lbm;*.jng;*.jpg;*.jpeg;*.jfif;*.jpe;*.koa;*.mng;*.pbm;*.pcd;*.pcx;*.pgm;*.png;*.ppm;*.psd;*.ras;*.sgi;*.tga;*.targa;*.tif;*.tiff;*.wap;*.wbmp;*.wbm;*.wmf;*.xbm;*.xpm|Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|Dr. Halo (*.cut)|*.cut|DirectX Surface (*.dds)|*.dds|Enhanced Metafile (*.emf)|*.emf|Raw fax format CCITT G.3 (*.g3)|*.g3|Graphics Interchange Format (*.gif)|*.gif|High Dynamic Range (*.hdr)|*.hdr|Windows Icon (*.ico)|*.ico|IFF Interleaved Bitmap (*.iff)|*.iff;*.lbm|JPEG Network Graphics (*.jng)|*.jng|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|C64 Koala Graphics (*.koa)|*.koa|Multiple Network Graphics (*.mng)|*.mng|Portable Bitmap (*.pbm)|*.pbm|Kodak PhotoCD (*.pcd)|*.pcd|Zsoft Paintbrush (*.pcx)|*.pcx|Portable Greymap (*.pgm)|*.pgm|Portable Network Graphics (*.png)|*.png|Portable Pixelmap (*.ppm)|*.ppm|Adobe Photoshop (*.psd)|*.psd|Sun Raster Image (*.ras)|*.ras|Silicon Graphics SGI image format (*.sgi)|*.sgi|Truevision Targa (*.tga)|*.tga;*.targa|Tagged Image File Format (*.tif)|*.tif;*.tiff|Wireless Bitmap (*.wap)|*.wap;*.wbmp;*.wbm|Windows Metafile (*.wmf)|*.wmf|X11 Bitmap Format (*.xbm)|*.xbm|X11 Pixmap Format (*.xpm)|*.xpm|All files (*.*)|*.*";
		public const string FILTER_JPEG = "JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe";
		/// <summary>
		/// Zero-based positions in FILTER_INPUT, where "All images" is entry 0.
		/// </summary>
		public const int GIF_FORMAT_INDEX = 5;
		public const int JPEG_FORMAT_INDEX = 10;
		/// <summary>
		/// The order Bmp, Gif, Jpeg, Png, Tiff must match the indices in GetFormatFromIndex.
		/// </summary>
		public const string FILTER_OUTPUT = "Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|Graphics Interchange Format (*.gif)|*.gif|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|Portable Network Graphics (*.png)|*.png|Tagged Image File Format (*.tif)|*.tif;*.tiff";

		// available file strings
		public const string FORMATS = "BMP,DIB,RLE|CUT|DDS|EMF|G3|GIF|HDR|ICO|IFF,LBM|JNG|JPG,JPEG,JFIF,JPE|KOA|MNG|PBM|PCD|PCX|PGM|PNG|PPM|PSD|RAS|SGI|TGA,TARGA|TIF,TIFF|WAP,WBMP,WBM|WMF|XBM|XPM";
		/// <summary>
		/// Entries follow the same order as the groups in FORMATS, split on SPLITCHAR.
		/// </summary>
		public const string MIME_TYPES = "image/bmp|image/cut|image/dds|image/emf|image/g3|image/gif|image/hdr|image/ico|image/iff|image/jng|image/jpeg|image/koa|image/mng|image/pbm|image/pcd|image/pcx|image/pgm|image/png|image/ppm|image/psd|image/ras|image/sgi|image/tga|image/tiff|image/wap|image/wmf|image/xbm|image/xpm";
		public const char SPLITCHAR = '|';

		/// <summary>
		/// Appended to a special folder path; the trailing backslash lets a file name be added
		/// directly.
		/// </summary>
		public const string PATH_IMAGINGSHOP = @"\ImagingShop\";

		// Registry files for storage in "application data"
		private const string FILE_GLOBAL_SETTINGS = "GlobalSettings.xml";
		private const string FILE_APPLICATION_SETTINGS = "AppSettings.xml";

		// Registry locations
		private const string APPLICATION_REGISTRY_PATH = @"Software\ImagingShop";
		private const string EXPLORER_REGISTRY_PATH = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\";

		// XML entries for the settings
		private const string XML_GLOBALSETTINGS = "GlobalSettings";
		private const string XML_LANGUAGE = "Language";
		private const string XML_APPLANGUAGE = "AppLanguage";
		private const string XML_TRAYICON = "TrayIcon";
		private const string XML_SERIALNUMBER = "SerialNumber";
		private const string XML_APPLICATION_SETTINGS = "ApplicationSettings";
		private const string XML_PATH = "Path";
		private const string XML_ITEM = "Item";
		private const string XML_ATTR_NAME = "name";
		private const string XML_ATTR_VALUE = "value";

		private ExtensionItem[] extensionItems;
		public ExtensionItem[] ExtensionItems { get { return this.extensionItems; } }

		#region Constructor + deconstructor
		public AppInfo() {
			// Order follows the format list in FILTER_INPUT.
			this.extensionItems = new ExtensionItem[]
			{
				new ExtensionItem("Windows Bitmap",				new string[]{".bmp"}, SupportedImageFormat.BMP),
				new ExtensionItem("Dr. Halo",					new string[]{".cut"}, SupportedImageFormat.CUT),
				new ExtensionItem("DirectX Surface",			new string[]{".dds"}, SupportedImageFormat.DDS),
				new ExtensionItem("Enhanced Metafile",			new string[]{".emf"}, SupportedImageFormat.EMF),
				new ExtensionItem("Raw fax format CCITT G.3",	new string[]{".g3"}, SupportedImageFormat.G3),
				new ExtensionItem("Graphics Interchange Format",new string[]{".gif"}, SupportedImageFormat.GIF),
				new ExtensionItem("High Dynamic Range",			new string[]{".hdr"}, SupportedImageFormat.HDR),
				new ExtensionItem("Windows Icon",				new string[]{".ico"}, SupportedImageFormat.ICO),
				new ExtensionItem("IFF Interleaved Bitmap",		new string[]{".iff", ".lbm"}, SupportedImageFormat.IFF),
				new ExtensionItem("JPEG Network Graphics",		new string[]{".jng"}, SupportedImageFormat.JNG),
				new ExtensionItem("JPEG - JFIF Compliant",		new string[]{".jpg", ".jpeg", ".jfif", ".jpe"}, SupportedImageFormat.JPEG),
				new ExtensionItem("C64 Koala Graphics",			new string[]{".koa"}, SupportedImageFormat.KOALA),
				new ExtensionItem("Multiple Network Graphics",	new string[]{".mng"}, SupportedImageFormat.MNG),
				new ExtensionItem("Portable Bitmap",			new string[]{".pbm"}, SupportedImageFormat.PBM),
				new ExtensionItem("Kodak PhotoCD",				new string[]{".pcd"}, SupportedImageFormat.PCD),
				new ExtensionItem("Zsoft Paintbrush",			new string[]{".pcx"}, SupportedImageFormat.PCX),
				new ExtensionItem("Portable Greymap",			new string[]{".pgm"}, SupportedImageFormat.PGM),
				new ExtensionItem("Portable Network Graphics",	new string[]{".png"}, SupportedImageFormat.PNG),
				new ExtensionItem("Portable Pixelmap",			new string[]{".ppm"}, SupportedImageFormat.PPM),
				new ExtensionItem("Adobe Photoshop",			new string[]{".psd"}, SupportedImageFormat.PSD),
				new ExtensionItem("Sun Raster Image",			new string[]{".ras"}, SupportedImageFormat.RAS),
				new ExtensionItem("Silicon Graphics SGI image format",	new string[]{".sgi"}, SupportedImageFormat.SGI),
				new ExtensionItem("Truevision Targa",			new string[]{".tga", ".targa"}, SupportedImageFormat.TARGA),
				new ExtensionItem("Tagged Image File Format",	new string[]{".tif", ".tiff"}, SupportedImageFormat.TIFF),
				new ExtensionItem("Wireless Bitmap",			new string[]{".wap", ".wbmp", ".wbm"}, SupportedImageFormat.WBMP),
				new ExtensionItem("Windows Metafile",			new string[]{".wmf"}, SupportedImageFormat.WMF),
				new ExtensionItem("X11 Bitmap Format",			new string[]{".xbm"}, SupportedImageFormat.XBM),
				new ExtensionItem("X11 Pixmap Format",			new string[]{".xpm"}, SupportedImageFormat.XPM)
			};
        }
		#endregion

		#region GetValue: Windows Registry
		/// <summary>
		/// Returns the base path. In normal mode the user's application
		/// data directory is chosen and otherwise the common application
		/// data directory.
		/// </summary>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		/// <returns>The base path.</returns>
		public string GetApplicationDataPath(bool globalSettings) {

			StringBuilder basePath = new StringBuilder();
			// The global flag chooses the shared all-users folder over the per-user roaming
			// folder.
			basePath.Append(Environment.GetFolderPath(globalSettings ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData));
			basePath.Append(PATH_IMAGINGSHOP);
			return basePath.ToString();
		}

		/// <summary>
		/// Gets the application language directory and name.
		/// </summary>
		/// <param name="directory">The directory to store the
		/// localizable strings</param>
		/// <param name="appLanguage">The name of the
		/// language package</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void GetApplicationLanguage(ref string directory, ref string appLanguage, bool globalSettings) {

			// Both values are empty strings when they have not been stored or the file cannot be
			// read.
			directory	 = GetValue(XML_LANGUAGE, globalSettings, FILE_APPLICATION_SETTINGS);
			appLanguage	 = GetValue(XML_APPLANGUAGE, globalSettings, FILE_APPLICATION_SETTINGS);
		}

		/// <summary>
		/// Gets the index of the systray icon.
		/// </summary>
		/// <param name="iconIndex">The index of
		/// the systray icon.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void GetTrayIcon(ref int iconIndex, bool globalSettings) {
			string value = GetValue(XML_TRAYICON, globalSettings, FILE_APPLICATION_SETTINGS);
			try {
				// A missing value or one that is not a number both fall back to the default icon.
				if (value.Equals(string.Empty))
					iconIndex = RegSettings.DEFAULT_TRAY_ICON;
				else
					iconIndex = int.Parse(value);
			}
			catch {
				iconIndex = RegSettings.DEFAULT_TRAY_ICON;
			}
		}

		/// <summary>
		/// Gets the serial number. If not installed returns an empty string.
		/// </summary>
		/// <param name="formatted">True to format the serial key.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		/// <returns>The serial number or an empty string.</returns>
		public string GetSerialNumber(bool formatted, bool globalSettings) {
			// Empty when no serial has been stored; the dashes are added only for exactly 16
			// characters, for example "ABCDEFGHIJKLMNOP" becomes "ABCD-EFGH-IJKL-MNOP".
			string serialNumber = GetValue(XML_SERIALNUMBER, globalSettings, FILE_APPLICATION_SETTINGS);

			// format the serial number
			if (formatted && serialNumber.Length.Equals(16))
				serialNumber = serialNumber.ToUpper().Insert(4, "-").Insert(9, "-").Insert(14, "-");

			return serialNumber;
		}

		/// <summary>
		/// Gets the application path.
		/// </summary>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		/// <returns>The application path.</returns>
		public string GetApplicationPath(bool globalSettings) {

			return GetValue(XML_PATH, globalSettings, FILE_APPLICATION_SETTINGS);
		}

		public bool GetGlobalSettings() {
			// Always read from the shared folder, because this flag decides which folder the other
			// settings use.
			string value = GetValue(XML_GLOBALSETTINGS, true, FILE_GLOBAL_SETTINGS);

			if (value.Equals(string.Empty))
				return false;
			
			// Throws FormatException when the stored text is neither "True" nor "False".
			return bool.Parse(value);
		}
		#endregion

		#region SetValue: Windows Registry
		/// <summary>
		/// Sets the directory to store the localizable strings
		/// and the language name.
		/// </summary>
		/// <param name="directory">Directory to store the localized
		/// strings.</param>
		/// <param name="appLanguage">The language name.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void SetApplicationLanguage(string directory, string appLanguage, bool globalSettings) {

			SetValue(XML_LANGUAGE, directory, globalSettings, FILE_APPLICATION_SETTINGS);
			SetValue(XML_APPLANGUAGE, appLanguage, globalSettings, FILE_APPLICATION_SETTINGS);
		}

		/// <summary>
		/// Sets the index of the systray icon.
		/// </summary>
		/// <param name="iconIndex">The index of
		/// the systray icon.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void SetTrayIcon(int iconIndex, bool globalSettings) {

			SetValue(XML_TRAYICON, iconIndex.ToString(), globalSettings, FILE_APPLICATION_SETTINGS);
		}

		/// <summary>
		/// Sets the serial number.
		/// </summary>
		/// <param name="serialNumber">The serial number.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void SetSerialNumber(string serialNumber, bool globalSettings) {

			SetValue(XML_SERIALNUMBER, serialNumber, globalSettings, FILE_APPLICATION_SETTINGS);
		}

		/// <summary>
		/// Sets the path to the Imaging Shop installation.
		/// </summary>
		/// <param name="path">The path to the Imaging Shop installation.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void SetApplicationPath(string path, bool globalSettings) {

			SetValue(XML_PATH, path, globalSettings, FILE_APPLICATION_SETTINGS);
		}

		public void SetGlobalSettings(bool global) {
			// bool.ToString writes "True" or "False", which bool.Parse in GetGlobalSettings reads
			// back.
			SetValue(XML_GLOBALSETTINGS, global.ToString(), true, FILE_GLOBAL_SETTINGS);
		}

		/// <summary>
		/// Adds the Imaging Shop file type to the Microsoft Explorer / Windows registry
		/// with it's extensions for the startup of Windows and the AutoPlay function
		/// for CD / DVD devices. Adds also the Imaging Shop - Viewer / Associations app
		/// in the Windows Description for associating file types.
		/// </summary>
		/// <param name="lngDirectory">Directory of the language files.</param>
		/// <param name="appLanguage">Current language version.</param>
		/// <param name="trayIcon">Index of the tray icon.</param>
		/// <param name="path">The path to Imaging Shop.exe</param>
		/// <param name="showPictures">A string describing the AutoPlay function.</param>
		/// <param name="executablePath">The path to the executable.</param>
		/// <param name="defaultIcon">The default icon.</param>
		/// <param name="globalSettings">Specifies wether the global settings are chosen.</param>
		public void AddExtension(string lngDirectory, string appLanguage, int trayIcon, string path, 
			string showPictures, string executablePath, 
			string defaultIcon, bool globalSettings) {

			// The settings are written before the registry, so they are already saved if a
			// registry call below throws because the process lacks rights.
			SetApplicationLanguage(lngDirectory, appLanguage, globalSettings);
			SetTrayIcon(trayIcon, globalSettings);
			SetApplicationPath(path, globalSettings);
			
			// Create entry @ CD / DVD devices
			RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\ShowPicturesOnArrival");
			// Registers the handler name under both the picture and the mixed-content arrival
			// events; the handler itself is defined under Handlers below.
			rk.SetValue("ImagingShopPicturesOnArrival", "");
			rk.Close();
			
			rk = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\MixedContentOnArrival");
			rk.SetValue("ImagingShopPicturesOnArrival", "");
			rk.Close();

			rk = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\Handlers\ImagingShopPicturesOnArrival");
			rk.SetValue("Action", showPictures);
			rk.SetValue("DefaultIcon", defaultIcon);
			// InvokeProgID and InvokeVerb must match the ImagingShop.AutoPlay\shell\Show class key
			// written next.
			rk.SetValue("InvokeProgID", "ImagingShop.AutoPlay");
			rk.SetValue("InvokeVerb", "Show");
			rk.SetValue("Provider", "ImagingShop");
			rk.Close();

			rk = Registry.ClassesRoot.CreateSubKey(@"ImagingShop.AutoPlay\shell\Show\Command");
			// The default value is the launch command; the quotes keep paths with spaces intact,
			// and %1 receives the item.
			rk.SetValue("", "\"" + executablePath + "\" \"-show\" \"%1\"");
			rk.Close();

			// Create file types
			Registry.ClassesRoot.CreateSubKey("ImagingShop.bmp").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.dib").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.rle").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.ico").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.gif").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.jpg").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.jpeg").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.jfif").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.png").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.tif").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.tiff").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.wmf").Close();
			Registry.ClassesRoot.CreateSubKey("ImagingShop.emf").Close();
		}

		/// <summary>
		/// Removes the Imaging Shop file type from the Microsoft Explorer / Windows registry.
		/// </summary>
		public void RemoveExtension() {

			// Remove application settings
			DeleteSubKeyTree(Registry.CurrentUser, APPLICATION_REGISTRY_PATH);
			// DeleteSubKeyTree skips keys that are absent, so removal can run more than once.
			DeleteSubKeyTree(Registry.LocalMachine, APPLICATION_REGISTRY_PATH);

			// Remove CD AutoPlay entries
			DeleteSubKeyTree(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\ShowPicturesOnArrival\ImagingShopPicturesOnArrival");
			DeleteSubKeyTree(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlers\MixedContentOnArrival\ImagingShopPicturesOnArrival");
			DeleteSubKeyTree(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\Handlers\ImagingShopPicturesOnArrival");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.AutoPlay");

			// Remove the file types
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.bmp");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.dib");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.rle");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.ico");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.gif");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.jpg");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.jpeg");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.jfif");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.png");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.tif");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.tiff");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.wmf");
			DeleteSubKeyTree(Registry.ClassesRoot, @"ImagingShop.emf");
		}

		/// <summary>
		/// Rebuilds the association for one extension, for example ".png", which must include its
		/// leading dot because the dot is cut off for the description.
		/// </summary>
		public void AddRemoveExtension(string extension, bool add, string iconPath, string imagingShopPath, string viewerPath, bool associationsApp) {
			string extDescription = "ImagingShop" + extension;
			RegistryKey rk;

			// Any existing class key is deleted first so that stale subkeys do not survive; a
			// failed delete is ignored.
			rk = Registry.ClassesRoot;
			try {
				if(rk.OpenSubKey(extDescription) != null)
					rk.DeleteSubKeyTree(extDescription);
			}
			catch {}
			rk = rk.CreateSubKey(extDescription);
			// For ".png" the description becomes "ImagingShop PNG File".
			rk.SetValue("", "ImagingShop " + extension.Remove(0, 1).ToUpper() + " File");
			rk.CreateSubKey("DefaultIcon").SetValue("", iconPath );
			rk = rk.CreateSubKey("shell");
			RegistryKey actions = rk.CreateSubKey("Open");
			actions.SetValue("", "Open");
			// Chooses which executable opens the file: the associations application or the viewer.
			if(associationsApp)
				actions.CreateSubKey("Command").SetValue("", "\"" + imagingShopPath + "\" \"%1\"");
			else
				actions.CreateSubKey("Command").SetValue("", "\"" + viewerPath + "\" \"%1\"");
			rk.Close();

			rk = Registry.ClassesRoot;
			try {
				// The extension key is removed even when add is false, which is how an association
				// is dropped.
				if(rk.OpenSubKey(extension) != null)
					rk.DeleteSubKeyTree(extension);
			}
			catch {}
			if(add) {
				// The content type is the MIME type of the FORMATS group that holds the extension.
				string contentType = "image/bmp";
				string[] formats = FORMATS.Split(SPLITCHAR);
				for(int i = 0; i < formats.Length; i++)
					if(Array.IndexOf(formats[i].Split(','), extension.Remove(0, 1).ToUpper()) >= 0)
						contentType = MIME_TYPES.Split(SPLITCHAR)[i];
				rk = rk.CreateSubKey(extension);
				rk.SetValue("", extDescription);
				rk.SetValue("Content Type", contentType);
				rk.SetValue("PerceivedType", "image");
				rk.Close();
			}

			rk = Registry.CurrentUser;
			// The per-user Explorer FileExts key is also cleared, and it is set again only when
			// add is true.
			string explorerRegistryPath = EXPLORER_REGISTRY_PATH + extension;
			try {
				if(rk.OpenSubKey(explorerRegistryPath) != null)
					rk.DeleteSubKeyTree(explorerRegistryPath);
			}
			catch {}
			if(add) {
				rk = rk.CreateSubKey(explorerRegistryPath);
				rk.SetValue("", extDescription);
				rk.Close();
			}
		}
		#endregion

		#region XML file handling
		/// <summary>
		/// Gets a specific value in the settings file. If the value isn't found it
		/// returns an empty string.
		/// </summary>
		/// <param name="name">The name of the setting.</param>
		/// <param name="globalSettings">Holds true if the global "all user" directory is chosen.</param>
		/// <param name="filename">The settings file.</param>
		/// <returns>Returns the value of the setting or an empty string.</returns>
		private string GetValue(string name, bool globalSettings, string filename) {
			string value = string.Empty;
			XmlTextReader reader = null;
			try {
				// A missing file, a parse error or an Item without a name attribute all give an
				// empty string rather than an exception.
				string data = GetApplicationDataPath(globalSettings) + filename;
				if (File.Exists(data)) {
					reader = new XmlTextReader(data);
					// No resolver, so external entities and DTDs in the file are not fetched.
					reader.XmlResolver = null;
					reader.WhitespaceHandling = WhitespaceHandling.None;
					while (reader.Read()) {
						if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(XML_ITEM)) {
							// Only the first Item with a matching name is returned.
							if (reader.GetAttribute(XML_ATTR_NAME).Equals(name)) {
								value = reader.GetAttribute(XML_ATTR_VALUE);
								break;
							}
						}
					}
				}
			}
			catch {
				value = string.Empty;
			}
			finally {
				if (reader != null)
					reader.Close();
			}

			return value;
		}

		/// <summary>
		/// Sets a specific value in the settings file. If the value already exists it will be overwritten.
		/// If it doesn't exist the value will be added at the end of the file.
		/// </summary>
		/// <param name="name">The name of the setting.</param>
		/// <param name="value">The value of the setting.</param>
		/// <param name="globalSettings">Holds true if the global "all user" directory is chosen.</param>
		/// <param name="filename">The settings file.</param>
		private void SetValue(string name, string value, bool globalSettings, string filename) {
			string data = GetApplicationDataPath(globalSettings) + filename;
			// Parallel lists: the same index holds one setting's name and value, and the file
			// order is kept.
			ArrayList setting = new ArrayList();
			ArrayList newValue = new ArrayList();

			XmlTextReader reader = null;
			try {
				if (File.Exists(data)) {
					reader = new XmlTextReader(data);
					reader.XmlResolver = null;
					reader.WhitespaceHandling = WhitespaceHandling.None;
					while (reader.Read()) {
						if (reader.NodeType.Equals(XmlNodeType.Element) && reader.Name.Equals(XML_ITEM)) {
							setting.Add(reader.GetAttribute(XML_ATTR_NAME));
							newValue.Add(reader.GetAttribute(XML_ATTR_VALUE));
						}
					}
				}
			}
			catch {
			}
			finally {
				if (reader != null)
					reader.Close();
			}
			// An existing name is updated in place; a new one is appended at the end.
			if (setting.Contains(name)) {
				newValue[setting.IndexOf(name)] = value;
			}
			else {
				setting.Add(name);
				newValue.Add(value);
			}

			XmlTextWriter writer = null;
			try {
				// The whole file is rewritten, in a folder made first if it is missing; any other
				// write failure is silently ignored.
				Directory.CreateDirectory(GetApplicationDataPath(globalSettings));
				writer = new XmlTextWriter(data, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement(XML_APPLICATION_SETTINGS);
				for (int i = 0; i < setting.Count; i++) {
					writer.WriteStartElement(XML_ITEM);
					writer.WriteAttributeString(XML_ATTR_NAME, (string) setting[i]);
					writer.WriteAttributeString(XML_ATTR_VALUE, (string) newValue[i]);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch {
			}
			finally {
				if (writer != null)
					writer.Close();
			}
		}
		#endregion

		#region deleteSubKeyTree(Registry.subkey)
		//removes tree even if tree contains contents
		private void DeleteSubKeyTree(RegistryKey regKey, string subKey) {

			// Checks first so that a missing key is skipped instead of making DeleteSubKeyTree
			// throw.
			RegistryKey rk = regKey.OpenSubKey(subKey);
			if(rk != null) {
				rk.Close();
				regKey.DeleteSubKeyTree(subKey);
			}
		}
		#endregion

		#region GetFormatFromIndex
		/// <summary>
		/// Gets an image format from a corresponding index from the
		/// file save dialog.
		/// </summary>
		/// <param name="index">The index of the resource.</param>
		/// <returns>The corresponding image format.</returns>
		public ImageFormat GetFormatFromIndex(ushort index) {

			// The index is the zero-based filter position in FILTER_OUTPUT; any value above 3
			// gives TIFF.
			switch(index) {

				case 0: // Bitmap
					return ImageFormat.Bmp;
				case 1: // GIF
					return ImageFormat.Gif;
				case 2: // JPEG
					return ImageFormat.Jpeg;
				case 3: // PNG
					return ImageFormat.Png;
				default: // TIFF
					return ImageFormat.Tiff;
			}
		}
		#endregion

	}
}
