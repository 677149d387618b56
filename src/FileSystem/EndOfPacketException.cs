/*
 * Message-only exception derived from InvalidOperationException, so that type's handlers catch it
 * too.
 */
namespace FileSystem
{
    internal class EndOfPacketException : global::System.InvalidOperationException
    {
        public EndOfPacketException(string message)
            : base(message)
        {
        }
    }
}
