/*
 * Builds the Script menu and turns its clicks into calls on the supplied IMenuScriptCmds (repeat
 * the last action, run a script) or into events raised for subscribers (start and stop recording,
 * load, save, clear). The constructor adds a fixed list of items, keeps Run Script in miRunScript,
 * stores the top menu in the base class field, then calls CreateScriptMenu. CreateScriptMenu
 * rebuilds the Run Script submenu from the .xml files in the scripts folder, with one submenu per
 * category. Each script item carries its loaded ScriptCommand in Tag, which MenuScriptRunScript
 * reads back when the item is clicked.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

using WelmeRa.Components;

using ImagingShop.Commands;
using System.Runtime.CompilerServices;

namespace ImagingShop.Forms
{
    /// <summary>
    /// Base for classes that build a menu; MenuItemProvider leaves menuItem null, so a subclass
    /// must assign it in its constructor before MenuItem is read.
    /// </summary>
    public abstract class MenuItemProvider
    {
        /// <summary>
        /// Assigned by the subclass and exposed read-only through MenuItem.
        /// </summary>
        protected IconMenuItem menuItem;

        public IconMenuItem MenuItem
        {
            get
            {
                return this.menuItem;
            }
        }

        protected MenuItemProvider()
        {
        }
    }

    public sealed class MenuScript : MenuItemProvider
    {
        /// <summary>
        /// CreateScriptMenu lists only files matching *.xml in the scripts folder.
        /// </summary>
        private const string SCRIPT_EXTENSION = ".xml";

        /// <summary>
        /// Private delegates behind the public events below; the click handlers invoke each one
        /// only when at least one handler is attached.
        /// </summary>
        private event EventHandler StartRecordingEvent;
        private event EventHandler StopRecordingEvent;
        private event EventHandler LoadScriptEvent;
        private event EventHandler SaveScriptEvent;
        private event EventHandler ClearScriptEvent;

        /// <summary>
        /// Receives repeat and run-script requests, and UpdateView asks it whether Run Last Command
        /// may be enabled.
        /// </summary>
        private IMenuScriptCmds menuScriptCmds;

        /// <summary>
        /// Parent of the category submenus; CreateScriptMenu clears and refills it and disables it
        /// when no script file exists.
        /// </summary>
        private IconMenuItem miRunScript;

        public string[] ScriptCategories
        {
            get
            {
                // Returns the category captions in the order they were added, or an empty array
                // when Run Script is disabled or has no submenus. The result reflects only the
                // last CreateScriptMenu call.
                if (this.miRunScript.Enabled && (this.miRunScript.MenuItems.Count > 0))
                {
                    ArrayList scriptCategories = new ArrayList();
                    foreach (MenuItem item in this.miRunScript.MenuItems)
                    {
                        scriptCategories.Add(item.Text);
                    }

                    return (string[])scriptCategories.ToArray(typeof(string));
                }

                return new string[] {};
            }
        }

        public MenuItem.MenuItemCollection ScriptMenuItems
        {
            get
            {
                return this.miRunScript.MenuItems;
            }
        }

        public event EventHandler StartRecording
        {
            // Synchronized makes add and remove lock the instance, so two threads subscribing at
            // once cannot lose a handler; every event below uses the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                StartRecordingEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                StartRecordingEvent -= value;
            }
        }

        public event EventHandler StopRecording
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                StopRecordingEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                StopRecordingEvent -= value;
            }
        }

        public event EventHandler LoadScript
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                LoadScriptEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                LoadScriptEvent -= value;
            }
        }

        public event EventHandler SaveScript
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                SaveScriptEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                SaveScriptEvent -= value;
            }
        }

        public event EventHandler ClearScript
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ClearScriptEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ClearScriptEvent -= value;
            }
        }

        /// <summary>
        /// The order of the Add calls matters: UpdateView addresses Run Last Command as index 0 of
        /// the top menu, so inserting an item before it would change which item gets enabled.
        /// </summary>
        public MenuScript(bool[] defaultItems, IMenuScriptCmds menuScriptCmds) : base()
        {
            this.menuScriptCmds = menuScriptCmds;

            // 'Script' menu
            IconMenuItem miScriptMenu = new IconMenuItem("Script");

            // 'Run Last Command'
            miScriptMenu.MenuItems.Add(new IconMenuItem("&Run Last Command", -1, "Repat last action again", new EventHandler(this.MenuScriptRunLastCommand), Shortcut.F8));

            miScriptMenu.MenuItems.Add(new IconMenuItem("-"));

            // 'Run Script' with submenu
            this.miRunScript = new IconMenuItem("R&un Script");
            // Kept in a field so that CreateScriptMenu can refill the submenu later without
            // searching the menu.
            miScriptMenu.MenuItems.Add(this.miRunScript);

            miScriptMenu.MenuItems.Add(new IconMenuItem("-"));

            // 'Start Recording'
            miScriptMenu.MenuItems.Add(new IconMenuItem("&Start Recording", 60, "Start script recording", new EventHandler(this.MenuScriptStartRecording), Shortcut.F6));

            // 'Stop Recording'
            miScriptMenu.MenuItems.Add(new IconMenuItem("S&top Recording", 61, "Stop script recording", new EventHandler(this.MenuScriptStopRecording), Shortcut.F7));

            miScriptMenu.MenuItems.Add(new IconMenuItem("-"));

            // 'Load Script'
            miScriptMenu.MenuItems.Add(new IconMenuItem("&Load Script...", 62, "Load script file into script log", new EventHandler(this.MenuScriptLoad)));

            // 'Save Script'
            miScriptMenu.MenuItems.Add(new IconMenuItem("&Save Script...", 63, "Save recorded script into file", new EventHandler(this.MenuScriptSave)));

            // 'Clear Script'
            miScriptMenu.MenuItems.Add(new IconMenuItem("&Clear Script Log", 64, "Remove all actions from script log", new EventHandler(this.MenuScriptClear)));

            // The caller reaches this top menu through the base class's MenuItem property.
            this.menuItem = miScriptMenu;

            // create script submenu items
            this.CreateScriptMenu();
        }

        public void UpdateView()
        {
            // Index 0 is Run Last Command, the first item the constructor adds; it is enabled only
            // while CanRepeatAction is true.
            this.menuItem.MenuItems[0].Enabled = this.menuScriptCmds.CanRepeatAction;
        }

        /// <summary>
        /// Public so it can be called again after script files change; each call starts from an
        /// empty submenu.
        /// </summary>
        public void CreateScriptMenu()
        {
            this.miRunScript.MenuItems.Clear();

            // read script files
            string scriptPath = MainClass.ApplicationInfo.GetApplicationDataPath(MainClass.GlobalSettings) + MainClass.PATH_SCRIPTS;
            // A missing folder, or one with no .xml files, leaves Run Script disabled and empty,
            // so ScriptCategories then returns an empty array.
            if (!Directory.Exists(scriptPath))
            {
                this.miRunScript.Enabled = false;
                return;
            }

            string[] scriptFilenames = Directory.GetFiles(scriptPath, '*' + SCRIPT_EXTENSION);
            if (scriptFilenames.Length == 0)
            {
                this.miRunScript.Enabled = false;
                return;
            }

            this.miRunScript.Enabled = true;

            // Sorting the full paths orders scripts by file name within the folder. That order
            // decides both the order in which categories first appear and the order of scripts
            // inside each category.
            Array.Sort(scriptFilenames);

            // Sorted lower-case names of the categories seen so far. BinarySearch is correct only
            // on a sorted list, which is why the list is sorted again after every Add.
            ArrayList categories = new ArrayList();
            // One handler instance is shared by all script items; the clicked item arrives as the
            // sender.
            EventHandler eventHandler = new EventHandler(this.MenuScriptRunScript);
            foreach (string scriptFilename in scriptFilenames)
            {
                try
                {
                    ScriptCommand scriptCmd = new ScriptCommand();
                    scriptCmd.Load(scriptFilename);

                    IconMenuItem miScript = new IconMenuItem(scriptCmd.Name, -1, scriptCmd.Description, eventHandler);
                    // The loaded command travels with its menu item, so the click handler needs no
                    // lookup.
                    miScript.Tag = scriptCmd;
                    miScript.Translatable = false;

                    // Categories match without regard to case. For example, scripts with Category
                    // "Filters" and "filters" share one submenu, captioned with whichever spelling
                    // was loaded first.
                    string category = scriptCmd.Category.ToLower();

                    // A non-negative index means the category already has a submenu; a negative
                    // value means it is new.
                    int index = categories.BinarySearch(category);
                    if ((index >= 0) && (index < categories.Count))
                    {
                        // The submenu is found by comparing lower-cased captions, because
                        // categories holds sorted names and not menu positions.
                        for (int i = 0; i < this.miRunScript.MenuItems.Count; i++)
                        {
                            string catName = this.miRunScript.MenuItems[i].Text.ToLower();

                            if (catName.Equals(category))
                            {
                                this.miRunScript.MenuItems[i].MenuItems.Add(miScript);
                                break;
                            }
                        }
                    }
                    else
                    {
                        categories.Add(category);
                        categories.Sort();

                        IconMenuItem miCategory = new IconMenuItem(scriptCmd.Category);
                        miCategory.MenuItems.Add(miScript);

                        // Category submenus are appended in order of first appearance, not
                        // alphabetically.
                        this.miRunScript.MenuItems.Add(miCategory);
                    }
                }
                catch
                {
                    // A script file that fails to load gets no menu item and is left as it is.
                }
            }
        }

        private void MenuScriptRunLastCommand(Object obj, EventArgs ea)
        {
            this.menuScriptCmds.RepeatLastAction();
        }

        private void MenuScriptRunScript(Object obj, EventArgs ea)
        {
            // obj is the clicked script item, and its Tag holds the ScriptCommand set in
            // CreateScriptMenu.
            this.menuScriptCmds.DoScriptCommand((ScriptCommand)((IconMenuItem)obj).Tag);
        }

        private void MenuScriptStartRecording(Object obj, EventArgs ea)
        {
            // Raises nothing when no handler is attached; otherwise the menu item's sender and
            // arguments are passed on unchanged.
            if (this.StartRecordingEvent != null)
                this.StartRecordingEvent(obj, ea);
        }

        private void MenuScriptStopRecording(Object obj, EventArgs ea)
        {
            if (this.StopRecordingEvent != null)
                this.StopRecordingEvent(obj, ea);
        }

        private void MenuScriptLoad(Object obj, EventArgs ea)
        {
            if (this.LoadScriptEvent != null)
                this.LoadScriptEvent(obj, ea);
        }

        private void MenuScriptSave(Object obj, EventArgs ea)
        {
            if (this.SaveScriptEvent != null)
                this.SaveScriptEvent(obj, ea);
        }

        private void MenuScriptClear(Object obj, EventArgs ea)
        {
            if (this.ClearScriptEvent != null)
                this.ClearScriptEvent(obj, ea);
        }
    }
}
