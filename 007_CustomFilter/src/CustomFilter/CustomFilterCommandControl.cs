/*
 * Provides a dockable panel for editing a CustomFilterCommand's 5x5 kernel, divisor, bias and
 * grays flag. The constructor builds a grid of NumberBoxes inside pKernel, plus divisor and bias
 * boxes, and routes every edit to ControlOnValueChanged. It then calls UpdateView to load the
 * command's current values. UpdateView copies values from the command into the controls and raises
 * the updating flag while doing so. PerformValueChanged copies the controls back into the command
 * and then raises ValueChanged. The Compute button derives the divisor from the kernel sum.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CommandInterface;
using WelmeRa.Controls;
using Languages;

namespace CustomFilter {
    /// <summary>
    /// A CommandControl for a image command designed to be docked in an application.
    /// A CommandControl contains all the parameters that can be adjusted by the user.
    /// Creation should only be done by the associated ImageCommand.
    /// </summary>
    public sealed class CustomFilterCommandControl: System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues {

      /// <summary>
      /// Shared range for every kernel cell and for the divisor and bias boxes; RandomizeParams
      /// draws from it too.
      /// </summary>
      private const int MIN_KERNEL_VALUE = -8192;
      private const int MAX_KERNEL_VALUE = 8192;

      private System.Windows.Forms.Panel pKernel;
      private System.Windows.Forms.Label lDivisor;
      private System.Windows.Forms.Panel pDivisor;
      private System.Windows.Forms.Panel pBias;
      private System.Windows.Forms.Label lBias;
      private System.Windows.Forms.Panel pCompute;
      private System.Windows.Forms.CheckBox chbGrays;

      private System.ComponentModel.Container components = null;

    // - image command
    private CustomFilterCommand cmd;

    // - controls
    NumberBox[ , ] anbKernel;
    NumberBox      nbDivisor;
    NumberBox      nbBias;

    private bool updating;

    // ***********************************************************************
    // ** Construction
    // ***********************************************************************

    public CustomFilterCommandControl(CustomFilterCommand cmd, Language language) {
      // Must run first, because the panels used as parents below are created here.
      InitializeComponent();

      // image command
      this.cmd = cmd;

      Text = cmd.Text;

      // - controls
      anbKernel = new NumberBox[5, 5];

      for(int i = 0; i < 5; i++) {
        for(int j = 0; j < 5; j++) {
          NumberBox nb = new NumberBox();

          // Column j sits at x=j*50 and row i at y=i*20, so the cell at i=2, j=3 lands at
          // (150,40). Five cells of 50x20 fill the 250x100 pKernel exactly.
          nb.Bounds  = new Rectangle(j*50, i*20, 50, 20);
          nb.Minimum = MIN_KERNEL_VALUE;
          nb.Maximum = MAX_KERNEL_VALUE;
          nb.Parent  = pKernel;

          // The array is indexed [column,row], and every loop reads it the same way it reads
          // cmd.Kernel.
          anbKernel[j, i] = nb;
          }
        }

      nbDivisor = new NumberBox();

      nbDivisor.Dock    = DockStyle.Fill;
      nbDivisor.Minimum = MIN_KERNEL_VALUE;
      nbDivisor.Maximum = MAX_KERNEL_VALUE;
      nbDivisor.Parent  = pDivisor;

      nbBias = new NumberBox();

      nbBias.Dock    = DockStyle.Fill;
      nbBias.Minimum = MIN_KERNEL_VALUE;
      nbBias.Maximum = MAX_KERNEL_VALUE;
      nbBias.Parent  = pBias;

      PushButton b = new PushButton("Compute");

      b.Dock   = DockStyle.Fill;
      b.Parent = pCompute;

  // - translate
      language.Translate(this, Name);

      // events
      EventHandler eh = new EventHandler(ControlOnValueChanged);

      for(int i = 0; i < 5; i++) {
        for(int j = 0; j < 5; j++) {
          anbKernel[j, i].ValueChanged += eh;
          }
        }

      nbDivisor.ValueChanged += eh;
      nbBias   .ValueChanged += eh;
      // The checkbox is wired through Click, not a value event, and shares the handler used by the
      // number boxes.
      chbGrays .Click        += eh;

      b.Click += new EventHandler(ButtonComputeOnClick);

      // update view
      UpdateView();
      }

    // ***********************************************************************
    // ** IImageCommandControl Members
    // ***********************************************************************

    public ImageCommand Command {
      get { return cmd; }
      }

    public void UpdateView() {
      // While this flag is set, PerformValueChanged returns at once. Without it, a change event
      // raised by the first box would copy the half-loaded controls back into the command.
      updating = true;

      // process
      for(int i = 0; i < 5; i++) {
        for(int j = 0; j < 5; j++) {
          anbKernel[j, i].Value = cmd.Kernel[j, i];
          }
        }

      nbDivisor.Value = cmd.Divisor;
      nbBias   .Value = cmd.Bias;
      chbGrays.Checked = cmd.Grays;;

      updating = false;
      }

      public void RandomizeParams() {
        Random rand = new Random();

        //  the kernel
        for(int i = 0; i < 5; i++) {
          for(int j = 0; j < 5; j++) {
            // Random.Next excludes its upper bound, so cells get values from -8192 to 8191. The
            // divisor and bias are left as they are. Because updating is false here, each set can
            // push the kernel into the command.
            anbKernel[j, i].Value = rand.Next(MIN_KERNEL_VALUE, MAX_KERNEL_VALUE);
            }
          }
        }

    // ***********************************************************************
    // ** ControlOnValueChanged
    // ***********************************************************************

    private EventHandler valueChangedHandler;

    public event EventHandler ValueChanged {
      // Synchronized add and remove take a lock on this instance, so concurrent subscriptions
      // don't lose handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { valueChangedHandler += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { valueChangedHandler -= value; }
      }

    public void PerformValueChanged() {
      // Skips the write-back while UpdateView is loading the controls.
      if(updating) return;

      for(int i = 0; i < 5; i++) {
        for(int j = 0; j < 5; j++) {
          cmd.Kernel[j, i] = anbKernel[j, i].Value;
          }
        }

      cmd.Divisor = nbDivisor.Value;
      cmd.Bias    = nbBias   .Value;
      cmd.Grays   = chbGrays.Checked;

      // Subscribers are notified only after the command holds every new value.
      if(valueChangedHandler != null) valueChangedHandler(this, EventArgs.Empty);
      }

    private void ControlOnValueChanged(object obj, EventArgs ea) {
      PerformValueChanged();
      }

  // ***********************************************************************

    private void ButtonComputeOnClick(object obj, EventArgs ea) {
      // Sums all 25 cells. A centred 3x3 block of ones gives 9, so the divisor becomes 9. A kernel
      // summing to 0, such as 1 and -1, gets divisor 1 instead of zero.
      int sum = 0;

      for(int i = 0; i < 5; i++) {
        for(int j = 0; j < 5; j++) {
          sum += anbKernel[j, i].Value;
          }
        }

      nbDivisor.Value = sum == 0 ? 1 : sum;
      }

  // ***********************************************************************
  // ** Basics
  // ***********************************************************************

    protected override void Dispose(bool disposing) {
      // The designer container is released only on explicit disposal, not when called from a
      // finalizer.
      if (disposing) if (components != null) components.Dispose();

      base.Dispose(disposing);
      }

  // ***************************************************************************
  // * UI
  // ***************************************************************************

    private void InitializeComponent() {
      this.pKernel = new System.Windows.Forms.Panel();
      this.lDivisor = new System.Windows.Forms.Label();
      this.pDivisor = new System.Windows.Forms.Panel();
      this.pBias = new System.Windows.Forms.Panel();
      this.lBias = new System.Windows.Forms.Label();
      this.pCompute = new System.Windows.Forms.Panel();
      this.chbGrays = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      //
      // pKernel
      //
      this.pKernel.Location = new System.Drawing.Point(8, 8);
      this.pKernel.Name = "pKernel";
      this.pKernel.Size = new System.Drawing.Size(250, 100);
      this.pKernel.TabIndex = 0;
      //
      // lDivisor
      //
      this.lDivisor.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lDivisor.Location = new System.Drawing.Point(8, 120);
      this.lDivisor.Name = "lDivisor";
      this.lDivisor.Size = new System.Drawing.Size(80, 23);
      this.lDivisor.TabIndex = 1;
      this.lDivisor.Text = "Divisor:";
      //
      // pDivisor
      //
      this.pDivisor.Location = new System.Drawing.Point(96, 120);
      this.pDivisor.Name = "pDivisor";
      this.pDivisor.Size = new System.Drawing.Size(50, 20);
      this.pDivisor.TabIndex = 2;
      //
      // pBias
      //
      this.pBias.Location = new System.Drawing.Point(96, 144);
      this.pBias.Name = "pBias";
      this.pBias.Size = new System.Drawing.Size(50, 20);
      this.pBias.TabIndex = 4;
      //
      // lBias
      //
      this.lBias.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lBias.Location = new System.Drawing.Point(8, 144);
      this.lBias.Name = "lBias";
      this.lBias.Size = new System.Drawing.Size(80, 23);
      this.lBias.TabIndex = 3;
      this.lBias.Text = "Bias:";
      //
      // pCompute
      //
      this.pCompute.Location = new System.Drawing.Point(160, 120);
      this.pCompute.Name = "pCompute";
      this.pCompute.Size = new System.Drawing.Size(72, 24);
      this.pCompute.TabIndex = 5;
      //
      // chbGrays
      //
      this.chbGrays.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbGrays.Location = new System.Drawing.Point(8, 176);
      this.chbGrays.Name = "chbGrays";
      this.chbGrays.Size = new System.Drawing.Size(248, 24);
      this.chbGrays.TabIndex = 6;
      this.chbGrays.Text = "apply to grays";
      //
      // CustomFilterCommandControl
      //
      this.Controls.Add(this.chbGrays);
      this.Controls.Add(this.pCompute);
      this.Controls.Add(this.pBias);
      this.Controls.Add(this.lBias);
      this.Controls.Add(this.pDivisor);
      this.Controls.Add(this.lDivisor);
      this.Controls.Add(this.pKernel);
      this.Name = "CustomFilterCommandControl";
      this.Size = new System.Drawing.Size(264, 208);
      this.ResumeLayout(false);
      }
    }
}
