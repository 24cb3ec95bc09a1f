/*
 * Shows a fixed-size thanks window centred on its parent. It has a two-column list with no
 * headers: each row pairs a name with a translated reason. The constructor first builds the
 * controls. It then passes the form and the empty pOK panel to a FenviriaForm. Next it fills the
 * list between BeginUpdate and EndUpdate, and last it translates the form by its Name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelmeRa.Forms;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Summary description for ThanksDialog.
	/// </summary>
	public sealed class ThanksDialog: Form
	{
		#region Windows Form Designer generated code		
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ListView lvThanks;
		private System.Windows.Forms.Panel pOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent never assigns components, so it stays null and this check
				// skips the Dispose call.
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.lvThanks = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.pOK = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// lvThanks
			// 
			this.lvThanks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1,
																					   this.columnHeader2});
			this.lvThanks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvThanks.Location = new System.Drawing.Point(8, 32);
			this.lvThanks.MultiSelect = false;
			this.lvThanks.Name = "lvThanks";
			this.lvThanks.Size = new System.Drawing.Size(352, 256);
			this.lvThanks.TabIndex = 0;
			this.lvThanks.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 128;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 192;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Special thanks to:";
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(256, 296);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(104, 24);
			this.pOK.TabIndex = 2;
			// 
			// ThanksDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 325);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lvThanks);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThanksDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Thanks";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		public ThanksDialog()
		{			
			InitializeComponent();

			// The FenviriaForm instance is not stored in any field.
			new FenviriaForm(this, pOK, null, null, null);

			// Suspending repaint lets the fourteen rows below redraw once, at EndUpdate.
			lvThanks.BeginUpdate();

			AddThank("Adam Novotny", "invaluable experience");
			AddThank("Karel Dvorak", "invaluable experience");
			AddThank("John Smith", "dcraw");
			AddThank("Peter Jansen", "FreeImage");
			AddThank("Robert Miller", "SQLite");
			AddThank("Michael Brown", "application instance activator");
			AddThank("Thomas Weber", "Mapack");
			AddThank("Steven Clark", "ESMTP mailing component");
			AddThank("Sparky", "collapsible splitter control");
			AddThank("Li Wei", "styled status bar");
			AddThank("Andrew Taylor", "NeuQuant");
			AddThank("Jana Horakova", "image resources");
			AddThank("Martin Kovac", "slovak translation");
			AddThank("Pavel Novak", "moral support over years");

			lvThanks.EndUpdate();

			// This uses the same Name lookup context as AddThank.
			MainClass.Language.Translate(this, this.Name);
		}

		private void AddThank(string thankTo, string thankFor)
		{
			ListViewItem item = new ListViewItem(thankTo);
			// Only the reason is translated; the name column shows its text unchanged.
			item.SubItems.Add(MainClass.Language.Translate(thankFor, this.Name));
			lvThanks.Items.Add(item);
		}
	}
}
