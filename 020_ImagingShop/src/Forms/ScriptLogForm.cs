/*
 * Records image commands as a list of cloned commands shown by their text, and turns that list
 * into a ScriptCommand on demand through the Script property. The toolbar only raises
 * StartRecording, StopRecording, RunScript and EditCommand; what recording and running do is left
 * to the subscribers, which feed commands in through AddCommand. Loading replaces the list from an
 * XML file. Saving asks for a name, category and description, writes the file into the script
 * folder under the application data path and then raises ScriptSaved.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;

using ImagingShop.Commands;

namespace ImagingShop.Forms
{
	/// <summary>
	/// View > Script Log: the recorder of filter scripts. It lists the commands recorded so far and
	/// starts or stops recording, runs, edits, loads, saves and clears the script.
	/// </summary>
	public sealed class ScriptLogForm : ToolForm
	{
		private const string SCRIPT_EXTENSION = ".xml";

		/// <summary>
		/// Only used for the category names offered in the save dialog.
		/// </summary>
		private IFilterScriptProvider	filterScriptProvider;

		private ToolBar					toolBar;
		private ToolBarButton			tbbStart;
		private ToolBarButton			tbbStop;
		private ToolBarButton			tbbRun;
		private ToolBarButton			tbbLoad;
		private ToolBarButton			tbbSave;
		private ToolBarButton			tbbClear;
		private ListBox					lbCommands;

		public event EventHandler StartRecording;
		public event EventHandler StopRecording;
		public event RunScriptDelegate RunScript;
		public event EditCommandDelegate EditCommand;
		public event EventHandler ScriptSaved;

		public ScriptLogForm(MenuItem menuItem, IFilterScriptProvider filterScriptProvider, ImageList menuImageList) : base(menuItem, true)
		{
			this.filterScriptProvider = filterScriptProvider;

			this.Name = "ScriptLogForm";
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(220, 260);

			this.tbbStart = new ToolBarButton();
			// The enum value doubles as the index into the shared menu image list; Run has no
			// image and is shown by its text instead.
			this.tbbStart.ImageIndex = (int)MenuItems.ScriptStartRecording;
			this.tbbStop = new ToolBarButton();
			this.tbbStop.ImageIndex = (int)MenuItems.ScriptStopRecording;
			this.tbbRun = new ToolBarButton();
			this.tbbLoad = new ToolBarButton();
			this.tbbLoad.ImageIndex = (int)MenuItems.ScriptLoadScript;
			this.tbbSave = new ToolBarButton();
			this.tbbSave.ImageIndex = (int)MenuItems.ScriptSaveScript;
			this.tbbClear = new ToolBarButton();
			this.tbbClear.ImageIndex = (int)MenuItems.ScriptClearLog;

			this.toolBar = new ToolBar();
			this.toolBar.Appearance = ToolBarAppearance.Flat;
			this.toolBar.ImageList = menuImageList;
			this.toolBar.Buttons.AddRange(new ToolBarButton[] { this.tbbStart, this.tbbStop, this.tbbRun, this.tbbLoad, this.tbbSave, this.tbbClear });
			this.toolBar.ButtonClick += new ToolBarButtonClickEventHandler(ToolBarOnButtonClick);

			this.lbCommands = new ListBox();
			this.lbCommands.Dock = DockStyle.Fill;
			this.lbCommands.IntegralHeight = false;
			this.lbCommands.DoubleClick += new EventHandler(ListBoxOnDoubleClick);

			// The toolbar is added after the fill-docked list, so docking places it along the top
			// first and the list takes the rest.
			this.Controls.Add(this.lbCommands);
			this.Controls.Add(this.toolBar);

			this.transparentFrm.SetTransparency();

			Translate();
		}

		public void Translate()
		{
			this.Text = MainClass.Language.Translate("Script Log", this.Name);
			this.tbbStart.ToolTipText = MainClass.Language.Translate("Start Recording", this.Name);
			this.tbbStop.ToolTipText = MainClass.Language.Translate("Stop Recording", this.Name);
			this.tbbRun.Text = MainClass.Language.Translate("Run", this.Name);
			this.tbbRun.ToolTipText = MainClass.Language.Translate("Run Script", this.Name);
			this.tbbLoad.ToolTipText = MainClass.Language.Translate("Load Script", this.Name);
			this.tbbSave.ToolTipText = MainClass.Language.Translate("Save Script", this.Name);
			this.tbbClear.ToolTipText = MainClass.Language.Translate("Clear Script Log", this.Name);
		}

		/// <summary>
		/// Appends a recorded command; a copy is kept, so later changes of the command do not reach
		/// the script.
		/// </summary>
		public void AddCommand(ImageCommandSingle cmdImage)
		{
			this.lbCommands.Items.Add(new ListBoxItem(cmdImage.Text, cmdImage.Clone()));
		}

		/// <summary>
		/// Builds a new ScriptCommand on each read, in the current list order, holding the stored
		/// command objects themselves.
		/// </summary>
		public ScriptCommand Script
		{
			get
			{
				ArrayList commands = new ArrayList();
				foreach (ListBoxItem item in this.lbCommands.Items)
					commands.Add(item.Tag);

				// Every Tag must be an ICommand, or building the typed array throws.
				return new ScriptCommand((ICommand[])commands.ToArray(typeof(ICommand)));
			}
		}

		public void LoadScript(object obj, EventArgs ea)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = MainClass.Language.Translate("Scripts", this.Name) + " (*" + SCRIPT_EXTENSION + ")|*" + SCRIPT_EXTENSION;
				dlg.InitialDirectory = ScriptDirectory;
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				try
				{
					ScriptCommand script = new ScriptCommand();
					// The file is read before the list is cleared, so a file that fails to load
					// leaves the current commands in place.
					script.Load(dlg.FileName);

					this.lbCommands.Items.Clear();
					foreach (ICommand cmd in script.Commands)
						this.lbCommands.Items.Add(new ListBoxItem(((ImageCommand)cmd).Text, cmd));
				}
				catch (Exception e)
				{
					// The error is shown to the user and not passed on to the caller.
					MainClass.Msg.Show(this, e);
				}
			}
		}

		/// <summary>
		/// Saves the commands as a script of the Run Script menu: a name, a category (an existing
		/// one or a new one) and a description are asked for.
		/// </summary>
		public void SaveScript(object obj, EventArgs ea)
		{
			// An empty log is never saved, and no dialog is shown.
			if (this.lbCommands.Items.Count == 0)
				return;

			ScriptCommand script = this.Script;
			if (!AskScriptInfo(script))
				return;

			try
			{
				Directory.CreateDirectory(ScriptDirectory);
				// The script name is turned into a file name, e.g. "Blur: soft" becomes "Blur_
				// soft.xml".
				script.Save(ScriptDirectory + MakeFileName(script.Name) + SCRIPT_EXTENSION);
			}
			catch (Exception e)
			{
				MainClass.Msg.Show(this, e);
				// On failure ScriptSaved is not raised, so subscribers only hear of files that
				// were written.
				return;
			}

			if (this.ScriptSaved != null)
				this.ScriptSaved(this, EventArgs.Empty);
		}

		public void ClearScript(object obj, EventArgs ea)
		{
			this.lbCommands.Items.Clear();
		}

		private static string ScriptDirectory
		{
			get
			{
				return MainClass.ApplicationInfo.GetApplicationDataPath(MainClass.GlobalSettings) + MainClass.PATH_SCRIPTS;
			}
		}

		/// <summary>
		/// Replaces each character the file system forbids in file names with an underscore; the
		/// name is not shortened or checked further.
		/// </summary>
		private static string MakeFileName(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return name;
		}

		/// <summary>
		/// Builds the dialog in code. It returns false when cancelled or when the name is blank
		/// after trimming, and writes into the script only on success.
		/// </summary>
		private bool AskScriptInfo(ScriptCommand script)
		{
			using (Form dlg = new Form())
			{
				dlg.Name = "SaveScriptDialog";
				dlg.Text = MainClass.Language.Translate("Save Script", this.Name);
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.MaximizeBox = dlg.MinimizeBox = dlg.ShowInTaskbar = false;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.ClientSize = new Size(296, 128);

				TextBox tbName = new TextBox();
				ComboBox cbCategory = new ComboBox();
				TextBox tbDescription = new TextBox();
				string[] labels = { "Name:", "Category:", "Description:" };
				Control[] fields = { tbName, cbCategory, tbDescription };
				for (int i = 0; i < fields.Length; i++)
				{
					Label label = new Label();
					label.Text = MainClass.Language.Translate(labels[i], this.Name);
					// Rows are 28 pixels apart and each label sits 4 pixels lower than its field,
					// e.g. the third row has its label at 68 and its field at 64.
					label.Bounds = new Rectangle(8, 12 + i * 28, 80, 20);
					fields[i].Bounds = new Rectangle(88, 8 + i * 28, 200, 20);
					dlg.Controls.Add(label);
					dlg.Controls.Add(fields[i]);
				}
				// The combo box keeps its default editable style, so a category can be picked from
				// the list or typed as a new one.
				cbCategory.Items.AddRange(this.filterScriptProvider.ScriptCategories);

				Button bOK = new Button();
				bOK.Text = MainClass.Language.Translate("OK", "Common");
				bOK.DialogResult = DialogResult.OK;
				bOK.Bounds = new Rectangle(128, 96, 76, 24);
				Button bCancel = new Button();
				bCancel.Text = MainClass.Language.Translate("Cancel", "Common");
				bCancel.DialogResult = DialogResult.Cancel;
				bCancel.Bounds = new Rectangle(212, 96, 76, 24);
				dlg.Controls.Add(bOK);
				dlg.Controls.Add(bCancel);
				// Enter and Escape close the dialog through these buttons.
				dlg.AcceptButton = bOK;
				dlg.CancelButton = bCancel;

				if ((dlg.ShowDialog(this) != DialogResult.OK) || (tbName.Text.Trim().Length == 0))
					return false;

				script.Name = tbName.Text.Trim();
				// The category may be left empty; only the name is required.
				script.Category = cbCategory.Text.Trim();
				script.Description = tbDescription.Text;
				return true;
			}
		}

		private void ToolBarOnButtonClick(object obj, ToolBarButtonClickEventArgs ea)
		{
			if (ea.Button == this.tbbStart)
			{
				if (this.StartRecording != null)
					this.StartRecording(this, EventArgs.Empty);
			}
			else if (ea.Button == this.tbbStop)
			{
				if (this.StopRecording != null)
					this.StopRecording(this, EventArgs.Empty);
			}
			else if (ea.Button == this.tbbRun)
			{
				// Run is ignored while the log is empty.
				if ((this.lbCommands.Items.Count > 0) && (this.RunScript != null))
					this.RunScript(this.Script);
			}
			else if (ea.Button == this.tbbLoad)
				LoadScript(this, EventArgs.Empty);
			else if (ea.Button == this.tbbSave)
				SaveScript(this, EventArgs.Empty);
			else if (ea.Button == this.tbbClear)
				ClearScript(this, EventArgs.Empty);
		}

		private void ListBoxOnDoubleClick(object obj, EventArgs ea)
		{
			ListBoxItem item = this.lbCommands.SelectedItem as ListBoxItem;
			// The editor receives the stored command itself, not a copy.
			if ((item != null) && (this.EditCommand != null))
				this.EditCommand((ImageCommand)item.Tag);
		}
	}
}
