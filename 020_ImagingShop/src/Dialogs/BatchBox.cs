/*
 * Collects batch output options: where processed files go (the source directory or a named
 * subfolder under a chosen parent), whether to rename, convert, and move or delete the inputs. The
 * constructor restores the Rename, Convert and MoveDelete choices from Settings under the form's
 * Name, and the rename pattern from CommonSettings. Clicking OK builds the output path and creates
 * a custom directory if needed. OnClosing then blocks an OK close while the directory name fails
 * validation, and OnClosed writes the choices back. The caller reads Path and the other properties
 * after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Components;
using WelmeRa.Controls;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs 
{
	public sealed class BatchBox : Form 
	{
		private const string DEFAULT_RENAME_PATTERN = ":N_output";

		private Label label1;
		private Label label2;
		private CheckBox chbRename;
		private RadioButton rbSameDir;
		private RadioButton rbCustomDir;
		private TextBox tbName;
		private TextBox tbPath;
		private TextBox tbRename;
		private Panel pChange;
		private Panel pOK;
		private Panel pCancel;
		private Panel pCustomDir;
		private Panel pSetRenaming;
		private GroupBox gbRenaming;
		private CheckBox chbConvert;
		private GroupBox gbConversion;
		private TextBox tbConvert;
		private Panel pSetConversion;
		private CheckBox chbMoveDelete;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Strips repeated trailing backslashes down to one and stores the result back into the
		/// field. For example, a root "C:\" with the appended separator becomes "C:\\", and this
		/// returns "C:\". It returns "" until OK has been clicked.
		/// </summary>
		public string Path
		{
			get
			{
				while (path.Length > 1 && path[path.Length - 1] == '\\' && path[path.Length - 2] == '\\')
				{
					path = path.Remove(path.Length - 1, 1);
				}

				return path;
			}
		}

		public bool RenameFiles
		{
			get
			{
				return chbRename.Checked;
			}
		}
	
		/// <summary>
		/// Reports false whenever conversion is not allowed, even if the box was restored as
		/// checked.
		/// </summary>
		public bool ConvertFiles
		{
			get
			{
				if (!allowConversion)
				{
					return false;
				}

				return chbConvert.Checked;
			}
		}

		/// <summary>
		/// Built fresh on each read from CommonSettings, not from this form's controls, so it
		/// reflects whatever ConversionDialog left there.
		/// </summary>
		public ConversionInfo ConversionInfo
		{
			get 
			{
				System.Drawing.Imaging.ImageFormat format = MainClass.ApplicationInfo.GetFormatFromIndex(MainClass.CommonSettings.ConversionFormat);
				ushort jpegQuality = MainClass.CommonSettings.JpegQuality;
				bool indexed = MainClass.CommonSettings.IndexedFormat;

				ConversionInfo conversionInfo = new ConversionInfo(format, jpegQuality, indexed);

				return conversionInfo;
			}
		}

		public bool MoveDeleteFiles
		{
			get
			{
				return chbMoveDelete.Checked;
			}
		}

		private string path = ""; 
		private bool allowConversion;

		/// <summary>
		/// When true, MoveDelete starts checked regardless of the stored value, and the user's
		/// choice is not saved.
		/// </summary>
		private bool moveDeleteDefault;

		/// <summary>
		/// Holds the validator for tbName, which OnClosing runs.
		/// </summary>
		private WelmeRa.Components.TextBoxValidator textBoxValidator;
	
		public BatchBox(string directory, bool allowConversion, bool moveDeleteDefault) 
		{
			this.InitializeComponent();
		
			this.allowConversion = allowConversion;

			this.moveDeleteDefault = moveDeleteDefault;
		
			bool rename = (bool)MainClass.Settings.GetItemValue(this.Name, "Rename", typeof(bool), false);
			string renamePattern = MainClass.CommonSettings.RenamePattern; 
			bool convert = (bool)MainClass.Settings.GetItemValue(this.Name, "Convert", typeof(bool), false);
			bool moveDelete = moveDeleteDefault || (bool)MainClass.Settings.GetItemValue(this.Name, "MoveDelete", typeof(bool), false);

			FenviriaForm datawebForm = new FenviriaForm(this, pOK, pCancel, null, null);

			string emptyText = MainClass.Language.Translate("Insert valid directory name.", this.Name);
			string invalidText = MainClass.Language.Translate("Invalid directory name.", this.Name);
			PathValidator pathValidator = new PathValidator(emptyText, invalidText, true, false, true);
			this.textBoxValidator = new TextBoxValidator();
			this.textBoxValidator.SetValidator(tbName, pathValidator);

			PushButton pbChange = new PushButton("Change...");
			pbChange.Dock = DockStyle.Fill;
			pbChange.Parent = pChange;

			PushButton pbSetRenaming = new PushButton("Set...");
			pbSetRenaming.Dock = DockStyle.Fill;
			pbSetRenaming.Parent = pSetRenaming;

			PushButton pbSetConversion = new PushButton("Set...");
			pbSetConversion.Dock = DockStyle.Fill;
			pbSetConversion.Parent = pSetConversion;
			
			this.rbSameDir.Checked = true;
			this.tbPath.Text = directory;
			// The rename box is checked only if a pattern exists and Rename was stored as true.
			if (renamePattern != "")
			{
				if (rename)
				{
					this.chbRename.Checked = true;
				}
			}
			this.tbRename.Text = renamePattern;
			// When conversion is not allowed, the box is disabled but keeps its restored checked
			// state.
			this.chbConvert.Enabled = allowConversion;
			this.chbConvert.Checked = convert;
			this.chbMoveDelete.Checked = moveDelete;

			MainClass.Language.Translate(this, this.Name);

			// One handler keeps the dependent panels in step with every radio and checkbox click.
			EventHandler eventHandler = new EventHandler(this.UpdateView);
			this.rbSameDir.Click += eventHandler;
			this.rbCustomDir.Click += eventHandler;
			this.chbRename.Click += eventHandler;
			this.chbConvert.Click += eventHandler;

			pbChange.Click += new EventHandler(this.ButtonChangeOnClick);
			pbSetRenaming.Click += new EventHandler(this.ButtonSetRenamingOnClick);
			pbSetConversion.Click += new EventHandler(this.ButtonSetConversionOnClick);
		
			datawebForm.ButtonOK.Click += new EventHandler(this.ButtonOKOnClick);

			this.UpdateView(null, EventArgs.Empty);
			
			this.UpdateConversionText();
		}
		
		private void UpdateView(object obj, EventArgs ea) 
		{
			this.pCustomDir.Enabled = this.rbCustomDir.Checked;
			this.gbRenaming.Enabled = this.chbRename.Checked;
			// The conversion group stays disabled whenever conversion is not allowed, even if its
			// box is checked.
			this.gbConversion.Enabled = (this.allowConversion && this.chbConvert.Checked);
		}

		private void ButtonOKOnClick(object obj, EventArgs ea) 
		{
			if (this.rbSameDir.Checked) 
			{
				// Example: "D:\Photos" gives "D:\Photos\". In the custom case with name "out", it
				// gives "D:\Photos\out\".
				this.path = this.tbPath.Text + "\\";
			}
			else 
			{
				this.path = this.tbPath.Text + "\\" + this.tbName.Text + "\\";
				try 
				{
					if (!Directory.Exists(this.path)) 
					{
						Directory.CreateDirectory(this.path);
					}
				}
				catch (Exception e) 
				{
					MainClass.Msg.Show(this, e);
					// Setting Cancel makes OnClosed skip saving and tells the caller the batch
					// should not run.
					this.DialogResult = DialogResult.Cancel;
				}
			}
		}

		private void ButtonChangeOnClick(object obj, EventArgs ea) 
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();

			try 
			{
				// An unusable start path is ignored, so the browser opens at its default location.
				fbd.SelectedPath = this.tbPath.Text;
			}
			catch 
			{}
			
			fbd.ShowNewFolderButton = true;
			if (fbd.ShowDialog() == DialogResult.OK) 
			{
				this.tbPath.Text = fbd.SelectedPath;
			}
			fbd.Dispose();

		}

		/// <summary>
		/// Afterwards, the text box is reread from CommonSettings.RenamePattern rather than from
		/// the dialog.
		/// </summary>
		private void ButtonSetRenamingOnClick(object obj, EventArgs ea) 
		{
			// set renaming
			using (RenameDialog renameDialog = new RenameDialog(this.tbRename.Text)) 
			{
				renameDialog.ShowDialog(); // modal
			}

			// update view
			this.tbRename.Text = MainClass.CommonSettings.RenamePattern; 
		}
		
		private void ButtonSetConversionOnClick(object obj, EventArgs ea) 
		{
			// set conversion
			using (ConversionDialog conversionDialog = new ConversionDialog()) 
			{
				conversionDialog.ShowDialog(); // modal
			}

			// update view
			this.UpdateConversionText();
		}

		private void UpdateConversionText() 
		{
			string filterString = "Windows Bitmap (*.bmp)|*.bmp;*.dib;*.rle|Graphics Interchange Format (*.gif)|*.gif|JPEG - JFIF Compliant (*.jpg)|*.jpg;*.jpeg;*.jfif;*.jpe|Portable Network Graphics (*.png)|*.png|Tagged Image File Format (*.tif)|*.tif;*.tiff";

			string[] filterStringParts = filterString.Split('|');
			// The filter alternates description and pattern parts, so index ConversionFormat × 2
			// picks a description. For example, 2 gives part 4, "JPEG - JFIF Compliant (*.jpg)",
			// shown as "JPEG - JFIF Compliant (.jpg)". The format must be 0–4 to stay within the
			// 10 parts.
			this.tbConvert.Text = filterStringParts[MainClass.CommonSettings.ConversionFormat << 1].Replace("*", "");
		}

		protected override void OnClosing(CancelEventArgs cea) 
		{	
			if (this.DialogResult == DialogResult.OK) 
			{
				string autoErrorMessage = "";
				// Any failing validator keeps the dialog open with the collected message.
				if (!this.textBoxValidator.ValidateAll(this, ref autoErrorMessage))
				{
					MainClass.Msg.Show(this, autoErrorMessage, MsgType.Warning); // show error message and cancel closing
					cea.Cancel = true;
				}
			}
		}

		protected override void OnClosed(EventArgs ea) 
		{
			if (this.DialogResult == DialogResult.OK)
			{
				MainClass.Settings.SetItemValue(this.Name, "Rename", this.chbRename.Checked);
				// Convert is saved only when conversion was allowed, so a disabled box never
				// overwrites the stored choice.
				if (this.allowConversion)
				{
					MainClass.Settings.SetItemValue(this.Name, "Convert", this.chbConvert.Checked);
				}
				if (!this.moveDeleteDefault)
				{
					MainClass.Settings.SetItemValue(this.Name, "MoveDelete", this.chbMoveDelete.Checked);
				}
				MainClass.CommonSettings.RenamePattern = this.tbRename.Text;
			}
		}

		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer

		private void InitializeComponent() 
		{
			this.chbRename = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.rbSameDir = new System.Windows.Forms.RadioButton();
			this.rbCustomDir = new System.Windows.Forms.RadioButton();
			this.pCustomDir = new System.Windows.Forms.Panel();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbPath = new System.Windows.Forms.TextBox();
			this.pChange = new System.Windows.Forms.Panel();
			this.tbRename = new System.Windows.Forms.TextBox();
			this.pSetRenaming = new System.Windows.Forms.Panel();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.gbRenaming = new System.Windows.Forms.GroupBox();
			this.chbConvert = new System.Windows.Forms.CheckBox();
			this.gbConversion = new System.Windows.Forms.GroupBox();
			this.tbConvert = new System.Windows.Forms.TextBox();
			this.pSetConversion = new System.Windows.Forms.Panel();
			this.chbMoveDelete = new System.Windows.Forms.CheckBox();
			this.pCustomDir.SuspendLayout();
			this.gbRenaming.SuspendLayout();
			this.gbConversion.SuspendLayout();
			this.SuspendLayout();
			// 
			// chbRename
			// 
			this.chbRename.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbRename.Location = new System.Drawing.Point(8, 152);
			this.chbRename.Name = "chbRename";
			this.chbRename.Size = new System.Drawing.Size(360, 24);
			this.chbRename.TabIndex = 0;
			this.chbRename.Text = "rename files";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Processed files will be saved to:";
			// 
			// rbSameDir
			// 
			this.rbSameDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSameDir.Location = new System.Drawing.Point(8, 32);
			this.rbSameDir.Name = "rbSameDir";
			this.rbSameDir.Size = new System.Drawing.Size(360, 24);
			this.rbSameDir.TabIndex = 2;
			this.rbSameDir.Text = "same directory";
			// 
			// rbCustomDir
			// 
			this.rbCustomDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCustomDir.Location = new System.Drawing.Point(8, 56);
			this.rbCustomDir.Name = "rbCustomDir";
			this.rbCustomDir.Size = new System.Drawing.Size(360, 24);
			this.rbCustomDir.TabIndex = 3;
			this.rbCustomDir.Text = "custom directory";
			// 
			// pCustomDir
			// 
			this.pCustomDir.Controls.Add(this.tbName);
			this.pCustomDir.Controls.Add(this.label2);
			this.pCustomDir.Controls.Add(this.tbPath);
			this.pCustomDir.Controls.Add(this.pChange);
			this.pCustomDir.Location = new System.Drawing.Point(24, 80);
			this.pCustomDir.Name = "pCustomDir";
			this.pCustomDir.Size = new System.Drawing.Size(344, 56);
			this.pCustomDir.TabIndex = 4;
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(112, 32);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(208, 20);
			this.tbName.TabIndex = 3;
			this.tbName.Text = "";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(0, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Directory name:";
			// 
			// tbPath
			// 
			this.tbPath.Location = new System.Drawing.Point(0, 0);
			this.tbPath.Name = "tbPath";
			this.tbPath.ReadOnly = true;
			this.tbPath.Size = new System.Drawing.Size(256, 20);
			this.tbPath.TabIndex = 0;
			this.tbPath.Text = "";
			// 
			// pChange
			// 
			this.pChange.Location = new System.Drawing.Point(264, 0);
			this.pChange.Name = "pChange";
			this.pChange.Size = new System.Drawing.Size(80, 24);
			this.pChange.TabIndex = 7;
			// 
			// tbRename
			// 
			this.tbRename.Location = new System.Drawing.Point(16, 24);
			this.tbRename.Name = "tbRename";
			this.tbRename.ReadOnly = true;
			this.tbRename.Size = new System.Drawing.Size(240, 20);
			this.tbRename.TabIndex = 0;
			this.tbRename.Text = "";
			// 
			// pSetRenaming
			// 
			this.pSetRenaming.Location = new System.Drawing.Point(264, 24);
			this.pSetRenaming.Name = "pSetRenaming";
			this.pSetRenaming.Size = new System.Drawing.Size(80, 24);
			this.pSetRenaming.TabIndex = 8;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(208, 400);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 8;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(288, 400);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(80, 24);
			this.pCancel.TabIndex = 9;
			// 
			// gbRenaming
			// 
			this.gbRenaming.Controls.Add(this.tbRename);
			this.gbRenaming.Controls.Add(this.pSetRenaming);
			this.gbRenaming.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbRenaming.Location = new System.Drawing.Point(8, 176);
			this.gbRenaming.Name = "gbRenaming";
			this.gbRenaming.Size = new System.Drawing.Size(360, 64);
			this.gbRenaming.TabIndex = 10;
			this.gbRenaming.TabStop = false;
			// 
			// chbConvert
			// 
			this.chbConvert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbConvert.Location = new System.Drawing.Point(8, 256);
			this.chbConvert.Name = "chbConvert";
			this.chbConvert.Size = new System.Drawing.Size(360, 24);
			this.chbConvert.TabIndex = 12;
			this.chbConvert.Text = "convert files";
			// 
			// gbConversion
			// 
			this.gbConversion.Controls.Add(this.tbConvert);
			this.gbConversion.Controls.Add(this.pSetConversion);
			this.gbConversion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbConversion.Location = new System.Drawing.Point(8, 280);
			this.gbConversion.Name = "gbConversion";
			this.gbConversion.Size = new System.Drawing.Size(360, 64);
			this.gbConversion.TabIndex = 13;
			this.gbConversion.TabStop = false;
			// 
			// tbConvert
			// 
			this.tbConvert.Location = new System.Drawing.Point(16, 24);
			this.tbConvert.Name = "tbConvert";
			this.tbConvert.ReadOnly = true;
			this.tbConvert.Size = new System.Drawing.Size(240, 20);
			this.tbConvert.TabIndex = 9;
			this.tbConvert.Text = "";
			// 
			// pSetConversion
			// 
			this.pSetConversion.Location = new System.Drawing.Point(264, 24);
			this.pSetConversion.Name = "pSetConversion";
			this.pSetConversion.Size = new System.Drawing.Size(80, 24);
			this.pSetConversion.TabIndex = 10;
			// 
			// chbMoveDelete
			// 
			this.chbMoveDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbMoveDelete.Location = new System.Drawing.Point(8, 360);
			this.chbMoveDelete.Name = "chbMoveDelete";
			this.chbMoveDelete.Size = new System.Drawing.Size(360, 24);
			this.chbMoveDelete.TabIndex = 14;
			this.chbMoveDelete.Text = "move / delete input files (original files or file names will be lost)";
			// 
			// BatchBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(378, 432);
			this.Controls.Add(this.chbMoveDelete);
			this.Controls.Add(this.gbConversion);
			this.Controls.Add(this.chbConvert);
			this.Controls.Add(this.gbRenaming);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pCustomDir);
			this.Controls.Add(this.rbCustomDir);
			this.Controls.Add(this.rbSameDir);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chbRename);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BatchBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Batch";
			this.pCustomDir.ResumeLayout(false);
			this.gbRenaming.ResumeLayout(false);
			this.gbConversion.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
