/*
 * Edits a thumbnail command's settings through a modal dialog. The constructor loads the command's
 * last preset, puts number boxes into the placeholder width and height panels, translates the
 * texts, wires the events and fills every control from the command. The command is the only state
 * shared with the caller: it is read when the dialog opens and written back only when the dialog
 * closes with OK, which also saves the presets. The command field must be set before UpdateView
 * runs, because every control value is read from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using WelmeRa.Forms;
using WelmeRa.Controls;
using CommandInterface;

namespace ImagingShop.Commands
{
    public sealed partial class ThumbnailImageCommandDialog : Form, IImageCommandControl
    {
        ThumbnailImageCommand cmd;
        /// <summary>
        /// Created in code rather than by the designer; each fills its panel, and the panel's
        /// Enabled state turns the box on or off.
        /// </summary>
        NumberBox nbWidth, nbHeight;

        public ImageCommand Command { get { return cmd; } }

        public ThumbnailImageCommandDialog(ThumbnailImageCommand cmd)
        {
            InitializeComponent();
            this.cmd = cmd;
            cmd.LoadLastPreset();

            // The OK and Cancel panels are passed here; the close-time logic in OnClosed keys on
            // DialogResult being OK.
            FenviriaForm df = new FenviriaForm(this, pOK, pCancel, null, null);

            nbWidth = new NumberBox();
            nbWidth.Dock = DockStyle.Fill;
            // Both sizes are limited to 0 through 1024, so the uint casts in OnClosed get
            // non-negative values.
            nbWidth.Minimum = 0;
            nbWidth.Maximum = 1024;
            nbWidth.Parent = pFixedWidth;

            nbHeight = new NumberBox();
            nbHeight.Dock = DockStyle.Fill;
            nbHeight.Minimum = 0;
            nbHeight.Maximum = 1024;
            nbHeight.Parent = pFixedHeight;

            MainClass.Language.Translate(this, this.Name);
            MainClass.Language.Translate(cbFilter, "ResamplingFilters");

            EventHandler ev = new EventHandler(UpdateView);
            chbFixedWidth.Click += ev;
            chbFixedHeight.Click += ev;
            pColor.Click += PanelColorOnClick;

            UpdateView();
        }

        public void UpdateView()
        {
            chbFixedWidth.Checked = cmd.FixedWidth;
            chbFixedHeight.Checked = cmd.FixedHeight;

            nbWidth.Value = (int)cmd.Width;
            nbHeight.Value = (int)cmd.Height;

            pColor.BackColor = cmd.Background;
            chbUpscale.Checked = cmd.Upscale;

            // Indices must match the designer's item order, e.g. HighQualityBilinear is index 4. A
            // mode not listed leaves the selection unchanged, which is -1 on first show.
            switch (cmd.Filter)
            {
                case InterpolationMode.NearestNeighbor:
                    cbFilter.SelectedIndex = 0;
                    break;
                case InterpolationMode.Low:
                    cbFilter.SelectedIndex = 1;
                    break;
                case InterpolationMode.High:
                    cbFilter.SelectedIndex = 2;
                    break;
                case InterpolationMode.Bilinear:
                    cbFilter.SelectedIndex = 3;
                    break;
                case InterpolationMode.HighQualityBilinear:
                    cbFilter.SelectedIndex = 4;
                    break;
                case InterpolationMode.Bicubic:
                    cbFilter.SelectedIndex = 5;
                    break;
                case InterpolationMode.HighQualityBicubic:
                    cbFilter.SelectedIndex = 6;
                    break;
            }

            // Setting Checked in code does not raise Click, so the panels are synced here
            // explicitly.
            UpdateView(this, EventArgs.Empty);
        }

        /// <summary>
        /// Enables each size box only while its checkbox is ticked; it runs on every checkbox
        /// click.
        /// </summary>
        void UpdateView(object obj, EventArgs ea)
        {
            pFixedWidth.Enabled = chbFixedWidth.Checked;
            pFixedHeight.Enabled = chbFixedHeight.Checked;
        }

        void PanelColorOnClick(object obj, EventArgs ea)
        {
            ColorDialog dialog = new ColorDialog();
            dialog.AllowFullOpen = true;
            dialog.AnyColor = true;
            dialog.Color = pColor.BackColor;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The colour is only shown on the panel; it reaches the command when OnClosed
                // copies it on OK.
                pColor.BackColor = dialog.Color;
            }

            dialog.Dispose();
        }

        protected override void OnClosed(EventArgs ea)
        {
            // Any other result, such as Cancel, drops all edits and leaves the command and its
            // presets as they were.
            if (DialogResult == DialogResult.OK)
            {
                cmd.FixedWidth = chbFixedWidth.Checked;
                cmd.FixedHeight = chbFixedHeight.Checked;
                cmd.Width = (uint)nbWidth.Value;
                cmd.Height = (uint)nbHeight.Value;
                cmd.Background = pColor.BackColor;
                cmd.Upscale = chbUpscale.Checked;

                // If no item is selected (index -1), no case matches and the command keeps its
                // previous filter.
                switch (cbFilter.SelectedIndex)
                {
                    case 0:
                        cmd.Filter = InterpolationMode.NearestNeighbor;
                        break;
                    case 1:
                        cmd.Filter = InterpolationMode.Low;
                        break;
                    case 2:
                        cmd.Filter = InterpolationMode.High;
                        break;
                    case 3:
                        cmd.Filter = InterpolationMode.Bilinear;
                        break;
                    case 4:
                        cmd.Filter = InterpolationMode.HighQualityBilinear;
                        break;
                    case 5:
                        cmd.Filter = InterpolationMode.Bicubic;
                        break;
                    case 6:
                        cmd.Filter = InterpolationMode.HighQualityBicubic;
                        break;
                }

                cmd.SavePresets();
            }

            base.OnClosed(ea);
        }
    }
}
