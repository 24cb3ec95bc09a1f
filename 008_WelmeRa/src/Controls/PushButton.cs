/*
 * An owner-drawn button that shows either a centered image from an image list or centered text.
 * Mouse handlers pass the pointer position to SetState, which sets State. OnClick latches or
 * releases the toggle held in pushed, resets State to None and raises Click. OnPaint treats None
 * as Pushed or Normal according to that toggle flag. Separator buttons ignore the mouse and paint
 * only an etched line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using WelmeRa.Components;

namespace WelmeRa.Controls {
	/// <summary>
	/// Control that shows buttons
	/// with images and text in the body
	/// </summary>
	public sealed class PushButton: System.Windows.Forms.Control, System.Windows.Forms.IButtonControl, IAvailable {
		private const int TOOLTIP_AUTOPOP_DELAY = 3000;

		/// <summary>
		/// Draws a 3D bevel inside destRect. Light top and left edges with dark bottom and right
		/// edges look raised, and pushed swaps the pens so the button looks sunken. The fill and
		/// the outer border are skipped when their brush or pen is null.
		/// </summary>
		public static void DrawButton(Graphics grfx, Rectangle destRect, bool pushed, Brush brushControl, Pen penControlDarkDark, Pen penControlDark, Pen penControlLight) {
			if(brushControl != null) {
				grfx.FillRectangle(brushControl, destRect);
			}
			if(pushed) {
				grfx.DrawLine(penControlDark, destRect.X + 1, destRect.Y + 1, destRect.Right - 2, destRect.Y + 1);
				grfx.DrawLine(penControlDark, destRect.X + 1, destRect.Y + 1, destRect.X + 1, destRect.Bottom - 2);
				grfx.DrawLine(penControlLight, destRect.Right - 1, destRect.Bottom - 1, destRect.X + 2, destRect.Bottom - 1);
				grfx.DrawLine(penControlLight, destRect.Right - 1, destRect.Bottom - 1, destRect.Right - 1, destRect.Y + 2);
			}
			else {
				grfx.DrawLine(penControlLight, destRect.X + 1, destRect.Y + 1, destRect.Right - 1, destRect.Y + 1);
				grfx.DrawLine(penControlLight, destRect.X + 1, destRect.Y + 1, destRect.X + 1, destRect.Bottom - 1);
				grfx.DrawLine(penControlDark, destRect.Right - 1, destRect.Bottom - 1, destRect.X + 2, destRect.Bottom - 1);
				grfx.DrawLine(penControlDark, destRect.Right - 1, destRect.Bottom - 1, destRect.Right - 1, destRect.Y + 2);
			}
			if(penControlDarkDark != null) {
				DrawRoundRectangle(grfx, penControlDarkDark, destRect);
			}
		}

		private System.Windows.Forms.DialogResult dialogResult = DialogResult.None;
		private bool available = true;
		private string baseText = "";
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ImageList imageListDisabled;
		private int imageIndex = -1;
		/// <summary>
		/// push makes the button a toggle whose latched state is kept in pushed; separator and
		/// vertical select separator painting.
		/// </summary>
		private bool push, separator, vertical, pushed;
		private PushButtonState state = PushButtonState.None;
		private IconMenuItem menuItem;
		private System.Windows.Forms.ToolTip toolTip = new ToolTip();
		private MouseButtons lastMouseButtonDown;

		public DialogResult DialogResult {
			get {
				return dialogResult;
			}
			set {
				dialogResult = value;
			}
		}

		public bool Available {
			get {
				return available;
			}
			set {
				available = value;
				Visible = value;
			}
		}

		public string BaseText {
			get {
				return baseText;
			}
			set {
				baseText = value;
			}
		}

		/// <summary>
		/// Reading Text yields baseText, not the last assigned value. The assigned value goes to
		/// base.Text, which TText returns and OnPaint draws; image buttons also show it as a
		/// tooltip.
		/// </summary>
		public override string Text {
			get {
				return baseText;
			}
			set {
				base.Text = value;
				if(imageList != null) {
					SetToolTipText(value);
				}
				Invalidate();
				Update();
			}
		}

		public ImageList ImageList {
			get {
				return imageList;
			}
			set {
				imageList = value;
			}
		}

		public ImageList ImageListDisabled {
			get {
				return imageListDisabled;
			}
			set {
				imageListDisabled = value;
			}
		}

		public int ImageIndex {
			get {
				return imageIndex;
			}
			set {
				imageIndex = value;
			}
		}

		public PushButtonState State {
			get {
				return state;
			}
			set {
				// Repaints only on an actual change, so the frequent mouse-move calls through
				// SetState cost nothing while the state stays the same.
				if(state != value) {
					state = value;
					Invalidate();
					Update();
				}
			}
		}

		public bool Push {
			get {
				return push;
			}
			set {
				push = value;
			}
		}

		public bool Separator {
			get {
				return separator;
			}
			set {
				separator = value;
				TabStop = !value;
			}
		}

		public bool Vertical {
			get {
				return vertical;
			}
			set {
				vertical = value;
			}
		}

		public bool Pushed {
			get {
				return pushed;
			}
			set {
				if(pushed != value) {
					pushed = value;
					state = PushButtonState.None;
					Invalidate();
					Update();
				}
			}
		}

		public IconMenuItem MenuItem {
			get {
				return menuItem;
			}
			set {
				menuItem = value;
			}
		}

		public string TText {
			get {
				return base.Text;
			}
		}

		public PushButton(string text, ImageList imageList, ImageList imageListDisabled, int imageIndex, bool push) {
			// Double buffering and full user painting keep the owner-drawn bevels from flickering;
			// ResizeRedraw repaints on resize so the centering follows the new size.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			ResizeRedraw = true;

			// imageList is still null at this point, so the Text setter sets no tooltip during
			// construction.
			baseText = Text = text;
			this.imageList = imageList;
			this.imageListDisabled = imageListDisabled;
			this.imageIndex = imageIndex;
			this.push = push;

			toolTip = new ToolTip();
			toolTip.Active = true;
			toolTip.AutomaticDelay = 0;
			toolTip.AutoPopDelay = TOOLTIP_AUTOPOP_DELAY;
			toolTip.InitialDelay = 0;
			toolTip.ReshowDelay = 0;
			toolTip.ShowAlways = true;
		}

		public PushButton(string text, ImageList imageList, int imageIndex, bool push): this(text, imageList, null, imageIndex, push) {
		}

		public PushButton(string text): this(text, null, -1, false) {
		}

		public PushButton(bool separator): this("") {
			// Sets the field directly, so the TabStop change in the Separator setter does not run
			// here.
			this.separator = separator;
		}

		public PushButton(): this("") {
		}

		public new void NotifyDefault(bool value) {
		}

		/// <summary>
		/// Raises the click only when the control can be selected, for example not while it is
		/// disabled or hidden.
		/// </summary>
		public void PerformClick() {
			if(CanSelect) {
				OnClick(EventArgs.Empty);
			}
		}

		public void SetToolTipText(string text) {
			if(toolTip == null) {
				toolTip = new ToolTip();
			} else {
				toolTip.RemoveAll();
			}
			toolTip.SetToolTip(this, text);
		}

		/// <summary>
		/// Draws the outline with a half-transparent copy of the pen (alpha 128). It then redraws
		/// each edge in the full pen, stopping one pixel short of the corners, so the corner pixels
		/// stay faint and the box looks rounded.
		/// </summary>
		private static void DrawRoundRectangle(Graphics grfx, Pen pen, Rectangle rect) {
			Pen penRound = new Pen(Color.FromArgb(128, pen.Color));
			grfx.DrawRectangle(penRound, rect);
			penRound.Dispose();
			grfx.DrawLine(pen, rect.X + 1, rect.Y, rect.Right - 1, rect.Y);
			grfx.DrawLine(pen, rect.X + 1, rect.Bottom, rect.Right - 1, rect.Bottom);
			grfx.DrawLine(pen, rect.X, rect.Y + 1, rect.X, rect.Bottom - 1);
			grfx.DrawLine(pen, rect.Right, rect.Y + 1, rect.Right, rect.Bottom - 1);
		}

		private bool IsInside(int x, int y) {
			return (x >= 0 && y >= 0 && x < Width && y < Height);
		}

		/// <summary>
		/// For a toggle inside the bounds: when already latched it shows Normal while held and
		/// Pushed otherwise; when not latched it shows Pushed while held and Over otherwise;
		/// outside the bounds it shows the latched look. A plain button shows Pushed while held
		/// inside, Over while hovering and Normal outside.
		/// </summary>
		private void SetState(int x, int y, bool button) {
			if(push) {
				if(IsInside(x, y)) {
					if(pushed) {
						State = (button ? PushButtonState.Normal: PushButtonState.Pushed);
					} else {
						State = (button ? PushButtonState.Pushed: PushButtonState.Over);
					}
				} else {
					State = (pushed ? PushButtonState.Pushed: PushButtonState.Normal);
				}
			} else {
				if(IsInside(x, y)) {
					if(button) {
						State = PushButtonState.Pushed;
					} else {
						State = PushButtonState.Over;
					}
				} else {
					State = PushButtonState.Normal;
				}
			}
		}

		/// <summary>
		/// Centers the image by halving the free space; for example, width 30 with 16-pixel images
		/// gives x = 14 &gt;&gt; 1 = 7. An out-of-range index draws nothing. A disabled button uses
		/// imageListDisabled at the same index, or a grayed copy of the normal image when that list
		/// is null.
		/// </summary>
		private void DrawImage(Graphics grfx) {
			if(imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count) {
				Size size = imageList.ImageSize;
				if(size.Width == 24) {
					System.Console.WriteLine();
				}
				int x = (Width - imageList.ImageSize.Width) >> 1;
				int y = (Height - imageList.ImageSize.Height) >> 1;
				try {
					if(Enabled) {
						imageList.Draw(grfx, x, y, imageIndex);
					} else {
						if(imageListDisabled == null) {
							ControlPaint.DrawImageDisabled(grfx, imageList.Images[imageIndex], x, y, SystemColors.InactiveCaption);
						} else {
							imageListDisabled.Draw(grfx, x, y, imageIndex);
						}
					}
				} catch {
				}
			}
		}

		protected override void OnDoubleClick(EventArgs ea) {
			if(separator) {
				return;
			}
			OnClick(ea);
		}

		/// <summary>
		/// A toggle clicked while showing Pushed latches, and a button showing Normal unlatches,
		/// which is the state SetState gives a latched toggle pressed inside. Click handlers and
		/// the dialog result respond only when the last recorded press was the left button or no
		/// press was recorded.
		/// </summary>
		protected override void OnClick(EventArgs ea) {
			if(separator) {
				return;
			}
			toolTip.RemoveAll();
			if(imageList != null) {
				toolTip.SetToolTip(this, TText);
			}
			if(push && state == PushButtonState.Pushed) {
				Pushed = true;
			} else if(state == PushButtonState.Normal) {
				Pushed = false;
			}

			State = PushButtonState.None;

			if(lastMouseButtonDown == MouseButtons.Left || lastMouseButtonDown == 0) {
				base.OnClick(ea);
				if(dialogResult != DialogResult.None) {
					FindForm().DialogResult = dialogResult;
				}
			}
		}

		public override string ToString() {
			if(menuItem != null) {
				return menuItem.ToString(false);
			} else if(base.Text != "") {
				return base.Text;
			} else {
				return base.ToString();
			}
		}

		protected override void OnMouseDown(MouseEventArgs mea) {
			if(separator) {
				return;
			}
			if(mea.Button == MouseButtons.Left) {
				SetState(mea.X, mea.Y, true);
			}
			lastMouseButtonDown = mea.Button;
		}

		protected override void OnMouseMove(MouseEventArgs mea) {
			if(separator) {
				return;
			}
			SetState(mea.X, mea.Y, mea.Button == MouseButtons.Left);
		}

		protected override void OnMouseLeave(EventArgs ea) {
			if(separator) {
				return;
			}
			// Coordinates (-1, -1) lie outside the bounds, so SetState picks the outside look;
			// Control.MouseButtons reports whether the left button is still held.
			SetState(-1, -1, MouseButtons == MouseButtons.Left);
		}

		protected override void OnGotFocus(EventArgs ea) {
			base.OnGotFocus(ea);
			Invalidate();
			Update();
		}

		protected override void OnLostFocus(EventArgs ea) {
			base.OnLostFocus(ea);
			Invalidate();
			Update();
		}

		protected override void OnPaint(PaintEventArgs pea) {
			// A separator paints an etched groove of a dark line beside a light one: horizontal
			// across the width when vertical is set, vertical down the height otherwise.
			if(separator) {
				pea.Graphics.Clear(SystemColors.Control);
				if(vertical) {
					pea.Graphics.DrawLine(SystemPens.ControlDark, 1, 1, Width - 3, 1);
					pea.Graphics.DrawLine(SystemPens.ControlLightLight, 1, 2, Width - 2, 2);
					pea.Graphics.DrawLine(SystemPens.ControlLightLight, Width - 2, 1, Width - 2, 2);
				} else {
					pea.Graphics.DrawLine(SystemPens.ControlDark, 1, 1, 1, Height - 3);
					pea.Graphics.DrawLine(SystemPens.ControlLightLight, 2, 1, 2, Height - 2);
					pea.Graphics.DrawLine(SystemPens.ControlLightLight, 1, Height - 2, 2, Height - 2);
				}
				return;
			}
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			// Shrinking by one pixel keeps Right and Bottom, where the bevel and border lines
			// fall, inside the control; a width of 75 gives edges at x 0 and 74.
			rect.Width -= 1;
			rect.Height -= 1;
			PushButtonState st = state;
			if(state == PushButtonState.None) {
				st = (pushed ? PushButtonState.Pushed : PushButtonState.Normal);
			}
			switch (st) {
			case PushButtonState.Normal:
				// Text buttons get a lighter fill and a rounded border at rest, while image
				// buttons stay flat until hovered or pressed.
				pea.Graphics.FillRectangle(imageList == null ? SystemBrushes.ControlLight : SystemBrushes.Control, rect);
				DrawImage(pea.Graphics);
				if(imageList == null) {
					DrawRoundRectangle(pea.Graphics, SystemPens.ControlDark, rect);
				}
				break;
			case PushButtonState.Over:
				DrawButton(pea.Graphics, rect, false, SystemBrushes.Control, SystemPens.ControlDarkDark, SystemPens.ControlDark, SystemPens.ControlLightLight);
				DrawImage(pea.Graphics);
				break;
			case PushButtonState.Pushed:
				DrawButton(pea.Graphics, rect, true, SystemBrushes.Control, SystemPens.ControlDarkDark, SystemPens.ControlDark, SystemPens.ControlLightLight);
				DrawImage(pea.Graphics);
				break;
			}
			if(imageList == null) {
				// Text is measured with a 1000-pixel width limit and centered. It moves one pixel
				// right and down only when state itself is Pushed, not when Pushed is derived from
				// None.
				Size size = Size.Ceiling(pea.Graphics.MeasureString(base.Text, Font, 1000));
				int x = (Width - size.Width) >> 1;
				int y = (Height - size.Height) >> 1;
				if(state == PushButtonState.Pushed) {
					x++;
					y++;
				}
				if(Enabled) {
					pea.Graphics.DrawString(TText, Font, SystemBrushes.ControlText, x, y);
				} else {
					ControlPaint.DrawStringDisabled(pea.Graphics, TText, Font, SystemColors.Control, new Rectangle(x, y, size.Width, size.Height), StringFormat.GenericDefault);
				}
				// The focus rectangle is inset by 3 pixels: for a 75x23 control the 74x22 rect
				// becomes 69x17 at (3, 3).
				if(Focused) {
					rect.X += 3;
					rect.Y += 3;
					rect.Width -= 5;
					rect.Height -= 5;
					ControlPaint.DrawFocusRectangle(pea.Graphics, rect, SystemColors.ControlText, SystemColors.Control);
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && toolTip != null) {
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
