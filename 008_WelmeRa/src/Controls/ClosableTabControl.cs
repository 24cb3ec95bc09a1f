using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeRa.Controls {
	/// <summary>
	/// Tabs that each hold one whole control: a row of headers (the control's Text) above the
	/// selected control. A tab added with canClose gets a close box in its header; clicking it
	/// calls OnCloseControl.
	/// </summary>
	public class ClosableTabControl: System.Windows.Forms.Control {
		private const int TAB_PADDING = 8;
		private const int CLOSE_SIZE = 9;
		private const int CLOSE_GAP = 6;

		private ArrayList controls = new ArrayList();
		private ArrayList closable = new ArrayList();
		private int selectedIndex = -1;
		private EventHandler ehTextChanged;

		/// <summary>
		/// A copy of the tab controls in tab order, so callers may close tabs while walking it.
		/// </summary>
		public ArrayList ControlTabs {
			get {
				return (ArrayList)controls.Clone();
			}
		}

		public Control SelectedControl {
			get {
				return (selectedIndex >= 0 ? (Control)controls[selectedIndex] : null);
			}
			set {
				SelectIndex(controls.IndexOf(value));
			}
		}

		private int HeaderHeight {
			get {
				return Font.Height + 8;
			}
		}

		public ClosableTabControl(Form mainForm) {
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			ResizeRedraw = true;
			ehTextChanged = new EventHandler(TabOnTextChanged);
		}

		public void AddTab(Control control, bool canClose) {
			if(control == null || controls.Contains(control)) {
				return;
			}
			controls.Add(control);
			closable.Add(canClose);
			control.Visible = false;
			control.Bounds = ContentRect;
			control.Parent = this;
			control.TextChanged += ehTextChanged;
			if(selectedIndex < 0) {
				SelectIndex(0);
			}
			Invalidate();
		}

		/// <summary>
		/// Takes the tab away, disposing its control when asked; the tab before it (or the first)
		/// becomes the selected one if it was.
		/// </summary>
		public void RemoveTab(Control control, bool dispose) {
			int index = controls.IndexOf(control);
			if(index < 0) {
				return;
			}
			bool wasSelected = (index == selectedIndex);
			control.TextChanged -= ehTextChanged;
			controls.RemoveAt(index);
			closable.RemoveAt(index);
			Controls.Remove(control);
			if(dispose) {
				control.Dispose();
			}
			if(wasSelected) {
				selectedIndex = -1;
				SelectIndex(controls.Count == 0 ? -1 : Math.Max(index - 1, 0));
			} else if(index < selectedIndex) {
				selectedIndex--;
			}
			Invalidate();
		}

		/// <summary>
		/// Hands a key to the tab control as if it had the focus (the main form passes on its keys).
		/// </summary>
		public void PerformKeyDown(KeyEventArgs kea) {
			OnKeyDown(kea);
		}

		/// <summary>
		/// Header rectangles in tab order.
		/// </summary>
		protected Rectangle[] GetTabRects() {
			Rectangle[] rects = new Rectangle[controls.Count];
			Graphics g = CreateGraphics();
			int x = 2;
			for(int i = 0; i < controls.Count; i++) {
				int width = (int)Math.Ceiling(g.MeasureString(((Control)controls[i]).Text, Font).Width) + 2 * TAB_PADDING;
				if((bool)closable[i]) {
					width += CLOSE_SIZE + CLOSE_GAP;
				}
				rects[i] = new Rectangle(x, 2, width, HeaderHeight - 2);
				x += width;
			}
			g.Dispose();
			return rects;
		}

		/// <summary>
		/// Called when the close box of a tab is clicked: closes the tab.
		/// </summary>
		protected virtual void OnCloseControl(Control ctrl) {
			RemoveTab(ctrl, true);
		}

		protected virtual void OnSelectedIndexChanged(EventArgs ea) {
		}

		private Rectangle ContentRect {
			get {
				int top = HeaderHeight;
				return new Rectangle(0, top, Width, Math.Max(Height - top, 0));
			}
		}

		private static Rectangle CloseRect(Rectangle tabRect) {
			return new Rectangle(tabRect.Right - TAB_PADDING - CLOSE_SIZE, tabRect.Y + (tabRect.Height - CLOSE_SIZE) / 2, CLOSE_SIZE, CLOSE_SIZE);
		}

		private void SelectIndex(int index) {
			if(index == selectedIndex || index >= controls.Count) {
				return;
			}
			Control old = SelectedControl;
			selectedIndex = index;
			Control ctrl = SelectedControl;
			if(ctrl != null) {
				ctrl.Bounds = ContentRect;
				ctrl.Visible = true;
				ctrl.BringToFront();
			}
			if(old != null && old != ctrl) {
				old.Visible = false;
			}
			Invalidate();
			OnSelectedIndexChanged(EventArgs.Empty);
		}

		private void TabOnTextChanged(object obj, EventArgs ea) {
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs mea) {
			base.OnMouseDown(mea);
			if(mea.Button != MouseButtons.Left) {
				return;
			}
			Rectangle[] rects = GetTabRects();
			for(int i = 0; i < rects.Length; i++) {
				if(rects[i].Contains(mea.X, mea.Y)) {
					if((bool)closable[i] && CloseRect(rects[i]).Contains(mea.X, mea.Y)) {
						OnCloseControl((Control)controls[i]);
					} else {
						SelectIndex(i);
					}
					return;
				}
			}
		}

		protected override void OnResize(EventArgs ea) {
			base.OnResize(ea);
			Control ctrl = SelectedControl;
			if(ctrl != null) {
				ctrl.Bounds = ContentRect;
			}
		}

		protected override void OnPaint(PaintEventArgs pea) {
			Graphics g = pea.Graphics;
			g.Clear(SystemColors.Control);
			Rectangle[] rects = GetTabRects();
			int bottom = HeaderHeight - 1;
			g.DrawLine(SystemPens.ControlDark, 0, bottom, Width - 1, bottom);
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			for(int i = 0; i < rects.Length; i++) {
				Rectangle rect = rects[i];
				bool selected = (i == selectedIndex);
				if(selected) {
					g.FillRectangle(SystemBrushes.Window, rect.X, rect.Y, rect.Width, rect.Height);
				}
				g.DrawLine(SystemPens.ControlDark, rect.X, rect.Bottom, rect.X, rect.Y);
				g.DrawLine(SystemPens.ControlDark, rect.X, rect.Y, rect.Right, rect.Y);
				g.DrawLine(SystemPens.ControlDark, rect.Right, rect.Y, rect.Right, rect.Bottom);
				if(selected) {
					g.DrawLine(SystemPens.Window, rect.X + 1, bottom, rect.Right - 1, bottom);
				}
				Rectangle textRect = new Rectangle(rect.X + TAB_PADDING, rect.Y, rect.Width - 2 * TAB_PADDING, rect.Height);
				g.DrawString(((Control)controls[i]).Text, Font, SystemBrushes.ControlText, textRect, format);
				if((bool)closable[i]) {
					Rectangle close = CloseRect(rect);
					Pen pen = new Pen(SystemColors.ControlText, 2);
					g.DrawLine(pen, close.X, close.Y, close.Right, close.Bottom);
					g.DrawLine(pen, close.Right, close.Y, close.X, close.Bottom);
					pen.Dispose();
				}
			}
			format.Dispose();
		}
	}
}
