using System;

namespace AlsaVia
{
    /// <summary>
    /// Simple exceptions that don't require remote serialization
    /// </summary>
    internal class LicensingException : Exception
    {
        /// <summary>
        /// Carries only a message; no inner exception is kept.
        /// </summary>
        public LicensingException(string s) : base(s)
        { }
    }
}
