/*
 * Pairs a stream with an ownership flag, a request index starting at -1 and a completion flag.
 */
using System.IO;

namespace AlsaVia.Net
{
    internal class StreamTransferState
    {
        public readonly Stream Stream;
        public readonly bool OwnsStream;

        public int RequestIndex;
        public bool IsCompleted;

        public StreamTransferState(Stream stream, bool ownsStream)
        {
            Stream = stream;
            OwnsStream = ownsStream;
            RequestIndex = -1;
        }
    }
}
