/*
 * Lets the user pick one print size from a fixed list and exposes it through SelectedSize. The
 * constructor parses each built-in entry of the form name|WIDTHxHEIGHT|description into a list
 * row. The row's Tag holds the Size, and a second column shows it in millimetres and inches. When
 * OK is clicked with a row selected, that row's Size is stored and the whole list is written back
 * to MainClass.Settings in the same pipe-separated format.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

using WelmeRa.Forms;
using Languages;

namespace ImagingShop.Dialogs
{
	public sealed class SizesDialog : Form
	{
		#region Components
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Panel pOK;
		private System.Windows.Forms.Panel pCancel;
		private System.ComponentModel.Container components=null;
		#endregion
		
		#region Properties
		/// <summary>
		/// Stays Size.Empty until OK is clicked with a row selected, and is reset to Empty if OK is
		/// clicked with nothing selected.
		/// </summary>
		public Size SelectedSize
		{
			get
			{
				return selectedSize;
			}
		}
		#endregion
		
		#region Fields
		private Size selectedSize=Size.Empty;
		#endregion

		#region Constructors
		public SizesDialog()
		{
			InitializeComponent();
			FenviriaForm form=new FenviriaForm(this,pOK,pCancel,null,null);
			
			char[] seps1={'|'};
			char[] seps2={'x'};

			string[] sizes=GetSizes();
			foreach(string text in sizes)
			{
				// Each entry needs at least three '|' fields and two integers around an 'x' in the
				// second field; otherwise the indexing or Convert.ToInt32 throws. Only the second
				// field is split on 'x', so names such as "10 x 15" stay whole: "9 x
				// 13|127x89|..." gives the name "9 x 13" and Size(127, 89).
				string[] total=text.Split(seps1);
				string name=total[0];
				string[] size=total[1].Split(seps2);
				Size td=new Size(Convert.ToInt32(size[0]),Convert.ToInt32(size[1]));
				string descr=total[2];

				ListViewItem item=new ListViewItem(name);
				// The Tag carries the Size so ButtonOKOnClick can recover it without reparsing the
				// displayed text.
				item.Tag=td;
				item.SubItems.Add(SizeToString(td));
				item.SubItems.Add(descr);
				listView1.Items.Add(item);
			}

			MainClass.Language.Translate(this,this.Name);

			((Control)form.ButtonOK).Click+=new EventHandler(ButtonOKOnClick);
		}
		#endregion
		
		#region Methods
		private string[] GetSizes()
		{
			ArrayList al=new ArrayList();
			al.Add("10 x 13|127x95|<9 x 13>, 1157 x 1535 px (1.7 Mpix)");
			al.Add("11 x 15|152x114|<10 x 15>, 1382 x 1831 px (2.5 Mpix)");
			al.Add("13 x 17|170x127|<13 x 18>, 1535 x 2043 px (3.1 Mpix)");
			al.Add("15 x 20|202x152|<15 x 21>, 1831 x 2421 px (4.4 Mpix)");	
			al.Add("18 x 24|240x180|<18 x 24>, 2161 x 2871 px (6.2 Mpix)");
			al.Add("21 x 28|280x210|<21 x 30>, 2561 x 3343 px (8.5 Mpix)");
			al.Add("26 x 43|336x254|<26 x 30>, 3035 x 4004 px (12.1 Mpix)");
			al.Add("30 x 40|406x305|<30 x 36>, 3638 x 4831 px (17.5 Mpix)");
			al.Add("9 x 13|127x89|1087 x 1535 px (1.6 Mpix)");
			al.Add("10 x 15|152x102|1240 x 1831 px (2.2 Mpix)");
			al.Add("13 x 18|178x127|1535 x 2138 px (3.2 Mpix)");
			al.Add("13 x 18|195x127|1535 x 2339 px (3.5 Mpix)");
			al.Add("15 x 21|210x152|1831 x 2516 px (4.6 Mpix)");
			al.Add("15 x 21|228x152|1831 x 2728 px (4.9 Mpix)");
			al.Add("18 x 24|240x178|2138 x 2870 px (6.1 Mpix)");
			al.Add("21 x 30|297x210|2516 x 3543 px (9.8 Mpix)");
			al.Add("26 x 30|305x254|3035 x 3638 px (11.0 Mpix)");
			al.Add("26 x 39|381x254|3035 x 4535 px (13.7 Mpix)");
			al.Add("30 x 36|355x305|3638 x 4228 px (15.4 Mpix)");
			al.Add("30 x 46|457x305|3638 x 5433 px (19.7 Mpix)");
			return (string[])al.ToArray(typeof(string));
		}
	
		private void ButtonOKOnClick(object obj,EventArgs ea)
		{
			if(listView1.SelectedItems.Count==0)
			{
				selectedSize=Size.Empty;
				return;
			}
			ListViewItem item=listView1.SelectedItems[0];
			selectedSize=(Size)item.Tag;

			// Rebuilds every row in the format the constructor parses, taking the description from
			// SubItems[2], and stores the array under this form's Name with the key "Sizes".
			ArrayList al=new ArrayList();
			foreach(ListViewItem li in listView1.Items)
			{
				Size size=(Size)li.Tag;
				al.Add(li.Text+"|"+size.Width.ToString()+"x"+size.Height.ToString()+"|"+li.SubItems[2].Text);
			}
			MainClass.Settings.SetItemValue(this.Name,"Sizes",(string[])al.ToArray(typeof(string)));
		}

		/// <summary>
		/// Divides by 25.4 and rounds to two places, so 127 x 89 becomes "127 mm  x  89 mm    ( 5"
		/// x  3.5" )". Convert.ToString uses the current culture, so the decimal separator can
		/// vary.
		/// </summary>
		private string SizeToString(Size size)
		{
			return size.Width.ToString()+" mm  x  "+size.Height.ToString()+" mm    ( "+
				Convert.ToString(Math.Round((double)size.Width/25.4,2))+"\""+"  x  "+
				Convert.ToString(Math.Round((double)size.Height/25.4,2))+"\""+" )";
		}
		#endregion
		
		#region Designer
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2,
																						this.columnHeader3});
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(8, 8);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(568, 384);
			this.listView1.TabIndex = 5;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 64;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Size";
			this.columnHeader2.Width = 240;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Description";
			this.columnHeader3.Width = 256;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(424, 400);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 6;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(504, 400);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 7;
			// 
			// SizesDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(586, 430);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.listView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SizesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sizes";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
