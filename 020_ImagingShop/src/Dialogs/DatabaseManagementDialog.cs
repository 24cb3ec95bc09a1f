/*
 * A Windows Forms dialog that shows the database file's size and item count and runs one of two
 * cleanup tasks on it. The constructor loads the item list, creates the buttons and the track box,
 * wires the events, then fills the labels. Checking the manual option enables a panel whose track
 * box picks a start index into the items. The labels in that panel show the date at that index and
 * the sizes summed from that index to the end. Do Task builds the task data from the chosen
 * option, runs it in a job dialog, then reloads the items and refreshes every label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace ImagingShop.Dialogs
{
	public sealed class DatabaseManagementDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rbReduceManually;
		private System.Windows.Forms.Panel pReduceManually;
		private System.Windows.Forms.Panel pRecords;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lSize;
		private System.Windows.Forms.Label lDate;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton rbRemoveOrphans;
		private System.Windows.Forms.Panel pClose;
		private System.Windows.Forms.Panel pDoTask;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region My code
		/// <summary>
		/// Null when the manager returns no list; the constructor, UpdateTotalSize and UpdateStats
		/// treat null as zero items.
		/// </summary>
		private ImagingShop.Services.DBItem[] dbItems;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lTotalSize;
		private System.Windows.Forms.Label lTotalItems;
		private System.Windows.Forms.Label label6;
		private WelmeRa.Controls.TrackBoxText tbtRecords;

		public DatabaseManagementDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Runs before tbtRecords exists, so GetDBItems skips the Maximum update here and the
            // item count is passed to the track box constructor instead.
            GetDBItems();

            WelmeRa.Controls.PushButton pbDoTask = new WelmeRa.Controls.PushButton("Do Task");
			pbDoTask.Dock = DockStyle.Fill;
			pbDoTask.Parent = pDoTask;

			WelmeRa.Controls.PushButton pbClose = new WelmeRa.Controls.PushButton("Close");
			pbClose.Dock = DockStyle.Fill;
			pbClose.Parent = pClose;

			// The range is 0 to the item count, and a value equal to the count selects no item, so
			// UpdateStats shows "-" for the date and 0 for the size.
			tbtRecords = new WelmeRa.Controls.TrackBoxText("records to remove", 0, dbItems == null ? 0 : dbItems.Length);
			tbtRecords.Dock = DockStyle.Fill;
			tbtRecords.Parent = pRecords;
			tbtRecords.Round = 0;
			tbtRecords.Value = 0;

            // With no item list, both task options are disabled.
            if (dbItems == null)
            {
                rbRemoveOrphans.Enabled = false;
                rbReduceManually.Enabled = false;
            }

			MainClass.Language.Translate(this, Name);

			EventHandler onUpdateView = new EventHandler(UpdateView);
			rbRemoveOrphans.Click += onUpdateView;
			rbReduceManually.Click += onUpdateView;
			tbtRecords.ValueChanged += new EventHandler(TrackBoxTextOnValueChanged);
			pbDoTask.Click += new EventHandler(ButtonDoTaskOnClick);
			pbClose.Click += new EventHandler(ButtonCloseOnClick);

			// Called directly once the handlers are wired, so the panel's enabled state matches
			// the option checked in the designer, which starts with the manual panel disabled.
			UpdateTotalSize();
			UpdateView(this, EventArgs.Empty);
			UpdateStats();
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			pReduceManually.Enabled = rbReduceManually.Checked;
		}

		private void TrackBoxTextOnValueChanged(object obj, EventArgs ea)
		{
			UpdateStats();
		}

		private void ButtonDoTaskOnClick(object obj, EventArgs ea)
		{
			ImagingShop.Services.DatabaseManagerData dmData = null;
			if (rbRemoveOrphans.Checked == true)
				dmData = new ImagingShop.Services.DatabaseManagerData(rbRemoveOrphans.Checked);
			else
			{
				int index = (int) tbtRecords.Value;
				// A value equal to Length has no item to read a date from, so the ticks of
				// DateTime.MaxValue are passed instead.
				if (index == dbItems.Length)
				{
					DateTime min = DateTime.MaxValue;
					dmData = new ImagingShop.Services.DatabaseManagerData(min.Ticks);
				}
				else
					dmData = new ImagingShop.Services.DatabaseManagerData(dbItems[index].Date);
			}

			ImagingShop.Services.DatabaseManager dbManager = new ImagingShop.Services.DatabaseManager();
			string title = MainClass.Language.Translate("Removing records...", Name);
			JobDialog dlg = new JobDialog(title, dbManager);
			dlg.StartShow(dmData);
			dlg.Dispose();

			// Reloads the list so the track box maximum and all labels match the database after
			// the task.
			GetDBItems();
			UpdateTotalSize();
			UpdateStats();
		}

		private void ButtonCloseOnClick(object obj, EventArgs ea)
		{
			Close();
		}

		private void GetDBItems()
		{
			ImagingShop.Services.DatabaseManager dbManagerGet = new ImagingShop.Services.DatabaseManager();
			dbItems = dbManagerGet.GetDBItems();
			dbManagerGet = null;

			// tbtRecords is still null on the constructor's first call.
			if (tbtRecords != null)
				tbtRecords.Maximum = dbItems == null ? 0 : dbItems.Length;
		}

		void UpdateTotalSize()
		{
			FileInfo fi = new FileInfo(MainClass.DBService.PathDB);
			// The total size is read from the database file on disk, not summed from the items.
			lTotalSize.Text = ViewerControls.RawSize.GetRawSize(fi.Length);
			lTotalItems.Text = ViewerControls.NumberFormatter.Format((dbItems == null ? 0 : dbItems.Length).ToString());
		}

		private void UpdateStats()
		{
			if (dbItems == null)
			{
				lDate.Text = "-";
				lSize.Text = "-";
				return;
			}
			// Example: item sizes 10, 20 and 30 with index 1 show the second item's date and a
			// total of 50; index 3 equals Length and shows "-" with a total of 0.
			int index = (int) tbtRecords.Value;
			if (index == dbItems.Length)
				lDate.Text = "-";
			else
				lDate.Text = new DateTime(dbItems[index].Date).ToLongDateString();

			long total = 0;
			if (index < dbItems.Length)
				for (int i=index; i<dbItems.Length; i++)
					total += dbItems[i].Size;

			lSize.Text = ViewerControls.RawSize.GetRawSize(total);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbReduceManually = new System.Windows.Forms.RadioButton();
			this.pReduceManually = new System.Windows.Forms.Panel();
			this.lDate = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lSize = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pRecords = new System.Windows.Forms.Panel();
			this.rbRemoveOrphans = new System.Windows.Forms.RadioButton();
			this.pDoTask = new System.Windows.Forms.Panel();
			this.pClose = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.lTotalSize = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lTotalItems = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.pReduceManually.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbReduceManually
			// 
			this.rbReduceManually.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbReduceManually.Location = new System.Drawing.Point(8, 128);
			this.rbReduceManually.Name = "rbReduceManually";
			this.rbReduceManually.Size = new System.Drawing.Size(360, 24);
			this.rbReduceManually.TabIndex = 1;
			this.rbReduceManually.Text = "reduce database size manually";
			// 
			// pReduceManually
			// 
			this.pReduceManually.Controls.Add(this.lDate);
			this.pReduceManually.Controls.Add(this.label4);
			this.pReduceManually.Controls.Add(this.lSize);
			this.pReduceManually.Controls.Add(this.label1);
			this.pReduceManually.Controls.Add(this.pRecords);
			this.pReduceManually.Location = new System.Drawing.Point(24, 160);
			this.pReduceManually.Name = "pReduceManually";
			this.pReduceManually.Size = new System.Drawing.Size(344, 96);
			this.pReduceManually.TabIndex = 2;
			// 
			// lDate
			// 
			this.lDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lDate.Location = new System.Drawing.Point(208, 64);
			this.lDate.Name = "lDate";
			this.lDate.Size = new System.Drawing.Size(128, 23);
			this.lDate.TabIndex = 4;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(8, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(192, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Earliest record date:";
			// 
			// lSize
			// 
			this.lSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lSize.Location = new System.Drawing.Point(208, 40);
			this.lSize.Name = "lSize";
			this.lSize.Size = new System.Drawing.Size(128, 23);
			this.lSize.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Approximate size after reduction:";
			// 
			// pRecords
			// 
			this.pRecords.Location = new System.Drawing.Point(8, 8);
			this.pRecords.Name = "pRecords";
			this.pRecords.Size = new System.Drawing.Size(328, 20);
			this.pRecords.TabIndex = 0;
			// 
			// rbRemoveOrphans
			// 
			this.rbRemoveOrphans.Checked = true;
			this.rbRemoveOrphans.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbRemoveOrphans.Location = new System.Drawing.Point(8, 96);
			this.rbRemoveOrphans.Name = "rbRemoveOrphans";
			this.rbRemoveOrphans.Size = new System.Drawing.Size(360, 24);
			this.rbRemoveOrphans.TabIndex = 3;
			this.rbRemoveOrphans.TabStop = true;
			this.rbRemoveOrphans.Text = "remove orphans (records of files that does not exist)";
			// 
			// pDoTask
			// 
			this.pDoTask.Location = new System.Drawing.Point(184, 272);
			this.pDoTask.Name = "pDoTask";
			this.pDoTask.Size = new System.Drawing.Size(104, 24);
			this.pDoTask.TabIndex = 4;
			// 
			// pClose
			// 
			this.pClose.Location = new System.Drawing.Point(296, 272);
			this.pClose.Name = "pClose";
			this.pClose.Size = new System.Drawing.Size(74, 24);
			this.pClose.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(144, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Total database size:";
			// 
			// lTotalSize
			// 
			this.lTotalSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lTotalSize.Location = new System.Drawing.Point(160, 16);
			this.lTotalSize.Name = "lTotalSize";
			this.lTotalSize.Size = new System.Drawing.Size(208, 23);
			this.lTotalSize.TabIndex = 7;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(8, 72);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(144, 23);
			this.label5.TabIndex = 8;
			this.label5.Text = "Task:";
			// 
			// lTotalItems
			// 
			this.lTotalItems.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lTotalItems.Location = new System.Drawing.Point(160, 40);
			this.lTotalItems.Name = "lTotalItems";
			this.lTotalItems.Size = new System.Drawing.Size(208, 23);
			this.lTotalItems.TabIndex = 10;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(8, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(144, 23);
			this.label6.TabIndex = 9;
			this.label6.Text = "Total item count:";
			// 
			// DatabaseManagementDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 304);
			this.Controls.Add(this.lTotalItems);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.lTotalSize);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pClose);
			this.Controls.Add(this.pDoTask);
			this.Controls.Add(this.rbRemoveOrphans);
			this.Controls.Add(this.pReduceManually);
			this.Controls.Add(this.rbReduceManually);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseManagementDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Database Management";
			this.pReduceManually.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
