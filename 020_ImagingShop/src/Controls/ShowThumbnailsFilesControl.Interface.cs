/*
 * Contract for a file view that reports, and sets together, whether directories, captions and all
 * files are shown; captions can also be set alone.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using ImagingShop.Commands;
using AppInfo;

namespace ImagingShop.Controls
{
	#region Interfaces
	public interface IShowThumbnailsFilesControl
	{
		bool ShowDirectories { get; }

		bool ShowCaptions { get; set; }

		bool ShowAllFiles { get; }

		void PerformShowDirectoriesCaptionsFiles(bool showDirectories, bool showCaptions, bool showAllFiles);
	}
	#endregion Interfaces
}
