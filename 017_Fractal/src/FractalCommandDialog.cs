/*
 * The constructor builds the controls, adds one zoom entry for each zoom from 0 to MAX_ZOOM,
 * translates the form and then calls UpdateView to select the entries that match the command. The
 * zoom list index is the zoom itself, while the quality list index maps through QUALITIES.
 * OnClosed reverses both mappings. The OK and Cancel panels are handed to FenviriaForm together
 * with the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CommandInterface;
using Languages;
using WelmeRa.Forms;

namespace Fractal
{
	/// <summary>
	/// Settings dialog of the fractal command: the zoom (each step doubles the output size once
	/// more, as FractalJob computes it) and the quality, one of the QUALITY_* search ranges. The
	/// values reach the command only when the dialog closes with OK.
	/// </summary>
	public sealed class FractalCommandDialog : Form, IImageCommandControl
	{
		#region Fields

		/// <summary>
		/// Search ranges in the order of the quality list.
		/// </summary>
		private static readonly int[] QUALITIES = new int[] {
			FractalCommand.QUALITY_VERY_LOW, FractalCommand.QUALITY_LOW, FractalCommand.QUALITY_MEDIUM,
			FractalCommand.QUALITY_HIGH, FractalCommand.QUALITY_VERY_HIGH };

		/// <summary>
		/// Highest zoom offered: zoom 3 gives 16 times the width and height.
		/// </summary>
		private const int MAX_ZOOM = 3;

		private Label label1;
		private Label label2;
		private ComboBox cbZoom;
		private ComboBox cbQuality;
		private Panel pOK;
		private Panel pCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components;

		/// <summary>
		/// The command being edited. UpdateView reads it, OnClosed writes it, and Command returns
		/// it.
		/// </summary>
		private FractalCommand cmd;

		#endregion

		#region Properties

		public ImageCommand Command
		{
			get
			{
				return cmd;
			}
		}

		#endregion

		#region Constructors

		public FractalCommandDialog(FractalCommand cmd, Language language)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.cmd = cmd;

			// The icon is read from a manifest resource of the executing assembly.
			Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Fractal.Icon.ico"));
			Text = cmd.Text;

			// Zoom z doubles the size z + 1 times: 2, 4, 8, 16 times.
			for(int z = 0; z <= MAX_ZOOM; z++)
				cbZoom.Items.Add((2 << z).ToString() + " x");

			// FenviriaForm gets this form and the two button panels. The object is kept only in
			// this local.
			FenviriaForm fenviriaForm = new FenviriaForm(this, pOK, pCancel, null, null);

			// Translation runs after the zoom items are added and before UpdateView selects any
			// entry.
			language.Translate(this, this.Name);

			UpdateView();
		}

		#endregion

		#region Methods

		public void UpdateView()
		{
			// A zoom above MAX_ZOOM is clamped, so a zoom of 5 shows the last entry, "16 x" (2 <<
			// 3).
			cbZoom.SelectedIndex = Math.Min((int)cmd.Zoom, MAX_ZOOM);

			// The last level that does not exceed the command's quality is shown.
			int index = 0;
			// If the command's quality is below every level, index stays 0 and the first entry is
			// shown.
			for(int i = 0; i < QUALITIES.Length; i++)
			{
				if(QUALITIES[i] <= cmd.Quality)
					index = i;
			}
			cbQuality.SelectedIndex = index;
		}

		protected override void OnClosed(EventArgs ea)
		{
			if(DialogResult.Equals(DialogResult.OK))
			{
				// The index is the zoom, so picking "4 x" (index 1) stores zoom 1.
				cmd.Zoom = (ushort)cbZoom.SelectedIndex;
				// The index picks the search range from QUALITIES, which is the inverse of the
				// mapping in UpdateView.
				cmd.Quality = (ushort)QUALITIES[cbQuality.SelectedIndex];
			}

			base.OnClosed(ea);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbZoom = new System.Windows.Forms.ComboBox();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.pOK = new System.Windows.Forms.Panel();
			this.pCancel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Zoom:";
			// 
			// cbZoom
			// 
			this.cbZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbZoom.Location = new System.Drawing.Point(112, 8);
			this.cbZoom.Name = "cbZoom";
			this.cbZoom.Size = new System.Drawing.Size(128, 21);
			this.cbZoom.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Quality:";
			// 
			// cbQuality
			// 
			this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuality.Items.AddRange(new object[] {
				"very low",
				"low",
				"medium",
				"high",
				"very high"});
			this.cbQuality.Location = new System.Drawing.Point(112, 40);
			this.cbQuality.Name = "cbQuality";
			this.cbQuality.Size = new System.Drawing.Size(128, 21);
			this.cbQuality.TabIndex = 3;
			// 
			// pOK
			// 
			this.pOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pOK.Location = new System.Drawing.Point(86, 80);
			this.pOK.Name = "pOK";
			this.pOK.Size = new System.Drawing.Size(74, 24);
			this.pOK.TabIndex = 4;
			// 
			// pCancel
			// 
			this.pCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pCancel.Location = new System.Drawing.Point(166, 80);
			this.pCancel.Name = "pCancel";
			this.pCancel.Size = new System.Drawing.Size(74, 24);
			this.pCancel.TabIndex = 5;
			// 
			// FractalCommandDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 112);
			this.Controls.Add(this.pCancel);
			this.Controls.Add(this.pOK);
			this.Controls.Add(this.cbQuality);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbZoom);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FractalCommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FractalCommandDialog";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
