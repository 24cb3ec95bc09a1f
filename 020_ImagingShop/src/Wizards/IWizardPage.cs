using System;

namespace ImagingShop.Wizards
{
	/// <summary>
	/// A page of a WizardSheet. Reading Package stores the page's choices, so the sheet reads it
	/// when it leaves the page forward (Next) and on Finish.
	/// </summary>
	public interface IWizardPage
	{
		string Caption { get; }

		bool LastPage { get; }

		bool AllowNext { get; }

		ushort StepNumber { get; set; }

		IWizardPage PreviousPage { get; set; }

		IWizardPage NextPage { get; }

		object Package { get; set; }
	}

	/// <summary>
	/// A page whose AllowNext changes while it is shown; Updated tells the sheet to read it again.
	/// </summary>
	public interface IWizardPageUpdate
	{
		event EventHandler Updated;
	}

	/// <summary>
	/// A page that runs work of its own and asks the sheet to lock and free its buttons meanwhile.
	/// </summary>
	public interface IWizardPageDisable
	{
		event EventHandler DisableControls;

		event EventHandler EnableControls;
	}
}
