/*
 * Sets up and runs a full screen slideshow of a list of file paths. The public properties read and
 * write the controls directly, and the setters clamp values into each control's range. Clicking
 * Start runs RunShow modally and then sets DialogResult so the dialog closes. During the show a
 * Windows Forms timer calls TimerOnTick, which moves position through sequence, a permutation of
 * file indexes built by MakeSequence. ShowSlide loads each picture and disposes the one it
 * replaces, so only the picture on screen stays loaded.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Languages;

namespace ViewerControls
{
	/// <summary>
	/// Sets up and runs a full screen slideshow of the given files. Timing true spreads
	/// Minutes:Seconds over all pictures, false shows each for SingleSeconds. Order 0 keeps the
	/// list order, 1 shuffles, 2 reverses. Loop starts again after the last picture. Start runs the
	/// show (Esc or a click ends it) and closes the dialog.
	/// </summary>
	public sealed class SlideshowDialog : Form
	{
		/// <summary>
		/// Holds path strings, which ShowSlide casts to string. A null list becomes empty, so Start
		/// with no files only closes the dialog.
		/// </summary>
		private ArrayList files;
		private Language language;

		private RadioButton rbSingle;
		private NumericUpDown nudSingleSeconds;
		private RadioButton rbTiming;
		private NumericUpDown nudMinutes;
		private NumericUpDown nudSeconds;
		private ComboBox cbOrder;
		private CheckBox chbLoop;
		private Button bStart;
		private Button bClose;

		// Running show
		private FullscreenForm showForm;
		private SlidePanel showPanel;
		private Timer timer;
		/// <summary>
		/// Indexes into files in the order they are shown; position is the current index into this
		/// array.
		/// </summary>
		private int[] sequence;
		private int position;
		private Random random = new Random();

		public int Minutes
		{
			get { return (int)nudMinutes.Value; }
			// Clamping keeps the value within 0..999, because NumericUpDown throws when Value is
			// set outside Minimum..Maximum.
			set { nudMinutes.Value = Math.Max(nudMinutes.Minimum, Math.Min(nudMinutes.Maximum, value)); }
		}

		public int Seconds
		{
			get { return (int)nudSeconds.Value; }
			set { nudSeconds.Value = Math.Max(nudSeconds.Minimum, Math.Min(nudSeconds.Maximum, value)); }
		}

		public bool Timing
		{
			get { return rbTiming.Checked; }
			set { rbTiming.Checked = value; rbSingle.Checked = !value; }
		}

		public bool Loop
		{
			get { return chbLoop.Checked; }
			set { chbLoop.Checked = value; }
		}

		public byte Order
		{
			// SelectedIndex is -1 when nothing is selected, which reads as 0, list order.
			get { return (byte)Math.Max(0, cbOrder.SelectedIndex); }
			// Any value above 2 becomes 2, Reverse.
			set { cbOrder.SelectedIndex = Math.Min((int)value, cbOrder.Items.Count - 1); }
		}

		public double SingleSeconds
		{
			get { return (double)nudSingleSeconds.Value; }
			set { nudSingleSeconds.Value = Math.Max(nudSingleSeconds.Minimum, Math.Min(nudSingleSeconds.Maximum, (decimal)value)); }
		}

		public SlideshowDialog(Icon icon, ArrayList files, Language language)
		{
			this.files = (files == null) ? new ArrayList() : files;
			this.language = language;

			Name = "SlideshowDialog";
			Text = "Slideshow";
			if (icon != null)
				Icon = icon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(328, 176);

			rbSingle = new RadioButton();
			rbSingle.Text = "Show each picture for (seconds):";
			rbSingle.Bounds = new Rectangle(8, 8, 232, 24);
			rbSingle.Parent = this;

			nudSingleSeconds = new NumericUpDown();
			nudSingleSeconds.DecimalPlaces = 1;
			nudSingleSeconds.Increment = 0.5m;
			nudSingleSeconds.Minimum = 0.5m;
			nudSingleSeconds.Maximum = 3600;
			nudSingleSeconds.Bounds = new Rectangle(248, 8, 72, 24);
			nudSingleSeconds.Parent = this;

			rbTiming = new RadioButton();
			rbTiming.Text = "Whole slideshow lasts (min : s):";
			rbTiming.Bounds = new Rectangle(8, 40, 208, 24);
			rbTiming.Parent = this;

			nudMinutes = new NumericUpDown();
			nudMinutes.Maximum = 999;
			nudMinutes.Bounds = new Rectangle(216, 40, 50, 24);
			nudMinutes.Parent = this;

			nudSeconds = new NumericUpDown();
			nudSeconds.Maximum = 59;
			nudSeconds.Bounds = new Rectangle(272, 40, 48, 24);
			nudSeconds.Parent = this;

			Label lOrder = new Label();
			lOrder.Text = "Order:";
			lOrder.Bounds = new Rectangle(8, 76, 80, 20);
			lOrder.Parent = this;

			cbOrder = new ComboBox();
			cbOrder.DropDownStyle = ComboBoxStyle.DropDownList;
			cbOrder.Items.AddRange(new object[] {"As listed", "Random", "Reverse"});
			cbOrder.SelectedIndex = 0;
			cbOrder.Bounds = new Rectangle(96, 72, 144, 24);
			cbOrder.Parent = this;

			chbLoop = new CheckBox();
			chbLoop.Text = "Loop";
			chbLoop.Bounds = new Rectangle(8, 104, 232, 24);
			chbLoop.Parent = this;

			bStart = new Button();
			bStart.Text = "Start";
			bStart.Bounds = new Rectangle(160, 144, 76, 24);
			bStart.Parent = this;
			bStart.Click += new EventHandler(ButtonStartOnClick);

			bClose = new Button();
			bClose.Text = "Close";
			bClose.DialogResult = DialogResult.Cancel;
			bClose.Bounds = new Rectangle(244, 144, 76, 24);
			bClose.Parent = this;

			AcceptButton = bStart;
			CancelButton = bClose;

			rbSingle.Checked = true;

			if (language != null)
				language.Translate(this, Name);
		}

		private void ButtonStartOnClick(object obj, EventArgs ea)
		{
			RunShow();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Shows the pictures full screen until the last one has had its time (or for ever with
		/// Loop), or until Esc or a click.
		/// </summary>
		private void RunShow()
		{
			if (files.Count == 0)
				return;

			showForm = new FullscreenForm(true);
			showPanel = new SlidePanel(false, language);
			showPanel.Dock = DockStyle.Fill;
			showPanel.Parent = showForm;
			// The panel fills the form, so its clicks are passed to the form's CloseClick to end
			// the show.
			showPanel.Click += new EventHandler(showForm.CloseClick);

			timer = new Timer();
			// The interval is fixed once, from the settings at the moment Start is pressed.
			timer.Interval = GetInterval();
			timer.Tick += new EventHandler(TimerOnTick);

			MakeSequence();
			position = 0;
			// The first picture appears at once; the timer's first tick moves to the second one.
			ShowSlide();
			timer.Start();
			// Blocks until the show form closes. The timer keeps ticking because its ticks run on
			// the modal form's message loop.
			showForm.ShowDialog(this);

			timer.Stop();
			timer.Dispose();
			timer = null;
			// The panel's last picture is taken before the form is disposed, so it can be freed
			// afterwards.
			Image last = showPanel.Image;
			showForm.Dispose();
			showForm = null;
			showPanel = null;
			if (last != null)
				last.Dispose();
		}

		/// <summary>
		/// Milliseconds per picture: e.g. 2 min over 60 pictures gives 2000.
		/// </summary>
		private int GetInterval()
		{
			// With Timing, the total time is spread over all files, e.g. 1:30 over 45 files gives
			// 90000 / 45 = 2000 ms. Otherwise, e.g. 2.5 s gives 2500 ms.
			double ms = Timing ? (Minutes * 60 + Seconds) * 1000.0 / files.Count : SingleSeconds * 1000.0;
			// A setting of 0:00 gives 0 ms, which is raised to 100 ms.
			return (int)Math.Max(100, Math.Min(int.MaxValue, ms));
		}

		private void MakeSequence()
		{
			sequence = new int[files.Count];
			for (int n = 0; n < sequence.Length; n++)
				sequence[n] = (Order == 2) ? sequence.Length - 1 - n : n;
			if (Order == 1)
				{
				// A Fisher–Yates shuffle: each slot n is swapped with a random slot k in 0..n, so
				// every order is equally likely.
				for (int n = sequence.Length - 1; n > 0; n--)
					{
					int k = random.Next(n + 1);
					int tmp = sequence[n];
					sequence[n] = sequence[k];
					sequence[k] = tmp;
					}
				}
		}

		private void ShowSlide()
		{
			Image old = showPanel.Image;
			// A file that cannot be loaded gives null, which the panel shows as "No image", and
			// the show goes on.
			showPanel.SetSlide(SafeLoader.LoadImage((string)files[sequence[position]], true));
			if (old != null)
				old.Dispose();
		}

		private void TimerOnTick(object obj, EventArgs ea)
		{
			position++;
			// Past the last picture, the show ends, or with Loop starts again from the top of a
			// new sequence, which is shuffled again under Random.
			if (position >= sequence.Length)
				{
				if (!Loop)
					{
					timer.Stop();
					// Closing the form returns ShowDialog in RunShow. The return then keeps
					// ShowSlide from reading past the end of sequence.
					showForm.Close();
					return;
					}
				MakeSequence();
				position = 0;
				}
			ShowSlide();
		}
	}
}
