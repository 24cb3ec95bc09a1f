/*
 * Wizard page that previews an exported picture as desktop wallpaper and then applies it. Picking
 * a file in the list loads a bitmap into the shared WallpaperService. Changing the style or the
 * color goes through UpdateView, which rebuilds the wallpaper in that service and repaints the
 * small monitor drawing. Choosing the page's final step reads Package, which stores the choices in
 * the settings and asks before setting the wallpaper. The Updated event fires on each view rebuild
 * and on each filename edit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Components;
using WelmeRa.Controls;
using ImagingShop.Controls;
using ImagingShop.Services;
using ViewerControls;

namespace ImagingShop.Wizards.Export {
	public sealed class ExportPage2_Wallpaper : UserControl, IWizardPage, IWizardPageUpdate {
		#region Variables
		// Eventos.
		private EventHandler ao;
		private IWizardPage previousPage = null;
		private object package;
		// Propiedades.
		private ushort stepNumber = 1;
		// Campos.
		private bool monitorOn = true;
		/// <summary>
		/// Stays null when the stripe image fails to load, and in that case the constructor
		/// attaches neither the click nor the paint handler for the picture box.
		/// </summary>
		private ImageList wallpaperStripe;
		// Variables privadas.
		private WallpaperService wallpaperService = new WallpaperService();
		// Constantes.
		const string FILE_WALLPAPERSTRIPE = "WallpaperStripe.png";
		// Mensajes.
		const string MSG_SET_WALLPAPER    = "Set wallpaper?";
		#endregion

		public string Caption {
			get {
				return MainClass.Language.Translate("Set up desktop wallpaper", Name);
			}
		}

		public bool LastPage {
			get { return true; }
		}

		/// <summary>
		/// Mirrors the Set Wallpaper button, whose Enabled state follows the validity of the
		/// filename text.
		/// </summary>
		public bool AllowNext {
			get { return bSetWallpaper.Enabled; }
		}

		public ushort StepNumber {
			get { return stepNumber; }
			set { stepNumber = value; }
		}

		public IWizardPage PreviousPage {
			get { return previousPage; }
			set { previousPage = value; }
		}

		public IWizardPage NextPage {
			get { return null; }
		}

		/// <summary>
		/// Reading this property has side effects: it saves style, color and filename to the
		/// settings, then runs SetWallpaper, which shows a Yes/No prompt.
		/// </summary>
		public object Package {
			get {
				MainClass.Settings.SetItemValue(Name, "WallpaperStyle",    (byte)cbStyle.SelectedIndex);
				MainClass.Settings.SetItemValue(Name, "WallpaperColor",    pColor.BackColor);
				MainClass.Settings.SetItemValue(Name, "WallpaperFileName", tbFilename.Text);
				SetWallpaper();
				return package;
			}
			set { package = value; }
		}

		private FileListBox fileListBox;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ComboBox cbStyle;
		private PushButton bShowPreview;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox tbFilename;
		private PushButton bSetWallpaper;
		private PushButton bSetColor;
		private System.Windows.Forms.Panel pColor;
		private System.Windows.Forms.Panel pShowPreview;
		private System.Windows.Forms.Panel pSetWallpaper;
		private System.Windows.Forms.Panel pSetColor;
		private System.ComponentModel.Container components = null;

		public event EventHandler Updated {
			add { ao = (EventHandler)Delegate.Combine(ao, value); }
			remove { ao = (EventHandler)Delegate.Remove(ao, value); }
		}

		public ExportPage2_Wallpaper(ExportPackage package) {
			InitializeComponent();
			// wallpaperStripe
			SafeLoader safeLoader = new SafeLoader();
			// Builds the path with a backslash separator under the Data folder beside the
			// executable.
			string wallpaperStripeFilePath = Application.StartupPath + "\\Data\\" + FILE_WALLPAPERSTRIPE;
			wallpaperStripe = safeLoader.LoadImageList(wallpaperStripeFilePath, 160, 120);
			safeLoader = null;
			// FileListBox
			fileListBox = new FileListBox();
			fileListBox.Dock = DockStyle.Fill;
			fileListBox.Parent = panel1;
			fileListBox.AddItems(package.Files, false);
			// PushButton
			bShowPreview = new PushButton("Show Preview");
			bShowPreview.Dock = DockStyle.Fill;
			bShowPreview.Parent = pShowPreview;
			bSetWallpaper = new PushButton("Set Wallpaper");
			bSetWallpaper.Dock = DockStyle.Fill;
			bSetWallpaper.Parent = pSetWallpaper;
			bSetColor = new PushButton("Set...");
			bSetColor.Dock = DockStyle.Fill;
			bSetColor.Parent = pSetColor;
			// cbStyle
			for (int i = 0; i < 4; i++) {
				cbStyle.Items.Add(((WallpaperStyle)i).ToString());
			}
			// The style index is stored as a byte and defaults to 0, the first style.
			cbStyle.SelectedIndex = (byte)MainClass.Settings.GetItemValue(Name, "WallpaperStyle", typeof(byte), (byte)0);
			// pColor
			pColor.BackColor    = (Color)MainClass.Settings.GetItemValue(Name, "WallpaperColor",    typeof(Color),    Color.Gray);
			tbFilename.Text = (string)MainClass.Settings.GetItemValue(Name, "WallpaperFileName", typeof(string), "ImagingShop_wallpaper");
			// Validators
			string valid       = MainClass.Language.Translate("Insert valid file name", Name);
			string invalid     = MainClass.Language.Translate("Invalid file name", Name);
			TextBoxValidator tbv = new TextBoxValidator();
			PathValidator pv   = new PathValidator(valid, invalid, false, true);
			// TextBoxFilenameOnTextChanged casts tbFilename.Tag to PathValidator, so that handler
			// depends on the Tag holding this validator.
			tbv.SetValidator(tbFilename, pv);
			// Suscripción de eventos.
			EventHandler ehUpdateView     = new EventHandler(UpdateView);
			EventHandler ehPreview        = new EventHandler(ShowPreview);
			pictureBox1.DoubleClick      += ehPreview;
			fileListBox.SelectedIndexChanged  += new EventHandler(FileListBoxOnSelectedIndexChanged);
			cbStyle.SelectedIndexChanged += ehUpdateView;
			tbFilename.TextChanged       += new EventHandler(TextBoxFilenameOnTextChanged);
			bShowPreview.Click           += ehPreview;
			bSetWallpaper.Click          += new EventHandler(ButtonSetWallpaperOnClick);
			bSetColor.Click              += new EventHandler(ButtonSetOnClick);
			// Both handlers use wallpaperStripe, so they are wired only when it loaded.
			if (wallpaperStripe != null) {
				pictureBox1.Click        += new EventHandler(PictureBoxOnClick);
				pictureBox1.Paint        += new PaintEventHandler(PictureBoxOnPaint);
			}
			// Ficheros en listbox.
			fileListBox.SelectedIndex = 0;
			// Traducimos la ventana.
			MainClass.Language.Translate(this, Name);
		}

		#region EventHandler form
		void FormOnKeyPress(object obj, KeyPressEventArgs kpea) {
			Form fWindow = (Form)obj;
			fWindow.Close();
		}
		#endregion

		#region EventHandler controles
		private void ButtonSetWallpaperOnClick(object obj, EventArgs ea) {
			SetWallpaper();
		}

		private void ButtonSetOnClick(object obj, EventArgs ea) {
			ColorDialog cdColor = new ColorDialog();
			cdColor.AllowFullOpen = true;
			cdColor.AnyColor      = true;
			cdColor.Color         = pColor.BackColor;
			if (cdColor.ShowDialog() == DialogResult.OK) {
				pColor.BackColor = cdColor.Color;
			}
			cdColor.Dispose();
			// Rebuilds the view even when the dialog is cancelled; the color is then unchanged.
			UpdateView(obj, ea);
		}

		private void PictureBoxOnClick(object obj, EventArgs ea) {
			Point p = pictureBox1.PointToClient(Control.MousePosition);
			// The hit box is a 7×7 pixel square, from 30 to 36 in X and from 99 to 105 in Y, in
			// the picture box's client coordinates.
			if (p.X >= 30 && p.Y >= 99 && p.X <= 36 && p.Y <= 105) {
				monitorOn = !monitorOn;
				pictureBox1.Invalidate();
			}
		}

		private void PictureBoxOnPaint(object obj, PaintEventArgs pea) {
			// Draws the whole 160×120 frame, using frame 1 when the monitor is on and frame 0 when
			// it is off.
			wallpaperStripe.Draw(pea.Graphics, 0, 0, 160, 120, monitorOn ? 1 : 0);
			// Fondo del monitor.
			if (!monitorOn)
				return;
			// Screen area inside the stripe frame; the full wallpaper is scaled into these 112×81
			// pixels.
			Rectangle rectangle = new Rectangle(21, 15, 112, 81);
			if (wallpaperService.Wallpaper == null)
				return;
			pea.Graphics.InterpolationMode = wallpaperService.Interpolation;
			// Scales the whole wallpaper into the screen rectangle, using the service's own
			// interpolation mode and image attributes.
			pea.Graphics.DrawImage(wallpaperService.Wallpaper, rectangle,
				0, 0, wallpaperService.Wallpaper.Width, wallpaperService.Wallpaper.Height,
				GraphicsUnit.Pixel, wallpaperService.Attr);
		}

		private void FileListBoxOnSelectedIndexChanged(object obj, EventArgs ea) {
			FileListBoxItem fi = (FileListBoxItem)fileListBox.SelectedItem;
			if (fi == null)
				return;
			try {
				using (FileStream fs = new FileStream(fi.Path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
					using (Image loaded = Image.FromStream(fs, false)) {
						// Copying into a new Bitmap lets both the stream and the loaded image be
						// disposed right away, while the service keeps a bitmap independent of the
						// file.
						wallpaperService.Image = new Bitmap(loaded);
					}
					fs.Close();
				}
			} catch (Exception e) {
				MainClass.Msg.Show(this, e);
			}
			// Runs even after a load failure, so the view is rebuilt from whatever image the
			// service still holds.
			UpdateView(obj, ea);
		}

		private void TextBoxFilenameOnTextChanged(object obj, EventArgs ea) {
			// An invalid name disables the button, which in turn turns AllowNext off; listeners
			// are told through Updated.
			bSetWallpaper.Enabled = ((PathValidator)tbFilename.Tag).Valid(tbFilename.Text);
			if (ao != null)
				ao(obj, ea);
		}
		#endregion

		void UpdateView(object obj, EventArgs ea) {
			try {
				// Failures are shown in a message box; the repaint and the Updated event still
				// follow.
				wallpaperService.CreateWallpaper((WallpaperStyle)cbStyle.SelectedIndex, pColor.BackColor);
			} catch (Exception e) {
				MainClass.Msg.Show(this, e);
			}
			pictureBox1.Invalidate();
			if (ao != null) {
				ao(obj, ea);
			}
		}

		void ShowPreview(object obj, EventArgs ea) {
			FullscreenForm f = new FullscreenForm(true);
			f.BackgroundImage = wallpaperService.Wallpaper;
			f.ShowDialog();
			f.Dispose();
		}

		void SetWallpaper() {
			MsgType mt = CommandInterface.MsgType.YesNo;
			// Anything but Yes leaves the wallpaper unchanged.
			if (MainClass.Msg.Show(this, MSG_SET_WALLPAPER, mt, Name) != DialogResult.Yes)
				return;
			try {
				// Passes the text box's filename along with the chosen style and color.
				wallpaperService.SetWallpaper((WallpaperStyle)cbStyle.SelectedIndex, pColor.BackColor, tbFilename.Text);
			} catch (Exception e) {
				MainClass.Msg.Show(this, e);
			}
		}

		#region Código generado por el Diseñador de Windows Forms
		/// <summary>
		/// Disposes the designer components container only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pSetWallpaper = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pShowPreview = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pSetColor = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.tbFilename = new System.Windows.Forms.TextBox();
			this.pColor = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.cbStyle = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.pSetWallpaper);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.pShowPreview);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(384, 152);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Preview";
			//
			// pSetWallpaper
			//
			this.pSetWallpaper.Location = new System.Drawing.Point(280, 64);
			this.pSetWallpaper.Name = "pSetWallpaper";
			this.pSetWallpaper.Size = new System.Drawing.Size(96, 32);
			this.pSetWallpaper.TabIndex = 16;
			//
			// pictureBox1
			//
			this.pictureBox1.Location = new System.Drawing.Point(116, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(160, 120);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			//
			// pShowPreview
			//
			this.pShowPreview.Location = new System.Drawing.Point(8, 64);
			this.pShowPreview.Name = "pShowPreview";
			this.pShowPreview.Size = new System.Drawing.Size(104, 32);
			this.pShowPreview.TabIndex = 15;
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.pSetColor);
			this.groupBox2.Controls.Add(this.panel1);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.tbFilename);
			this.groupBox2.Controls.Add(this.pColor);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.cbStyle);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 168);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(384, 272);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options";
			//
			// pSetColor
			//
			this.pSetColor.Location = new System.Drawing.Point(312, 104);
			this.pSetColor.Name = "pSetColor";
			this.pSetColor.Size = new System.Drawing.Size(56, 24);
			this.pSetColor.TabIndex = 14;
			//
			// panel1
			//
			this.panel1.Location = new System.Drawing.Point(16, 48);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(200, 208);
			this.panel1.TabIndex = 13;
			//
			// label6
			//
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(232, 216);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(136, 23);
			this.label6.TabIndex = 12;
			this.label6.Text = "File name:";
			//
			// tbFilename
			//
			this.tbFilename.Location = new System.Drawing.Point(232, 240);
			this.tbFilename.Name = "tbFilename";
			this.tbFilename.Size = new System.Drawing.Size(128, 20);
			this.tbFilename.TabIndex = 11;
			this.tbFilename.Text = "tbFilename";
			//
			// pColor
			//
			this.pColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pColor.Location = new System.Drawing.Point(232, 104);
			this.pColor.Name = "pColor";
			this.pColor.Size = new System.Drawing.Size(72, 24);
			this.pColor.TabIndex = 5;
			//
			// label3
			//
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(232, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(136, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Color:";
			//
			// cbStyle
			//
			this.cbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStyle.Location = new System.Drawing.Point(232, 48);
			this.cbStyle.Name = "cbStyle";
			this.cbStyle.Size = new System.Drawing.Size(136, 21);
			this.cbStyle.TabIndex = 3;
			//
			// label2
			//
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(232, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Style:";
			//
			// label1
			//
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Background:";
			//
			// ExportPage2_Wallpaper
			//
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "ExportPage2_Wallpaper";
			this.Size = new System.Drawing.Size(400, 448);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
