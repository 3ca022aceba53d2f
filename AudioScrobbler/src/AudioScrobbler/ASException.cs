using System;

namespace AudioScrobbler
{
    /// <summary>
    /// Summary description for ASException.
    /// </summary>
    public class ASException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ASException()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public ASException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ASException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
