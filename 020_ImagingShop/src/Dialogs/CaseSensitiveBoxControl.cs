using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Ein Textfeld mit der Einstellung, ob Groß- und Kleinschreibung beachtet wird.
	/// </summary>
	public sealed class CaseSensitiveBoxControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox tbText;
		private CheckBox chbCaseSensitive;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Ermittelt oder bestimmt den im Feld enthaltenen Text.
		/// </summary>
		public string Text
		{
			get{ return this.tbText.Text; }
			set{ this.tbText.Text= value; }
		}

		/// <summary>
		/// Ermittelt oder bestimmt die Einstellung, ob die Zeichenfolge allein abhängig von Groß- und Kleinschreibung gesucht wird.
		/// </summary>
		public bool CaseSensitive
		{
			get{ return this.chbCaseSensitive.Checked; }
			set{ this.chbCaseSensitive.Checked= value; }
		}
		
		/// <summary>
		/// Konstruktor der Klasse
		/// </summary>
		/// <param name="text">Die eingegebe Zeichenfolge.</param>
		/// <param name="caseSensitive">Gibt an, ob auf Groß-/Kleinschreibung geachtet wird.</param>
		public CaseSensitiveBoxControl( string text , bool caseSensitive )
		{
			// Komponenten erzeugen, ins Fenster einfügen und initialisieren.
			InitializeComponent();
			// Gegeben Aufrufwerte einsetzen.
			this.Text= text;
			this.CaseSensitive= caseSensitive;
			// In der aktuell eingestellten Sprache initialisieren.
			MainClass.Language.Translate( this , this.Name );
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
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbText = new System.Windows.Forms.TextBox();
			this.chbCaseSensitive = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// tbText
			// 
			this.tbText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbText.Location = new System.Drawing.Point(0, 0);
			this.tbText.Multiline = true;
			this.tbText.Name = "tbText";
			this.tbText.Size = new System.Drawing.Size(24, 20);
			this.tbText.TabIndex = 0;
			this.tbText.Text = "";
			// 
			// chbCaseSensitive
			// 
			this.chbCaseSensitive.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.chbCaseSensitive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbCaseSensitive.Location = new System.Drawing.Point(32, 0);
			this.chbCaseSensitive.Name = "chbCaseSensitive";
			this.chbCaseSensitive.Size = new System.Drawing.Size(128, 24);
			this.chbCaseSensitive.TabIndex = 1;
			this.chbCaseSensitive.Text = "case sensitive";
			// 
			// CaseSensitiveBoxControl
			// 
			this.Controls.Add(this.chbCaseSensitive);
			this.Controls.Add(this.tbText);
			this.Name = "CaseSensitiveBoxControl";
			this.Size = new System.Drawing.Size(160, 24);
			this.ResumeLayout(false);

		}
		#endregion
		
	}
}
