namespace Average {
  partial class AverageCommandControl {
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Restaura los recursos utilizados por el control.
    /// </summary>
    /// <param name="disposing">
    /// <b>true</b> si los recursos administrados se deben liberar; en caso contrario, <b>false</b>.</param>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Método necesario para admitir el Diseñador.
    /// No se puede modificar el contenido del método con el editor.
    /// </summary>
    private void InitializeComponent() {
      this.pRadius = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.nudIterations = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.nudIterations)).BeginInit();
      this.SuspendLayout();
      // 
      // pRadius
      // 
      this.pRadius.Location = new System.Drawing.Point(8, 8);
      this.pRadius.Name = "pRadius";
      this.pRadius.Size = new System.Drawing.Size(344, 45);
      this.pRadius.TabIndex = 0;
      // 
      // label1
      // 
      this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label1.Location = new System.Drawing.Point(8, 64);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(80, 23);
      this.label1.TabIndex = 1;
      this.label1.Text = "Iterations:";
      // 
      // nudIterations
      // 
      this.nudIterations.Location = new System.Drawing.Point(96, 64);
      this.nudIterations.Name = "nudIterations";
      this.nudIterations.Size = new System.Drawing.Size(48, 20);
      this.nudIterations.TabIndex = 2;
      // 
      // AverageCommandControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.nudIterations);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.pRadius);
      this.Name = "AverageCommandControl";
      this.Size = new System.Drawing.Size(360, 88);
      ((System.ComponentModel.ISupportInitialize)(this.nudIterations)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
