/*
 * Carries one ExifTools job's settings: a command type fixed at construction, plus the paths and
 * the flags for which file times to set.
 */
using System;

namespace ImagingShop.Services
{
	public sealed class ExifToolsData
	{
		private ExifCommandType cmdType;
		/// <summary>
		/// When this is null or empty, Run sets no file times and just finishes.
		/// </summary>
		private String[] paths;
		private bool setCreationDateTime;
		private bool setLastWriteDateTime;


		public ExifCommandType CommandType { get { return cmdType; } }

		public String[] Paths
		{
			get { return paths; }
			set { paths = value; }
		}

		public bool SetCreationDateTime
		{
			get { return setCreationDateTime; }
			set { setCreationDateTime = value; }
		}

		public bool SetLastWriteDateTime
		{
			get { return setLastWriteDateTime; }
			set { setLastWriteDateTime = value; }
		}


		public ExifToolsData(ExifCommandType cmdType)
		{
			this.cmdType = cmdType;
		}
	}
}
