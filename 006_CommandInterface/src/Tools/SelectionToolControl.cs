/*
 * Holds the shared behaviour of the selection tools and a small panel that edits their opacity,
 * blur and inverse settings. SelectionToolControl copies a SelectionTool's values into its check
 * boxes and sliders and writes each user change straight back into the tool. SelectionTool keeps
 * the selection points and a mode that goes from Empty through Creating to Done; the mouse
 * handlers and DoCommand/UndoCommand change them, and finished edits, moves and cancellations are
 * wrapped in a SelectionCommand and raised through CommandPerformed rather than applied directly.
 * Opacity, blur and inverse are loaded from and saved to Settings under the tool's Name, and
 * ApplyOpacityBlur uses them to turn a mask bitmap into a byte array.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelmeRa.Controls;

namespace CommandInterface.Tools
{
	/// <summary>
	/// Summary description for SelectionToolControl.
	/// </summary>
	public sealed class SelectionToolControl : System.Windows.Forms.UserControl, IToolControl
	{
		#region Variables

		/// <summary>
		/// Becomes the control's Name in InitializeComponent, and that Name is passed to every
		/// language.Translate call.
		/// </summary>
		private const string CLASS_NAME = "SelectionToolControl";

		private const int DEFAULT_WIDTH  = 256;
		private const int DEFAULT_HEIGHT = 112;

		#region GUI

		private System.Windows.Forms.CheckBox chbOpacity;
		private System.Windows.Forms.CheckBox chbInverse;
		private System.Windows.Forms.Panel pOpacity;
		private System.Windows.Forms.Panel pBlur;
		private System.Windows.Forms.CheckBox chbBlur;

		private WelmeRa.Controls.TrackBoxText tbtOpacity;
		private WelmeRa.Controls.TrackBoxText tbtBlur;

		private System.ComponentModel.Container components = null;

		#endregion

		private Languages.Language language;
		
		/// <summary>
		/// The tool this panel edits; every handler writes directly into it.
		/// </summary>
		private SelectionTool tool;

		/// <summary>
		/// True while UpdateView copies tool values into the controls, so the event handlers ignore
		/// those programmatic changes instead of writing them back.
		/// </summary>
		private bool updating;

		#endregion

		#region IToolControl-Properties

		public ITool Tool { get { return tool; } }

		public string TabName { get { return language.Translate("Selection", this.Name); } }

		public Size DefaultSize { get { return new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT); } }

		/// <summary>
		/// The panel offers no color pick, reset or apply actions; changes reach the tool as soon
		/// as a handler runs.
		/// </summary>
		public bool AllowColorPick { get { return false; } }

		public bool AllowReset { get { return false; } }

		public bool AllowApply { get { return false; } }

		#endregion

		#region Constructor

		public SelectionToolControl(Languages.Language language, SelectionTool tool) : base()
		{
			// Must run first: it creates the panels the sliders are parented to and sets Name,
			// which Translate uses.
			InitializeComponent();

			this.language = language;
			this.tool = tool;

			// The sliders are created in code and docked into the placeholder panels; after the
			// Minimum and Maximum assignments opacity spans 0 to 100 and blur 0 to 16.
			tbtOpacity = new TrackBoxText(string.Empty, 0, 255);
			tbtOpacity.Dock = DockStyle.Fill;
			tbtOpacity.Parent = pOpacity;
			tbtOpacity.Minimum = 0;
			tbtOpacity.Maximum = 100;
			tbtOpacity.Round = 0;

			tbtBlur = new TrackBoxText(string.Empty, 0, 16);
			tbtBlur.Dock = DockStyle.Fill;
			tbtBlur.Parent = pBlur;
			tbtBlur.Minimum = 0;
			tbtBlur.Maximum = 16;
			tbtBlur.Round = 0;

			Translate();

			// Handlers are attached after Translate, and UpdateView runs last, relying on the
			// updating flag to keep them from echoing its values back into the tool.
			chbOpacity.Click += new EventHandler(CheckBoxOpacityOnClick);
			chbBlur.Click += new EventHandler(CheckBoxBlurOnClick);
			tbtOpacity.ValueChanged += new EventHandler(TrackBoxTextOpacityOnValueChanged);
			tbtBlur.ValueChanged += new EventHandler(TrackBoxTextBlurOnValueChanged);
			chbInverse.Click += new EventHandler(CheckBoxInverseOnClick);

			UpdateView();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only the sliders and the inverse box get text; the opacity and blur check boxes are
		/// 24-pixel boxes without labels.
		/// </summary>
		public void Translate()
		{
			tbtOpacity.Text = language.Translate("Opacity", this.Name);
			tbtBlur.Text = language.Translate("Blur", this.Name);
			chbInverse.Text = language.Translate("inverse", this.Name);
		}

		private void UpdateView()
		{
			updating = true;

			// A check box is ticked exactly when its tool value is non-zero, and its panel is
			// enabled only then; e.g. Blur = 0 leaves the blur slider disabled.
			chbOpacity.Checked = tool.Opacity != 0;
			chbBlur.Checked = tool.Blur != 0;
			pOpacity.Enabled = chbOpacity.Checked;
			pBlur.Enabled = chbBlur.Checked;

			tbtOpacity.Value = tool.Opacity;
			tbtBlur.Value = tool.Blur;
			chbInverse.Checked = tool.Inverse;

			updating = false;
		}

		#endregion

		#region EventHandler

		private void CheckBoxOpacityOnClick(Object obj, EventArgs ea)
		{
			// Unchecking zeroes the tool's opacity but leaves the slider showing its old value;
			// checking only re-enables the panel, so the tool keeps 0 until the slider is moved.
			if (updating) { return; }

			pOpacity.Enabled = chbOpacity.Checked;
			if (!pOpacity.Enabled) { tool.Opacity = 0; }
		}

		private void CheckBoxBlurOnClick(Object obj, EventArgs ea)
		{
			if (updating) { return; }

			pBlur.Enabled = chbBlur.Checked;
			if (!pBlur.Enabled) { tool.Blur = 0; }
		}

		private void TrackBoxTextOpacityOnValueChanged(Object obj, EventArgs ea)
		{
			if (updating) { return; }

			// Each slider change is written at once; there is no separate apply step.
			tool.Opacity = (ushort)tbtOpacity.Value;
		}

		private void TrackBoxTextBlurOnValueChanged(Object obj, EventArgs ea)
		{
			if (updating) { return; }

			tool.Blur = (ushort)tbtBlur.Value;
		}

		private void CheckBoxInverseOnClick(Object obj, EventArgs ea)
		{
			if (updating) { return; }

			// The inverse flag is copied on every click, with no panel to enable.
			tool.Inverse = chbInverse.Checked;
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// components stays null here, since InitializeComponent never creates it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chbOpacity = new System.Windows.Forms.CheckBox();
			this.chbInverse = new System.Windows.Forms.CheckBox();
			this.pOpacity = new System.Windows.Forms.Panel();
			this.pBlur = new System.Windows.Forms.Panel();
			this.chbBlur = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// chbOpacity
			// 
			this.chbOpacity.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbOpacity.Location = new System.Drawing.Point(8, 8);
			this.chbOpacity.Name = "chbOpacity";
			this.chbOpacity.Size = new System.Drawing.Size(24, 24);
			this.chbOpacity.TabIndex = 2;
			// 
			// chbInverse
			// 
			this.chbInverse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbInverse.Location = new System.Drawing.Point(8, 56);
			this.chbInverse.Name = "chbInverse";
			this.chbInverse.Size = new System.Drawing.Size(184, 24);
			this.chbInverse.TabIndex = 4;
			// 
			// pOpacity
			// 
			this.pOpacity.Location = new System.Drawing.Point(32, 8);
			this.pOpacity.Name = "pOpacity";
			this.pOpacity.Size = new System.Drawing.Size(160, 20);
			this.pOpacity.TabIndex = 5;
			// 
			// pBlur
			// 
			this.pBlur.Location = new System.Drawing.Point(32, 32);
			this.pBlur.Name = "pBlur";
			this.pBlur.Size = new System.Drawing.Size(160, 20);
			this.pBlur.TabIndex = 7;
			// 
			// chbBlur
			// 
			this.chbBlur.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbBlur.Location = new System.Drawing.Point(8, 32);
			this.chbBlur.Name = "chbBlur";
			this.chbBlur.Size = new System.Drawing.Size(24, 24);
			this.chbBlur.TabIndex = 6;
			// 
			// SelectionToolControl
			// 
			this.Controls.Add(this.pBlur);
			this.Controls.Add(this.chbBlur);
			this.Controls.Add(this.pOpacity);
			this.Controls.Add(this.chbInverse);
			this.Controls.Add(this.chbOpacity);
			this.Name = CLASS_NAME;
			this.Size = new System.Drawing.Size(200, 88);
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Base for the concrete selection tools: subclasses supply hit testing, cursors, painting,
	/// point correction and mask creation, while this class owns the points, the
	/// Empty/Creating/Done mode, the undoable commands and the opacity, blur and inverse settings.
	/// </summary>
	public abstract class SelectionTool : IDisposable, ICommandPerformer, ITool
	{
		#region Variables

		public const int LARGE_MOVE_FACTOR = 8;
		/// <summary>
		/// Half the size of a drawn handle and also the hit tolerance in IsAround, so a click
		/// counts on a handle within the square it is painted over.
		/// </summary>
		protected const int POINT_BORDER = 3;

		protected Languages.Language language;
		protected Settings settings;

		/// <summary>
		/// Empty with no selection, Creating between the first left press and its release, Done
		/// afterwards; DoCommand and UndoCommand force Empty whenever points ends up null.
		/// </summary>
		protected ToolSelectionMode mode;
		/// <summary>
		/// null means there is no selection.
		/// </summary>
		protected Point[] points;

		// Painting:
		protected Brush brush;
		/// <summary>
		/// Created lazily by CreateBrushPens and released in Dispose.
		/// </summary>
		protected Pen pen1;
		protected Pen pen2;

		/// <summary>
		/// Loaded from settings in the constructor, or from a SelectionInfo in FromSelectionInfo,
		/// and read by ApplyOpacityBlur.
		/// </summary>
		private ushort opacity;
		private ushort blur;
		private bool inverse;

		#endregion

		#region ITool-Members

		public abstract string Name { get; }

		public abstract string DisplayName { get; }

		public abstract string Description { get; }

		public ToolSelectionMode Mode { get { return mode; } }

		public Point[] Points { get { return points; } set { points = value; } }

		public abstract Rectangle BoundingBox { get; }

		public System.Windows.Forms.Cursor DefaultCursor { get { return System.Windows.Forms.Cursors.Default; } }

		public abstract bool CanCreateMask { get; }

		public abstract Aim GetAim(Point pt, Point[] apt, double pixelSize);

		public abstract Cursor GetCursor(Aim aim);

		public abstract void SetPoint(Aim aim, int dx, int dy);

		public abstract void OnPaintPoints(Graphics grfx, Point[] apt, double pixelSize);

		public abstract void SelectAll(int imageWidth, int imageHeight);

		public abstract IToolControl[] CreateControls();

		public abstract void CreateMask(ref Rectangle boundingBox, ref byte[,] mask);

		#endregion

		#region Properties:

		public ushort Opacity { get { return opacity; } set { opacity = value; } }

		public ushort Blur { get { return blur; } set { blur = value; } }

		public bool Inverse { get { return inverse; } set { inverse = value; } }

		/// <summary>
		/// Flattens the points to "x,y,x,y": (1, 2) and (3, 4) first build "1,2,3,4," and the last
		/// comma is removed; a null or empty array gives "".
		/// </summary>
		public string StringPoints
		{
			get
			{
				if (points == null) { return ""; }

				string str = "";
				for (int i = 0; i < points.Length; i++)
				{
					str += points[i].X.ToString() + ",";
					str += points[i].Y.ToString() + ",";
				}
				if (str.Length != 0) { str = str.Remove(str.Length - 1, 1); }
				
				return str;
			}

			set
			{
				// Empty input throws instead of producing zero points.
				if (value == null || value.Length == 0) { throw new Exception("Invalid string format"); }

				string[] str = value.Split(',');
				// Coordinates come in x,y pairs, so an odd part count is rejected; a trailing
				// comma, as in "1,2,", also gives three parts and throws.
				if (str.Length % 2 == 1) { throw new Exception("Invalid string format"); }

				int x, y;

				// >> 1 halves the part count and i << 1 picks each pair's x entry; int.Parse
				// throws on a part that is not an integer.
				points = new Point[str.Length >> 1];
				for (int i = 0; i < points.Length; i++)
				{
					x = int.Parse(str[i << 1]);
					y = int.Parse(str[(i << 1) + 1]);

					points[i] = new Point(x, y);
				}
			}
		}

		#endregion

		#region ToolEvents

		/// <summary>
		/// Backing fields for the two events; null while nobody is subscribed.
		/// </summary>
		private CommandPerformedDelegate mCommandPerformed;

		private EventHandler mRepaint;

		public event CommandPerformedDelegate CommandPerformed
		{
			// MethodImplOptions.Synchronized makes add and remove run under a lock on this
			// instance.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { mCommandPerformed += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { mCommandPerformed -= value; }
		}

		public event EventHandler Repaint
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { mRepaint += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { mRepaint -= value; }
		}

		#endregion

		#region Constructor

		public SelectionTool(Languages.Language language, Settings settings) : base()
		{
			this.language = language;
			this.settings = settings;

			// this.Name is abstract, so the subclass's Name runs before the subclass constructor
			// body and must not depend on fields that body sets; the values are read under that
			// key with 0, 0 and false passed as defaults.
			opacity = (ushort)settings.GetItemValue(this.Name, "Opacity", typeof(ushort), (ushort)0);
			blur = (ushort)settings.GetItemValue(this.Name, "Blur", typeof(ushort), (ushort)0);
			inverse = (bool)settings.GetItemValue(this.Name, "Inverse", typeof(bool), false);
		}

		#endregion

		#region Static Methods:

		/// <summary>
		/// Rebuilds a tool from a SelectionInfo: info.Name picks the subclass, an unknown name
		/// returns null, and the stored points, opacity, blur and inverse then replace what the
		/// constructor loaded from settings; an empty point string makes the StringPoints setter
		/// throw.
		/// </summary>
		public static SelectionTool FromSelectionInfo(Languages.Language language, Settings settings, SelectionInfo info)
		{
			SelectionTool tool = null;

			if (info.Name == "FreehandSelection") { tool = new FreehandSelectionTool(language, settings); }
			if (info.Name == "PolygoneSelection") { tool = new PolygoneSelectionTool(language, settings); }
			if (info.Name == "CircleSelection") { tool = new CircleSelectionTool(language, settings); }
			if (info.Name == "EllipseSelection") { tool = new EllipseSelectionTool(language, settings); }
			if (info.Name == "RectangleSelection") { tool = new RectangleSelectionTool(language, settings); }
			if (info.Name == "Perspective") { tool = new PerspectiveTool(language, settings); }

			if (tool == null) { return null; }
			tool.StringPoints = info.Points;
			tool.opacity = info.Opacity;
			tool.blur = info.Blur;
			tool.inverse = info.Inverse;

			return tool;
		}

		/// <summary>
		/// E.g. (3, 4) gives "x: 3, y: 4".
		/// </summary>
		public static string PointToString(Point pt)
		{
			return "x: " + pt.X.ToString() + ", y: " + pt.Y.ToString();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Writes the same three keys under this.Name that the constructor reads, so a later
		/// instance starts with these values.
		/// </summary>
		public virtual void SaveSettings()
		{
			settings.SetItemValue(this.Name, "Opacity", opacity);
			settings.SetItemValue(this.Name, "Blur", blur);
			settings.SetItemValue(this.Name, "Inverse", inverse);
		}

		/// <summary>
		/// StringPoints yields "" when points is null, and FromSelectionInfo throws if handed such
		/// an info.
		/// </summary>
		public SelectionInfo CreateSelectionInfo()
		{
			return new SelectionInfo(Name, StringPoints, opacity, blur, inverse);
		}

		/// <summary>
		/// Applies a SelectionCommand and returns false only for null or another command type; a
		/// SelectionCommand of any Type returns true, and update decides whether Repaint is raised.
		/// </summary>
		public bool DoCommand(ICommand cmd, bool update)
		{
			if (cmd == null || !(cmd is CommandInterface.Commands.SelectionCommand)) { return false; }

			CommandInterface.Commands.SelectionCommand command = (CommandInterface.Commands.SelectionCommand)cmd;
			switch (command.Type)
			{
				case Commands.SelectionCommandType.SetPoints:
					if (command.Points == null)
					{
						points = null;
						mode = ToolSelectionMode.Empty;
					}
					else
					{
						// Cloned so later changes to the tool's points cannot alter the array the
						// command keeps for undo.
						points = (Point[])command.Points.Clone();
						mode = ToolSelectionMode.Done;
					}
					break;

				case Commands.SelectionCommandType.MovePoints:
					// Without Indexes every point moves, otherwise only the listed ones, and a
					// repeated index moves its point twice; e.g. Dx = 2, Dy = -1 moves (5, 5) to
					// (7, 4).
					if (command.Indexes == null)
					{
						for (int i = 0; i < points.Length; i++)
						{
							points[i].X += command.Dx;
							points[i].Y += command.Dy;
						}
					}
					else
					{
						foreach (int mp_index in command.Indexes)
						{
							points[mp_index].X += command.Dx;
							points[mp_index].Y += command.Dy;
						}
					}
					break;
			}

			if (points == null) { mode = ToolSelectionMode.Empty; }
			if (update) { RepaintSelection(); }

			return true;
		}

		/// <summary>
		/// Reverses DoCommand: SetPoints restores a clone of OldPoints and MovePoints subtracts the
		/// same deltas, so (7, 4) returns to (5, 5); unlike DoCommand it always raises Repaint.
		/// </summary>
		public void UndoCommand(ICommand cmd)
		{
			if (cmd == null || !(cmd is CommandInterface.Commands.SelectionCommand)) { return; }

			CommandInterface.Commands.SelectionCommand command = (CommandInterface.Commands.SelectionCommand)cmd;
			switch (command.Type)
			{
				case Commands.SelectionCommandType.SetPoints:
					if (command.OldPoints == null)
					{
						points = null;
						mode = ToolSelectionMode.Empty;
					}
					else
					{
						points = (Point[])command.OldPoints.Clone();
						mode = ToolSelectionMode.Done;
					}
					break;

				case Commands.SelectionCommandType.MovePoints:
					if (command.Indexes == null)
					{
						for (int i = 0; i < points.Length; i++)
						{
							points[i].X -= command.Dx;
							points[i].Y -= command.Dy;
						}
					}
					else
					{
						foreach (int mp_index in command.Indexes)
						{
							points[mp_index].X -= command.Dx;
							points[mp_index].Y -= command.Dy;
						}
					}
					break;
			}

			if (points == null) { mode = ToolSelectionMode.Empty; }
			RepaintSelection();
		}

		/// <summary>
		/// Public entry that skips a null or empty selection before handing the points to the
		/// subclass's clamping overload.
		/// </summary>
		public void CorrectSelection(int max_x, int max_y)
		{
			if (points == null || points.Length == 0) { return; }
			CorrectSelection(points, max_x, max_y);
		}

		public bool IsAround(Point pt1, Point pt2)
		{
			// Compares the larger of the x and y distances with POINT_BORDER: (10, 10) and (13, 8)
			// give 3, so true; (14, 10) gives 4, so false.
			return Math.Max(Math.Abs(pt1.X - pt2.X), Math.Abs(pt1.Y - pt2.Y)) <= POINT_BORDER;
		}

		public Aim OnMouseDown(Point ptCursor, Point pt, Point[] apt, double pixelSize, MouseEventArgs mea)
		{
			// Brush and pens are created on first use, so painting after any press finds them.
			if (brush == null) { CreateBrushPens(); }

			// A left press with no selection starts a new one; mode becomes Creating, so OnMouseUp
			// records no command for this drag.
			if (mode == ToolSelectionMode.Empty && mea.Button == MouseButtons.Left)
			{
				mode = ToolSelectionMode.Creating;
				return CreateSelection(ptCursor);
			}

			Aim aim = GetAim(pt, apt, pixelSize);

			// Right press on empty space cancels the whole selection as an undoable command; on a
			// hit part of a finished selection the subclass's CancelPoints handles it.
			if (mea.Button == MouseButtons.Right)
			{
				if (aim.type == AimType.None) { CancelSelection(); }
				else { if (mode == ToolSelectionMode.Done) { CancelPoints(ref aim); }}
			}

			// Snapshot of the points at press time; OnMouseUp uses it as OldPoints for the undo
			// command.
			if (points == null) { aim.aptStart = null; }
			else { aim.aptStart = (Point[])points.Clone(); }

			return aim;
		}

		public virtual void OnMouseUp(ref Aim aim, int max_x, int max_y, Point ptCursor)
		{
			// Clamping comes first so the recorded command holds the corrected points.
			CorrectSelection(points, max_x, max_y);
			// A finished selection whose parts were grabbed is recorded as SetPoints from the
			// press-time snapshot to the current points, passing takeEffect false since the points
			// are already in place.
			if (mode == ToolSelectionMode.Done && aim.type != AimType.None && aim.aptStart != null && points != null)
			{
				CommandInterface.Commands.SelectionCommand cmd = new CommandInterface.Commands.SelectionCommand(language, this, CommandInterface.Commands.SelectionCommandType.SetPoints);
				cmd.OldPoints = (Point[])aim.aptStart.Clone();
				cmd.Points = (Point[])points.Clone();
				PerformCommand(cmd, false, false);
			}

			RepaintSelection();
			// Creating turns into Done only after the command check above, which is why the
			// creating drag itself is not recorded.
			if (mode == ToolSelectionMode.Creating) { mode = ToolSelectionMode.Done; }
			aim.type = AimType.None;
		}

		public virtual void MovePoints(int dx, int dy)
		{
			// The points are not touched here; the command carries only the deltas, and Indexes is
			// not set, so DoCommand moves every point.
			CommandInterface.Commands.SelectionCommand cmd = new CommandInterface.Commands.SelectionCommand(language, this, CommandInterface.Commands.SelectionCommandType.MovePoints);
			cmd.Dx = dx; cmd.Dy = dy;

			PerformCommand(cmd, true, true);
		}

		public virtual void CancelSelection()
		{
			// OldPoints is the current array and Points is null, so DoCommand empties the
			// selection and UndoCommand restores a clone of the old points.
			CommandInterface.Commands.SelectionCommand cmd = new CommandInterface.Commands.SelectionCommand(language, this, CommandInterface.Commands.SelectionCommandType.SetPoints);
			cmd.OldPoints = points; cmd.Points = null;

			PerformCommand(cmd, true, true);
		}

		#endregion

		#region Operator:

		public override string ToString() { return Name; }

		#endregion

		#region Dispose

		public void Dispose()
		{
			// Only the lazily created brush and pens hold resources; they are still null if the
			// tool was never pressed or repainted.
			if (brush != null) { brush.Dispose(); }
			if (pen1 != null) { pen1.Dispose(); }
			if (pen2 != null) { pen2.Dispose(); }
		}

		#endregion

		#region Helpers

		protected void CreateBrushPens()
		{
			// Half-transparent black fill; the two pens share a 3-on, 3-off dash with offsets 0
			// and 3, so drawing both along one path gives alternating black and white dashes.
			brush = new SolidBrush(Color.FromArgb(128, Color.Black));

			pen1 = new Pen(Brushes.Black, 1);
			pen1.DashPattern = new float[]{3, 3};
			pen1.DashOffset = 0;
			pen2 = new Pen(Brushes.White, 1);
			pen2.DashPattern = new float[]{3, 3};
			pen2.DashOffset = 3;
		}

		protected abstract bool IsInside(Point pt, Point[] apt);

		protected abstract Aim CreateSelection(Point pt);

		/// <summary>
		/// Verifies if the selection-points are within a given (max_x, max_y)-boundary.
		/// </summary>
		/// <param name="apt">The points.</param>
		/// <param name="max_x">The maximal x-value.</param>
		/// <param name="max_y">The maximal y-value.</param>
		protected abstract void CorrectSelection(Point[] apt, int max_x, int max_y);

		/// <summary>
		/// Corrects the selection-points so that the resulting selection has the correct size on-screen.
		/// </summary>
		/// <param name="apt">The selection-points</param>
		/// <param name="pixelSize">The current on-screen-size of a pixel</param>
		/// <returns>The selection-points corrected to reflect the correct selection on screen.
		/// If <c>Null</c>, use the objects member-variables.</returns>
		protected abstract Point[] CorrectByPixelSize(Point[] apt, double pixelSize);

		protected abstract void CancelPoints(ref Aim aim);

		protected void PerformCommand(ICommand cmd, bool takeEffect, bool update)
		{
			// Nothing is applied here: the command only reaches the points if a CommandPerformed
			// subscriber acts on it, and with no subscriber it is dropped; the last argument is
			// always true.
			if (cmd == null) { return; }
			if (mCommandPerformed != null) { mCommandPerformed(cmd, takeEffect, update, true); }
		}

		/// <summary>
		/// Draws a handle centred on pt reaching POINT_BORDER to each side; the overloads differ
		/// only in taking x and y separately or filling gray when light is false.
		/// </summary>
		protected void DrawPoint(Graphics grfx, Point pt)
		{
			grfx.FillRectangle(Brushes.White, pt.X - POINT_BORDER, pt.Y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
			grfx.DrawRectangle(Pens.Black, pt.X - POINT_BORDER, pt.Y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
		}
		protected void DrawPoint(Graphics grfx, Point pt, bool light)
		{
			grfx.FillRectangle(light ? Brushes.White : Brushes.Gray, pt.X - POINT_BORDER, pt.Y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
			grfx.DrawRectangle(Pens.Black, pt.X - POINT_BORDER, pt.Y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
		}

		protected void DrawPoint(Graphics grfx, int x, int y)
		{
			grfx.FillRectangle(Brushes.White, x - POINT_BORDER, y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
			grfx.DrawRectangle(Pens.Black, x - POINT_BORDER, y - POINT_BORDER, 2 * POINT_BORDER, 2 * POINT_BORDER);
		}

		/// <summary>
		/// Turns a mask bitmap into a byte[x, y] array: it shrinks the mask inside a black margin,
		/// lowers each value by opacity and, if blur is non-zero, applies a separable Gaussian
		/// blur. Every path that returns an array disposes mask, so the caller must not use the
		/// bitmap afterwards.
		/// </summary>
		protected unsafe byte[,] ApplyOpacityBlur(Bitmap mask)
		{
			if (mask == null) { return null; }

			//------------------------------
			// Crop mask

			Bitmap crop = new Bitmap(Math.Max(mask.Width - blur, 1), Math.Max(mask.Height - blur, 1), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			// crop is the mask scaled down by blur pixels in each dimension, at least 1: for a
			// 100x80 mask and blur 8 it is 92x72.
			Graphics tmpGraph = Graphics.FromImage(crop);
			tmpGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
			tmpGraph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

			tmpGraph.Clear(Color.Black);
			tmpGraph.DrawImage(mask, new Rectangle(0, 0, crop.Width, crop.Height), 0, 0, mask.Width, mask.Height, GraphicsUnit.Pixel);
			tmpGraph.Dispose();

			// The shrunk image is drawn back centred on the cleared mask, leaving a black margin
			// of about blur/2 per side; 92x72 lands at (4, 4).
			tmpGraph = Graphics.FromImage(mask);
			tmpGraph.Clear(Color.Black);
			tmpGraph.DrawImage(crop, new Rectangle((mask.Width - crop.Width) >> 1, (mask.Height - crop.Height) >> 1, crop.Width, crop.Height), 0, 0, crop.Width, crop.Height, GraphicsUnit.Pixel);
			tmpGraph.Dispose();

			byte[,] temp = new byte[mask.Width, mask.Height];

			//------------------------------
			// Opacity

			System.Drawing.Imaging.BitmapData data = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			// Bytes per row beyond the pixel data, skipped at the end of each row.
			int offset = data.Stride - data.Width * 4;
			byte* pixel = (byte*)data.Scan0;

			for (int y = 0; y < data.Height; y++)
			{
				for (int x = 0; x < data.Width; x++)
				{
					// Reads the first byte of each 32-bit pixel, the blue component in GDI+'s B,
					// G, R, A memory order, and lowers it by opacity, stopping at 0; e.g. 200 with
					// opacity 50 gives 150.
					temp[x, y] = (byte)Math.Max((*pixel) - opacity, 0);
					pixel += 4;
				}
				pixel += offset;
			}

			mask.UnlockBits(data);

			//------------------------------
			// Blur

			if (blur == 0) { mask.Dispose(); crop.Dispose(); return temp; }

			// Reached only with blur > 0; the early return above hands back the opacity-only
			// array.
			byte[,] result = new byte[data.Width, data.Height];

			int x1, y1;
			// std_dev = blur / 3 puts the kernel edge at three standard deviations, and
			// pDistribution holds blur + 1 one-sided weights.
			double std_dev = (double)blur / 3, dResult;
			double[] pDistribution = new double[blur + 1];
			int i;
			double dSum = 0;

			for (i = 0; i < blur + 1; i++)
			{
				pDistribution[i] = Math.Exp(-(i * i / (2 * std_dev * std_dev))) / (Math.Sqrt(2 * Math.PI) * std_dev);
				// Weights for i > 0 count twice because each is used on both sides, and
				// normalising makes the full kernel sum to 1; for blur 3 the raw ratios 1, 0.607,
				// 0.135, 0.011 sum to 2.506 over both sides, so the centre weight becomes about
				// 0.399.
				dSum += i == 0 ? pDistribution[i] : (2 * pDistribution[i]);
			} 
			dSum = 1 / dSum;
			for (i = 0; i < blur + 1; i++) { pDistribution[i] = pDistribution[i] * dSum; }

			double[,] pPrecalc = new double[blur + 1, 256];
			
			// Lookup table of weight times value for every byte value, so the blur loops only add.
			for (int j = 0; j < 256; j++) { for (i = 0; i < blur + 1; i++) { pPrecalc[i, j] = (double)j * pDistribution[i]; }}

			// Horizontal pass from temp into result; Clip mirrors indices that fall outside the
			// row.
			for (y1 = 0; y1 < data.Height; y1++)
			{
				for (x1 = 0; x1 < data.Width; x1++)
				{
					dResult = pPrecalc[0, temp[x1, y1]];
					for (i = 1; i <= blur; i++)
					{
						dResult += pPrecalc[i, temp[Clip(x1 + i, data.Width), y1]] + pPrecalc[i, temp[Clip(x1 - i, data.Width), y1]];
					}
					result[x1, y1] = (byte)dResult;
				}
			}

			// swap:
			byte[,] tempWas = temp;
			// The horizontal result becomes the input of the vertical pass, and the old array is
			// reused as its output.
			temp = result;
			result = tempWas;

			for (x1 = 0; x1 < data.Width; x1++)
			{
				for (y1 = 0; y1 < data.Height; y1++)
				{
					dResult = pPrecalc[0, temp[x1, y1]];
					for (i = 1; i <= blur; i++)
					{
						dResult += pPrecalc[i, temp[x1, Clip(y1 + i, data.Height)]] + pPrecalc[i, temp[x1, Clip(y1 - i, data.Height)]];
					}
					// The vertical sum is clamped to 0..255 before the byte cast.
					result[x1, y1] = (byte)Math.Min(Math.Max(dResult, 0), 255);
				}
			}

			temp = null;

			mask.Dispose();
			crop.Dispose();
			return result;
		}

		protected void RepaintSelection()
		{
			// A selection made without a click (SelectAll) is painted too.
			if (brush == null) { CreateBrushPens(); }
			// With no Repaint subscriber nothing is drawn.
			if (mRepaint != null) { mRepaint(this, EventArgs.Empty); }
		}

		/// <summary>
		/// Ensures, that the range has borders.
		/// </summary>
		/// <param name="x">normalized value.</param>
		/// <param name="w">max. value of the range.</param>
		private static int Clip(int x, int w)
		{
			// Mirrors an index back into 0..w-1: for w = 10, -2 becomes 2, 10 becomes 9 and 11
			// becomes 8; the blur only asks for indices within blur of an edge.
			if (x < 0) { x = -x; }
			if (x >= w) { return ((x / (w - 1)) % 2 == 0) ? x % w : (w - 1 - x % w); }

			return x;
		}

		#endregion
	}
}
