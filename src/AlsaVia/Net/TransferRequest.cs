/*
 * Describes one chunk of a stream transfer: its StreamTransferState, offset and length, plus a
 * request id and any recorded error.
 */
using System;

namespace AlsaVia.Net
{
    internal class TransferRequest
    {
        public readonly StreamTransferState Transfer;
        public readonly long Offset;
        public readonly int Length;

        public uint RequestId;
        public Exception Error;

        public TransferRequest(StreamTransferState transfer, long offset, int length)
        {
            Transfer = transfer;
            Offset = offset;
            Length = length;
        }
    }
}
