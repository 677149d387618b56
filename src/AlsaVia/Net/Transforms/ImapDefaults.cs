/*
 * Holds two internal block-size constants for the transforms namespace.
 */
namespace AlsaVia.Net.Transforms
{
    internal static class ImapDefaults
    {
        internal const int SmallBlockSize = 15;
        internal const int LargeBlockSize = 16;
    }
}
