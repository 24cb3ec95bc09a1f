/*
 * Shows a fixed list of common image dimensions, plus two rows derived from the primary monitor,
 * and reports the chosen row as a Size. Each row is a SizeItem that carries its width and height
 * as numbers, so SelectedSize reads them back directly instead of parsing the row's text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Forms;
using Pictures;

namespace ImagingShop.Dialogs
{
	public sealed class CommonSizesDialog:Form
	{
		// ********** { NESTED CLASSES } **********
		#region SizeItem
		private class SizeItem:ListViewItem
		{
			public int width;
			public int height;

			public SizeItem(int width,int height,string description):base()
			{
				this.width=width;
				this.height=height;
				Tag=null;
				// The first column shows the size as text, for example "640 x 480", and the
				// description becomes the second column as a sub-item.
				Text=width+" x "+height;
				SubItems.Add(description);
			}
		}
		#endregion

		// ********** { DECLARATIONS } **********
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader ColumnHeader1;
		private System.Windows.Forms.ColumnHeader ColumnHeader2;
		private System.ComponentModel.Container components=null;
		private Panel pOK;
		private Panel pCancel;
		private Size originalSize;

		public Size SelectedSize
		{
			get
			{
				// MultiSelect is off, so at most one row can be selected; with none selected,
				// Size.Empty (0 x 0) is returned, and callers must treat that as no choice.
				if(listView1.SelectedItems.Count==0)
					return Size.Empty;
				SizeItem si=(SizeItem)listView1.SelectedItems[0];
				return new Size(si.width,si.height);
			}
		}

		// ********** { CONSTRUCTORS } **********
		public CommonSizesDialog(Size originalSize):base()
		{
			// Must run first: it creates listView1, which AddSize fills, and sets Name, which the
			// Translate calls below use as their context.
			InitializeComponent();
			this.originalSize=originalSize;
			new FenviriaForm(this,pOK,pCancel,null,null);
			
			// Rows appear in the order they are added, largest first; an empty description leaves
			// the second column blank.
			AddSize(3056,2296,"7 Mpx");
			AddSize(2848,2136,"6 Mpx");
			AddSize(2816,2112,"6 Mpx (5.9 Mpx)");
			AddSize(2560,1920,"5 Mpx (4.9 Mpx)");
			AddSize(2240,1680,"4 Mpx (3.7 Mpx)");
			AddSize(2048,1536,"3 Mpx (3.1 Mpx)");
			AddSize(1920,1080,"HDTV (1080 lines)");
			AddSize(1600,1200,"2 Mpx (1.9 Mpx)");
			AddSize(1366,768,"HDTV (768 lines)");
			AddSize(1280,1024,"1 Mpx (1.3 Mpx)");
			AddSize(1280,960,"");
			AddSize(1280,720,"HDTV (720 lines)");
			AddSize(1024,768,"");
			AddSize(800,600,"");
			AddSize(720,576,"PAL");
			AddSize(720,480,"NTSC");
			AddSize(640,480,"VGA");
			AddSize(512,384,"");
			AddSize(352,288,"CIF");
			AddSize(320,240,"QVGA");
			AddSize(320,200,"");
			AddSize(160,120,"QQVGA");

			// The "stretch" row uses the monitor size as it is, so on a 1920 x 1080 monitor it
			// reads "1920 x 1080" whatever the image; the "fit" row uses whatever IsotropicSize
			// computes from the original size and that monitor size.
			Size ss=SystemInformation.PrimaryMonitorSize;
			Size size=IsotropicSize.GetIsotropicSize(originalSize,ss,true);
			AddSize(ss.Width,ss.Height,MainClass.Language.Translate("stretch to desktop",Name));
			AddSize(size.Width,size.Height,MainClass.Language.Translate("fit to desktop",Name));

			// Translates the form's own texts only after every row exists.
			MainClass.Language.Translate(this,Name);
		}

		private void AddSize(int width,int height,string description)
		{
			SizeItem si=new SizeItem(width,height,description);
			listView1.Items.Add(si);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing&&components!=null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region WindowsForms
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.ColumnHeader1,
																						this.ColumnHeader2});
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(8, 8);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Scrollable = false;
			this.listView1.Size = new System.Drawing.Size(256, 360);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// ColumnHeader1
			// 
			this.ColumnHeader1.Text = "Size";
			this.ColumnHeader1.Width = 96;
			// 
			// ColumnHeader2
			// 
			this.ColumnHeader2.Text = "Description";
			this.ColumnHeader2.Width = 160;
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(112, 376);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 1;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(192, 376);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 2;
			// 
			// CommonSizesDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(272, 408);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.listView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommonSizesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Common Sizes";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
