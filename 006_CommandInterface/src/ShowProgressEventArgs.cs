/*
 * Progress event data: done and total counts, a message, attached data and status text.
 */
using System;

namespace CommandInterface
{
	/// <summary>
	/// Summary description for ShowProgressEventArgs.
	/// </summary>
	public sealed class ShowProgressEventArgs : EventArgs
	{	
		public ShowProgressEventArgs(string message, object data)
		{
			Message = message;
			Data = data;
		}
		
		public ShowProgressEventArgs()
		{
			Message = "";
			Data = null;
		}

		public int Covered;
		public int Total;
		public string Message;
		public object Data;
		public bool OK;
		public string Info = "";
		public string Pos = "";

		/// <summary>
		/// Percentage is 0 when Total is 0 and capped at 100; e.g. Covered 3 of Total 8 gives 37 by
		/// integer division.
		/// </summary>
		public int Percentage { get { return (Total == 0) ? 0 : (Covered > Total ? 100 : Covered * 100 / Total); } }
	}
}
