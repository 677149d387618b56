/*
 * How much output a codec must emit for each SetInput call; Finish (3) also carries the SyncFlush
 * bit (1).
 */
namespace AlsaVia.IO.Compression.Internal
{
    using System;

    [Flags]
    internal enum CompressorFlushMode
    {
        NoFlush = 0,
        SyncFlush,
        Finish = 3,
    }
}
