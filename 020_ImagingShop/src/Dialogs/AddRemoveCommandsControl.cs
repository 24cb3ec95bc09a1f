/*
 * Dialog page that builds an ordered list of commands for a script. The add buttons open the
 * command tree through ChooseCommand, and image commands are then set up on the sample picture by
 * EditCommand. Each chosen command sits in the list box as the Tag of a ListBoxItem, and
 * ScriptCommand reads those tags back in list order. UpdateView keeps the buttons in step with the
 * selection, and PerformUpdated raises Updated after adds and removals so the host can recheck
 * IsValid.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using CommandInterface;
using Pictures;
using ViewerControls;
using WelmeRa.Controls;

using ImagingShop.Commands;
using ImagingShop.Controls;
using ImagingShop.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Dialog page of the batch processing: the list of commands the script runs on every file.
	/// Commands, filters and scripts are chosen in the command tree and set up on the sample
	/// picture.
	/// </summary>
	public sealed class AddRemoveCommandsControl : UserControl, IDialogControl
	{
		private const int DEFAULT_WIDTH = 400;
		private const int DEFAULT_HEIGHT = 320;
		private const string FILE_ICON = "Dialog.Properties.ico";

		private IFilterScriptProvider filterScriptProvider;
		private Picture picture;

		private ListBox lbCommands;
		private PushButton bAddCommand;
		private PushButton bAddFilter;
		private PushButton bAddScript;
		private PushButton bEdit;
		private PushButton bRemove;
		private PushButton bUp;
		private PushButton bDown;

		private EventHandler updated;

		#region IDialogControl

		public string Caption
		{
			get { return MainClass.Language.Translate("Add or Remove Commands", Name); }
		}

		public int DefaultWidth
		{
			get { return DEFAULT_WIDTH; }
		}

		public int DefaultHeight
		{
			get { return DEFAULT_HEIGHT; }
		}

		public bool AllowResize
		{
			get { return true; }
		}

		public Icon Icon
		{
			get
			{
				SafeLoader loader = new SafeLoader();
				// A new Icon is loaded from the Data folder under the start-up path on each read;
				// ChooseCommand passes it on to the command tree.
				Icon icon = loader.LoadIcon(Application.StartupPath + "\\Data\\" + FILE_ICON);
				loader = null;
				return icon;
			}
		}

		public bool IsValid
		{
			// The page counts as valid once at least one command is listed.
			get { return lbCommands.Items.Count > 0; }
		}

		public event EventHandler Updated
		{
			add { updated += value; }
			remove { updated -= value; }
		}

		public void SaveSettings()
		{
		}

		#endregion

		/// <summary>
		/// The script of the listed commands in their order.
		/// </summary>
		public ScriptCommand ScriptCommand
		{
			get
			{
				// A fresh array is built on each read, in the list's current order, from the
				// ICommand held in each item's Tag.
				ICommand[] commands = new ICommand[lbCommands.Items.Count];
				for(int i = 0; i < commands.Length; i++)
					commands[i] = (ICommand)((ListBoxItem)lbCommands.Items[i]).Tag;
				return new ScriptCommand(commands);
			}
		}

		/// <summary>
		/// The picture is the sample the command settings are previewed on.
		/// </summary>
		public AddRemoveCommandsControl(IFilterScriptProvider filterScriptProvider, Picture picture)
		{
			this.filterScriptProvider = filterScriptProvider;
			this.picture = picture;
			this.Name = "AddRemoveCommandsControl";
			this.Size = new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);

			lbCommands = new ListBox();
			lbCommands.IntegralHeight = false;
			// The list takes the width left of the button column: 400 - 144 = 256 pixels from x =
			// 8, leaving 8 pixels before the buttons at x = 272.
			lbCommands.Bounds = new Rectangle(8, 8, DEFAULT_WIDTH - 144, DEFAULT_HEIGHT - 16);
			lbCommands.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbCommands.Parent = this;

			int y = 8;
			bAddCommand = CreateButton("Add Command...", ref y);
			bAddFilter = CreateButton("Add Filter...", ref y);
			bAddScript = CreateButton("Add Script...", ref y);
			// The extra 8 pixels split the buttons into groups, with tops at 8, 36, 64, then 100,
			// 128, then 164, 192.
			y += 8;
			bEdit = CreateButton("Edit...", ref y);
			bRemove = CreateButton("Remove", ref y);
			y += 8;
			bUp = CreateButton("Move Up", ref y);
			bDown = CreateButton("Move Down", ref y);

			MainClass.Language.Translate(this, Name);

			bAddCommand.Click += new EventHandler(ButtonAddCommandOnClick);
			bAddFilter.Click += new EventHandler(ButtonAddFilterOnClick);
			bAddScript.Click += new EventHandler(ButtonAddScriptOnClick);
			bEdit.Click += new EventHandler(ButtonEditOnClick);
			bRemove.Click += new EventHandler(ButtonRemoveOnClick);
			bUp.Click += new EventHandler(ButtonUpOnClick);
			bDown.Click += new EventHandler(ButtonDownOnClick);
			lbCommands.SelectedIndexChanged += new EventHandler(UpdateView);
			lbCommands.DoubleClick += new EventHandler(ButtonEditOnClick);

			UpdateView(this, EventArgs.Empty);
		}

		private PushButton CreateButton(string text, ref int y)
		{
			Panel panel = new Panel();
			// Each button fills a 120 by 24 panel anchored top-right, so the column follows the
			// right edge when the page is resized; y moves on 28 pixels per button.
			panel.Bounds = new Rectangle(DEFAULT_WIDTH - 128, y, 120, 24);
			panel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			panel.Parent = this;
			PushButton button = new PushButton(text);
			button.Dock = DockStyle.Fill;
			button.Parent = panel;
			y += 28;
			return button;
		}

		/// <summary>
		/// Lets the user choose in the command tree; null when cancelled.
		/// </summary>
		private ICommand ChooseCommand(CommandType type)
		{
			CommandTreeControl tree = new CommandTreeControl(filterScriptProvider, Icon, type);
			ControlDialog dlg = new ControlDialog(tree);
			ICommand cmd = null;
			// The choice is read while the dialog closes: under Mono the tree has lost its selected
			// node once ShowDialog returns.
			dlg.Closing += delegate(object obj, System.ComponentModel.CancelEventArgs cea)
			{
				if(!cea.Cancel && dlg.DialogResult == DialogResult.OK)
					cmd = tree.Command;
			};
			// A result other than OK drops any command the closing handler has read.
			if(dlg.ShowDialog() != DialogResult.OK)
				cmd = null;
			dlg.Dispose();
			return cmd;
		}

		/// <summary>
		/// Sets up an image command on the sample picture; false when the user cancels.
		/// </summary>
		private bool EditCommand(ICommand cmd)
		{
			// Only image commands have settings to edit; any other command is accepted as it is.
			if(!(cmd is ImageCommand))
				return true;
			ImageCommandEditor editor = new ImageCommandEditor();
			// With no sample picture the editor gets null instead of a one-element array.
			Picture[] pictures = (picture == null) ? null : new Picture[] { picture };
			return editor.EditCommand((ImageCommand)cmd, pictures, null, Rectangle.Empty, null);
		}

		private void AddCommand(CommandType type)
		{
			ICommand cmd = ChooseCommand(type);
			if(cmd == null)
				return;
			if(cmd is ScriptCommand)
			{
				// the steps of a script are added one by one
				ScriptCommand script = (ScriptCommand)cmd;
				if(script.Commands != null)
				{
					foreach(ICommand step in script.Commands)
						lbCommands.Items.Add(new ListBoxItem(step.Text, step));
				}
			}
			else
			{
				// The clone is edited and listed, not the instance the tree returned.
				if(cmd is ImageCommand)
					cmd = (ICommand)((ImageCommand)cmd).Clone();
				// Cancelling the editor leaves the list and the selection unchanged and raises no
				// Updated.
				if(!EditCommand(cmd))
					return;
				lbCommands.Items.Add(new ListBoxItem(cmd.Text, cmd));
			}
			// The last added item is selected, which for a script is its last step.
			lbCommands.SelectedIndex = lbCommands.Items.Count - 1;
			PerformUpdated();
		}

		private void ButtonAddCommandOnClick(object obj, EventArgs ea)
		{
			AddCommand(CommandType.Image);
		}

		private void ButtonAddFilterOnClick(object obj, EventArgs ea)
		{
			AddCommand(CommandType.Filter);
		}

		private void ButtonAddScriptOnClick(object obj, EventArgs ea)
		{
			AddCommand(CommandType.Script);
		}

		private void ButtonEditOnClick(object obj, EventArgs ea)
		{
			ListBoxItem item = lbCommands.SelectedItem as ListBoxItem;
			if(item == null)
				return;
			ICommand cmd = (ICommand)item.Tag;
			if(EditCommand(cmd))
			{
				item.Name = cmd.Text;
				// Putting the item back at its index makes the list show the new name.
				lbCommands.Items[lbCommands.SelectedIndex] = item;
			}
		}

		private void ButtonRemoveOnClick(object obj, EventArgs ea)
		{
			int index = lbCommands.SelectedIndex;
			if(index < 0)
				return;
			lbCommands.Items.RemoveAt(index);
			if(lbCommands.Items.Count > 0)
				lbCommands.SelectedIndex = Math.Min(index, lbCommands.Items.Count - 1);
			PerformUpdated();
			// Called directly so the buttons are refreshed also when the list is now empty.
			UpdateView(this, EventArgs.Empty);
		}

		private void ButtonUpOnClick(object obj, EventArgs ea)
		{
			MoveSelected(-1);
		}

		private void ButtonDownOnClick(object obj, EventArgs ea)
		{
			MoveSelected(1);
		}

		private void MoveSelected(int step)
		{
			int index = lbCommands.SelectedIndex;
			int target = index + step;
			// Moves outside the list are ignored: Move Up on index 0 gives target -1 and returns.
			if(index < 0 || target < 0 || target >= lbCommands.Items.Count)
				return;
			object item = lbCommands.Items[index];
			lbCommands.Items.RemoveAt(index);
			lbCommands.Items.Insert(target, item);
			lbCommands.SelectedIndex = target;
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			int index = lbCommands.SelectedIndex;
			// Edit is enabled only for image commands, the only ones EditCommand can set up.
			bEdit.Enabled = index >= 0 && ((ListBoxItem)lbCommands.SelectedItem).Tag is ImageCommand;
			bRemove.Enabled = index >= 0;
			bUp.Enabled = index > 0;
			bDown.Enabled = index >= 0 && index < lbCommands.Items.Count - 1;
			// Filters and scripts can be chosen only when a provider was given to the constructor.
			bAddFilter.Enabled = filterScriptProvider != null;
			bAddScript.Enabled = filterScriptProvider != null;
		}

		private void PerformUpdated()
		{
			if(updated != null)
				updated(this, EventArgs.Empty);
		}
	}
}
