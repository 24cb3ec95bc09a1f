/*
 * Lets the user place, drag and rotate a text overlay and issue it as a TextImageCommand. The tool
 * keeps one command, restored from the last preset, and one TextImageJob. OnPaintPoints uses the
 * job to draw a zoomed preview, then measures the text and rewrites points 1 to 3 as the rotated
 * corners of its box. GetAim undoes the rotation around point 0, so hit-testing works on an
 * upright box. Text typed in the control can pass through the WantFormatEditor and WantFormatFinal
 * handlers; the final result is only previewed, while the command keeps the raw text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Languages;
using CommandInterface;
using CommandInterface.Commands;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Represents the tool for adding text to a bitmap.
	/// </summary>
	public sealed class TextTool : SelectionTool, IToolApply
	{
		public const string NAME = "Text";

		public delegate string WantFormatDelegate(string text);

		private EventHandler applyHandler;
		private WantFormatDelegate wantFormatEditorHandler;
		private WantFormatDelegate wantFormatFinalHandler;
		
		/// <summary>
		/// This matrix is shared by GetAim and OnPaintPoints, and each step resets it before use.
		/// </summary>
		private Matrix mat = new Matrix();
		private TextImageCommand cmd;
		private TextImageJob job;
		/// <summary>
		/// Holds the formatted text used for the preview. When it is empty, only the anchor point
		/// is painted.
		/// </summary>
		private string strText = string.Empty;

		public override string Name
		{
			get { return NAME; }
		}
		
		public override string DisplayName
		{
			get { return NAME; }
		}
		
		public override string Description
		{
			// The angle is shown in degrees with its sign flipped and rounded to two places, so an
			// angle of -π/4 shows "a: 45".
			get {return (points == null)?
					"-":
					PointToString(points[0]) + ", a: " + Convert.ToString(Math.Round(-cmd.Angle * 180 / Math.PI, 2));
				}
		}
		
		public override Rectangle BoundingBox
		{
			get
			{
				if(points == null)
				{
					return Rectangle.Empty;
				}
				else
				{
					// Width and height come from corner 3 minus corner 0, plus one. For example,
					// corners (10,10) and (60,30) give 51x21.
					return new Rectangle(Math.Min(points[0].X, points[1].X), Math.Min(points[0].Y, points[2].Y),
						Math.Abs(points[3].X - points[0].X + 1), Math.Abs(points[3].Y - points[0].Y + 1));
				}
			}
		}
		
		public override bool CanCreateMask
		{
			get {return false;}
		}
		
		/// <summary>
		/// The next <see cref="ImageCommand">ImageCommand</see> to perform.
		/// </summary>
		public TextImageCommand Command
		{
			get {return cmd;}
		}

		public event EventHandler Apply
		{
			add {applyHandler += value;}
			remove {applyHandler -= value;}			
		}

		/// <summary>
		/// Event that signals the WantFormat action.
		/// </summary>
		public event WantFormatDelegate WantFormatEditor
		{
			add {wantFormatEditorHandler += value;}
			remove {wantFormatEditorHandler -= value;}			
		}
		
		/// <summary>
		/// Event that signals the WantFormatFinal action.
		/// </summary>
		public event WantFormatDelegate WantFormatFinal
		{
			add {wantFormatFinalHandler += value;}
			remove {wantFormatFinalHandler -= value;}			
		}

		/// <summary>
		/// Constructs a TextTool object.
		/// </summary>
		/// <param name="language"><see cref="ToolType.Language">Language</see> to use.</param>
		/// <param name="settings"><see cref="ToolType.Settings">Settings</see> to use.</param>
		public TextTool(Language language, Settings settings) : base(language, settings)
		{
			// The job is created once from the command and reused for every preview.
			cmd = new TextImageCommand(language);
			cmd.LoadLastPreset();
			job = (TextImageJob)cmd.CreateJob();
		}

		public void PerformApply()
		{
			// Apply is raised only for non-blank text, so "   " raises nothing.
			if(applyHandler != null && cmd.TextValue.Trim().Length != 0)
			{
				applyHandler(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Create a new text <see cref="ImageCommand">ImageCommand</see> to perform.
		/// </summary>
		public ImageCommand CreateCommand()
		{
			// The clone keeps later edits in the tool from changing a command already issued.
			return (TextImageCommand)cmd.Clone();
		}
		
		/// <summary>
		/// Sets the text that should be drawn.
		/// </summary>
		public void SetText(string textValue)
		{
			if(wantFormatFinalHandler == null)
			{
				strText = textValue;
			}
			else
			{
				// The preview gets the final handler's formatted text, while the command below
				// stores the unformatted text.
				strText = wantFormatFinalHandler(textValue);
			}
			cmd.TextValue = textValue;
			RepaintSelection();
		}
		
		/// <summary>
		/// Apply the settings to the selection.
		/// </summary>
		public void ApplySettings()
		{
			if(points != null)
			{
				// The anchor follows the command's position; the other corners are recomputed on
				// the next paint.
				points[0] = new Point(cmd.PositionX, cmd.PositionY);
			}
			RepaintSelection();
		}

		/// <summary>
		/// Save the settings made to this tool for later use.
		/// </summary>
		public override void SaveSettings()
		{
			cmd.SavePresets();
			base.SaveSettings();					
		}

		public override Aim GetAim(Point pt, Point[] apt, double pixelSize)
		{
			Aim aim = new Aim();

			if(mode == ToolSelectionMode.Empty || points == null)
			{
				aim.type = AimType.None;
				return aim;
			}

			// Rotates the cursor and corner copies back around corner 0 (move to origin, rotate by
			// minus the angle, move back). This makes the box upright, so IsInside can compare
			// against corners 0 and 3. The working copy keeps the caller's array unchanged.
			Point[] pts = new Point[] {pt};
			Point[] apts = (Point[])apt.Clone();

			// move back to normal
			mat.Reset();
			mat.Translate(-apt[0].X, -apt[0].Y);
			mat.TransformPoints(pts);
			mat.TransformPoints(apts);
			
			// unrotate
			mat.Reset();
			mat.Rotate((float)(-cmd.Angle * 180 / Math.PI));
			mat.TransformPoints(pts);
			mat.TransformPoints(apts);
			
			// move back to origional position
			mat.Reset();
			mat.Translate(apt[0].X, apt[0].Y);
			mat.TransformPoints(pts);
			mat.TransformPoints(apts);
			
			pt = pts[0];

			if(mode == ToolSelectionMode.Creating)
			{
				aim.type = AimType.Point;
				return aim;
			}

			if(apts != null)
			{
				// A cursor near the anchor or inside the upright box drags the whole text, as an
				// Area aim.
				if(IsAround(pt, apts[0]) || IsInside(pt, apts))
				{
					aim.type = AimType.Area;
					aim.index = 0;
					return aim;
				}
			}
		
			aim.type = AimType.None;
			return aim;
		}
		
		public override Cursor GetCursor(Aim aim)
		{
			if(aim.type.Equals(AimType.Area))
			{
				return Cursors.SizeAll;
			}
			else if(points == null)
			{
				// When nothing has been placed yet, the I-beam cursor shows that a click will
				// place text.
				return Cursors.IBeam;
			}
			else
			{
				return Cursors.Default;
			}
		}
		
		public override void SetPoint(Aim aim, int dx, int dy)
		{
			if(aim.type.Equals(AimType.Area))
			{
				// All four corners shift by the same offset from the drag start, and the command's
				// position follows corner 0.
				for(int i = 0; i < 4; i++)
				{
					points[i] = new Point(aim.aptStart[i].X + dx, aim.aptStart[i].Y + dy);
				}
				cmd.PositionX = points[0].X;
				cmd.PositionY = points[0].Y;
			}
		}

		public override void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize)
		{
			// With no text yet, only the anchor is drawn.
			if(strText.Equals(string.Empty))
			{
				DrawPoint(grfx, apt[0]);
				return;
			}

			// draw to grfx to calculate boundingbox
			cmd.PositionX = apt[0].X;
			cmd.PositionY = apt[0].Y;
			string name = cmd.TextValue;
			cmd.TextValue = strText;
			grfx.TranslateTransform(cmd.PositionX, cmd.PositionY);
			grfx.RotateTransform((float)(cmd.Angle* 180 / Math.PI));
			
			// The font is scaled by pixelSize, so the measured box and the drawn text match the
			// zoomed display.
			Font font = job.GetFont(cmd, pixelSize);
			Size size = Size.Ceiling(grfx.MeasureString(strText, font));
			Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
			grfx.SmoothingMode = SmoothingMode.HighQuality;
			grfx.FillRectangle(brush, rect);
			grfx.DrawRectangle(pen1, rect);
			grfx.DrawRectangle(pen2, rect);
			
			
			job.DrawText(grfx, cmd, strText, font, pixelSize);
			// The transform is reset so any later drawing on this Graphics is not rotated.
			grfx.ResetTransform();
			
			font.Dispose();
			// Measures again at scale 1 to get the image-space size. For example, 100x20 text at
			// angle 0 anchored at (10,10) gives corners (110,10), (10,30) and (110,30).
			font = job.GetFont(cmd, 1);
			size = Size.Ceiling(grfx.MeasureString(strText, font));
			font.Dispose();
			
			Point[] aptt = new Point[3];
			aptt[0] = new Point(points[0].X + size.Width, points[0].Y);
			aptt[1] = new Point(points[0].X, points[0].Y + size.Height);
			aptt[2] = new Point(points[0].X + size.Width, points[0].Y + size.Height);

			// find bounding box
			mat.Reset();
			mat.Translate(-points[0].X, -points[0].Y);
			mat.TransformPoints(aptt);
			mat.Reset();
			// These corners are rotated by the positive angle, the same way the text is drawn.
			mat.Rotate((float)(cmd.Angle * 180 / Math.PI));
			mat.TransformPoints(aptt);
			mat.Reset();
			mat.Translate(points[0].X, points[0].Y);
			mat.TransformPoints(aptt);
			points[1] = aptt[0];
			points[2] = aptt[1];
			points[3] = aptt[2];
			// Restores the image-space position and the raw text that were swapped in for the
			// preview.
			cmd.PositionX = points[0].X;
			cmd.PositionY = points[0].Y;
			cmd.TextValue = name;
		}
		
		public override void SelectAll(int imageWidth, int imageHeight)
		{
			//empty
		}
        
		public override IToolControl[] CreateControls()
		{
			TextToolControl control = new TextToolControl(language, this);
			// Editor formatting goes through the optional handler, and Apply goes through
			// PerformApply, so blank text is still blocked.
			control.WantFormat += new WantFormatDelegate(TextToolControlOnWantFormat);
			control.Apply += new EventHandler(TextToolControlOnApply);
			strText = string.Empty;
			RepaintSelection();
			return new IToolControl[] {control};
		}
		
		public override void CreateMask(ref Rectangle boundingBox, ref byte[,] mask)
		{
			// empty
		}

		protected override bool IsInside(Point pt, Point[] apt)
		{
			// Inclusive test against corner 0 as top-left and corner 3 as bottom-right of the
			// upright box.
			return (pt.X >= apt[0].X && pt.Y >= apt[0].Y && pt.X <= apt[3].X && pt.Y <= apt[3].Y);
		}

		protected override Aim CreateSelection(Point pt)
		{
			// All four corners start at the click until the first paint measures the text.
			points = new Point[] {pt, pt, pt, pt};
			return new Aim() {type = AimType.Point, index = 0, aptStart = (Point[])points.Clone()};
		}

		protected override void CorrectSelection(Point[] apt, int max_x, int max_y)
		{
			// empty
		}
		
		protected override Point[] CorrectByPixelSize(Point[] apt, double pixelSize)
		{
			return null;
		}

		protected override void CancelPoints(ref Aim aim)
		{
			// empty
		}
		
		private string TextToolControlOnWantFormat(string text)
		{
			if(wantFormatEditorHandler == null)
			{
				// With no editor handler, the text is returned unchanged.
				return text;
			}
			else
			{
				return wantFormatEditorHandler(text);
			}
		}
		
		private void TextToolControlOnApply(object obj, EventArgs ea)
		{
			PerformApply();
		}
	}
}
