using System;

namespace ImagingShop.Services
{
	/// <summary>
	/// Exception thrown in Vista's elevation moniker object application.
	/// </summary>
	public sealed class VistaElevationServiceException : System.ApplicationException
	{
		/// <summary>
		/// Create a new exception.
		/// </summary>
		public VistaElevationServiceException()
			: base()
		{ }

		/// <summary>
		/// Create a new exception with the given message.
		/// </summary>
		/// <param name="message"></param>
		public VistaElevationServiceException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Create a new exception with a message and another one as the parent.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="inner"></param>
		public VistaElevationServiceException(string message, System.Exception inner)
			: base(message, inner)
		{ }
	}
}
