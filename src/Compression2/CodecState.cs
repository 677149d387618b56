/*
 * A codec's position within a stream, numbered from 1: Start, Middle or End.
 */
namespace Compression2
{
    internal enum CodecState
    {
        Start = 1,
        Middle,
        End
    }
}
