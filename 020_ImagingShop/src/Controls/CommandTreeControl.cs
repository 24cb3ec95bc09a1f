/*
 * Dialog body that lists selectable commands in a tree, filled once in the constructor. The
 * entries are either a fixed set of built-in image commands or the filter or script menu items a
 * provider supplies, grouped one level per plugin. Each selectable leaf keeps its command in the
 * node Tag, either an ICommand instance or a Plugin, while group nodes have no Tag. Selecting a
 * node raises Updated and double-clicking raises WantClose, so the host can check IsValid and then
 * read Command and CommandLanguage.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CommandInterface;
using Languages;
using WelmeRa.Components;
using ViewerControls;

using ImagingShop.Dialogs;
using ImagingShop.Forms;
using ImagingShop.Services;

namespace ImagingShop.Controls
{
	public sealed class CommandTreeControl : UserControl, IDialogControl, IDialogControlWantClose
	{
		/// <summary>
		/// Matches the 272 by 272 size set in InitializeComponent.
		/// </summary>
		private const int DEFAULT_WIDTH = 272;
		private const int DEFAULT_HEIGHT = 272;

		private const string PATH_COMMANDSTRIPE = "ImagingShop.Resources.CommandStripe.png";

		private System.Windows.Forms.TreeView tvCommands;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Subscribers of Updated and WantClose are kept in these fields so the private tree
		/// handlers can invoke them.
		/// </summary>
		private EventHandler updatedHandler = null;
		private EventHandler wantCloseHandler = null;

		private System.Drawing.Icon icon;
		private CommandType cmdType;

		public string Caption
		{ 
			get
			{
				string caption = "";
				// Chooses an English caption by command type, then translates it in the section
				// named by this control's Name.
				switch (this.cmdType)
				{
					case CommandType.Image:
						caption = "Select Command";
						break;
					case CommandType.Filter:
						caption = "Select Filter";
						break;
					case CommandType.Script:
					    caption = "Select Script";
						break;
				}
				return MainClass.Language.Translate(caption, this.Name);
			}
		}

		public int DefaultWidth
		{
			get
			{
				return DEFAULT_WIDTH;
			}
		}

		public int DefaultHeight
		{
			get
			{
				return DEFAULT_HEIGHT;
			}
		}

		public bool AllowResize
		{ 
			get
			{
				return true;
			}
		}

		public Icon Icon
		{
			get
			{
				return this.icon;
			}
		}

		public bool IsValid
		{
			get
			{
				// True only for leaves, because filter and script group nodes leave Tag null, so
				// selecting a plugin heading keeps the dialog invalid.
				return this.tvCommands.SelectedNode != null && this.tvCommands.SelectedNode.Tag != null;
			}
		}

		public ICommand Command
		{
			get
			{
				// Returns null when nothing is selected or the selected Tag is neither an ICommand
				// nor a Plugin.
				if (this.tvCommands.SelectedNode != null)
				{
					if (this.tvCommands.SelectedNode.Tag is ICommand)
					{
						return (ICommand)this.tvCommands.SelectedNode.Tag;
					}
					else if (this.tvCommands.SelectedNode.Tag is Plugin)
					{
						Plugin p = (Plugin)this.tvCommands.SelectedNode.Tag;

						// A plugin leaf builds a new Language and a new command on every read of
						// this property, loaded for the configured application language, so a
						// caller that needs one instance should read it once.
						Language la = new Language();
						la.Load(p.Instance.GetLanguageStream(MainClass.RegSettings.appLanguage));

						return ((Plugin)this.tvCommands.SelectedNode.Tag).Instance.CreateCommand(la);
					}
				}
				return null;		
			}
		}

		public Language CommandLanguage
		{
			get
			{
				// Mirrors Command: built-in commands share the application language, and a plugin
				// leaf gets a freshly loaded one on each read. With nothing selected, it falls
				// back to the application language.
				if (this.tvCommands.SelectedNode != null)
				{
					if (this.tvCommands.SelectedNode.Tag is ICommand)
					{
						return MainClass.Language;
					}
					else if (this.tvCommands.SelectedNode.Tag is Plugin)
					{
						Language la = new Language();
						la.Load(((Plugin)this.tvCommands.SelectedNode.Tag).Instance.GetLanguageStream(MainClass.RegSettings.appLanguage));

						return la;
					}
				}
				return MainClass.Language;	
			}
		}

		public event EventHandler Updated
		{
			add
			{
				// Custom accessors store the combined delegate in a private field instead of using
				// a compiler-generated event.
				this.updatedHandler = (EventHandler)Delegate.Combine(this.updatedHandler, value);
			}
			remove
			{
				this.updatedHandler = (EventHandler)Delegate.Remove(this.updatedHandler, value);
			}
		}

		public event EventHandler WantClose
		{
			add
			{
				this.wantCloseHandler = (EventHandler)Delegate.Combine(this.wantCloseHandler, value);
			}
			remove
			{
				this.wantCloseHandler = (EventHandler)Delegate.Remove(this.wantCloseHandler, value);
			}
		}

		public CommandTreeControl(IFilterScriptProvider filterScriptProvider, System.Drawing.Icon icon, CommandType cmdType)
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			this.icon = icon;
			this.cmdType = cmdType;

			// Stops the tree from redrawing while nodes are added; EndUpdate below must follow, or
			// the tree stays frozen.
			tvCommands.BeginUpdate();

			SafeLoader sl = new SafeLoader();
			// Index 0 of this list marks group nodes and built-in commands, and index 1 marks
			// plugin leaves without an icon of their own. Filter icons are appended after the
			// strip's images.
			ImageList il = sl.LoadImageList(CommandTreeControl.PATH_COMMANDSTRIPE, 16, MainClass.ThisExe);
			sl = null;

			// filterScriptProvider is read only for Filter and Script types; the Image branch
			// never touches it.
			switch (cmdType)
			{	
				case CommandType.Image:
					AddCommand(new ImagingShop.Commands.AdjustBrightnessContrastImageCommand());
					AddCommand(new ImagingShop.Commands.AdjustGammaImageCommand());
					AddCommand(new ImagingShop.Commands.AdjustHSLImageCommand());
					AddCommand(new ImagingShop.Commands.AdjustRGBImageCommand());
					AddCommand(new ImagingShop.Commands.AdjustSepiaImageCommand());
					AddCommand(new ImagingShop.Commands.CropImageCommand());
					AddCommand(new ImagingShop.Commands.CurvesImageCommand());
					AddCommand(new ImagingShop.Commands.GreyscaleImageCommand());
					AddCommand(new ImagingShop.Commands.LevelsImageCommand());
					AddCommand(new ImagingShop.Commands.NegativeImageCommand());
					AddCommand(new ImagingShop.Commands.ResizeImageCommand());
					// Four rotate/flip variants with a fixed RotateFlipType, then one built with
					// the overload that takes no RotateFlipType.
					AddCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, System.Drawing.RotateFlipType.Rotate90FlipNone, true));
					AddCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, System.Drawing.RotateFlipType.Rotate270FlipNone, true));
					AddCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, System.Drawing.RotateFlipType.RotateNoneFlipX, true));
					AddCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, System.Drawing.RotateFlipType.Rotate180FlipX, true));
					AddCommand(new CommandInterface.Commands.RotateFlipImageCommand(MainClass.Language, true));
					break;
					
				case CommandType.Filter:
					foreach (IconMenuItem filtersForPlugin in filterScriptProvider.FilterMenuItems)
					{
						TreeNode filterNode = new TreeNode(filtersForPlugin.Text);
						filterNode.ImageIndex = 0;
						filterNode.SelectedImageIndex = 0;

						foreach (IconMenuItem filter in filtersForPlugin.MenuItems)
						{
							TreeNode filterLeaf = new TreeNode(filter.Text);				

							filterLeaf.Tag = filter.Tag;
							// Every filter menu item Tag must be a Plugin; any other type makes
							// this cast throw and aborts construction.
							Icon newIcon = ((Plugin)filter.Tag).Instance.Icon;

							if (newIcon != null)
							{
								// Each icon is appended, so its index is the new count minus one;
								// if the strip gave 4 images, the first plugin icon gets index 4
								// and the next gets 5.
								il.Images.Add(newIcon);
								filterLeaf.ImageIndex = il.Images.Count - 1;
								filterLeaf.SelectedImageIndex = il.Images.Count - 1;
							}
							else
							{
								filterLeaf.ImageIndex = 1;
								filterLeaf.SelectedImageIndex = 1;
							}

							filterNode.Nodes.Add(filterLeaf);
						}
						tvCommands.Nodes.Add(filterNode);
					}
					break;

				case CommandType.Script:
					foreach (IconMenuItem ScriptsForPlugin in filterScriptProvider.ScriptMenuItems)
					{
						TreeNode scriptNode = new TreeNode(ScriptsForPlugin.Text);
						scriptNode.ImageIndex = 0;
						scriptNode.SelectedImageIndex = 0;

						foreach (IconMenuItem script in ScriptsForPlugin.MenuItems)
						{
							TreeNode scriptLeaf = new TreeNode(script.Text);				
							scriptLeaf.Tag = script.Tag;
							// Script leaves always use the shared index 1 and never load a plugin
							// icon.
							scriptLeaf.ImageIndex = 1;
							scriptLeaf.SelectedImageIndex = 1;
							scriptNode.Nodes.Add(scriptLeaf);
						}
						tvCommands.Nodes.Add(scriptNode);
					}
					break;
			}
				

			// Assigned after the filter icons are appended, so every ImageIndex set above resolves
			// against the complete list.
			tvCommands.ImageList = il;

			// Sorting orders nodes by text, so the order of the AddCommand calls does not decide
			// the order shown.
			tvCommands.Sorted = true;
			tvCommands.EndUpdate();

			// Handlers are hooked only after the tree is filled, so nothing raised during
			// construction reaches subscribers.
			tvCommands.AfterSelect += new TreeViewEventHandler(this.TreeViewCommandsOnAfterSelect);
			tvCommands.DoubleClick += new EventHandler(this.TreeViewCommandsOnDoubleClick);
		}

		/// <summary>
		/// Does nothing; this control keeps no settings to store.
		/// </summary>
		public void SaveSettings()
		{
		}

		private void TreeViewCommandsOnAfterSelect(object obj, TreeViewEventArgs tvea)
		{
			// Forwards the tree's own sender and arguments, so subscribers receive the TreeView as
			// sender, not this control.
			if (this.updatedHandler != null) this.updatedHandler(obj, tvea);
		}

		private void TreeViewCommandsOnDoubleClick(object obj, EventArgs ea)
		{
			if (this.wantCloseHandler != null) this.wantCloseHandler(obj, ea);
		}

		private void AddCommand(ImageCommand cmdImage)
		{
			// Built-in commands become top-level leaves labelled by their ToString text, with the
			// command itself as Tag, which IsValid and Command rely on.
			TreeNode tn = new TreeNode(cmdImage.ToString());
			tn.ImageIndex = 0;
			tn.SelectedImageIndex = 0;
			tn.Tag = cmdImage;
			this.tvCommands.Nodes.Add(tn);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tvCommands = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// tvCommands
			// 
			this.tvCommands.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tvCommands.ImageIndex = -1;
			this.tvCommands.Location = new System.Drawing.Point(8, 8);
			this.tvCommands.Name = "tvCommands";
			this.tvCommands.SelectedImageIndex = -1;
			this.tvCommands.Size = new System.Drawing.Size(256, 256);
			this.tvCommands.TabIndex = 0;
			// 
			// CommandTreeControl
			// 
			this.Controls.Add(this.tvCommands);
			this.Name = "CommandTreeControl";
			this.Size = new System.Drawing.Size(272, 272);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
