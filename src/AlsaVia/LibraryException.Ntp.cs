/*
 * Internal exception type whose only constructor takes a message.
 */
using System;

namespace AlsaVia
{
    internal class LibraryException : Exception
    {
        public LibraryException(string message) : base(message)
        { return; }
    }
}
