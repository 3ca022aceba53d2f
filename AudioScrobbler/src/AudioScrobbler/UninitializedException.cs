using System;

namespace AudioScrobbler
{
    /// <summary>
    /// Summary description for UninitializedException.
    /// </summary>
    public class UninitializedException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UninitializedException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public UninitializedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public UninitializedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
