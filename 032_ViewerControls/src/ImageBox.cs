/*
 * Shows a Picture's bitmap either fitted to the control or at one of the discrete zoom steps,
 * scrolled by an offset into the scaled image. Zoom is the one scale factor derived from stretched
 * and zoomInt; ScaledSize, Origin and the screen/image conversions all build on it, so a change to
 * either field has to be followed by UpdateView or CenterOn to re-clamp the offset and reset the
 * bars. Mouse presses go to the current tool, and with neither a selection nor a dropper tool a
 * left drag pans. ChangeView and ChangeTool apply another box's state without raising events, so
 * two boxes subscribed to each other do not re-raise in a loop.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CommandInterface.Tools;
using Pictures;

namespace ViewerControls
{
	/// <summary>
	/// Shows a picture zoomed in integer steps (IZoomProvider: step 0 is 1:1) or stretched into the
	/// box, with optional scroll bars, and hands the mouse to the current tool: the pan tool drags
	/// the view, the dropper picks a colour, selection tools (zoom, ...) get their points in image
	/// coordinates.
	/// </summary>
	public sealed class ImageBox : Control, IZoomProvider
	{
		/// <summary>
		/// The reason is Default when Stretched is set directly, and Zoom when ChangeZoom or
		/// ZoomRectange leave the stretch.
		/// </summary>
		public delegate void StretchChangedDelegate(object obj, StretchChangeReason reason);

		/// <summary>
		/// Factors of the steps 0 (1:1) up to MaxZoom; negative steps are their inverses.
		/// </summary>
		private static readonly double[] FACTORS = {1.0, 1.5, 2.0, 3.0, 4.0, 6.0, 8.0, 12.0, 16.0};
		/// <summary>
		/// Tolerance for comparing computed factors such as 1/1.5. It is also the lowest stretched
		/// factor, which keeps Zoom above zero for the divisions in ScreenToImage.
		/// </summary>
		private const double EPSILON = 0.0001;
		/// <summary>
		/// Pixels scrolled per wheel event; only the sign of Delta is used.
		/// </summary>
		private const int WHEEL_STEP = 48;

		private Picture picture;
		private bool stretched;
		private int zoomInt;
		private bool showScrollBars;
		private bool disableMouseWheel;
		private ITool currentTool;
		/// <summary>
		/// Top-left of the visible part within the scaled picture, in screen pixels.
		/// UpdateScrollBars clamps it to 0 through scaled minus view size, and Origin ignores it
		/// along an axis where the picture is smaller than the view.
		/// </summary>
		private Point offset = Point.Empty;

		private HScrollBar hScroll;
		private VScrollBar vScroll;

		private bool dragging;
		private bool updatingBars;
		/// <summary>
		/// In image pixels for a selection tool, but in screen pixels when panning.
		/// </summary>
		private Point dragStart;
		/// <summary>
		/// The offset at the start of a pan.
		/// </summary>
		private Point dragOffset;
		/// <summary>
		/// Returned by the selection tool on press, then passed back by ref on release.
		/// </summary>
		private Aim aim;

		/// <summary>
		/// One delegate instance is kept, so that SetTool can remove exactly the handler it added.
		/// </summary>
		private EventHandler ehToolRepaint;

		public event EventHandler ZoomChanged;
		public event StretchChangedDelegate StretchChanged;
		public event EventHandler ToolChanged;
		public event EventHandler ViewChanged;
		public event EventHandler ShowScrollBarsChanged;

		public ImageBox()
		{
			// The double-buffering styles avoid flicker, ResizeRedraw repaints on every resize,
			// and Selectable lets Focus in OnMouseDown take keyboard input.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);

			hScroll = new HScrollBar();
			hScroll.Visible = false;
			hScroll.Parent = this;
			hScroll.Scroll += new ScrollEventHandler(ScrollBarOnScroll);

			vScroll = new VScrollBar();
			vScroll.Visible = false;
			vScroll.Parent = this;
			vScroll.Scroll += new ScrollEventHandler(ScrollBarOnScroll);

			ehToolRepaint = new EventHandler(ToolOnRepaint);
		}

		#region Properties
		public Picture Picture
		{
			get
			{
				return picture;
			}
			set
			{
				// zoomInt is kept across pictures, so only a stretched fit factor can change with
				// the new bitmap's size.
				double oldZoom = Zoom;
				picture = value;
				// Ends a press still under way, so it does not carry over onto the new picture.
				dragging = false;
				UpdateView();
				if (Zoom != oldZoom)
					PerformZoomChanged();
			}
		}

		public Bitmap Bitmap
		{
			get
			{
				return (picture == null) ? null : picture.Bitmap;
			}
			set
			{
				if (value == null)
					Picture = null;
				else
					{
					// Each bitmap is wrapped in a new Picture.
					Picture pic = new Picture();
					pic.Bitmap = value;
					Picture = pic;
					}
			}
		}

		/// <summary>
		/// True: the picture is fitted into the box (never enlarged) and the zoom follows the box size.
		/// </summary>
		public bool Stretched
		{
			get
			{
				return stretched;
			}
			set
			{
				if (stretched == value)
					return;
				// Leaving the stretch keeps about the size shown.
				if (!value)
					zoomInt = StepAtOrBelow(Zoom);
				// For example, a fitted 0.4 becomes step -3 (1/3), because step -2 (0.5) is above
				// it.
				stretched = value;
				// The layout is updated before the events fire, so handlers reading Zoom or the
				// view see the new state.
				UpdateView();
				PerformStretchChanged(StretchChangeReason.Default);
				PerformZoomChanged();
				PerformViewChanged();
			}
		}

		public bool ShowScrollBars
		{
			get
			{
				return showScrollBars;
			}
			set
			{
				if (showScrollBars == value)
					return;
				// Shares the work with the event-free path used for synchronising.
				ChangeShowScrollBars(value);
				if (ShowScrollBarsChanged != null)
					ShowScrollBarsChanged(this, EventArgs.Empty);
			}
		}

		public bool DisableMouseWheel
		{
			get
			{
				return disableMouseWheel;
			}
			set
			{
				disableMouseWheel = value;
			}
		}

		public ITool CurrentTool
		{
			get
			{
				return currentTool;
			}
			set
			{
				if (currentTool == value)
					return;
				SetTool(value);
				if (ToolChanged != null)
					ToolChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The scale factor shown: the fit factor when stretched, else the factor of ZoomInt.
		/// </summary>
		public double Zoom
		{
			get
			{
				if (!stretched)
					return GetFactor(zoomInt);
				if (Bitmap == null)
					return 1.0;
				// Measured without bars, because UpdateScrollBars never shows bars while
				// stretched.
				Size view = ViewSize(false, false);
				double factor = Math.Min((double)view.Width / Bitmap.Width, (double)view.Height / Bitmap.Height);
				// For example, 4000x3000 in 800x600 gives 0.2, while 400x300 would give 2.0 but is
				// held at 1.0.
				return Math.Max(Math.Min(factor, 1.0), EPSILON);
			}
		}

		public int MinZoom
		{
			get
			{
				// With nine factors the steps run from -8 (1/16) to 8 (16x).
				return -(FACTORS.Length - 1);
			}
		}

		public int MaxZoom
		{
			get
			{
				return FACTORS.Length - 1;
			}
		}

		public int ZoomInt
		{
			get
			{
				// While stretched this reports the step at or below the fit factor, not the stored
				// zoomInt.
				return stretched ? StepAtOrBelow(Zoom) : zoomInt;
			}
			set
			{
				ChangeZoom(value);
			}
		}
		#endregion

		#region Methods
		public double GetFactor(int zoom)
		{
			zoom = Math.Max(MinZoom, Math.Min(MaxZoom, zoom));
			// For example, -2 gives 0.5 and 3 gives 3.0; out-of-range steps are clamped first.
			return (zoom >= 0) ? FACTORS[zoom] : 1.0 / FACTORS[-zoom];
		}

		public void Clear()
		{
			Picture = null;
		}

		public void ZoomIn()
		{
			if (Bitmap == null)
				return;
			double factor = Zoom;
			int step = MinZoom;
			// Finds the first step clearly above the current factor. A stretched 0.4 goes to -2
			// (0.5), and step 0 goes to 1 (1.5); at MaxZoom it stays.
			while (step < MaxZoom && GetFactor(step) <= factor + EPSILON)
				step++;
			ChangeZoom(step);
		}

		public void ZoomOut()
		{
			if (Bitmap == null)
				return;
			double factor = Zoom;
			int step = MaxZoom;
			// Mirror of ZoomIn: a stretched 0.4 goes to -3 (1/3).
			while (step > MinZoom && GetFactor(step) >= factor - EPSILON)
				step--;
			ChangeZoom(step);
		}

		/// <summary>
		/// Shows the picture at zoom step zoom (0 is 1:1), ending a stretch; the centre stays.
		/// </summary>
		public void ChangeZoom(int zoom)
		{
			zoom = Math.Max(MinZoom, Math.Min(MaxZoom, zoom));
			// Taken before the fields change, because it depends on the old Zoom and Origin.
			PointF center = ViewCenterInImage();
			bool wasStretched = stretched;
			// Cleared before CenterOn, so that Zoom there reads the new step.
			stretched = false;
			zoomInt = zoom;
			CenterOn(center);
			if (wasStretched)
				PerformStretchChanged(StretchChangeReason.Zoom);
			PerformZoomChanged();
			PerformViewChanged();
		}

		/// <summary>
		/// Zooms so that rect (in image pixels) fills the box, centred on it.
		/// </summary>
		public void ZoomRectange(Rectangle rect)
		{
			if (Bitmap == null || rect.Width <= 0 || rect.Height <= 0)
				return;
			Size view = ViewSize(false, false);
			// For example, a view of 800x600 and a rect of 300x300 give min(2.67, 2) = 2, hence
			// step 2.
			double factor = Math.Min((double)view.Width / rect.Width, (double)view.Height / rect.Height);
			bool wasStretched = stretched;
			stretched = false;
			// Rounded down to a step, so the rect is never shown larger than the fitted factor.
			zoomInt = StepAtOrBelow(factor);
			CenterOn(new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
			if (wasStretched)
				PerformStretchChanged(StretchChangeReason.Zoom);
			PerformZoomChanged();
			PerformViewChanged();
		}

		/// <summary>
		/// Sets the scroll bars without raising ShowScrollBarsChanged.
		/// </summary>
		public void ChangeShowScrollBars(bool show)
		{
			showScrollBars = show;
			UpdateView();
		}

		/// <summary>
		/// Handler for another box's ToolChanged: takes its tool without raising ToolChanged.
		/// </summary>
		public void ChangeTool(object obj, EventArgs ea)
		{
			ImageBox source = obj as ImageBox;
			// Skips an equal tool, because SetTool would also cancel a drag and reset the cursor.
			if (source != null && source.CurrentTool != currentTool)
				SetTool(source.CurrentTool);
		}

		/// <summary>
		/// Handler for another box's ViewChanged: takes its stretch, zoom and centre without
		/// raising events.
		/// </summary>
		public void ChangeView(object obj, EventArgs ea)
		{
			ImageBox source = obj as ImageBox;
			if (source == null || source == this)
				return;
			// Reads the other box's private fields directly.
			stretched = source.stretched;
			zoomInt = source.zoomInt;
			// Centres on the same image point using this box's own size, so boxes of different
			// sizes share a centre rather than an offset.
			CenterOn(source.ViewCenterInImage());
		}
		#endregion

		#region Helpers
		public int StepAtOrBelow(double factor)
		{
			int step = MaxZoom;
			// Below every factor it returns MinZoom; for example, 0.01 gives -8 (1/16).
			while (step > MinZoom && GetFactor(step) > factor + EPSILON)
				step--;
			return step;
		}

		private Size ScaledSize()
		{
			if (Bitmap == null)
				return Size.Empty;
			double factor = Zoom;
			// At least one pixel each way; for example, 3x2 at 1/16 would otherwise round to 0.
			return new Size(Math.Max(1, (int)Math.Round(Bitmap.Width * factor)), Math.Max(1, (int)Math.Round(Bitmap.Height * factor)));
		}

		private Size ViewSize(bool hBar, bool vBar)
		{
			// The Max(1, ...) keeps the view non-zero for the divisions in Zoom and ZoomRectange.
			return new Size(Math.Max(1, ClientSize.Width - (vBar ? vScroll.Width : 0)),
				Math.Max(1, ClientSize.Height - (hBar ? hScroll.Height : 0)));
		}

		private Rectangle ViewRectangle()
		{
			return new Rectangle(Point.Empty, ViewSize(hScroll.Visible, vScroll.Visible));
		}

		/// <summary>
		/// Where the scaled picture starts on screen: centred when smaller than the view.
		/// </summary>
		private Point Origin()
		{
			Size scaled = ScaledSize();
			Rectangle view = ViewRectangle();
			// For example, view 800 and scaled 600 give an x of 100; a larger picture starts at
			// -offset.
			return new Point(scaled.Width < view.Width ? (view.Width - scaled.Width) / 2 : -offset.X,
				scaled.Height < view.Height ? (view.Height - scaled.Height) / 2 : -offset.Y);
		}

		private Point ScreenToImage(Point pt)
		{
			Point origin = Origin();
			double factor = Zoom;
			// Floor keeps points left of or above the picture negative: with origin 100 and factor
			// 2, x = 99 gives -1, not 0.
			return new Point((int)Math.Floor((pt.X - origin.X) / factor), (int)Math.Floor((pt.Y - origin.Y) / factor));
		}

		private Point[] ImageToScreen(Point[] apt)
		{
			if (apt == null)
				return null;
			Point origin = Origin();
			double factor = Zoom;
			Point[] result = new Point[apt.Length];
			for (int n = 0; n < apt.Length; n++)
				result[n] = new Point(origin.X + (int)Math.Round(apt[n].X * factor), origin.Y + (int)Math.Round(apt[n].Y * factor));
			return result;
		}

		private PointF ViewCenterInImage()
		{
			if (Bitmap == null)
				return PointF.Empty;
			Rectangle view = ViewRectangle();
			Point origin = Origin();
			double factor = Zoom;
			return new PointF((float)((view.Width / 2.0 - origin.X) / factor), (float)((view.Height / 2.0 - origin.Y) / factor));
		}

		private void CenterOn(PointF center)
		{
			UpdateScrollBars();
			Rectangle view = ViewRectangle();
			double factor = Zoom;
			// Bars are set first, so the view size matches the new zoom. For example, centre
			// (500,400) at factor 2 in 800x600 gives offset (600,500); UpdateView then clamps it.
			offset = new Point((int)Math.Round(center.X * factor - view.Width / 2.0), (int)Math.Round(center.Y * factor - view.Height / 2.0));
			UpdateView();
		}

		private void UpdateView()
		{
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>
		/// Shows the bars the scaled picture needs (when allowed), clamps the offset and sets the bars.
		/// </summary>
		private void UpdateScrollBars()
		{
			Size scaled = ScaledSize();
			bool allow = showScrollBars && !stretched && Bitmap != null;
			bool hBar = false, vBar = false;
			// A second pass is needed because one bar shrinks the other axis. For example, 790x700
			// in 800x600 first needs only the vertical bar, which narrows the view below 790 and
			// so adds the horizontal bar.
			for (int pass = 0; pass < 2; pass++)
				{
				Size view = ViewSize(hBar, vBar);
				hBar = allow && scaled.Width > view.Width;
				vBar = allow && scaled.Height > view.Height;
				}
			Size viewSize = ViewSize(hBar, vBar);
			// Max is applied last, so a picture smaller than the view gets offset 0.
			offset.X = Math.Max(0, Math.Min(offset.X, scaled.Width - viewSize.Width));
			offset.Y = Math.Max(0, Math.Min(offset.Y, scaled.Height - viewSize.Height));

			// Setting the bars must not scroll back to their old values.
			updatingBars = true;
			hScroll.Bounds = new Rectangle(0, ClientSize.Height - hScroll.Height, viewSize.Width, hScroll.Height);
			vScroll.Bounds = new Rectangle(ClientSize.Width - vScroll.Width, 0, vScroll.Width, viewSize.Height);
			if (hBar)
				{
				hScroll.Minimum = 0;
				// With LargeChange set to the view size, the highest value the user can reach is
				// scaled minus view, matching the clamp above.
				hScroll.Maximum = scaled.Width - 1;
				hScroll.LargeChange = viewSize.Width;
				hScroll.SmallChange = Math.Max(1, viewSize.Width / 10);
				hScroll.Value = offset.X;
				}
			if (vBar)
				{
				vScroll.Minimum = 0;
				vScroll.Maximum = scaled.Height - 1;
				vScroll.LargeChange = viewSize.Height;
				vScroll.SmallChange = Math.Max(1, viewSize.Height / 10);
				vScroll.Value = offset.Y;
				}
			hScroll.Visible = hBar;
			vScroll.Visible = vBar;
			updatingBars = false;
		}

		private void ScrollTo(int x, int y)
		{
			Point old = offset;
			offset = new Point(x, y);
			UpdateView();
			// No event when the clamp leaves the offset unchanged, for example when dragging past
			// an edge.
			if (offset != old)
				PerformViewChanged();
		}

		private void SetTool(ITool tool)
		{
			// The old tool's Repaint is removed before the swap, so it no longer invalidates this
			// box.
			if (currentTool is SelectionTool)
				((SelectionTool)currentTool).Repaint -= ehToolRepaint;
			currentTool = tool;
			if (currentTool is SelectionTool)
				((SelectionTool)currentTool).Repaint += ehToolRepaint;
			dragging = false;
			Cursor = (currentTool == null) ? Cursors.Default : currentTool.DefaultCursor;
			Invalidate();
		}

		private void PerformZoomChanged()
		{
			if (ZoomChanged != null)
				ZoomChanged(this, EventArgs.Empty);
		}

		private void PerformStretchChanged(StretchChangeReason reason)
		{
			if (StretchChanged != null)
				StretchChanged(this, reason);
		}

		private void PerformViewChanged()
		{
			if (ViewChanged != null)
				ViewChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Handlers
		private void ScrollBarOnScroll(object obj, ScrollEventArgs sea)
		{
			if (updatingBars)
				return;
			if (obj == hScroll)
				ScrollTo(sea.NewValue, offset.Y);
			else
				ScrollTo(offset.X, sea.NewValue);
		}

		private void ToolOnRepaint(object obj, EventArgs ea)
		{
			Invalidate();
		}

		protected override void OnResize(EventArgs ea)
		{
			double oldZoom = Zoom;
			base.OnResize(ea);
			UpdateView();
			// Only a stretched zoom depends on the control's size.
			if (stretched && Zoom != oldZoom)
				PerformZoomChanged();
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			Graphics g = pea.Graphics;
			Bitmap bitmap = Bitmap;
			if (bitmap == null)
				{
				base.OnPaint(pea);
				return;
				}

			Rectangle view = ViewRectangle();
			Point origin = Origin();
			Size scaled = ScaledSize();
			double factor = Zoom;
			// The part of the view the scaled picture covers; it is empty when no picture is
			// visible.
			Rectangle dest = Rectangle.Intersect(view, new Rectangle(origin, scaled));
			if (!dest.IsEmpty)
				{
				// Only the visible part of the picture is scaled.
				RectangleF src = new RectangleF((float)((dest.X - origin.X) / factor), (float)((dest.Y - origin.Y) / factor),
					(float)(dest.Width / factor), (float)(dest.Height / factor));
				// Nearest-neighbour keeps pixels sharp when enlarging, and bilinear smooths when
				// shrinking. Half pixel offset aligns pixel centres, and it is reset before the
				// tool paints.
				g.InterpolationMode = (factor >= 1.0) ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				g.DrawImage(bitmap, dest, src, GraphicsUnit.Pixel);
				g.PixelOffsetMode = PixelOffsetMode.Default;
				}

			SelectionTool selectionTool = currentTool as SelectionTool;
			if (selectionTool != null && selectionTool.Points != null)
				selectionTool.OnPaintPoints(g, ImageToScreen(selectionTool.Points), factor);

			base.OnPaint(pea);
		}

		protected override void OnMouseDown(MouseEventArgs mea)
		{
			// Takes focus so that wheel and key input come to this box.
			Focus();
			Bitmap bitmap = Bitmap;
			if (bitmap != null && Enabled)
				{
				Point ptImage = ScreenToImage(mea.Location);
				if (currentTool is SelectionTool)
					{
					SelectionTool selectionTool = (SelectionTool)currentTool;
					aim = selectionTool.OnMouseDown(ptImage, mea.Location, ImageToScreen(selectionTool.Points), Zoom, mea);
					// Only the left button starts a point drag; dragStart is in image pixels here.
					dragging = mea.Button == MouseButtons.Left;
					dragStart = ptImage;
					Invalidate();
					}
				else if (currentTool is DropperTool)
					{
					if (mea.Button == MouseButtons.Left)
						((DropperTool)currentTool).PickColor(bitmap, ptImage.X, ptImage.Y);
					}
				else if (mea.Button == MouseButtons.Left)
					{
					dragging = true;
					dragStart = mea.Location;
					dragOffset = offset;
					}
				}
			base.OnMouseDown(mea);
		}

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			Bitmap bitmap = Bitmap;
			if (bitmap != null)
				{
				SelectionTool selectionTool = currentTool as SelectionTool;
				if (selectionTool != null)
					{
					Point ptImage = ScreenToImage(mea.Location);
					if (dragging && aim.type != AimType.None)
						{
						// The tool gets the movement since the press, in image pixels.
						selectionTool.SetPoint(aim, ptImage.X - dragStart.X, ptImage.Y - dragStart.Y);
						Invalidate();
						}
					else if (!dragging)
						Cursor = selectionTool.GetCursor(selectionTool.GetAim(mea.Location, ImageToScreen(selectionTool.Points), Zoom));
					}
				else if (dragging)
					ScrollTo(dragOffset.X - (mea.X - dragStart.X), dragOffset.Y - (mea.Y - dragStart.Y));
				}
			base.OnMouseMove(mea);
		}

		protected override void OnMouseUp(MouseEventArgs mea)
		{
			Bitmap bitmap = Bitmap;
			if (dragging && bitmap != null && currentTool is SelectionTool)
				{
				// The tool may zoom from here (ZoomTool), so the point is taken first.
				Point ptImage = ScreenToImage(mea.Location);
				dragging = false;
				((SelectionTool)currentTool).OnMouseUp(ref aim, bitmap.Width - 1, bitmap.Height - 1, ptImage);
				Invalidate();
				}
			// Also ends a pan, or a press with no selection tool.
			dragging = false;
			base.OnMouseUp(mea);
		}

		protected override void OnMouseWheel(MouseEventArgs mea)
		{
			if (!disableMouseWheel && Bitmap != null && !stretched)
				ScrollTo(offset.X, offset.Y - Math.Sign(mea.Delta) * WHEEL_STEP);
			base.OnMouseWheel(mea);
		}
		#endregion
	}
}
