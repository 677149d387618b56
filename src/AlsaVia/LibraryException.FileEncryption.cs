/*
 * Exception subclass that carries only a message supplied by the caller.
 */
using System;

namespace AlsaVia
{
    internal class LibraryException : System.Exception
    {
        public LibraryException(string message)
            : base(message)
        {
        }
    }
}
