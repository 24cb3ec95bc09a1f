/*
 * Provides a Windows Forms panel for editing a DeinterlaceCommand through a method drop-down and
 * an odd-field check box. UpdateView loads the command's values into the controls, and
 * PerformValueChanged writes the controls back to the command and raises ValueChanged. The
 * updating flag blocks that write-back and the event while the view is being filled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using CommandInterface;

using Languages;

namespace Deinterlace
{
  /// <summary>
  /// Settings control for the deinterlace command
  /// </summary>
  public sealed class DeinterlaceCommandControl : System.Windows.Forms.UserControl, IImageCommandControl, IImageCommandControlValues
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ComboBox cbMethod;
    private System.Windows.Forms.CheckBox chbOdd;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private EventHandler valueChanged;
           
    private DeinterlaceCommand cmd;
    private bool updating;

    public ImageCommand Command
    {      
      get
      {
        return cmd;
      }
    }

    public event EventHandler ValueChanged
    {
      // Synchronized locks on this instance, so concurrent add and remove calls cannot lose a
      // handler.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        valueChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        valueChanged -= value;
      }
    }
    
    #region Constructors

    public DeinterlaceCommandControl(DeinterlaceCommand cmd, Language language)
    {      
      InitializeComponent();
      this.cmd = cmd;
      this.Text = cmd.Text;

      language.Translate(this, this.Name);      

      EventHandler handler = new EventHandler(ControlOnValueChanged);

      cbMethod.SelectedIndexChanged += handler;
      // Setting Checked in code does not raise Click, so UpdateView and RandomizeParams call
      // PerformValueChanged themselves.
      chbOdd.Click += handler;
      UpdateView();            
    }
    #endregion
    
    #region Destructor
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
      base.Dispose( disposing );
    }
    #endregion

    public void UpdateView()
    {
      updating = true;

      // Clamps a stored method past the listed entries to the last one; for example, Method 7 with
      // four items selects index 3.
      cbMethod.SelectedIndex = Math.Min(cmd.Method, cbMethod.Items.Count - 1);
      chbOdd.Checked = cmd.Odd;

      PerformValueChanged();
      updating = false;
    }

    public void RandomizeParams()
    {
      Random r = new Random();

      // Next excludes its bound, so with four items only indices 0 to 2 can be picked.
      cbMethod.SelectedIndex = r.Next(cbMethod.Items.Count - 1);
      // Values 51 to 99 give true, which is 49 of the 100 possible values.
      chbOdd.Checked = (r.Next(100)) > 50;           
      PerformValueChanged();
    }

    #region Event Handlers
    public void PerformValueChanged()
    {
      // Runs before the updating check, so the check box's enabled state follows the view during
      // UpdateView too; it is enabled only for entries other than the first and last.
      chbOdd.Enabled = (cbMethod.SelectedIndex != 0) && 
        (cbMethod.SelectedIndex != cbMethod.Items.Count - 1);
      if (updating)
      {
        return;
      }

      cmd.Method = (ushort) cbMethod.SelectedIndex;
      cmd.Odd = chbOdd.Checked;

      if (valueChanged != null)
      {
        valueChanged(this, EventArgs.Empty);
      }   
    }

    private void ControlOnValueChanged(object obj, EventArgs ea)
    {                 
      PerformValueChanged(); 
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.cbMethod = new System.Windows.Forms.ComboBox();
      this.chbOdd = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 23);
      this.label1.TabIndex = 0;
      this.label1.Text = "Method:";
      // 
      // cbMethod
      // 
      this.cbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbMethod.Items.AddRange(new object[] {
                                                  "blend fields",
                                                  "interpolate field",
                                                  "duplicate field",
                                                  "swap fields"});
      this.cbMethod.Location = new System.Drawing.Point(80, 8);
      this.cbMethod.Name = "cbMethod";
      this.cbMethod.Size = new System.Drawing.Size(160, 21);
      this.cbMethod.TabIndex = 1;
      // 
      // chbOdd
      // 
      this.chbOdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chbOdd.Location = new System.Drawing.Point(8, 40);
      this.chbOdd.Name = "chbOdd";
      this.chbOdd.Size = new System.Drawing.Size(232, 24);
      this.chbOdd.TabIndex = 2;
      this.chbOdd.Text = "odd field";
      // 
      // DeinterlaceCommandControl
      // 
      this.Controls.Add(this.chbOdd);
      this.Controls.Add(this.cbMethod);
      this.Controls.Add(this.label1);
      this.Name = "DeinterlaceCommandControl";
      this.Size = new System.Drawing.Size(248, 72);
      this.ResumeLayout(false);

    }
    #endregion
  }

}
