/*
 * A search-dialog panel that collects file date and file size limits and turns them into criteria
 * on SearchServiceData. The constructor reads stored settings under the control's Name, places
 * three NumberBoxes into designer panels, applies the stored values and wires clicks to
 * UpdateView, which keeps each group's enabled state in step with its checkbox or radio button.
 * UpdateQuery converts the current widget state into date and size bounds, and SaveSettings writes
 * back the same keys the constructor reads, so key names and types must change in both places
 * together. SetDefaults resets every widget to fixed values and refreshes the view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

using ImagingShop;
using ImagingShop.Services;

using WelmeRa.Controls;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// File properties criteria for SearchDialog.
	/// </summary>
	public sealed class FindFilePropertiesControl : System.Windows.Forms.UserControl, IFindControl
	{
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.RadioButton rbDateExact;
		private System.Windows.Forms.CheckBox chbDateFrom;
		private System.Windows.Forms.DateTimePicker dtpDateFrom;
		private System.Windows.Forms.DateTimePicker dtpDateTo;
		private System.Windows.Forms.CheckBox chbDateTo;
		private System.Windows.Forms.RadioButton rbDateApprox;
		private System.Windows.Forms.ComboBox cbApprox;
		/// <summary>
		/// Empty placeholder panel that the constructor fills with nbApproxNum.
		/// </summary>
		private System.Windows.Forms.Panel pApproxNum;
		private System.Windows.Forms.ComboBox cbApproxUnits;
		private System.Windows.Forms.Panel pSizeToShow;
		private System.Windows.Forms.Panel pSizeFromShow;
		private System.Windows.Forms.ComboBox cbSizeFromUnits;
		private System.Windows.Forms.CheckBox chbSizeTo;
		private System.Windows.Forms.CheckBox chbSizeFrom;
		/// <summary>
		/// Holds the from/to date pickers; enabled only while the exact-interval radio button is
		/// checked.
		/// </summary>
		private System.Windows.Forms.Panel pDateExactShow;
		private System.Windows.Forms.Panel pDateApproxShow;
		private System.Windows.Forms.Panel pSizeToNum;
		private System.Windows.Forms.Panel pSizeFromNum;
		private System.Windows.Forms.CheckBox chbDate;
		private System.Windows.Forms.CheckBox chbSize;
		private System.Windows.Forms.Panel pDateShow;
		private System.Windows.Forms.Panel pSizeShow;
		private System.Windows.Forms.ComboBox cbSizeToUnits;

		/// <summary>
		/// Created in the constructor rather than in InitializeComponent, each docked to fill its
		/// placeholder panel.
		/// </summary>
		private WelmeRa.Controls.NumberBox nbApproxNum;
		private WelmeRa.Controls.NumberBox nbSizeFrom;
		private WelmeRa.Controls.NumberBox nbSizeTo;

		/// <summary>
		/// Loaded from settings in the constructor; SaveSettings takes the flag as a parameter
		/// instead of reading this field.
		/// </summary>
		private bool isChecked = false;
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
		}

		/// <summary>
		/// Fallback for IsChecked when no "IsChecked" setting is stored.
		/// </summary>
		public bool DefaultChecked
		{
			get
			{
				return false;
			}
		}

		public string Caption
		{
			get
			{
				// The control's Name serves as the translation context.
				return MainClass.Language.Translate("File Properties", Name);
			}
		}

		public FindFilePropertiesControl()
		{
			// Must run first: it sets Name, which every settings lookup below uses as its section.
			InitializeComponent();
			// Dates
			const bool DEFAULT_SHOW_DATE = false;
			const bool DEFAULT_LAST_WRITE_DATE = false;
			const bool DEFAULT_SHOW_EXACT_DATE = false;
			const bool DEFAULT_SHOW_DATE_FROM = true;
			const bool DEFAULT_SHOW_DATE_TO = false;
			// Stored dates are short-date strings in the current culture, matching what
			// SaveSettings writes, and DateTime.Parse reads them back in that culture.
			string defaultDate = DateTime.Now.ToShortDateString();
			// Index 1 selects "newer than" in cbApprox, and units index 0 is days.
			const ushort DEFAULT_APPROX_DATE_TYPE = 1;
			const uint DEFAULT_APPROX_DATE_NUM = 1;
			const ushort DEFAULT_APPROX_DATE_UNITS = 0;
			// Size
			const bool DEFAULT_SHOW_SIZE = false;
			const bool DEFAULT_SHOW_SIZE_FROM = true;
			const uint DEFAULT_SIZE_FROM = 1;
			// Index 2 is megabytes in the units list built below.
			const ushort DEFAULT_SIZE_FROM_UNITS = 2;
			const bool DEFAULT_SHOW_SIZE_TO = false;
			const uint DEFAULT_SIZE_TO = 1;
			const ushort DEFAULT_SIZE_TO_UNITS = 2;

			// Each value comes from the settings store by section and key, with the constant as
			// the fallback.
			isChecked = (bool)MainClass.Settings.GetItemValue(Name, "IsChecked", typeof(bool), DefaultChecked);

			bool showDate = (bool)MainClass.Settings.GetItemValue(Name, "ShowDate", typeof(bool), DEFAULT_SHOW_DATE);
			bool lastWriteDate = (bool)MainClass.Settings.GetItemValue(Name, "LastWriteDate", typeof(bool), DEFAULT_LAST_WRITE_DATE);
			bool exactDate = (bool)MainClass.Settings.GetItemValue(Name, "ShowExactDate", typeof(bool), DEFAULT_SHOW_EXACT_DATE);

			bool showFrom = (bool)MainClass.Settings.GetItemValue(Name, "ShowDateFrom", typeof(bool), DEFAULT_SHOW_DATE_FROM);
			DateTime fromDate = DateTime.Parse((string)MainClass.Settings.GetItemValue(Name, "DateFrom", typeof(string), defaultDate));

			bool showTo = (bool)MainClass.Settings.GetItemValue(Name, "ShowDateTo", typeof(bool), DEFAULT_SHOW_DATE_TO);
			DateTime toDate = DateTime.Parse((string)MainClass.Settings.GetItemValue(Name, "DateTo", typeof(string), defaultDate));

			ushort approxType = (ushort)MainClass.Settings.GetItemValue(Name, "ApproxDateType", typeof(ushort), DEFAULT_APPROX_DATE_TYPE);
			uint approxNum = (uint)MainClass.Settings.GetItemValue(Name, "ApproxDateNum", typeof(uint), DEFAULT_APPROX_DATE_NUM);
			ushort approxUnits = (ushort)MainClass.Settings.GetItemValue(Name, "ApproxDateUnits", typeof(ushort), DEFAULT_APPROX_DATE_UNITS);

			bool showSize = (bool)MainClass.Settings.GetItemValue(Name, "ShowSize", typeof(bool), DEFAULT_SHOW_SIZE);

			bool sizeFrom = (bool)MainClass.Settings.GetItemValue(Name, "ShowSizeFrom", typeof(bool), DEFAULT_SHOW_SIZE_FROM);
			uint mSizeFrom = (uint)MainClass.Settings.GetItemValue(Name, "SizeFrom", typeof(uint), DEFAULT_SIZE_FROM);
			ushort sizeFromUnits = (ushort)MainClass.Settings.GetItemValue(Name, "SizeFromUnits", typeof(ushort), DEFAULT_SIZE_FROM_UNITS);

			bool sizeTo = (bool)MainClass.Settings.GetItemValue(Name,"ShowSizeTo", typeof(bool), DEFAULT_SHOW_SIZE_TO);
			uint mSizeTo = (uint)MainClass.Settings.GetItemValue(Name,"SizeTo", typeof(uint), DEFAULT_SIZE_TO);
			ushort sizeToUnits = (ushort)MainClass.Settings.GetItemValue(Name,"SizeToUnits", typeof(ushort), DEFAULT_SIZE_TO_UNITS);

			// NumberBoxes
			nbApproxNum = new WelmeRa.Controls.NumberBox();
			// Minimum 1 keeps the count and both sizes positive, and Maximum int.MaxValue bounds
			// the uint-to-int casts further down.
			nbApproxNum.Dock = DockStyle.Fill;
			nbApproxNum.Minimum = 1;
			nbApproxNum.Maximum = int.MaxValue;
			nbApproxNum.Parent = pApproxNum;

			nbSizeFrom = new WelmeRa.Controls.NumberBox();
			nbSizeFrom.Dock = DockStyle.Fill;
			nbSizeFrom.Minimum = 1;
			nbSizeFrom.Maximum = int.MaxValue;
			nbSizeFrom.Parent = pSizeFromNum;

			nbSizeTo = new WelmeRa.Controls.NumberBox();
			nbSizeTo.Dock = DockStyle.Fill;
			nbSizeTo.Minimum = 1;
			nbSizeTo.Maximum = int.MaxValue;
			nbSizeTo.Parent = pSizeToNum;

			// Units
			object[] units = {
								"bytes (B)",
								"kilobytes (KB)",
								"megabytes (MB)"
							};
			// The units must be added before SelectedIndex is set below, or those assignments
			// would be out of range; the order B, KB, MB must match the switches in UpdateQuery.
			cbSizeFromUnits.BeginUpdate();
			cbSizeFromUnits.Items.AddRange(units);
			cbSizeFromUnits.EndUpdate();
			cbSizeToUnits.BeginUpdate();
			cbSizeToUnits.Items.AddRange(units);
			cbSizeToUnits.EndUpdate();

			// Setting values
			chbDate.Checked = showDate;
			// Index 1 is "last write date/time", index 0 "creation date/time".
			cbType.SelectedIndex = lastWriteDate? 1:0;
			if (exactDate)
				rbDateExact.Checked = true;
			else
				rbDateApprox.Checked = true;
			chbDateFrom.Checked = showFrom;
			dtpDateFrom.Value = fromDate;
			chbDateTo.Checked = showTo;
			dtpDateTo.Value = toDate;
			// Stored indices go straight into SelectedIndex, so each must lie within its combo's
			// item list.
			cbApprox.SelectedIndex = approxType;
			nbApproxNum.Value = (int)approxNum;
			cbApproxUnits.SelectedIndex = approxUnits;
			chbSize.Checked = showSize;
			chbSizeFrom.Checked = sizeFrom;
			nbSizeFrom.Value = (int)mSizeFrom;
			cbSizeFromUnits.SelectedIndex = sizeFromUnits;
			chbSizeTo.Checked = sizeTo;
			nbSizeTo.Value = (int)mSizeTo;
			cbSizeToUnits.SelectedIndex = sizeToUnits;

			// Translates the control's texts after values are applied, using Name as context.
			MainClass.Language.Translate(this, Name);

			// Events
			EventHandler h = new EventHandler(UpdateView);
			// Only Click is hooked, so UpdateView runs on user clicks, not on Checked changes made
			// in code.
			chbDate.Click += h;
			rbDateExact.Click += h;
			chbDateFrom.Click += h;
			chbDateTo.Click += h;
			rbDateApprox.Click += h;
			chbSize.Click += h;
			chbSizeFrom.Click += h;
			chbSizeTo.Click += h;

			// Sets the initial enabled state from the loaded values, since no click has happened
			// yet.
			UpdateView(this, EventArgs.Empty);
		}

		public void UpdateQuery(ref SearchServiceData data)
		{
			DateTime minDate = DateTime.MinValue;
			DateTime maxDate = DateTime.MaxValue;
			// Exact mode passes the picker values with their time of day, and an unchecked bound
			// stays open at MinValue or MaxValue.
			if (rbDateExact.Checked)
			{
				if (chbDateFrom.Checked) minDate = dtpDateFrom.Value;
				if (chbDateTo.Checked) maxDate = dtpDateTo.Value;
			}
			else
			{
				// Months count as 30 days and years as 365, so 2 months gives t = 60. If no unit
				// is selected, t stays 0 and the cut-off is now.
				int t = 0;
				switch (cbApproxUnits.SelectedIndex)
				{
					case 0:
						t = nbApproxNum.Value;
						break;
					case 1:
						t = nbApproxNum.Value*30;
						break;
					case 2:
						t = nbApproxNum.Value*365;
						break;
				}
				DateTime before = DateTime.MinValue;
				DateTime after = DateTime.MinValue;
				// Index 1 ("newer than") gives [now minus t days, MaxValue]; otherwise "older
				// than" gives [MinValue, now minus t days].
				if (cbApprox.SelectedIndex == 1)
				{
					before = DateTime.Now.Subtract(new TimeSpan(t, 0, 0, 0));
					after = DateTime.MaxValue;
				}
				else
				{
					before = DateTime.MinValue;
					after = DateTime.Now.Subtract(new TimeSpan(t, 0, 0, 0));
				}
				// Both bounds are cut to midnight. At 15:30 on the 10th with 3 days, before is the
				// 7th at 15:30 and minDate becomes the 7th at 00:00. MaxValue becomes its own date
				// at 00:00.
				minDate = new DateTime(before.Year, before.Month, before.Day);
				maxDate = new DateTime(after.Year, after.Month, after.Day);
			}

			// An unchecked size bound stays 0 or long.MaxValue, leaving that side open.
			long minSize = 0;
			long maxSize = long.MaxValue;
			if (chbSizeFrom.Checked)
			{
				switch (cbSizeFromUnits.SelectedIndex)
				{
					case 0:
						minSize = nbSizeFrom.Value;
						break;
					case 1:
						// The 1024L literal makes the product long, so large values do not
						// overflow int. For example, 5 MB = 5 × 1024 × 1024 = 5242880 bytes.
						minSize = nbSizeFrom.Value*1024L;
						break;
					case 2:
						minSize = nbSizeFrom.Value*1024L*1024L;
						break;
				}
			}
			if (chbSizeTo.Checked)
			{
				switch (cbSizeToUnits.SelectedIndex)
				{
					case 0:
						maxSize = nbSizeTo.Value;
						break;
					case 1:
						maxSize = nbSizeTo.Value*1024L;
						break;
					case 2:
						maxSize = nbSizeTo.Value*1024L*1024L;
						break;
				}
			}

			// Bounds are computed even when the date or size checkbox is off; those checkboxes are
			// passed separately as the on/off flags.
			data.SetFilePropertiesCriteria(chbDate.Checked,
											cbType.SelectedIndex == 1 ? true : false,
											minDate, maxDate,
											chbSize.Checked,
											minSize, maxSize);
		}

		/// <summary>
		/// The view is refreshed at the end because setting Checked in code raises no Click, so
		/// UpdateView would not otherwise run.
		/// </summary>
		public void SetDefaults()
		{
			chbDate.Checked = false;
			cbType.SelectedIndex = 0;
			rbDateExact.Checked = true;
			DateTime t = DateTime.Now;
			chbDateFrom.Checked = true;
			dtpDateFrom.Value = t;
			chbDateTo.Checked = false;
			dtpDateTo.Value = t;
			cbApprox.SelectedIndex = 1;
			nbApproxNum.Value = 1;
			cbApproxUnits.SelectedIndex = 0;
			chbSize.Checked = false;
			chbSizeFrom.Checked = true;
			nbSizeFrom.Value = 1;
			cbSizeFromUnits.SelectedIndex = 2;
			chbSizeTo.Checked = false;
			nbSizeTo.Value = 1;
			cbSizeToUnits.SelectedIndex = 2;
			UpdateView(this, EventArgs.Empty);
		}

		/// <summary>
		/// Keys mirror those read in the constructor.
		/// </summary>
		public void SaveSettings(bool isChecked)
		{
			MainClass.Settings.SetItemValue(Name, "IsChecked", isChecked);
			// Dates
			MainClass.Settings.SetItemValue(Name, "ShowDate", chbDate.Checked);
			MainClass.Settings.SetItemValue(Name, "LastWriteDate", (cbType.SelectedIndex == 1));
			MainClass.Settings.SetItemValue(Name, "ShowExactDate", rbDateExact.Checked);
			MainClass.Settings.SetItemValue(Name, "ShowDateFrom", chbDateFrom.Checked);
			// Only the short date is stored, so the time of day is lost and the picker reloads at
			// midnight.
			MainClass.Settings.SetItemValue(Name, "DateFrom", dtpDateFrom.Value.ToShortDateString());
			MainClass.Settings.SetItemValue(Name, "ShowDateTo", chbDateTo.Checked);
			MainClass.Settings.SetItemValue(Name, "DateTo", dtpDateTo.Value.ToShortDateString());
			MainClass.Settings.SetItemValue(Name, "ApproxDateType", cbApprox.SelectedIndex);
			MainClass.Settings.SetItemValue(Name, "ApproxDateNum", nbApproxNum.Value);
			MainClass.Settings.SetItemValue(Name, "ApproxDateUnits", cbApproxUnits.SelectedIndex);
			// Size
			MainClass.Settings.SetItemValue(Name, "ShowSize", chbSize.Checked);
			MainClass.Settings.SetItemValue(Name, "ShowSizeFrom", chbSizeFrom.Checked);
			MainClass.Settings.SetItemValue(Name, "SizeFrom", nbSizeFrom.Value);
			MainClass.Settings.SetItemValue(Name, "SizeFromUnits", cbSizeFromUnits.SelectedIndex);
			MainClass.Settings.SetItemValue(Name, "ShowSizeTo", chbSizeTo.Checked);
			MainClass.Settings.SetItemValue(Name, "SizeTo", nbSizeTo.Value);
			MainClass.Settings.SetItemValue(Name, "SizeToUnits", cbSizeToUnits.SelectedIndex);
		}

		/// <summary>
		/// The panels are nested. Disabling pDateShow or pSizeShow disables everything inside it,
		/// whatever the inner checkboxes say.
		/// </summary>
		private void UpdateView(object obj, EventArgs ea)
		{
			pDateShow.Enabled = chbDate.Checked;
			dtpDateFrom.Enabled = chbDateFrom.Checked;
			dtpDateTo.Enabled = chbDateTo.Checked;
			pDateExactShow.Enabled = rbDateExact.Checked;
			pDateApproxShow.Enabled = rbDateApprox.Checked;

			pSizeShow.Enabled = chbSize.Checked;
			pSizeFromShow.Enabled = chbSizeFrom.Checked;
			pSizeToShow.Enabled = chbSizeTo.Checked;
		}

		public override string ToString()
		{
			// Anything that shows this object as text displays the translated caption.
			return Caption;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the component container is disposed here; base.Dispose takes care of the child
			// controls.
			if( disposing )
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
			this.rbDateExact = new System.Windows.Forms.RadioButton();
			this.chbDateFrom = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.dtpDateFrom = new System.Windows.Forms.DateTimePicker();
			this.dtpDateTo = new System.Windows.Forms.DateTimePicker();
			this.chbDateTo = new System.Windows.Forms.CheckBox();
			this.pDateExactShow = new System.Windows.Forms.Panel();
			this.rbDateApprox = new System.Windows.Forms.RadioButton();
			this.cbApprox = new System.Windows.Forms.ComboBox();
			this.pApproxNum = new System.Windows.Forms.Panel();
			this.cbApproxUnits = new System.Windows.Forms.ComboBox();
			this.pDateApproxShow = new System.Windows.Forms.Panel();
			this.pDateShow = new System.Windows.Forms.Panel();
			this.chbDate = new System.Windows.Forms.CheckBox();
			this.chbSize = new System.Windows.Forms.CheckBox();
			this.pSizeShow = new System.Windows.Forms.Panel();
			this.pSizeToShow = new System.Windows.Forms.Panel();
			this.pSizeToNum = new System.Windows.Forms.Panel();
			this.cbSizeToUnits = new System.Windows.Forms.ComboBox();
			this.pSizeFromShow = new System.Windows.Forms.Panel();
			this.pSizeFromNum = new System.Windows.Forms.Panel();
			this.cbSizeFromUnits = new System.Windows.Forms.ComboBox();
			this.chbSizeTo = new System.Windows.Forms.CheckBox();
			this.chbSizeFrom = new System.Windows.Forms.CheckBox();
			this.pDateExactShow.SuspendLayout();
			this.pDateApproxShow.SuspendLayout();
			this.pDateShow.SuspendLayout();
			this.pSizeShow.SuspendLayout();
			this.pSizeToShow.SuspendLayout();
			this.pSizeFromShow.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbDateExact
			// 
			this.rbDateExact.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbDateExact.Location = new System.Drawing.Point(8, 40);
			this.rbDateExact.Name = "rbDateExact";
			this.rbDateExact.Size = new System.Drawing.Size(280, 24);
			this.rbDateExact.TabIndex = 0;
			this.rbDateExact.Text = "exact time interval";
			// 
			// chbDateFrom
			// 
			this.chbDateFrom.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDateFrom.Location = new System.Drawing.Point(0, 0);
			this.chbDateFrom.Name = "chbDateFrom";
			this.chbDateFrom.Size = new System.Drawing.Size(64, 24);
			this.chbDateFrom.TabIndex = 1;
			this.chbDateFrom.Text = "from";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Type:";
			// 
			// cbType
			// 
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Items.AddRange(new object[] {
														"creation date/time",
														"last write date/time"});
			this.cbType.Location = new System.Drawing.Point(56, 8);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(232, 21);
			this.cbType.TabIndex = 3;
			// 
			// dtpDateFrom
			// 
			this.dtpDateFrom.Location = new System.Drawing.Point(64, 0);
			this.dtpDateFrom.Name = "dtpDateFrom";
			this.dtpDateFrom.Size = new System.Drawing.Size(152, 20);
			this.dtpDateFrom.TabIndex = 4;
			// 
			// dtpDateTo
			// 
			this.dtpDateTo.Location = new System.Drawing.Point(64, 24);
			this.dtpDateTo.Name = "dtpDateTo";
			this.dtpDateTo.Size = new System.Drawing.Size(152, 20);
			this.dtpDateTo.TabIndex = 6;
			// 
			// chbDateTo
			// 
			this.chbDateTo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDateTo.Location = new System.Drawing.Point(0, 24);
			this.chbDateTo.Name = "chbDateTo";
			this.chbDateTo.Size = new System.Drawing.Size(64, 24);
			this.chbDateTo.TabIndex = 5;
			this.chbDateTo.Text = "to";
			// 
			// pDateExactShow
			// 
			this.pDateExactShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.dtpDateTo,
																						 this.dtpDateFrom,
																						 this.chbDateFrom,
																						 this.chbDateTo});
			this.pDateExactShow.Location = new System.Drawing.Point(24, 64);
			this.pDateExactShow.Name = "pDateExactShow";
			this.pDateExactShow.Size = new System.Drawing.Size(216, 48);
			this.pDateExactShow.TabIndex = 7;
			// 
			// rbDateApprox
			// 
			this.rbDateApprox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbDateApprox.Location = new System.Drawing.Point(8, 120);
			this.rbDateApprox.Name = "rbDateApprox";
			this.rbDateApprox.Size = new System.Drawing.Size(280, 24);
			this.rbDateApprox.TabIndex = 8;
			this.rbDateApprox.Text = "approximate time interval";
			// 
			// cbApprox
			// 
			this.cbApprox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbApprox.Items.AddRange(new object[] {
														  "older than",
														  "newer than"});
			this.cbApprox.Location = new System.Drawing.Point(0, 0);
			this.cbApprox.Name = "cbApprox";
			this.cbApprox.Size = new System.Drawing.Size(96, 21);
			this.cbApprox.TabIndex = 9;
			// 
			// pApproxNum
			// 
			this.pApproxNum.Location = new System.Drawing.Point(104, 0);
			this.pApproxNum.Name = "pApproxNum";
			this.pApproxNum.Size = new System.Drawing.Size(60, 20);
			this.pApproxNum.TabIndex = 10;
			// 
			// cbApproxUnits
			// 
			this.cbApproxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbApproxUnits.Items.AddRange(new object[] {
															   "days",
															   "months",
															   "years"});
			this.cbApproxUnits.Location = new System.Drawing.Point(176, 0);
			this.cbApproxUnits.Name = "cbApproxUnits";
			this.cbApproxUnits.Size = new System.Drawing.Size(88, 21);
			this.cbApproxUnits.TabIndex = 11;
			// 
			// pDateApproxShow
			// 
			this.pDateApproxShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.pApproxNum,
																						  this.cbApproxUnits,
																						  this.cbApprox});
			this.pDateApproxShow.Location = new System.Drawing.Point(24, 144);
			this.pDateApproxShow.Name = "pDateApproxShow";
			this.pDateApproxShow.Size = new System.Drawing.Size(264, 24);
			this.pDateApproxShow.TabIndex = 12;
			// 
			// pDateShow
			// 
			this.pDateShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.pDateExactShow,
																					this.rbDateApprox,
																					this.pDateApproxShow,
																					this.label1,
																					this.cbType,
																					this.rbDateExact});
			this.pDateShow.Location = new System.Drawing.Point(8, 40);
			this.pDateShow.Name = "pDateShow";
			this.pDateShow.Size = new System.Drawing.Size(296, 176);
			this.pDateShow.TabIndex = 13;
			// 
			// chbDate
			// 
			this.chbDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbDate.Location = new System.Drawing.Point(8, 8);
			this.chbDate.Name = "chbDate";
			this.chbDate.Size = new System.Drawing.Size(296, 24);
			this.chbDate.TabIndex = 14;
			this.chbDate.Text = "file date";
			// 
			// chbSize
			// 
			this.chbSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSize.Location = new System.Drawing.Point(312, 8);
			this.chbSize.Name = "chbSize";
			this.chbSize.Size = new System.Drawing.Size(136, 24);
			this.chbSize.TabIndex = 15;
			this.chbSize.Text = "file size";
			// 
			// pSizeShow
			// 
			this.pSizeShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.pSizeToShow,
																					this.pSizeFromShow,
																					this.chbSizeTo,
																					this.chbSizeFrom});
			this.pSizeShow.Location = new System.Drawing.Point(312, 40);
			this.pSizeShow.Name = "pSizeShow";
			this.pSizeShow.Size = new System.Drawing.Size(136, 176);
			this.pSizeShow.TabIndex = 16;
			// 
			// pSizeToShow
			// 
			this.pSizeToShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.pSizeToNum,
																					  this.cbSizeToUnits});
			this.pSizeToShow.Location = new System.Drawing.Point(8, 120);
			this.pSizeToShow.Name = "pSizeToShow";
			this.pSizeToShow.Size = new System.Drawing.Size(120, 48);
			this.pSizeToShow.TabIndex = 7;
			// 
			// pSizeToNum
			// 
			this.pSizeToNum.Location = new System.Drawing.Point(0, 0);
			this.pSizeToNum.Name = "pSizeToNum";
			this.pSizeToNum.Size = new System.Drawing.Size(60, 20);
			this.pSizeToNum.TabIndex = 2;
			// 
			// cbSizeToUnits
			// 
			this.cbSizeToUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSizeToUnits.Location = new System.Drawing.Point(0, 24);
			this.cbSizeToUnits.Name = "cbSizeToUnits";
			this.cbSizeToUnits.Size = new System.Drawing.Size(121, 21);
			this.cbSizeToUnits.TabIndex = 4;
			// 
			// pSizeFromShow
			// 
			this.pSizeFromShow.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.pSizeFromNum,
																						this.cbSizeFromUnits});
			this.pSizeFromShow.Location = new System.Drawing.Point(8, 32);
			this.pSizeFromShow.Name = "pSizeFromShow";
			this.pSizeFromShow.Size = new System.Drawing.Size(120, 48);
			this.pSizeFromShow.TabIndex = 6;
			// 
			// pSizeFromNum
			// 
			this.pSizeFromNum.Location = new System.Drawing.Point(0, 0);
			this.pSizeFromNum.Name = "pSizeFromNum";
			this.pSizeFromNum.Size = new System.Drawing.Size(60, 20);
			this.pSizeFromNum.TabIndex = 2;
			// 
			// cbSizeFromUnits
			// 
			this.cbSizeFromUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSizeFromUnits.Location = new System.Drawing.Point(0, 24);
			this.cbSizeFromUnits.Name = "cbSizeFromUnits";
			this.cbSizeFromUnits.Size = new System.Drawing.Size(121, 21);
			this.cbSizeFromUnits.TabIndex = 4;
			// 
			// chbSizeTo
			// 
			this.chbSizeTo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSizeTo.Location = new System.Drawing.Point(8, 96);
			this.chbSizeTo.Name = "chbSizeTo";
			this.chbSizeTo.Size = new System.Drawing.Size(120, 24);
			this.chbSizeTo.TabIndex = 1;
			this.chbSizeTo.Text = "to";
			// 
			// chbSizeFrom
			// 
			this.chbSizeFrom.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbSizeFrom.Location = new System.Drawing.Point(8, 8);
			this.chbSizeFrom.Name = "chbSizeFrom";
			this.chbSizeFrom.Size = new System.Drawing.Size(120, 24);
			this.chbSizeFrom.TabIndex = 0;
			this.chbSizeFrom.Text = "from";
			// 
			// FindFilePropertiesControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pSizeShow,
																		  this.chbSize,
																		  this.chbDate,
																		  this.pDateShow});
			this.Name = "FindFilePropertiesControl";
			this.Size = new System.Drawing.Size(456, 224);
			this.pDateExactShow.ResumeLayout(false);
			this.pDateApproxShow.ResumeLayout(false);
			this.pDateShow.ResumeLayout(false);
			this.pSizeShow.ResumeLayout(false);
			this.pSizeToShow.ResumeLayout(false);
			this.pSizeFromShow.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
