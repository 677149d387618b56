/*
 * Holds the two block-size constants, 15 and 16.
 */
namespace Compression2
{    
    internal static class ProtocolConstants
    {
        internal const int SmallBlockSize = 15;

        internal const int LargeBlockSize = 16;
    }
}
