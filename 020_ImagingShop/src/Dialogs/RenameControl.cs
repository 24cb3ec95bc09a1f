/*
 * Lets the user edit a file rename pattern made of plain text and colon-prefixed tags such as :N
 * or :Y. Tags are picked from a drop-down and appended with an Add button. The constructor places
 * the buttons inside the designer panels and fills the tag list in the same order as astrTags.
 * Valid checks the pattern as a path once the colons are removed.
 */
using System;
using System.Drawing; 
using System.Windows.Forms;
using WelmeRa.Components;
using WelmeRa.Controls;

namespace ImagingShop.Dialogs
{
	/// <summary>
	/// Rename files control
	/// </summary>
	public sealed class RenameControl : System.Windows.Forms.UserControl
	{
		#region control methods

        private Label label2;
		private System.Windows.Forms.TextBox tbPattern;
		private System.Windows.Forms.ComboBox cbTags;
		private System.Windows.Forms.Label lFilters;
        private Panel pAdd;
        private Panel pIndexing;
        private Panel pFilters;

        #endregion
		#region constants, variables

		private System.ComponentModel.Container components = null;

		private string[] astrTags;

		#endregion
		#region constructor & disposition

		public RenameControl( string renamePattern )
		{
			// Must run first: it creates the panels, combo box and text box used below, and it
			// sets Name, which the translations below use as their context.
			InitializeComponent();
			// add "Add" button
            PushButton customButtonAdd = new PushButton( "Add" );
			customButtonAdd.Dock = DockStyle.Fill;
            customButtonAdd.Parent = pAdd;
			// add "indexing" button
            PushButton customButtonIndexing = new PushButton( "Indexing..." );
            customButtonIndexing.Dock = DockStyle.Fill;
            customButtonIndexing.Parent = pIndexing;
			// add "Filters" button
            PushButton customButtonFilters = new PushButton( "Filters..." );
            customButtonFilters.Dock = DockStyle.Fill;
            customButtonFilters.Parent = pFilters;
			// set pattern
			tbPattern.Text = renamePattern;
			// add tags
			astrTags = "N,E,Y,M,D,W,h,m,s,i".Split( ',' );
			// Parallel to astrTags: index i in both arrays describes the same tag, so an item
			// reads like ':Y year' and the selected index maps straight back to its tag.
			string[] astrNames = "file name,file extension,year,month,day,day of the week,hour,minute,second,index".Split( ',' );
			for( int _i=0 ; _i < astrTags.Length ; _i++ )
			{
				string _strLine = ":" + astrTags[_i] + " " + MainClass.Language.Translate( astrNames[_i], Name );
				cbTags.Items.Add( _strLine );
			}
			cbTags.SelectedIndex = 0;
			// translate all runtime components
			MainClass.Language.Translate( this, Name );
			// add event handlers
			customButtonAdd.Click += new EventHandler( ButtonAddOnClick );
			customButtonIndexing.Click += new EventHandler( ButtonIndexingOnClick );
			customButtonFilters.Click += new EventHandler( ButtonFiltersOnClick );
			// and view
			UpdateView();
		}

		#endregion
		#region Clean up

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
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tbPattern = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbTags = new System.Windows.Forms.ComboBox();
			this.lFilters = new System.Windows.Forms.Label();
            this.pAdd = new System.Windows.Forms.Panel();
            this.pIndexing = new System.Windows.Forms.Panel();
            this.pFilters = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // tbPattern
            this.tbPattern.Location = new System.Drawing.Point(0, 24);
            this.tbPattern.MaxLength = 256;
            this.tbPattern.Name = "tbPattern";
            this.tbPattern.Size = new System.Drawing.Size(248, 20);
            this.tbPattern.TabIndex = 5;
            this.tbPattern.Text = "";
            // label2
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Name pattern:";
            // cbTags
            this.cbTags.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTags.Location = new System.Drawing.Point(0, 52);
            this.cbTags.Name = "cbTags";
            this.cbTags.Size = new System.Drawing.Size(120, 21);
            this.cbTags.TabIndex = 10;
            // lFilters
            this.lFilters.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lFilters.Location = new System.Drawing.Point(8, 80);
            this.lFilters.Name = "lFilters";
            this.lFilters.Size = new System.Drawing.Size(176, 23);
            this.lFilters.TabIndex = 11;
            // pAdd
            this.pAdd.Location = new System.Drawing.Point(128, 56);
            this.pAdd.Name = "pAdd";
            this.pAdd.Size = new System.Drawing.Size(48, 20);
            this.pAdd.TabIndex = 13;
            // pIndexing
            this.pIndexing.Location = new System.Drawing.Point(184, 56);
            this.pIndexing.Name = "pIndexing";
            this.pIndexing.Size = new System.Drawing.Size(64, 20);
            this.pIndexing.TabIndex = 14;
            // pFilters
            this.pFilters.Location = new System.Drawing.Point(184, 80);
            this.pFilters.Name = "pFilters";
            this.pFilters.Size = new System.Drawing.Size(64, 20);
            this.pFilters.TabIndex = 15;
            // RenameControl
            this.Controls.Add(this.pFilters);
            this.Controls.Add(this.pIndexing);
            this.Controls.Add(this.pAdd);
            this.Controls.Add(this.lFilters);
            this.Controls.Add(this.cbTags);
            this.Controls.Add(this.tbPattern);
            this.Controls.Add(this.label2);
            this.Name = "RenameControl";
            this.Size = new System.Drawing.Size(248, 104);
            this.ResumeLayout(false);

        }
		#endregion
		#region public properties

		public string RenamePattern
		{
			get
			{
				return tbPattern.Text;
			}
			set
			{
				tbPattern.Text = value;
			}
		}

		#endregion
		#region custom button events

		private void ButtonAddOnClick( object obj, EventArgs ea )
		{
			if( cbTags.SelectedItem == null )
				return;
			// Appends the tag to the end of the pattern. For example, picking the third item turns
			// 'photo' into 'photo:Y'.
			tbPattern.Text += ":" + astrTags[cbTags.SelectedIndex];
		}

		private void ButtonIndexingOnClick( object obj, EventArgs ea )
		{
			using( IndexingDialog _id = new IndexingDialog() )
			{
				_id.ShowDialog();
			}
			// Refreshes the filter label after the dialog closes.
			UpdateView();
		}

		private void ButtonFiltersOnClick( object obj, EventArgs ea )
		{
			using( FiltersDialog _fd = new FiltersDialog() )
			{
				_fd.ShowDialog();
			}
			UpdateView();
		}
		#endregion
		#region view

		private void UpdateView()
		{
			lFilters.Text = "";
		}

		#endregion
		#region validation

		private PathValidator pathValidator = new PathValidator( "", "", false, true );

		public bool Valid( ref string message )
		{
			// Colons are removed so the tags pass the path check; for example, ':Y-:M' is checked
			// as 'Y-M'. The message is set only on failure.
			if( !pathValidator.Valid( tbPattern.Text.Replace( ":", "" ) ) )
			{
				message = MainClass.Language.Translate( "Invalid rename pattern.", Name );
				return false;
			}
			return true;
		}

		#endregion
	}
}
