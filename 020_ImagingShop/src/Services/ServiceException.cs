using System;

namespace ImagingShop.Services
{
    /// <summary>
    /// The exception that is thrown when a service call fails.
    /// </summary>
    public sealed class ServiceException : Exception
    {
        /// <summary>
        /// Creates a new instance of the ServiceException class
        /// with the specified error message and InnerException instance.
        /// </summary>
        /// <param name="message">A message that describes this exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception.
        /// </param>
        public ServiceException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Creates a new instance of the ServiceException class
        /// with the specified error message.
        /// </summary>
        /// <param name="message">A message that describes this exception.</param>
        public ServiceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of the ServiceException class.
        /// </summary>
        public ServiceException()
        {
        }
    }
}
