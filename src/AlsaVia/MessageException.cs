/*
 * Exception that carries only a message, which it passes straight to the base Exception.
 */
namespace AlsaVia
{
    using System;

    internal class MessageException : Exception
    {
        public MessageException(string message) : base(message)
        {
        }
    }
}
