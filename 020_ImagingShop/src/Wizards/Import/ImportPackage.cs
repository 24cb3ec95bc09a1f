using System.Windows.Forms;
using WelmeRa.Controls;
using WelmeRa.Components;
using CommandInterface;
using Pictures;
using ViewerControls;
using ImagingShop;

namespace ImagingShop.Wizards.Import
{
	/// <summary>
	/// This package transports the import wizard's results.
	/// </summary>
	public sealed class ImportPackage
	{
		/// <summary>
		/// Paths picked for import; Move chooses moving over copying them.
		/// </summary>
		public string[] Files;
		public bool Move;
	}
}
