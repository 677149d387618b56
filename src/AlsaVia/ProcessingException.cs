/*
 * Defines an exception type that carries only a message and is internal to this assembly.
 */
using System;

namespace AlsaVia
{
    internal class ProcessingException : Exception
    {
        public ProcessingException(string message) : base(message)
        {
        }
    }
}
