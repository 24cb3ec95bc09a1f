/*
 * Shows a palette of up to 256 colors as a 16 by 16 grid of square cells in a picture box and lets
 * the user pick and edit entries. A mouse press maps its position to a cell and sets
 * SelectedIndex, which repaints and raises SelectedIndexChanged. A double-click or the context
 * menu opens a color dialog for the selected entry and writes the choice into the palette array,
 * and creating a new palette replaces the array with 256 black entries. Assigning Palette from
 * another thread is forwarded to the control's thread before it is stored and drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WelmeRa;
using WelmeRa.Components;


namespace ViewerControls
{
    public class PaletteBox : PictureBox
    {
		/// <summary>
		/// Backing delegate for PaletteChanged; the public add and remove accessors are
		/// synchronized so subscribing from several threads does not lose handlers.
		/// </summary>
		private event EventHandler	paletteChanged;
		public event EventHandler	PaletteChanged
									{
										[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
										add {paletteChanged += value;}
										[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
										remove {paletteChanged -= value;}
									}
		private event EventHandler	selectedIndexChanged;
		public event EventHandler	SelectedIndexChanged
									{
										[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
										add {selectedIndexChanged += value;}
										[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
										remove {selectedIndexChanged -= value;}
									}



		private Color[]				palette;
		/// <summary>
		/// The setter keeps the caller's array itself, so EditColor's writes show up in that same
		/// array.
		/// </summary>
		public Color[]				Palette
									{
										get {return palette;}

										set {SetPaletteSafe(value);}
									}


		private byte				selectedIndex;
		/// <summary>
		/// The byte type limits the index to 0 to 255, one per grid cell. Every assignment repaints
		/// at once and raises the event, even when the value does not change.
		/// </summary>
		public byte					SelectedIndex
									{
										get {return selectedIndex;}

										set {
												selectedIndex = value;
												Invalidate();
												Update();
												if (selectedIndexChanged != null)
													selectedIndexChanged(this, EventArgs.Empty);
											}
									}



		/// <summary>
		/// Both pens use 2-on, 2-off dashes with the white one shifted by 2, so drawn together they
		/// give alternating black and white dashes visible on any color.
		/// </summary>
		private Pen					selectionPen1;
		private Pen					selectionPen2;



		
        public PaletteBox()
        {
			this.Name = "PaletteBox";

			selectionPen1 = new Pen(Brushes.Black, 1.0f);
			selectionPen1.DashPattern = new float[] {2, 2};
			selectionPen1.DashOffset = 0;

			selectionPen2 = new Pen(Brushes.White, 1.0f);
			selectionPen2.DashPattern = new float[] {2, 2};
			selectionPen2.DashOffset = 2;

			this.ContextMenu = new TContextMenu(	new IconMenuItem[]
													{
														new IconMenuItem("Edit Color...", -1, "", new EventHandler(MenuEditColor)),
														new IconMenuItem("Create New Palette...", -1, "", new EventHandler(MenuCreatePalette))
													},
													ImagingShop.MainClass.Language, this.Name, !ImagingShop.MainClass.SafeMode);

			this.Name = "PaletteBox";
			this.ResizeRedraw = true;
        }


		public void EditColor()
		{
			// A palette shorter than 256 entries leaves cells with no color to edit, so those
			// indexes are rejected.
			if (palette == null || selectedIndex >= palette.Length)
				return;

			ColorDialog	colorDiag = new ColorDialog();
			colorDiag.AllowFullOpen = true;
			colorDiag.AnyColor = true;
			colorDiag.Color = palette[selectedIndex];
			// Only OK writes the color; cancelling leaves the palette untouched.
			if (colorDiag.ShowDialog() == DialogResult.OK)
			{
				palette[selectedIndex] = colorDiag.Color;

				if (paletteChanged != null)
				{
					Invalidate();
					Update();
					paletteChanged(this, EventArgs.Empty);
				}
			}
			colorDiag.Dispose();
		}


		private void MenuEditColor(Object obj, EventArgs ea)
        {
			EditColor();
		}

		private void MenuSortPalette(Object obj, EventArgs ea)
		{
		}

		private void MenuCreatePalette(Object obj, EventArgs ea)
		{
			Color[]		newPal = new Color[256];
			for (int i = 0; i < newPal.Length; i++)
				newPal[i] = Color.Black;

			// Goes through the setter, so the new array is stored and the grid repainted before
			// listeners hear of the change.
			Palette = newPal;

			if (paletteChanged != null)
				paletteChanged(this, EventArgs.Empty);
		}


		private delegate void	SetPaletteDelegate(Color[] palette);
		private void			SetPaletteSafe(Color[] palette)
								{
									// BeginInvoke queues the call on the control's thread and
									// returns at once, so from another thread the palette is not
									// yet stored when this method returns.
									if (this.InvokeRequired)
									{
										SetPaletteDelegate	spd = new SetPaletteDelegate(SetPaletteSafe);
										this.BeginInvoke(spd, new object[] {palette});
									}
									else
									{
										this.palette = palette;
										Invalidate();
										Update();
									}
								}


		protected override void OnDoubleClick(EventArgs ea)
		{
			EditColor();
		}

		protected override void OnMouseDown(MouseEventArgs mea)
		{
			// Maps the click to the 16 by 16 grid of square cells drawn by OnPaint. With a cell
			// size of 10 and X 75, 75 / 10 gives column 7.
			int				size = Math.Max(1, Math.Min(Width, Height) >> 4);
			SelectedIndex = (byte) ((Math.Min(15, mea.Y / size) << 4) + Math.Min(15, mea.X / size));
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			int				size = Math.Min(Width, Height) >> 4;
			int				max = palette == null ? 0 : palette.Length;
			for (int Y = 0; Y < 16; Y++)
			{
				for (int X = 0; X < 16; X++)
				{
					// Row-major index: row times 16 plus column, the same layout OnMouseDown uses.
					int		pos = (Y << 4) + X;
					// Cells past the end of the palette are drawn as window background crossed by
					// two gray diagonals.
					if (pos < max)
					{
						Brush	brush = new SolidBrush(palette[pos]);
						pea.Graphics.FillRectangle(brush, X * size, Y * size, size, size);
						brush.Dispose();
					}
					else
					{
						pea.Graphics.FillRectangle(SystemBrushes.Window, X * size, Y * size, size, size);
						pea.Graphics.DrawLine(SystemPens.GrayText, X * size, Y * size, X * size + size - 1, Y * size + size - 1);
						pea.Graphics.DrawLine(SystemPens.GrayText, X * size + size - 1, Y * size, X * size, Y * size + size - 1);
					}
				}
			}

			// The selected cell's position comes back from the index: 55 gives column 55 % 16 = 7
			// and row 55 / 16 = 3.
			pea.Graphics.DrawRectangle(selectionPen1, (selectedIndex % 16) * size, (selectedIndex / 16) * size, size, size);
			pea.Graphics.DrawRectangle(selectionPen2, (selectedIndex % 16) * size, (selectedIndex / 16) * size, size, size);
		}
    }
}
