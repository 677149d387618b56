using System;

namespace AlsaVia.Net
{
    /// <summary>An exception thrown by a server.</summary>
    public class TimeException : Exception
    {
        /// <summary>
        /// The constructors are internal, so only this assembly raises these exceptions.
        /// </summary>
        internal TimeException(string message) : base(message)
        { }
        internal TimeException(string message, Exception innerException) : base(message, innerException)
        { }
    }
    /// <summary>An exception thrown by a server.</summary>
    public class NtpException : TimeException
    {
        /// <summary>
        /// Derives from TimeException, so a handler for TimeException also catches this one.
        /// </summary>
        internal NtpException(string message) : base(message)
        { }
        internal NtpException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
