/*
 * Lets the user choose which toolbar buttons are available, one menu group at a time, and whether
 * to use large buttons. The constructor sorts every visible non-separator button into a
 * ButtonGroup named after the text of its top-level menu. It then copies each button's Available
 * flag into that group's State array. The checked list edits only those State arrays. Nothing
 * reaches the buttons until ApplyChanges copies State back to Available and raises Apply, which
 * happens on Apply, on Defaults, and when the dialog closes with OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using WelmeRa.Components;
using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	public sealed class CustomizeButtonsDialog:Form
	{
		#region DECLARATIONS
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbGroup;
        private System.Windows.Forms.CheckedListBox chlbMenuItems;
        private System.Windows.Forms.Panel pOK;
        private System.Windows.Forms.Panel pCancel;
        private System.Windows.Forms.PictureBox pbPreview;
        private Panel pApply;
        private GroupBox groupBox1;
        private TextBox tbMenuItem;
        private Panel pDefaults;
        private CheckBox chbLarge;
        private System.ComponentModel.Container components;

		/// <summary>
		/// Backing delegate for Apply; both accessors are synchronized, so adding and removing a
		/// handler take a lock on this instance.
		/// </summary>
		private EventHandler applyHandler;
		private FenviriaForm fenviriaForm;
		private	bool[] defaultButtonState;
		private	PushButton[] buttons;
		private ArrayList groups;
		/// <summary>
		/// True while the list is loaded from a group's State, so the ItemCheck handler does not
		/// write those same values back.
		/// </summary>
		private bool updating;

		public event EventHandler Apply
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{applyHandler+=value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{applyHandler-=value;}
		}

		/// <summary>
		/// The dialog itself never acts on this flag; the caller reads it after the dialog closes.
		/// </summary>
		public bool LargeButtons
		{
			get{return chbLarge.Checked;}
		}
		#endregion

		#region CONSTRUCTORS
		public CustomizeButtonsDialog(bool[] defaultButtonState,PushButton[] buttons,bool largeButtons):base()
		{
			InitializeComponent();
			fenviriaForm=new FenviriaForm(this,pOK,pCancel,pDefaults,pApply);

			#region Init input parameters
			this.defaultButtonState=defaultButtonState;
			this.buttons=buttons;
			#endregion

			#region Group buttons
			groups=new ArrayList();
			foreach(PushButton pb in buttons)
			if(!pb.Separator)
			{
				MenuItem mi=pb.MenuItem;
				if(!mi.Visible)
					continue;
				// Walks up to the top-level menu item, whose text names the group; buttons under
				// different menus with identical text therefore share one group.
				while(mi.Parent!=null&&mi.Parent is MenuItem)
					mi=(MenuItem)mi.Parent;
				int group=-1;
				// Linear search by name, so groups keep the order in which their first button was
				// met.
				for(int i=0;i<groups.Count;i++)
				if(((ButtonGroup)groups[i]).Name==mi.Text)
				{
					group=i;
					break;
				}
				if(group==-1)
				{
					ButtonGroup newGroup=new ButtonGroup(mi.Text);
					newGroup.Buttons.Add(pb);
					groups.Add(newGroup);
				}
				else
					((ButtonGroup)groups[group]).Buttons.Add(pb);
			}
			#endregion
			
			#region Save state in groups
			SaveStateInGroups();
			#endregion

			#region Fill Combo Box
			cbGroup.Items.AddRange(groups.ToArray());
			// Setting index 0 throws if no group was made, so at least one visible non-separator
			// button is required. Handlers are attached only later, so this selection fires none
			// of them; the constructor instead calls them once by hand at its end.
			cbGroup.SelectedIndex=0;
			#endregion

			#region Init controls
			chlbMenuItems.ContextMenu=new TContextMenu(new IconMenuItem[] {new IconMenuItem("Select All",-1,new EventHandler(MenuSelectAll)),new IconMenuItem("Deselect All",-1,new EventHandler(MenuDeselectAll))},MainClass.Language,Name,!MainClass.SafeMode);
			chbLarge.Checked=largeButtons;
			#endregion

			#region Translate
			MainClass.Language.Translate(this,Name);
			#endregion

			#region Events
			cbGroup.SelectedIndexChanged+=new EventHandler(ComboBoxGroupOnSelectedIndexChanged);
			chlbMenuItems.SelectedIndexChanged+=new EventHandler(CheckedListBoxMenuItemsOnSelectedIndexChanged);
			chlbMenuItems.ItemCheck+=new ItemCheckEventHandler(CheckedListBoxMenuItemsOnItemCheck);
			pbPreview.Paint+=new PaintEventHandler(PictureBoxPreviewOnPaint);
			fenviriaForm.ButtonDefaults.Click+=new EventHandler(ButtonDefaultsOnClick);
			fenviriaForm.ButtonApply.Click+=new EventHandler(ButtonApplyOnClick);
			#endregion

			ComboBoxGroupOnSelectedIndexChanged(this,EventArgs.Empty);
			CheckedListBoxMenuItemsOnSelectedIndexChanged(this,EventArgs.Empty);
		}
		#endregion
		
		#region PRIVATE METHODS
		/// <summary>
		/// Rebuilds every State array from the buttons' current Available values and discards any
		/// edits not yet applied; it runs at start and after Defaults.
		/// </summary>
		private void SaveStateInGroups()
		{
			foreach(ButtonGroup group in groups)
			{
				group.State=new bool[group.Buttons.Count];
				for(int j=0;j<group.State.Length;j++)
					group.State[j]=((PushButton)group.Buttons[j]).Available;
			}
		}
		#endregion
		
		#region EVENT HANDLERS
		private void ComboBoxGroupOnSelectedIndexChanged(object obj,EventArgs ea)
		{
			chlbMenuItems.BeginUpdate();
			chlbMenuItems.Items.Clear();
			if(cbGroup.SelectedItem!=null)
			{
				ButtonGroup group=(ButtonGroup)cbGroup.SelectedItem;
				// The items are the PushButton objects themselves, so list index i matches
				// State[i] of the selected group.
				chlbMenuItems.Items.AddRange(group.Buttons.ToArray());
				updating=true;
				for(int i=0;i<group.State.Length;i++)
					chlbMenuItems.SetItemChecked(i,group.State[i]);
				updating=false;
			}
			chlbMenuItems.EndUpdate();
			// Clearing the list drops its selection, so the description box and the preview are
			// refreshed here.
			CheckedListBoxMenuItemsOnSelectedIndexChanged(obj,ea);
		}

		private void CheckedListBoxMenuItemsOnSelectedIndexChanged(object obj,EventArgs ea)
		{
			if(chlbMenuItems.SelectedItem==null)
				tbMenuItem.Text="";
			else
				tbMenuItem.Text=((PushButton)chlbMenuItems.SelectedItem).MenuItem.ToString(true);
			pbPreview.Invalidate();
			pbPreview.Update();				
		}

		private void CheckedListBoxMenuItemsOnItemCheck(object obj,ItemCheckEventArgs ichea)
		{
			// ItemCheck fires before the check actually changes, which is why NewValue is stored
			// rather than the list's own state.
			if(updating||cbGroup.SelectedItem==null)
				return;
			((ButtonGroup)cbGroup.SelectedItem).State[ichea.Index]=ichea.NewValue==CheckState.Checked;
		}

		private void MenuSelectAll(object obj,EventArgs ea)
		{
			chlbMenuItems.BeginUpdate();
			// Each SetItemChecked raises ItemCheck while updating is false, so these changes go
			// into the group's State just like clicks do.
			for(int i=0;i<chlbMenuItems.Items.Count;i++)
				chlbMenuItems.SetItemChecked(i,true);
			chlbMenuItems.EndUpdate();
		}

		private void MenuDeselectAll(object obj,EventArgs ea)
		{
			chlbMenuItems.BeginUpdate();
			for(int i=0;i<chlbMenuItems.Items.Count;i++)
				chlbMenuItems.SetItemChecked(i,false);
			chlbMenuItems.EndUpdate();
		}

		private void PictureBoxPreviewOnPaint(object obj,PaintEventArgs pea)
		{
			if(chlbMenuItems.SelectedItem==null)
				return;
			PushButton b=(PushButton)chlbMenuItems.SelectedItem;
			// '-' binds before '>>', so x is (box width - image width) / 2; for example, a
			// 16-pixel image in the 30-pixel box is drawn at 7.
			b.ImageList.Draw(pea.Graphics,pbPreview.Width-b.ImageList.ImageSize.Width>>1,pbPreview.Height-b.ImageList.ImageSize.Height>>1,b.ImageIndex);
		}

		private void ButtonDefaultsOnClick(object obj,EventArgs ea)
		{
			// Defaults are read in button order from index 1 onward, one entry per non-separator
			// button, hidden ones included. The array therefore needs one more entry than there
			// are such buttons.
			int i=1;
			foreach(PushButton b in buttons)
			if(!b.Separator)
				b.Available=defaultButtonState[i++];
			// Reloads State from the new values and refreshes the list, then applies at once, so
			// Cancel does not undo Defaults.
			SaveStateInGroups();
			ComboBoxGroupOnSelectedIndexChanged(obj,ea);
			ApplyChanges();
		}
	
		private void ButtonApplyOnClick(object obj,EventArgs ea)
		{
			ApplyChanges();
		}
		
		private void ApplyChanges()
		{
			foreach(ButtonGroup group in groups)
			{
				for(int j=0;j<group.State.Length;j++)
					((PushButton)group.Buttons[j]).Available=group.State[j];
			}
			if(applyHandler!=null)
				applyHandler(this,EventArgs.Empty);
		}
		#endregion

		#region OVERRIDDEN METHODS
		protected override void OnClosed(EventArgs ea)
		{
			base.OnClosed (ea);
			// Cancel or any other close leaves pending State edits unapplied, while changes
			// already applied by Apply or Defaults stay.
			if(DialogResult==DialogResult.OK)
				ApplyChanges();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing&&components!=null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region WindowsForms
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cbGroup = new System.Windows.Forms.ComboBox();
			this.chlbMenuItems = new System.Windows.Forms.CheckedListBox();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.pApply = new System.Windows.Forms.Panel();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbMenuItem = new System.Windows.Forms.TextBox();
			this.chbLarge = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Group:";
			// 
			// cbGroup
			// 
			this.cbGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbGroup.Location = new System.Drawing.Point(64, 8);
			this.cbGroup.Name = "cbGroup";
			this.cbGroup.Size = new System.Drawing.Size(264, 21);
			this.cbGroup.TabIndex = 1;
			// 
			// chlbMenuItems
			// 
			this.chlbMenuItems.Location = new System.Drawing.Point(8, 40);
			this.chlbMenuItems.Name = "chlbMenuItems";
			this.chlbMenuItems.ScrollAlwaysVisible = true;
			this.chlbMenuItems.Size = new System.Drawing.Size(320, 259);
			this.chlbMenuItems.TabIndex = 2;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(120, 440);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(64, 24);
			this.pOK.TabIndex = 3;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(192, 440);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(64, 24);
			this.pCancel.TabIndex = 4;
			// 
			// pbPreview
			// 
			this.pbPreview.Location = new System.Drawing.Point(16, 24);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(30, 30);
			this.pbPreview.TabIndex = 5;
			this.pbPreview.TabStop = false;
			// 
			// pApply
			// 
			this.pApply.Location = new System.Drawing.Point(264, 440);
			this.pApply.Name = "pApply";
			this.pApply.Size = new System.Drawing.Size(64, 24);
			this.pApply.TabIndex = 6;
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(48, 440);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(64, 24);
			this.pDefaults.TabIndex = 7;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tbMenuItem);
			this.groupBox1.Controls.Add(this.pbPreview);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 312);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 80);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Menu item";
			// 
			// tbMenuItem
			// 
			this.tbMenuItem.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbMenuItem.Location = new System.Drawing.Point(64, 24);
			this.tbMenuItem.Multiline = true;
			this.tbMenuItem.Name = "tbMenuItem";
			this.tbMenuItem.ReadOnly = true;
			this.tbMenuItem.Size = new System.Drawing.Size(240, 40);
			this.tbMenuItem.TabIndex = 6;
			this.tbMenuItem.Text = "";
			// 
			// chbLarge
			// 
			this.chbLarge.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbLarge.Location = new System.Drawing.Point(8, 408);
			this.chbLarge.Name = "chbLarge";
			this.chbLarge.Size = new System.Drawing.Size(328, 24);
			this.chbLarge.TabIndex = 9;
			this.chbLarge.Text = "large buttons";
			// 
			// CustomizeButtonsDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(338, 471);
			this.Controls.Add(this.chbLarge);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.pDefaults);
			this.Controls.Add(this.pApply);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.chlbMenuItems);
			this.Controls.Add(this.cbGroup);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizeButtonsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Customize Buttons";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
