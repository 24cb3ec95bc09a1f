/*
 * A WinForms user control edits the radius of a GaussianBlurCommand through one track box limited
 * to 1–64. The constructor builds the designer panel, puts the track box in it, translates the
 * control's texts, hooks the track box's change event and then copies the command's current radius
 * into the box. A user edit goes from the track box through PerformValueChanged into the command
 * and then out through the ValueChanged event. The updating flag keeps writes made by the code
 * itself from being treated as user edits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using Languages;

namespace GaussianBlur {
    public sealed class GaussianBlurCommandControl : UserControl, IImageCommandControl,
                                                     IImageCommandControlValues {
        private Container components;
        private Panel pRadius;
        private EventHandler valueChanged;
        private GaussianBlurCommand cmd;
        private TrackBoxText tbtRadius;
        /// <summary>
        /// True while code writes to the track box, so that PerformValueChanged ignores the change
        /// events those writes cause.
        /// </summary>
        private bool updating;

        // --------------------------------------------------------------------
        // Public Properties
        // --------------------------------------------------------------------
        public ImageCommand Command {
            get { return cmd; }
        }

        // --------------------------------------------------------------------
        // Events
        // --------------------------------------------------------------------
        public event EventHandler ValueChanged {
            // Synchronized makes adding and removing handlers lock on the instance, so concurrent
            // subscribers don't lose each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { valueChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { valueChanged -= value; }
        }

        // --------------------------------------------------------------------
        // Public Methods
        // --------------------------------------------------------------------
        public GaussianBlurCommandControl(GaussianBlurCommand cmd, Language language) {
            InitializeComponent();

            this.cmd = cmd;
            Text = cmd.Text;

            //
            // tbtRadius
            //
            tbtRadius = new TrackBoxText("Radius", 1, 64);
            tbtRadius.Dock = DockStyle.Fill;
            tbtRadius.Parent = pRadius;

            //
            // Rename to language
            //
            language.Translate(this, Name);

            //
            // Update the controls to fit the value
            //
            tbtRadius.ValueChanged += TrackBoxTextRadiusOnValueChanged;
            // This runs after the handler is hooked up, but the updating flag suppresses it, so
            // building the control doesn't raise ValueChanged.
            UpdateView();
        }

        public void UpdateView() {
            updating = true;
            tbtRadius.Value = cmd.Radius;
            updating = false;
        }

        public void RandomizeParams() {
            updating = true;
            Random random = new Random();
            // NextDouble returns a value in [0, 1), so the radius falls in [1, 64); for example,
            // 0.5 gives 63 × 0.5 + 1 = 32.5.
            tbtRadius.Value = 63.0*random.NextDouble() + 1;
            updating = false;
            // The writes above were suppressed, so this one explicit call sends the new radius to
            // the command and raises ValueChanged once.
            PerformValueChanged();
        }

        public void PerformValueChanged() {
            if (updating) return;
            // The command is updated before listeners are notified, so handlers read the new
            // radius.
            cmd.Radius = tbtRadius.Value;

            if (valueChanged != null) valueChanged(this, EventArgs.Empty);
        }

        // --------------------------------------------------------------------
        // Events
        // --------------------------------------------------------------------
        private void TrackBoxTextRadiusOnValueChanged(object obj, EventArgs ea) {
            PerformValueChanged();
        }

        // --------------------------------------------------------------------
        // Source-generated Code
        // --------------------------------------------------------------------
        protected override void Dispose(bool disposing) {
            // Only disposes the components container when it exists and disposal is explicit
            // rather than from a finalizer.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.pRadius = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pRadius
            // 
            this.pRadius.Location = new System.Drawing.Point(8, 8);
            this.pRadius.Name = "pRadius";
            this.pRadius.Size = new System.Drawing.Size(320, 20);
            this.pRadius.TabIndex = 0;
            // 
            // GaussianBlurCommandControl
            // 
            this.Controls.Add(this.pRadius);
            this.Name = "GaussianBlurCommandControl";
            this.Size = new System.Drawing.Size(336, 40);
            this.ResumeLayout(false);

        }
    }
}
