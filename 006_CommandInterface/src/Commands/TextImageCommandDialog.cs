/*
 * Lets the user edit the text tool's drawing options on a clone of its command, then copies them
 * back. Font and colour go into the clone as soon as their pickers close. Opacity, angle, brush,
 * pen, dash cap, pen size and antialiasing stay in the controls until UpdateCommand reads them at
 * OK. UpdateView is the one place that fills the controls from the clone, under the updating flag.
 * Defaults resets only the clone, so the tool's command changes only in ButtonOKOnClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Languages;
using WelmeRa.Forms;
using WelmeRa.Controls;
using CommandInterface.Tools;

namespace CommandInterface.Commands
{
	/// <summary>
	/// Options of the text tool (font, colour, opacity, brush, outline pen, angle,
	/// antialiasing). The dialog edits a copy of the tool's command; OK hands the values to the
	/// tool's command and the tool repaints.
	/// </summary>
	public sealed class TextImageCommandDialog : Form
	{
		#region Fields

		/// <summary>
		/// Number of DashStyle values listed in cbPen, 0 (Solid) to 4 (DashDotDot); Custom is 5.
		/// </summary>
		private const int DASH_STYLES = 5;

		private TextTool tool;
		private TextImageCommand cmd;
		private Language language;
		/// <summary>
		/// True while UpdateView fills the controls, so their events are ignored.
		/// </summary>
		private bool updating;

		private Label lFont;
		private Panel pFont;
		private Label lColor;
		private Panel pColor;
		private Panel pOpacity;
		private Panel pAngle;
		private Label lBrush;
		private ComboBox cbBrush;
		private CheckBox chbUsePen;
		private Label lPen;
		private ComboBox cbPen;
		private Label lPenDashCap;
		private ComboBox cbPenDashCap;
		private Panel pPenSize;
		private CheckBox chbAntialiasing;
		private Panel pOK;
		private Panel pCancel;
		private Panel pDefaults;
		private Container components = null;

		private PushButton bFont;
		private TrackBoxText tbtOpacity;
		private TrackBoxText tbtAngle;
		private TrackBoxText tbtPenSize;

		#endregion

		#region Constructors

		public TextImageCommandDialog(TextTool tool, Language language)
		{
			InitializeComponent();

			this.tool = tool;
			this.language = language;
			// The copy keeps the tool unchanged until OK.
			this.cmd = (TextImageCommand)tool.Command.Clone();

			// Its ButtonOK and ButtonDefaults are wired to this dialog's handlers below.
			FenviriaForm fenviriaForm = new FenviriaForm(this, pOK, pCancel, pDefaults, null);

			bFont = new PushButton("Font...");
			bFont.Dock = DockStyle.Fill;
			bFont.Parent = pFont;

			tbtOpacity = new TrackBoxText("Opacity", 0, 255);
			tbtOpacity.Dock = DockStyle.Fill;
			tbtOpacity.Parent = pOpacity;
			// Whole numbers from 0 to 255, so the byte cast in UpdateCommand never wraps.
			tbtOpacity.Round = 0;

			tbtAngle = new TrackBoxText("Angle", -180, 180);
			tbtAngle.Dock = DockStyle.Fill;
			tbtAngle.Parent = pAngle;
			tbtAngle.Round = 1;

			// The lower bound of 0.1 keeps the outline pen wider than zero.
			tbtPenSize = new TrackBoxText("Pen size", 0.1, 100);
			tbtPenSize.Dock = DockStyle.Fill;
			tbtPenSize.Parent = pPenSize;
			tbtPenSize.Round = 1;

			// Brush 0 is solid, n is hatch style n - 1 (see TextImageJob).
			cbBrush.Items.Add("Solid");
			// Items follow the HatchStyle values from Min to Max, each one place after "Solid", so
			// item index equals the command's Brush value.
			for (int i = (int)HatchStyle.Min; i <= (int)HatchStyle.Max; i++)
			{
				cbBrush.Items.Add(((HatchStyle)i).ToString());
			}
			// Pen is a DashStyle (Custom left out).
			for (int i = 0; i < DASH_STYLES; i++)
			{
				cbPen.Items.Add(((DashStyle)i).ToString());
			}
			cbPenDashCap.Items.AddRange(new object[] {"Flat", "Round", "Triangle"});

			language.Translate(this, Name);

			bFont.Click += new EventHandler(ButtonFontOnClick);
			pColor.Click += new EventHandler(PanelColorOnClick);
			chbUsePen.Click += new EventHandler(CheckBoxUsePenOnClick);
			fenviriaForm.ButtonOK.Click += new EventHandler(ButtonOKOnClick);
			fenviriaForm.ButtonDefaults.Click += new EventHandler(ButtonDefaultsOnClick);

			// Runs after the combo boxes are filled, because setting SelectedIndex needs their
			// items.
			UpdateView();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows the values of the command copy.
		/// </summary>
		private void UpdateView()
		{
			updating = true;

			lFont.Text = cmd.FontName + ", " + cmd.FontSize + " px";
			pColor.BackColor = cmd.FontColor;
			tbtOpacity.Value = cmd.Opacity;
			// The angle is kept in radians; the dialog shows degrees with the sign the tool's
			// description uses.
			tbtAngle.Value = Math.Round(-cmd.Angle * 180 / Math.PI, 1);
			// Stored values past the last item select the last item instead of throwing.
			cbBrush.SelectedIndex = Math.Min((int)cmd.Brush, cbBrush.Items.Count - 1);
			chbUsePen.Checked = cmd.UsePen;
			cbPen.SelectedIndex = Math.Min((int)cmd.Pen, cbPen.Items.Count - 1);
			cbPenDashCap.SelectedIndex = Math.Min((int)cmd.PenDashCap, cbPenDashCap.Items.Count - 1);
			tbtPenSize.Value = cmd.PenSize;
			chbAntialiasing.Checked = cmd.Antialiasing;
			EnablePenControls();

			updating = false;
		}

		/// <summary>
		/// Takes the values from the controls into the command copy.
		/// </summary>
		private void UpdateCommand()
		{
			cmd.Opacity = (byte)tbtOpacity.Value;
			cmd.Angle = (float)(-tbtAngle.Value * Math.PI / 180);
			// SelectedIndex is -1 with no selection; clamping to 0 keeps the ushort cast from
			// wrapping to 65535.
			cmd.Brush = (ushort)Math.Max(cbBrush.SelectedIndex, 0);
			cmd.UsePen = chbUsePen.Checked;
			cmd.Pen = (ushort)Math.Max(cbPen.SelectedIndex, 0);
			cmd.PenDashCap = (ushort)Math.Max(cbPenDashCap.SelectedIndex, 0);
			cmd.PenSize = (float)tbtPenSize.Value;
			cmd.Antialiasing = chbAntialiasing.Checked;
		}

		private void EnablePenControls()
		{
			cbPen.Enabled = chbUsePen.Checked;
			cbPenDashCap.Enabled = chbUsePen.Checked;
			pPenSize.Enabled = chbUsePen.Checked;
		}

		#endregion

		#region Events

		private void ButtonFontOnClick(object obj, EventArgs ea)
		{
			FontDialog fontDialog = new FontDialog();
			fontDialog.ShowColor = false;
			try
			{
				// The Font constructor throws ArgumentException for an unusable name or a size of
				// 0; the dialog then opens with its own default font.
				fontDialog.Font = new Font(cmd.FontName, cmd.FontSize, (FontStyle)(int)cmd.FontStyle, GraphicsUnit.Pixel);
			}
			catch (ArgumentException)
			{
			}
			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				Font font = fontDialog.Font;
				cmd.FontName = font.Name;
				// The command's size is in pixels.
				cmd.FontSize = (ushort)Math.Round(font.Unit == GraphicsUnit.Pixel ? font.Size : font.SizeInPoints * 96 / 72);
				cmd.FontStyle = (uint)font.Style;
				lFont.Text = cmd.FontName + ", " + cmd.FontSize + " px";
			}
			fontDialog.Dispose();
		}

		private void PanelColorOnClick(object obj, EventArgs ea)
		{
			ColorDialog colorDialog = new ColorDialog();
			colorDialog.AllowFullOpen = true;
			colorDialog.AnyColor = true;
			colorDialog.Color = pColor.BackColor;
			if (colorDialog.ShowDialog() == DialogResult.OK)
			{
				cmd.FontColor = colorDialog.Color;
				pColor.BackColor = colorDialog.Color;
			}
			colorDialog.Dispose();
		}

		private void CheckBoxUsePenOnClick(object obj, EventArgs ea)
		{
			// Checks the updating flag, so only a user's click re-enables the pen controls here.
			if (updating) return;

			EnablePenControls();
		}

		private void ButtonDefaultsOnClick(object obj, EventArgs ea)
		{
			// Resets every option of the clone, font and colour included; the tool is untouched
			// until OK.
			cmd.SetPreset(cmd.DefaultPreset);
			UpdateView();
		}

		private void ButtonOKOnClick(object obj, EventArgs ea)
		{
			// Reads the controls first, since until now only font and colour were in the clone.
			UpdateCommand();
			// Text and position stay the tool's own; only the options are handed over.
			TextImageCommand target = tool.Command;
			target.FontName = cmd.FontName;
			target.FontSize = cmd.FontSize;
			target.FontStyle = cmd.FontStyle;
			target.FontColor = cmd.FontColor;
			target.Opacity = cmd.Opacity;
			target.UsePen = cmd.UsePen;
			target.Brush = cmd.Brush;
			target.Pen = cmd.Pen;
			target.PenSize = cmd.PenSize;
			target.PenDashCap = cmd.PenDashCap;
			target.Antialiasing = cmd.Antialiasing;
			target.Angle = cmd.Angle;
			// Called after every field is copied, so the tool applies the complete set at once.
			tool.ApplySettings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lFont = new System.Windows.Forms.Label();
			this.pFont = new System.Windows.Forms.Panel();
			this.lColor = new System.Windows.Forms.Label();
			this.pColor = new System.Windows.Forms.Panel();
			this.pOpacity = new System.Windows.Forms.Panel();
			this.pAngle = new System.Windows.Forms.Panel();
			this.lBrush = new System.Windows.Forms.Label();
			this.cbBrush = new System.Windows.Forms.ComboBox();
			this.chbUsePen = new System.Windows.Forms.CheckBox();
			this.lPen = new System.Windows.Forms.Label();
			this.cbPen = new System.Windows.Forms.ComboBox();
			this.lPenDashCap = new System.Windows.Forms.Label();
			this.cbPenDashCap = new System.Windows.Forms.ComboBox();
			this.pPenSize = new System.Windows.Forms.Panel();
			this.chbAntialiasing = new System.Windows.Forms.CheckBox();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.pDefaults = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// lFont
			// 
			this.lFont.Location = new System.Drawing.Point(8, 12);
			this.lFont.Name = "lFont";
			this.lFont.Size = new System.Drawing.Size(200, 16);
			// 
			// pFont
			// 
			this.pFont.Location = new System.Drawing.Point(216, 8);
			this.pFont.Name = "pFont";
			this.pFont.Size = new System.Drawing.Size(88, 24);
			// 
			// lColor
			// 
			this.lColor.Location = new System.Drawing.Point(8, 44);
			this.lColor.Name = "lColor";
			this.lColor.Size = new System.Drawing.Size(104, 16);
			this.lColor.Text = "Color";
			// 
			// pColor
			// 
			this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pColor.Location = new System.Drawing.Point(120, 40);
			this.pColor.Name = "pColor";
			this.pColor.Size = new System.Drawing.Size(48, 24);
			// 
			// pOpacity
			// 
			this.pOpacity.Location = new System.Drawing.Point(8, 72);
			this.pOpacity.Name = "pOpacity";
			this.pOpacity.Size = new System.Drawing.Size(296, 20);
			// 
			// pAngle
			// 
			this.pAngle.Location = new System.Drawing.Point(8, 100);
			this.pAngle.Name = "pAngle";
			this.pAngle.Size = new System.Drawing.Size(296, 20);
			// 
			// lBrush
			// 
			this.lBrush.Location = new System.Drawing.Point(8, 132);
			this.lBrush.Name = "lBrush";
			this.lBrush.Size = new System.Drawing.Size(104, 16);
			this.lBrush.Text = "Brush";
			// 
			// cbBrush
			// 
			this.cbBrush.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbBrush.Location = new System.Drawing.Point(120, 128);
			this.cbBrush.Name = "cbBrush";
			this.cbBrush.Size = new System.Drawing.Size(184, 21);
			// 
			// chbUsePen
			// 
			this.chbUsePen.Location = new System.Drawing.Point(8, 156);
			this.chbUsePen.Name = "chbUsePen";
			this.chbUsePen.Size = new System.Drawing.Size(296, 24);
			this.chbUsePen.Text = "outline";
			// 
			// lPen
			// 
			this.lPen.Location = new System.Drawing.Point(8, 188);
			this.lPen.Name = "lPen";
			this.lPen.Size = new System.Drawing.Size(104, 16);
			this.lPen.Text = "Pen";
			// 
			// cbPen
			// 
			this.cbPen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPen.Location = new System.Drawing.Point(120, 184);
			this.cbPen.Name = "cbPen";
			this.cbPen.Size = new System.Drawing.Size(184, 21);
			// 
			// lPenDashCap
			// 
			this.lPenDashCap.Location = new System.Drawing.Point(8, 216);
			this.lPenDashCap.Name = "lPenDashCap";
			this.lPenDashCap.Size = new System.Drawing.Size(104, 16);
			this.lPenDashCap.Text = "Dash cap";
			// 
			// cbPenDashCap
			// 
			this.cbPenDashCap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPenDashCap.Location = new System.Drawing.Point(120, 212);
			this.cbPenDashCap.Name = "cbPenDashCap";
			this.cbPenDashCap.Size = new System.Drawing.Size(184, 21);
			// 
			// pPenSize
			// 
			this.pPenSize.Location = new System.Drawing.Point(8, 240);
			this.pPenSize.Name = "pPenSize";
			this.pPenSize.Size = new System.Drawing.Size(296, 20);
			// 
			// chbAntialiasing
			// 
			this.chbAntialiasing.Location = new System.Drawing.Point(8, 268);
			this.chbAntialiasing.Name = "chbAntialiasing";
			this.chbAntialiasing.Size = new System.Drawing.Size(296, 24);
			this.chbAntialiasing.Text = "antialiasing";
			// 
			// pDefaults
			// 
			this.pDefaults.Location = new System.Drawing.Point(8, 304);
			this.pDefaults.Name = "pDefaults";
			this.pDefaults.Size = new System.Drawing.Size(88, 24);
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(136, 304);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(80, 24);
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(224, 304);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(80, 24);
			// 
			// TextImageCommandDialog
			// 
			this.ClientSize = new System.Drawing.Size(312, 336);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lFont, this.pFont, this.lColor, this.pColor, this.pOpacity, this.pAngle,
				this.lBrush, this.cbBrush, this.chbUsePen, this.lPen, this.cbPen, this.lPenDashCap,
				this.cbPenDashCap, this.pPenSize, this.chbAntialiasing, this.pDefaults, this.pOK,
				this.pCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextImageCommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text Options";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
