/*
 * Edits how a ThumbnailControl draws its thumbnails: caption font, size and smoothing, caption and
 * tooltip format strings, centering, spacing, painter style and color palette. The constructor
 * copies the control's current values into the widgets, loads the saved palettes behind a built-in
 * one that always sits at index 0 of the scheme list, and then wires the handlers. Edits stay in
 * the widgets and in the palette objects held as scheme item tags until ApplyChanges writes them
 * back, saves the listed palettes and installs a new painter. CancelChanges only puts back a
 * palette clone taken at construction. The caption preview paints from a cached font that is
 * rebuilt lazily whenever that cache is cleared.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using WelmeRa;
using WelmeRa.Components;
using WelmeRa.Controls;

namespace ImagingShop.Controls
{
	public sealed class ThumbnailsSettingsControl : UserControl, IInfoProviderControl
	{
		/// <summary>
		/// Reported to the hosting settings dialog through DefaultWidth and DefaultHeight.
		/// </summary>
		private const int DEFAULT_WIDTH  = 416;
		private const int DEFAULT_HEIGHT = 438;

		private ComboBox cbAntiAliasing;
		private PictureBox pbCaption;
		private Panel pFont;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private GroupBox groupBox1;
		private Label label2;
		private GroupBox groupBox2;
		private Label label3;
		private Label label4;
		private Label label7;
		private Label label8;
		private Label label9;
		private Label label10;
		private Label label11;
		private Label label12;
		private Label label13;
		private Panel pDarker;
		private Panel pDark;
		private Panel pNormal;
		private Panel pLight;
		private Panel pHighlight;
		private Panel pText;
		private Panel pHighlightText;
		private Label label14;
		private ComboBox cbScheme;
		private ComboBox cbStyle;
		private Panel pSpacing;
		private CheckBox chbCenterV;
		private CheckBox chbCenterH;
		private Panel pBackground;
		private Panel pAddPalette;
		private Panel pRemovePalette;
		private Panel pPalette;
		private Panel pRenamePalette;
		private Label label5;
		private Panel pCaptionText;

		private Panel pToolTipText;
		private CheckBox chbToolTipText;

		private System.ComponentModel.Container components = null;

		private ThumbnailControl thumbnailCtrl;
		private IntPtr parentFormHandle;
		/// <summary>
		/// Copy of the painter's palette taken before any edit; CancelChanges hands it back to the
		/// painter.
		/// </summary>
		private ThumbnailPalette backupPalette;

		/// <summary>
		/// Its Tag holds the chosen font family name as a string, read by the preview and by
		/// ApplyChanges.
		/// </summary>
		private PushButton bFont;
		private FormatStringControl captionFormatStringCtrl;
		private FormatStringControl toolTipFormatStringCtrl;
		private WelmeRa.Controls.NumberBox nbSpacing;
		/// <summary>
		/// Translated sample string that the caption preview measures and draws.
		/// </summary>
		private string testText;
		
		/// <summary>
		/// Cached preview font; null means the next paint rebuilds it from bFont.Tag and fontSize.
		/// </summary>
		private Font font;
		/// <summary>
		/// Caption font size in points, kept apart from the family name in bFont.Tag.
		/// </summary>
		private float fontSize;

		public string TabName
		{
			get { return MainClass.Language.Translate("Thumbnails", this.Name); }
		}

		public int DefaultWidth { get { return DEFAULT_WIDTH; } }
		public int DefaultHeight { get { return DEFAULT_HEIGHT; } }
		public bool StretchMe { get { return false; } }

		public ThumbnailsSettingsControl(ThumbnailControl thumbnailCtrl, IntPtr parentFormHandle)
		{
			this.InitializeComponent();
			this.thumbnailCtrl      = thumbnailCtrl;
			this.parentFormHandle   = parentFormHandle;
			// Cloned before any edit so CancelChanges has the original palette to restore.
			this.backupPalette      = (ThumbnailPalette)thumbnailCtrl.ThumbnailPainter.Palette.Clone();
			this.fontSize			= thumbnailCtrl.CaptionFontSize;

			// language support:
			this.testText           = MainClass.Language.Translate("Thumbnail caption text, 1234567890...", this.Name);
			string valInsert          = MainClass.Language.Translate("Insert valid number", this.Name) + " (1-32768)";
			string valNotUnique       = MainClass.Language.Translate("Invalid number, should be", this.Name) + " (1-32768)";

			// controls:
			this.bFont              = new PushButton("Caption Font...");
			this.bFont.Dock         = DockStyle.Fill;
			this.bFont.Parent       = this.pFont;
			
			this.captionFormatStringCtrl = new FormatStringControl(thumbnailCtrl.CaptionTextImage);
			this.captionFormatStringCtrl.Dock       = DockStyle.Fill;
			this.captionFormatStringCtrl.Parent     = this.pCaptionText;

			this.toolTipFormatStringCtrl = new FormatStringControl(thumbnailCtrl.ToolTipTextImage);
			this.toolTipFormatStringCtrl.Dock       = DockStyle.Fill;
			this.toolTipFormatStringCtrl.Parent     = this.pToolTipText;

			this.nbSpacing          = new WelmeRa.Controls.NumberBox();
			this.nbSpacing.Dock     = DockStyle.Fill;
			// Spacing is limited to 0..56.
			this.nbSpacing.Maximum  = 56;
			this.nbSpacing.Minimum  = 0;
			this.nbSpacing.Parent   = this.pSpacing;
			this.nbSpacing.Value    = thumbnailCtrl.ThumbnailSpacing;

			PushButton bRename = new PushButton("Rename Palette...");
			bRename.Dock            = DockStyle.Fill;
			bRename.Parent          = this.pRenamePalette;

			PushButton bRemove = new PushButton("Remove Palette...");
			bRemove.Dock            = DockStyle.Fill;
			bRemove.Parent          = this.pRemovePalette;

			PushButton bAdd = new PushButton("Add Palette...");
			bAdd.Dock               = DockStyle.Fill;
			bAdd.Parent             = this.pAddPalette;

			this.bFont.Tag           = thumbnailCtrl.StrFont;
			// The enum value doubles as the list index, so the five items in cbAntiAliasing must
			// stay in value order; ApplyChanges casts the index back and PictureBoxOnPaint maps
			// 0..4 to a TextRenderingHint.
			this.cbAntiAliasing.SelectedIndex    = (int)thumbnailCtrl.CaptionAntiAliasing;
			this.chbToolTipText.Checked          = thumbnailCtrl.ShowToolTips;
			this.chbCenterH.Checked  = thumbnailCtrl.ThumbnailCenterH;
			this.chbCenterV.Checked  = thumbnailCtrl.ThumbnailCenterV;

			// styles:
			ArrayList itemsThS = new ArrayList();
			// The Tag is a painter name, matched against ThumbnailPainter.Name below and passed to
			// ThumbnailPainter.FromString in ApplyChanges.
			itemsThS.Add(new ListBoxItem(MainClass.Language.Translate("Default", this.Name), "DefaultThumbnailPainter")); 
			itemsThS.Add(new ListBoxItem(MainClass.Language.Translate("Simple", this.Name), "SimpleThumbnailPainter"));
			itemsThS.Add(new ListBoxItem(MainClass.Language.Translate("Gradient", this.Name), "GradientThumbnailPainter"));

			// palettes:
			ArrayList itemsThP = new ArrayList();
			// A freshly constructed palette is the built-in one and always becomes item 0; the
			// rename, remove and color handlers refuse to touch index 0. LoadAll may return null,
			// which leaves only this entry.
			ThumbnailPalette preDefPalette = new ThumbnailPalette();
			ThumbnailPalette[] palettes = preDefPalette.LoadAll();
			itemsThP.Add(new ListBoxItem(MainClass.Language.Translate(preDefPalette.Name, this.Name), preDefPalette));
			if(palettes != null)
				foreach(ThumbnailPalette p in palettes)
					itemsThP.Add(new ListBoxItem(p.Name, p));

			this.cbStyle.Items.AddRange(itemsThS.ToArray());
			this.cbScheme.Items.AddRange(itemsThP.ToArray());

			// select styles:
			this.cbStyle.BeginUpdate();
			// Preset to 0 so a painter name found in no item still leaves a valid selection.
			this.cbStyle.SelectedIndex = 0;
			for(int i = 0; i < this.cbStyle.Items.Count; i++)
			{
				if(thumbnailCtrl.ThumbnailPainter.Name.Equals((string)((ListBoxItem)this.cbStyle.Items[i]).Tag))
				{
					this.cbStyle.SelectedIndex = i;
					break;
				}
			}
			this.cbStyle.EndUpdate();

			this.cbScheme.BeginUpdate();
			// Same fallback for palettes, which are matched by item display name.
			this.cbScheme.SelectedIndex = 0;
			for(int i = 0; i < this.cbScheme.Items.Count; i++)
			{
				if(thumbnailCtrl.ThumbnailPainter.Palette.Name.Equals(((ListBoxItem)this.cbScheme.Items[i]).Name))
				{
					this.cbScheme.SelectedIndex = i;
					break;
				}
			}
			this.cbScheme.EndUpdate();

			// handlers:
			MainClass.Language.Translate((Control)this, this.Name);
			this.bFont.Click                += new EventHandler(this.ButtonFontOnClick);

			this.cbAntiAliasing.SelectedIndexChanged            += new EventHandler(this.OnAntiAliasingChanged);
			this.pbCaption.Paint            += new PaintEventHandler(this.PictureBoxOnPaint);

			// Click is used, so Checked already holds the new state; setting Checked in code
			// raises no Click, which is why SetDefaults calls UpdateView itself.
			this.chbToolTipText.Click       += new EventHandler(this.UpdateView);

			this.cbScheme.SelectedIndexChanged += new EventHandler(this.ComboBoxSchemeOnSelectedIndexChanged);
			// One handler serves all eight swatches; PanelColorOnClick tells them apart by sender.
			EventHandler hColor = new EventHandler(this.PanelColorOnClick);
			this.pBackground.Click      += hColor;
			this.pDarker.Click          += hColor;
			this.pDark.Click            += hColor;
			this.pNormal.Click          += hColor;
			this.pLight.Click           += hColor;
			this.pHighlight.Click       += hColor;
			this.pText.Click            += hColor;
			this.pHighlightText.Click   += hColor;

			bRename.Click               += new EventHandler(this.ButtonRenamePaletteOnClick);
			bRemove.Click               += new EventHandler(this.ButtonRemovePaletteOnClick);
			bAdd.Click                  += new EventHandler(this.ButtonAddPaletteOnClick);

			// refresh:
			this.UpdateView(null, EventArgs.Empty);
			this.ComboBoxSchemeOnSelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Nothing on this page can be invalid; message is left untouched.
		/// </summary>
		public bool Validate(ref string message)
		{
			return true;
		}

		public void ApplyChanges()
		{
			// save palettes:
			ArrayList palettes = new ArrayList();
			// Every listed palette, the built-in one included, goes to SaveAll; palettes removed
			// from the list are simply not passed.
			foreach(ListBoxItem item in this.cbScheme.Items)
				palettes.Add((ThumbnailPalette)item.Tag);

			// The new instance only serves to call SaveAll with the array.
			ThumbnailPalette returned = new ThumbnailPalette();
			returned.SaveAll((ThumbnailPalette[])palettes.ToArray(typeof(ThumbnailPalette)));

			this.thumbnailCtrl.CaptionFontSize      = this.fontSize;
			this.thumbnailCtrl.StrFont              = (string)this.bFont.Tag;
			// Reverses the enum-to-index mapping set up in the constructor.
			this.thumbnailCtrl.CaptionAntiAliasing  = (ushort)this.cbAntiAliasing.SelectedIndex;
			this.thumbnailCtrl.CaptionTextImage     = this.captionFormatStringCtrl.FormatString;
			this.thumbnailCtrl.ShowToolTips     = this.chbToolTipText.Checked;
			this.thumbnailCtrl.ToolTipTextImage     = this.toolTipFormatStringCtrl.FormatString;
			this.thumbnailCtrl.ThumbnailCenterH = this.chbCenterH.Checked;
			this.thumbnailCtrl.ThumbnailCenterV = this.chbCenterV.Checked;
			this.thumbnailCtrl.ThumbnailSpacing = this.nbSpacing.Value;

			string paletteName  = ((ListBoxItem)this.cbScheme.SelectedItem).Name;
			string styleName    = (string)((ListBoxItem)this.cbStyle.SelectedItem).Tag;
			ThumbnailPalette palette = (ThumbnailPalette)((ListBoxItem)this.cbScheme.SelectedItem).Tag;

			// A new painter is built from the style tag and the selected palette object, keeping
			// the current image width, and replaces the old painter instead of changing it.
			ThumbnailPainter tP = ThumbnailPainter.FromString(styleName, palette, this.thumbnailCtrl.ThumbnailPainter.ThumbnailImageWidth, this.thumbnailCtrl);
			this.thumbnailCtrl.ThumbnailPainter = tP;
			this.thumbnailCtrl.Refresh();
		}

		/// <summary>
		/// Only the palette is restored; every other setting reaches thumbnailCtrl solely through
		/// ApplyChanges.
		/// </summary>
		public void CancelChanges()
		{
			this.thumbnailCtrl.ThumbnailPainter.SetPalette(this.backupPalette, thumbnailCtrl);
			this.thumbnailCtrl.Refresh();
		}

		/// <summary>
		/// Resets the widgets only; thumbnailCtrl is unchanged until ApplyChanges, and colors
		/// already edited in saved palettes are not reverted, only the selection moves to the
		/// built-in palette.
		/// </summary>
		public void SetDefaults()
		{
			this.bFont.Tag          = "Tahoma";
			this.fontSize = 8.25F;
			this.cbAntiAliasing.SelectedIndex = 0; // default
			this.captionFormatStringCtrl.FormatString   = "[Filename][FileExtension]\r\n[DateTime:L], [DateTime:T]\r\n[XResolution> DPI|-][ApertureValue<, F:.][ISOSpeedRatings<, ISO ]";
			this.chbToolTipText.Checked          = true;
			this.toolTipFormatStringCtrl.FormatString   = "[XPTitle:<l]: [XPTitle|-]\r\n[XPSubject:<l]: [XPSubject|-]\r\n[XPAuthor:<l]: [XPAuthor|-]\r\n[XPKeywords:<l]: [XPKeywords|-]\r\n[XPComment:<l]: [XPComment|-]";
			
			this.chbCenterH.Checked = true;
			this.chbCenterV.Checked = false;

			this.nbSpacing.Value    = 2;

			this.cbStyle.SelectedIndex = 0;
			this.cbScheme.SelectedIndex = 0;

			// Dropping the cached font makes the next paint rebuild it from Tahoma at 8.25 points.
			if(this.font != null)
			{
				this.font.Dispose();
				this.font = null;
			}

			// Needed because assigning Checked raises no Click, and SelectedIndex = 0 raises no
			// change event when 0 was already selected.
			this.UpdateView(this, EventArgs.Empty);
			this.pbCaption.Invalidate();
			this.ComboBoxSchemeOnSelectedIndexChanged(this, EventArgs.Empty);
		}

		private void UpdateView(object obj, EventArgs ea)
		{
			this.toolTipFormatStringCtrl.Enabled = this.chbToolTipText.Checked;
		}
		
		/// <summary>
		/// Seeds the dialog with the cached font when one exists; on OK only the family name and
		/// point size are kept, and the cache is cleared so the preview rebuilds a regular-style
		/// font from them. Exceptions are shown via MainClass.Msg.
		/// </summary>
		private void ButtonFontOnClick(object obj, EventArgs ea)
		{
			FontDialog fd = null;
			try
			{
				fd = new FontDialog();
				fd.AllowVerticalFonts       = false;
				if(this.font != null)
					fd.Font                 = this.font;
				fd.FontMustExist            = true;
				// Limits the pickable size to 1..72 points.
				fd.MinSize                  = 1;
				fd.MaxSize                  = 72;
				fd.ShowApply                = false;
				fd.ShowColor                = false;
				fd.ShowEffects              = false;
				fd.ShowHelp                 = false;

				if(fd.ShowDialog() == DialogResult.OK)
				{
					this.bFont.Tag          = fd.Font.FontFamily.Name;
					this.fontSize			= fd.Font.SizeInPoints;
					this.font.Dispose();
					this.font = null;
					this.pbCaption.Invalidate();
				}
			}
			catch(Exception x)
			{
				MainClass.Msg.Show(this, x);
			}
			finally
			{
				fd.Dispose();
			}
		}

		/// <summary>
		/// Repaints the preview so the newly selected rendering hint shows.
		/// </summary>
		private void OnAntiAliasingChanged(object obj, EventArgs ea)
		{
			this.pbCaption.Invalidate();
		}
		
		/// <summary>
		/// Builds the font if needed, picks the text hint from cbAntiAliasing, clears the
		/// background, then draws the sample text centered on a box in the painter's Normal color
		/// using its Text color.
		/// </summary>
		private void PictureBoxOnPaint(object obj, PaintEventArgs pea)
		{
			try
			{
				if(this.font == null)
					this.font = new Font((string)this.bFont.Tag, this.fontSize, GraphicsUnit.Point);
			}
			catch(Exception x)
			{
				// If building the font throws, the error is shown, the family falls back to this
				// control's own font family and this paint stops; the next paint retries with that
				// family.
				MainClass.Msg.Show(this, x);

				// fall back to default hardcoded value:
				this.bFont.Tag          = this.Font.FontFamily.Name;
				this.font               = null;
				return;
			}

			// Index -1 or out of range matches no case and keeps the Graphics default hint.
			switch(this.cbAntiAliasing.SelectedIndex)
			{
				case 0: pea.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;      break;
				case 1: pea.Graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;      break;
				case 2: pea.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;      break;
				case 3: pea.Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;      break;
				case 4: pea.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;      break;
			}

			// background:
			Brush bgB = new SolidBrush(this.thumbnailCtrl.BackColor);
			// The background uses the thumbnail control's BackColor so the preview matches the
			// real view.
			pea.Graphics.FillRectangle(bgB, pea.ClipRectangle);
			bgB.Dispose();
			
			// box
			Size s = Size.Ceiling(pea.Graphics.MeasureString(
				this.testText, 
				this.font,
				this.pbCaption.Width));

			// Colors come from the painter's current palette, not the scheme selected here, so
			// scheme edits show in the preview only after ApplyChanges.
			Brush b = new SolidBrush(this.thumbnailCtrl.ThumbnailPainter.Palette.Normal);
			// Centering halves the free space by shift: width 352 and text 200 give x = 76; height
			// 48 and text 60 give y = -6, so a too-tall box starts above the top edge.
			pea.Graphics.FillRectangle(b, 
				(this.pbCaption.Width-s.Width) >> 1, 
				(this.pbCaption.Height-s.Height) >> 1,
				s.Width,
				s.Height);
			b.Dispose();

			// text
			Brush bT = new SolidBrush(this.thumbnailCtrl.ThumbnailPainter.Palette.Text);
			pea.Graphics.DrawString(this.testText, this.font, bT, (this.pbCaption.Width-s.Width) >> 1, (this.pbCaption.Height-s.Height) >> 1);
			bT.Dispose();
		}

		/// <summary>
		/// Shows the selected palette's colors on the swatches; disabling pPalette for index 0 also
		/// disables rename and remove, which are its children, while Add stays enabled.
		/// </summary>
		private void ComboBoxSchemeOnSelectedIndexChanged(object obj, EventArgs ea)
		{
			ThumbnailPalette p = (ThumbnailPalette)((ListBoxItem)this.cbScheme.SelectedItem).Tag;
			this.pBackground.BackColor      = p.Background;
			this.pDarker.BackColor          = p.DarkDark;
			this.pDark.BackColor            = p.Dark;
			this.pNormal.BackColor          = p.Normal;
			this.pLight.BackColor           = p.Light;
			this.pHighlight.BackColor       = p.Highlight;
			this.pHighlightText.BackColor   = p.HighlightText;
			this.pText.BackColor            = p.Text;
			this.pHighlightText.BackColor   = p.HighlightText;

			// disable changing colors of default palette:
			this.pPalette.Enabled           = !(this.cbScheme.SelectedIndex == 0);
		}

		/// <summary>
		/// The chosen color is written into the palette object held as the item Tag, so
		/// ApplyChanges saves it; swatches are refreshed whatever the dialog result.
		/// </summary>
		private void PanelColorOnClick(object obj, EventArgs ea)
		{
			// never touch the default palette:
			if(this.cbScheme.SelectedIndex == 0)
				return;

			Panel target                                = (Panel)obj;

			ColorDialog cd                              = new ColorDialog();
			cd.AllowFullOpen                            = true;
			cd.AnyColor                                 = true;
			cd.Color                                    = target.BackColor;
			cd.FullOpen                                 = true;

			if(cd.ShowDialog().Equals(DialogResult.OK))
			{
				ThumbnailPalette p                      = (ThumbnailPalette)((ListBoxItem)this.cbScheme.SelectedItem).Tag;
				if(target.Equals(this.pBackground))     p.Background = cd.Color;
				else if(target.Equals(this.pDarker))    p.DarkDark = cd.Color;
				else if(target.Equals(this.pDark))      p.Dark = cd.Color;
				else if(target.Equals(this.pNormal))    p.Normal = cd.Color;
				else if(target.Equals(this.pLight))     p.Light = cd.Color;
				else if(target.Equals(this.pHighlight)) p.Highlight = cd.Color;
				else if(target.Equals(this.pText))      p.Text = cd.Color;
				else if(target.Equals(this.pHighlightText)) p.HighlightText = cd.Color;
			}

			cd.Dispose();
			this.ComboBoxSchemeOnSelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The item and its palette get the same new name; removing and reinserting at the same
		/// index makes the combo show the new text, and the removal clears the selection, hence it
		/// is set again.
		/// </summary>
		private void ButtonRenamePaletteOnClick(object obj, EventArgs ea)
		{
			// never touch the default palette:
			if(this.cbScheme.SelectedIndex == 0)
				return;

			int paletteIndex = this.cbScheme.SelectedIndex;
			ListBoxItem item = (ListBoxItem)this.cbScheme.Items[paletteIndex];

			// open text dialog:
			string caption = MainClass.Language.Translate("Rename Palette", this.Name);
			string strName = string.Empty;			
			if(this.ShowNameTextDialog(caption, item.Name, ref strName).Equals(DialogResult.OK))
			{
				ThumbnailPalette palette    = (ThumbnailPalette)item.Tag;
				item.Name                   = palette.Name = strName;

				this.cbScheme.BeginUpdate();
				this.cbScheme.Items.RemoveAt(paletteIndex);
				this.cbScheme.Items.Insert(paletteIndex, item);
				this.cbScheme.EndUpdate();

				this.cbScheme.SelectedIndex = paletteIndex;
			}
		}

		/// <summary>
		/// Removal only changes the list; it reaches storage when ApplyChanges saves the remaining
		/// palettes. Selecting 0 afterwards raises SelectedIndexChanged, which refreshes the
		/// swatches.
		/// </summary>
		private void ButtonRemovePaletteOnClick(object obj, EventArgs ea)
		{
			// never touch the default palette:
			if(this.cbScheme.SelectedIndex == 0)
				return;

			this.cbScheme.BeginUpdate();
			this.cbScheme.Items.RemoveAt(this.cbScheme.SelectedIndex);
			this.cbScheme.EndUpdate();
			this.cbScheme.SelectedIndex = 0;
		}

		/// <summary>
		/// The new palette is appended and selected, which raises SelectedIndexChanged and shows
		/// its colors on the swatches.
		/// </summary>
		private void ButtonAddPaletteOnClick(object obj, EventArgs ea)
		{
			// open text dialog:
			string caption = MainClass.Language.Translate("New Palette", this.Name);
			string strName = string.Empty;			
			if(this.ShowNameTextDialog(caption, "", ref strName).Equals(DialogResult.OK))
			{
				ThumbnailPalette np = new ThumbnailPalette(strName, false);

				this.cbStyle.BeginUpdate();
				this.cbScheme.Items.Add(new ListBoxItem(np.Name, np));
				this.cbStyle.EndUpdate();

				this.cbScheme.SelectedIndex = this.cbScheme.Items.Count-1;
			}
		}

		/// <summary>
		/// Passes every current display name, the built-in one included, to NameValidator so the
		/// TextDialog can reject names that are not unique; strName is set only when the dialog
		/// returns OK.
		/// </summary>
		private DialogResult ShowNameTextDialog(string caption, string text, ref string strName)
		{
			string valInsert	= MainClass.Language.Translate("Insert unique palette name", this.Name);
			string valNotUnique	= MainClass.Language.Translate("This name is invaild or not unique", this.Name);
			string[] uNames		= new string[this.cbScheme.Items.Count];
			for(int i = 0; i < this.cbScheme.Items.Count; i++)
				uNames[i]		= ((ListBoxItem)this.cbScheme.Items[i]).Name;
			NameValidator uNameVal = new NameValidator(valInsert, valNotUnique, uNames, false);

			ImagingShop.Dialogs.TextDialog d = new ImagingShop.Dialogs.TextDialog(caption, text, uNameVal, false);
			DialogResult dr = d.ShowDialog();
			if(dr.Equals(DialogResult.OK))
				strName = (string)d.TextValue;
			d.Dispose();

			return dr;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Form Designer generated code
		
		/// <summary>
		/// Designer layout; pFont, pSpacing, pCaptionText, pToolTipText and the palette button
		/// panels stay empty here, and the constructor docks the WelmeRa buttons, number box and
		/// format string controls into them.
		/// </summary>
		private void InitializeComponent()
		{
			this.pFont = new System.Windows.Forms.Panel();
			this.cbAntiAliasing = new System.Windows.Forms.ComboBox();
			this.pbCaption = new System.Windows.Forms.PictureBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.chbToolTipText = new System.Windows.Forms.CheckBox();
			this.pToolTipText = new System.Windows.Forms.Panel();
			this.pCaptionText = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pPalette = new System.Windows.Forms.Panel();
			this.label14 = new System.Windows.Forms.Label();
			this.pBackground = new System.Windows.Forms.Panel();
			this.pNormal = new System.Windows.Forms.Panel();
			this.label9 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.pHighlight = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.pDark = new System.Windows.Forms.Panel();
			this.pHighlightText = new System.Windows.Forms.Panel();
			this.label13 = new System.Windows.Forms.Label();
			this.pDarker = new System.Windows.Forms.Panel();
			this.label8 = new System.Windows.Forms.Label();
			this.pLight = new System.Windows.Forms.Panel();
			this.pText = new System.Windows.Forms.Panel();
			this.label12 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.pRenamePalette = new System.Windows.Forms.Panel();
			this.pRemovePalette = new System.Windows.Forms.Panel();
			this.cbScheme = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbStyle = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pAddPalette = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pSpacing = new System.Windows.Forms.Panel();
			this.chbCenterV = new System.Windows.Forms.CheckBox();
			this.chbCenterH = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.pPalette.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pFont
			// 
			this.pFont.Location = new System.Drawing.Point(16, 16);
			this.pFont.Name = "pFont";
			this.pFont.Size = new System.Drawing.Size(104, 24);
			this.pFont.TabIndex = 14;
			// 
			// cbAntiAliasing
			// 
			this.cbAntiAliasing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAntiAliasing.Items.AddRange(new object[] {
																"Default",
																"No smoothing",
																"Smooth",
																"High quality",
																"ClearType"});
			this.cbAntiAliasing.Location = new System.Drawing.Point(248, 16);
			this.cbAntiAliasing.Name = "cbAntiAliasing";
			this.cbAntiAliasing.Size = new System.Drawing.Size(121, 21);
			this.cbAntiAliasing.TabIndex = 11;
			// 
			// pbCaption
			// 
			this.pbCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbCaption.Location = new System.Drawing.Point(16, 56);
			this.pbCaption.Name = "pbCaption";
			this.pbCaption.Size = new System.Drawing.Size(352, 48);
			this.pbCaption.TabIndex = 2;
			this.pbCaption.TabStop = false;
			this.pbCaption.Tag = "";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(392, DEFAULT_WIDTH);
			this.tabControl1.TabIndex = 2;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.chbToolTipText);
			this.tabPage1.Controls.Add(this.pToolTipText);
			this.tabPage1.Controls.Add(this.pCaptionText);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.pFont);
			this.tabPage1.Controls.Add(this.cbAntiAliasing);
			this.tabPage1.Controls.Add(this.pbCaption);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(384, 390);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Text";
			// 
			// chbToolTipText
			// 
			this.chbToolTipText.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbToolTipText.Location = new System.Drawing.Point(16, 256);
			this.chbToolTipText.Name = "chbToolTipText";
			this.chbToolTipText.Size = new System.Drawing.Size(352, 24);
			this.chbToolTipText.TabIndex = 19;
			this.chbToolTipText.Text = "Tooltip text:";
			// 
			// pToolTipText
			// 
			this.pToolTipText.Location = new System.Drawing.Point(16, 280);
			this.pToolTipText.Name = "pToolTipText";
			this.pToolTipText.Size = new System.Drawing.Size(352, 88);
			this.pToolTipText.TabIndex = 18;
			// 
			// pCaptionText
			// 
			this.pCaptionText.Location = new System.Drawing.Point(16, 152);
			this.pCaptionText.Name = "pCaptionText";
			this.pCaptionText.Size = new System.Drawing.Size(352, 88);
			this.pCaptionText.TabIndex = 16;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(16, 128);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(352, 23);
			this.label5.TabIndex = 15;
			this.label5.Text = "Caption text:";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.groupBox2);
			this.tabPage2.Controls.Add(this.groupBox1);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(384, 390);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Appearance";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pPalette);
			this.groupBox2.Controls.Add(this.cbScheme);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.cbStyle);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.pAddPalette);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(16, 136);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(360, 248);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Display";
			// 
			// pPalette
			// 
			this.pPalette.Controls.Add(this.label14);
			this.pPalette.Controls.Add(this.pBackground);
			this.pPalette.Controls.Add(this.pNormal);
			this.pPalette.Controls.Add(this.label9);
			this.pPalette.Controls.Add(this.label11);
			this.pPalette.Controls.Add(this.pHighlight);
			this.pPalette.Controls.Add(this.label7);
			this.pPalette.Controls.Add(this.pDark);
			this.pPalette.Controls.Add(this.pHighlightText);
			this.pPalette.Controls.Add(this.label13);
			this.pPalette.Controls.Add(this.pDarker);
			this.pPalette.Controls.Add(this.label8);
			this.pPalette.Controls.Add(this.pLight);
			this.pPalette.Controls.Add(this.pText);
			this.pPalette.Controls.Add(this.label12);
			this.pPalette.Controls.Add(this.label10);
			this.pPalette.Controls.Add(this.pRenamePalette);
			this.pPalette.Controls.Add(this.pRemovePalette);
			this.pPalette.Location = new System.Drawing.Point(24, 80);
			this.pPalette.Name = "pPalette";
			this.pPalette.Size = new System.Drawing.Size(320, 112);
			this.pPalette.TabIndex = 16;
			// 
			// label14
			// 
			this.label14.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label14.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label14.Location = new System.Drawing.Point(8, 8);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(96, 16);
			this.label14.TabIndex = 14;
			this.label14.Text = "background";
			// 
			// pBackground
			// 
			this.pBackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pBackground.Location = new System.Drawing.Point(104, 8);
			this.pBackground.Name = "pBackground";
			this.pBackground.Size = new System.Drawing.Size(48, 14);
			this.pBackground.TabIndex = 15;
			// 
			// pNormal
			// 
			this.pNormal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pNormal.Location = new System.Drawing.Point(104, 56);
			this.pNormal.Name = "pNormal";
			this.pNormal.Size = new System.Drawing.Size(48, 14);
			this.pNormal.TabIndex = 5;
			// 
			// label9
			// 
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label9.Location = new System.Drawing.Point(8, 56);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(96, 16);
			this.label9.TabIndex = 4;
			this.label9.Text = "normal";
			// 
			// label11
			// 
			this.label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label11.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label11.Location = new System.Drawing.Point(168, 24);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(96, 16);
			this.label11.TabIndex = 8;
			this.label11.Text = "highlight";
			// 
			// pHighlight
			// 
			this.pHighlight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pHighlight.Location = new System.Drawing.Point(264, 24);
			this.pHighlight.Name = "pHighlight";
			this.pHighlight.Size = new System.Drawing.Size(48, 14);
			this.pHighlight.TabIndex = 9;
			// 
			// label7
			// 
			this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(96, 16);
			this.label7.TabIndex = 0;
			this.label7.Text = "darker";
			// 
			// pDark
			// 
			this.pDark.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pDark.Location = new System.Drawing.Point(104, 40);
			this.pDark.Name = "pDark";
			this.pDark.Size = new System.Drawing.Size(48, 14);
			this.pDark.TabIndex = 3;
			// 
			// pHighlightText
			// 
			this.pHighlightText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pHighlightText.Location = new System.Drawing.Point(264, 56);
			this.pHighlightText.Name = "pHighlightText";
			this.pHighlightText.Size = new System.Drawing.Size(48, 14);
			this.pHighlightText.TabIndex = 13;
			// 
			// label13
			// 
			this.label13.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label13.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label13.Location = new System.Drawing.Point(168, 56);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(96, 16);
			this.label13.TabIndex = 12;
			this.label13.Text = "highlight text";
			// 
			// pDarker
			// 
			this.pDarker.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pDarker.Location = new System.Drawing.Point(104, 24);
			this.pDarker.Name = "pDarker";
			this.pDarker.Size = new System.Drawing.Size(48, 14);
			this.pDarker.TabIndex = 1;
			// 
			// label8
			// 
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label8.Location = new System.Drawing.Point(8, 40);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(96, 16);
			this.label8.TabIndex = 2;
			this.label8.Text = "dark";
			// 
			// pLight
			// 
			this.pLight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pLight.Location = new System.Drawing.Point(264, 8);
			this.pLight.Name = "pLight";
			this.pLight.Size = new System.Drawing.Size(48, 14);
			this.pLight.TabIndex = 7;
			// 
			// pText
			// 
			this.pText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pText.Location = new System.Drawing.Point(264, 40);
			this.pText.Name = "pText";
			this.pText.Size = new System.Drawing.Size(48, 14);
			this.pText.TabIndex = 11;
			// 
			// label12
			// 
			this.label12.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label12.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label12.Location = new System.Drawing.Point(168, 40);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(96, 16);
			this.label12.TabIndex = 10;
			this.label12.Text = "text";
			// 
			// label10
			// 
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label10.Location = new System.Drawing.Point(168, 8);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(96, 16);
			this.label10.TabIndex = 6;
			this.label10.Text = "light";
			// 
			// pRenamePalette
			// 
			this.pRenamePalette.Location = new System.Drawing.Point(64, 88);
			this.pRenamePalette.Name = "pRenamePalette";
			this.pRenamePalette.Size = new System.Drawing.Size(120, 24);
			this.pRenamePalette.TabIndex = 19;
			// 
			// pRemovePalette
			// 
			this.pRemovePalette.Location = new System.Drawing.Point(192, 88);
			this.pRemovePalette.Name = "pRemovePalette";
			this.pRemovePalette.Size = new System.Drawing.Size(120, 24);
			this.pRemovePalette.TabIndex = 18;
			// 
			// cbScheme
			// 
			this.cbScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbScheme.Location = new System.Drawing.Point(128, 48);
			this.cbScheme.Name = "cbScheme";
			this.cbScheme.Size = new System.Drawing.Size(216, 21);
			this.cbScheme.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(16, 48);
			this.label4.Name = "label4";
			this.label4.TabIndex = 2;
			this.label4.Text = "Color scheme:";
			// 
			// cbStyle
			// 
			this.cbStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStyle.Location = new System.Drawing.Point(128, 24);
			this.cbStyle.Name = "cbStyle";
			this.cbStyle.Size = new System.Drawing.Size(216, 21);
			this.cbStyle.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(16, 24);
			this.label3.Name = "label3";
			this.label3.TabIndex = 0;
			this.label3.Text = "Style:";
			// 
			// pAddPalette
			// 
			this.pAddPalette.Location = new System.Drawing.Point(88, 200);
			this.pAddPalette.Name = "pAddPalette";
			this.pAddPalette.Size = new System.Drawing.Size(120, 24);
			this.pAddPalette.TabIndex = 17;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.pSpacing);
			this.groupBox1.Controls.Add(this.chbCenterV);
			this.groupBox1.Controls.Add(this.chbCenterH);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(16, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(360, 112);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Layout";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(16, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(216, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Spacing between thumbnails:";
			// 
			// pSpacing
			// 
			this.pSpacing.Location = new System.Drawing.Point(232, 80);
			this.pSpacing.Name = "pSpacing";
			this.pSpacing.Size = new System.Drawing.Size(60, 20);
			this.pSpacing.TabIndex = 2;
			// 
			// chbCenterV
			// 
			this.chbCenterV.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCenterV.Location = new System.Drawing.Point(16, 48);
			this.chbCenterV.Name = "chbCenterV";
			this.chbCenterV.Size = new System.Drawing.Size(336, 24);
			this.chbCenterV.TabIndex = 1;
			this.chbCenterV.Text = "align to center vertically";
			// 
			// chbCenterH
			// 
			this.chbCenterH.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCenterH.Location = new System.Drawing.Point(16, 24);
			this.chbCenterH.Name = "chbCenterH";
			this.chbCenterH.Size = new System.Drawing.Size(336, 24);
			this.chbCenterH.TabIndex = 0;
			this.chbCenterH.Text = "align to center horizontally";
			// 
			// ThumbnailsSettingsControl
			// 
			this.Controls.Add(this.tabControl1);
			this.Name = "ThumbnailsSettingsControl";
			this.Size = new System.Drawing.Size(408, 432);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.pPalette.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
