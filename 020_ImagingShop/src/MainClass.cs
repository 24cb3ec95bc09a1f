/*
 * Entry point and holder of shared state: static fields for settings, language, messages, temp
 * folder, database service and trial mode are filled in Main and read elsewhere through static
 * properties. Main installs exception handlers, handles a pending first-run file, loads settings
 * and the language, and runs command-line switches through RunParams, some of which end the
 * program. It then checks the serial number, creates the main form or hands the arguments to an
 * instance that is already running, may check for updates, runs the message loop and saves
 * settings at exit.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Media;

using ImagingShop.Dialogs;
using ImagingShop.Forms;


using CommandInterface;

using Languages;


using System.Runtime.CompilerServices;

using WelmeRa.Forms;
using AppInfo;
using ImagingShop.Services;
using ViewerControls;

namespace ImagingShop
{
	public sealed class MainClass
	{
        /// <summary>
        /// Taken once, when the type is initialized.
        /// </summary>
        private static Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

		public const string PATH_BASE           = "ImagingShop.Resources.";
		public const string LANGUAGE_PREFIX     = "ImagingShop_";

        /// <summary>
        /// Folder names with a backslash at each end, appended to a base path without a separator,
        /// as CreateScriptMenu does with PATH_SCRIPTS.
        /// </summary>
        public const string PATH_DATA           = "\\Data\\";
        public const string PATH_EXAMPLES       = "\\Examples\\";
        public const string PATH_HELP           = "\\Help\\";
        public const string PATH_LANGUAGES      = "\\Languages\\";
        public const string PATH_MASKS          = "\\Masks\\";
		public const string PATH_OUTPUT         = "\\Output\\";
		public const string PATH_PALETTES       = "\\Palettes\\";
        public const string PATH_PLUGINS        = "\\Plugins\\";
        public const string PATH_SCRIPTS        = "\\Scripts\\";
        public const string PATH_TEXTURES       = "\\Textures\\";

        private const string FILE_SETTINGS       = "Settings.xml";
        private const string FILE_ICON           = "Icon.ico";
        public const string FILE_ICON_PROPERTIES = "Dialog.Properties.ico";

        private const string SUBDIRECTORY_TEMP   = "Temp\\";

		public const int THREAD_TIMEOUT         = 2500;

        private const string FILE_FIRSTRUN = "FirstRun.txt";

        /// <summary>
        /// TAGS and TAG_DESCRIPTIONS pair up by position in their comma-separated lists; for
        /// example, the third tag, Y, is the year.
        /// </summary>
        public const string TAG_PREFIX       = ":";
        public const string TAG_NAME         = "N";
        public const string TAG_EXTENSION    = "E";
        public const string TAG_YEAR         = "Y";
        public const string TAG_MONTH        = "M";
        public const string TAG_DAY          = "D";
        public const string TAG_DAY_WEEK     = "W";
        public const string TAG_HOUR         = "h";
        public const string TAG_MINUTE       = "m";
        public const string TAG_SECOND       = "s";
        public const string TAG_INDEX        = "i";

        public const string TRIAL_MESSAGE    = "Not available in trial version.";

        public const string TAGS                = TAG_NAME + "," + TAG_EXTENSION + "," + TAG_YEAR + "," + TAG_MONTH +
                                                    "," + TAG_DAY + "," + TAG_DAY_WEEK + "," + TAG_HOUR + "," + TAG_MINUTE +
                                                    "," + TAG_SECOND + "," + TAG_INDEX;

        public const string TAG_DESCRIPTIONS    = "file name,file extension,year,month,day,day of the week,hour,minute,second,index";

        public static AppInfo.AppInfo ApplicationInfo
        {
            get { return MainClass.appInfo; }
        }

        public static Assembly ThisExe
        {
            get { return MainClass.thisExe; }
        }

        public static bool SafeMode
        {
            get
            {
                return MainClass.safeMode;
            }
        }

        public static bool Trial
        {
            get
            {
                return MainClass.trial;
            }
        }

        public static AppInfo.RegSettings RegSettings
        {
            get
            {
                return MainClass.regSettings;
            }
        }

        public static CommandInterface.Settings Settings
        {
            get
            {
                return MainClass.settings;
            }
        }

        public static CommonSettings CommonSettings
        {
            get
            {
                return MainClass.commonSettings;
            }
        }

        public static bool GlobalSettings
        {
            get
            {
                return MainClass.globalSettings;
            }
        }
        
        public static Languages.Language Language
        {
            get
            {
                return MainClass.language;
            }
        }

        private static DBService dbService;

        public static ImagingShop.Services.DBService DBService
        {
            get
            {
                return dbService;
            }
        }

        public static CommandInterface.Msg Msg
        {
            get
            {
                return MainClass.msg;
            }
        }

        public static string TempDirectory
        {
            get
            {
                return MainClass.tempDirectory;
            }
        }

        public static Icon Icon
        {
            get
            {
                // Creates a new Icon from the embedded App.ico on every get, so each caller gets
                // its own instance.
                return new Icon(typeof(ImagingShop.MainClass), "App.ico");
            }
        }

        private static AppInfo.AppInfo appInfo = new AppInfo.AppInfo();
        private static MainForm mainForm = null;

        private static AppInfo.RegSettings regSettings = new AppInfo.RegSettings();

        private static CommandInterface.Settings settings = new CommandInterface.Settings();
        private static CommonSettings commonSettings = new CommonSettings();
        /// <summary>
        /// Passed to every appInfo read and write so that all of them use the same scope; Main sets
        /// it from GetGlobalSettings, and /globalsettings can replace it.
        /// </summary>
        private static bool globalSettings = false;

        private static Languages.Language language = new Languages.Language();

        /// <summary>
        /// Built with a fresh Language so Msg can be used before the language file is loaded; Main
        /// replaces it afterwards.
        /// </summary>
        private static CommandInterface.Msg msg = new CommandInterface.Msg(new Languages.Language());

        private static bool safeMode = false;
        /// <summary>
        /// Starts true and is set in Main from the serial check and the validation dialog.
        /// </summary>
        private static bool trial = true;

        private static string tempDirectory = "";

        /// <summary>
        /// Returns true while in trial mode, after showing the translated warning if showMessage is
        /// set; returns false otherwise.
        /// </summary>
        public static bool CheckTrial(bool showMessage)
        {
            if (MainClass.trial)
            {
                if (showMessage)
                {
                    MainClass.msg.Show("Main", MainClass.language.Translate(TRIAL_MESSAGE, "Common"), MsgType.Warning);
                }

                return true;
            }

            return false;
        }

		private static void AppDomainOnUnhandledException(object obj, UnhandledExceptionEventArgs ueea)
		{
			ShowFeedback((Exception)ueea.ExceptionObject);
		}

		private static void ApplicationOnThreadException(object obj, ThreadExceptionEventArgs teea)
		{
			ShowFeedback(teea.Exception);
		}

        /// <summary>
        /// Choosing Abort in the feedback dialog ends the application. If the dialog itself fails,
        /// a message box is shown instead and the exception raised by the dialog is written to
        /// error.log beside the executable, overwriting any earlier file.
        /// </summary>
        private static void ShowFeedback(Exception exception)
        {
            try
            {
                ImagingShop.Dialogs.FeedbackDialog feedback = new ImagingShop.Dialogs.FeedbackDialog(exception.Message + "\n" + exception.StackTrace);

                if (feedback.ShowDialog() == DialogResult.Abort)
                {
                    Application.ExitThread();
                    Application.Exit();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(exception.Message + "\n\nFull error record will be saved to 'error.log'.\n" +
                    "Make sure that all components have been installed properly.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                using (StreamWriter sw = new StreamWriter(Application.StartupPath + "\\error.log", false, Encoding.UTF8))
                {
                    sw.Write(e.Message + "\n" + e.StackTrace);
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Receives the arguments of a later launch. They are ignored until the main form exists;
        /// after that they run in this instance and its window is activated.
        /// </summary>
        private static void OnOtherInstance(string[] args)
        {
            if (mainForm == null)
                return;

            mainForm.RunParams(args);
            mainForm.Activate();
        }

		[STAThread]
		private static void Main(string[] args)
		{
            // exceptions handling
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(MainClass.AppDomainOnUnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(MainClass.ApplicationOnThreadException);

            // File and folder names given relative to the current folder are made full before they
            // are used or handed to a running instance; switches stay as they are.
            for (int i = 0; i < args.Length; i++)
                if (File.Exists(args[i]) || Directory.Exists(args[i]))
                    args[i] = Path.GetFullPath(args[i]);

            // enable visual styles
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

#region run elevated
            // The first-run file in the user's roaming application data holds one command line per
            // line. If the process is elevated, each line is run and the file is deleted. If not,
            // the program starts itself again with the runas verb, which asks Windows for
            // elevation, and this instance returns whether or not that start succeeded.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ImagingShop\\" + MainClass.FILE_FIRSTRUN;
            if (File.Exists(path))
            {
                bool isElevated = new VistaElevationService().IsElevated;
                if (isElevated)
                {
                    using (StreamReader reader = new StreamReader(path, Encoding.Default))
                    {
                        string line = string.Empty;
                        bool exit = false;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Splitting on spaces means an argument here cannot contain one;
                            // /addextension and /appfeedback turn underscores back into spaces.
                            string[] p = line.Split(' ');
                            RunParams(p, out exit);
                        }

                        reader.Close();
                    }

                    // remove
                    File.Delete(path);
                }
                else
                {
                    Process p = new Process();
                    p.StartInfo.FileName = Application.ExecutablePath;
                    p.StartInfo.Verb = "runas";
                    try
                    {
                        p.Start();
                    }
                    catch { }

                    return;
                }
            }
#endregion

            // read global settings
            MainClass.globalSettings = MainClass.appInfo.GetGlobalSettings();

            // read program settings
            MainClass.settings.Load(MainClass.appInfo.GetApplicationDataPath(MainClass.globalSettings) + FILE_SETTINGS);
            MainClass.commonSettings.Load();

            // get program language
            string languageName = "";
            MainClass.appInfo.GetApplicationLanguage(ref languageName, ref MainClass.regSettings.appLanguage, MainClass.globalSettings);
            // Nothing stored yet (first start): the default language.
            if (MainClass.regSettings.appLanguage.Length == 0)
                MainClass.regSettings.appLanguage = AppInfo.RegSettings.DEFAULT_LANGUAGE;
            MainClass.appInfo.GetTrayIcon(ref MainClass.regSettings.trayIcon, MainClass.globalSettings);

            // load language file
            string filename = Application.StartupPath + "\\Languages\\" + MainClass.LANGUAGE_PREFIX + MainClass.regSettings.appLanguage + ".xml";
            MainClass.language.Load(filename);
            // Rebuilt so that messages use the language just loaded.
            MainClass.msg = new CommandInterface.Msg(MainClass.language);

            // temporary directory
            MainClass.tempDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ImagingShop\\" + SUBDIRECTORY_TEMP;

            // check command line parameters
            if (args.Length != 0)
            {
                bool exit = false;

                // run startup commands
                RunParams(args, out exit);

                if (exit)
                    return;
            }

			// validate serial number
			string serialNumber = MainClass.appInfo.GetSerialNumber(false, MainClass.globalSettings);
			ValidationService validationService = new ValidationService();
			bool valid = validationService.ValidateKey(serialNumber);
			validationService = null;

			// check if in trial mode
			MainClass.trial = !valid;
			// Without a valid key, the dialog decides. OK with Trial false means a serial was
			// entered, and it is kept for saving at exit. If the dialog is not accepted, valid
			// stays false, so no main form is created and nothing is saved.
			if (MainClass.trial)
			{
				ValidationDialog validationDlg = new ValidationDialog(30); // 30 days

				valid = (validationDlg.ShowDialog() == DialogResult.OK);
				MainClass.trial = validationDlg.Trial;

				if (valid && !MainClass.trial)
					serialNumber = validationDlg.Serial;

				validationDlg.Dispose();
			}

            if (valid)
            {
                bool showBalloon = true;

                // showBalloon ends up false only when command-line arguments were given and safe
                // mode is on.
                if ((args == null) || (args.Length == 0))
                    showBalloon = true;
                else
                {
                    if (MainClass.safeMode)
                        showBalloon = false;
                }

                // The database service lives for the whole message loop and is finalized only
                // after the main window closes.
                dbService = new DBService();
                dbService.InitializeService();

                // create main form
                MainClass.mainForm = new MainForm(showBalloon);

                // run existing instance if present
                OtherInstanceCallback callback = new OtherInstanceCallback(OnOtherInstance);
                // The per-user application data path, with backslashes turned into underscores,
                // identifies the instance.
                string appIdentification = Application.UserAppDataPath.Replace("\\", "_");

                // True means another instance took the arguments; this one returns without running
                // the form or saving anything.
                if (AppInfo.InitialInstanceActivator.Activate(MainClass.mainForm, appIdentification, callback, args))
                    return;

                // automatic update
                UpdatePeriod period = commonSettings.UpdatePeriod;
                // Skipped on the first run and when set to Never. For example, EveryWeek with the
                // last update 8 days ago gives TotalDays 8 > 7, so the check runs and LastUpdate
                // becomes now; at exactly 7 days it does not run.
                if (!commonSettings.FirstRun && !period.Equals(UpdatePeriod.Never))
                {
                    TimeSpan span = DateTime.Now.Subtract(commonSettings.LastUpdate);

                    if (period.Equals(UpdatePeriod.EveryStart) ||
                        (period.Equals(UpdatePeriod.EveryDay) && span.TotalDays > 1) ||
                        (period.Equals(UpdatePeriod.EveryWeek) && span.TotalDays > 7) ||
                        (period.Equals(UpdatePeriod.EveryMonth) && span.TotalDays > 30) ||
                        (period.Equals(UpdatePeriod.EveryYear) && span.TotalDays > 365))
                    {
                        UpdateService updateService = new UpdateService();
                        updateService.CheckDownloadUpdate(true);
                        updateService = null;

                        commonSettings.LastUpdate = DateTime.Now;
                    }
                }

                // Arguments are passed to the main form before the message loop starts.
                MainClass.mainForm.RunParams(args);
                Application.Run(MainClass.mainForm);

                // Runs once the main window has closed: first the database, then common and
                // program settings, then the registration values.
                dbService.FinalizeService();
                dbService.Dispose();

                // save program settings
                MainClass.commonSettings.Save();
                MainClass.settings.Save(MainClass.appInfo.GetApplicationDataPath(MainClass.globalSettings) + FILE_SETTINGS);

                // save registration settings
                MainClass.appInfo.SetApplicationLanguage(Application.StartupPath + PATH_LANGUAGES, MainClass.regSettings.appLanguage, MainClass.globalSettings);
                MainClass.appInfo.SetTrayIcon(MainClass.regSettings.trayIcon, MainClass.globalSettings);
                MainClass.appInfo.SetApplicationPath(Path.Combine(Application.StartupPath, Path.GetFileName(Application.ExecutablePath)), MainClass.globalSettings);

                // serialNumber is null when no serial was read and none was entered, and in that
                // case nothing is stored.
                if (serialNumber != null)
                    MainClass.appInfo.SetSerialNumber(serialNumber, MainClass.globalSettings);
            }
		}

        /// <summary>
        /// Handles the switch in args[0], so args must hold at least one element; Main and the
        /// first-run loop both ensure this. exit tells Main to stop, and unknown switches are
        /// ignored.
        /// </summary>
        private static void RunParams(string[] args, out bool exit)
        {
            exit = false;

            switch (args[0])
            {
                // add extension to Registry
                case "/addextension":

                    // Needs exactly an extension and a description; otherwise nothing is done and
                    // exit stays false.
                    if (args.Length != 3)
                        break;

                    MainClass.appInfo.AddExtension(Application.StartupPath + PATH_LANGUAGES, args[1], 0,
                        Path.Combine(Application.StartupPath, Path.GetFileName(Application.ExecutablePath)), args[2].Replace("_", " "),
                        Application.ExecutablePath, Application.StartupPath + "\\Data\\" + ImagingShop.MainClass.FILE_ICON, MainClass.globalSettings);

                    exit = true;
                    break;

                // remove extension from Registry
                case "/removeextension":
                    
                    MainClass.appInfo.RemoveExtension();

                    // delete all used files
                    try
                    {
                        // Deletes the database and temporary files, then removes the common data
                        // folder only if it is now empty; any failure during this cleanup is
                        // ignored.
                        string commonDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ImagingShop\\";

                        DBService dbService = new DBService();
                        dbService.DeleteDatabase();
                        dbService.Dispose();
                        dbService = null;

                        TempService tempService = new TempService();
                        tempService.ClearTemp(true);
                        tempService = null;

                        if (Directory.Exists(commonDir))
                        {
                            if ((Directory.GetDirectories(commonDir).Length == 0) && (Directory.GetFiles(commonDir).Length == 0))
                            {
                                try
                                {
                                    Directory.Delete(commonDir);
                                }
                                catch { }
                            }
                        }
                    }
                    catch {}

                    exit = true;
                    break;

                // run without plugins
                case "/safe":

                    MainClass.safeMode = true;
                    break;

                // feedback
                case "/appfeedback":
                
                    // Underscores become spaces and each bar becomes a line break in the feedback
                    // text.
                    string message = args[1].Replace('_', ' ').Replace("|", "\r\n");
                    string errors = string.Empty;

                    FeedbackService service = new FeedbackService();
                    service.SendFeedback(message, true, ref errors);
                    service = null;
                    
                    break;

                case "/globalsettings":
                                
                    // bool.Parse accepts True or False in any letter case and throws on any other
                    // text.
                    MainClass.globalSettings = bool.Parse(args[1]);
                    MainClass.appInfo.SetGlobalSettings(MainClass.globalSettings);

                    exit = true;
                    break;

                case "/maketrial":

                    // A value that does not parse is reported, and the 30-day default is kept.
                    int days = 30;

                    if (args.Length > 1)
                    {
                        try
                        {
                            days = int.Parse(args[1]);
                        }
                        catch (Exception e)
                        {
                            MainClass.Msg.Show(null, e);
                        }
                    }

                    if (args.Length > 2)
                    {
                        try
                        {
                            bool forAll = bool.Parse(args[2]);
                        }
                        catch (Exception e)
                        {
                            MainClass.Msg.Show(null, e);
                        }
                    }

                    TrialInfo trialInfo = new TrialInfo();
                    trialInfo.CreateTrialDataFile(days);
                    trialInfo = null;

                    exit = true;
                    break;

                default:
                    break;
            }
        }
	}
}
