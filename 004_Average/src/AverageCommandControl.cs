using CommandInterface;
using WelmeRa.Controls;
using Languages;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Average {
  public partial class AverageCommandControl: UserControl, IImageCommandControl, IImageCommandControlValues {
    public event EventHandler ValueChanged;

    private AverageCommand cmd;

    private Panel pRadius;
    private Label label1;
    private NumericUpDown nudIterations;

    private TrackBoxText tbtRadius;
    /// <summary>
    /// Set while the view is loaded from the command, so the control events this causes neither
    /// write back to the command nor raise ValueChanged.
    /// </summary>
    private bool updating = false;

    public ImageCommand Command {
      get {
        return(this.cmd);
      }
    }

    ///<summary>
    ///  Inicializa una nueva instancia de la clase <see cref="AverageCommandControl"/></summary>
    ///<param name="cmd">El comando correspondiente.</param>
    ///<param name="language">El lenguaje que se usará.</param>
    public AverageCommandControl(AverageCommand cmd, Language language) {
      this.InitializeComponent();

      this.cmd = cmd;
      this.Text = cmd.Text;
      language.Translate(this, this.Name);

      this.tbtRadius = new TrackBoxText();
      this.tbtRadius.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbtRadius.Minimum = 1;
      this.tbtRadius.Maximum = 300;
      this.tbtRadius.Parent = this.pRadius;
      this.tbtRadius.Round = 0;
      this.tbtRadius.Text = "Radius";

      // Limits are set before UpdateView because NumericUpDown rejects a Value outside
      // Minimum..Maximum, so the command's iterations must lie in 1..10.
      this.nudIterations.Minimum = 1;
      this.nudIterations.Maximum = 10;

      // Handlers are attached only after the limits are set, so raising Minimum cannot push a
      // clamped value into the command.
      this.tbtRadius.ValueChanged += this.TrackBarTextRadiusOnValueChanged;
      this.nudIterations.ValueChanged += this.NumericUpDownIterationsOnValueChanged;

      this.UpdateView();
    }

    ///<summary>
    ///  Actualiza la vista en base a la información del comando.</summary>
    public void UpdateView() {
      this.updating = true;
      this.tbtRadius.Value = this.cmd.Radius;
      this.nudIterations.Value = this.cmd.Iterations;
      this.updating = false;
    }

    ///<summary>
    ///  Actualiza aleatoriamente los valores del control.</summary>
    public void RandomizeParams() {
      this.updating = true;
      Random rnd = new Random();
      // Next excludes its upper bound, so the radius falls in 1..299.
      this.tbtRadius.Value = rnd.Next(1, 300);
      this.nudIterations.Value = rnd.Next(1, 1);
      this.updating = false;
      this.PerformValueChanged();
    }

    ///<summary>
    ///  Actualiza la información del comando en base a los valores almacenados en la vista.</summary>
    public void PerformValueChanged() {
      // Skips changes made by UpdateView or RandomizeParams.
      if(this.updating) { return; }
      this.cmd.Radius = (ushort)this.tbtRadius.Value;
      this.cmd.Iterations = (ushort)this.nudIterations.Value;
      if(ValueChanged != null) { ValueChanged(this, EventArgs.Empty); }
    }

    private void TrackBarTextRadiusOnValueChanged(object obj, EventArgs ea) { this.PerformValueChanged(); }

    private void NumericUpDownIterationsOnValueChanged(object obj, EventArgs ea) { this.PerformValueChanged(); }
  }
}
