/*
 * Shows a dialog that lets the user pick one target size for a set of images that differ in size:
 * the smallest by area, the largest by area, the per-axis integer average, or a custom width and
 * height. The constructor takes the sizes, computes the three candidate sizes for display, and
 * restores the last mode and custom size from `MainClass.Settings`. `PreferredSize` is read by the
 * caller after the dialog closes. `OnClosed` writes the choice back to settings, but only when the
 * dialog ends with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeRa.Forms;
using WelmeRa.Controls;

namespace ImagingShop.Dialogs
{
	public sealed class SameSizeDialog : Form
	{
		/// <summary>
		/// Upper bound for both custom-size boxes; it also fits in the `ushort` used to persist
		/// `Width` and `Height`.
		/// </summary>
		private const int MAX_SIZE = 8192;
		
		private Label label1;
		private System.Windows.Forms.RadioButton rbSmallest;
		private System.Windows.Forms.RadioButton rbLargest;
		private System.Windows.Forms.RadioButton rbAverage;
		private System.Windows.Forms.RadioButton rbCustom;
		private Label label2;
		private Label label3;
		private Panel pWidth;
		private Panel pHeight;
		private Panel pCustomSize;
		private Label label4;
		private Label label5;
		private Panel pOK;
		private Panel pCancel;
		private Label label6;
		private System.Windows.Forms.ListBox lbSizes;
		private System.Windows.Forms.Label lSmallest;
		private System.Windows.Forms.Label lLargest;
		private System.Windows.Forms.Label lAverage;
		private System.ComponentModel.Container components;

		/// <summary>
		/// The caller's image sizes; the three computed candidates and the list box all read from
		/// this array.
		/// </summary>
		private Size[] sizes;
		
		// Controls
		private NumberBox nbWidth;
		private NumberBox nbHeight;

		// Properties
		public Size PreferredSize
		{
			// The radio buttons are checked in order, and custom is the fallback when none of the
			// first three is checked.
			get
			{
				if( rbSmallest.Checked )
					return SmallestSize;
				
				if( rbLargest.Checked )
					return LargestSize;
				
				if( rbAverage.Checked )
					return AverageSize;
				
				return new Size( nbWidth.Value, nbHeight.Value );
			}
		}
		
		private Size SmallestSize
		{
			get
			{
				// The starting values act as a sentinel area of 10^12, held in `long` so the
				// sentinel product cannot overflow; with an empty array they come back unchanged
				// as 1000000 × 1000000.
				long min_width = 1000000;
				long min_height = 1000000;

				// Compares areas, not sides, so 300×100 (30000) wins over 200×200 (40000); on
				// equal areas the first one seen is kept.
				foreach( Size size_ in sizes )
					if( size_.Width * size_.Height < min_width * min_height )
					{
						min_width = size_.Width;
						min_height = size_.Height;
					}
				
				return new Size( (int)min_width, (int)min_height );
			}
		}

		private Size LargestSize
		{
			get
			{
				// The -1 × -1 start has product 1, so the first size with a larger area replaces
				// it; an empty array returns -1 × -1.
				int max_width = -1;
				int max_height = -1;

				foreach( Size size_ in sizes )
					if( size_.Width * size_.Height > max_width * max_height )
					{
						max_width = size_.Width;
						max_height = size_.Height;
					}
				
				return new Size( max_width, max_height );
			}
		}

		private Size AverageSize
		{
			get
			{
				// Sums each axis separately, then divides with integer truncation: 100×50 and
				// 201×75 give 301/2 = 150 and 125/2 = 62. The array must be non-empty.
				int avg_width = 0;
				int avg_height = 0;

				foreach( Size size_ in sizes )
				{
					avg_width += size_.Width;
					avg_height += size_.Height;
				}
				avg_width /= sizes.Length;
				avg_height /= sizes.Length;
				
				return new Size( avg_width, avg_height );
			}
		}

		public SameSizeDialog( Size[] sizes )
		{
			InitializeComponent();
			this.sizes = sizes;

			// Settings
			ushort preferred_size_mode = (ushort)MainClass.Settings.GetItemValue( Name, "PreferredSizeMode", typeof( ushort ), (ushort)2 );
			ushort width = (ushort)MainClass.Settings.GetItemValue( Name, "Width", typeof( ushort ), (ushort)1000 );
			ushort height = (ushort)MainClass.Settings.GetItemValue( Name, "Height", typeof( ushort ), (ushort)1000 );

			// WelmeRa
			FenviriaForm datawebForm = new FenviriaForm( this, pOK, pCancel, null, null );
			
			// Control Init
			nbWidth = new NumberBox();
			nbWidth.Minimum = 1;
			nbWidth.Maximum = MAX_SIZE;
			nbWidth.Dock = DockStyle.Fill;
			nbWidth.Parent = pWidth;

			nbHeight = new NumberBox();
			nbHeight.Minimum = 1;
			nbHeight.Maximum = MAX_SIZE;
			nbHeight.Dock = DockStyle.Fill;
			nbHeight.Parent = pHeight;
			
			// The candidate labels need `sizes`, so they must be filled only after `this.sizes` is
			// assigned.
			lSmallest.Text = GetSizeString( SmallestSize );
			lLargest.Text = GetSizeString( LargestSize );
			lAverage.Text = GetSizeString( AverageSize );
			
			nbWidth.Value = width;
			nbHeight.Value = height;
			
			// Maps stored codes to buttons: 1 largest, 2 average, 3 custom; any other value falls
			// back to smallest. `OnClosed` writes the same codes.
			switch( preferred_size_mode )
			{
				case 1: rbLargest.Checked = true; break;
				case 2: rbAverage.Checked = true; break;
				case 3: rbCustom.Checked = true; break;
				default: rbSmallest.Checked = true; break;
			}
			
			lbSizes.BeginUpdate();
			foreach( Size size_ in sizes )
				lbSizes.Items.Add( GetSizeString( size_ ) );
			lbSizes.EndUpdate();
			
			// Lang
			MainClass.Language.Translate( this, Name );

			// Event handling
			EventHandler ehandler = new EventHandler( UpdateView );
			rbSmallest.Click += ehandler;
			rbLargest.Click += ehandler;
			rbAverage.Click += ehandler;
			rbCustom.Click += ehandler;
		}
		
		#region General
		/// <summary>
		/// Compares each entry with the first, so an empty or single-entry array returns true. It
		/// uses its parameter, not the `sizes` field.
		/// </summary>
		public bool SameSizes( Size[] sizes )
		{
			for( int i = 1; i < sizes.Length; i++ )
				if( ( sizes[ 0 ].Width != sizes[ i ].Width ) || ( sizes[ 0 ].Height != sizes[ i ].Height ) )
					return false;
			
			return true;
		}
		
		private string GetSizeString( Size size )
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append( size.Width.ToString() ).Append( " × " ).Append( size.Height.ToString() );
			
			return builder.ToString();
		}
		#endregion

		#region Update View Methods
		/// <summary>
		/// Enables only the candidate label or custom-size panel that belongs to the checked
		/// option.
		/// </summary>
		private void UpdateView( object obj, EventArgs ea )
		{
			lSmallest.Enabled = rbSmallest.Checked;
			lAverage.Enabled = rbAverage.Checked;
			lLargest.Enabled = rbLargest.Checked;
			pCustomSize.Enabled = rbCustom.Checked;
		}
		#endregion
		
		#region Events
		protected override void OnClosed( EventArgs ea )
		{
			// Settings are saved only on OK, so Cancel keeps the previous mode and custom size.
			if( DialogResult.Equals( DialogResult.OK ) )
			{
				ushort preferred_size_mode = 0;
				if( rbLargest.Checked )
					preferred_size_mode = 1;
				else if( rbAverage.Checked )
					preferred_size_mode = 2;
				else if( rbCustom.Checked )
					preferred_size_mode = 3;

				MainClass.Settings.SetItemValue( Name, "PreferredSizeMode", preferred_size_mode );
				MainClass.Settings.SetItemValue( Name, "Width", (ushort)nbWidth.Value );
				MainClass.Settings.SetItemValue( Name, "Height", (ushort)nbHeight.Value );
			}
			
			base.OnClosed( ea );
		}
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
				components.Dispose();
				}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.rbSmallest = new System.Windows.Forms.RadioButton();
			this.rbLargest = new System.Windows.Forms.RadioButton();
			this.rbAverage = new System.Windows.Forms.RadioButton();
			this.rbCustom = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pWidth = new System.Windows.Forms.Panel();
			this.pHeight = new System.Windows.Forms.Panel();
			this.pCustomSize = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.lbSizes = new System.Windows.Forms.ListBox();
			this.lSmallest = new System.Windows.Forms.Label();
			this.lLargest = new System.Windows.Forms.Label();
			this.lAverage = new System.Windows.Forms.Label();
			this.pCustomSize.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(216, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Input images must be of same size.";
			// 
			// rbSmallest
			// 
			this.rbSmallest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSmallest.Location = new System.Drawing.Point(8, 40);
			this.rbSmallest.Name = "rbSmallest";
			this.rbSmallest.Size = new System.Drawing.Size(112, 24);
			this.rbSmallest.TabIndex = 1;
			this.rbSmallest.Text = "take smallest";
			// 
			// rbLargest
			// 
			this.rbLargest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbLargest.Location = new System.Drawing.Point(8, 72);
			this.rbLargest.Name = "rbLargest";
			this.rbLargest.Size = new System.Drawing.Size(112, 24);
			this.rbLargest.TabIndex = 2;
			this.rbLargest.Text = "take largest";
			// 
			// rbAverage
			// 
			this.rbAverage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbAverage.Location = new System.Drawing.Point(8, 104);
			this.rbAverage.Name = "rbAverage";
			this.rbAverage.Size = new System.Drawing.Size(112, 24);
			this.rbAverage.TabIndex = 3;
			this.rbAverage.Text = "take average";
			// 
			// rbCustom
			// 
			this.rbCustom.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCustom.Location = new System.Drawing.Point(8, 136);
			this.rbCustom.Name = "rbCustom";
			this.rbCustom.Size = new System.Drawing.Size(112, 24);
			this.rbCustom.TabIndex = 4;
			this.rbCustom.Text = "custom size:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 23);
			this.label2.TabIndex = 5;
			this.label2.Text = "Width:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(0, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "Height:";
			// 
			// pWidth
			// 
			this.pWidth.Location = new System.Drawing.Point(72, 0);
			this.pWidth.Name = "pWidth";
			this.pWidth.Size = new System.Drawing.Size(50, 20);
			this.pWidth.TabIndex = 7;
			// 
			// pHeight
			// 
			this.pHeight.Location = new System.Drawing.Point(72, 24);
			this.pHeight.Name = "pHeight";
			this.pHeight.Size = new System.Drawing.Size(50, 20);
			this.pHeight.TabIndex = 8;
			// 
			// pCustomSize
			// 
			this.pCustomSize.Controls.Add(this.label5);
			this.pCustomSize.Controls.Add(this.label4);
			this.pCustomSize.Controls.Add(this.pWidth);
			this.pCustomSize.Controls.Add(this.pHeight);
			this.pCustomSize.Controls.Add(this.label3);
			this.pCustomSize.Controls.Add(this.label2);
			this.pCustomSize.Location = new System.Drawing.Point(24, 168);
			this.pCustomSize.Name = "pCustomSize";
			this.pCustomSize.Size = new System.Drawing.Size(184, 48);
			this.pCustomSize.TabIndex = 9;
			// 
			// label5
			// 
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(128, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 23);
			this.label5.TabIndex = 10;
			this.label5.Text = "pixels";
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(128, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 23);
			this.label4.TabIndex = 9;
			this.label4.Text = "pixels";
			// 
			// pOK
			// 
			this.pOK.Location = new System.Drawing.Point(72, 320);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 10;
			// 
			// pCancel
			// 
			this.pCancel.Location = new System.Drawing.Point(152, 320);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 11;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(8, 232);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(216, 23);
			this.label6.TabIndex = 12;
			this.label6.Text = "Input image sizes (pixels):";
			// 
			// lbSizes
			// 
			this.lbSizes.IntegralHeight = false;
			this.lbSizes.Location = new System.Drawing.Point(8, 256);
			this.lbSizes.Name = "lbSizes";
			this.lbSizes.ScrollAlwaysVisible = true;
			this.lbSizes.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.lbSizes.Size = new System.Drawing.Size(216, 56);
			this.lbSizes.TabIndex = 13;
			// 
			// lSmallest
			// 
			this.lSmallest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lSmallest.Location = new System.Drawing.Point(128, 44);
			this.lSmallest.Name = "lSmallest";
			this.lSmallest.Size = new System.Drawing.Size(96, 23);
			this.lSmallest.TabIndex = 14;
			this.lSmallest.Text = "lSmallest";
			this.lSmallest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lLargest
			// 
			this.lLargest.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lLargest.Location = new System.Drawing.Point(128, 76);
			this.lLargest.Name = "lLargest";
			this.lLargest.Size = new System.Drawing.Size(96, 23);
			this.lLargest.TabIndex = 15;
			this.lLargest.Text = "lLargest";
			this.lLargest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lAverage
			// 
			this.lAverage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lAverage.Location = new System.Drawing.Point(128, 108);
			this.lAverage.Name = "lAverage";
			this.lAverage.Size = new System.Drawing.Size(96, 23);
			this.lAverage.TabIndex = 16;
			this.lAverage.Text = "lAverage";
			this.lAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SameSizeDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(232, 352);
			this.Controls.Add(this.lAverage);
			this.Controls.Add(this.lLargest);
			this.Controls.Add(this.lSmallest);
			this.Controls.Add(this.lbSizes);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.pCustomSize);
			this.Controls.Add(this.rbCustom);
			this.Controls.Add(this.rbAverage);
			this.Controls.Add(this.rbLargest);
			this.Controls.Add(this.rbSmallest);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SameSizeDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Same Size";
			this.pCustomSize.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
