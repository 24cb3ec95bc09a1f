using System;
using System.Collections;
using System.Windows.Forms;
using ImagingShop;
using ImagingShop.Services;
using Xunit;

/// <summary>What the tests share: the catalogue, and the program's windows driven as a user would (their controls found, their modal windows answered).</summary>
static class Ui
{
	/// <summary>Opens the program's photo catalogue (in the test home's data folder) once, as the program's start does.</summary>
	public static void OpenCatalogue()
	{
		if (MainClass.DBService == null)
		{
			DBService db = new DBService();
			db.InitializeService();
			typeof(MainClass).GetField("dbService", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, db);
		}
	}

	public static Control Find(Control parent, Predicate<Control> match)
	{
		foreach (Control c in parent.Controls)
		{
			if (match(c)) return c;
			Control found = Find(c, match);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>
	/// Runs the job; each modal window it opens in turn goes to the next step, run from that
	/// window's own loop. A window still open half a minute after its step is cancelled.
	/// </summary>
	public static void Dialogs(MethodInvoker job, params Action<Form>[] steps)
	{
		Hashtable seen = new Hashtable();
		int next = 0;
		Exception failed = null;
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			Form form = null;
			foreach (Form f in new ArrayList(Application.OpenForms))
				if (f.Modal && f.Visible && !seen.Contains(f))
					form = f;
				else if (f.Modal && f.Visible && DateTime.Now - (DateTime)seen[f] > TimeSpan.FromSeconds(30))
				{
					failed = failed ?? new TimeoutException(f.Text + " stayed open.");
					f.DialogResult = DialogResult.Cancel;
				}
			if (form == null)
				return;
			seen[form] = DateTime.Now;
			Action<Form> step = next < steps.Length ? steps[next] : (f => f.DialogResult = DialogResult.Cancel);
			next++;
			form.BeginInvoke((MethodInvoker)delegate
			{
				try { step(form); }
				catch (Exception e) { failed = failed ?? e; form.DialogResult = DialogResult.Cancel; }
			});
		};
		timer.Start();
		try { job(); }
		finally { timer.Dispose(); }
		if (failed != null)
			throw new InvalidOperationException("A step in a dialog failed.", failed);
		Assert.Equal(steps.Length, next);
	}
}
