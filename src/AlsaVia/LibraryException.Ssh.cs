/*
 * Defines an exception type that adds no message, data or members.
 */
using System;

namespace AlsaVia
{
    class LibraryException : Exception
    {
        public LibraryException()
        {
        }
    }
}
