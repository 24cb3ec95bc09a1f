/*
 * Declares a delegate that runs a script command, and interfaces for three kinds of object. Tool
 * windows can be shown and hidden and are tied to a menu item. The main form runs the settings
 * wizard and handles parameters. A script provider supplies categories, filter and script menu
 * items, and stops recording.
 */
using System;
using System.Windows.Forms;

namespace ImagingShop.Forms
{
	#region Interfaces

	public delegate void RunScriptDelegate(Commands.ScriptCommand cmdScript);

    #region ToolForm

    public interface IToolForm
    {
        #region properties

        bool Visible { get; set; }

        bool WasShown { get; set; }

        MenuItem MenuItem { get; }
        #endregion properties

        #region methods

        void Show();

        void Hide();

        #endregion methods
    }
    #endregion ToolForm

    public interface IImagingMainForm
    {
        #region methods

        void RunSettingsWizard(object obj, EventArgs ea);

        void RunParams(string[] args);
        #endregion methods
    }

    public interface IFilterScriptProvider
    {
        #region properties

        string[] ScriptCategories { get; }

        WelmeRa.Components.IconMenuItem[] FilterMenuItems { get; }

        Menu.MenuItemCollection ScriptMenuItems { get; }

        #endregion properties
        #region methods

        bool StopRecording();
        #endregion methods
    }
	#endregion Interfaces
}
