/*
 * Sets each listed file's creation and/or last-write time to the date and time in its EXIF
 * metadata, as a Job. Run takes an ExifToolsData from spea.Data, reports progress through
 * spea.Covered and spea.Total, and calls SetFileDateTimeByExif once per path.
 */
using System;

using System.IO;

using System.Drawing;
using System.Drawing.Imaging;

using CommandInterface;

namespace ImagingShop.Services
{
	public sealed class ExifTools : Job
	{
		private const String CLASS_NAME = "ExifTools";


		protected override void Run()
		{
			ExifToolsData data = (ExifToolsData)spea.Data;

			switch (data.CommandType)
			{
				case ExifCommandType.SetFileDateTime:
				{
					if (data.Paths != null && data.Paths.Length > 0)
					{
						spea.Covered = 0;
						spea.Total = data.Paths.Length;
						String message = MainClass.Language.Translate("Settings file dates and times by EXIF", CLASS_NAME);

						foreach (String path in data.Paths)
						{
							this.PerformShowProgress(spea.Covered, spea.Total, message);
							this.SetFileDateTimeByExif(path, data.SetCreationDateTime, data.SetLastWriteDateTime);

							// A stop is checked only after the file is handled, so a stop leaves
							// Covered one below the number of files processed.
							if (this.CheckStop())
								break;

							spea.Covered++;
						}
					}

					break;
				}
			}

			this.PerformFinish(true);
		}

		private void SetFileDateTimeByExif(String path, bool setCreationDateTime, bool setLastWriteDateTime)
		{
			// With neither flag set there is nothing to change, so the file is never opened.
			if (!setCreationDateTime && !setLastWriteDateTime)
				return;

			FileStream input = null;

			// Any exception is swallowed, so that file keeps its times and Run moves on.
			try
			{
				input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Image data is not validated, so only the metadata is read here.
				// libgdiplus reads the EXIF of a JPEG only when it opens the file by name (with this
				// system's separators).
				Image img = (Path.DirectorySeparatorChar == '\\') ? Image.FromStream(input, false, false) : Image.FromFile(path.Replace('\\', Path.DirectorySeparatorChar));

				if (img.PropertyIdList == null)
					return;

				bool founded = false;

				foreach (int i in img.PropertyIdList)
				{
					if (i.Equals(306)) // TIFFTAG_DATETIME
					{
						founded = true;
						break;
					}
				}

				if (!founded)
					return;


				DateTime dt = DateTime.MinValue;
				// dt is used only when ParseDateTime reports success.
				bool ret = ExifService.ParseDateTime(img.GetPropertyItem(306), ref dt);

				// Released before the times are written, so this method no longer holds the file
				// open.
				img.Dispose();
				input.Close();

				if (ret)
				{
					if (setCreationDateTime)
						File.SetCreationTime(path, dt);

					if (setLastWriteDateTime)
						File.SetLastWriteTime(path, dt);
				}
			}
			catch
			{
			}
			finally
			{
				if (input != null)
					input.Close();
			}
		}
	}
}
