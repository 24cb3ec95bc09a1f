/*
 * Lets the user place a four-corner quadrilateral on the image, drag its corners, and turn it into
 * a PerspectiveImageCommand. Corners come from SelectTool's default quad or from clicks, with
 * CreateSelection starting the first point and releases away from a corner appending more, up to
 * four. GetAim finds the corner under the cursor, and SetPoint moves it. The points and mode
 * fields are inherited from SelectionTool. The Apply and WantReset events let the host run the
 * command or reset when the selection is cancelled.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Languages;
using CommandInterface;
using CommandInterface.Commands;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Represents a tool for correcting perspective distortion.
	/// </summary>
	public sealed class PerspectiveTool : SelectionTool, IToolSelect, IToolApply
	{
		public const string NAME = "Perspective";

		private const string CLASS_NAME = "PerspectiveTool";
		private const string BASE_HELP_TEXT = "double-click to correct";

		private EventHandler applyHandler;
		private EventHandler wantResetHandler;

		private string helpText = "";

		public override string Name
		{
			get {return NAME;}
		}
		
		public override string DisplayName
		{
			get {return NAME;}
		}
		
		public override string Description
		{
			get {return helpText;}
		}
		
		public override Rectangle BoundingBox
		{
			get {return Rectangle.Empty;}
		}
		
		public override bool CanCreateMask
		{
			get {return false;}
		}
		
		public event EventHandler Apply
		{
			add {applyHandler += value;}
			remove {applyHandler -= value;}
		}

		/// <summary>
		/// Fired if reset performed.
		/// </summary>
		public event EventHandler WantReset
		{
			add {wantResetHandler += value;}
			remove {wantResetHandler -= value;}			
		}

		public PerspectiveTool(Language language, Settings settings) : base(language, settings)
		{
			// empty
		}

		public void Translate()
		{
			// Description stays empty until Translate has run.
			helpText = language.Translate(BASE_HELP_TEXT, CLASS_NAME);
		}

		/// <summary>
		/// Select the tool.
		/// </summary>
		public void SelectTool(int width, int height)
		{
			// Insets the quad by a quarter on each side, clockwise from top-left. For example,
			// 800x600 gives (200,150), (600,150), (600,450), (200,450).
			points = new Point[] {
				new Point(width / 4, height / 4),
				new Point(width * 3 / 4, height / 4),
				new Point(width * 3 / 4, height * 3 / 4),
				new Point(width / 4, height * 3 / 4),
			};
			// Done mode lets GetAim hit-test the corners right away.
			mode = ToolSelectionMode.Done;
			RepaintSelection();
		}

		public void PerformApply()
		{
			if(applyHandler != null)
			{
				applyHandler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Create a new perspective <see cref="ImageCommand">ImageCommand</see> to perform.
		/// </summary>
		public ImageCommand CreateCommand()
		{
			// Without points there is nothing to correct, so no command is made.
			if(points == null)
			{
				return null;
			}
			else
			{
				// The points are copied, so later corner drags do not change a command already
				// issued.
				PerspectiveImageCommand cmdPerspective = new PerspectiveImageCommand(language, (Point[])points.Clone());
				return cmdPerspective;
			}
		}

		public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
		{
			// The points are shifted by half a display pixel before hit-testing, so the targets
			// match where OnPaintPoints draws them.
			Point[] apts = CorrectByPixelSize(apt, pixelSize);
			Aim aim = new Aim();

			if(mode == ToolSelectionMode.Empty || apts == null)
			{
				aim.type = AimType.None;
				return aim;
			}
			
			if(mode == ToolSelectionMode.Creating)
			{
				aim.type = AimType.Point;
				return aim;
			}

			// The first corner within IsAround range wins, and its index says which corner
			// SetPoint moves.
			for(int i = 0; i < apts.Length; i++)
			{
				if(IsAround(pt, apts[i]))
				{
					aim.type = AimType.Point;
					aim.index = i;
					return aim;
				}
			}
			
			aim.type = AimType.None;
			aim.index = -1;
			return aim;
		}

		public override Cursor GetCursor(Aim aim)
		{
			if(aim.type != AimType.Point)
			{
				return Cursors.Default;
			}
			return (aim.index == -1)? Cursors.Default: Cursors.SizeAll;
		}
		
		public override void OnMouseUp(ref Aim aim, int max_x, int max_y, Point ptCursor)
		{
			// A release that aimed at no corner appends the cursor position as a new corner,
			// unless four exist. For example, with two corners a click adds the third. Otherwise a
			// drag has ended, and its corner index is cleared.
			if(aim.type == AimType.None && aim.index == -1)
			{
				ArrayList al = (points == null)? new ArrayList(): new ArrayList(points);
				if(al.Count == 4)
				{
					return;
				}
				al.Add(ptCursor);
				points = (Point[])al.ToArray(typeof(Point));
			}
			else
			{
				aim.index = -1;
			}
			base.OnMouseUp(ref aim, max_x, max_y, ptCursor);
		}

		public override void SetPoint(Aim aim, int dx, int dy)
		{
			if(aim.type != AimType.Point)
			{
				return;
			}
			
			if(aim.index != -1)
			{
				// The new position is the drag-start position plus the total offset, so repeated
				// calls during one drag do not add up.
				points[aim.index].X = aim.aptStart[aim.index].X + dx;
				points[aim.index].Y = aim.aptStart[aim.index].Y + dy;
			}
		}
		
		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			if(apt == null)
			{
				return;
			}
			
			Point[] apts = CorrectByPixelSize(apt, pixelSize);
			// The polygon is filled and outlined only once there are three or more points; the
			// brush and pens are created on first use.
			if(apts.Length > 2)
			{
				if(brush == null)
				{
					CreateBrushPens();
				}
				grfx.FillPolygon(brush, apts);
				grfx.SmoothingMode = SmoothingMode.HighQuality;
				grfx.DrawPolygon(pen1, apts);
				grfx.DrawPolygon(pen2, apts);
			}

			grfx.SmoothingMode = SmoothingMode.None;
			for(int i = 0; i < apts.Length; i++)
			{
				DrawPoint(grfx, apts[i]);
			}
		}
		
		public override void SelectAll(int imageWidth, int imageHeight)
		{
			// empty
		}
	
		public override IToolControl[] CreateControls()
		{
			return new IToolControl[] {new SelectionToolControl(language, this)};
		}
		
		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			// empty
		}

		protected override bool IsInside(Point pt, Point[] apt)
		{
			return false;
		}
		
		protected override Aim CreateSelection(Point pt)
		{
			// A new selection starts with one point at the click, and the returned aim grabs it,
			// with a copy as the drag start.
			points = new Point[] {pt};
			return new Aim() {type = AimType.Point, index = 0, aptStart = (Point[])points.Clone()};
		}

		protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
		{
			// empty
		}

		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			if(apt == null)
			{
				return null;
			}
			// The cast happens before the shift, so pixelSize 5.0 gives 2 and pixelSize 1.0 gives
			// 0. Every point moves that far right and down.
			int size = (int)pixelSize >> 1;
			// The copy keeps the caller's array unshifted.
			Point[] apts = (Point[])apt.Clone();
			for(int i = 0; i < apts.Length; i++)
			{
				apts[i].X += size;
				apts[i].Y += size;
			}
			return apts;
		}

		protected override void CancelPoints(ref Aim aim)
		{
			// empty
		}

		public override void CancelSelection()
		{
			// Cancelling does not clear the points here; it only raises WantReset for the host.
			if(wantResetHandler != null)
			{
				wantResetHandler(this, EventArgs.Empty);
			}
		}
	}
}
