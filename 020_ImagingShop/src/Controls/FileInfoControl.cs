/*
 * Shows and edits the properties of one or more selected files or directories as a tab page. The
 * constructor compares each property across the whole selection and fills a field only where every
 * entry agrees, leaving it blank, "-" or indeterminate otherwise. Validate checks the edited text
 * and any rename against existing entries, and ApplyChanges writes back only the fields still set,
 * then calls SaveChanges on every entry. For directories, sizes and counts are not known up front:
 * once the window handle exists, a low-priority background counter reports progress, which is
 * marshalled to the UI thread and redrawn at most about once per second.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using WelmeRa.Components;
using ImagingShop.Services;
using CommandInterface;
using ViewerControls;

namespace ImagingShop.Controls
{
	public sealed class FileInfoControl : System.Windows.Forms.UserControl, IInfoProviderControl
	{
		#region Constants
		private const int DEFAULT_WIDTH = 360;
		private const int DEFAULT_HEIGHT = 304;
		private const int REFRESH_PERIOD = 1000;
		#endregion

		#region Designer Controls
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.TextBox tbCreationDate;
		private System.Windows.Forms.TextBox tbCreationTime;
		private System.Windows.Forms.Label lLastWriteTime;
		private System.Windows.Forms.CheckBox chbArchive;
		private System.Windows.Forms.CheckBox chbReadOnly;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lImages;
		private System.Windows.Forms.Label lSizeImages;
		private System.Windows.Forms.Label lSizeTotal;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lFiles;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lExtension;
		private System.Windows.Forms.Label label3;
		#endregion

		#region Other Controls
		/// <summary>
		/// The selection being shown. Members index element 0, so the array must hold at least one
		/// entry, and the choice between the directory and file branches is made from that first
		/// entry alone.
		/// </summary>
		private FileInfo[] fileInfo;
		private TextBoxValidator textBoxValidator;
		private DateTimeValidator dateTimeValidatorDate;
		#endregion

		#region Instance Variables
		private System.ComponentModel.Container components;
		private FileCounterData fileCounterData;

		/// <summary>
		/// Set once the window handle is gone, so late counter callbacks return before trying to
		/// Invoke onto a control that no longer has a handle.
		/// </summary>
		private bool handleDestroyed = false;

		/// <summary>
		/// Time of the last progress redraw; starting at MinValue makes the first progress event
		/// display at once.
		/// </summary>
		private DateTime dtStart = DateTime.MinValue;
		#endregion

		#region Other Counter Variables
		private FileCounter fileCounter;
		#endregion

		#region Properties
		public string TabName
		{
			get
			{
				string type;
				// Picks singular or plural from the array length before translating, e.g. three
				// directories give "Directories".
				if (fileInfo[0].IsDirectory)
				{
					type = fileInfo.Length == 1 ? "Directory" : "Directories";
				}
				else
				{
					type = fileInfo.Length == 1 ? "File" : "Files";
				}
				return MainClass.Language.Translate(type, this.Name);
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

		public bool StretchMe
		{
			get
			{
				return false;
			}
		}

		private string NewPath
		{
			get
			{
				// The extension is always kept and only the base name is replaced, e.g. C:\a\b.jpg
				// with the name "c" gives C:\a\c.jpg.
				// (joined with the system's separator, so an unchanged name gives the same path)
				return Path.Combine(Path.GetDirectoryName(fileInfo[0].Path), tbName.Text + Path.GetExtension(fileInfo[0].Path));
			}
		}
		#endregion

		public FileInfoControl(FileInfo[] fileInfo)
		{
			InitializeComponent();

			this.fileInfo = fileInfo;

			// validation of same values
			SameValuesChecker svc = new SameValuesChecker();
			// common stack for all properties
			Stack stack = new Stack();

			// for files
			if (fileInfo.Length==1 && !fileInfo[0].IsRoot)
			{
				tbName.Text = Path.GetFileNameWithoutExtension(fileInfo[0].Path);
			}
			else
			{
				tbName.Enabled = false;
			}

			// filling the extension
			foreach (FileInfo fi in fileInfo)
			{
				stack.Push(Path.GetExtension(fi.Path));
			}
			// A mixed selection such as .jpg and .png shows "-" instead of an extension.
			if (svc.Check(stack))
			{
				lExtension.Text = Path.GetExtension(fileInfo[0].Path).ToUpper();
			}
			else
			{
				lExtension.Text = "-";
			}

			// filling the creation time date
			foreach (FileInfo fi in fileInfo)
			{
				stack.Push(fi.CreationTimeDate);
			}
			// When creation dates differ the box stays empty; ApplyChanges treats an empty box as
			// "leave unchanged", so the mixed dates are kept.
			if (svc.Check(stack))
			{
				tbCreationDate.Text = fileInfo[0].CreationTimeDate.ToShortDateString();
			}

			// filling the creation time time
			foreach (FileInfo fi in fileInfo)
			{
				stack.Push(fi.CreationTimeTime);
			}
			if (svc.Check(stack))
			{
				tbCreationTime.Text = fileInfo[0].CreationTimeTime.ToLongTimeString();
			}

			// filling the last write time
			if (fileInfo[0].IsDirectory)
			{
				lLastWriteTime.Text = "-";
			}
			else
			{
				// filling the last write time date
				foreach (FileInfo fi in fileInfo)
				{
					stack.Push(fi.LastWriteTime);
				}
				if (svc.Check(stack))
				{
					lLastWriteTime.Text = fileInfo[0].LastWriteTime.ToShortDateString() + ", " + fileInfo[0].LastWriteTime.ToLongTimeString();
				}
				else
				{
					lLastWriteTime.Text = "-";
				}

				// filing the size and images
				long totalSize = 0;
				foreach (FileInfo fi in fileInfo)
				{
					totalSize += fi.Length;
				}
				// For plain files the image and total rows show the same figures, e.g. three files
				// of 1000 bytes each show 3000 bytes and a count of 3 in both rows.
				lSizeImages.Text = lSizeTotal.Text = this.GetSizeString(totalSize);
				// filing the images
				lImages.Text = lFiles.Text = NumberFormatter.Format(fileInfo.Length.ToString());
			}

			// filling the attributes
			if (fileInfo[0].IsDirectory)
			{
				chbArchive.Enabled = false;
				chbReadOnly.Enabled = false;
			}
			else
			{
				// archive
				foreach (FileInfo fi in fileInfo)
				{
					stack.Push(fi.IsArchive);
				}
				if (svc.Check(stack))
				{
					chbArchive.Checked = fileInfo[0].IsArchive;
				}
				else
				{
					// Differing flags show the third state; ApplyChanges skips an indeterminate
					// box, so each file keeps its own flag.
					chbArchive.CheckState = CheckState.Indeterminate;
				}

				// readonly
				foreach (FileInfo fi in fileInfo)
				{
					stack.Push(fi.IsReadOnly);
				}
				if (svc.Check(stack))
				{
					chbReadOnly.Checked = fileInfo[0].IsReadOnly;
				}
				else
				{
					chbReadOnly.CheckState = CheckState.Indeterminate;
				}
			}

			textBoxValidator = new TextBoxValidator();
			if (tbName.Enabled)
			{
				textBoxValidator.SetValidator(tbName, new PathValidator("Insert a valid file name", "Invalid file name", false, true));
			}

			// Hint texts embed today's date and time in the current format as an example of the
			// expected input.
			string valildInsert = MainClass.Language.Translate("Insert a valid date\n(e.g.", Name) + " " + DateTime.Now.ToShortDateString() + ")";
			string invalidInsert = MainClass.Language.Translate("Invalid text\n(correct is e.g.", Name) + " " + DateTime.Now.ToShortDateString() + ")";
			dateTimeValidatorDate = new DateTimeValidator(valildInsert, invalidInsert);

			string validTime = MainClass.Language.Translate("Insert a valid time\n(e.g.", Name) + " " + DateTime.Now.ToLongTimeString() + ")";
			string invalidTime = MainClass.Language.Translate("Invalid text\n(correct is e.g.", Name) + " " + DateTime.Now.ToLongTimeString() + ")";
			DateTimeValidator dateTimeValidatorTime = new DateTimeValidator(validTime, invalidTime);

			textBoxValidator.SetValidator(tbCreationDate, dateTimeValidatorDate);
			textBoxValidator.SetValidator(tbCreationTime, dateTimeValidatorTime);

			MainClass.Language.Translate(this, this.Name);
		}

		public bool Validate(ref string msg)
		{
			// The text box validators run first, so a bad date, time or name is reported before
			// any file system lookup.
			if (!textBoxValidator.ValidateAll(this, ref msg))
			{
				return false;
			}

			string newPath = NewPath;
			
			// directory name validation
			if (fileInfo[0].IsDirectory && tbName.Enabled && (fileInfo[0].Path.Replace("\\\\", "\\").ToLower() != newPath.Replace("\\\\", "\\").ToLower()) && Directory.Exists(newPath))
			{
				msg = MainClass.Language.Translate("Directory already exists.", this.Name);
				return false;
			}

			// file name validation
			if (!fileInfo[0].IsDirectory && tbName.Enabled && (fileInfo[0].Path.Replace("\\\\", "\\").ToLower() != newPath.Replace("\\\\", "\\").ToLower()) && File.Exists(newPath))
			{
				msg = MainClass.Language.Translate("File already exists.", this.Name);
				return false;
			}

			return true;
		}

		public void ApplyChanges()
		{
			// name
			if (tbName.Text != "")
			{
				fileInfo[0].Path = NewPath;
			}
			// creation date
			if (tbCreationDate.Text != "")
			{
				// Every selected entry gets the same date; the time part is set separately below.
				foreach (FileInfo fi in fileInfo)
				{
					fi.CreationTimeDate = dateTimeValidatorDate.ParseDateTime(tbCreationDate.Text, null);
				}
			}
			// creation time
			if (tbCreationTime.Text != "")
			{
				foreach (FileInfo fi in fileInfo)
				{
					fi.CreationTimeTime = dateTimeValidatorDate.ParseDateTime(null, tbCreationTime.Text);
				}
			}
			// attributes
			// archive
			if (chbArchive.Enabled && chbArchive.CheckState != CheckState.Indeterminate)
			{
				foreach (FileInfo fi in fileInfo)
				{
					fi.IsArchive = chbArchive.Checked;
				}
			}
			// readonly
			if (chbReadOnly.Enabled && chbReadOnly.CheckState != CheckState.Indeterminate)
			{
				foreach (FileInfo fi in fileInfo)
				{
					fi.IsReadOnly = chbReadOnly.Checked;
				}
			}

			// SaveChanges runs on each entry only after all of its properties have been assigned.
			foreach (FileInfo fi in fileInfo)
			{
				fi.SaveChanges();
			}
		}

		public void CancelChanges()
		{
		}

		public void SetDefaults()
		{
		}

		#region Events and Event Handlers
		private void FileCounterOnShowProgress(object obj, ShowProgressEventArgs spea)
		{
			if (handleDestroyed) { return; }
			// When raised off the UI thread, the event is re-sent through Invoke, so the labels
			// are only touched on the UI thread.
			if (this.InvokeRequired)
			{
				ShowProgressEventHandler progressEvent =
					new ShowProgressEventHandler(FileCounterOnShowProgress);
				this.Invoke(progressEvent, new object[] { obj, spea });
			}
			else
			{
				DateTime dtEnd = DateTime.Now;
				TimeSpan ts = dtEnd.Subtract(dtStart);
				// Redraws are throttled to REFRESH_PERIOD. With events at 0 ms, 400 ms and 1100 ms
				// after a redraw, only the one at 1100 ms updates the labels.
				if (ts.TotalMilliseconds > REFRESH_PERIOD)
				{
					dtStart = dtEnd;
					ShowCount(spea);
				}
			}
		}

		private void FileCounterOnFinished(object obj, ShowProgressEventArgs spea)
		{
			if (handleDestroyed) { return; }
			if (this.InvokeRequired)
			{
				this.Invoke(new ShowProgressEventHandler(FileCounterOnFinished), new object[] { obj, spea });
				return;
			}
			// The final result skips the throttle, so the last counts always appear.
			ShowCount(spea);
		}

		private void ShowCount(ShowProgressEventArgs spea)
		{
			FileCounterData fcd = (FileCounterData)spea.Data;

			string size1 = GetSizeString(fcd.SumSizeImages);
			string size2 = GetSizeString(fcd.SumSizeTotal);
			string images1 = NumberFormatter.Format(fcd.Images.ToString());
			string images2 = NumberFormatter.Format(fcd.Files.ToString());

			// An unfinished count gets " ..." after every value to mark it as partial.
			if (spea.Covered < spea.Total)
			{
				size1 += " ...";
				size2 += " ...";
				images1 += " ...";
				images2 += " ...";
			}

			lSizeImages.Text = size1;
			lSizeTotal.Text = size2;
			lImages.Text = images1;
			lFiles.Text = images2;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Formats a byte count as the RawSize text followed by the exact number of bytes in
		/// parentheses with a "B" suffix.
		/// </summary>
		private string GetSizeString(long size)
		{
			return RawSize.GetRawSize(size) + " (" + NumberFormatter.Format(size.ToString()) + " B)";
		}
		#endregion

		protected override void OnHandleCreated(System.EventArgs ea)
		{
			base.OnHandleCreated(ea);
			// The counter starts here rather than in the constructor, so Invoke has a handle to
			// marshal progress onto. Only directory selections are counted.
			if (fileInfo[0].IsDirectory)
			{
				string[] names = new string[fileInfo.Length];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = fileInfo[i].Path;
				}
				fileCounterData = new FileCounterData(names);
				fileCounter = new FileCounter();
				// Counting runs in the background at the lowest thread priority while the dialog
				// stays responsive.
				fileCounter.Background = true;
				fileCounter.Priority = System.Threading.ThreadPriority.Lowest;
				fileCounter.ShowProgress += new ShowProgressEventHandler(FileCounterOnShowProgress);
				fileCounter.Finished += new ShowProgressEventHandler(FileCounterOnFinished);
				fileCounter.StartAsync(fileCounterData);
			}
		}

		protected override void OnHandleDestroyed(System.EventArgs ea)
		{
			handleDestroyed = true;
			base.OnHandleDestroyed(ea);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A running count is stopped on disposal, alongside handleDestroyed, which guards
				// any callback still in flight.
				if (fileCounter != null) { fileCounter.Stop(); }
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.tbCreationDate = new System.Windows.Forms.TextBox();
			this.tbCreationTime = new System.Windows.Forms.TextBox();
			this.lLastWriteTime = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lSizeImages = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.chbArchive = new System.Windows.Forms.CheckBox();
			this.chbReadOnly = new System.Windows.Forms.CheckBox();
			this.lImages = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lSizeTotal = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lFiles = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lExtension = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Creation Time:";
			// 
			// tbName
			// 
			this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbName.Location = new System.Drawing.Point(152, 8);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(216, 20);
			this.tbName.TabIndex = 2;
			this.tbName.Text = "";
			// 
			// tbCreationDate
			// 
			this.tbCreationDate.Location = new System.Drawing.Point(152, 72);
			this.tbCreationDate.Name = "tbCreationDate";
			this.tbCreationDate.Size = new System.Drawing.Size(96, 20);
			this.tbCreationDate.TabIndex = 3;
			this.tbCreationDate.Text = "";
			// 
			// tbCreationTime
			// 
			this.tbCreationTime.Location = new System.Drawing.Point(272, 72);
			this.tbCreationTime.Name = "tbCreationTime";
			this.tbCreationTime.Size = new System.Drawing.Size(96, 20);
			this.tbCreationTime.TabIndex = 4;
			this.tbCreationTime.Text = "";
			// 
			// lLastWriteTime
			// 
			this.lLastWriteTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lLastWriteTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lLastWriteTime.Location = new System.Drawing.Point(152, 104);
			this.lLastWriteTime.Name = "lLastWriteTime";
			this.lLastWriteTime.Size = new System.Drawing.Size(232, 23);
			this.lLastWriteTime.TabIndex = 12;
			// 
			// label10
			// 
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Location = new System.Drawing.Point(8, 104);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(136, 23);
			this.label10.TabIndex = 11;
			this.label10.Text = "Last Write Time:";
			// 
			// lSizeImages
			// 
			this.lSizeImages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lSizeImages.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lSizeImages.Location = new System.Drawing.Point(152, 136);
			this.lSizeImages.Name = "lSizeImages";
			this.lSizeImages.Size = new System.Drawing.Size(232, 23);
			this.lSizeImages.TabIndex = 14;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(8, 136);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(136, 23);
			this.label6.TabIndex = 13;
			this.label6.Text = "Size (image(s)):";
			// 
			// chbArchive
			// 
			this.chbArchive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbArchive.Location = new System.Drawing.Point(8, 272);
			this.chbArchive.Name = "chbArchive";
			this.chbArchive.Size = new System.Drawing.Size(128, 24);
			this.chbArchive.TabIndex = 15;
			this.chbArchive.Text = "archive";
			this.chbArchive.ThreeState = true;
			// 
			// chbReadOnly
			// 
			this.chbReadOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbReadOnly.Location = new System.Drawing.Point(144, 272);
			this.chbReadOnly.Name = "chbReadOnly";
			this.chbReadOnly.Size = new System.Drawing.Size(128, 24);
			this.chbReadOnly.TabIndex = 16;
			this.chbReadOnly.Text = "read only";
			this.chbReadOnly.ThreeState = true;
			// 
			// lImages
			// 
			this.lImages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lImages.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lImages.Location = new System.Drawing.Point(152, 200);
			this.lImages.Name = "lImages";
			this.lImages.Size = new System.Drawing.Size(232, 23);
			this.lImages.TabIndex = 18;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(8, 200);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(136, 23);
			this.label4.TabIndex = 17;
			this.label4.Text = "Images:";
			// 
			// lSizeTotal
			// 
			this.lSizeTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lSizeTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lSizeTotal.Location = new System.Drawing.Point(152, 168);
			this.lSizeTotal.Name = "lSizeTotal";
			this.lSizeTotal.Size = new System.Drawing.Size(232, 23);
			this.lSizeTotal.TabIndex = 20;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(8, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(136, 23);
			this.label5.TabIndex = 19;
			this.label5.Text = "Size (total):";
			// 
			// lFiles
			// 
			this.lFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lFiles.Location = new System.Drawing.Point(152, 232);
			this.lFiles.Name = "lFiles";
			this.lFiles.Size = new System.Drawing.Size(232, 23);
			this.lFiles.TabIndex = 22;
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Location = new System.Drawing.Point(8, 232);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(136, 23);
			this.label7.TabIndex = 21;
			this.label7.Text = "Files:";
			// 
			// lExtension
			// 
			this.lExtension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lExtension.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lExtension.Location = new System.Drawing.Point(152, 40);
			this.lExtension.Name = "lExtension";
			this.lExtension.Size = new System.Drawing.Size(232, 24);
			this.lExtension.TabIndex = 23;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(8, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(136, 23);
			this.label3.TabIndex = 24;
			this.label3.Text = "Extension:";
			// 
			// FileInfoControl
			// 
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lExtension);
			this.Controls.Add(this.lFiles);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.lSizeTotal);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.lImages);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.chbReadOnly);
			this.Controls.Add(this.chbArchive);
			this.Controls.Add(this.lSizeImages);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.lLastWriteTime);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.tbCreationTime);
			this.Controls.Add(this.tbCreationDate);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "FileInfoControl";
			this.Size = new System.Drawing.Size(392, 304);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
