/*
 * Defines an exception that carries only a message, passed unchanged to Exception.
 */
using System;

namespace AlsaVia
{
    class LibraryException : Exception
    {
        public LibraryException(string message) : base(message)
        {
        }
    }
}
